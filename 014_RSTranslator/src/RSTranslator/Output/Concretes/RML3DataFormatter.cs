using SOLRETOR.Business;
using SOLRETOR.Business.Helpers;
using SOLRETOR.Business.Query;
using SOLRETOR.Data.Enums;
using RSTranslator.Output.Concretes;
using RSTranslator.Utils;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.IO;
using System.Linq;
using System.Xml;

namespace RSTranslator.Output.Concretes
{
    /// <summary>
    /// Data formatter for RML3 Output format
    /// </summary>
    public class RML3DataFormatter : BaseOutputDataFormatter
    {
        /// <summary>
        /// Root element name; Close writes the matching end element, so every row element written
        /// by WriteQueryResult sits inside it.
        /// </summary>
        const string STARTTAG = "positions";
        const string POSITIONS_DESCRIPTION_CONTAINER_NODE = "positionType";

        // all write functions automatically write to this XmlWriter
        XmlWriter _writer;
        XmlWriter streamWriter { get { return this._writer; } }
        string exePath;

        /// <summary>
        /// The filename will be the output file name for the RML3DataFormatter
        /// </summary>
        /// <param name="filename"></param>
        public RML3DataFormatter(string filename, string exePath)
        {
            this.exePath = exePath;
            PathHelper.EnsurePathExists(filename);

            // FileMode.Create truncates any existing file at this path, so each formatter instance
            // starts a fresh document.
            var output = new FileStream(filename, FileMode.Create, FileAccess.Write);
            var settings = new XmlWriterSettings
            {
                Indent = true,
                IndentChars = "\t",
                OmitXmlDeclaration = true,
                CloseOutput = true
            };
            // CloseOutput is set, so closing the XmlWriter in Close also closes the FileStream;
            // the stream is never closed separately.
            XmlWriter writer = XmlWriter.Create(output, settings);
            // With OmitXmlDeclaration set, WriteStartDocument emits no declaration; it still puts
            // the writer in document conformance mode, so a second root element would throw.
            writer.WriteStartDocument();
            // writes <positions> 
            writer.WriteStartElement(STARTTAG);

            // Every write in this class goes through this writer, so the root element stays open
            // until Close is called.
            this._writer = writer;

            enablePostProcess = EntryPoint.EnablePostProcess;
        }

        // calls the super class implementation + finalizes the document
        public override void Close()
        {
            // Close must run exactly once and after all WriteQueryResult calls; until then the
            // root element is open and the file is not well-formed.
            streamWriter.WriteEndElement(); // </positions> -- closes the positions start element
            streamWriter.WriteEndDocument();
            streamWriter.Flush();
            streamWriter.Close();
        }

        // sample output:
        #region Sample Output

