/*
 * Base for schema loaders. It reads an RMLSchemaConfiguration from an XML file with XmlSerializer
 * and writes one back the same way. It also offers helpers that turn an XML node's attributes into
 * a name-to-value dictionary and read typed values from that dictionary with fallbacks. Subclasses
 * implement LoadRMLSchema; CustomRMLSchemeLoader and HardcodeRMLSchemeLoader both call
 * LoadRMLSchemaConfiguration first.
 */
using SOLRETOR.Data;
using SOLRETOR.Data.Enums;
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace SOLRETOR.Business.RMLSchema
{
	public abstract class BaseRMLSchemaLoader
    {
        public abstract RMLSchemaData LoadRMLSchema(string configurationFileName, string rmlSchemaFileName);


        /// <summary>
        /// Loads the configuration that would drive the logic of the RMLSchema loading.
        /// </summary>
        protected RMLSchemaConfiguration LoadRMLSchemaConfiguration(string configurationFileName)
        {
            try
            {
                // A missing file or malformed XML surfaces as an exception from StreamReader or
                // Deserialize; the catch block rethrows it unchanged, so callers see the original
                // exception and its stack trace.
                using (TextReader reader = new StreamReader(configurationFileName))
                {
                    XmlSerializer xmlSerializer = new XmlSerializer(typeof(RMLSchemaConfiguration));
                    RMLSchemaConfiguration result = xmlSerializer.Deserialize(reader) as RMLSchemaConfiguration;
                    reader.Close();

                    return result;
                }
            }
            catch
            {
                throw;
            }
        }


        /// <summary>
        /// Saves the configuration.
        /// </summary>
        public void SaveRMLSchemaConfiguration(string configurationFileName, RMLSchemaConfiguration configuration)
        {
            // StreamWriter created from a path overwrites an existing file rather than appending
            // to it.
            using (TextWriter writer = new StreamWriter(configurationFileName))
            {
                XmlSerializer xmlSerializer = new XmlSerializer(typeof(RMLSchemaConfiguration));
                xmlSerializer.Serialize(writer, configuration);
                writer.Close();
            }
        }

        #region Helper Methods

        /// <summary>
        /// Builds the XML node attributes list.
        /// </summary>
        protected Dictionary<string, string> BuildXMLNodeAttributesList(XmlNode xmlNode)
        {
            // Expects an element node, because XmlNode.Attributes is null for text and other
            // non-element nodes. Attribute names are unique on a well-formed element, so Add
            // cannot hit a duplicate key.
            Dictionary<string, string> attributesList = new Dictionary<string, string>();

            for (int index = 0; index < xmlNode.Attributes.Count; index++)
            {
                attributesList.Add(xmlNode.Attributes.Item(index).Name, xmlNode.Attributes.Item(index).Value);
            }

            return attributesList;
        }



        /// <summary>
        /// Returns the parsed flag when the attribute is present and bool.TryParse accepts it,
        /// which it does for "true" or "false" in any case. A missing value, or one such as "yes",
        /// gives defaultValue.
        /// </summary>
        protected bool GetValue(Dictionary<string, string> valuesList, string valueName, bool defaultValue)
        {
            if (valuesList.ContainsKey(valueName))
            {
                bool result = defaultValue;

                if (bool.TryParse(valuesList[valueName], out result))
                {
                    return result;
                }
            }

            return defaultValue;
        }


        /// <summary>
        /// Returns the raw attribute text, even when it is empty; only a missing attribute yields
        /// defaultValue.
        /// </summary>
        protected string GetValue(Dictionary<string, string> valuesList, string valueName, string defaultValue)
        {
            if (valuesList.ContainsKey(valueName))
            {
                return valuesList[valueName];
            }

            return defaultValue;
        }


        /// <summary>
        /// Enum.Parse here is case-sensitive and also accepts numeric strings; any value it rejects
        /// falls back to defaultValue instead of throwing.
        /// </summary>
        protected ApplyMappingToAllType GetValue(Dictionary<string, string> valuesList, string valueName, ApplyMappingToAllType defaultValue)
        {
            if (valuesList.ContainsKey(valueName))
            {
                ApplyMappingToAllType result;

                try
                {
                    result = (ApplyMappingToAllType)Enum.Parse(typeof(ApplyMappingToAllType), valuesList[valueName]);
                }
                catch
                {
                    result = defaultValue;
                }

                return result;
            }

            return defaultValue;
        }


        /// <summary>
        /// Non-obligatory nodes always get valueForNonObligatory, whatever the attribute says.
        /// Obligatory nodes parse the attribute as in the enum overload above and get defaultValue
        /// when it is missing or invalid. As called from CustomRMLSchemeLoader,
        /// isObligatory="false" gives NotApplicable, and isObligatory="true" with no
        /// validationLevel gives Required.
        /// </summary>
        protected ValidationLevelType GetValue(Dictionary<string, string> valuesList, string valueName, ValidationLevelType valueForNonObligatory, ValidationLevelType defaultValue, bool isObligatory)
        {
            if (isObligatory == false)
            {
                return valueForNonObligatory;
            }

            if (valuesList.ContainsKey(valueName))
            {
                ValidationLevelType result;

                try
                {
                    result = (ValidationLevelType)Enum.Parse(typeof(ValidationLevelType), valuesList[valueName]);
                }
                catch
                {
                    result = defaultValue;
                }

                return result;
            }

            return defaultValue;
        }

        #endregion
    }
}
