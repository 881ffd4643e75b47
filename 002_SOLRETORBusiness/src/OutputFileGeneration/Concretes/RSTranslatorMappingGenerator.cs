/*
 * Builds an XML mapping description from the controller state. Each state layer gets one layer
 * element holding its source settings, a global filter and one positionType element per checked
 * position. Each position element holds its filters, a field map tree and merged global custom
 * buckets, and each layer then gets its lookup rules and input column types. GenerateOutputFile
 * writes the whole document to a file, while GenerateInfo returns only the active position of the
 * active layer as XML text. Both entry points reset the shared document, controller state and
 * per-position cache that every helper reads, so helpers may only run inside one of them. Every
 * step also sends events to the controller's reporting proxy in started/added/finished pairs, so
 * the order of calls decides how the report nests.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using SOLRETOR.Business.Helpers;
using SOLRETOR.Business.Reporting;
using SOLRETOR.Business.StateLayers;
using SOLRETOR.Common.Helpers;
using SOLRETOR.Data;
using SOLRETOR.Data.Enums;
using static SOLRETOR.Data.RSTranslatorControllerStateDO;

namespace SOLRETOR.Business.OutputFileGeneration.Concretes
{
    // Class for mapping description file generation
    public class RSTranslatorMappingGenerator : BaseMappingGenerator
    {
        /// <summary>
        /// Output is indented with four spaces per level; both constants are applied to the
        /// XmlTextWriter that GenerateOutputFile saves through.
        /// </summary>
        private const char XML_FORMATTING_IDENT_CHAR = ' ';
        private const int XML_FORMATTING_IDENT_CHARS_COUNT = 4;

        /// <summary>
        /// Element names of the written document; LAYER_NAME_NODE_TAG also names the column
        /// attribute in the columns section.
        /// </summary>
        private const string ROOT_NODE_TAG = "RMSourceMapping";
        private const string COMMON_NODE_TAG = "common";
        private const string ENABLE_POSTPROCESSING_TAG = "enablePostProcessing";
        private const string LAYERS_NODE_TAG = "layers";
        private const string LAYER_NODE_TAG = "layer";
        private const string LAYER_ID_NODE_TAG = "id";
        private const string LAYER_NAME_NODE_TAG = "name";
        private const string SOURCE_TYPE_NODE_TAG = "sourceType";
        private const string SOURCE_CONNECTION_STRING_NODE_TAG = "sourceConnectionString";
        private const string POSITION_TYPE_NODE_TAG = "positionTypeList";
        private const string FIELD_MAP_LIST_NODE_TAG = "fieldMapList";

        private const string POSITION_TYPE_NAME = "positionTypeName";
        private const string POSITION_PROCESSING_TYPE = "positionProcessingType";
        private const string INTERNSL_POSITION_TYPE_NAME = "internalPositionTypeName";

        private const string FORMAT_ATTRIBUTE_NAME = "format";
        private const string FORMAT_ATTRIBUTE_VALUE_TAG = "\"tag\"";

        /// <summary>
        /// Set on a parent element whose text comes from a mapped unary group item, together with
        /// the format attribute.
        /// </summary>
        private const string GROUP_ITEM_ATTRIBUTE_NAME = "isGroupItem";
        private const string GROUP_ITEM_ATTRIBUTE_VALUE_TRUE = "true";

        /// <summary>
        /// These four names are used as element names when global custom buckets are written into a
        /// position.
        /// </summary>
        private const string CUSTOM_BUCKETS_LIST_ATTRIBUTE = "customBucketList";
        private const string CUSTOM_BUCKET_NAME_ATTRIBUTE = "customBucket";
        private const string CUSTOM_BUCKET_KEY_ATTRIBUTE = "customDimensionName";
        private const string CUSTOM_BUCKET_VALUE_ATTRIBUTE = "customBucketValue";

        private const string DISTINCT_VALUES_TAG = "distinctValues";
        private const string DISTINCT_VALUE_NODE_TAG = "value";

        private const string INPUT_COLUMN_TYPES = "columns";

        /// <summary>
        /// Text used in usage reports for the position, XPath and place fields of items that belong
        /// to no position, such as global custom buckets and global filters.
        /// </summary>
        private const string GLOBAL_DESCRIPTION = "Global";

        /// <summary>
        /// Set by each entry point; helpers read the reporting proxy, column lookups, unary groups
        /// and the custom bucket controller from it.
        /// </summary>
        private RSTranslatorControllerState controllerState;
        /// <summary>
        /// Every helper creates its nodes from this document, which is required for them to be
        /// appended into its tree.
        /// </summary>
        private XmlDocument xmlDocument;

        private Dictionary<Int32, List<XmlElement>> rootXmlElementsByPositionID;
        /// <summary>
        /// Per position ID, the tree items that are mapped, active unary or active restricted, plus
        /// all their ancestors. GenerateFieldMapList fills it and the recursion reads it to decide
        /// which items get XML. Dictionary.Add throws if the same position ID is added twice in one
        /// run.
        /// </summary>
        private Dictionary<Int32, HashSet<MappingTreeItemsRow>> mappedItemsByPositionID;

        /// <summary>
        /// Builds the full mapping document for every layer and writes it to outputFileName,
        /// returning true once it is saved; exceptions from building or saving propagate to the
        /// caller. The reporting proxy first gets the project path and timestamps, then
        /// per-position events as the layers are generated.
        /// </summary>
        public override bool GenerateOutputFile(RSTranslatorLayerManager layerManager, RSTranslatorControllerState controllerState, string outputFileName)
        {
                // The caches are reset first because GenerateFieldMapList adds each position ID
                // with Dictionary.Add, which would throw on an ID left over from an earlier run.
                rootXmlElementsByPositionID = new Dictionary<Int32, List<XmlElement>>();
                mappedItemsByPositionID = new Dictionary<Int32, HashSet<MappingTreeItemsRow>>();

                this.controllerState = controllerState;

                this.xmlDocument = new XmlDocument();
                xmlDocument.CreateXmlDeclaration("1.0", "utf-8", null);

                // The current time is the fallback timestamp if reading the project file's write
                // time fails below.
                DateTime mappingFileDateTime = DateTime.Now;
                // The stored mapping file name may be relative to the project's reference path; it
                // is resolved to an absolute path for both the timestamp lookup and the header
                // comment.
                var mappingFileName = RelativePathHelper.RelativeToAbsolute(controllerState.MappingFileName, controllerState.GetReferencePath());
                var layersReportingDataModel = new Dictionary<StateLayer, Reporting.StateLayerReportingDataModel>();

                // Each layer's report model starts with its connection string as source file and
                // the current time; the try block below replaces that time with the file's write
                // time.
                foreach (var layer in layerManager)
                {
                    layersReportingDataModel[layer] = new Reporting.StateLayerReportingDataModel(layer.LayerConfiguration.ConnectionString, DateTime.Now);
                }

                // The timestamp lookups are best effort and any exception is swallowed. If reading
                // the project file's time fails, the layer loop is skipped as well, so every layer
                // keeps its default time.
                try
                {
                    mappingFileDateTime = System.IO.File.GetLastWriteTime(mappingFileName);

                    foreach (var layer in layerManager)
                    {
                        layersReportingDataModel[layer].SourceFileDateTime = System.IO.File.GetLastWriteTime(layersReportingDataModel[layer].SourceFile);
                    }
                }
                catch (Exception)
                {

                }

                // Reporting opens here, before any XML is built, with the resolved project path
                // and its timestamp.
                controllerState.ReportingProxy.OnGenerationStarted(mappingFileName, mappingFileDateTime, layersReportingDataModel);

                // The three header comments are added at document level, before the root element.
                var xmlComment = xmlDocument.CreateComment(string.Format("Project file: {0}", mappingFileName));
                xmlDocument.AppendChild(xmlComment);

                var mappingFileDateTimeComment = xmlDocument.CreateComment(string.Format("Project file modification date: {0}", mappingFileDateTime.ToString()));
                xmlDocument.AppendChild(mappingFileDateTimeComment);

                // The user comment passes through GetSafeCommentText because XML comment text may
                // not contain "--" or end with "-", and the XML writer rejects such a comment on
                // save.
                var commentsComment = xmlDocument.CreateComment(GetSafeCommentText(string.Format("Comments: {0}", controllerState.UserCommentForMapFile.ToString())));
                xmlDocument.AppendChild(commentsComment);

                var rootNode = xmlDocument.CreateElement(ROOT_NODE_TAG);
                xmlDocument.AppendChild(rootNode);

                var commonNode = xmlDocument.CreateElement(COMMON_NODE_TAG);
                var postprocessingEnabledNode = xmlDocument.CreateElement(ENABLE_POSTPROCESSING_TAG);
                // bool.ToString writes True or False with a capital first letter.
                postprocessingEnabledNode.InnerText = controllerState.PostProcessingEnabled.ToString();
                commonNode.AppendChild(postprocessingEnabledNode);
                rootNode.AppendChild(commonNode);

                var layersNode = xmlDocument.CreateElement(LAYERS_NODE_TAG);
                rootNode.AppendChild(layersNode);

                // Per layer, children are added in a fixed order: the header fields, globalFilter,
                // positionTypeList, optional lookup rules, then columns. Column usage reporting
                // runs only after that layer's XML is complete.
                foreach (var layer in layerManager)
                {
                    var layerNode = PrepareLayerNode(layer);
                    layersNode.AppendChild(layerNode);

                    // The layer-wide filter is generated and reported before any position, so its
                    // events precede every OnNewPositionStarted for the layer.
                    GeneratePositionFilter(layer, layerNode, null, true);

                    var postionTypesRootNode = xmlDocument.CreateElement(POSITION_TYPE_NODE_TAG);
                    layerNode.AppendChild(postionTypesRootNode);

                    foreach (var position in layer.GetPositions())
                    {
                        // A position whose IsChecked is null counts as checked; only positions
                        // that are explicitly unchecked are left out.
                        if (position.IsIsCheckedNull() || position.IsChecked)
                        {
                            GeneratePositionNode(layer, postionTypesRootNode, position);
                        }
                    }

                    // A null result leaves the layer without a lookup rules element.
                    var lookUpRulesRootNode = GenerateLookUpRulesNode(layer);
                    if (lookUpRulesRootNode != null)
                    {
                        layerNode.AppendChild(lookUpRulesRootNode);
                    }

                    layerNode.AppendChild(GenerateInputColumnsTypesNode(xmlDocument, layer));
                    // Only reports usage to the proxy; it adds nothing to the XML.
                    GenerateColumnsUsageCount(layer);

                    layersNode.AppendChild(layerNode);
                }

                // A null encoding makes XmlTextWriter write UTF-8, and the using block closes the
                // file even if Save throws.
                using (XmlTextWriter xmlTextWriter = new XmlTextWriter(outputFileName, null))
                {
                    xmlTextWriter.Formatting = Formatting.Indented;
                    xmlTextWriter.IndentChar = XML_FORMATTING_IDENT_CHAR;
                    xmlTextWriter.Indentation = XML_FORMATTING_IDENT_CHARS_COUNT;
                    xmlDocument.Save(xmlTextWriter);
                }

                return true;
        }

        /// <summary>
        /// Adds two comments and then the position's element to the position list, so a reader of
        /// the file sees the position name and description just above it. The layer's post-process
        /// node is appended last inside the element, after the field map and custom buckets.
        /// </summary>
        protected void GeneratePositionNode(StateLayer layer, XmlElement parentNode, WorkingPositionsRow position)
        {
            var resultNode = GenerateXmlElementForWorkingPosition(layer, position);
            // Only the description goes through GetSafeCommentText; the position type name is
            // written into its comment unchanged.
            var commentPositionType = xmlDocument.CreateComment(string.Format("Position Name: {0}", PostionTypeProxy.Instance.GetPostionTypeByID(position.TypeID)));
            var commentPositionDescription = xmlDocument.CreateComment(GetSafeCommentText(string.Format("Position Description: {0}", position.IsDescriptionNull() ? string.Empty : position.Description)));
            parentNode.AppendChild(commentPositionType);
            parentNode.AppendChild(commentPositionDescription);

            parentNode.AppendChild(resultNode);

            resultNode.AppendChild(layer.GeneratePostProcessNode(xmlDocument, position.ID));
        }

        /// <summary>
        /// Replace does not rescan the text it has just written, hence the loop. Example: a---b
        /// becomes a- --b after one pass and a- - -b after the second, which has no "--" left. A
        /// trailing "-" gets a space appended, so the comment cannot end in "-" before its closing
        /// "--&gt;".
        /// </summary>
        internal static string GetSafeCommentText(string text)
        {
            while (text.Contains("--"))
            {
                text = text.Replace("--", "- -");
            }

            return text.EndsWith("-") ? text + " " : text;
        }

        /// <summary>
        /// Puts the key into the '{0}' of a custom bucket key XPath as a concat() of literals, so an
        /// apostrophe in the key stays text.
        /// </summary>
        internal static string FormatCustomBucketKeyXPath(string keyXPath, string key)
        {
            // Example with key XPath k[.='{0}'] and key a'b: the pattern becomes k[.=concat('{0}',
            // '')], the key becomes a', "'", 'b, and the result is k[.=concat('a', "'", 'b', '')].
            // Only the exact text '{0}' is rewritten; the rest of the XPath still goes through
            // string.Format.
            return string.Format(keyXPath.Replace("'{0}'", "concat('{0}', '')"), key.Replace("'", "', \"'\", '"));
        }
        
        /// <summary>
        /// Builds a reduced document holding only the active layer's active position and returns it
        /// as XML text. It has no header comments, common settings, lookup rules, column types or
        /// post-process node. Returns an empty string when the layer has no active position,
        /// although the global filter has already been generated and reported by then.
        /// </summary>
        public override string GenerateInfo(RSTranslatorLayerManager layerManager, RSTranslatorControllerState controllerState)
        {
            rootXmlElementsByPositionID = new Dictionary<Int32, List<XmlElement>>();
            mappedItemsByPositionID = new Dictionary<Int32, HashSet<MappingTreeItemsRow>>();

            this.controllerState = controllerState;

            this.xmlDocument = new XmlDocument();
            // The declaration is inserted ahead of the root, so the returned text starts with it.
            // DocumentElement is still null at this point, and InsertBefore with a null reference
            // node appends.
            XmlDeclaration xmldecl = xmlDocument.CreateXmlDeclaration("1.0", "utf-8", null);
            XmlElement root = xmlDocument.CreateElement(ROOT_NODE_TAG);
            xmlDocument.InsertBefore(xmldecl, xmlDocument.DocumentElement);
            xmlDocument.AppendChild(root);

            StateLayer layer = layerManager.ActiveLayer;

            XmlElement layersNode = xmlDocument.CreateElement(LAYERS_NODE_TAG);
            root.AppendChild(layersNode);

            var layerNode = PrepareLayerNode(layer);
            layersNode.AppendChild(layerNode);

            GeneratePositionFilter(layer, layerNode, null, true);
            var postionTypesRootNode = xmlDocument.CreateElement(POSITION_TYPE_NODE_TAG);

            layerNode.AppendChild(postionTypesRootNode);
        
            var activePosition = layer.GetPositionByID(layer.ActivePositionID);
            if (activePosition == null)
            {
                return string.Empty;
            }

            var resultNode = GenerateXmlElementForWorkingPosition(layer, activePosition);
            postionTypesRootNode.AppendChild(resultNode);

            // Saving to a stream follows the utf-8 declaration. Rewinding to 0 lets StreamReader
            // read the whole document back, and disposing the reader also disposes the memory
            // stream.
            var memoryStream = new MemoryStream();
            xmlDocument.Save(memoryStream);
            memoryStream.Position = 0;

            using (var streamReader = new StreamReader(memoryStream))
            {
                return streamReader.ReadToEnd();
            }
        }

        /// <summary>
        /// Builds a columns element with one column child per input column, each holding name and
        /// type attributes. Names are dictionary keys, so a repeated column name keeps the type of
        /// its last occurrence. The LINQ to XML tree is imported through ReadNode, because an
        /// XElement cannot be appended to an XmlDocument directly.
        /// </summary>
        private XmlElement GenerateInputColumnsTypesNode(XmlDocument xmlDocument, StateLayer layer)
        {
            var mapToSerialize = layer.GetInputDatasetColumns();

            var dicToSerialize = new Dictionary<String, String>();
            mapToSerialize.ForEach(o => dicToSerialize[o.ColumnName] = o.ColumnType);

            var columns = new XElement(INPUT_COLUMN_TYPES,
                 from kv in dicToSerialize
                 select new XElement("column",
                            new XAttribute(LAYER_NAME_NODE_TAG, kv.Key),
                            new XAttribute("type", kv.Value)));

            return xmlDocument.ReadNode(columns.CreateReader()) as XmlElement;
        }

        /// <summary>
        /// Serializes the layer's lookup rules with XmlSerializer and imports the root element into
        /// the document. First, each rule keeps its original column names in the Raw properties and
        /// gets embraced names in the main ones, and CSV sources get absolute paths. These
        /// assignments change the rule objects that GetLookUpRules returned.
        /// </summary>
        private XmlElement GenerateLookUpRulesNode(StateLayer layer)
        {
            var lookUpRulesGroup = new LookUpRulesGroup() { LookUpRules = layer.GetLookUpRules() };
            foreach (var lookUpRule in lookUpRulesGroup.LookUpRules)
            {
                // The Raw copies must be taken before the embraced values overwrite the originals;
                // swapping the two groups would store embraced text in both.
                lookUpRule.ColumnNameToAddRaw = lookUpRule.ColumnNameToAdd;
                lookUpRule.DataSourceBindingColumnNameRaw = lookUpRule.DataSourceBindingColumnName;
                lookUpRule.LookUpKeyRaw = lookUpRule.LookUpKey;
                lookUpRule.LookUpValueRaw = lookUpRule.LookUpValue;

                lookUpRule.ColumnNameToAdd = StringHelper.EmbraceColumnName(lookUpRule.ColumnNameToAdd);
                lookUpRule.DataSourceBindingColumnName = StringHelper.EmbraceColumnName(lookUpRule.DataSourceBindingColumnName);
                lookUpRule.LookUpKey = StringHelper.EmbraceColumnName(lookUpRule.LookUpKey);
                lookUpRule.LookUpValue = StringHelper.EmbraceColumnName(lookUpRule.LookUpValue);

                // Only CSV sources are treated as file paths and resolved against the project's
                // reference path; other source types keep LookUpSource unchanged.
                if (lookUpRule.SourceType == ConnectionParams.GetConnectionTypeName(DBConnectionType.CSV))
                {
                    lookUpRule.LookUpSource = RelativePathHelper.RelativeToAbsolute(lookUpRule.LookUpSource, layer.ControllerState.GetReferencePath());
                }
            }

            XElement lookUpRulesRootXml = null;
            using (var sw = new StringWriter())
            {
                var serializer = new System.Xml.Serialization.XmlSerializer(typeof(LookUpRulesGroup));
                serializer.Serialize(sw, lookUpRulesGroup);

                lookUpRulesRootXml = XDocument.Parse(sw.ToString()).Root;
                // RemoveAttributes drops every attribute of the root, which includes the xsi and
                // xsd namespace declarations that XmlSerializer writes on it.
                lookUpRulesRootXml.RemoveAttributes();
            }

            if (lookUpRulesRootXml == null)
            {
                return null;
            }

            return xmlDocument.ReadNode(lookUpRulesRootXml.CreateReader()) as XmlElement;
        }

        /// <summary>
        /// Builds one positionType element whose children come in this order: extraInfo,
        /// positionTypeName, positionProcessingType, internalPositionTypeName, positionFilterList,
        /// fieldMapList and any custom bucket additions. OnNewPositionStarted is sent before the
        /// filter and mapping reports, and OnNewPositionFinished after the custom buckets, so these
        /// calls bracket that position's events.
        /// </summary>
        private XmlElement GenerateXmlElementForWorkingPosition(StateLayer stateLayer, WorkingPositionsRow positionRow)
        {
            var resultNode = xmlDocument.CreateElement("positionType");
            var positionTypeNode = xmlDocument.CreateElement(POSITION_TYPE_NAME);
            var extraInfoNode = xmlDocument.CreateElement("extraInfo");

            var rowPositionType = PostionTypeProxy.Instance.GetPostionTypeByID(positionRow.TypeID);
            var positionTypeName = stateLayer.RMLSchemaData.RMLSchemaConfiguration.GetOutputPositionName(rowPositionType);
            // The (none) text only goes to the report; the ruleName element is written only when a
            // description is set.
            var positionRowDescription = positionRow.IsDescriptionNull() ? "(none)" : positionRow.Description;

            controllerState.ReportingProxy.OnNewPositionStarted(positionTypeName, positionRowDescription);

            if (!positionRow.IsDescriptionNull())
            {
                var positionDescriptionNode = xmlDocument.CreateElement("ruleName");
                positionDescriptionNode.InnerText = positionRowDescription;
                extraInfoNode.AppendChild(positionDescriptionNode);
            }

            // A separated position names its own CSV target: the name from
            // GetFileNameForSeparatedType with .csv appended.
            if (stateLayer.RMLSchemaData.RMLSchemaConfiguration.IsPositionSeparated(rowPositionType))
            {
                var separatedFileDestinationNode = xmlDocument.CreateElement("separatedFileDestination");
                separatedFileDestinationNode.InnerText = GetFileNameForSeparatedType(stateLayer, positionRow) + ".csv";
                extraInfoNode.AppendChild(separatedFileDestinationNode);
            }

            resultNode.AppendChild(extraInfoNode);

            positionTypeNode.InnerText = positionTypeName;
            resultNode.AppendChild(positionTypeNode);

            var positionProcessingTypeNode = xmlDocument.CreateElement(POSITION_PROCESSING_TYPE);
            // The processing type is written as its ToString text.
            positionProcessingTypeNode.InnerText = positionRow.ProcessingType.ToString();
            resultNode.AppendChild(positionProcessingTypeNode);

            var internalPositionNameNode = xmlDocument.CreateElement(INTERNSL_POSITION_TYPE_NAME);
            internalPositionNameNode.InnerText = stateLayer.RMLSchemaData.RMLSchemaConfiguration.GetInternalOutputPositionName(rowPositionType);
            resultNode.AppendChild(internalPositionNameNode);

            GeneratePositionFilter(stateLayer, resultNode, positionRow, false);
            GenerateFieldMapList(stateLayer, resultNode, positionRow);

            // Must run after GenerateFieldMapList, because it searches the finished field map with
            // XPath for custom buckets that already exist.
            MergeWithGlobalCustomBuckets(stateLayer, resultNode, positionRow);
            controllerState.ReportingProxy.OnNewPositionFinished(stateLayer);
            return resultNode;
        }

        /// <summary>
        /// Builds a file name from the output type name and the layer display name joined by "_",
        /// extended only as far as needed to tell apart the layer's positions of the same output
        /// type. Example with type Bond and layer L: a lone Bond position gives Bond_L. Two Bond
        /// positions described A and B give Bond_L_A. Two both described A give Bond_L_A_ plus a
        /// random hex id. A null description joins as empty text, giving Bond_L_. All positions the
        /// layer returns are compared, checked or not.
        /// </summary>
        private string GetFileNameForSeparatedType(StateLayer stateLayer, WorkingPositionsRow positionRow)
        {
            var positions = stateLayer.GetPositions();
            var currentPositionType = SOLRETOR.Data.PostionTypeProxy.Instance.GetPostionTypeByID(positionRow.TypeID);
            var separatedPositionTypeName = stateLayer.RMLSchemaData.RMLSchemaConfiguration.GetOutputPositionName(currentPositionType);
            var currentPositionDescription = positionRow.IsDescriptionNull() ? null : positionRow.Description;

            var sameTypePositions = new List<WorkingPositionsRow>();
            foreach (var position in positions)
            {
                var tempType = SOLRETOR.Data.PostionTypeProxy.Instance.GetPostionTypeByID(position.TypeID);
                var separatedTempType = stateLayer.RMLSchemaData.RMLSchemaConfiguration.GetOutputPositionName(tempType);
                if (separatedTempType == separatedPositionTypeName)
                {
                    sameTypePositions.Add(position);
                }
            }

            const string keyPrefix = "_";
            var retKey = separatedPositionTypeName + keyPrefix + stateLayer.GetLayerDisplayName();
            if(sameTypePositions.Count() == 1)
            {
                return retKey;
            }

            var positonsWithTheSameDesription = new List<WorkingPositionsRow>();
            foreach (var position in sameTypePositions)
            {
                // Null descriptions compare equal here, so two undescribed positions of one output
                // type fall through to the random suffix.
                if ((position.IsDescriptionNull() ? null : position.Description) == currentPositionDescription)
                {
                    positonsWithTheSameDesription.Add(position);
                }
            }

            retKey = retKey + keyPrefix + currentPositionDescription;

            if (positonsWithTheSameDesription.Count == 1)
            {
                return retKey;
            }

            retKey = retKey + keyPrefix + GenerateId();
            return retKey;
        }

        /// <summary>
        /// Multiplies (byte + 1) over the 16 bytes of a new GUID in a long, which wraps under C#'s
        /// default unchecked arithmetic. It then subtracts the current tick count and formats the
        /// result as lowercase hex, where a negative result prints as its 16-digit two's
        /// complement. The value differs on each call, so file names that include it change between
        /// runs.
        /// </summary>
        private string GenerateId()
        {
            long i = 1;

            foreach (byte b in Guid.NewGuid().ToByteArray())
            {
                i *= (b + 1);
            }

            return string.Format("{0:x}", i - DateTime.Now.Ticks);
        }

        /// <summary>
        /// Writes a positionFilterList, under a globalFilter element for the layer-wide filter or
        /// directly into the position element otherwise. Top-level expressions are those with no
        /// group parent. Two or more are wrapped in one extra expression element, so the list has a
        /// single root child for PostprocessFilterExpressions to walk. With no top-level
        /// expressions the list stays empty and nothing is reported.
        /// </summary>
        private void GeneratePositionFilter(StateLayer stateLayer, XmlElement resultNode, WorkingPositionsRow positionRow, bool forGlobalFilter)
        {
            var positionFilterListNode = xmlDocument.CreateElement("positionFilterList");

            if (forGlobalFilter)
            {
                var globalFilterNode = xmlDocument.CreateElement("globalFilter");
                resultNode.AppendChild(globalFilterNode);
                globalFilterNode.AppendChild(positionFilterListNode);
            }
            else
            {
                resultNode.AppendChild(positionFilterListNode);
            }

            /*
             * Looking for filter expressions
             */
            var firstLevelExpressions = (forGlobalFilter ? stateLayer.GetGlobalFilterExpressions() : stateLayer.GetFilterExpressions(positionRow.ID))
                .Where(row => row.IsGroupParentIDNull())
                .ToArray();

            if (firstLevelExpressions.Count() == 0)
            {
                return;
            }

            XmlElement parentNodeForLogicalExpression = positionFilterListNode;
            if (firstLevelExpressions.Count() > 1)
            {
                var groupExpressionNode = xmlDocument.CreateElement("expression");
                positionFilterListNode.AppendChild(groupExpressionNode);
                parentNodeForLogicalExpression = groupExpressionNode;
            }

            // The operator between expressions i and i+1 is read from the RuleType of row i+1, so
            // the first row's RuleType is never used. Example: rows A, B (OR) and C (AND) produce
            // A, operation OR, B, operation AND, C.
            for (int i = 0; i < firstLevelExpressions.Count(); i++)
            {
                String logicalOperator = null;
                if (i < firstLevelExpressions.Count() - 1)
                {
                    logicalOperator = firstLevelExpressions[i + 1].RuleType;
                }

                var filterExpressionInfo = firstLevelExpressions[i];
                GenerateExpressionRecursive(stateLayer, firstLevelExpressions, filterExpressionInfo, parentNodeForLogicalExpression, positionRow, logicalOperator, forGlobalFilter);
            }

            if (positionFilterListNode.ChildNodes.Count == 0)
            {
                return;
            }

            // The first child is either the single expression or the wrapping group, so the whole
            // tree is post-processed from it.
            var rootFilterExpressionsNode = positionFilterListNode.ChildNodes[0];
            PostprocessFilterExpressions(rootFilterExpressionsNode, forGlobalFilter);
        }

        /// <summary>
        /// Strips report-only data from the filter XML while reporting it. For position filters it
        /// then signals, once per position, that the filter is complete.
        /// </summary>
        private void PostprocessFilterExpressions(XmlNode rootLevelExpressionNode, bool forGlobalFilter)
        {
            PostprocessFilterExpressionsRecursive(rootLevelExpressionNode, string.Empty, forGlobalFilter);
            if (!forGlobalFilter)
            {
                controllerState.ReportingProxy.OnFilterExpressionGenerated();
            }
        }

        /// <summary>
        /// Walks one expression element depth first. Its description attribute is reported and
        /// removed. Each positionFilter child is reported and loses its filterOperation and
        /// filterValue children, leaving fieldName and filter in the file. Operation elements are
        /// not reported; their text becomes the operator passed with the next item or nested
        /// expression, so the first child is reported with an empty operator. Any other element
        /// name throws.
        /// </summary>
        private void PostprocessFilterExpressionsRecursive(XmlNode rootNode, String expressionOperation, bool forGlobalFilter)
        {
            var logicalOperator = string.Empty;

            var filterExpressionDescription = string.Empty;
            var description = rootNode.Attributes["description"];

            if (description != null)
            {
                filterExpressionDescription = description.Value;
                rootNode.Attributes.Remove(description);
            }

            if (forGlobalFilter)
            {
                controllerState.ReportingProxy.OnGlobalFilterExpressionStarted(filterExpressionDescription, expressionOperation);
            }
            else
            {
                controllerState.ReportingProxy.OnFilterExpressionStarted(filterExpressionDescription, expressionOperation);
            }

            // Process childrens
            foreach (XmlNode childNode in rootNode.ChildNodes)
            {
                // Names are compared in lower case, so operation, positionFilter and expression
                // match in any letter case.
                var lCaseName = childNode.Name.ToLower();
                if (lCaseName == "operation")
                {
                    logicalOperator = childNode.InnerText;
                    continue;
                }

                if (lCaseName == "positionfilter")
                {
                    var fieldNameNode = childNode.SelectSingleNode("fieldName");
                    var filterOperationNode = childNode.SelectSingleNode("filterOperation");
                    var filterUserValueNode = childNode.SelectSingleNode("filterValue");

                    // An item lacking either node is skipped without reporting or changes. When
                    // both are present, fieldName is read without a null check, so it must exist
                    // too.
                    if (filterOperationNode == null || filterUserValueNode == null)
                    {
                        continue;
                    }

                    var columnName = fieldNameNode.InnerText;
                    var filterOperation = filterOperationNode.InnerText;
                    var filterValue = filterUserValueNode.InnerText;

                    if (forGlobalFilter)
                    {
                        controllerState.ReportingProxy.OnGlobalFilterExpressionItemAdded(logicalOperator, columnName, filterOperation, filterValue);
                    }
                    else
                    {
                        controllerState.ReportingProxy.OnFilterExpressionItemAdded(logicalOperator, columnName, filterOperation, filterValue);
                    }

                    // These removals affect grandchildren of rootNode, not the ChildNodes
                    // collection being enumerated, so the foreach stays valid.
                    childNode.RemoveChild(filterOperationNode);
                    childNode.RemoveChild(filterUserValueNode);
                }
                else if (lCaseName == "expression")
                {
                    PostprocessFilterExpressionsRecursive(childNode, logicalOperator, forGlobalFilter);
                }
                else
                {
                    throw new ArgumentOutOfRangeException("Unexpected filed type {0}", childNode.Name);
                }
            }

            if (forGlobalFilter)
            {
                controllerState.ReportingProxy.OnGlobalFilterExpressionFinished();
            }
            else
            {
                controllerState.ReportingProxy.OnFilterExpressionFinished();
            }
        }

        /// <summary>
        /// Appends one expression element for a filter row to parentXmlNode, followed by an
        /// operation element when expressionLogicalOperation is set, so the operator sits between
        /// sibling expressions. Inside the element come the row's items as positionFilter elements
        /// with operation elements between them, then its child expressions, built recursively with
        /// the same next-row operator rule. The description attribute carries the rule name for the
        /// post-processing walk, which reports and removes it.
        /// </summary>
        private void GenerateExpressionRecursive(StateLayer stateLayer,
            FilterExpressionsRow[] sameLevelExpressions,
            FilterExpressionsRow currentExpression, 
            XmlElement parentXmlNode,
            WorkingPositionsRow positionRow,
            String expressionLogicalOperation, 
            bool forGlobalFilter)
        {
            var resultExpressionNode = xmlDocument.CreateElement("expression");

            var descriptionAttribute = parentXmlNode.OwnerDocument.CreateAttribute("description");
            descriptionAttribute.Value = currentExpression.IsRuleNameNull() ? string.Empty : currentExpression.RuleName;
            resultExpressionNode.Attributes.Append(descriptionAttribute);

            var filterExpressionItems = (forGlobalFilter ? stateLayer.GetGlobalFilterExpressionItems() : stateLayer.GetFilterExpressionItems())
                .Where(expressionItem => expressionItem.FilterExpressionID == currentExpression.ID)
                .ToArray();

            // Between items, the operator comes from the next item's FilterExpressionType,
            // defaulting to AND when it is null. Example: items X, Y (null type) and Z (OR) give
            // X, operation AND, Y, operation OR, Z.
            for (int i = 0; i < filterExpressionItems.Count(); i++)
            {
                String logicalOperator = null;
                if (i != filterExpressionItems.Count() - 1)
                {
                    var nextFilterExpressionItem = filterExpressionItems[i + 1];
                    logicalOperator = nextFilterExpressionItem.IsFilterExpressionTypeNull() ? "AND" : nextFilterExpressionItem.FilterExpressionType;
                }

                var filterExpressionItem = filterExpressionItems[i];
                GenerateInnerExpressionContent(resultExpressionNode, filterExpressionItem, logicalOperator);
            }

            // The element is attached before its operation node, so the operator lands after it in
            // the parent. Child expressions go inside resultExpressionNode, after this row's own
            // items.
            parentXmlNode.AppendChild(resultExpressionNode);

            if (!string.IsNullOrEmpty(expressionLogicalOperation))
            {
                var operationNode = xmlDocument.CreateElement("operation");
                operationNode.InnerText = expressionLogicalOperation;
                parentXmlNode.AppendChild(operationNode);
            }

            var childExpressions = GetChildFilterExpressions(stateLayer, currentExpression, positionRow, forGlobalFilter).ToArray();
            for (int i = 0; i < childExpressions.Count(); i++)
            {
                String logicalOperator = null;
                if (i != childExpressions.Count() - 1)
                {
                    logicalOperator = childExpressions[i + 1].RuleType;
                }

                var filterExpressionInfo = childExpressions[i];
                GenerateExpressionRecursive(stateLayer, childExpressions, filterExpressionInfo, resultExpressionNode, positionRow, logicalOperator, forGlobalFilter);
            }
        }

        /// <summary>
        /// The children of an expression are the rows from the same source, global or this
        /// position's, whose GroupParentID equals its ID; Where keeps their source order.
        /// </summary>
        private List<FilterExpressionsRow> GetChildFilterExpressions(StateLayer stateLayer, FilterExpressionsRow currentExpression, WorkingPositionsRow positionRow, bool forGlobalFilter)
        {
            return
                (forGlobalFilter ? stateLayer.GetGlobalFilterExpressions() : stateLayer.GetFilterExpressions(positionRow.ID))
                    .Where(
                        childExpression =>
                            !childExpression.IsGroupParentIDNull() && childExpression.GroupParentID == currentExpression.ID).ToList();

        }

        /// <summary>
        /// Appends a positionFilter element with fieldName, filterOperation, filterValue and filter
        /// children, then an operation element after it when an operator is given. filterOperation
        /// and filterValue only serve reporting and are removed later; filter holds a quoted
        /// clause. Example: operation = with value 5 and IsAddQuotes set gives filterValue "5" and
        /// filter " = "5"", outer quotes included.
        /// </summary>
        private void GenerateInnerExpressionContent(XmlElement parentNode, FilterExpressionItemsRow filterExpressionItem, String logicalOperator)
        {
            var resultNode = xmlDocument.CreateElement("positionFilter");
            parentNode.AppendChild(resultNode);

            // filterExpressionItem fieldName
            var columnName = controllerState.GetInputDatasetColumn(filterExpressionItem.InputDatasetColumnID).ColumnName;
            // The field name is embraced the same way mapped input columns are in
            // GetTextValueForTreeItemRow.
            columnName = StringHelper.EmbraceColumnName(columnName);
            var fieldNameNode = xmlDocument.CreateElement("fieldName");
            fieldNameNode.InnerText = columnName;
            resultNode.AppendChild(fieldNameNode);

            // filterExpressionItem filterValue
            var inputValue = filterExpressionItem.FilterValue;
            var originalValue = inputValue;

            // A null IsAddQuotes counts as false.
            if (!filterExpressionItem.IsIsAddQuotesNull() && filterExpressionItem.IsAddQuotes)
            {
                inputValue = string.Format("\"{0}\"", inputValue);
            }

            string filterExpressionValue = string.Empty;
            // filterExpressionItem filter
            var filterNode = xmlDocument.CreateElement("filter");
            var filterOperationNode = xmlDocument.CreateElement("filterOperation");
            var filterValueNode = xmlDocument.CreateElement("filterValue");

            filterOperationNode.InnerText = filterExpressionItem.FilterOperation;
            // Operation names match case-insensitively, but the stored casing is written into the
            // clause. For IN and NOT IN, a value the parser recognises as a list is converted from
            // the unquoted original, so the quote option does not apply to it; a single value uses
            // the possibly quoted input.
            if (filterExpressionItem.FilterOperation.ToLower() == "in" || filterExpressionItem.FilterOperation.ToLower() == "not in")
            {
                var isMultipleFilterValue = MultipleFilterValuesParser.IsMultipleValue(originalValue);
                if (isMultipleFilterValue)
                {
                    var items = MultipleFilterValuesParser.MultipleValueToString(originalValue);
                    filterExpressionValue = items;
                    filterNode.InnerText = string.Format("\" {0} ({1})\"", filterExpressionItem.FilterOperation, items);
                }
                else
                {
                    filterExpressionValue = inputValue;
                    filterNode.InnerText = string.Format("\" {0} ({1})\"", filterExpressionItem.FilterOperation, filterExpressionValue);
                }
            }
            else if (filterExpressionItem.FilterOperation.ToLower() == "is null")
            {
                // IS NULL and IS NOT NULL carry no value, so filterValue stays empty and the
                // clause uses the fixed upper-case form whatever the stored casing.
                filterNode.InnerText = string.Format("\" IS NULL\"");
            }
            else if (filterExpressionItem.FilterOperation.ToLower() == "is not null")
            {
                filterNode.InnerText = string.Format("\" IS NOT NULL\"");
            }
            else
            {
                filterExpressionValue = inputValue;
                filterNode.InnerText = string.Format("\" {0} {1}\"", filterExpressionItem.FilterOperation, filterExpressionValue);
            }

            filterValueNode.InnerText = filterExpressionValue;

            resultNode.AppendChild(filterOperationNode);
            resultNode.AppendChild(filterValueNode);
            resultNode.AppendChild(filterNode);

            if (!string.IsNullOrEmpty(logicalOperator))
            {
                var operatorNode = xmlDocument.CreateElement("operation");
                operatorNode.InnerText = logicalOperator;
                parentNode.AppendChild(operatorNode);
            }
        }

        /// <summary>
        /// Returns the items that produce output: mapped items, active unary items and active
        /// restricted items, plus each one's chain of ancestors within the list. Example: a mapped
        /// leaf C under B under root A adds C, B and A. The walk stops at a parent ID with no
        /// matching item. The HashSet keeps each item once, however many descendants reach it.
        /// </summary>
        private HashSet<MappingTreeItemsRow> GetListOfMappedItem(List<MappingTreeItemsRow> notFilteredItems)
        {
            var resultTreeItemList = new HashSet<MappingTreeItemsRow>();
            foreach (var treeItem in notFilteredItems)
            {
                // && binds tighter than ||, so the test reads: mapped, or active and unary, or
                // active and restricted.
                if (IsTreeItemMapped(treeItem) || treeItem.IsActive && treeItem.IsUnary || treeItem.IsActive && treeItem.IsRestricted)
                {
                    resultTreeItemList.Add(treeItem);

                    if (!treeItem.IsParentIDNull())
                    {
                        var intermidiateItem = treeItem;
                        do
                        {
                            // The lambda reads intermidiateItem when FirstOrDefault runs, so each
                            // pass looks up the parent of the item reached last.
                            var parentTreeItem = notFilteredItems.Where(item => !intermidiateItem.IsParentIDNull() && item.ID == intermidiateItem.ParentID).FirstOrDefault();
                            if (parentTreeItem == null)
                            {
                                break;
                            }

                            resultTreeItemList.Add(parentTreeItem);
                            intermidiateItem = parentTreeItem;
                        } while (!intermidiateItem.IsParentIDNull());
                    }
                }
            }

            return resultTreeItemList;
        }

        /// <summary>
        /// Writes a fieldMapList element into the position element and fills it from the position's
        /// tree, starting at its first top-level item. The root item produces no element itself;
        /// its children become the top elements of the list. Deleted rows are dropped first, since
        /// reading columns of a deleted DataRow throws. First throws InvalidOperationException when
        /// the position has no top-level item.
        /// </summary>
        private void GenerateFieldMapList(StateLayer stateLayer, XmlElement resultNode, WorkingPositionsRow positionRow)
        {
            var positionID = positionRow.ID;

            var treeItemsForCurrentPosition = stateLayer.GetMappingTreeItemsForAllPositions()
                .Where(treeItem => treeItem.RowState != System.Data.DataRowState.Deleted && treeItem.WorkingPositionID == positionID)
                .ToList();

            // Must be filled before the recursion, which checks every item against this set.
            mappedItemsByPositionID.Add(positionID, GetListOfMappedItem(treeItemsForCurrentPosition));

            var topLevelItemsForPosition = treeItemsForCurrentPosition
                .Where(treeItem => treeItem.IsParentIDNull());

            // generating output xml for fieldMapList node
            var fieldMapListNode = xmlDocument.CreateElement(FIELD_MAP_LIST_NODE_TAG);
            resultNode.AppendChild(fieldMapListNode);

            var topLevelRow = topLevelItemsForPosition.First();

            GenerateFieldMapListRecursive(stateLayer, treeItemsForCurrentPosition, topLevelRow, fieldMapListNode);
        }

        /// <summary>
        /// Emits nothing for items outside the position's output set or flagged IsBelongToParent;
        /// AppendChildToNode writes belong-to-parent items as attributes of their parent instead.
        /// </summary>
        private void GenerateFieldMapListRecursive(StateLayer stateLayer, List<MappingTreeItemsRow> treeItemsForCurrentPosition, MappingTreeItemsRow parentItem, XmlElement parentNode)
        {
            // Indexing by WorkingPositionID requires GenerateFieldMapList to have stored that
            // position's set first.
            if (!mappedItemsByPositionID[parentItem.WorkingPositionID].Contains(parentItem))
            {
                return;
            }

            if (!parentItem.IsIsBelongToParentNull() && parentItem.IsBelongToParent)
            {
                return;
            }


            AppendChildToNode(stateLayer, parentNode, treeItemsForCurrentPosition, parentItem);
        }

        /// <summary>
        /// Creates the element for parentItem unless it is the root, adds attributes from its
        /// belong-to-parent children, reports it, then recurses into all its children. Children go
        /// into the new element, or into parentNode when no element was made, as for the root,
        /// restricted items and grouped mapped unary items. The recursion itself skips
        /// belong-to-parent children, since they are already attributes.
        /// </summary>
        private void AppendChildToNode(StateLayer stateLayer, XmlElement parentNode, List<MappingTreeItemsRow> treeItemsForCurrentPosition, MappingTreeItemsRow parentItem)
        {
            XmlElement childContainerNode = parentNode;

            // Holds every child of parentItem, including belong-to-parent ones, ordered by
            // RelativePositionInTree.
            var notBelongedSubElementsForTreeItem = treeItemsForCurrentPosition
                    .Where(childItem => !childItem.IsParentIDNull() && childItem.ParentID == parentItem.ID)
                    .OrderBy(childItem => childItem.RelativePositionInTree);

            if (!parentItem.IsParentIDNull())
            {
                var xmlNodeForItem = GenerateXMLNodeForTreeItemRow(stateLayer, treeItemsForCurrentPosition, parentItem, parentNode);
                if (xmlNodeForItem != null)
                {
                    var belongedSubElementsForTree = notBelongedSubElementsForTreeItem
                    .Where(childItem => !childItem.IsIsBelongToParentNull() && childItem.IsBelongToParent)
                    .OrderBy(childItem => childItem.RelativePositionInTree);

                    foreach (var subElementForTree in belongedSubElementsForTree)
                    {
                        // A mapped attribute child writes its text value as an attribute and its
                        // postProcessRuleID on the parent element, so with several such children
                        // the last rule ID set remains. An unmapped one may take its value from
                        // its unary children instead.
                        if (IsTreeItemMapped(subElementForTree))
                        {
                            var subElementMappingValue = GetTextValueForTreeItemRow(stateLayer, subElementForTree);
                            ApplyPostProcessingTagForMappingTreeItem(subElementForTree, xmlNodeForItem);

                            ReportMappingNodeAttribute(stateLayer, subElementForTree, subElementMappingValue);
                            xmlNodeForItem.SetAttribute(subElementForTree.TreeItemName, subElementMappingValue);
                        }
                        else
                        {
                            CheckAndUpdateTreeNodeWithUnaryTags(stateLayer, treeItemsForCurrentPosition, subElementForTree, xmlNodeForItem);
                        }
                    }

                    childContainerNode = xmlNodeForItem;
                    // The element is appended once its attributes are set; its child elements are
                    // added by the recursion below.
                    parentNode.AppendChild(childContainerNode);
                }

                // Reporting runs even when no element was made; with a null element the reported
                // value falls back to parentNode's text.
                ProcessReporting(stateLayer, parentItem, xmlNodeForItem, parentNode);
            }
            

            foreach (var subElementForTree in notBelongedSubElementsForTreeItem)
            {
                GenerateFieldMapListRecursive(stateLayer, treeItemsForCurrentPosition, subElementForTree, childContainerNode);
            }
        }

        /// <summary>
        /// For an unmapped attribute item whose non-deleted children are all unary, sets an
        /// attribute named after that item on parentNode from its active children: the child's
        /// mapped text, or else the child's name in quotes. Example: an active unmapped child Long
        /// under attribute item Side gives Side="Long" with the quotes kept in the value. An item
        /// with no children passes the All test but adds nothing. An active child outside any unary
        /// group throws.
        /// </summary>
        private void CheckAndUpdateTreeNodeWithUnaryTags(StateLayer stateLayer, List<MappingTreeItemsRow> treeItemsForCurrentPosition, MappingTreeItemsRow parentItem, XmlElement parentNode)
        {
            var treeItemsOnTheSameLevel = treeItemsForCurrentPosition
                    .Where(subElement => subElement.RowState != System.Data.DataRowState.Deleted && !subElement.IsParentIDNull() && subElement.ParentID == parentItem.ID)
                    .OrderBy(subElement => subElement.RelativePositionInTree);

            if (!treeItemsOnTheSameLevel.All(o => o.IsUnary))
            {
                return;
            }

            foreach (var subElement in treeItemsOnTheSameLevel)
            {
                if (!subElement.IsActive)
                {
                    continue;
                }

                var unaryPositionGroup = controllerState.GetUnaryPositionGroup(stateLayer, subElement);
                if (unaryPositionGroup == null)
                {
                    throw new ArgumentException("Tag item without unary group is not supported, fix schema configuration.");
                }

                var sameLevelTreeItemsList = stateLayer.GetTreeItemsOnTheSameLevel(subElement);
                // The path tested is the child's own, so the sibling only matters through
                // IsActive, and each active sibling repeats the set and the report. SetAttribute
                // overwrites, so when several children qualify, the last one processed supplies
                // the value.
                foreach (var sameLevelTreeItem in sameLevelTreeItemsList)
                {
                    var pathToTreeItem = stateLayer.GetXSLTPathToMappingTreeItemRow(subElement.WorkingPositionID, subElement);
                    if (sameLevelTreeItem.IsActive && unaryPositionGroup.XSLTPathsToUnaryItems.Contains(pathToTreeItem))
                    {
                        if (IsTreeItemMapped(subElement))
                        {
                            parentNode.SetAttribute(parentItem.TreeItemName, GetTextValueForTreeItemRow(stateLayer, subElement));
                            ProcessReporting(stateLayer, sameLevelTreeItem, null, parentNode, GetTextValueForTreeItemRow(stateLayer, subElement));
                        }
                        else
                        {
                            parentNode.SetAttribute(parentItem.TreeItemName, StringHelper.EnquoteString(subElement.TreeItemName));
                            ReportMappingNodeAttribute(stateLayer, parentItem, subElement.TreeItemName);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reports the item's post-process rule, if it has one, then the mapping. A rule type other
        /// than Expression or ReduceIfEmpty throws. Unmapped items that are not active unary items get
        /// no mapping report. For grouped items, the XPath reported is the parent's and the value
        /// is the element name. Active ungrouped unary items always report TRUE.
        /// </summary>
        private void ProcessReporting(StateLayer stateLayer, MappingTreeItemsRow treeItem, XmlElement node, XmlElement parentNode, String value = "")
        {
            var postProcessRule = treeItem.IsPostProcessRuleIDNull() ? null : stateLayer.GetPostProcessRuleRowByID(treeItem.PostProcessRuleID, false);
            if (postProcessRule != null)
            {
                var conditionNode = string.Empty;
                var conditionValue = string.Empty;
                var expression = string.Empty;

                // The report gets the enum name of the rule type, not its number.
                var ruleType = ((PostProcessRuleType)postProcessRule.RuleType).ToString();

                if (postProcessRule.RuleType == (Int32)PostProcessRuleType.Expression)
                {
                    expression = postProcessRule.Expression;
                }
                else if (postProcessRule.RuleType == (Int32)PostProcessRuleType.ReduceIfEmpty)
                {
                    conditionNode = postProcessRule.ConditionNode;
                    conditionValue = postProcessRule.ConditionValue;
                }
                else
                {
                    throw new NotImplementedException();
                }

                controllerState.ReportingProxy.OnPostProcessRuleAdded(ruleType, postProcessRule.ParentNode, conditionNode, conditionValue, expression);
            }

            if (!IsTreeItemMapped(treeItem) && (!treeItem.IsActive || !treeItem.IsUnary))
            {
                return;
            }

            // Group membership is decided by the controller's unary groups, not by any flag on the
            // row.
            var isGroup = controllerState.GetUnaryPositionGroup(stateLayer, treeItem) != null;
            var mappingTypeString = GetMappingTypeName((PositionDataTreeItemMappingType)treeItem.TreeItemMappingType);
            var postProcessingXPath = stateLayer.GetXSLTPathToMappingTreeItemRow(treeItem.WorkingPositionID, treeItem);

            if (isGroup)
            {
                if (!treeItem.IsActive)
                {
                    return;
                }

                // A grouped item's value is written into its parent element, so it is reported
                // under the parent's XPath.
                var parentItem = stateLayer.GetMappingTreeItemByPositionIDAndItemID(treeItem.WorkingPositionID, treeItem.ParentID);
                postProcessingXPath = stateLayer.GetXSLTPathToMappingTreeItemRow(parentItem.WorkingPositionID, parentItem);
            }

            // Precedence: the value argument, else parentNode's text. A given element replaces it
            // with its name for group items or with its text otherwise. Active ungrouped unary
            // items then report TRUE. Example: a restricted item with no element and no value
            // reports its parent's text, such as the quoted name Call.
            value = string.IsNullOrEmpty(value) ? parentNode.InnerText : value;
            if (node != null)
            {
                value = isGroup ? node.Name : node.InnerText;
            }

            if (treeItem.IsActive && treeItem.IsUnary && !isGroup)
            {
                value = "TRUE";
            }

            var calculatedFieldName = string.Empty;
            if (!treeItem.IsCalculatedFieldIDNull())
            {
                // Only the calculated field's name is reported, not its expression.
                calculatedFieldName = stateLayer.GetCalculatedFieldByID(treeItem.CalculatedFieldID).ColumnName;
            }
            
            controllerState.ReportingProxy.OnMappingItemAdded(postProcessingXPath, mappingTypeString, calculatedFieldName, value);
        }

        /// <summary>
        /// Reports one attribute mapping with the item's XPath, mapping type name, calculated field
        /// name if any and the given value. Unlike ProcessReporting, it reports no post-process
        /// rule and skips no items.
        /// </summary>
        private void ReportMappingNodeAttribute(StateLayer stateLayer, MappingTreeItemsRow treeItem, string mappingValue)
        {
            var postProcessingXPath = stateLayer.GetXSLTPathToMappingTreeItemRow(treeItem.WorkingPositionID, treeItem);
            var mappingTypeString = GetMappingTypeName((PositionDataTreeItemMappingType)treeItem.TreeItemMappingType);

            var calculatedFieldName = string.Empty;
            if (!treeItem.IsCalculatedFieldIDNull())
            {
                calculatedFieldName = stateLayer.GetCalculatedFieldByID(treeItem.CalculatedFieldID).ColumnName;
            }

            controllerState.ReportingProxy.OnMappingItemAdded(postProcessingXPath, mappingTypeString, calculatedFieldName, mappingValue);
        }

        /// <summary>
        /// Display names for the report; a value outside these cases falls to &lt;unknown&gt;
        /// instead of throwing.
        /// </summary>
        private String GetMappingTypeName(PositionDataTreeItemMappingType mappingType)
        {
            switch (mappingType)
            {
                case PositionDataTreeItemMappingType.InputDatasetColumn:
                    return "Source Field";
                case PositionDataTreeItemMappingType.CalculatedField:
                    return "Calculated Field";
                case PositionDataTreeItemMappingType.LookUpRule:
                    return "LookUp Rule";
                case PositionDataTreeItemMappingType.Constant:
                    return "Constant";
                case PositionDataTreeItemMappingType.Expression:
                    return "Expression";
                case PositionDataTreeItemMappingType.Empty:
                    return "<empty>";
                default:
                    return "<unknown>";
            }
        }

        /// <summary>
        /// Inactive unary or restricted items get no element. Unary items are checked before
        /// restricted ones, so an item with both flags takes the unary path. All other items get a
        /// plain element.
        /// </summary>
        private XmlElement GenerateXMLNodeForTreeItemRow(StateLayer stateLayer, List<MappingTreeItemsRow> treeItemsForCurrentPosition, MappingTreeItemsRow treeItem, XmlElement parentNode)
        {
            if ((treeItem.IsUnary && !treeItem.IsActive) || (treeItem.IsRestricted && !treeItem.IsActive))
            {
                return null;
            }

            if (treeItem.IsUnary)
            {
                return GenerateUnaryXMLNodeForTreeItemRow(stateLayer, treeItemsForCurrentPosition, treeItem, parentNode);
            }

            if (treeItem.IsRestricted)
            {
                return GenerateRestrictedXMLNodeForTreeItemRow(stateLayer, treeItemsForCurrentPosition, treeItem, parentNode);
            }

            return GenerateNonUnaryXMLNodeForTreeItemRow(stateLayer, treeItem);
        }

        /// <summary>
        /// Writes the item's value as the parent element's text when any same-level item is active,
        /// and never returns an element. Setting InnerText replaces all existing content of
        /// parentNode. An unmapped restricted item's value is its own name as a quoted constant, so
        /// an item named Call writes Call in quotes.
        /// </summary>
        private XmlElement GenerateRestrictedXMLNodeForTreeItemRow(StateLayer stateLayer, List<MappingTreeItemsRow> treeItemsForCurrentPosition, MappingTreeItemsRow treeItem, XmlElement parentNode)
        {
            var treeItemsOnTheSameLevel = stateLayer.GetTreeItemsOnTheSameLevel(treeItem);
            foreach (var sameLevelTreeItem in treeItemsOnTheSameLevel)
            {
                if (sameLevelTreeItem.IsActive)
                {
                    parentNode.InnerText = GetTextValueForTreeItemRow(stateLayer, treeItem);
                }
            }

            return null;
        }

        /// <summary>
        /// A unary item outside any group becomes its own element with format="tag" in quotes and
        /// its text value. Inside a group, the item's path must be listed and a same-level item
        /// must be active. A mapped item then writes format, isGroupItem and its text into the
        /// parent element and returns null; an unmapped one becomes an empty tagged element. In
        /// every other case the result is null.
        /// </summary>
        private XmlElement GenerateUnaryXMLNodeForTreeItemRow(StateLayer stateLayer,
            List<MappingTreeItemsRow> treeItemsForCurrentPosition,
            MappingTreeItemsRow treeItem,
            XmlElement parentNode)
        {
            var unaryPositionGroup = controllerState.GetUnaryPositionGroup(stateLayer, treeItem);

            if (unaryPositionGroup == null)
            {
                var resultNode = xmlDocument.CreateElement(treeItem.TreeItemName);
                ApplyPostProcessingTagForMappingTreeItem(treeItem, resultNode);
                ApplyTagFormatAttribute(resultNode);
                resultNode.InnerText = GetTextValueForTreeItemRow(stateLayer, treeItem);
                return resultNode;
            }

            var treeItemsOnTheSameLevel = stateLayer.GetTreeItemsOnTheSameLevel(treeItem);
            foreach (var sameLevelTreeItem in treeItemsOnTheSameLevel)
            {
                var pathToTreeItem = stateLayer.GetXSLTPathToMappingTreeItemRow(treeItem.WorkingPositionID, treeItem);
                if (sameLevelTreeItem.IsActive && unaryPositionGroup.XSLTPathsToUnaryItems.Contains(pathToTreeItem))
                {
                    XmlElement resultNode = null;
                    // Setting the parent's InnerText replaces anything already inside the parent
                    // element.
                    if (IsTreeItemMapped(treeItem))
                    {
                        ApplyTagFormatAttribute(parentNode);
                        ApplyGroupItemAttribute(parentNode);
                        parentNode.InnerText = GetTextValueForTreeItemRow(stateLayer, treeItem);
                        resultNode = null;
                    }
                    else
                    {
                        resultNode = xmlDocument.CreateElement(treeItem.TreeItemName);
                        ApplyPostProcessingTagForMappingTreeItem(treeItem, resultNode);
                        ApplyTagFormatAttribute(resultNode);
                        resultNode.InnerText = string.Empty;
                    }

                    return resultNode;
                }
            }

            return null;
        }

        /// <summary>
        /// Only items with a post-process rule get a postProcessRuleID attribute, holding the rule
        /// ID as decimal text.
        /// </summary>
        private void ApplyPostProcessingTagForMappingTreeItem(MappingTreeItemsRow treeItem, XmlElement resultElement)
        {
            if (treeItem.IsPostProcessRuleIDNull())
            {
                return;
            }

            resultElement.SetAttribute("postProcessRuleID", treeItem.PostProcessRuleID.ToString());
        }

        /// <summary>
        /// An item counts as mapped when any of its four source columns is non-null: calculated
        /// field, input column, stored value or lookup rule. The mapping type column is not
        /// consulted.
        /// </summary>
        private bool IsTreeItemMapped(MappingTreeItemsRow treeItem)
        {
            return !treeItem.IsCalculatedFieldIDNull() || !treeItem.IsInputDatasetColumnIDNull() || !treeItem.IsTreeItemValueNull() || !treeItem.IsLookUpRuleIDNull();
        }

        private void ApplyGroupItemAttribute(XmlElement element)
        {
            if (element != null)
            {
                element.SetAttribute(GROUP_ITEM_ATTRIBUTE_NAME, GROUP_ITEM_ATTRIBUTE_VALUE_TRUE);
            }
        }

        private void ApplyTagFormatAttribute(XmlElement element)
        {
            if (element != null)
            {
                // The stored attribute value includes the quotes, so the file reads
                // format="&quot;tag&quot;".
                element.SetAttribute(FORMAT_ATTRIBUTE_NAME, FORMAT_ATTRIBUTE_VALUE_TAG);
            }
        }

        /// <summary>
        /// An unmapped item becomes an empty element, which still carries a postProcessRuleID when
        /// it has a rule.
        /// </summary>
        private XmlElement GenerateNonUnaryXMLNodeForTreeItemRow(StateLayer stateLayer, MappingTreeItemsRow treeItem)
        {
            var resultNode = xmlDocument.CreateElement(treeItem.TreeItemName);
            ApplyPostProcessingTagForMappingTreeItem(treeItem, resultNode);
            if (!IsTreeItemMapped(treeItem))
            {
                return resultNode;
            }

            resultNode.InnerText = GetTextValueForTreeItemRow(stateLayer, treeItem);
            return resultNode;
        }

        private string GetTextValueForTreeItemRow(StateLayer stateLayer, MappingTreeItemsRow treeItem)
        {
            int? inputDatasetColumnID = treeItem.IsInputDatasetColumnIDNull() ? null : (Int32?)treeItem.InputDatasetColumnID;
            int? calculatedFieldID = treeItem.IsCalculatedFieldIDNull() ? null : (Int32?)treeItem.CalculatedFieldID;
            int? lookUpRuleID = treeItem.IsLookUpRuleIDNull() ? null : (Int32?)treeItem.LookUpRuleID;
            var treeItemValue = treeItem.IsTreeItemValueNull() ? null : treeItem.TreeItemValue;
            var mappingType = (PositionDataTreeItemMappingType)treeItem.TreeItemMappingType;

            // A restricted item without a mapping uses its own name as a constant, so it renders
            // as that name in quotes.
            if (treeItem.IsRestricted && !IsTreeItemMapped(treeItem))
            {
                treeItemValue = treeItem.TreeItemName;
                mappingType = PositionDataTreeItemMappingType.Constant;
            }

            return GetTextValueForTreeItemRow(stateLayer, inputDatasetColumnID, calculatedFieldID, lookUpRuleID, mappingType, treeItemValue);
        }

        /// <summary>
        /// Turns a mapping into the text written to the file. Input columns and lookup rules become
        /// embraced column names, calculated fields their expression, constants a quoted string,
        /// expressions their raw text and Empty an empty string. A missing ID or row also yields an
        /// empty string, and an unlisted mapping type throws. Example: constant abc becomes "abc"
        /// with the quotes, while a constant already enquoted is kept unchanged.
        /// </summary>
        private string GetTextValueForTreeItemRow(StateLayer stateLayer, int? inputDatasetColumnID, Int32? calculatedFieldID, Int32? lookUpRuleID, PositionDataTreeItemMappingType mappingType, string treeItemValue)
        {
            string inputValue = null;

            switch (mappingType)
            {
                case PositionDataTreeItemMappingType.InputDatasetColumn:
                    if (!inputDatasetColumnID.HasValue)
                    {
                        return string.Empty;
                    }

                    var referenceInputDatasetColumns = stateLayer.GetInputDatasetColumns().Where(innerItem => innerItem.ID == inputDatasetColumnID.Value);
                    if (referenceInputDatasetColumns.Count() == 0)
                    {
                        return string.Empty;
                    }

                    inputValue = StringHelper.EmbraceColumnName(referenceInputDatasetColumns.First().ColumnName);
                    break;
                case PositionDataTreeItemMappingType.Constant:
                    if (StringHelper.IsStringEnquoted(treeItemValue))
                    {
                        inputValue = string.Format("{0}", treeItemValue);
                    }
                    else
                    {
                        inputValue = string.Format("\"{0}\"", treeItemValue);
                    }

                    break;
                case PositionDataTreeItemMappingType.CalculatedField:
                    if (!calculatedFieldID.HasValue)
                    {
                        return string.Empty;
                    }

                    var calculatedFieldRow = stateLayer.GetCalculatedFieldByID(calculatedFieldID.Value);
                    if (calculatedFieldRow == null)
                    {
                        return string.Empty;
                    }

                    inputValue = calculatedFieldRow.Expression;
                    break;
                case PositionDataTreeItemMappingType.LookUpRule:
                    if (!lookUpRuleID.HasValue)
                    {
                        return string.Empty;
                    }

                    var lookUpRuleRow = stateLayer.GetLookUpRuleRowByID(lookUpRuleID.Value);
                    if (lookUpRuleRow == null)
                    {
                        return string.Empty;
                    }

                    inputValue = StringHelper.EmbraceColumnName(lookUpRuleRow.ColumnNameToAdd);
                    break;
                case PositionDataTreeItemMappingType.Expression:
                    inputValue = treeItemValue;
                    break;
                case PositionDataTreeItemMappingType.Empty:
                    inputValue = string.Empty;
                    break;
                default:
                    throw new NotImplementedException();
            }

            return inputValue;
        }

        /// <summary>
        /// For every custom bucket place, adds the layer's global custom buckets whose key the
        /// position does not already define. It runs on the finished position element, so a bucket
        /// already in the field map wins over a global one with the same key.
        /// </summary>
        private void MergeWithGlobalCustomBuckets(StateLayer stateLayer, XmlElement resultNode, WorkingPositionsRow positionRow)
        {
            var customBucketsToAdd = GetCustomBucketsToAdd(stateLayer, resultNode);

            foreach (var keyValuePair in customBucketsToAdd)
            {
                var placeID = keyValuePair.Key;

                foreach (var globalCustomBucketRow in keyValuePair.Value)
                {
                    AddGlobalCustomBucketNode(stateLayer, placeID, resultNode, globalCustomBucketRow, positionRow);
                }
            }
        }

        /// <summary>
        /// Maps each place index, from 0 up to the layer's place count, to the global bucket rows
        /// to add. A place with no bucket values in the element gets every global row; otherwise
        /// only rows whose key text matches no existing key node are kept, and a place with none
        /// left is omitted. Example: globals K1 and K2 with K1 already present at place 0 give {0:
        /// [K2]}.
        /// </summary>
        private Dictionary<Int32, List<GlobalCustomBucketsRow>> GetCustomBucketsToAdd(StateLayer stateLayer, XmlElement resultNode)
        {
            var numOfCustomBucketsPlaces = stateLayer.GetCustomBucketsPlaces();
            var globalCustomBucketRows = stateLayer.GetCustomBuckets();

            var result = new Dictionary<Int32, List<GlobalCustomBucketsRow>>();

            for (int i = 0; i < numOfCustomBucketsPlaces; i++)
            {
                var customBucketsForPlace = resultNode.SelectNodes(stateLayer.GetCustomBucketsValuesXPath(i));
                if (customBucketsForPlace == null || customBucketsForPlace.Count == 0)
                {
                    // The shared list itself is stored, not a copy.
                    result.Add(i, globalCustomBucketRows);
                }
                else
                {
                    var tempList = new List<GlobalCustomBucketsRow>();
                    foreach (var globalCustomBucketRow in globalCustomBucketRows)
                    {
                        // The Contains check keeps each row added at most once, since the key test
                        // is repeated for every bucket node of the place.
                        foreach (XmlNode customBucket in customBucketsForPlace)
                        {
                            if (!tempList.Contains(globalCustomBucketRow) && !LookupForCustomBucketKey(stateLayer, i, resultNode, globalCustomBucketRow))
                            {
                                tempList.Add(globalCustomBucketRow);
                            }
                        }
                    }

                    if (tempList.Count > 0)
                    {
                        result.Add(i, tempList);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Creates an empty customBucketList under the place's last field map section, but only
        /// when the place has no bucket values and no last bucket section. Without that field map
        /// section nothing is created, and AddGlobalCustomBucketNode then skips the bucket.
        /// </summary>
        private void GenerateEmptyCustomBucketList(StateLayer stateLayer, Int32 placeID, XmlElement resultNode)
        {
            var customBucketsForPlace = resultNode.SelectNodes(stateLayer.GetCustomBucketsValuesXPath(placeID));
            if (customBucketsForPlace != null && customBucketsForPlace.Count > 0)
            {
                return;
            }

            var child = resultNode.SelectSingleNode(stateLayer.GetCustomBucketsLastValueXPath(placeID));
            if (child != null)
            {
                return;
            }

            var fieldMapSection = resultNode.SelectSingleNode(stateLayer.GetCustomBucketsLastFieldMapValueXPath(placeID));
            if (fieldMapSection == null)
            {
                return;
            }

            var customBucketListNode = xmlDocument.CreateElement(CUSTOM_BUCKETS_LIST_ATTRIBUTE);
            fieldMapSection.AppendChild(customBucketListNode);
        }
        
        /// <summary>
        /// Returns true when any node under resultNode matches the place's key XPath filled with
        /// the row's key text. The key text comes from the same conversion used when writing keys,
        /// so an existing key compares equal to what a global bucket would write.
        /// </summary>
        private bool LookupForCustomBucketKey(StateLayer stateLayer, Int32 placeID, XmlElement resultNode, GlobalCustomBucketsRow customBucketRow)
        {
            // The key XPath from the layer is a format string, and the key's text goes into its {0}.
            var xPath = FormatCustomBucketKeyXPath(stateLayer.GetCustomBucketsKeyXPath(placeID), GetCustomBucketRowRepresentation(stateLayer, customBucketRow, CustomBucketNodeType.CustomBucketDimension));
            var trueIfContainsKey = resultNode.SelectNodes(xPath);
            if (trueIfContainsKey == null || trueIfContainsKey.Count == 0)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Takes either the key (dimension) or the value columns of a bucket row and renders them
        /// like a tree item mapping; any other node type throws.
        /// </summary>
        private string GetCustomBucketRowRepresentation(StateLayer stateLayer, GlobalCustomBucketsRow customBucketRow, CustomBucketNodeType nodeType)
        {
            int? inputDatasetColumnID = null;
            Int32? calculatedFieldColumnID = null;
            Int32? lookUpRuleID = null;

            string valueToProcess = null;
            PositionDataTreeItemMappingType treeItemMapping = PositionDataTreeItemMappingType.Empty;

            switch (nodeType)
            {
                case CustomBucketNodeType.CustomBucketDimension:

                    inputDatasetColumnID = customBucketRow.IsCustomDimensionColumnIDNull() ? null : (Int32?)customBucketRow.CustomDimensionColumnID;
                    calculatedFieldColumnID = customBucketRow.IsCustomDimensionCalculatedFieldIDNull() ? null : (Int32?)customBucketRow.CustomDimensionCalculatedFieldID;
                    lookUpRuleID = customBucketRow.IsCustomDimensionLookUpRuleIDNull() ? null : (Int32?)customBucketRow.CustomDimensionLookUpRuleID;
                    treeItemMapping = (PositionDataTreeItemMappingType)customBucketRow.CustomDimensionMappingType;
                    valueToProcess = customBucketRow.IsCustomDimensionValueNull() ? null : customBucketRow.CustomDimensionValue;

                    break;
                case CustomBucketNodeType.CustomBucketValue:

                    inputDatasetColumnID = customBucketRow.IsCustomBucketValueColumnIDNull() ? null : (Int32?)customBucketRow.CustomBucketValueColumnID;
                    calculatedFieldColumnID = customBucketRow.IsCustomBucketValueCalculatedFieldIDNull() ? null : (Int32?)customBucketRow.CustomBucketValueCalculatedFieldID;
                    lookUpRuleID = customBucketRow.IsCustomBucketValueLookUpRuleIDNull() ? null : (Int32?)customBucketRow.CustomBucketValueLookUpRuleID;
                    treeItemMapping = (PositionDataTreeItemMappingType)customBucketRow.CustomBucketValueMappingType;
                    valueToProcess = customBucketRow.IsCustomBucketValueNull() ? null : customBucketRow.CustomBucketValue;

                    break;
                default:
                    throw new System.Exception("Unable to get Custom Bucket Row representation for types other than Key and Value!");
            }

            return GetTextValueForTreeItemRow(stateLayer, inputDatasetColumnID, calculatedFieldColumnID, lookUpRuleID, treeItemMapping, valueToProcess);
        }

        /// <summary>
        /// Appends one customBucket element to the place's last bucket section, creating an empty
        /// list first if needed, and does nothing at all when no section can be found. The element
        /// holds customDimensionName with the key text and customBucketValue with the value after
        /// the custom bucket controller processes it with that key. Post-process rule IDs may be
        /// set on the bucket, key and value elements, and each is reported. OnCustomBucketStarted
        /// and OnCustomBucketFinished bracket the events, and the report gets the value as it was
        /// before controller processing.
        /// </summary>
        private void AddGlobalCustomBucketNode(StateLayer stateLayer, Int32 placeID, XmlElement resultNode, GlobalCustomBucketsRow globalCustomBucketRowToAdd, WorkingPositionsRow positionRow)
        {
            var customBucketsSectionXPath = stateLayer.GetCustomBucketsLastValueXPath(placeID);

            var lastCustomBucketSection = resultNode.SelectSingleNode(customBucketsSectionXPath);

            if (lastCustomBucketSection == null)
            {
                GenerateEmptyCustomBucketList(stateLayer, placeID, resultNode);

                // Queried again because GenerateEmptyCustomBucketList may have created the section
                // this XPath looks for.
                lastCustomBucketSection = resultNode.SelectSingleNode(customBucketsSectionXPath);
            }

            if (lastCustomBucketSection == null)
            {
                return;
            }

            var customBucketSection = xmlDocument.CreateElement(CUSTOM_BUCKET_NAME_ATTRIBUTE);
            controllerState.ReportingProxy.OnCustomBucketStarted(CUSTOM_BUCKET_NAME_ATTRIBUTE);

            var customBucketKeyNode = xmlDocument.CreateElement(CUSTOM_BUCKET_KEY_ATTRIBUTE);
            var keyInnerText = GetCustomBucketRowRepresentation(stateLayer, globalCustomBucketRowToAdd, CustomBucketNodeType.CustomBucketDimension);

            customBucketKeyNode.InnerText = keyInnerText;
            customBucketSection.AppendChild(customBucketKeyNode);

            var bucketPostProcessingRuleForCustomBucket = stateLayer.GetPostProcessRuleRowByCustomBucketName(globalCustomBucketRowToAdd);
            if (bucketPostProcessingRuleForCustomBucket != null)
            {
                ApplyPostProcessingTagForCustomBucket(customBucketSection, bucketPostProcessingRuleForCustomBucket);
                controllerState.ReportingProxy.OnGlobalCustomBucketPostProcessRuleAdded(stateLayer, bucketPostProcessingRuleForCustomBucket.RuleType.ToString(), bucketPostProcessingRuleForCustomBucket.ParentNode, bucketPostProcessingRuleForCustomBucket.ConditionNode, bucketPostProcessingRuleForCustomBucket.ConditionValue, bucketPostProcessingRuleForCustomBucket.Expression);
            }


            var keyPostProcessingRuleForCustomBucket = stateLayer.GetPostProcessRuleRowByCustomDimensionItem(globalCustomBucketRowToAdd);
            if (keyPostProcessingRuleForCustomBucket != null)
            {
                ApplyPostProcessingTagForCustomBucket(customBucketKeyNode, keyPostProcessingRuleForCustomBucket);
                controllerState.ReportingProxy.OnGlobalCustomBucketPostProcessRuleAdded(stateLayer, keyPostProcessingRuleForCustomBucket.RuleType.ToString(), keyPostProcessingRuleForCustomBucket.ParentNode, keyPostProcessingRuleForCustomBucket.ConditionNode, keyPostProcessingRuleForCustomBucket.ConditionValue, keyPostProcessingRuleForCustomBucket.Expression);
            }


            var customBucketValueNode = xmlDocument.CreateElement(CUSTOM_BUCKET_VALUE_ATTRIBUTE);

            var innerText = GetCustomBucketRowRepresentation(stateLayer, globalCustomBucketRowToAdd, CustomBucketNodeType.CustomBucketValue);
            // The key text passed in is the one just written into the key element.
            var processedValue = controllerState.CustomBucketsController.PostprocessCustomBucketValue(stateLayer, globalCustomBucketRowToAdd, customBucketKeyNode.InnerText, innerText, positionRow);

            customBucketValueNode.InnerText = processedValue;
            customBucketSection.AppendChild(customBucketValueNode);
            
            var customBucketValuePostProcessingRuleForCustomBucket = stateLayer.GetPostProcessRuleRowByCustomBucketValue(globalCustomBucketRowToAdd);
            if (customBucketValuePostProcessingRuleForCustomBucket != null)
            {
                ApplyPostProcessingTagForCustomBucket(customBucketValueNode, customBucketValuePostProcessingRuleForCustomBucket);
                controllerState.ReportingProxy.OnGlobalCustomBucketPostProcessRuleAdded(stateLayer, customBucketValuePostProcessingRuleForCustomBucket.RuleType.ToString(), customBucketValuePostProcessingRuleForCustomBucket.ParentNode, customBucketValuePostProcessingRuleForCustomBucket.ConditionNode, customBucketValuePostProcessingRuleForCustomBucket.ConditionValue, customBucketValuePostProcessingRuleForCustomBucket.Expression);
            }


            // The reported XPaths are fixed relative paths under customBucket, not the bucket's
            // full location in the document.
            string xPathDataColumn = string.Format("{0}/{1}", CUSTOM_BUCKET_NAME_ATTRIBUTE, CUSTOM_BUCKET_KEY_ATTRIBUTE);
            string xPathValueColumn = string.Format("{0}/{1}", CUSTOM_BUCKET_NAME_ATTRIBUTE, CUSTOM_BUCKET_VALUE_ATTRIBUTE);

            var customBucketDataColumnMappingType = GetMappingTypeName((PositionDataTreeItemMappingType)globalCustomBucketRowToAdd.CustomDimensionMappingType);
            var customBucketValueColumnMappingType = GetMappingTypeName((PositionDataTreeItemMappingType)globalCustomBucketRowToAdd.CustomBucketValueMappingType);

            controllerState.ReportingProxy.OnCustomBucketAdded(stateLayer, xPathDataColumn, customBucketDataColumnMappingType, keyInnerText, xPathValueColumn, customBucketValueColumnMappingType, innerText);
            lastCustomBucketSection.AppendChild(customBucketSection);

            controllerState.ReportingProxy.OnCustomBucketFinished();
        }

        private void ApplyPostProcessingTagForCustomBucket(XmlElement element, PostProcessRulesRow customBucketValuePostProcessRule)
        {
            element.SetAttribute("postProcessRuleID", customBucketValuePostProcessRule.ID.ToString());
        }

        /// <summary>
        /// Reports each non-deleted input column of the layer that is used by a tree item, filter
        /// item or custom bucket, with one usage row per reference. The three helper calls fill
        /// per-column reference lists from tree items (with calculated fields and lookup rules),
        /// from filter items and from custom buckets. The counters on the column rows decide which
        /// columns are reported; a column with all counters at zero sends no event.
        /// </summary>
        private void GenerateColumnsUsageCount(StateLayer stateLayer)
        {
            var inputColumnsToReferences = new Dictionary<InputDatasetColumnsRow, List<DataRow>>();

            UsedItemsCounterHelper.RecalculateInputDataSetColumnUsageForMappingTreeItems(
                stateLayer.GetInputDatasetColumns(),
                stateLayer.GetMappingTreeItemsForAllPositions(),
                stateLayer.GetCalculatedFields(),
                stateLayer.GetLookUpRuleRows(),
                inputColumnsToReferences);

            var inputColumnsToFilterReferences = new Dictionary<InputDatasetColumnsRow, List<DataRow>>();
            UsedItemsCounterHelper.RecalculateInputDataSetColumnUsageToFilterItems(
                stateLayer.GetInputDatasetColumns(),
                stateLayer.GetFilterExpressionItems(),
                inputColumnsToFilterReferences);

            var inputColumnsToCustomBucketsReferences = new Dictionary<InputDatasetColumnsRow, List<DataRow>>();
            UsedItemsCounterHelper.RecalculateInputDataSetColumnUsageToCustomBucketsItems(
                stateLayer.GetInputDatasetColumns(),
                stateLayer.GetCustomBuckets(),
                stateLayer.GetCalculatedFields(),
                stateLayer.GetLookUpRuleRows(),
                inputColumnsToCustomBucketsReferences);

            foreach (var inputRow in stateLayer.GetInputDatasetColumns())
            {
                if (inputRow.RowState != DataRowState.Deleted)
                {
                    if (inputRow.TreeCounter > 0 || inputRow.FilterCounter > 0 || inputRow.CustomBucketsCounter > 0)
                    {
                        var columnUsageList = new List<ColumnUsageDataModel>();
                        columnUsageList.AddRange(FillCollectionWithMappingTreeItemNames(stateLayer, inputRow, inputColumnsToReferences));
                        columnUsageList.AddRange(FillDictionaryWithFilterExpressionNames(stateLayer, inputRow, inputColumnsToFilterReferences));
                        columnUsageList.AddRange(FillCollectionCustomBucketNames(stateLayer, inputRow, inputColumnsToCustomBucketsReferences));

                        controllerState.ReportingProxy.OnUsedColumnAdded(stateLayer, columnUsageList);
                    }
                }
            }
        }

        /// <summary>
        /// Builds Global usage rows for a column's custom bucket references. One bucket row can add
        /// up to six entries: a direct value or key column matched by row reference, calculated
        /// fields whose expression contains the column name as a word, and lookup rules bound to
        /// the column by name.
        /// </summary>
        private List<ColumnUsageDataModel> FillCollectionCustomBucketNames(StateLayer stateLayer, SOLRETOR.Data.RSTranslatorControllerStateDO.InputDatasetColumnsRow inputColumn, Dictionary<InputDatasetColumnsRow, List<DataRow>> inputColumnsReferenceDictionary)
        {
            var result = new List<ColumnUsageDataModel>();
            if (!inputColumnsReferenceDictionary.Keys.Contains(inputColumn))
            {
                return result;
            }

            List<DataRow> customBucketsListForInputColumn = inputColumnsReferenceDictionary[inputColumn];
            // Distinct drops repeated references to the same bucket row, so each bucket adds its
            // entries once.
            foreach (var customBucket in customBucketsListForInputColumn.Distinct())
            {
                var customBucketRow = customBucket as GlobalCustomBucketsRow;

                if (!customBucketRow.IsCustomBucketValueColumnIDNull() && customBucketRow.CustomBucketValueMappingType == (Int32)PositionDataTreeItemMappingType.InputDatasetColumn)
                {
                    var columnRow = controllerState.GetInputDatasetColumn(customBucketRow.CustomBucketValueColumnID);
                    // Compared as object references, so the column must be the same row instance
                    // that GetInputDatasetColumn returns.
                    if ((object)inputColumn == (object)columnRow)
                    {
                        result.Add(new ColumnUsageDataModel(inputColumn.ColumnName, string.Empty, string.Empty, null, GLOBAL_DESCRIPTION, GLOBAL_DESCRIPTION, GLOBAL_DESCRIPTION, inputColumn.TreeCounter + inputColumn.CustomBucketsCounter, inputColumn.FilterCounter));
                    }
                }

                if (!customBucketRow.IsCustomDimensionColumnIDNull() && customBucketRow.CustomDimensionMappingType == (Int32)PositionDataTreeItemMappingType.InputDatasetColumn)
                {
                    var columnRow = controllerState.GetInputDatasetColumn(customBucketRow.CustomDimensionColumnID);
                    if ((object)inputColumn == (object)columnRow)
                    {
                        result.Add(new ColumnUsageDataModel(inputColumn.ColumnName, string.Empty, string.Empty, null, GLOBAL_DESCRIPTION, GLOBAL_DESCRIPTION, GLOBAL_DESCRIPTION, inputColumn.TreeCounter + inputColumn.CustomBucketsCounter, inputColumn.FilterCounter));
                    }
                }

                if (!customBucketRow.IsCustomBucketValueCalculatedFieldIDNull())
                {
                    var calculatedFieldRow = stateLayer.GetCalculatedFieldByID(customBucketRow.CustomBucketValueCalculatedFieldID);
                    if (UsedItemsCounterHelper.ExpressionContainsWord(inputColumn.ColumnName, calculatedFieldRow.Expression))
                    {
                        result.Add(new ColumnUsageDataModel(inputColumn.ColumnName, calculatedFieldRow.ColumnName, calculatedFieldRow.Expression, null, GLOBAL_DESCRIPTION, GLOBAL_DESCRIPTION, GLOBAL_DESCRIPTION, inputColumn.TreeCounter + inputColumn.CustomBucketsCounter, inputColumn.FilterCounter));
                    }
                }

                if (!customBucketRow.IsCustomDimensionCalculatedFieldIDNull())
                {
                    var calculatedFieldRow = stateLayer.GetCalculatedFieldByID(customBucketRow.CustomDimensionCalculatedFieldID);
                    if (UsedItemsCounterHelper.ExpressionContainsWord(inputColumn.ColumnName, calculatedFieldRow.Expression))
                    {
                        result.Add(new ColumnUsageDataModel(inputColumn.ColumnName, calculatedFieldRow.ColumnName, calculatedFieldRow.Expression, null, GLOBAL_DESCRIPTION, GLOBAL_DESCRIPTION, GLOBAL_DESCRIPTION, inputColumn.TreeCounter + inputColumn.CustomBucketsCounter, inputColumn.FilterCounter));
                    }
                }

                if (!customBucketRow.IsCustomBucketValueLookUpRuleIDNull())
                {
                    var lookupRuleRow = stateLayer.GetLookUpRuleRowByID(customBucketRow.CustomBucketValueLookUpRuleID);
                    if (inputColumn.ColumnName == lookupRuleRow.DataSourceBindingColumnName)
                    {
                        result.Add(new ColumnUsageDataModel(inputColumn.ColumnName, string.Empty, string.Empty, new LookUpRuleDescription(lookupRuleRow), GLOBAL_DESCRIPTION, GLOBAL_DESCRIPTION, GLOBAL_DESCRIPTION, inputColumn.TreeCounter + inputColumn.CustomBucketsCounter, inputColumn.FilterCounter));
                    }
                }

                if (!customBucketRow.IsCustomDimensionLookUpRuleIDNull())
                {
                    var lookupRuleRow = stateLayer.GetLookUpRuleRowByID(customBucketRow.CustomDimensionLookUpRuleID);
                    if (inputColumn.ColumnName == lookupRuleRow.DataSourceBindingColumnName)
                    {
                        result.Add(new ColumnUsageDataModel(inputColumn.ColumnName, string.Empty, string.Empty, new LookUpRuleDescription(lookupRuleRow), GLOBAL_DESCRIPTION, GLOBAL_DESCRIPTION, GLOBAL_DESCRIPTION, inputColumn.TreeCounter + inputColumn.CustomBucketsCounter, inputColumn.FilterCounter));
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Adds one usage row per referencing tree item, carrying its position description and
        /// XPath. For calculated field or lookup rule mappings, the row also carries the field's
        /// name and expression or a description of the rule. A missing lookup rule throws.
        /// </summary>
        private List<ColumnUsageDataModel> FillCollectionWithMappingTreeItemNames(StateLayer stateLayer, SOLRETOR.Data.RSTranslatorControllerStateDO.InputDatasetColumnsRow inputColumn, Dictionary<InputDatasetColumnsRow, List<DataRow>> inputColumnsReferenceDictionary)
        {
            var result = new List<ColumnUsageDataModel>();
            if (!inputColumnsReferenceDictionary.Keys.Contains(inputColumn))
            {
                return result;
            }

            List<DataRow> treeItemsListForInputColumn = inputColumnsReferenceDictionary[inputColumn];
            foreach (var treeItem in treeItemsListForInputColumn)
            {
                var treeItemRow = treeItem as MappingTreeItemsRow;

                var treeItemPosition = stateLayer.GetPositionByID(treeItemRow.WorkingPositionID);
                string positionDescription = treeItemPosition.IsDescriptionNull() ? string.Empty : treeItemPosition.Description;
                string xPath = stateLayer.GetXSLTPathToMappingTreeItemRow(treeItemRow.WorkingPositionID, treeItemRow);
                string calculatedFieldName = string.Empty;
                string calculatedFieldFormula = string.Empty;
                string placeTypeValue = string.Empty;
                LookUpRuleDescription lookUpRuleDescription = null;
                
                if (treeItemRow.TreeItemMappingType == (Int32)Data.Enums.PositionDataTreeItemMappingType.CalculatedField)
                {
                    var calculatedFieldRow = stateLayer.GetCalculatedFieldByID(treeItemRow.CalculatedFieldID);
                    calculatedFieldName = calculatedFieldRow.ColumnName;
                    calculatedFieldFormula = calculatedFieldRow.Expression;
                }

                if (treeItemRow.TreeItemMappingType == (Int32)Data.Enums.PositionDataTreeItemMappingType.LookUpRule)
                {
                    var lookUpRuleRow = stateLayer.GetLookUpRuleRowByID(treeItemRow.LookUpRuleID);
                    if (lookUpRuleRow == null)
                    {
                        throw new Exception();
                    }

                    lookUpRuleDescription = new LookUpRuleDescription(lookUpRuleRow);
                }

                result.Add(new ColumnUsageDataModel(inputColumn.ColumnName, calculatedFieldName, calculatedFieldFormula, lookUpRuleDescription, positionDescription, xPath, placeTypeValue, inputColumn.TreeCounter + inputColumn.CustomBucketsCounter, inputColumn.FilterCounter));
            }

            return result;
        }

        /// <summary>
        /// Groups a column's filter item references by expression and reports one row per distinct
        /// expression, named with the rule name and a count. The count matches by rule name, so
        /// different expressions sharing a name each show the combined count. Example: two items in
        /// expression Rule1 give Rule1 (2), and a null rule name gives " (2)". Expressions without
        /// a position report Global.
        /// </summary>
        private List<ColumnUsageDataModel> FillDictionaryWithFilterExpressionNames(StateLayer stateLayer, SOLRETOR.Data.RSTranslatorControllerStateDO.InputDatasetColumnsRow inputColumn, Dictionary<InputDatasetColumnsRow, List<DataRow>> inputColumnsReferenceDictionary)
        {
            var result = new List<ColumnUsageDataModel>();
            if (!inputColumnsReferenceDictionary.Keys.Contains(inputColumn))
            {
                return result;
            }

            List<DataRow> filterItemsList = inputColumnsReferenceDictionary[inputColumn];
            var filterExpressionNames = new List<string>();
            var filterExpressions = new List<FilterExpressionsRow>();
            foreach (var filterItem in filterItemsList)
            {
                var filterExpressionItem = filterItem as FilterExpressionItemsRow;
                var filterExpressionID = filterExpressionItem.FilterExpressionID;

                var filterExpressionRow = stateLayer.GetFilterExpressionByID(filterExpressionID, false);
                var filterExpressionName = filterExpressionRow.IsRuleNameNull() ? null : filterExpressionRow.RuleName;

                filterExpressionNames.Add(filterExpressionName);
                filterExpressions.Add(filterExpressionRow);
            }

            // Distinct collapses repeated references to one expression row, leaving one report row
            // per expression.
            filterExpressions = filterExpressions.Distinct().ToList();
            foreach (var key in filterExpressions)
            {
                var filterExpressionOccurances = filterExpressionNames.Where(p => p == (key.IsRuleNameNull() ? null : key.RuleName)).Count();

                var filterExpressionName = string.Format("{0} ({1})", key.IsRuleNameNull() ? null : key.RuleName, filterExpressionOccurances.ToString());

                var filterPosition = key.IsWorkingPositionIDNull() ? null : stateLayer.GetPositionByID(key.WorkingPositionID);
                var filterPositionDescription = filterPosition == null ? GLOBAL_DESCRIPTION : (filterPosition.IsDescriptionNull() ? string.Empty : filterPosition.Description);

                result.Add(new ColumnUsageDataModel(inputColumn.ColumnName, string.Empty, string.Empty, null, filterPositionDescription, string.Empty, filterExpressionName, inputColumn.TreeCounter + inputColumn.CustomBucketsCounter, inputColumn.FilterCounter));
            }

            return result;
        }

        /// <summary>
        /// Builds the layer header: id holds the integer value of the layer type, followed by the
        /// display name, source type and connection string as element text. The connection string
        /// is written into the file unchanged.
        /// </summary>
        private XmlElement PrepareLayerNode(StateLayer layer)
        {
            var layerNode = xmlDocument.CreateElement(LAYER_NODE_TAG);

            XmlElement layerIDNode = xmlDocument.CreateElement(LAYER_ID_NODE_TAG);
            layerIDNode.InnerText = ((int)layer.LayerType).ToString();
            layerNode.AppendChild(layerIDNode);

            XmlElement layerNameNode = xmlDocument.CreateElement(LAYER_NAME_NODE_TAG);
            layerNameNode.InnerText = layer.GetLayerDisplayName();
            layerNode.AppendChild(layerNameNode);

            XmlElement layerSourceTypeNode = xmlDocument.CreateElement(SOURCE_TYPE_NODE_TAG);
            layerSourceTypeNode.InnerText = layer.LayerConfiguration.InputSourceDataType;
            layerNode.AppendChild(layerSourceTypeNode);

            XmlElement layerSourceConnectionStringNode = xmlDocument.CreateElement(SOURCE_CONNECTION_STRING_NODE_TAG);
            layerSourceConnectionStringNode.InnerText = layer.LayerConfiguration.ConnectionString;
            layerNode.AppendChild(layerSourceConnectionStringNode);

            return layerNode;
        }
    }
}
