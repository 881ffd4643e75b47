using System.Collections.Generic;
using SOLRETOR.Data;
using System.Xml.Serialization;
using System.IO;
using System.Xml;

namespace SOLRETOR.Business.LoadSave.RMLSchema
{
    /// <summary>
    /// Base for schema savers; subclasses write the schema itself, while the configuration is
    /// always written here as XML.
    /// </summary>
    public abstract class BaseRMLSchemaSaver
    {
        /// <summary>
        /// Saves the RML schema.
        /// </summary>
        /// <param name="configurationFileName">Name of the configuration file.</param>
        /// <param name="rmlSchemaFileName">Name of the RML schema file.</param>
        /// <param name="schema">The schema.</param>
        public abstract void SaveRMLSchema(string configurationFileName, string rmlSchemaFileName, RMLSchemaData schema);


        /// <summary>
        /// Saves the RML schema configuration.
        /// </summary>
        /// <param name="configurationFileName">Name of the configuration file.</param>
        /// <param name="configuration">The configuration.</param>
        public void SaveRMLSchemaConfiguration(string configurationFileName, RMLSchemaConfiguration configuration)
        {
            // The file is created or overwritten; the using block disposes the writer even if
            // serialisation throws.
            using (TextWriter writer = new StreamWriter(configurationFileName))
            {
                // The configuration type must be serialisable by XmlSerializer: a public type with
                // a parameterless constructor.
                XmlSerializer serializer = new XmlSerializer(typeof(RMLSchemaConfiguration));
                serializer.Serialize(writer, configuration);
                writer.Close();
            }
        }

        /// <summary>
        ///  Builds  the  XML node with attributeList.
        /// </summary>
        /// <param name="dic">The attributes.</param>
        /// <param name="xmlElement">The XML element.</param>
        protected void BuildAttributesListXMLNode(Dictionary<string,string> dic, XmlElement xmlElement)
        {
            // SetAttribute replaces an attribute that has the same name, so dictionary entries
            // overwrite attributes already on the element.
            foreach (var pair in dic)
            {
                xmlElement.SetAttribute(pair.Key, pair.Value);
            }
        }
    }
}
