/*
 * A string dictionary that XmlSerializer can read and write, storing each entry as a Pair element
 * with Name and Value attributes.
 */
using System.Collections.Generic;
using System.Xml;
using System.Xml.Schema;
using System;
using System.Xml.Serialization;

namespace SOLRETOR.Business.Helpers
{
    public class SerializableStringDictionary : Dictionary<string, string>, IXmlSerializable
    {       
        public XmlSchema GetSchema()
        {
            return null;
        }

        /// <summary>
        /// Reads nodes until the end tag named after this object's runtime type. A node without a
        /// Name attribute raises FormatException, and a repeated Name overwrites the earlier value.
        /// </summary>
        public void ReadXml(XmlReader reader)
        {
            // An empty element holds no pairs; reading once moves the reader past it.
            if (reader.IsEmptyElement)
            {
                reader.Read();
                return;
            }
            while (reader.Read() && (reader.NodeType != XmlNodeType.EndElement || reader.LocalName != (GetType().Name)))
            {
                string name = reader["Name"];
                if (null == name)
                    throw new FormatException();
                string value = reader["Value"];
                this[name] = value;
            }
        }

        /// <summary>
        /// Only the Pair elements are written here, because the serializer writes the enclosing
        /// element.
        /// </summary>
        public void WriteXml(XmlWriter writer)
        {
            foreach (string key in this.Keys)
            {
                writer.WriteStartElement("Pair");
                writer.WriteAttributeString("Name", key);
                writer.WriteAttributeString("Value", this[key]);
                writer.WriteEndElement();
            }
        }
    }
}
