/*
 * Writes query result rows as an indented XML file by walking a DB-mappings XML tree of field
 * nodes alongside one data row at a time. The constructor creates the output file. Open writes the
 * root element named by the layer settings, and Close ends it, so Open must come before any field
 * writing and Close must come last. For each field node, matching post-processing rules are
 * checked first and can suppress the node entirely. Otherwise ProcessFieldNode writes the start
 * tag, attributes and content, and WriteFieldList or the caller closes the element. Lookup
 * preprocessing turns referenced columns into strings and replaces their values before rows are
 * written.
 */
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Xml;
using SOLRETOR.Business;
using SOLRETOR.Business.Helpers;
using SOLRETOR.Business.Query;
using SOLRETOR.Data.Enums;
using RSTranslator.src.Output.LayersConnector;
using RSTranslator.src.Output.LayersConnector.Data;
using RSTranslator.Utils;

namespace RSTranslator.Output.Concretes
{
    /// <summary>
    /// Base class for RM L4 formatters.
    /// </summary>
    public class RML4BaseDataFormatter : BaseOutputDataFormatter
    {
        private const string STARTTAG = "positions";
        /// <summary>
        /// Owned by this instance; because CloseOutput is set, closing this writer also closes the
        /// underlying FileStream.
        /// </summary>
        private XmlWriter _writer;
        /// <summary>
        /// Read once at construction; when false, GetRelevantRules returns an empty list, so no
        /// post-processing rule can suppress an element or attribute.
        /// </summary>
        private bool enablePostProcess;
              
        protected ConfigurationHelper configurationHelper;

        /// <summary>
        /// Root name passed to the path builder, so node paths compared with rule WorkingNode
        /// values are built relative to this container node.
        /// </summary>
        private const string POSITIONS_DESCRIPTION_CONTAINER_NODE = "fieldMapList";
        protected XmlWriter StreamWriter { get { return this._writer; } }

        public RML4BaseDataFormatter(string filename, string exePath)
        {
            this.configurationHelper = new ConfigurationHelper(exePath);
            PathHelper.EnsurePathExists(filename);
            // FileMode.Create truncates an existing file with the same name.
            var writeStream = new FileStream(filename, FileMode.Create, FileAccess.Write);
            var writerSettings = new XmlWriterSettings();
            writerSettings.Indent = true;
            writerSettings.IndentChars = "\t";
            // With the declaration omitted, the WriteStartDocument call in Open emits no XML
            // declaration.
            writerSettings.OmitXmlDeclaration = true;
            writerSettings.CloseOutput = true;
            this._writer = XmlWriter.Create(writeStream, writerSettings);
            this.enablePostProcess = EntryPoint.EnablePostProcess;
        }

        public override void Open(LayerType layerType)
        {
            // Runs before the root tag lookup below, which reads LayerType through LayerSettings.
            base.Open(layerType);
            this._writer.WriteStartDocument();
            this._writer.WriteStartElement(this.LayerSettings("PositionData_StartTag"));
        }

        public override void Close()
        {
            // Ends the root element opened in Open; WriteEndDocument then closes any elements
            // still left open.
            this.StreamWriter.WriteEndElement();
            this.StreamWriter.WriteEndDocument();
            this.StreamWriter.Flush();
            this.StreamWriter.Close();
        }

        /// <summary>
        /// Hook for registering XML element
        /// Base implementation registers the element with the layers connector
        /// </summary>
        public virtual void RegisterXMLElement(XMLElementData elementData, LayersConnector layersConnector)
        {
            // Subclasses can override this to change or skip registration of each written element
            // with the connector.
            layersConnector.RegisterXMLElement(elementData);
        }

        /// <summary>
        /// Writes only this node's start tag, attributes and content, without visiting children or
        /// closing the element; the caller must traverse children itself and write the end element
        /// when endElementNeeded comes back true.
        /// </summary>
        public void WriteFieldListNonRecursive(LayerType layerType, QueryInfo queryInfo, XmlNode fieldNode, DataRow dataRow, Dictionary<XmlNode, int> dataIndices, LayersConnector layersConnector, out bool endElementNeeded)
        {
            endElementNeeded = true;

            var postProcessingApplied = ApplyPostProcessingRuleForFieldNode(queryInfo.PostProcessRules, fieldNode, dataRow, dataIndices);
            if (postProcessingApplied)
            {
                // A matching rule means nothing was written for this node, so the caller must not
                // write an end tag.
                endElementNeeded = false;
                return;
            }
            this.ProcessFieldNode(layerType, queryInfo, fieldNode, dataRow, dataIndices, layersConnector, out endElementNeeded);
            
        }

