/*
 * Gives one subfield's XSLT path and optional separator, read from XML attributes, for lookup by
 * path.
 */
using System.Xml.Serialization;

namespace RSTranslator.Output.RM3DOutput
{
    public class RM3DSubfieldConfigurationItem
    {
        [XmlAttribute("XSLTPath")]
        public string SubfieldXSLTPath { get; set; }

        [XmlAttribute]
        public string CustomSeparator { get; set; }
    }
}
