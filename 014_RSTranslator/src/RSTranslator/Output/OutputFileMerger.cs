using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using SOLRETOR.Data.Enums;


namespace RSTranslator.Output
{
    /// <summary>
    /// Class implements merging XMLFiles created for each layer type into one new XMLFile structured
    /// in the following way:
    /// 
    /// <positionInformation>
    ///     <!--Body from Advanced XmlFile -->
    ///     <!--Body from Functional XmlFile -->
    ///     <!--Body from Integration XmlFile -->
    ///     <!--Body from Settlements XmlFile -->
    ///</positionInformation>
    /// </summary>
    internal class OutputFileMerger
    {

        /// <summary>
        /// Merges XMLFiles created by each layer output processors into one new output file.
        /// </summary>
        /// <param name="dataSource"> Specifies data source which contains <see cref="LayerType"/> as a key,
        /// and path to file as value.</param>
        /// <param name="decorator">Decorator which decorates new output file with its title and indents content. </param>
        /// <param name="outputFilePath">Path to merged file.</param>
        public static void Merge(MergeDataSource dataSource, IDocumentDecorator decorator, String outputFilePath)
        {
            // Lines are copied raw, so each layer file must already hold well-formed XML without a
            // declaration. Otherwise the merged document is invalid.
            using (var writer = XmlWriter.Create(outputFilePath))
            {
                writer.WriteStartDocument();
                writer.WriteWhitespace("\n");
                writer.WriteStartElement(decorator.GetRootNodeTitle());
                writer.WriteWhitespace("\n");

                foreach (KeyValuePair<LayerType, string> pair in dataSource)
                {
                    // Layers whose file is missing are silently left out of the merged output.
                    if (File.Exists(pair.Value))
                    {
                        using (var reader = File.OpenText(pair.Value))
                        {
                            string line = string.Empty;
                            while ((line = reader.ReadLine()) != null)
                            {
                                // Each copied line gets the decorator's prefix so the body sits
                                // indented under the root element.
                                writer.WriteWhitespace(decorator.GetLinePrefix());
                                writer.WriteRaw(line);
                                writer.WriteWhitespace("\n");
                            }
                        }
                    }
                }

                writer.WriteEndElement();
                writer.WriteEndDocument();
            }
        }
    }
}
