/*
 * Reads and writes a list of lookup settings as XML through XmlSerializer. Load turns the file at
 * a path into a LookUpConfiguration, and Save writes one back to a path, so the two round-trip the
 * same layout. Each LookUpSettings entry keeps its values as XML attributes on its element, not as
 * child elements.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

namespace MidaDor
{
    public class LookUpConfiguration
    {
        public List<LookUpSettings> Configuration = new List<LookUpSettings>();

        public static LookUpConfiguration Load(string path)
        {
            using (TextReader reader = new StreamReader(path))
            {
                var serializer = new XmlSerializer(typeof(LookUpConfiguration));
                var lookUpconfiguration = serializer.Deserialize(reader) as LookUpConfiguration;
                reader.Close();
                return lookUpconfiguration;
            }
        }

        public static void Save(string path, LookUpConfiguration configuration)
        {
            using (TextWriter writer = new StreamWriter(path))
            {
                var serializer = new XmlSerializer(typeof(LookUpConfiguration));
                serializer.Serialize(writer, configuration);
                writer.Close();
            }
        }

        public class LookUpSettings
        {
            /// <summary>
            /// The serializer calls this constructor before it applies the attributes it finds, so
            /// these defaults hold for any attribute absent from the file. LookupFile has no
            /// default here and stays null.
            /// </summary>
            public LookUpSettings()
            {
                LookupCol = string.Empty;
                Delim = ",";
                Prefix = string.Empty;
                ColumnName = string.Empty;
            }

            [XmlAttribute]
            public string LookupFile { get; set; }

            [XmlAttribute]
            public string LookupCol { get; set; }

            [XmlAttribute]
            public string ColumnName { get; set; }

            [XmlAttribute]
            public string Delim { get; set; }

            [XmlAttribute]
            public string Prefix { get; set; }
        }
    }
}
