namespace SOLRETOR.Presentation.SynoLin.Controls.XmlEditor
{
    /// <summary>
    /// What an XmlToken's text is in the XML it was cut from: text between tags (None), a tag's
    /// name (Element), an attribute name, a quoted attribute value, a comment, an entity such as
    /// "&amp;amp;" (Escape) or one of the characters &lt; &gt; / = and the quotes (SpecialChar).
    /// </summary>
    public enum XmlTokenType
    {
        None,
        Element,
        Attribute,
        Value,
        Comment,
        Escape,
        SpecialChar
    }
}
