/*
 * Turns a layer's XML mapping configuration into a QueryData object. That object holds the source
 * type and connection string, lookup rules, a global filter, an optional holdings filter and one
 * QueryInfo per position node, each with its own filter expression and field map. Every XPath and
 * element name comes from LayerSettings, which reads per-layer settings through the
 * ConfigurationHelper, so Configure must set the helper and the layer type before any other method
 * runs. Filter XML is parsed recursively into QueryFilterExpression trees, and field maps are
 * flattened depth-first into QueryFieldClause lists. A position that throws while it is being read
 * is left out of the result.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;
using SOLRETOR.Business.Helpers;
using SOLRETOR.Data;
using SOLRETOR.Data.Enums;
using static System.String;

namespace SOLRETOR.Business.Query
{
    public class LayerQueryBuilder
    {
        /// <summary>
        /// Layer type that LayerSettings uses to pick which layer's settings to read; it is set by
        /// Configure.
        /// </summary>
        private LayerType builderLayerType;
        /// <summary>
        /// Created by Configure from the executable path; every settings lookup in this class goes
        /// through it.
        /// </summary>
        private ConfigurationHelper configurationHelper;
        public QueryData Configure(LayerType layerType, string configuration, string connectionString, string executablePath, ILogBuilder logBuilder)
        {
            // Both fields must be set before the first LayerSettings call, because every XPath
            // below is read through them.
            this.configurationHelper = new ConfigurationHelper(executablePath);
            builderLayerType = layerType;

            XmlDocument doc = new XmlDocument();
            try
            {
                // The configuration argument is either a path or the XML itself: an existing file
                // is loaded, and anything else is parsed as XML text. Any load failure is logged
                // with its message and rethrown as ConfigurationErrorsException, which carries
                // only a generic message.
                if (File.Exists(configuration))
                    doc.Load(configuration);
                else
                {
                    doc.LoadXml(configuration);
                }
            }
            catch (Exception ex)
            {
                logBuilder.WriteLine(LogCategory.Error, "Error: Can't load configuration XML file. " + ex.Message);
                throw new ConfigurationErrorsException("Configuration is not valid");
            }

            XmlNode SourceTypeNode = null;
            XmlNode SourceConnectionStringNode = null;
            XmlNode currentPositionNode = null;

            QueryData queryData = new QueryData();
            // Column types are read before any required-node check. A duplicate column name, or an
            // element without a name or type attribute, throws here outside any catch and leaves
            // Configure.
            queryData.sourceColumnTypes = GetSourceColumnTypes(doc);

            // The source type is required: a missing node or empty text is logged, and
            // configuration ends with ConfigurationErrorsException.
            SourceTypeNode = doc.SelectSingleNode(LayerSettings("SourceType_XPath"));
            if (SourceTypeNode == null || SourceTypeNode.InnerText == null || SourceTypeNode.InnerText.Length == 0)
            {
                logBuilder.WriteLine(LogCategory.Error, "Error: Source type is not specified. XPath expression is " + LayerSettings("SourceType_XPath"));
                throw new ConfigurationErrorsException("Configuration is not valid");
            }
            queryData.sourceDataType = SourceTypeNode.InnerText;

            SourceConnectionStringNode = doc.SelectSingleNode(LayerSettings("SourceConnectionString_XPath"));
            if (SourceConnectionStringNode == null || SourceConnectionStringNode.InnerText == null || SourceConnectionStringNode.InnerText.Length == 0)
            {
                logBuilder.WriteLine(LogCategory.Error, "Error: Source connection string is not specified. XPath expression is " + LayerSettings("SourceConnectionString_XPath"));
                throw new ConfigurationErrorsException("Configuration is not valid");
            }
            // A non-empty connectionString argument wins over the XML value, but the XML node is
            // still required by the check above.
            if (String.IsNullOrEmpty(connectionString))
                queryData.sourceConnectionString = SourceConnectionStringNode.InnerText;
            else
                queryData.sourceConnectionString = connectionString;

            queryData.queryDict = new Dictionary<string, QueryInfo>();

            // Having no position nodes is a warning, not an error: Configure returns null before
            // lookup rules and filters are loaded, and SourceDataProvider.GetQueryData treats that
            // null as a failure.
            XmlNodeList PositionsList = doc.SelectNodes(LayerSettings("PositionData_XPath"));
            if (PositionsList == null || PositionsList.Count == 0)
            {
                logBuilder.WriteLine(LogCategory.Warning, "Warning: Position data nodes not found for layer: " + layerType.ToString());
                return null;
            }
            XmlNode lookUpNode = doc.SelectSingleNode(LayerSettings("LookUp_XPath"));
            // Lookup rules must be loaded before BuildFieldMap runs, because each field value is
            // matched against queryData.lookUpRules when its clause is built.
            LoadLookUpRules(lookUpNode, queryData);

            queryData.lookUpDataProvider = new LookUpDataProvider();
            queryData.lookUpDataProvider.Init(queryData.lookUpRules);

            XmlNode globalFilterNode = doc.SelectSingleNode(LayerSettings("GlobalFilter_XPath"));
            // A missing global filter leaves globalFilterExpression null, which
            // SourceDataProvider.GetFiletersString treats as having no global filter.
            if (globalFilterNode == null)
            {
                logBuilder.WriteLine(LogCategory.Warning, "Global Filter is not found, skipping");
                queryData.globalFilterExpression = null;
            }
            else
            {
                queryData.globalFilterExpression = new QueryFilterExpression();
                BuildFilterExpression(globalFilterNode, queryData.globalFilterExpression, logBuilder);
            }

            // Only the Holdings layer gets a holding-only filter: a single clause pairing the
            // holding column with " IS NOT NULL". A missing HoldingID node is logged as an error
            // but does not stop configuration.
            if (layerType == LayerType.Holdings)
            {
                string nodeQuery = LayerSettings("HoldingIDColumn_XPath");
                XmlNode holdingNode = doc.SelectSingleNode(LayerSettings("HoldingIDColumn_XPath"));
                if (holdingNode == null)
                {
                    logBuilder.WriteLine(LogCategory.Error,
                        $"HoldingIDColumn_XPath Node Filter is defined as {nodeQuery}, but its value is NULL. Please check you've applied mapping for HoldingID tree item on the Holdings page.");
                }
                else
                {
                    queryData.holdingColumnName = holdingNode.InnerText;
                    queryData.holdingOnlyFilterExpression = new QueryFilterExpression();
                    queryData.holdingOnlyFilterExpression.AddToken(new QueryFilterClause(queryData.holdingColumnName, " IS NOT NULL"));
                }
            }

            int pIndex = 0;
            // The try covers the whole body of each iteration. Any exception, including the
            // ConfigurationErrorsException thrown below, ends in the empty catch, so that position
            // is skipped and the loop goes on to the next one.
            foreach (XmlNode positionNode in PositionsList)
                try
                {
                    // SourceTypeNode and SourceConnectionStringNode are reused here for the
                    // position name and internal name. The internal name's InnerText is read
                    // directly when QueryInfo is built, so a missing internal-name node makes this
                    // position throw and be skipped.
                    SourceTypeNode = positionNode.SelectSingleNode(LayerSettings("PositionData_Name_XPath"));
                    if (SourceTypeNode == null || SourceTypeNode.InnerText == null || SourceTypeNode.InnerText.Length == 0)
                    {
                        logBuilder.WriteLine(LogCategory.Error, "Error: Position name is empty for XPath " +
                                            LayerSettings("PositionData_Name_XPath"));
                        throw new ConfigurationErrorsException("Configuration is not valid");
                    }
                    SourceConnectionStringNode = positionNode.SelectSingleNode(LayerSettings("PositionData_Internal_Name_XPath"));

                    // The extra-info rule name is optional; when it is absent, QueryInfo gets an
                    // empty rule name.
                    currentPositionNode = positionNode.SelectSingleNode(LayerSettings("PositionData_Extra_Info_Rule_Name_XPath"));

                    var postProcessRules = GetPostProcessRules(positionNode);
                    // Unlike the other lookups, the separated destination uses the fixed element
                    // names extraInfo and separatedFileDestination rather than layer settings.
                    var separatedDestination = GetSeparatedDestinationForPositionType(positionNode.SelectSingleNode("extraInfo"));

                    QueryInfo queryInfo = new QueryInfo(SourceTypeNode.InnerText, SourceConnectionStringNode.InnerText, queryData, postProcessRules, currentPositionNode != null ? currentPositionNode.InnerText : "", separatedDestination);
                    if (currentPositionNode != null)
                        queryInfo.RuleName = currentPositionNode.InnerText;

                    queryInfo.ProcessingType = GetProcessingType(positionNode, layerType);

                    logBuilder.WriteLine(LogCategory.Output, "Found query " + queryInfo.Name);

                    // A per-position table name overrides the global one and is reported as a
                    // warning.
                    SourceTypeNode = positionNode.SelectSingleNode(LayerSettings("PositionData_TableName_XPath"));
                    if (SourceTypeNode != null && SourceTypeNode.InnerText != null && SourceTypeNode.InnerText.Length != 0)
                    {
                        logBuilder.WriteLine(LogCategory.Warning,
                            "Warning: Query " + queryInfo.Name +
                            " have table name additionally specified. This overrides globally set value.");
                        queryInfo.TableName = SourceTypeNode.InnerText;
                    }
                    SourceTypeNode = positionNode.SelectSingleNode(LayerSettings("PositionData_FilterList_XPath"));

                    // An empty position filter is recorded in FilteringErrors before the throw.
                    // The throw only drops this position, but the recorded message later makes
                    // SourceDataProvider.GetSourceTable fail with it.
                    if (SourceTypeNode == null || SourceTypeNode.InnerText == null || SourceTypeNode.InnerText.Length == 0)
                    {
                        string logMessage = "Error in query " + queryInfo.Name + ": Position filter is empty for XPath " +
                                            LayerSettings("PositionData_FilterList_XPath");
                        queryData.FilteringErrors.Add(logMessage);
                        logBuilder.WriteLine(LogCategory.Error, logMessage);
                        throw new ConfigurationErrorsException("Configuration is not valid");
                    }
                    // Tokens go straight into this QueryInfo's own FilterExpression; a malformed
                    // filter element throws from BuildFilterExpression and drops the position.
                    BuildFilterExpression(SourceTypeNode, queryInfo.FilterExpression, logBuilder);

                    SourceTypeNode = positionNode.SelectSingleNode(LayerSettings("PositionData_FieldMap_XPath"));
                    queryInfo.FieldMapNode = SourceTypeNode;

                    // A field map counts as empty only when it has neither text nor markup. That
                    // case is logged, but the position is still kept with no fields and with a
                    // FieldMapNode that may be null.
                    if (SourceTypeNode == null || (IsNullOrEmpty(SourceTypeNode.InnerText) && IsNullOrEmpty(SourceTypeNode.InnerXml)))
                    {
                        logBuilder.WriteLine(LogCategory.Error, "Error in query " + queryInfo.Name +
                                            ": Position fieldmap is empty for XPath " +
                                            LayerSettings("PositionData_FieldMap_XPath"));
                    }
                    else
                        foreach (XmlNode nodeFieldMap in queryInfo.FieldMapNode.ChildNodes)
                            if (nodeFieldMap is XmlElement)
                                BuildFieldMap(nodeFieldMap, queryInfo);

                    // Keys append a running index so positions that share a name do not overwrite
                    // each other: two positions named P become P0 and P1. The index advances only
                    // when this line runs, so skipped positions take no number.
                    queryData.queryDict[queryInfo.Name + pIndex++] = queryInfo;
                }
                catch (Exception)//exeption here mean that selected rule has bad structure
                {
                    
                }

            return queryData;
        }

        /// <summary>
        /// Returns the text of separatedFileDestination under the given extraInfo node, or an empty
        /// string when either node is absent.
        /// </summary>
        private string GetSeparatedDestinationForPositionType(XmlNode node)
        {
            if(node == null)
                return string.Empty;

            var separatedFileDestinationNode = node.SelectSingleNode("separatedFileDestination");
            if(separatedFileDestinationNode == null)
                return string.Empty;

            return separatedFileDestinationNode.InnerText;
        }

        /// <summary>
        /// Deserialises the lookup node as a LookUpRulesGroup into queryData.lookUpRules. With no
        /// node the method returns early and the rules stay unset. Any deserialisation error is
        /// replaced by an exception naming the document's base URI.
        /// </summary>
        private void LoadLookUpRules(XmlNode lookupNode, QueryData queryData)
        {
            try
            {
                if (lookupNode == null)
                    return;
                LookUpRulesGroup lookUpRulesGroup = null;
                using (XmlNodeReader reader = new XmlNodeReader(lookupNode))
                {
                    XmlSerializer serializer = new XmlSerializer(typeof(LookUpRulesGroup));
                    lookUpRulesGroup = (LookUpRulesGroup) serializer.Deserialize(reader);
                } queryData.lookUpRules = lookUpRulesGroup.LookUpRules;

            }
            catch (Exception)
            {
                throw new Exception("Can not load lookUp xml from " + lookupNode.OwnerDocument.BaseURI);
            }

            // Finds the first rule whose ColumnNameToAdd occurs more than once in the list by
            // counting matches for each rule against all the others. For ColumnNameToAdd values A,
            // B, A the first A counts 2, so the exception names A. This uniqueness lets
            // QueryFieldClause match at most one rule per field value.
            LookUpRule  repeatedLookUpRulesWithColumNameToAdd =
                queryData.lookUpRules.Where(currentLookUpRule0 =>
                        queryData.lookUpRules.FindAll(currentLookUpRule1 => 
                        currentLookUpRule1.ColumnNameToAdd == currentLookUpRule0.ColumnNameToAdd).Count > 1)
                                                   .FirstOrDefault();

            if (repeatedLookUpRulesWithColumNameToAdd != null)
                throw new Exception(
                    String.Format("Configuration file ({0}) is corrupted: lookUp rule has duplicated columnNameToAdd ({1}) ",
                    lookupNode.OwnerDocument.BaseURI, repeatedLookUpRulesWithColumNameToAdd.ColumnNameToAdd));
        }

        /// <summary>
        /// Starts from the default that ProcessingTypeHelper computes for the layer type. A
        /// processing-type node whose text parses as an integer replaces that default by a direct
        /// cast with no range check; text that does not parse keeps the default.
        /// </summary>
        private ProcessingType GetProcessingType(XmlNode node, LayerType layerType)
        {
            ProcessingType result = ProcessingType.Reporting;

            XmlNode processingTypeForInsertingToSqlTableNode = node.SelectSingleNode(LayerSettings("PositionData_ProcessingType_XPath"));
            result = ProcessingTypeHelper.CalculateProcessingType(layerType, false);

            if (processingTypeForInsertingToSqlTableNode != null)
            {
                int resvalue = 0;
                if (Int32.TryParse(processingTypeForInsertingToSqlTableNode.InnerText, out resvalue))
                    result = (ProcessingType)resvalue;
            }

            return result;
        }

        /// <summary>
        /// Builds a map from column name to type out of the child elements of the input column
        /// types node, using their name and type attributes. When the node is absent, the map is
        /// empty. The node is reparsed through its OuterXml as an XElement.
        /// </summary>
        private Dictionary<string, string> GetSourceColumnTypes(XmlDocument doc)
        {
            XmlNode node = doc.SelectSingleNode(LayerSettings("InputColumnTypes_XPath"));
            if (node == null)
                return new Dictionary<string, string>();

            var xelement = XElement.Parse(node.OuterXml);
            var result = new Dictionary<string, string>();

            foreach (var element in xelement.Elements())
            {
                var name = element.Attribute("name").Value;
                var type = element.Attribute("type").Value;
                result.Add(name, type);
            }
            return result;
        }

        /// <summary>
        /// Returns null, not an empty list, when the position has no post-process rules node;
        /// QueryInfo.InitPostProcessingDataCache relies on that null to do nothing.
        /// </summary>
        private List<PostProcessRule> GetPostProcessRules(XmlNode node)
        {
            var postprocessRulesNode = node.SelectSingleNode(LayerSettings("PostProcessRules_XPath"));
            if (postprocessRulesNode == null)
                return null;

            PostProcessRulesSchemeloader loader = new PostProcessRulesSchemeloader();
            return loader.LoadPostProcesRulesSchema(postprocessRulesNode);
        }

        /// <summary>
        /// Adds the element first, then each attribute except the unary-group marker, then recurses
        /// into child elements, so fields are listed depth-first in document order. For &lt;A
        /// x="1"&gt;&lt;B/&gt;&lt;/A&gt; the fields are A, x, B. Only an element named by the
        /// DistinctNodeName setting is marked for distinct selection; attributes never are.
        /// </summary>
        private void BuildFieldMap(XmlNode node, QueryInfo query)
        {
            // First, add the node itself
            bool distinct = node.Name == LayerSettings("DistinctNodeName");
            QueryFieldClause field = new QueryFieldClause(node.Name,
                                                          XmlConfig.GetConfigNodeValue(node),
                                                          node, //store the original node in field!
                                                          distinct,
                                                          query.QueryData.lookUpRules);
            query.AddField(field);

            // Then add the attributes if any
            if (node.Attributes != null)
                foreach (XmlAttribute attr in node.Attributes)
                    if (attr.Name != LayerSettings("IsUnaryGroupItemTag"))
                    {
                        field = new QueryFieldClause(attr.Name,
                                                     attr.Value != null ? attr.Value : null,
                                                     attr,
                                                     false,
                                                     query.QueryData.lookUpRules);
                        query.AddField(field);
                    }

            // Finally, recurse to the child notes
            if (node.ChildNodes != null)
                foreach (XmlNode nodeChild in node.ChildNodes)
                    if (nodeChild is XmlElement)
                        BuildFieldMap(nodeChild, query);
        }

        /// <summary>
        /// Appends one token per child element of node to parentToken, which must be a
        /// QueryFilterExpression, and returns it. Expression elements recurse into a new nested
        /// expression, filter elements become a column/value clause, and operation elements become
        /// an operation holding the element's text. Any other element name, or an empty column,
        /// value or operation, throws.
        /// </summary>
        private QueryFilterToken BuildFilterExpression(XmlNode node, QueryFilterToken parentToken, ILogBuilder logBuilder)
        {
            if (!(parentToken is QueryFilterExpression))
                throw new AccessViolationException("Internal error: parentToken must be an expression but it is not");

            QueryFilterExpression parentExpression = parentToken as QueryFilterExpression;

            if (node.ChildNodes != null)
                foreach (XmlNode childNode in node.ChildNodes)
                    if (childNode is XmlElement)
                    {
                        // Detect type of element
                        QueryFilterToken queryFilterToken = null;
                        if (childNode.Name.CompareTo(LayerSettings("PositionData_FilterList_Expression_Element")) == 0)
                            queryFilterToken = BuildFilterExpression(childNode, new QueryFilterExpression(), logBuilder);
                        else
                        if (childNode.Name.CompareTo(LayerSettings("PositionData_FilterList_PositionFilter_Element")) == 0)
                        {
                            XmlNode filterNameNode = childNode.SelectSingleNode(LayerSettings("PositionData_FilterList_PositionFilter_Column"));
                            XmlNode filterValueNode = childNode.SelectSingleNode(LayerSettings("PositionData_FilterList_PositionFilter_Value"));
                            if (filterNameNode == null || filterNameNode.InnerText == null || filterNameNode.InnerText.Length == 0)
                                throw new Exception("Filter name is empty for " + childNode.OuterXml);
                            if (filterValueNode == null || filterValueNode.InnerText == null || filterValueNode.InnerText.Length == 0)
                               throw new Exception("Filter value is empty for " + childNode.OuterXml);

                            queryFilterToken = new QueryFilterClause(filterNameNode.InnerText, filterValueNode.InnerText);
                        }
                        else
                        if (childNode.Name.CompareTo(LayerSettings("PositionData_FilterList_Operation_Element")) == 0)
                        {
                            if (childNode.InnerText == null || childNode.InnerText.Length == 0)
                                throw new Exception("Operation value is empty for " + childNode.OuterXml);

                            queryFilterToken = new QueryFilterOperation(childNode.InnerText);
                        }
                        else
                            throw new Exception("Unknown filter tag found - " + childNode.Name);

                        // We need to fix potential issues:
                        // - Operation at the start
                        // - Missing operation
                        // - Duplicate operations
                        if (!(queryFilterToken is QueryFilterOperation) &&
                             (parentExpression.Tokens.Count > 0 &&
                             !(parentExpression.Tokens.Last() is QueryFilterOperation)))
                        {
                            // AND is inserted only when a non-operation token follows a token that
                            // is not an operation: filter, filter becomes filter AND filter.
                            logBuilder.WriteLine(LogCategory.Warning, "Warning: operation is not specified, defaulting to AND for " + childNode.OuterXml);
                            parentExpression.AddToken(QueryFilterOperation.And);
                        }

                        // Add the token to the parent
                        parentExpression.AddToken(queryFilterToken);
                    }

            return parentToken;
        }

        private System.Collections.Hashtable GetConfigurationSettings(LayerType layerType)
        {
            // Get the configuration
            System.Configuration.Configuration config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);

            // Get the section
            System.Collections.Hashtable settings = new System.Collections.Hashtable();
            switch (layerType)
            {
                case LayerType.Holdings:
                    settings = (System.Collections.Hashtable)ConfigurationManager.GetSection("LayersConfiguration/Holdings/LayerSettings");
                    break;
                case LayerType.Securities:
                    settings = (System.Collections.Hashtable)ConfigurationManager.GetSection("LayersConfiguration/Securities/LayerSettings");
                    break;
            }

            return settings;
        }

        /// <summary>
        /// Every XPath and element name in this class is read through here, keyed by the layer type
        /// stored in Configure, so it depends on Configure having set both fields.
        /// </summary>
        private string LayerSettings(string key)
        {
            return configurationHelper.LayerSettings(builderLayerType, key);
        }
    }
}
