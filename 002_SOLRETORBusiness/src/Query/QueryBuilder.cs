/*
 * Turns a query configuration XML document into a QueryData: source type and connection string,
 * source column types, lookup rules with a loaded LookUpDataProvider, an optional global filter,
 * and one QueryInfo per position-data node. Configure drives everything. It first reads every
 * XPath and tag name from ConfigurationHelper settings into the fields, which the recursive
 * helpers BuildFieldMap and BuildFilterExpression then use. Document-level problems are logged and
 * thrown, while any failure inside one position-data node only drops that node. Filter XML becomes
 * a token list per expression level, with AND inserted where an operator is missing.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using SOLRETOR.Data;
using System.Xml.Serialization;
using System.Linq;
using SOLRETOR.Business.Helpers;
using SOLRETOR.Common.Constants;
using SOLRETOR.Common.Helpers;

namespace SOLRETOR.Business.Query
{

    /// <summary>
    /// Constructs necessary query object according to query config XML file.
    /// </summary>
    public class QueryBuilder
    {
        /// <summary>
        /// BuildFilterExpression matches child elements against these tag names. They stay null
        /// until Configure loads them, so the builders only work once Configure has started.
        /// </summary>
        string ELEMENT_NAME_FILTER;
        string ELEMENT_NAME_FILTER_COLUMN;
        string ELEMENT_NAME_FILTER_VALUE;
        string ELEMENT_NAME_OPERATION;
        string ELEMENT_NAME_EXPRESSION;

        /// <summary>
        /// Created on each Configure call from executablePath. Every XPath and tag name comes from
        /// its Settings, so the XML layout is set by configuration rather than by code.
        /// </summary>
        ConfigurationHelper configurationHelper;

        /// <summary>
        /// Configures the query configuration for a given filename.
        /// </summary>
        /// <param name="filename">Full filename of query config XML file.</param>
        /// <returns>QueryData structure, contains info about original data table, all queries and global filter for source data.</returns>
        public QueryData Configure(string filename, string connectionString, string executablePath, ILogBuilder logBuilder)
        {
            configurationHelper = new ConfigurationHelper(executablePath);
            ELEMENT_NAME_FILTER = configurationHelper.Settings("PositionData_FilterList_PositionFilter_Element");
            ELEMENT_NAME_FILTER_COLUMN = configurationHelper.Settings("PositionData_FilterList_PositionFilter_Column");
            ELEMENT_NAME_FILTER_VALUE = configurationHelper.Settings("PositionData_FilterList_PositionFilter_Value");
            ELEMENT_NAME_EXPRESSION = configurationHelper.Settings("PositionData_FilterList_Expression_Element");
            ELEMENT_NAME_OPERATION = configurationHelper.Settings("PositionData_FilterList_Operation_Element");

            //Load query config XML
            XmlDocument doc = new XmlDocument();
            try
            {
                // The argument may be a path or the XML text itself. Anything that is not an
                // existing file is parsed as XML, and a string that is neither ends up in the
                // catch.
                if (System.IO.File.Exists(filename))
                {
                    doc.Load(filename);
                }
                else
                {                    
                    doc.LoadXml(filename);                    
                }

            }
            catch (Exception e)
            {
                // The parse error is only logged; callers get a generic
                // ConfigurationErrorsException without the original exception.
                logBuilder.WriteLine(LogCategory.Error, "Error: Can't load configuration XML file. " + e.Message);
                throw new System.Configuration.ConfigurationErrorsException("Configuration is not valid");
            }

            XmlNode resultNode = null;
            XmlNode resultExtraNode = null;
            XmlNode resultInternalNode = null;
            //Prepare QueryData with necessary query config
            QueryData queryData = new QueryData();
            // This runs before any validation and outside any try, so a malformed column type list
            // fails Configure even when the rest of the document is valid.
            queryData.sourceColumnTypes = GetSourceColumnTypes(doc);

            resultNode = doc.SelectSingleNode(configurationHelper.Settings("SourceType_XPath"));
            if (resultNode == null || resultNode.InnerText == null || resultNode.InnerText.Length == 0)
            {
                logBuilder.WriteLine(LogCategory.Error, "Error: Source type is not specified. XPath expression is " + configurationHelper.Settings("SourceType_XPath"));
                throw new System.Configuration.ConfigurationErrorsException("Configuration is not valid");
            }

            queryData.sourceDataType = resultNode.InnerText;

            // This node must be present and non-empty even when the caller passes its own
            // connection string, because the check comes before the override.
            resultNode = doc.SelectSingleNode(configurationHelper.Settings("SourceConnectionString_XPath"));
            if (resultNode == null || resultNode.InnerText == null || resultNode.InnerText.Length == 0)
            {
                logBuilder.WriteLine(LogCategory.Error, "Error: Source connection string is not specified. XPath expression is " + configurationHelper.Settings("SourceConnectionString_XPath"));
                throw new System.Configuration.ConfigurationErrorsException("Configuration is not valid");
            }

            // A non-empty connectionString argument wins; null or empty falls back to the XML
            // value.
            if (string.IsNullOrEmpty(connectionString))
            {
                queryData.sourceConnectionString = resultNode.InnerText;
            }
            else
            {
                queryData.sourceConnectionString = connectionString;
            }

            queryData.queryDict = new Dictionary<string, QueryInfo>();

            // At least one position-data node is required; with none, the whole configuration is
            // rejected.
            XmlNodeList positionDataNodes = doc.SelectNodes(configurationHelper.Settings("PositionData_XPath"));
            if (positionDataNodes == null || positionDataNodes.Count == 0)
            {
                logBuilder.WriteLine(LogCategory.Error, "Error: Position data nodes not found.. XPath expression is " + configurationHelper.Settings("PositionData_XPath"));
                throw new System.Configuration.ConfigurationErrorsException("Configuration is not valid");
            }
            
            //Load lookup rules
            XmlNode lookupNode = doc.SelectSingleNode(configurationHelper.Settings("LookUp_XPath"));
            // Lookup rules are loaded before any query is built because BuildFieldMap hands
            // queryData.lookUpRules to every field clause. Failures here, and in Init, which loads
            // each lookup source's data at this point, are not caught in Configure and leave it as
            // plain exceptions.
            LoadLookUpRules(lookupNode, queryData);
            queryData.lookUpDataProvider = new LookUpDataProvider();
            queryData.lookUpDataProvider.Init(queryData.lookUpRules);

            //Build Global Filter Expression (if present)
            var globalSQLFilterNode = doc.SelectSingleNode(configurationHelper.Settings("GlobalFilter_XPath"));
            // The global filter is optional: its absence leaves globalFilterExpression null with a
            // warning. A malformed one throws out of Configure, since no try surrounds it.
            if (globalSQLFilterNode == null)
            {
                logBuilder.WriteLine(LogCategory.Warning, "Global Filter is not found, skipping");
                queryData.globalFilterExpression = null;
            }
            else
            {
                queryData.globalFilterExpression = new QueryFilterExpression();
                BuildFilterExpression(globalSQLFilterNode, queryData.globalFilterExpression, logBuilder);
            }
            
            // The counter is appended to each stored query's Name to form its dictionary key, so
            // repeated names don't overwrite each other. For example, two stored queries both
            // named NetPosition become NetPosition0 and NetPosition1. The increment happens only
            // when a query is stored, so a dropped node doesn't use up a number.
            int uniqueReportCounter = 0;
            //Config each mapping
            foreach (XmlNode positionDataNode in positionDataNodes)
            {
                // The empty catch swallows every exception inside this block, including the
                // ConfigurationErrorsExceptions thrown below. One bad position-data node is
                // therefore skipped and the loop moves on. The log, and FilteringErrors for an
                // empty filter, are the only traces.
                try
                {
                    //Start new query config section
                    resultNode = positionDataNode.SelectSingleNode(configurationHelper.Settings("PositionData_Name_XPath"));
                    if (resultNode == null || resultNode.InnerText == null || resultNode.InnerText.Length == 0)
                    {
                        logBuilder.WriteLine(LogCategory.Error, "Error: Position name is empty for XPath " + configurationHelper.Settings("PositionData_Name_XPath"));
                        throw new System.Configuration.ConfigurationErrorsException("Configuration is not valid");
                    }

                    resultInternalNode = positionDataNode.SelectSingleNode(configurationHelper.Settings("PositionData_Internal_Name_XPath"));
                    resultExtraNode = positionDataNode.SelectSingleNode(configurationHelper.Settings("PositionData_Extra_Info_Rule_Name_XPath"));

                    var postProcessRules = GetPostProcessRules(positionDataNode);
                    
                    // The extraInfo element and its child are found by fixed names rather than
                    // through settings; a missing one yields an empty destination.
                    string separatedFileDestination =
                        GetSeparatedDestinationForPositionType(positionDataNode.SelectSingleNode("extraInfo"));
                    string positionType = resultNode.InnerText; // for example AccountInformation or NetPosition
                    // resultInternalNode and resultExtraNode are optional; a missing internal name
                    // passes null and a missing rule name the empty default.
                    QueryInfo query = new QueryInfo(positionType, resultInternalNode != null ? resultInternalNode.InnerText : null, queryData, postProcessRules, resultExtraNode != null ? resultExtraNode.InnerText : "", separatedFileDestination);
                    if (resultExtraNode != null)
                    {
                        query.RuleName = resultExtraNode.InnerText;
                    }
                    logBuilder.WriteLine(LogCategory.Output, "Found query " + query.Name);

                    // Get Table name for report if it was specified in current query
                    resultNode = positionDataNode.SelectSingleNode(configurationHelper.Settings("PositionData_TableName_XPath"));
                    // A per-query table name is optional. When present, it replaces the table name
                    // the query would otherwise use.
                    if (resultNode != null && resultNode.InnerText != null && resultNode.InnerText.Length != 0)
                    {
                        logBuilder.WriteLine(LogCategory.Warning, "Warning: Query " + query.Name + " have table name additionally specified. This overrides globally set value.");
                        query.TableName = resultNode.InnerText;
                    }

                    // Build filter expression for the query
                    resultNode = positionDataNode.SelectSingleNode(configurationHelper.Settings("PositionData_FilterList_XPath"));
                    // Every query needs a filter list. The error text also goes into
                    // queryData.FilteringErrors, so it survives the catch that drops this node.
                    if (resultNode == null || resultNode.InnerText == null || resultNode.InnerText.Length == 0)
                    {
                        string filterError = "Error in query " + query.Name + ": Position filter is empty for XPath " + configurationHelper.Settings("PositionData_FilterList_XPath");
                        queryData.FilteringErrors.Add(filterError);
                        logBuilder.WriteLine(LogCategory.Error, filterError);
                        throw new System.Configuration.ConfigurationErrorsException("Configuration is not valid");
                    }
                    // Tokens are appended in place to the query's own FilterExpression, and the
                    // returned token is ignored. That expression must be a QueryFilterExpression,
                    // or the builder throws.
                    BuildFilterExpression(resultNode, query.FilterExpression, logBuilder);

                    //Store fieldmap
                    query.FieldMapNode = resultNode =
                                                  positionDataNode.SelectSingleNode(
                                                        configurationHelper.Settings("PositionData_FieldMap_XPath"));
                    // The field map counts as present when it has text or any child markup; an
                    // element with neither drops the query. FieldMapNode is already set before
                    // this check.
                    if (resultNode == null || (string.IsNullOrEmpty(resultNode.InnerText) && string.IsNullOrEmpty(resultNode.InnerXml)))
                    {
                        logBuilder.WriteLine(LogCategory.Error, "Error in query + " + query.Name + ": Position fieldmap is empty for XPath " + configurationHelper.Settings("PositionData_FieldMap_XPath"));
                        throw new System.Configuration.ConfigurationErrorsException("Configuration is not valid");
                    }
                    // Only element children are mapped, so text and comments are skipped and the
                    // fieldMap element itself never becomes a clause. Each child is walked
                    // recursively.
                    foreach (XmlNode node in query.FieldMapNode.ChildNodes)
                    {
                        if (node is XmlElement) BuildFieldMap(node, query);
                    }

                    //Store prepared query
                    queryData.queryDict[query.Name + uniqueReportCounter++] = query;
                }
                catch (Exception)
                {
                    //Skip current query config, query will not be processed
                }
            }
            // Returned even when every position-data node was dropped; in that case queryDict is
            // empty.
            return queryData;
        }

        /// <summary>
        /// Returns the text of separatedFileDestination under the given node. It returns an empty
        /// string when the node or that child is missing, and null input is allowed.
        /// </summary>
        private string GetSeparatedDestinationForPositionType(XmlNode node)
        {
            if (node == null)
            {
                return string.Empty;
            }

            var destinationNode = node.SelectSingleNode("separatedFileDestination");

            if (destinationNode == null)
            {
                return string.Empty;
            }

            return destinationNode.InnerText;
        }

        /// <summary>
        /// Deserializes the lookup element with XmlSerializer into LookUpRulesGroup and stores its
        /// rule list on queryData. A missing element returns at once and leaves lookUpRules
        /// untouched. Any deserialization failure is rethrown as a plain Exception naming the
        /// document's BaseURI, without the inner exception.
        /// </summary>
        private void LoadLookUpRules(XmlNode lookupNode, QueryData queryData)
        {
            try
            {
                if (lookupNode == null) return;
                LookUpRulesGroup rulesGroup = null;
                using (XmlNodeReader nodeReader = new XmlNodeReader(lookupNode))
                {
                    XmlSerializer serializer = new XmlSerializer(typeof(LookUpRulesGroup));
                    rulesGroup = (LookUpRulesGroup)serializer.Deserialize(nodeReader);
                }
                queryData.lookUpRules = rulesGroup.LookUpRules;
            }
            catch (Exception)
            {
                throw new Exception("Can not load lookUp xml from " + lookupNode.OwnerDocument.BaseURI);
            }

            // Each rule is counted against the whole list, which finds the first rule whose
            // ColumnNameToAdd occurs more than once. For columns A, B, A, the first rule has count
            // 2 and A is reported. LookUpDataProvider keys its tables by this column name, so a
            // duplicate would replace the earlier rule's entry.
            var duplicatedColumnRule =
                queryData.lookUpRules.Where(
                    a => queryData.lookUpRules.FindAll(b => b.ColumnNameToAdd == a.ColumnNameToAdd).Count > 1).
                    FirstOrDefault();
            if (duplicatedColumnRule != null)
            {
                throw new Exception(
                    string.Format(
                        "Configuration file ({0}) is corrupted: lookUp rule has duplicated columnNameToAdd ({1}) ",
                        lookupNode.OwnerDocument.BaseURI, duplicatedColumnRule.ColumnNameToAdd));
            }
        }

        /// <summary>
        /// Returns null when the node has no post-process rules element; otherwise returns what
        /// PostProcessRulesSchemeloader builds from that element.
        /// </summary>
        private List<PostProcessRule> GetPostProcessRules(XmlNode node)
        {
            var postProcessNode = node.SelectSingleNode(configurationHelper.Settings("PostProcessRules_XPath"));
            if (postProcessNode == null)
            {
                return null;
            }

            var schemeLoader = new PostProcessRulesSchemeloader();
            return schemeLoader.LoadPostProcesRulesSchema(postProcessNode);
        }

        /// <summary>
        /// Recursively build a fieldmap, traverses whole tree
        /// </summary>
        /// <param name="node">Node to analyze.</param>
        /// <param name="query">Current query containing the node.</param>
        private void BuildFieldMap(XmlNode node, QueryInfo query)
        {
            /*
              <PositionData>
               ...
               <fieldMap>
                  <clientHoldingCode>Secondary funds certificat - Accrual</clientHoldingCode>
                  <clientParentCode>
                    <fieldValue fieldName="clientParentCode" tag="ClientParentCode">Secondary funds certificat - Accrual</fieldValue>
                  </clientParentCode>
               ...
            */

            // Process current node and store it in query's fieldMap collection
            // Attributes wrapped in QueryFIeldClause constructor into tags named <attribute_name> = <attribute_value>
            /* ie : tags will be constructed as:
             *  <clientHoldingCode>Secondary funds certificat - Accrual</clientHoldingCode>
             *  <fieldValue fieldName="clientParentCode">Secondary funds certificat - Accrual</fieldValue>
             *  <fieldValue tag="ClientParentCode">Secondary funds certificat - Accrual</fieldValue>  
            */

            // node is clientHoldingCode in the example above
            var clause = new QueryFieldClause(node.Name, XmlConfig.GetConfigNodeValue(node), node, query.QueryData.lookUpRules);
            // Clauses are added depth-first: the element, then its attributes, then each child
            // element with its own attributes.
            query.AddField(clause);

            if (node.Attributes != null)
            {
                foreach (XmlAttribute confignodeAttribute in node.Attributes)
                {
                    // The attribute named by the IsUnaryGroupItemTag setting is skipped and never
                    // becomes a clause. Every other attribute becomes its own clause, named after
                    // the attribute.
                    if (!(confignodeAttribute.Name == configurationHelper.Settings("IsUnaryGroupItemTag")))
                    {
                        clause = new QueryFieldClause(confignodeAttribute.Name,
                                                    confignodeAttribute.Value != null
                                                        ? confignodeAttribute.Value
                                                        : null, confignodeAttribute, query.QueryData.lookUpRules);
                        query.AddField(clause);
                    }
                }
            }

            if (node.ChildNodes != null)
            {
                foreach (XmlNode childNode in node.ChildNodes)
                {
                    // Recursion covers the whole subtree; text and comment children are not
                    // visited as nodes.
                    if (childNode is XmlElement) BuildFieldMap(childNode, query);
                }
            }
        }

        /// <summary>
        /// Builds filtering expressions recursively from fieldmap's XML element tree. Works for outer tree elements, called by Configure only, not by itself.
        /// </summary>
        /// <param name="node">Current node to analyze.</param>
        /// <param name="parentToken">Current expression to build</param>
        private QueryFilterToken BuildFilterExpression(XmlNode node, QueryFilterToken parentToken, ILogBuilder logBuilder)
        {
            // This check limits the method to an expression as parent; anything else throws
            // AccessViolationException.
            if (!(parentToken is QueryFilterExpression))
            {
                throw new System.AccessViolationException("Internal error: parentToken must be an expression but it is not");
            }
            QueryFilterExpression parentExpression = parentToken as QueryFilterExpression;
            if (node.ChildNodes != null)
            {
                foreach (XmlNode childNode in node.ChildNodes)
                {
                    // Non-element children such as whitespace or comments are ignored. Each
                    // element must be an expression, filter or operation tag, or the build throws.
                    if (childNode is XmlElement)
                    {
                        QueryFilterToken token = null;
                        // A nested expression tag becomes a fresh sub-expression built by this
                        // same method, following the XML nesting. It is added to the parent as a
                        // single token.
                        if (childNode.Name.CompareTo(ELEMENT_NAME_EXPRESSION) == 0)
                        {
                            // expression
                            token = BuildFilterExpression(childNode, new QueryFilterExpression(), logBuilder);
                        }
                        else if (childNode.Name.CompareTo(ELEMENT_NAME_FILTER) == 0)
                        {
                            // filter
                            XmlNode innerNodeFilterColumn = childNode.SelectSingleNode(ELEMENT_NAME_FILTER_COLUMN);
                            XmlNode innerNodeFilterValue = childNode.SelectSingleNode(ELEMENT_NAME_FILTER_VALUE);
                            // A filter needs both a non-empty column child and a non-empty value
                            // child, each looked up by its configured tag name.
                            if (innerNodeFilterColumn == null || innerNodeFilterColumn.InnerText == null || innerNodeFilterColumn.InnerText.Length == 0)
                            {
                                throw new Exception("Filter name is empty for " + childNode.OuterXml);
                            }
                            if (innerNodeFilterValue == null || innerNodeFilterValue.InnerText == null || innerNodeFilterValue.InnerText.Length == 0)
                            {
                                throw new Exception("Filter value is empty for " + childNode.OuterXml);
                            }
                            token = new QueryFilterClause(innerNodeFilterColumn.InnerText, innerNodeFilterValue.InnerText);
                        }
                        else if (childNode.Name.CompareTo(ELEMENT_NAME_OPERATION) == 0)
                        {
                            // operation
                            if (childNode.InnerText == null || childNode.InnerText.Length == 0)
                            {
                                throw new Exception("Operation value is empty for " + childNode.OuterXml);
                            }
                            token = new QueryFilterOperation(childNode.InnerText);
                        }
                        else
                        {
                            throw new Exception("Unknown filter tag found - " + childNode.Name);
                        }
                        // Check if token added is a clause then add an implicit AND operation if none was specified
                        if (!(token is QueryFilterOperation) && parentExpression.Tokens.Count > 0 && !(parentExpression.Tokens.Last() is QueryFilterOperation))
                        {
                            // AND is inserted only before an operand that follows another operand.
                            // Example: filter, filter, OR, filter gives c1, AND, c2, OR, c3. The
                            // first operand sees an empty list and the third follows OR, so
                            // neither gets an AND.
                            logBuilder.WriteLine(LogCategory.Warning, "Warning: operation is not specified, defaulting to AND for " + childNode.OuterXml);
                            parentExpression.AddToken(QueryFilterOperation.And);
                        }
                        parentExpression.AddToken(token);
                    }
                }
            }
            // The same parentToken is returned. Callers may ignore the value or, as the nested
            // case does, use it as the finished sub-expression.
            return parentToken;
        }

        /// <summary>
        /// Maps each child element of the input column types node from its name attribute to its
        /// type attribute. For example, a child with name Amount and type System.Decimal gives the
        /// entry Amount to System.Decimal. A missing node yields an empty dictionary, while a
        /// repeated name makes Add throw.
        /// </summary>
        private Dictionary<string, string> GetSourceColumnTypes(XmlDocument doc)
        {
            XmlNode columnTypesNode = doc.SelectSingleNode(configurationHelper.Settings("InputColumnTypes_XPath"));
            if (columnTypesNode == null)
            {
                return new Dictionary<string, string>();
            }

            var commandTypesXDocument = System.Xml.Linq.XElement.Parse(columnTypesNode.OuterXml);
            var dictionary = new Dictionary<string, string>();
            foreach (var row in commandTypesXDocument.Elements())
            {
                var columnName = row.Attribute("name").Value;
                var dotNetType = row.Attribute("type").Value;
                dictionary.Add(columnName, dotNetType);
            }
            return dictionary;
        }
	}
}
