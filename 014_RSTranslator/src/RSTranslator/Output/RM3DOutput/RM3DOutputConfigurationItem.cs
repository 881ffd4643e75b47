/*
 * Holds one output position's configuration as read by XmlSerializer: scalar settings come from
 * XML attributes, and subfield and unary tag rule entries come from child elements. The Contains
 * methods report whether optional parts are present. HasSubfieldNode and GetCustomSeparator look
 * subfields up by XSLT path, comparing lowercased strings, so configured paths match regardless of
 * case.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace RSTranslator.Output.RM3DOutput
{
    [XmlRoot("ConfigurationItem")]
    public class RM3DOutputConfigurationItem
    {
        [XmlAttribute]
        public int PositionID { get; set; }

        [XmlAttribute]
        public string XSLTPath { get; set; }

        [XmlAttribute]
        public string StaticValue { get; set; }

        [XmlAttribute]
        public UnaryTagsPositions UnaryTagsPosition { get; set; }

        #region Subfield Configuration

        [XmlArrayItem("Subfield")]
        public List<RM3DSubfieldConfigurationItem> Subfields { get; set; }

        [XmlArrayItem("UnaryTagRule")]
        public List<RM3DUnaryTagRuleConfigurationItem> UnaryTagRules { get; set; }

        public bool ContainsSubfields()
        {
            // A missing list and an empty list both count as having no subfields, so callers need
            // not check for null first.
            return (Subfields != null) && (Subfields.Count > 0);
        }

        public bool ContainsUnaryTagRules()
        {
            return (UnaryTagRules != null) && (UnaryTagRules.Count > 0);
        }

        public bool ContainsStaticValue()
        {
            // An empty string still counts as a static value; only a missing attribute yields
            // false.
            return StaticValue != null;
        }

        /// <summary>
        /// Returns true as soon as any subfield's path equals the given path, ignoring case;
        /// subfields without a path are passed over.
        /// </summary>
        public bool HasSubfieldNode(string xsltNodePathForCurrentNode)
        {
            if (!ContainsSubfields())
            {
                return false;
            }

            foreach (RM3DSubfieldConfigurationItem subfieldConfigurationItem in Subfields)
            {
                if ((subfieldConfigurationItem.SubfieldXSLTPath != null)
                    && (subfieldConfigurationItem.SubfieldXSLTPath.ToLower() == xsltNodePathForCurrentNode.ToLower()))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// For "a/b" configured with CustomSeparator ";" and default ',', a lookup of "A/B" returns
        /// ';'. A matching subfield with an empty separator is passed over, and the search goes on.
        /// </summary>
        public char GetCustomSeparator(string xsltNodePathForSubfieldNode, char defaultSeparator)
        {
            if (!ContainsSubfields())
            {
                return defaultSeparator;
            }

            foreach (RM3DSubfieldConfigurationItem subfieldConfigurationItem in Subfields)
            {
                if ((subfieldConfigurationItem.SubfieldXSLTPath != null)
                    && (subfieldConfigurationItem.SubfieldXSLTPath.ToLower() == xsltNodePathForSubfieldNode.ToLower())
                    && (!string.IsNullOrEmpty(subfieldConfigurationItem.CustomSeparator)))
                {
                    // Only the first character of the configured separator is used, so ";;" gives
                    // ';'.
                    return subfieldConfigurationItem.CustomSeparator[0];
                }
            }

            return defaultSeparator;
        }

        #endregion
    }

    /// <summary>
    /// One tag name and value pair, listed under UnaryTagRule elements of a configuration item.
    /// </summary>
    public class RM3DUnaryTagRuleConfigurationItem
    {
        public string TagName { get; set; }

        public string TagValue { get; set; }
    }
}
