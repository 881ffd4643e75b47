/*
 * Decides whether a unary element, one whose presence alone carries meaning, should be written for
 * a field node. CheckAddUnaryElementCondition reads truth from a data value according to its
 * runtime type. The CheckUnaryMapped methods accept a node only when its configured format
 * attribute points to a data value of "tag". Every check that passes its earlier tests also
 * requires the node to hold a non-empty config value.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Xml;
using SOLRETOR.Business;
using SOLRETOR.Business.Helpers;
using SOLRETOR.Business.Query;
using SOLRETOR.Data.Enums;

namespace RSTranslator.Output
{
    public class UnaryProcessingHelper
    {
        /// <summary>
        /// Only string, short and bool values can yield true; any other type returns false.
        /// </summary>
        public static bool CheckAddUnaryElementCondition(QueryInfo queryInfo, XmlNode fieldNode, object drValue,
            Type drFieldType, Dictionary<XmlNode, int> dataIndices)
        {
            // we process only boolean elements
            string fieldName = XmlConfig.GetConfigNodeValue(fieldNode);

            // in oracle the real type is string
            // like this: <![CDATA[true]]> and we need to parse the string value
            if ((drFieldType == typeof (string)))
            {
                System.Globalization.CompareInfo ci = System.Globalization.CultureInfo.CurrentCulture.CompareInfo;
                // The match searches for a substring, so "True" and "TRUE" pass, as does any
                // longer string containing "true" in any case.
                if (ci.IndexOf(drValue.ToString(), "true", System.Globalization.CompareOptions.IgnoreCase) != -1) 
                    return true;
            }
            else if (drFieldType == typeof (short))
            {
                Dictionary<string, string> sourceColumnTypes = queryInfo.QueryData.sourceColumnTypes;
                // A field whose source column type is recorded as Int16 is never treated as a
                // flag, even when its value is -1.
                if (sourceColumnTypes.Keys.Contains(fieldName) && sourceColumnTypes[fieldName] == "Int16")
                    return false;
                // Other short values are flags where -1 means true, so 0 or 1 gives false.
                return (short) drValue == (short) -1;
            }
            else if (drFieldType == typeof (bool))
                return (bool) drValue;

            return false;
        }

        /// <summary>
        /// The format attribute maps to a column index through dataIndices; that column's value in
        /// the current reader row must be exactly "tag", compared with case.
        /// </summary>
        public static bool CheckUnaryMappedElement(LayerType layerType, XmlNode fieldNode, IDataReader dataReader,
            Dictionary<XmlNode, int> dataIndices, ConfigurationHelper configurationHelper)
        {
            XmlAttribute properAttribute = GetPropperAttribute(layerType, fieldNode, configurationHelper);
            if (properAttribute == null)
                return false;

            if (!IsFormatStringTag(dataReader, dataIndices[properAttribute]))
                return false;

            return CheckConfigNodeValue(fieldNode);
        }

        /// <summary>
        /// Same check as the reader overload, but reads the column value from a DataRow.
        /// </summary>
        public static bool CheckUnaryMappedElement(LayerType layerType, XmlNode fieldNode, DataRow dataRow,
            Dictionary<XmlNode, int> dataIndices, ConfigurationHelper configurationHelper)
        {
            XmlAttribute properAttribute = GetPropperAttribute(layerType, fieldNode, configurationHelper);
            if (properAttribute == null)
                return false;

            if (!IsFormatStringTag(dataRow, dataIndices[properAttribute]))
                return false;

            return CheckConfigNodeValue(fieldNode);
        }

        public static bool CheckUnaryMappedElementInGroup(LayerType layerType, XmlNode fieldNode,
            ConfigurationHelper configurationHelper)
        {
            XmlAttributeCollection fieldAttributes = fieldNode.Attributes;
            // Fewer than two attributes rules the node out before the group item attribute is
            // looked up.
            if (fieldAttributes.Count < 2)
                return false;

            XmlAttribute isUnaryTagGroupItemAttr =
                fieldAttributes[configurationHelper.LayerSettings(layerType, "IsUnaryGroupItemTag")];
            if (isUnaryTagGroupItemAttr == null)
                return false;

            // Only the exact lowercase string "true" qualifies; "True" returns false.
            if (isUnaryTagGroupItemAttr.Value != "true")
                return false;

            return CheckConfigNodeValue(fieldNode);
        }

        /// <summary>
        /// Looks only at the node's first attribute; a format attribute in any other position is
        /// not found.
        /// </summary>
        private static XmlAttribute GetPropperAttribute(LayerType layerType, XmlNode fieldNode,
            ConfigurationHelper configurationHelper)
        {
            if (fieldNode.Attributes.Count == 0)
                return null;

            XmlAttribute firstAttribute = fieldNode.Attributes[0];
            // The name must equal the layer's "PositionData_FieldMap_Format" setting, compared
            // ordinally with case, or null is returned.
            if (configurationHelper.LayerSettings(layerType, "PositionData_FieldMap_Format").CompareTo(
                firstAttribute.Name) != 0)
                return null;

            return firstAttribute;
        }

        private static bool IsFormatStringTag(IDataReader dataReader, int index)
        {
            return dataReader.GetValue(index).ToString() == "tag";
        }

        private static bool IsFormatStringTag(DataRow dataRow, int index)
        {
            return dataRow[index].ToString() == "tag";
        }

        /// <summary>
        /// Both a missing value and an empty value count as absent.
        /// </summary>
        private static bool CheckConfigNodeValue(XmlNode fieldNode)
        {
            if (!String.IsNullOrEmpty(XmlConfig.GetConfigNodeValue(fieldNode)))
                return true;
            return false;
        }
    }
}
