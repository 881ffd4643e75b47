using SOLRETOR.Data.Enums;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace SOLRETOR.Business
{
    /// <summary>
    /// Without this, XmlSerializer could not handle the derived rule type when it meets it through
    /// the base class.
    /// </summary>
    [XmlInclude(typeof(ReduceIfEmptyPostProcessRule))]
    public abstract class PostProcessRule
    {
        private const string REDUCE_IF_EMPTY = "reduceIfEmptyRule";

        /// <summary>
        /// Gets or sets post-processing rule type.
        /// </summary>
        [XmlIgnore]
        public PostProcessRuleType RuleType { get; set; }
        /// <summary>
        /// Gets or sets xpath expression for parental node.
        /// </summary>
        [XmlAttribute("parentNode")]
        public string WorkingNode { get; set; }
        /// <summary>
        /// Gets or sets id of post-processing rule.
        /// </summary>
        [XmlAttribute("ID")]
        public int ID { get; set; }

        private readonly string DEFAULT_CONDITION_VALUE = string.Empty;

        /// <summary>
        /// Indicate whether the condition is met or not.
        /// </summary>
        /// <param name="relatedElements">List of related Xml element (bounded with this post-processing rule).</param>
        /// <param name="dataRow">Data row that is currently processed.</param>
        /// <param name="dataIndices">Reference index list for this data.</param>
        /// <returns>True or False about the state of the involved elements.</returns>
        public abstract bool CheckPostProcessCondition(List<KeyValuePair<string, XmlNode>> relatedElements,
                                                       DataRow dataRow, 
                                                       Dictionary<XmlNode, int> dataIndices);

        /// <summary>
        /// Method create a xml element for correct saving to file.
        /// </summary>
        /// <param name="xmlDocument">Xml document that contains post-processing rule.</param>
        /// <returns>Return xmlElement that contain post-processing rule.</returns>
        protected XmlElement GenerateEmptyNode(XmlDocument xmlDocument)
        {
            // Only ReduceIfEmpty maps to an element name; any other rule type throws
            // NotImplementedException.
            switch(this.RuleType)
            {
                case PostProcessRuleType.ReduceIfEmpty:
                    return (xmlDocument.CreateElement(REDUCE_IF_EMPTY));

                default:
                    throw new NotImplementedException();
            }    
        }

        /// <summary>
        /// Serialize post-processing rule to XmlElement.
        /// </summary>
        /// <param name="document">The document.</param>
        /// <returns> this post-processing rules serialized as an element.</returns>
        public XmlElement GeneratePostProcessNode(XmlDocument document)
        {
            // The empty prefix mapping keeps the xmlns:xsd and xmlns:xsi declarations off the
            // output element.
            XmlSerializerNamespaces ns = new XmlSerializerNamespaces();
            //Add empty namespace, xmlns:xsd and xmlns:xsi are added by default
            ns.Add("", "");
            // Serializes with the runtime type, so derived attributes and the derived XmlType name
            // are written.
            XmlSerializer xsOut = new XmlSerializer(this.GetType());
            MemoryStream stream = new MemoryStream();            
            XmlTextWriter writer = new XmlTextWriter(stream, Encoding.UTF8);
            XmlDocument doc = new XmlDocument();
            writer.Formatting = Formatting.Indented;
            writer.IndentChar = ' ';
            xsOut.Serialize(writer, this, ns);
            // The writer leaves the stream at its end; it must be rewound before Load reads it
            // back.
            stream.Seek(0, SeekOrigin.Begin);
            doc.Load(stream);

            // Nodes cannot be moved between documents, so the element is deep-imported into the
            // target document before it is returned.
            return (document.ImportNode(doc.DocumentElement, true) as XmlElement); ;
        }
    }
}