        /*<?xml version="1.0" encoding="utf-16"?>
* <positions>
*       <security>
*               <instrumentGroup>bond</instrumentGroup>
*               <instrument>fixed</instrument>
*               <positionDescriptions>
*                       <positionDescription>
*                               <positionType>quantityInFinancialInstrument</positionType>
*                               <ccyCode>USD</ccyCode>
*                               <quantityInFinancialInstrument>100000</quantityInFinancialInstrument>
*                       </positionDescription>
*               </positionDescriptions>
*               <points>
*                       <pointGroup>
*                               <pointGroupDescription>
*                                       <componentName>MARKET SALE VAL</componentName>
*                               </pointGroupDescription>
*                               <point>
*                                       <securityPointDescription>
*                                               <pointLabel>MARKET SALE VAL</pointLabel>
*                                               <maturityDate>2001-03-15</maturityDate>
*                                       </securityPointDescription>
*                                       <value>50105</value>
*                               </point>
*                       </pointGroup>
*                       <pointGroup>
*                               <pointGroupDescription>
*                                       <componentName>MARKET SALE VAL</componentName>
*                               </pointGroupDescription>
*                               <point>
*                                       <securityPointDescription>
*                                               <pointLabel>MARKET SALE VAL</pointLabel>
*                                               <maturityDate>1999-03-15</maturityDate>
*                                       </securityPointDescription>
*                                       <value>50105</value>
*                               </point>
*                       </pointGroup>
*               </points>
*       </security>
*       <security>
*               <instrumentGroup>cdswap</instrumentGroup>
*               <instrument>cdswap</instrument>
*               <positionDescriptions>
*                       <positionDescription>
*                               <positionType>quantityInFinancialInstrument</positionType>
*                               <ccyCode>XEU</ccyCode>
*                               <quantityInFinancialInstrument>30000000</quantityInFinancialInstrument>
*                       </positionDescription>
*               </positionDescriptions>
*               <fixedCashflowStreams>
*                       <fixedCashflowStream>
*                               <ccyCode>XEU</ccyCode>
*                               <type>fixed</type>
*                               <streamDescription>Fee</streamDescription>
*                               <paymentFrequency>th12Months</paymentFrequency>
*                               <nextPaymentDate>1998-03-23</nextPaymentDate>
*                               <lastPaymentDate>1998-03-23</lastPaymentDate>
*                               <interestRate>0.000375</interestRate>
*                               <cashflows>
*                                       <securityCashflow>
*                                               <principal>0</principal>
*                                               <transferDate>1998-03-23</transferDate>
*                                               <interest>67.25</interest>
*                                       </securityCashflow>
*                               </cashflows>
*                       </fixedCashflowStream>
*               </fixedCashflowStreams>
*               <points>
*                       <pointGroup>
*                               <pointGroupDescription>
*                                       <componentName>SWAP MID FULL MAT</componentName>
*                               </pointGroupDescription>
*                               <point>
*                                       <securityPointDescription>
*                                               <pointLabel>SWAP MID FULL MAT</pointLabel>
*                                               <maturityDate>1999-03-15</maturityDate>
*                               </securityPointDescription>
*                                       <value>-0.00375</value>
*                               </point>
*                               <point>
*                                       <securityPointDescription>
*                                               <pointLabel>SWAP MID FULL MAT</pointLabel>
*                                               <maturityDate>2001-03-15</maturityDate>
*                                       </securityPointDescription>
*                                       <value>-0.00375</value>
*                               </point>
*                               </pointGroup>
*                       </points>
*       </security>
*       <security>
*               <instrumentGroup>cash</instrumentGroup>
*               <instrument>cash</instrument>
*               <positionDescriptions>
*                       <positionDescription>
*                               <positionType>quantityInFinancialInstrument</positionType>
*                               <ccyCode>USD</ccyCode>
*                               <quantityInFinancialInstrument>-50105</quantityInFinancialInstrument>
*                       </positionDescription>
*               </positionDescriptions>
*       </security>
*	</positions>
*   */
        #endregion
        public override List<string> WriteQueryResult(LayerType layerType, QueryInfo queryInfo, IDataReader dataReader, string idColumnName, src.Output.LayersConnector.LayersConnector layersConnector)
        {
            base.WriteQueryResult(layerType, queryInfo, dataReader, idColumnName, layersConnector);
            // Indices are taken from the reader before DataTable.Load consumes it.
            Dictionary<XmlNode, int> dataIndices = PrepareDataIndices(queryInfo, dataReader);

            List<string> processedIdList = new List<string>();

            DataTable dt = new DataTable();
            // Load reads the reader to its end, so the reader cannot be read again after this.
            dt.Load(dataReader);
            foreach (DataColumn item in dt.Columns)
                item.ReadOnly = false;
            DataColumn tempCol = dt.Columns[idColumnName];
            // Setting the id column as the primary key makes Load's rows fail with a constraint
            // error if two rows share an id, and a missing id column makes this null.
            dt.PrimaryKey = new DataColumn[] { tempCol };

            ConfigurationHelper configurationHelper = new ConfigurationHelper(exePath);

            foreach (DataRow row in dt.Rows)
            {
                // One element per row, named after the query, so the query name must be a valid
                // XML element name.
                streamWriter.WriteStartElement(queryInfo.Name);
                // outermost element will be security or whatever the query name is
                // each element will package one position

                // writes everything underneath the first fieldList - makes sure that query is not empty
                foreach (XmlNode child in queryInfo.FieldMapNode.ChildNodes)
                {
                    // Only elements become fields; text and comment nodes in the field map are
                    // skipped.
                    if (child is XmlElement)
                        WriteFieldList(layerType, queryInfo, child, row, dataIndices, configurationHelper);
                }

                // The row element is closed here so that each row ends as its own sibling element
                // under the root.
                streamWriter.WriteEndElement(); // each element must end when the row of data has ended - if you don't do this, the whole document
                streamWriter.Flush();
                // The id is read by index from the row, so indexForIDColumn must match the table's
                // column order, which Load keeps from the reader.
                string idValue = row[this.indexForIDColumn].ToString();
                processedIdList.Add(idValue);
            }
            return processedIdList;
        }