        /// <summary>
        /// Prints out XML fragment from query resulting dataset
        /// </summary>
        /// <param name="queryInfo">Current query information</param>
        /// <param name="fieldNode">DB mappings XML node for current traversing position</param>
        /// <param name="dataRow">Current data row from resulting dataset</param>
        /// <param name="dataIndices">Dictionary relating table fields with their index in dataRow</param>
        public void WriteFieldList(LayerType layerType, QueryInfo queryInfo, XmlNode fieldNode, DataRow dataRow, Dictionary<XmlNode,int> dataIndices, LayersConnector layersConnector)
        {
            // A matching rule skips the whole subtree: no start tag, no children, no end tag.
            var postProcessingApplied = ApplyPostProcessingRuleForFieldNode(queryInfo.PostProcessRules, fieldNode, dataRow, dataIndices);
            if (postProcessingApplied)
            {
                return;
            }
            bool writeEndTag;
            this.ProcessFieldNode(layerType, queryInfo, fieldNode, dataRow, dataIndices, layersConnector, out writeEndTag);
            // False only when a unary element was not started, in which case its children are
            // skipped as well.
            if (!writeEndTag)
            {
                return;
            }
            // Non-element children such as text or comments are ignored; each element child is
            // written recursively against the same data row before this element is closed.
            foreach (XmlNode childNode in fieldNode.ChildNodes)
            {
                if (childNode is XmlElement)
                {
                    WriteFieldList(layerType, queryInfo, childNode, dataRow, dataIndices, layersConnector);
                }
            }
            this.StreamWriter.WriteEndElement();
        }

