using RSTranslator.src.Output.LayersConnector.Data;

namespace RSTranslator.src.Output.LayersConnector
{
    /// <summary>
    /// base class for XMLElement register rules
    /// </summary>
    public abstract class BaseXMLElementRegistrationRule
    {
        /// <summary>
        /// Return true to let LayersConnector store the element.
        /// </summary>
        public abstract bool NeedRegisterElement(XMLElementData elementData);
    }
}