        // recursive function to write a nested field list
        // "Raw Rata" properties can be set - 
        // - if value is null for a field, nothing is written
        // - if XmlNode item value = anything else, it will be recognized as a Raw Rata format setting and kept as an XmlAttribute of the field
        // - for each data element; if the Raw Rata attribute is explicitly set to "escape", "unescape", "preserve", or "tag", data formatting will be handled accordingly,
        //   otherwise the default is "escape".
        //      "escape" - basic escaping of xml characters: ">", "<", and "&"
        //      "tag" - converts quotations and newlines to Rata tags
        //      "preserve" - writes the data unchanged
        // ex. <marketValue raw-rata="ESCAPE">Fun &amp; Games</marketValue> -> 
        // <marketValue>Fun &amp; Games</marketValue>

        void WriteFieldList(LayerType layerType, QueryInfo queryInfo, XmlNode fieldNode, DataRow dataRow, Dictionary<XmlNode, int> dataIndices, ConfigurationHelper configurationHelper)
        {
            // When a matching post-processing rule fires, the whole node and all its children are
            // left out of the output.
            if (this.ApplyPostProcessingRuleForFieldNode(queryInfo.PostProcessRules, fieldNode, dataRow, dataIndices))
                return;
            bool endElementNeeded = false;
            ProcessFieldNode(layerType, queryInfo, fieldNode, dataRow, dataIndices, configurationHelper, out endElementNeeded);
            // A unary element whose condition failed opened no start tag, so writing children or
            // an end tag here would unbalance the document.
            if (!endElementNeeded)
                return;

            foreach (XmlNode child in fieldNode.ChildNodes)
            {
                if (child is XmlElement)  // have to check for text elements - the query, itself has similar structure to the fields themselves
                    WriteFieldList(layerType, queryInfo, child, dataRow, dataIndices, configurationHelper);
            }
            // Closes the start tag that ProcessFieldNode opened for this node.
            streamWriter.WriteEndElement();
        }