        #region Post-processing stuff
        /// <summary>
        /// Returns true at the first relevant rule whose condition holds for the node itself or for
        /// any direct child node; with no relevant rules it returns false.
        /// </summary>
        private bool ApplyPostProcessingRuleForFieldNode(List<PostProcessRule> postProcessRules, XmlNode fieldNode, DataRow dataRow, Dictionary<XmlNode,int> dataIndices)
        {
            var relevantRules = this.GetRelevantRules(postProcessRules, fieldNode);
            foreach (var relevantRule in relevantRules)
            {
                if (CheckPostProcessCondition(fieldNode, relevantRule, dataRow, dataIndices))
                {
                    return true;
                }
                foreach (XmlNode childNode in fieldNode.ChildNodes)
                {
                    if (CheckPostProcessCondition(childNode, relevantRule, dataRow, dataIndices))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// The attribute is dropped when a ReduceIfEmpty rule matches its value or when any
        /// expression rule holds; the second check runs only if the first one fails.
        /// </summary>
        private bool ApplyPostProcessingRuleForAttribute(List<PostProcessRule> postProcessRules, XmlNode fieldNode, string attributeName, string attributeValue, DataRow dataRow, Dictionary<XmlNode,int> dataIndices)
        {
            var relevantRules = this.GetRelevantRules(postProcessRules, fieldNode, attributeName);
            return ApplyReduceIfEmptyRuleForAttribute(attributeValue, relevantRules)
                   || ApplyExpressionRuleForAttribute(fieldNode, attributeValue, relevantRules, dataRow, dataIndices);
        }

        private bool ApplyReduceIfEmptyRuleForAttribute(string attributeValue, List<PostProcessRule> relevantRules)
        {
            var rawReduceEmptyRules = relevantRules.Where(o => o.RuleType == PostProcessRuleType.ReduceIfEmpty);
            var reduceRules = new List<ReduceIfEmptyPostProcessRule>();
            foreach (var rawRule in rawReduceEmptyRules)
            {
                reduceRules.Add(rawRule as ReduceIfEmptyPostProcessRule);
            }
            // Uses ordinal string equality against the already formatted attribute value, so a
            // value that differs only in case or escaping does not match.
            return reduceRules.Any(o => o.ConditionValue == attributeValue);
        }

        private bool ApplyExpressionRuleForAttribute(XmlNode fieldNode, string attributeValue,
            List<PostProcessRule> relevantRules, DataRow dataRow, Dictionary<XmlNode,int> dataIndices)
        {
            var checkPostProcessingRules = relevantRules.Where(o => o.RuleType == PostProcessRuleType.Expression)
                .Select(rawRule => rawRule as ExpressionPostProcessRule)
                .ToList();

            var postProcessingApplied = false;
            // Every expression rule is evaluated without an early exit, and the result is true if
            // any rule holds; the condition is checked against the owning field node, not against
            // the attribute.
            checkPostProcessingRules.ForEach(rule =>
            {
                if (CheckPostProcessCondition(fieldNode, rule, dataRow, dataIndices))
                {
                    postProcessingApplied = true;
                }
            });
            return postProcessingApplied;
        }

        /// <summary>
        /// Filters the rules by global switch, emptiness and node name, then by path; element rules
        /// additionally need a matching postProcessRuleID.
        /// </summary>
        private List<PostProcessRule> GetRelevantRules(List<PostProcessRule> postProcessRules, XmlNode fieldNode, string attributeName = null)
        {
            var relevantRules = new List<PostProcessRule>();
            if (!this.enablePostProcess)
            {
                return relevantRules;
            }
            if (postProcessRules.Count() == 0)
            {
                return relevantRules;
            }
            if (string.IsNullOrEmpty(fieldNode.Name))
            {
                return relevantRules;
            }
            var xsltPath = PathHelper.BuildXSLTPathForNode(fieldNode, POSITIONS_DESCRIPTION_CONTAINER_NODE);
            if (!string.IsNullOrEmpty(attributeName))
            {
                // For an attribute, the rule path is the node's path followed by "/" and the
                // attribute name.
                xsltPath = xsltPath + "/" + attributeName;
            }

            var checkPostProcessingRules = postProcessRules.Where(rule => xsltPath == rule.WorkingNode);

            // Attribute rules match by path alone, while element rules must also have an ID equal
            // to the mapping node's postProcessRuleID attribute; a node without that attribute
            // gets no element rules even when paths match.
            if (!string.IsNullOrEmpty(attributeName))
            {
                relevantRules.AddRange(checkPostProcessingRules);
            }
            else
            {
                var nodePostProcessRuleIDAttribute = fieldNode.Attributes["postProcessRuleID"];
                if (nodePostProcessRuleIDAttribute != null)
                {
                    var postProcessRuleID = nodePostProcessRuleIDAttribute.Value;
                    checkPostProcessingRules = checkPostProcessingRules.Where(rule => rule.ID.ToString() == postProcessRuleID);
                    relevantRules.AddRange(checkPostProcessingRules);
                }

                
            }
            return relevantRules;
        }

        /// <summary>
        /// Adds the node itself, with its own path, to the (path, node) pairs from
        /// GetChildrenWithPath, and lets the rule evaluate against that list plus the current row
        /// and index map.
        /// </summary>
        private bool CheckPostProcessCondition(XmlNode processedNode, PostProcessRule relevantRule, DataRow dataRow, Dictionary<XmlNode,int> dataIndices)
        {
            var nodePath = PathHelper.BuildXSLTPathForNode(processedNode, POSITIONS_DESCRIPTION_CONTAINER_NODE);
            var childrenNodes = this.GetChildrenWithPath(processedNode, POSITIONS_DESCRIPTION_CONTAINER_NODE);
            childrenNodes.Add(new KeyValuePair<string,XmlNode>(nodePath, processedNode));
            return relevantRule.CheckPostProcessCondition(childrenNodes, dataRow, dataIndices);
        }
        #endregion

        private void ProcessFieldNode(LayerType layerType, QueryInfo queryInfo, XmlNode fieldNode, DataRow dataRow, Dictionary<XmlNode,int> dataIndices, LayersConnector layersConnector, out bool endElementNeeded)
        {
            endElementNeeded = true;
            // The default is escaped text, and a format attribute may change it; this applies only
            // to element content, because attributes are always formatted with EscapeText.
            var outputFormat = QueryFieldValueFormat.EscapeText;
            var outputFormatAttribute = LayerSettings("PositionData_FieldMap_Format");
            var removeIfEmptyAttribute = LayerSettings("PositionData_FieldMap_RemoveIfEmpty");

            var needsUnaring = UnaryProcessingHelper.CheckUnaryMappedElement(layerType, fieldNode, dataRow, dataIndices, configurationHelper);
            var isInUnaryGroup = UnaryProcessingHelper.CheckUnaryMappedElementInGroup(layerType, fieldNode, configurationHelper);

            // A unary element outside a unary group gets at most a bare start tag, with no
            // attributes or content; endElementNeeded reports whether that tag was written.
            if (needsUnaring && !isInUnaryGroup)
            {
                // The field node must have an entry in dataIndices, or the lookup throws
                // KeyNotFoundException.
                var feldValue = dataRow[dataIndices[fieldNode]];
                var fieldType = dataRow[dataIndices[fieldNode]].GetType();
                var addElement = UnaryProcessingHelper.CheckAddUnaryElementCondition(queryInfo, fieldNode, feldValue, fieldType, dataIndices);
                if (addElement)
                {
                    StreamWriter.WriteStartElement(fieldNode.Name);
                    endElementNeeded = true;
                }
                else
                {
                    endElementNeeded = false;
                }

                return;
            }
            this.StreamWriter.WriteStartElement(fieldNode.Name);

            var attributeDataList = new List<XMLAttributeData>();
            // Configuration attributes (format, remove-if-empty, postProcessRuleID and the unary
            // group key) are consumed or skipped here; every other attribute becomes an output
            // attribute unless a rule reduces it.
            foreach (XmlAttribute attribute in fieldNode.Attributes)
            {
                if (attribute.Name == configurationHelper.LayerSettings(layerType, "IsUnaryGroupItemTag") &&
                    attribute.Value == "true")
                {
                    continue; //neprocessujeme unarizační klíč, který je součástí Uniary group ID kombinace
                }
                else
                {
                    // The index is looked up before the format, remove-if-empty and
                    // postProcessRuleID skips, so those attributes also need entries in
                    // dataIndices; only the unary key attribute is exempt.
                    var index = dataIndices[attribute];

                    if (outputFormatAttribute.CompareTo(attribute.Name) == 0)
                    {
                        // The row value selects the content format, for example "tag" gives
                        // FormatAsTag; matching is case-sensitive, and an unrecognised value keeps
                        // the previous format.
                        switch (dataRow[index].ToString())
                        {
                            case "preserve":
                                outputFormat = QueryFieldValueFormat.PreserveFormatting;
                                break;
                            case "escape":
                                outputFormat = QueryFieldValueFormat.EscapeText;
                                break;
                            case "unescape":
                                outputFormat = QueryFieldValueFormat.UnescapeText;
                                break;
                            case "tag":
                                outputFormat = QueryFieldValueFormat.FormatAsTag;
                                break;
                        }

                        continue;
                    }
                    if (removeIfEmptyAttribute.CompareTo(attribute.Name) == 0)
                    {
                        continue;
                    }
                    var attributeName = attribute.Name;

                    if (attributeName == "postProcessRuleID")
                    {
                        continue;
                    }
                    var attributeDataType = dataRow.Table.Columns[index].DataType;
                    // The unformatted text is kept next to the escaped value so both can be passed
                    // on in XMLAttributeData.
                    var attributeValueRaw = dataRow[index].ToString();
                    var attributeValue = StringHelper.ApplyDataFormatting(QueryFieldValueFormat.EscapeText, dataRow[index], attributeDataType);

                    // A reduced attribute is neither written nor added to attributeDataList, so
                    // element registration never sees it.
                    var reducingDone = ApplyPostProcessingRuleForAttribute(queryInfo.PostProcessRules, fieldNode, attributeName,
                                                                           attributeValue, dataRow, dataIndices);

                    if (reducingDone)
                    {
                        continue;
                    }

                    attributeDataList.Add(new XMLAttributeData(attributeDataType, attributeName, attributeValueRaw, attributeValue));
                    this.StreamWriter.WriteStartAttribute(attributeName);
                    this.StreamWriter.WriteValue(attributeValue);
                    this.StreamWriter.WriteEndAttribute();


                }
            }
            // Content is written only when the mapping node carries a configuration value. The row
            // value is then formatted with the chosen outputFormat, and the element is registered
            // with its collected attributes before the content is written.
            if (XmlConfig.GetConfigNodeValue(fieldNode) != string.Empty)
            {
                var index = dataIndices[fieldNode];
                var dataType = dataRow.Table.Columns[index].DataType;
                var elementName = fieldNode.Name;
                var elementContentRaw = dataRow[index].ToString();
                var elementContent = StringHelper.ApplyDataFormatting(outputFormat, dataRow[index], dataType);

                var elementData = new XMLElementData(dataType, elementName, elementContentRaw, elementContent, attributeDataList);

                RegisterXMLElement(elementData, layersConnector);
                // WriteRaw bypasses XmlWriter escaping, so the escaping of the content depends
                // entirely on the outputFormat applied above.
                this.StreamWriter.WriteRaw(elementContent);
            }

       }

        /// <summary>
        /// Resolves keys for the layer currently held in LayerType, which Open sets up through the
        /// base class.
        /// </summary>
        protected string LayerSettings(string key)
        {
            return configurationHelper.LayerSettings(this.LayerType, key);
        }

        /// <summary>
        /// For each field with a lookup rule, replaces its column with a string-typed copy that has
        /// the same name and position, so textual replacement values can be stored whatever the
        /// original column type was; each row is then rewritten by PreprocessRowForLookUp.
        /// </summary>
        protected void PreprocessTableForLookUp(DataTable dataTable, QueryInfo queryInfo)
        {
            foreach (var field in queryInfo.FieldList)
            {
                if (field.ReferenceLookUpRule != null)
                {
                    var originalColumnName = field.FieldNameUnique;
                    if (dataTable.Columns.Contains(originalColumnName))
                    {
                        var originalColumnOrdinal = dataTable.Columns[originalColumnName].Ordinal;
                        // The temporary name is the original name plus ColumnNameToAdd; if a
                        // column with that name already exists, Columns.Add throws
                        // DuplicateNameException.
                        var replacementColumnName = originalColumnName + field.ReferenceLookUpRule.ColumnNameToAdd;
                        var newColumn = dataTable.Columns.Add(replacementColumnName);
                        newColumn.DataType = typeof(string);
                        // Copies each value as text; DBNull becomes an empty string through
                        // ToString.
                        for (var rowIndex = 0; rowIndex < dataTable.Rows.Count; rowIndex++)
                        {
                            var row = dataTable.Rows[rowIndex];
                            row[replacementColumnName] = row[originalColumnName].ToString();
                        }
                        // Removing the original, renaming the copy and restoring the ordinal keeps
                        // the column's name and index unchanged for later lookups by position.
                        dataTable.Columns.Remove(originalColumnName);
                        newColumn.ColumnName = originalColumnName;
                        newColumn.SetOrdinal(originalColumnOrdinal);
                    }
                }    
            }
            
            foreach (DataRow row in dataTable.Rows)
            {
                PreprocessRowForLookUp(row, queryInfo);
            }

        }

        /// <summary>
        /// Non-empty values are replaced with the provider's result; a null result clears the value
        /// to an empty string, and empty values are left unchanged.
        /// </summary>
        private void PreprocessRowForLookUp(DataRow dataRow, QueryInfo queryInfo)
        {
            foreach (var field in queryInfo.FieldList)
            {
                if (field.ReferenceLookUpRule != null)
                {
                    var currentFieldName = field.FieldNameUnique;
                    if (dataRow.Table.Columns.Contains(currentFieldName))
                    {
                        var currentValue = dataRow[currentFieldName].ToString();
                        if (!string.IsNullOrEmpty(currentValue))
                        {
                            var replacementValue = queryInfo.QueryData.lookUpDataProvider.GetValueForReplacement(currentValue, field.ReferenceLookUpRule);
                            if (replacementValue != null)
                            {
                                dataRow[currentFieldName] = replacementValue;
                            }
                            else
                            {
                                dataRow[currentFieldName] = string.Empty;
                            }
                        }
                    }
                }
            }
        }
    }
}