        #region Post Process
        bool enablePostProcess = false;
        bool ApplyPostProcessingRuleForFieldNode(List<PostProcessRule> postProcessRules, XmlNode fieldNode, DataRow dataRow, Dictionary<XmlNode, int> dataIndices)
        {
            // Post-processing runs only when EntryPoint.EnablePostProcess was set when this
            // formatter was built.
            if (!this.enablePostProcess)
                return false;
            if (fieldNode.ChildNodes == null)
                return false;
            if (postProcessRules.Count() == 0)
                return false;
            // Rules are matched by the node's path string, built relative to the positionType
            // container, so a rule's WorkingNode must be written in that same form.
            string currentNodePath = PathHelper.BuildXSLTPathForNode(fieldNode, POSITIONS_DESCRIPTION_CONTAINER_NODE);
            if (String.IsNullOrEmpty(currentNodePath))
                return false;
            IEnumerable<PostProcessRule> relevantPostProcessRules = postProcessRules.Where(rule => rule.WorkingNode == currentNodePath);
            if (relevantPostProcessRules.Count() == 0)
                return false;
            foreach (PostProcessRule relevantRule in relevantPostProcessRules)
            {
                // A rule matches on the node itself or on any of its direct children; the first
                // match across all rules stops the search and returns true.
                if (this.CheckPostProcessCondition(fieldNode, relevantRule, dataRow, dataIndices))
                {
                    return true;
                }
                foreach (XmlNode childNode in fieldNode.ChildNodes)
                {
                    if (this.CheckPostProcessCondition(childNode, relevantRule, dataRow, dataIndices))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        bool CheckPostProcessCondition(XmlNode processedNode, PostProcessRule relevantRule, DataRow dataRow, Dictionary<XmlNode, int> dataIndices)
        {
            string processedNodePath = PathHelper.BuildXSLTPathForNode(processedNode, POSITIONS_DESCRIPTION_CONTAINER_NODE);
            List<KeyValuePair<string, XmlNode>> xmlProcessedNodes = GetChildrenWithPath(processedNode, POSITIONS_DESCRIPTION_CONTAINER_NODE);
            // The node's own path goes after its children's paths in the list handed to the rule.
            xmlProcessedNodes.Add(new KeyValuePair<string, XmlNode>(processedNodePath, processedNode));

            return relevantRule.CheckPostProcessCondition(xmlProcessedNodes, dataRow, dataIndices);
        }
        #endregion Post Process

        // this function was factored out because WriteFieldList was getting too large and complex
        void ProcessFieldNode(LayerType layerType, QueryInfo queryInfo, XmlNode fieldNode, DataRow dataRow, Dictionary<XmlNode, int> dataIndices, ConfigurationHelper configurationHelper, out bool endElementNeeded)
        {
            // True means a start tag was opened and the caller must write children and the end
            // tag.
            endElementNeeded = true;

            // for each field, the default xml node "format" and "remove-empty" unless an attribute containing "raw-rata" or "remove-if-empty" exists for this field
            QueryFieldValueFormat format = QueryFieldValueFormat.EscapeText;
            // The names of the format and remove-if-empty attributes come from app settings; if
            // either key is absent, the CompareTo calls below throw a NullReferenceException.
            string formatConfigKeyName = ConfigurationManager.AppSettings["PositionData_FieldMap_Format"];
            string removeIfEmptyKeyName = ConfigurationManager.AppSettings["PositionData_FieldMap_RemoveIfEmpty"];

            // unary Elements:
            if (UnaryProcessingHelper.CheckUnaryMappedElement(layerType, fieldNode, dataRow, dataIndices, configurationHelper))
            {
                object data = dataRow[dataIndices[fieldNode]];
                // A DBNull cell gives the type DBNull here, not the column's declared type.
                Type dataType = dataRow[dataIndices[fieldNode]].GetType();
                if (UnaryProcessingHelper.CheckAddUnaryElementCondition(queryInfo, fieldNode, data, dataType, dataIndices))
                {
                    streamWriter.WriteStartElement(fieldNode.Name);
                    endElementNeeded = true;
                    return;
                }
                // No start tag was written, so the caller skips this node and all its children.
                endElementNeeded = false;
                return;
            }

            // regular elements
            // open field tag:
            streamWriter.WriteStartElement(fieldNode.Name);

            // check RawRata options
            foreach (XmlAttribute attr in fieldNode.Attributes)
            {
                // first check if attribute is a format
                if (formatConfigKeyName.CompareTo(attr.Name) == 0)
                {
                    // The format comes from the row's data for this attribute, not from the
                    // attribute text; any value other than the four listed keeps ESCAPE.
                    switch (dataRow[dataIndices[attr]].ToString())
                    {
                        case "preserve":
                            format = QueryFieldValueFormat.PreserveFormatting;
                            break;
                        case "escape":
                            format = QueryFieldValueFormat.EscapeText;
                            break;
                        case "unescape":
                            format = QueryFieldValueFormat.UnescapeText;
                            break;
                        case "tag":
                            format = QueryFieldValueFormat.FormatAsTag;
                            break;
                    }
                }
                // is it an "always keep attribute" or "remove if empty" - check value
                else if (removeIfEmptyKeyName.CompareTo(attr.Name) != 0)
                {
                    streamWriter.WriteStartAttribute(attr.Name);
                    streamWriter.WriteValue(ApplyDataFormatting(QueryFieldValueFormat.EscapeText, dataRow[dataIndices[attr]], dataRow[dataIndices[attr]].GetType()));
                    streamWriter.WriteEndAttribute();  // </fieldName "attribute name" = "escaped value"
                }
            }
            // A field with no mapped value in the field map keeps its start tag, and its children
            // are written under it.
            if (String.IsNullOrEmpty(XmlConfig.GetConfigNodeValue(fieldNode)))
                return;
            // WriteRaw bypasses the XmlWriter's escaping, so the chosen format alone decides
            // whether the markup is well-formed.
            streamWriter.WriteRaw(ApplyDataFormatting(format, dataRow[dataIndices[fieldNode]], dataRow[dataIndices[fieldNode]].GetType()));
        }

        // three specialized types of data formatting
        // escape - formats the text so that it will not be treated as markup
        // unescape - unescapes the text
        // preserve - make no changes to the text at all
        // tag -  All " are replaced by *RATA*8*** and all newline characters and tabs are replaced by *RATA*0***.
        string ApplyDataFormatting(QueryFieldValueFormat format, object data, Type sqlType)
        {
            string dataString = data.ToString();
            if (data is DateTime)
                dataString = ((DateTime)data).ToString("yyyyMMdd");
            string dataValue = string.Empty;
            switch (format)
            {
                case QueryFieldValueFormat.EscapeText:
                    dataValue = StringHelper.EscapeRawRata(dataString);
                    break;
                case QueryFieldValueFormat.PreserveFormatting:
                    dataValue = dataString;
                    break;
                case QueryFieldValueFormat.FormatAsTag:
                    dataValue = StringHelper.TagRawRata(dataString);
                    break;
                case QueryFieldValueFormat.UnescapeText:
                    dataValue = StringHelper.UnescapeRawRata(dataString);
                    break;
            }
            return dataValue;
        }
    }
}
