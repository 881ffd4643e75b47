/*
 * Builds an XML mapping document from the controller state's working positions, mapping trees,
 * filter expressions, look-up rules and global custom buckets, and reports each step through the
 * state's ReportingProxy. Both public entry points reset the shared per-run fields and then call
 * CreateMappingDoc, which adds the header comments, the common and source nodes, the global
 * filter, one positionType element per selected working position and, optionally, the serialized
 * look-up rules. Each positionType element is filled in a fixed order: extra info, names, position
 * filter, field map tree, then any global custom buckets it lacks. Field map generation first
 * stores the set of mapped tree items for the position, and the recursive tree walk then consults
 * that set. GenerateOutputFile also appends the input column types, reports column usage and
 * writes an indented file, while GenerateInfo returns a reduced document for the active position
 * as a string.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using SOLRETOR.Business.BO;
using SOLRETOR.Business.BO.ReportingIntegration;
using SOLRETOR.Business.Helpers;
using SOLRETOR.Business.Reporting;
using SOLRETOR.Common;
using SOLRETOR.Data;
using SOLRETOR.Data.Enums;
using static SOLRETOR.Data.RSTranslatorControllerStateDO;
using SOLRETOR.Common.Helpers;

namespace SOLRETOR.Business.OutputFileGeneration.Concretes
{
    /// <summary>
    /// Keeps its working state (controller, state, document and per-position dictionaries) in
    /// instance fields that each entry point overwrites, so two generations interleaved on one
    /// instance would replace each other's document and mapped-item sets.
    /// </summary>
    public class RML3MappingGenerator
        : BaseMappingGenerator
    {
        #region Consts

        /// <summary>
        /// The output writer indents each nesting level with four of these spaces; only
        /// GenerateOutputFile applies these settings, and GenerateInfo saves with the XmlDocument
        /// defaults.
        /// </summary>
        private const char XML_FORMATTING_IDENT_CHAR = ' ';
        private const int XML_FORMATTING_IDENT_CHARS_COUNT = 4;

        //output nodes
        private const string ROOT_NODE_TAG = "RMSourceMapping";
        /// <summary>
        /// The common node holds only the enablePostProcessing flag; the source type, connection
        /// string and global filter are appended directly under the root.
        /// </summary>
        private const string COMMON_NODE_TAG = "common";
        private const string ENABLE_POSTPROCESSING_TAG = "enablePostProcessing";
        private const string SOURCE_TYPE_NODE_TAG = "sourceType";
        private const string SOURCE_CONNECTION_STRING_NODE_TAG = "sourceConnectionString";
        private const string POSITION_TYPE_NODE_TAG = "positionTypeList";
        private const string FIELD_MAP_LIST_NODE_TAG = "fieldMapList";

        /// <summary>
        /// Element names for the output position name and the internal position name, both resolved
        /// through the RML schema configuration from the row's position type.
        /// </summary>
        private const string POSITION_TYPE_NAME = "positionTypeName";
        private const string INTERNSL_POSITION_TYPE_NAME = "internalPositionTypeName";

        //attributes
        private const string FORMAT_ATTRIBUTE_NAME = "format";
        /// <summary>
        /// The value carries its own double quotes, so the written attribute text is the quoted
        /// word tag rather than the bare word.
        /// </summary>
        private const string FORMAT_ATTRIBUTE_VALUE_TAG = "\"tag\"";

        //xpaths
        private const string CUSTOM_BUCKET_KEY_XPATH = "/fieldMapList/customBucketList/customBucket/customDimensionName[text() = '{0}']";
        /// <summary>
        /// These paths begin with a slash, so XPath resolves them from the root of the tree
        /// containing the context node; they run while the positionType element is still detached
        /// from the document.
        /// </summary>
        private const string CUSTOM_BUCKETS_VALUES_XPATH = "/fieldMapList/customBucketList/customBucket";
        /// <summary>
        /// last() selects the final customBucketList under a fieldMapList, which is where new
        /// global buckets are appended.
        /// </summary>
        private const string CUSTOM_BUCKETS_LAST_VALUE_XPATH = "/fieldMapList/customBucketList[last()]";
        /// <summary>
        /// Used to find the fieldMapList that receives a new, empty customBucketList when a
        /// position has none.
        /// </summary>
        private const string CUSTOM_BUCKETS_LAST_FIELD_MAP_VALUE_XPATH = "/fieldMapList[last()]";

        //custom bucket elements
        private const string CUSTOM_BUCKETS_LIST_ATTRIBUTE = "customBucketList";
        /// <summary>
        /// Element names for one custom bucket and its two children, the dimension name and the
        /// bucket value; they also form the fixed paths reported for buckets.
        /// </summary>
        private const string CUSTOM_BUCKET_NAME_ATTRIBUTE = "customBucket";
        private const string CUSTOM_BUCKET_KEY_ATTRIBUTE = "customDimensionName";
        private const string CUSTOM_BUCKET_VALUE_ATTRIBUTE = "customBucketValue";

        /// <summary>
        /// Root element of the input column types block, which holds one column child per distinct
        /// column name with name and type attributes.
        /// </summary>
        private const string INPUT_COLUMN_TYPES = "columns"; 

        /// <summary>
        /// Set on a parent element when a mapped unary item writes its value into that parent
        /// instead of creating its own element.
        /// </summary>
        private const string GROUP_ITEM_ATTRIBUTE_NAME = "isGroupItem";
        private const string GROUP_ITEM_ATTRIBUTE_VALUE_TRUE = "true";
        
        /// <summary>
        /// Label reported as position name, path and filter name for usages that belong to global
        /// custom buckets or to filter expressions without a working position.
        /// </summary>
        private const string GLOBAL_DESCRIPTION = "Global";

        #endregion Consts

        #region Private member variables

        /// <summary>
        /// Supplies post-process rule lookups and the post-process node appended to each position
        /// element.
        /// </summary>
        private RSTranslatorController controller;
        /// <summary>
        /// Source of every row read here and of the ReportingProxy that receives all start, item
        /// and finish events.
        /// </summary>
        private RSTranslatorControllerState controllerState;
        /// <summary>
        /// Recreated by each CreateMappingDoc call; every element created in this class comes from
        /// it so it can be appended anywhere in the tree.
        /// </summary>
        private XmlDocument xmlDocument;

        private Dictionary<int, List<XmlElement>> rootXmlElementsByPositionID;
        /// <summary>
        /// Filled once per position by GenerateFieldMapList before the tree walk; Dictionary.Add
        /// throws if the same position ID is processed twice within one run.
        /// </summary>
        private Dictionary<int, HashSet<MappingTreeItemsRow>> mappedItemsByPositionID;

        #endregion Private member variables

        #region Override methods

        /// <summary>
        /// Order matters: the mapping must be built first so the column types and usage report
        /// reflect the state after generation, then reporting is closed, then the file is written.
        /// Returns true whenever no exception escapes.
        /// </summary>
        public override bool GenerateOutputFile(RSTranslatorControllerState controllerState, RSTranslatorController controller, string outputFileName)
        {
            this.controller = controller;
            this.rootXmlElementsByPositionID = new Dictionary<int, List<XmlElement>>();
            this.mappedItemsByPositionID = new Dictionary<int, HashSet<MappingTreeItemsRow>>();
            this.controllerState = controllerState;

            // Uses the defaults: all working positions whose checked flag allows them, date header
            // comments, look-up rules, and the checked flag honoured.
            this.CreateMappingDoc();

            //input columns types must be added after mapping to have all the columns
            XmlElement inputColumnsTypesNode = GenerateInputColumnsTypesNode(this.xmlDocument);
            // SelectSingleNode with the bare root tag, evaluated on the document, returns the
            // RMSourceMapping element, so the columns block becomes its last child.
            xmlDocument.SelectSingleNode(ROOT_NODE_TAG).AppendChild(inputColumnsTypesNode);

            //generate report for Columns Usage by Item's Name
            GenerateColumnsUsageCount();

            // Generation is reported finished before saving, so an exception from the writer
            // occurs after the report has already been closed.
            controllerState.ReportingProxy.OnGenerationFinished();

            // The writer creates or overwrites outputFileName; a null encoding makes XmlTextWriter
            // write UTF-8, and the indentation settings must be set before Save is called.
            using (XmlTextWriter fw = new XmlTextWriter(outputFileName, null))
            {
                fw.Formatting = Formatting.Indented;
                fw.IndentChar = RML3MappingGenerator.XML_FORMATTING_IDENT_CHAR;
                fw.Indentation = RML3MappingGenerator.XML_FORMATTING_IDENT_CHARS_COUNT;
                xmlDocument.Save(fw);
            }
            return true;
        }

        /// <summary>
        /// Produces a preview of a single position: only the active working position, no project
        /// date comments (so OnGenerationStarted is not raised), no look-up rules, and checked
        /// flags ignored. No column types, usage report or OnGenerationFinished follow, although
        /// position and filter events still reach the ReportingProxy.
        /// </summary>
        public override string GenerateInfo(RSTranslatorControllerState controllerState, RSTranslatorController controller)
        {
            this.controller = controller;
            this.rootXmlElementsByPositionID = new Dictionary<int, List<XmlElement>>();
            this.mappedItemsByPositionID = new Dictionary<int, HashSet<MappingTreeItemsRow>>();
            this.controllerState = controllerState;

            this.CreateMappingDoc(true, false, false, true);

            // The document is saved into memory and the stream rewound to zero before reading;
            // without the rewind ReadToEnd would start at the end and return an empty string.
            MemoryStream ms = new MemoryStream();
            xmlDocument.Save(ms);
            ms.Position = 0;
            using (StreamReader sr = new StreamReader(ms))
                return sr.ReadToEnd();
        }

        #endregion Override methods

        #region RMS3 Mapping Document generation
        /// <summary>
        /// Builds the whole document into xmlDocument. onlyActivePosition limits output to the
        /// active position, addDataHeader adds the project path and date comments and starts
        /// reporting, addLookUpNodes appends serialized look-up rules, and ignoreUncheckedFlag
        /// includes positions whose IsChecked is false.
        /// </summary>
        private void CreateMappingDoc(bool onlyActivePosition = false, bool addDataHeader = true, bool addLookUpNodes = true, bool ignoreUncheckedFlag = false)
        {
            //standard xml header
            this.xmlDocument = new System.Xml.XmlDocument();
            xmlDocument.CreateXmlDeclaration("1.0", "utf-8", null);

            //comments
            if (addDataHeader)
            {
                //get date metadata from project 
                DateTime lastWriteTime = DateTime.Now;
                // Both times default to now, so if reading either file time throws, the report and
                // comment fall back to the current time for that value.
                DateTime sourceLastWriteTime = DateTime.Now;
                string projectFile = RelativePathHelper.RelativeToAbsolute(controllerState.MappingFileName, controllerState.GetReferencePath());
                // The connection string is resolved as a file path relative to the state's
                // reference path, the same way as the mapping file.
                string sourceFile = RelativePathHelper.RelativeToAbsolute(controllerState.StateConfiguration.ConnectionString, controllerState.GetReferencePath());
                try
                {
                    lastWriteTime = File.GetLastWriteTime(projectFile);
                    sourceLastWriteTime = File.GetLastWriteTime(sourceFile);
                }
                catch (Exception)
                {
                    //fails only in test
                }

                //log details
                controllerState.ReportingProxy.OnGenerationStarted(projectFile, lastWriteTime, sourceFile, sourceLastWriteTime);

                //xml file info
                XmlNode previousDateComment = xmlDocument.CreateComment(string.Format("Project file: {0}", projectFile));
                // Document-level comments are appended before the root element, so the output
                // starts with project path, modification date and user comment, in that order.
                xmlDocument.AppendChild(previousDateComment);
                XmlNode modificationDateComment = xmlDocument.CreateComment(string.Format("Project file modification date: {0}", lastWriteTime.ToString()));
                xmlDocument.AppendChild(modificationDateComment);
            }

            // The user comment is passed through GetSafeCommentText before being placed in an XML
            // comment, and is written whether or not the date header is requested.
            XmlNode xmlComment = xmlDocument.CreateComment(RSTranslatorMappingGenerator.GetSafeCommentText(string.Format("Comments: {0}", this.controllerState.UserCommentForMapFile.ToString())));
            xmlDocument.AppendChild(xmlComment);

            //root element
            XmlElement rootNode = xmlDocument.CreateElement(RML3MappingGenerator.ROOT_NODE_TAG);
            xmlDocument.AppendChild(rootNode);

            //common settings node
            XmlElement commonNode = xmlDocument.CreateElement(RML3MappingGenerator.COMMON_NODE_TAG);
            
            //common settings childs
            XmlElement enablePostProcessingNode = xmlDocument.CreateElement(RML3MappingGenerator.ENABLE_POSTPROCESSING_TAG);
            // bool.ToString writes True or False with a capital first letter.
            enablePostProcessingNode.InnerText = controllerState.PostProcessingEnabled.ToString();
            commonNode.AppendChild(enablePostProcessingNode);
            rootNode.AppendChild(commonNode);

            //source element settings node
            XmlElement sourceTypeNode = xmlDocument.CreateElement(RML3MappingGenerator.SOURCE_TYPE_NODE_TAG);
            sourceTypeNode.InnerText = controllerState.StateConfiguration.InputSourceDataType;

            //source element settings childs
            rootNode.AppendChild(sourceTypeNode);
            XmlElement connectionStringNode = xmlDocument.CreateElement(RML3MappingGenerator.SOURCE_CONNECTION_STRING_NODE_TAG);
            connectionStringNode.InnerText = controllerState.StateConfiguration.ConnectionString;

            //source element settings childs
            rootNode.AppendChild(connectionStringNode);
            // A null position row is accepted here because forGlobalFilter makes the filter read
            // global expressions instead of a position's; the globalFilter wrapper comes right
            // after the connection string.
            GeneratePositionFilter(rootNode, null, true);

            //position type elements
            XmlElement positionTypeListNode = xmlDocument.CreateElement(RML3MappingGenerator.POSITION_TYPE_NODE_TAG);
            rootNode.AppendChild(positionTypeListNode);

            //create position type element for each working position
            List<WorkingPositionsRow> positionRowsToProcess = new List<WorkingPositionsRow>();
            // The active position is looked up through controller.ControllerState; if no row
            // matches, the list stays empty and positionTypeList is written with no children.
            if (onlyActivePosition)
            {
                WorkingPositionsRow wrpr = controller.ControllerState.GetPositionByID(controller.ControllerState.ActiveWorkingPositionID);
                if (wrpr != null)
                    positionRowsToProcess.Add(wrpr);
            }
            else
                positionRowsToProcess.AddRange(controllerState.StateDO.WorkingPositions);

            foreach (WorkingPositionsRow postionRow in positionRowsToProcess)
            {
                // A null IsChecked counts as checked, so only positions explicitly unchecked are
                // skipped unless ignoreUncheckedFlag is set.
                if ((postionRow.IsIsCheckedNull() || postionRow.IsChecked) || ignoreUncheckedFlag)
                {
                    // The element is built completely, including its reporting events, before the
                    // two comments are added, so the report order follows positions rather than
                    // document order.
                    XmlElement fieldMapNode = GenerateXmlElementForWorkingPosition(postionRow);

                    //add comments
                    XmlNode positionNameComment = xmlDocument.CreateComment(string.Format("Position Name: {0}",
                                                                            PostionTypeProxy.Instance.GetPostionTypeByID(postionRow.TypeID)));
                    // Each position contributes a name comment, a description comment, then its
                    // element; a null description gives an empty description comment.
                    positionTypeListNode.AppendChild(positionNameComment);
                    XmlNode postionRuleComment = xmlDocument.CreateComment(RSTranslatorMappingGenerator.GetSafeCommentText(string.Format("Position Description: {0}", postionRow.IsDescriptionNull() ? string.Empty : postionRow.Description)));
                    positionTypeListNode.AppendChild(postionRuleComment);

                    positionTypeListNode.AppendChild(fieldMapNode);
                    // The post-process node is added after the custom buckets, making it the last
                    // child of the position element.
                    fieldMapNode.AppendChild(controller.GeneratePostProcessNode(this.xmlDocument, postionRow.ID));
                }
            }
            if (addLookUpNodes)
            {
                // Look-up rules are placed after positionTypeList; a null result leaves the root
                // without a look-up node.
                XmlElement lookUpNode = GenerateLookUpRulesNode();
                if (lookUpNode != null)
                    rootNode.AppendChild(lookUpNode);
            }
        }

        /// <summary>
        /// Builds the block with LINQ to XML and imports it with ReadNode so the returned element
        /// belongs to this.xmlDocument and can be appended to its root. Example: rows A:string and
        /// A:int give a single column element for A with type int.
        /// </summary>
        private XmlElement GenerateInputColumnsTypesNode(XmlDocument xmlDocumentr)
        {
            var inputColumns = controllerState.GetInputDatasetColumns();
            var inputColumnsDictionary = new Dictionary<string, string>();
            // Keyed by column name, so a repeated name keeps only the type of its last occurrence.
            // Deleted rows would throw when their fields are read.
            inputColumns.Where(o => o.RowState != DataRowState.Deleted).ToList().ForEach(o => inputColumnsDictionary[o.ColumnName] = o.ColumnType);
            var columnsVarS = new XElement(INPUT_COLUMN_TYPES, inputColumnsDictionary.Select(kv => new XElement("column", new XAttribute("name", kv.Key), new XAttribute("type", kv.Value))));

            // ReadNode consumes the reader of the XElement and returns an XmlElement owned by the
            // current document.
            return this.xmlDocument.ReadNode(columnsVarS.CreateReader()) as XmlElement;
        }

        /// <summary>
        /// Builds one position element with children in this order: extraInfo, positionTypeName,
        /// internalPositionTypeName, positionFilterList, fieldMapList, then merged custom buckets.
        /// All events raised while building it fall between OnNewPositionStarted and
        /// OnNewPositionFinished.
        /// </summary>
        private XmlElement GenerateXmlElementForWorkingPosition(WorkingPositionsRow positionRow)
        {
            XmlElement fieldMapNode = xmlDocument.CreateElement("positionType");

            //<ruleName>
            XmlElement positionTypeNode = xmlDocument.CreateElement(RML3MappingGenerator.POSITION_TYPE_NAME);
            XmlElement extraInfoNode = xmlDocument.CreateElement("extraInfo");
            PositionType currentPositionType = PostionTypeProxy.Instance.GetPostionTypeByID(positionRow.TypeID);
            string positionTypeNode_InnerText = controllerState.RMLSchemaData.RMLSchemaConfiguration.GetOutputPositionName(currentPositionType);
            // "(none)" is only sent to the report; the ruleName element itself is written only
            // when a description exists.
            string ruleNameValue = positionRow.IsDescriptionNull() ? "(none)" : positionRow.Description;
            controllerState.ReportingProxy.OnNewPositionStarted(positionTypeNode_InnerText, ruleNameValue);

            if (!positionRow.IsDescriptionNull())
            {
                XmlElement ruleNameNode = xmlDocument.CreateElement("ruleName");
                ruleNameNode.InnerText = ruleNameValue;
                extraInfoNode.AppendChild(ruleNameNode);
            }
            
            //<separatedFileDestination>
            if (controllerState.RMLSchemaData.RMLSchemaConfiguration.IsPositionSeparated(currentPositionType))
            {
                XmlElement separatedFileDestinationNode = xmlDocument.CreateElement("separatedFileDestination");
                // The separated file destination is the generated unique-ish name plus a .csv
                // extension.
                separatedFileDestinationNode.InnerText = GetFileNameForSeparatedType(positionRow) + ".csv";
                extraInfoNode.AppendChild(separatedFileDestinationNode);
            }
            // extraInfo is appended even when it has no children, so every position element starts
            // with it.
            fieldMapNode.AppendChild(extraInfoNode);
            positionTypeNode.InnerText = positionTypeNode_InnerText;
            fieldMapNode.AppendChild(positionTypeNode);

            //<internalPositionTypeName>
            XmlElement internalPositionTypeName = xmlDocument.CreateElement(RML3MappingGenerator.INTERNSL_POSITION_TYPE_NAME);
            internalPositionTypeName.InnerText = controllerState.RMLSchemaData.RMLSchemaConfiguration.GetInternalOutputPositionName(currentPositionType);
            fieldMapNode.AppendChild(internalPositionTypeName);

            //<positionFilterList>
            GeneratePositionFilter(fieldMapNode, positionRow, false);

            //<fieldMapList>
            GenerateFieldMapList(fieldMapNode, positionRow);

            MergeWithGlobalCustomBuckets(fieldMapNode, positionRow);

            controllerState.ReportingProxy.OnNewPositionFinished();
            return fieldMapNode;
        }

        /// <summary>
        /// Groups positions by their output position name rather than their type ID, then lengthens
        /// the name only as far as needed. Example: one Bond position gives Bond; two Bond
        /// positions described A and B give Bond_A; two both described A give Bond_A followed by an
        /// underscore and a random hex suffix. A null description adds an underscore with nothing
        /// after it.
        /// </summary>
        private string GetFileNameForSeparatedType(WorkingPositionsRow positionRow)
        {
            IEnumerable<WorkingPositionsRow> currentPositions = controllerState.GetPositions();
            PositionType thisPositiopnType = PostionTypeProxy.Instance.GetPostionTypeByID(positionRow.TypeID);
            string positionTypeName = controllerState.RMLSchemaData.RMLSchemaConfiguration.GetOutputPositionName(thisPositiopnType);
            string positionDescription = positionRow.IsDescriptionNull() ? null : positionRow.Description;
            var positionsOfSameTypes = new List<WorkingPositionsRow>();
            foreach (var x in currentPositions)
            {
                if (controllerState.RMLSchemaData.RMLSchemaConfiguration.GetOutputPositionName(
                    PostionTypeProxy.Instance.GetPostionTypeByID(x.TypeID)) == positionTypeName)
                {
                    positionsOfSameTypes.Add(x);
                }
            }

            //if there is only one position of such type - no need to elaborate to suggest uniqueness
            string fileName = positionTypeName;
            // A single position with this output name keeps the bare name, even if its description
            // is set.
            if (positionsOfSameTypes.Count() == 1)
                return fileName;

            var positionsOfSameTypesAndDescriptions = new List<WorkingPositionsRow>();
            foreach (var x in positionsOfSameTypes)
            {
                if ((x.IsDescriptionNull() ? null : x.Description) == positionDescription)
                {
                    positionsOfSameTypesAndDescriptions.Add(x);
                }
            }

            fileName += "_" + positionDescription;

            if (positionsOfSameTypesAndDescriptions.Count == 1)
                return fileName;
 
            // The random suffix differs on every call, so the same project produces a different
            // file name each time in this case.
            fileName += "_" + GenerateId();
            return fileName;
        }

        /// <summary>
        /// Multiplies (byte + 1) over the sixteen GUID bytes in a long; in the default unchecked
        /// context the product wraps around. The current tick count is subtracted and the result
        /// formatted as lowercase hex, so a result of 255 gives ff and a negative result gives
        /// sixteen hex digits.
        /// </summary>
        private string GenerateId()
        {
            long i = 1;
            foreach (byte b in Guid.NewGuid().ToByteArray())
            {
                i *= ((int)b + 1);
            }
            return string.Format("{0:x}", i - DateTime.Now.Ticks);
        }

        /// <summary>
        /// Writes a positionFilterList (wrapped in globalFilter for the global case) from the
        /// top-level expressions, those with no GroupParentID; nested ones are reached by
        /// recursion. Each expression is followed by an operation element holding the RuleType of
        /// the next expression. Example: E1, E2, E3 with types r1, r2, r3 give E1, r2, E2, r3, E3,
        /// so the first RuleType is never written.
        /// </summary>
        private void GeneratePositionFilter(XmlElement resultNode, WorkingPositionsRow positionRow,  bool forGlobalFilter)
        {
            XmlElement positionFilterNode = xmlDocument.CreateElement("positionFilterList");
            if (forGlobalFilter)
            {
                XmlElement positionLevelFilter = xmlDocument.CreateElement("globalFilter");
                resultNode.AppendChild(positionLevelFilter);
                positionLevelFilter.AppendChild(positionFilterNode);
            }
            else
                resultNode.AppendChild(positionFilterNode);

            FilterExpressionsRow[] filterExpressionsForPostiopn = (forGlobalFilter ? 
                controllerState.GetGlobalFilterExpressions() : controllerState.GetFilterExpressions(positionRow.ID)).Where(row => row.IsGroupParentIDNull()).ToArray();

            // With no expressions the empty positionFilterList stays in the output and no filter
            // events are reported for this position.
            if (filterExpressionsForPostiopn.Count() == 0)
                return;


            XmlElement parentExpression = positionFilterNode;
            // Several top-level expressions are wrapped in one extra expression element so the
            // post-processing walk always starts from a single root node.
            if (filterExpressionsForPostiopn.Count() >  1)
            {
                XmlElement filterExpressionForPosition = xmlDocument.CreateElement("expression");
                positionFilterNode.AppendChild(filterExpressionForPosition);
                parentExpression = filterExpressionForPosition;
            }
            for (int index = 0; index < filterExpressionsForPostiopn.Count(); index++)
            {
                string logicalOperator = null;
                if (index < filterExpressionsForPostiopn.Count() - 1) logicalOperator = filterExpressionsForPostiopn[index + 1].RuleType;
                FilterExpressionsRow filterExpressionsForPostiopnCurrent = filterExpressionsForPostiopn[index];
                GenerateExpressionRecursive(filterExpressionsForPostiopn, filterExpressionsForPostiopnCurrent, parentExpression, positionRow, logicalOperator, forGlobalFilter);
            }

            if (positionFilterNode.ChildNodes.Count == 0)
                return;

            // The first child is either the wrapper or the single expression element; with one
            // expression no operation sibling is created, so nothing is left unvisited.
            var rootLevelExpressionNode = positionFilterNode.ChildNodes[0];

            PostprocessFilterExpressions(rootLevelExpressionNode, forGlobalFilter);
        }

        /// <summary>
        /// Rewrites the column names on the rows returned by GetLookUpRules, after copying the
        /// original text into the Raw properties, embraces them, makes CSV source paths absolute
        /// against the reference path, then serializes the group with XmlSerializer and imports the
        /// result into xmlDocument.
        /// </summary>
        private XmlElement GenerateLookUpRulesNode()
        {
            var lookUpRulesGroup = new LookUpRulesGroup
            {
                LookUpRules = controllerState.GetLookUpRules()
            };
                 
            foreach (var row in lookUpRulesGroup.LookUpRules)
            {
                
                // The raw copies must be taken before the names are embraced, since the embrace
                // calls overwrite the same properties.
                row.ColumnNameToAddRaw = row.ColumnNameToAdd;
                row.DataSourceBindingColumnNameRaw = row.DataSourceBindingColumnName;
                row.LookUpKeyRaw = row.LookUpKey;
                row.LookUpValueRaw = row.LookUpValue;

                row.ColumnNameToAdd = StringHelper.EmbraceColumnName(row.ColumnNameToAdd);
                row.DataSourceBindingColumnName = StringHelper.EmbraceColumnName(row.DataSourceBindingColumnName);
                row.LookUpKey = StringHelper.EmbraceColumnName(row.LookUpKey);
                row.LookUpValue = StringHelper.EmbraceColumnName(row.LookUpValue);

                // Only CSV look-up sources are treated as file paths; other source types keep
                // LookUpSource as it is.
                if (row.SourceType == ConnectionParams.GetConnectionTypeName(DBConnectionType.CSV))
                {
                    row.LookUpSource = RelativePathHelper.RelativeToAbsolute(row.LookUpSource, controllerState.GetReferencePath());
                }
            }

            XElement lookUpRulesNode = null;
            
            using (var sw = new StringWriter()) 
            { 
                var xs = new System.Xml.Serialization.XmlSerializer(typeof(LookUpRulesGroup));
                xs.Serialize(sw, lookUpRulesGroup); 
                
                     
                // Parsing the serializer output yields the LookUpRulesGroup root element; removing
                // its attributes drops the namespace declarations XmlSerializer adds to the root.
                lookUpRulesNode = XDocument.Parse(sw.ToString()).Root; 
                lookUpRulesNode.RemoveAttributes(); 
            } 
            if (lookUpRulesNode == null)
                return null;
         
            
            // ReadNode imports the LINQ element into xmlDocument so it can be appended under the
            // root.
            return this.xmlDocument.ReadNode(lookUpRulesNode.CreateReader()) as XmlElement; 
        }

        /// <summary>
        /// Walks the generated filter tree to report it and strip report-only data from the output;
        /// only position filters raise OnFilterExpressionGenerated here.
        /// </summary>
        private void PostprocessFilterExpressions(XmlNode rootLevelExpressionNode, bool forGlobalFilter)
        {
            PostprocessFilterExpressionsRecursive(rootLevelExpressionNode, string.Empty, forGlobalFilter);

            if(!forGlobalFilter) //global filter logged seperately, when all positions is completed
                controllerState.ReportingProxy.OnFilterExpressionGenerated();
        }

        /// <summary>
        /// For each expression node, removes its description attribute, reports start, then visits
        /// the children in order and reports finish. An operation child sets the operator for the
        /// items and nested expressions after it, so items are reported with the operator preceding
        /// them. Example: pf1, AND, pf2 reports pf1 with an empty operator and pf2 with AND.
        /// </summary>
        private void PostprocessFilterExpressionsRecursive(XmlNode rootNode, string expressionOperation, bool forGlobalFilter)
        {
            string expressionOperator = string.Empty;
            string description = string.Empty;

            var attrDescription = rootNode.Attributes["description"];
            if (attrDescription != null)
            {
                description = attrDescription.Value; 
                // Removing the description here keeps it out of the written file; it exists only
                // to carry the rule name into the report.
                rootNode.Attributes.Remove(attrDescription);
            }
            if (forGlobalFilter)
                controllerState.ReportingProxy.OnGlobalFilterExpressionStarted(description, expressionOperation);
            else
                controllerState.ReportingProxy.OnFilterExpressionStarted(description, expressionOperation);


            foreach (XmlNode childNode in rootNode.ChildNodes)
            {
                // Names are lower-cased, so positionFilter and the other element names match their
                // lower-case case labels.
                var lname = childNode.Name.ToLower();
                switch (lname)
                {
                    case "operation":
                        expressionOperator = childNode.InnerText;
                        break;
                    case "positionfilter":
                        var fieldName = childNode.SelectSingleNode("fieldName");
                        var filterOperation = childNode.SelectSingleNode("filterOperation");
                        var filterValue = childNode.SelectSingleNode("filterValue");
                        // An item missing its operation or value children is skipped without
                        // reporting, so a node already stripped is not reported twice.
                        if (filterOperation == null || filterValue == null)
                            continue;
                        var fieldNameText = fieldName.InnerText;
                        var filterOperationText = filterOperation.InnerText;
                        var filterValueText = filterValue.InnerText;

                        if (forGlobalFilter)
                            controllerState.ReportingProxy.OnGlobalFilterExpressionItemAdded(expressionOperator, fieldNameText, filterOperationText, filterValueText);
                        else
                            controllerState.ReportingProxy.OnFilterExpressionItemAdded(expressionOperator, fieldNameText, filterOperationText, filterValueText);

                        // Only grandchildren are removed, so the foreach over rootNode.ChildNodes
                        // is not disturbed; the output keeps fieldName and filter for each item.
                        childNode.RemoveChild(filterOperation);
                        childNode.RemoveChild(filterValue);
                        break;
                    case "expression":
                        // The nested expression receives the most recent operator seen at this
                        // level as its expressionOperation.
                        PostprocessFilterExpressionsRecursive(childNode, expressionOperator, forGlobalFilter);
                        break;
                    default:
                        // Any other child name at expression level ends generation with an
                        // exception.
                        throw new ArgumentOutOfRangeException("Unexpected filed type {0}", childNode.Name);
                }
            }

            if (forGlobalFilter)
                controllerState.ReportingProxy.OnGlobalFilterExpressionFinished();
            else
                controllerState.ReportingProxy.OnFilterExpressionFinished();

        }

        /// <summary>
        /// Creates an expression element carrying the rule name as a description attribute, fills
        /// it with the expression's items, appends it to the parent followed by an operation
        /// element when one is given, then recurses into child expressions inside it. Items
        /// therefore precede nested expressions within each expression element.
        /// </summary>
        private void GenerateExpressionRecursive(FilterExpressionsRow[] sameLevelExpressions, FilterExpressionsRow currentExpression, 
            XmlElement parentXmlNode, WorkingPositionsRow positionRow, string expressionLogicalOperation, bool forGlobalFilter )
        {
            XmlElement innnerExpression = xmlDocument.CreateElement("expression");
            // The attribute is created from the parent's owner document, which is xmlDocument for
            // every parent used here.
            XmlAttribute descriptionAttr = parentXmlNode.OwnerDocument.CreateAttribute("description");
            descriptionAttr.Value = currentExpression.IsRuleNameNull() ? string.Empty : currentExpression.RuleName;
            innnerExpression.Attributes.Append(descriptionAttr);

            // Items are matched to this expression by FilterExpressionID from the global or the
            // non-global item set, depending on forGlobalFilter.
            FilterExpressionItemsRow[] filterExpressionItems = 
                    (forGlobalFilter ? controllerState.GetGlobalFilterExpressionItems() : controllerState.GetFilterExpressionItems()).
                    Where(item => item.FilterExpressionID == currentExpression.ID).ToArray();

            for (int itemIndex = 0; itemIndex < filterExpressionItems.Count(); itemIndex++)
            {
                string filterItemLogicalOperator = null;
                if(itemIndex != filterExpressionItems.Count() -1)
                {
                    // An item is followed by the type of the next item, and a missing type becomes
                    // AND; the last item gets no operator.
                    filterItemLogicalOperator = filterExpressionItems[itemIndex + 1].IsFilterExpressionTypeNull()? "AND" :
                        filterExpressionItems[itemIndex + 1].FilterExpressionType;
                }
                FilterExpressionItemsRow currentFilterExpressionItem = filterExpressionItems[itemIndex];
                GenerateInnerExpressionContent(innnerExpression, currentFilterExpressionItem, filterItemLogicalOperator);
            }
            
            // Appended before the child expressions are generated, so the operation element for
            // this expression follows it directly in the parent.
            parentXmlNode.AppendChild(innnerExpression);

            if (!string.IsNullOrEmpty(expressionLogicalOperation))
            {
                XmlElement logicalOperatorElement = xmlDocument.CreateElement("operation");
                logicalOperatorElement.InnerText = expressionLogicalOperation;
                parentXmlNode.AppendChild(logicalOperatorElement);
            }
            FilterExpressionsRow[] childExpressionsForCurrentExpression = GetChildFilterExpressions(currentExpression, positionRow, forGlobalFilter).ToArray();

            for (int index = 0; index < childExpressionsForCurrentExpression.Count(); index++)
            {
                string logicalOperator = null;
                if (index != childExpressionsForCurrentExpression.Count() - 1) logicalOperator = childExpressionsForCurrentExpression[index + 1].RuleType;
                FilterExpressionsRow filterExpressionCurrent = childExpressionsForCurrentExpression[index];
                GenerateExpressionRecursive(childExpressionsForCurrentExpression, filterExpressionCurrent, innnerExpression, positionRow, logicalOperator, forGlobalFilter);
            }
        }

        /// <summary>
        /// Scans every expression of the position, or every global expression, for rows whose
        /// GroupParentID equals the current ID, so each call costs a full pass over that list.
        /// </summary>
        private List<FilterExpressionsRow> GetChildFilterExpressions(FilterExpressionsRow currentExpression, WorkingPositionsRow positionRow, bool forGlobalFilter)
        {
            return (forGlobalFilter ? controllerState.GetGlobalFilterExpressions() : controllerState.GetFilterExpressions(positionRow.ID)).
                Where(childExpression => !childExpression.IsGroupParentIDNull() && childExpression.GroupParentID == currentExpression.ID).ToList();
        }

        /// <summary>
        /// Builds a positionFilter with fieldName, filterOperation, filterValue and filter, then an
        /// operation element after it. Example: operation =, value 5 with IsAddQuotes set gives
        /// filterValue "5" with quotes and filter text " = "5"" enclosed in outer quotes. Only
        /// fieldName and filter stay in the file, because post-processing strips the other two
        /// after reporting them.
        /// </summary>
        private void GenerateInnerExpressionContent(XmlElement parentNode, FilterExpressionItemsRow filterExpressionItem, string logicalOperator)
        {
            XmlElement positionFilterNode = xmlDocument.CreateElement("positionFilter");
            parentNode.AppendChild(positionFilterNode);

            //<fieldName>
           
            string columnName = StringHelper.EmbraceColumnName(controllerState.GetInputDatasetColumn(filterExpressionItem.InputDatasetColumnID).ColumnName);
            XmlElement fieldNameNode = xmlDocument.CreateElement("fieldName");
            fieldNameNode.InnerText = columnName;
            positionFilterNode.AppendChild(fieldNameNode);

            //since the column is relative to the schema file, put it in brackets
            
            //<filter>
            var filterValue = filterExpressionItem.FilterValue;
            string filterValueSource = filterValue;
            // Quotes are added only when IsAddQuotes is set and not null; the unquoted text is
            // kept for the multiple-value check.
            if (!filterExpressionItem.IsIsAddQuotesNull() && filterExpressionItem.IsAddQuotes)
                filterValue = string.Format("\"{0}\"", filterValue);

            string filterValueDescripiton = string.Empty;

            XmlElement filterNode = xmlDocument.CreateElement("filter");
            XmlElement filterValueNode = xmlDocument.CreateElement("filterValue");
            XmlElement filterOperationNode = xmlDocument.CreateElement("filterOperation");

            //filter operation values
            filterOperationNode.InnerText = filterExpressionItem.FilterOperation;

            // The operation is compared in lower case, so In, IN and in select the same branch;
            // the list is written in parentheses after the operation.
            if (filterExpressionItem.FilterOperation.ToLower() == "in" || filterExpressionItem.FilterOperation.ToLower() == "not in")
            {
                // The multiple-value test and conversion work on the unquoted source value,
                // whereas a single value uses the possibly quoted text.
                if (MultipleFilterValuesParser.IsMultipleValue(filterValueSource))
                {
                    filterValueDescripiton = MultipleFilterValuesParser.MultipleValueToString(filterValueSource);
                    filterNode.InnerText = string.Format("\" {0} ({1})\"", filterExpressionItem.FilterOperation, filterValueDescripiton);
                }
                else
                {
                    filterValueDescripiton = filterValue;
                    filterNode.InnerText = string.Format("\" {0} ({1})\"", filterExpressionItem.FilterOperation, filterValueDescripiton);
                }
            }
            else
            {
                // The null checks write a fixed filter text and leave filterValue empty.
                if (filterExpressionItem.FilterOperation.ToLower() == "is null")
                {
                    filterNode.InnerText = string.Format("\" IS NULL\"");
                }
                else if (filterExpressionItem.FilterOperation.ToLower() == "is not null")
                {
                    filterNode.InnerText = string.Format("\" IS NOT NULL\"");
                }
                else
                {
                    filterValueDescripiton = filterValue;
                    filterNode.InnerText = string.Format("\" {0} {1}\"", filterExpressionItem.FilterOperation, filterValueDescripiton);
                }
            }
            // For the null checks this stays empty, which post-processing reports as the item's
            // value.
            filterValueNode.InnerText = filterValueDescripiton;

            positionFilterNode.AppendChild(filterOperationNode);
            positionFilterNode.AppendChild(filterValueNode);
            positionFilterNode.AppendChild(filterNode);

            // The operator is appended to the enclosing expression, not to positionFilter, so it
            // sits between this item and the next one.
            if (!string.IsNullOrEmpty(logicalOperator))
            {
                XmlElement logicalOperatorElement = xmlDocument.CreateElement("operation");
                logicalOperatorElement.InnerText = logicalOperator;
                parentNode.AppendChild(logicalOperatorElement);
            }
        }

        /// <summary>
        /// Collects the items that count as mapped, namely items with a mapping reference or active
        /// unary or restricted items, and adds every ancestor of each by following ParentID within
        /// the list. The HashSet keeps shared ancestors once. Example: mapped leaf C under B under
        /// root A gives {C, B, A}.
        /// </summary>
        private HashSet<MappingTreeItemsRow> GetListOfMappedItem(List<MappingTreeItemsRow> notFilteredItems)
        {
            HashSet<MappingTreeItemsRow> posResult = new HashSet<MappingTreeItemsRow>();

            //all childrens
            foreach (MappingTreeItemsRow treeItem in notFilteredItems)
            {
                if (IsTreeItemMapped(treeItem) || (treeItem.IsActive && treeItem.IsUnary) || (treeItem.IsActive && treeItem.IsRestricted))
                {
                    posResult.Add(treeItem);

                    //find all the parents
                    if (!treeItem.IsParentIDNull())
                    {
                        MappingTreeItemsRow intermidiateItem = treeItem;
                        // The walk stops at a root item or when a parent ID has no match in the
                        // list; each step searches the whole list.
                        do
                        {
                            MappingTreeItemsRow parentItem =
                                notFilteredItems.Where(item => !intermidiateItem.IsParentIDNull() && item.ID == intermidiateItem.ParentID).FirstOrDefault();
                            if (parentItem == null) break;
                            posResult.Add(parentItem);
                            intermidiateItem = parentItem;
                        }
                        while (!intermidiateItem.IsParentIDNull());
                    }
                }
            }
            return posResult;
        }

        /// <summary>
        /// Reads the position's non-deleted tree rows, stores their mapped set for the recursive
        /// walk, and generates a fieldMapList from the first root-level item. First throws if the
        /// position has no root-level item, and root items after the first are not walked.
        /// </summary>
        private void GenerateFieldMapList(XmlElement resultNode, WorkingPositionsRow positionRow)
        {
            int positionID = positionRow.ID;
            //get current mapping tree
            List<MappingTreeItemsRow> treeItemsForCurrentPosition =
                controllerState.StateDO.MappingTreeItems.Where(treeItem => treeItem.RowState != DataRowState.Deleted && treeItem.WorkingPositionID == positionID).ToList();
            // Must run before the recursive walk, which looks the position up in this dictionary.
            mappedItemsByPositionID.Add(positionID, GetListOfMappedItem(treeItemsForCurrentPosition));

            //start from the top level
            var rootLevelTreeItems = treeItemsForCurrentPosition.Where(treeItem => treeItem.IsParentIDNull());

            //training record is for now just children
            XmlElement fieldMapListNode = xmlDocument.CreateElement(RML3MappingGenerator.FIELD_MAP_LIST_NODE_TAG);
            resultNode.AppendChild(fieldMapListNode);
            GenerateFieldMapListRecursive(treeItemsForCurrentPosition, rootLevelTreeItems.First(), fieldMapListNode);

        }

        /// <summary>
        /// An item outside the mapped set has no mapped descendants, because every mapped item
        /// brings its ancestors into the set, so returning here prunes its whole subtree.
        /// </summary>
        private void GenerateFieldMapListRecursive(List<MappingTreeItemsRow> treeItemsForCurrentPosition, MappingTreeItemsRow parentItem, XmlElement parentNode)
        {
            //continue only for mapped items
            if (!mappedItemsByPositionID[parentItem.WorkingPositionID].Contains(parentItem))
                return;

            //skip records which are belonging to parent
            if (!parentItem.IsIsBelongToParentNull() && parentItem.IsBelongToParent)
                return;
            // Items marked as belonging to their parent never get their own element;
            // AppendChildToNode writes them as attributes of the parent's element.
            AppendChildToNode(parentNode, treeItemsForCurrentPosition, parentItem);

        }
        /// <summary>
        /// Emits the element for one tree item and then walks its children. The root item (no
        /// ParentID) gets no element, so its children go directly under fieldMapList. Children
        /// marked as belonging to the parent become attributes of the new element; all children are
        /// then walked under the new element, or under parentNode when no element was created.
        /// </summary>
        private void AppendChildToNode(XmlElement parentNode, List<MappingTreeItemsRow> treeItemsForCurrentPosition, MappingTreeItemsRow parentItem)
        {
            XmlElement localParentNode = parentNode;

            //find first level childeren, they need to be additionally sorted
            IOrderedEnumerable<MappingTreeItemsRow> firstLevelTreeItems =
                treeItemsForCurrentPosition.Where(childItem => !childItem.IsParentIDNull() && childItem.ParentID == parentItem.ID).OrderBy(childItem => childItem.RelativePositionInTree);

            //exclude the root node

            if (!parentItem.IsParentIDNull())
            {
                // A null result means the item wrote into parentNode or is inactive, and its
                // children are then attached to parentNode instead.
                XmlElement localNode = GenerateXMLNodeForTreeItemRow(treeItemsForCurrentPosition, parentItem, parentNode);

                if (localNode != null)
                {
                    //find first level childeren to be added

                    foreach (var childItem in firstLevelTreeItems.Where(childItem => !childItem.IsIsBelongToParentNull() && childItem.IsBelongToParent).OrderBy(childItem => childItem.RelativePositionInTree))
                    {
                        if (IsTreeItemMapped(childItem))
                        {
                            string mappingValue = GetTextValueForTreeItemRow(childItem);
                            ReportMappingNodeAttribute(childItem, mappingValue);
                            // Attribute name is the child's TreeItemName and the value is its
                            // text, such as a constant in quotes or an embraced column name.
                            localNode.SetAttribute(childItem.TreeItemName, mappingValue);
                        }
                        else
                            CheckAndUpdateTreeNodeWithUnaryTags(treeItemsForCurrentPosition, childItem, localNode);
                    }

                    localParentNode = localNode;
                    parentNode.AppendChild(localParentNode);
                }
                // Reporting runs whether or not an element was created, so items that write into
                // their parent are still reported.
                ProcessReporting(parentItem, localNode, parentNode);
            }

            //no need to call function recursively for leafs
            //since they are only for elaboratio of current tag
            foreach (var treeItem in firstLevelTreeItems) GenerateFieldMapListRecursive(treeItemsForCurrentPosition, treeItem, localParentNode);

        }

        /// <summary>
        /// For an unmapped attribute item whose children are all unary, sets an attribute named
        /// after the item on parentNode: the mapped child's text, or otherwise the child's name in
        /// quotes. All returns true for an item with no children, and the loop then does nothing.
        /// </summary>
        private void CheckAndUpdateTreeNodeWithUnaryTags(List<MappingTreeItemsRow> treeItemsForCurrentPosition, MappingTreeItemsRow parentItem, XmlElement parentNode)
        {
            //check if this element contains childeren
            IOrderedEnumerable<MappingTreeItemsRow> childItems =
                treeItemsForCurrentPosition.Where(subElement => subElement.RowState != DataRowState.Deleted && !subElement.IsParentIDNull() &&
                    subElement.ParentID == parentItem.ID).OrderBy(subElement => subElement.RelativePositionInTree);

            //check if each childExpression sub-element is an unary string
            if (!childItems.All(o => o.IsUnary)) return;

            //check if there are unary tags
            foreach (MappingTreeItemsRow childItem in childItems)
            {
                if (childItem.IsActive)
                {
                    RMLSchemaUnaryPositionGroup parentUnaryGroup = controllerState.GetUnaryPositionGroup(childItem);
                    // Every active unary child must have a unary group in the schema
                    // configuration; otherwise generation stops with this exception.
                    if (parentUnaryGroup == null) throw new ArgumentException("Tag item without unary group is not supported, fix schema configuration.");

                    //get child
                    foreach (MappingTreeItemsRow siblingUnaryItem in controllerState.GetTreeItemsOnTheSameLevel(childItem))
                    {
                        // The path is the child's, independent of the sibling, so the test passes
                        // for every active same-level item once the group lists that path.
                        string xslt = controllerState.GetXSLTPathToMappingTreeItemRow(childItem.WorkingPositionID, childItem);
                        if (siblingUnaryItem.IsActive && parentUnaryGroup.XSLTPathsToUnaryItems.Contains(xslt))
                        {
                            if (IsTreeItemMapped(childItem))
                            {
                                // SetAttribute replaces an existing attribute, so repeated passes
                                // leave a single attribute, while the report call runs once per
                                // matching sibling.
                                parentNode.SetAttribute(parentItem.TreeItemName, GetTextValueForTreeItemRow(childItem));
                                ProcessReporting(siblingUnaryItem, null, parentNode,  GetTextValueForTreeItemRow(childItem));
                            }
                            else
                            {
                                parentNode.SetAttribute(parentItem.TreeItemName, StringHelper.EnquoteString(childItem.TreeItemName));
                                ReportMappingNodeAttribute(parentItem, childItem.TreeItemName);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reports the item's post-process rule and then its mapping. Only Expression and ReduceIfEmpty
        /// rules are handled; any other rule type throws.
        /// </summary>
        private void ProcessReporting(MappingTreeItemsRow treeItem, System.Xml.XmlElement node, System.Xml.XmlElement parentNode, string value = "")
        {
            //reporting - p-p rules
            PostProcessRulesRow ppRow = treeItem.IsPostProcessRuleIDNull() ? null : controller.GetPostProcessRuleRowByID(treeItem.PostProcessRuleID, false);
            // Post-process rules are reported first; only Expression and ReduceIfEmpty rules carry
            // data here.
            if (ppRow != null)
            {
                string conditionNode = string.Empty;
                string conditionValue = string.Empty;
                string expression = string.Empty;
                // Reports the enum member name of the numeric rule type.
                string ruleType = ((PostProcessRuleType)ppRow.RuleType).ToString();
                if (ppRow.RuleType == (int)PostProcessRuleType.Expression)
                {
                    expression = ppRow.Expression;
                }
                else if (ppRow.RuleType == (int)PostProcessRuleType.ReduceIfEmpty)
                {
                    conditionNode = ppRow.ConditionNode;
                    conditionValue = ppRow.ConditionValue;
                }
                else
                    throw new NotImplementedException();

                controllerState.ReportingProxy.OnPostProcessRuleAdded(ruleType, ppRow.ParentNode, conditionNode, conditionValue, expression);
            }

            //reporting - mapping tree items
            if ((IsTreeItemMapped(treeItem) || (treeItem.IsActive && treeItem.IsUnary))
                == false)
                return;

            //build value
            //some standard mapping types
            bool isUnaryParent = controllerState.GetUnaryPositionGroup(treeItem) != null;
            // The type name and path are computed here; an item with a unary group then reports
            // the path of its parent tree item instead of its own, and an inactive one reports
            // nothing.
            string mappingType = GetMappingTypeName((PositionDataTreeItemMappingType)treeItem.TreeItemMappingType);
            string xslt = controllerState.GetXSLTPathToMappingTreeItemRow(treeItem.WorkingPositionID, treeItem);
            if (isUnaryParent)
            {
                if (!treeItem.IsActive) return;
                // The parent is looked up among all non-deleted tree rows of the same position by
                // ParentID.
                var leafParentTreeItem = controllerState.StateDO.MappingTreeItems.Where(row => row.RowState != DataRowState.Deleted &&
                    row.WorkingPositionID == treeItem.WorkingPositionID && row.ID == treeItem.ParentID).FirstOrDefault();
                xslt = controllerState.GetXSLTPathToMappingTreeItemRow(leafParentTreeItem.WorkingPositionID, leafParentTreeItem);
            }

            //root node 'value' to report
            value = string.IsNullOrEmpty(value) ? parentNode.InnerText : value;
            if (node != null)
                value = isUnaryParent ? node.Name : node.InnerText;

            if (treeItem.IsActive && treeItem.IsUnary && !isUnaryParent)
                value = "TRUE";

            //prepare extra data (like calc field name, or lookup rule desc)
            //or leave as empty
            string stateColumnName = string.Empty;
            // For items mapped to a calculated field, the field's column name is sent as extra
            // data; otherwise an empty string.
            if (!treeItem.IsCalculatedFieldIDNull())
                stateColumnName = controllerState.GetCalculatedFieldByID(treeItem.CalculatedFieldID).ColumnName;

            controllerState.ReportingProxy.OnMappingItemAdded(xslt, mappingType, stateColumnName, value, treeItem.IsUnary);
        }

        /// <summary>
        /// Reports a mapping written as an attribute, with the item's path, mapping type name,
        /// calculated field column name when set, the attribute value and the unary flag.
        /// </summary>
        private void ReportMappingNodeAttribute(MappingTreeItemsRow treeItem, string mappingValue)
        {
            string xslt = controllerState.GetXSLTPathToMappingTreeItemRow(treeItem.WorkingPositionID, treeItem);
            string mappingType = GetMappingTypeName((PositionDataTreeItemMappingType)treeItem.TreeItemMappingType);
            string stateColumnName = string.Empty;
            if (!treeItem.IsCalculatedFieldIDNull())
                stateColumnName = controllerState.GetCalculatedFieldByID(treeItem.CalculatedFieldID).ColumnName;
            bool isUnary = treeItem.IsUnary;

            controllerState.ReportingProxy.OnMappingItemAttributeAdded(xslt, mappingType, stateColumnName, mappingValue, isUnary);
        }

        /// <summary>
        /// Maps mapping types to report labels; any value outside the listed members is reported as
        /// &lt;unknown&gt;.
        /// </summary>
        private string GetMappingTypeName(PositionDataTreeItemMappingType mappingType)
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
            }
            return "<unknown>";
        }

        /// <summary>
        /// Chooses how a tree item is written: inactive unary or restricted items write nothing,
        /// unary items are checked before restricted ones so an item with both flags follows the
        /// unary path, and all others get a plain element.
        /// </summary>
        private XmlElement GenerateXMLNodeForTreeItemRow(List<MappingTreeItemsRow> treeItemsForCurrentPosition, MappingTreeItemsRow treeItem, XmlElement parentNode)
        {
            if ((treeItem.IsUnary) && (!treeItem.IsActive))
                return null;
            if ((treeItem.IsRestricted) && (!treeItem.IsActive))
                return null;

            if (treeItem.IsUnary)
                return GenerateUnaryXMLNodeForTreeItemRow(treeItemsForCurrentPosition, treeItem, parentNode);

            if (treeItem.IsRestricted)
                return GenerateRestrictedXMLNodeForTreeItemRow(treeItemsForCurrentPosition, treeItem, parentNode);

            return GenerateNonUnaryXMLNodeForTreeItemRow(treeItem);    
        }

        /// <summary>
        /// Returns null in every case; when any same-level item is active it writes this item's
        /// text into the parent. Setting InnerText replaces all existing child nodes of the parent
        /// with one text node. An unmapped restricted item writes its own name as a quoted
        /// constant.
        /// </summary>
        private XmlElement GenerateRestrictedXMLNodeForTreeItemRow(List<MappingTreeItemsRow> treeItemsForCurrentPosition, MappingTreeItemsRow treeItem, XmlElement parentNode)
        {
            foreach (MappingTreeItemsRow siblingUnaryItem in controllerState.GetTreeItemsOnTheSameLevel(treeItem))
            {
               
                if (siblingUnaryItem.IsActive ) //find active children for parent
                    parentNode.InnerText = GetTextValueForTreeItemRow(treeItem);    
            }
            
            return null;
         }

        /// <summary>
        /// Without a unary group the item becomes its own element with format and post-process
        /// attributes. With a group, an active same-level item and the group listing this item's
        /// path, a mapped item writes its text into the parent, which also gets the format and
        /// group-item attributes, and returns null; an unmapped item gets an empty element named
        /// after it. Otherwise null.
        /// </summary>
        private XmlElement GenerateUnaryXMLNodeForTreeItemRow(List<MappingTreeItemsRow> treeItemsForCurrentPosition, MappingTreeItemsRow treeItem, XmlElement parentNode)
        {
            RMLSchemaUnaryPositionGroup parentUnaryGroup = controllerState.GetUnaryPositionGroup(treeItem);
            if (parentUnaryGroup == null)
            {
                XmlElement localNode = xmlDocument.CreateElement(treeItem.TreeItemName);
                this.ApplyPostProcessingTagForMappingTreeItem(treeItem, localNode);
                this.ApplyTagFormatAttribute(localNode);
                localNode.InnerText = GetTextValueForTreeItemRow(treeItem);
                return localNode;
            }


            //get child
            foreach (MappingTreeItemsRow siblingUnaryItem in controllerState.GetTreeItemsOnTheSameLevel(treeItem))
            {
                string xslt = controllerState.GetXSLTPathToMappingTreeItemRow(treeItem.WorkingPositionID, treeItem);
                if (siblingUnaryItem.IsActive && parentUnaryGroup.XSLTPathsToUnaryItems.Contains(xslt)) //find active children for parent
                {
                    XmlElement localNode;
                    if (this.IsTreeItemMapped(treeItem))
                    {
                        this.ApplyTagFormatAttribute(parentNode);
                        this.ApplyGroupItemAttribute(parentNode);
                        // Assigning InnerText removes any child elements already added to the
                        // parent and leaves only this value.
                        parentNode.InnerText = GetTextValueForTreeItemRow(treeItem);
                        localNode = null;
                    }
                    else
                    {
                        localNode = xmlDocument.CreateElement(treeItem.TreeItemName);
                        this.ApplyPostProcessingTagForMappingTreeItem(treeItem, localNode);
                        this.ApplyTagFormatAttribute(localNode);
                        localNode.InnerText = string.Empty;
                    }
                    return localNode;
                }
            }
            return null;
        }

        /// <summary>
        /// Adds the rule ID attribute only when the tree item references a post-process rule.
        /// </summary>
        private void ApplyPostProcessingTagForMappingTreeItem(MappingTreeItemsRow treeItem, XmlElement resultElement)
        {
            if (treeItem.IsPostProcessRuleIDNull())
                return;

            resultElement.SetAttribute("postProcessRuleID", treeItem.PostProcessRuleID.ToString());
        }

        /// <summary>
        /// An item counts as mapped when any of its calculated field, input column, value or
        /// look-up rule references is set; the mapping type itself is not consulted.
        /// </summary>
        private bool IsTreeItemMapped(MappingTreeItemsRow treeItem)
        {
            return (!treeItem.IsCalculatedFieldIDNull() || !treeItem.IsInputDatasetColumnIDNull() || !treeItem.IsTreeItemValueNull() || !treeItem.IsLookUpRuleIDNull());
        }

        /// <summary>
        /// Both attribute helpers ignore a null element, so callers may pass the result of a lookup
        /// that found nothing.
        /// </summary>
        private void ApplyGroupItemAttribute(XmlElement element)
        {
            if (element != null)
                element.SetAttribute(GROUP_ITEM_ATTRIBUTE_NAME, GROUP_ITEM_ATTRIBUTE_VALUE_TRUE);
        }

        private void ApplyTagFormatAttribute(XmlElement element)
        {
            if (element != null)
                element.SetAttribute(FORMAT_ATTRIBUTE_NAME, FORMAT_ATTRIBUTE_VALUE_TAG);
        }

        /// <summary>
        /// Unmapped items still get an empty element, which keeps the structural parents of mapped
        /// descendants in the output.
        /// </summary>
        private XmlElement GenerateNonUnaryXMLNodeForTreeItemRow(MappingTreeItemsRow treeItem)
        {
            //new non unary node
            XmlElement localNode = xmlDocument.CreateElement(treeItem.TreeItemName);
            this.ApplyPostProcessingTagForMappingTreeItem(treeItem, localNode);

            if (!IsTreeItemMapped(treeItem))
                return localNode;

            localNode.InnerText = GetTextValueForTreeItemRow(treeItem);
            return localNode;
        }

        /// <summary>
        /// Unpacks the nullable references of the row and delegates to the shared text builder,
        /// which global custom buckets also use. An unmapped restricted item is treated as a
        /// constant equal to its own name.
        /// </summary>
        private string GetTextValueForTreeItemRow(MappingTreeItemsRow treeItem)
        {
            var inputColumnID = treeItem.IsInputDatasetColumnIDNull() ? null : (int?)treeItem.InputDatasetColumnID;
            var calcFieldID = treeItem.IsCalculatedFieldIDNull() ? null : (int?)treeItem.CalculatedFieldID;
            var lookUpRuleId = treeItem.IsLookUpRuleIDNull() ? null : (int?)treeItem.LookUpRuleID;
            var treeItemValue = treeItem.IsTreeItemValueNull() ? null : treeItem.TreeItemValue;
            var mappingType = (PositionDataTreeItemMappingType)treeItem.TreeItemMappingType;

            //for restricted tags that have a value, use standard mapping for that value
            if (treeItem.IsRestricted && !IsTreeItemMapped(treeItem))
            {
                treeItemValue = treeItem.TreeItemName;
                mappingType = PositionDataTreeItemMappingType.Constant;
            }
            return GetTextValueForTreeItemRow(inputColumnID, calcFieldID, lookUpRuleId, mappingType, treeItemValue);
        }

        /// <summary>
        /// Turns a mapping into its output text. Input columns become the embraced column name, or
        /// empty when the ID is missing or no column matches. Constants are quoted unless already
        /// enquoted, so abc gives "abc" while "abc" stays as it is. Calculated fields give their
        /// expression, look-up rules the embraced name of the column they add, expressions their
        /// raw value, and Empty an empty string. Any other type throws NotImplementedException.
        /// </summary>
        private string GetTextValueForTreeItemRow(int? inputDatasetColumnID, int? calculatedFieldID, int? lookUpRuleID, PositionDataTreeItemMappingType mappingType, string treeItemValue)
        {
            string localNodeInnerText = null;
            switch (mappingType)
            {
                case PositionDataTreeItemMappingType.InputDatasetColumn:
                    if (!inputDatasetColumnID.HasValue)
                        return string.Empty;
                    var columns = controllerState.GetInputDatasetColumns().Where(innerItem => innerItem.ID == inputDatasetColumnID.Value);
                    if (columns.Count() == 0)
                        return string.Empty;
                    localNodeInnerText = StringHelper.EmbraceColumnName(
                        columns.First().ColumnName); 
                    
                    break;
                case PositionDataTreeItemMappingType.Constant:
                    if(StringHelper.IsStringEnquoted(treeItemValue))
                        localNodeInnerText = string.Format("{0}", treeItemValue);
                    else 
                        localNodeInnerText = string.Format("\"{0}\"", treeItemValue);
                    break;
                case PositionDataTreeItemMappingType.CalculatedField:
                    if(!calculatedFieldID.HasValue)
                        return string.Empty;

                    var cf = controllerState.GetCalculatedFieldByID(calculatedFieldID.Value);
                    if (cf == null)
                        return string.Empty;

                    localNodeInnerText = cf.Expression;
                    break;
                case PositionDataTreeItemMappingType.LookUpRule:
                    if (!lookUpRuleID.HasValue)
                        return string.Empty;

                    var luRule = controllerState.GetLookUpRuleRowByID(lookUpRuleID.Value);
                    if (luRule == null)
                        return string.Empty;

                    localNodeInnerText = StringHelper.EmbraceColumnName(luRule.ColumnNameToAdd);
                    break;
                case PositionDataTreeItemMappingType.Expression:
                    localNodeInnerText = treeItemValue;
                    break;
                case PositionDataTreeItemMappingType.Empty:
                    localNodeInnerText = string.Empty;
                    break;
                default:
                    throw new NotImplementedException(); ;
            }
            return localNodeInnerText;
        }

        #endregion RMS3 Mapping Document generation

        #region Custom Buckets

        /// <summary>
        /// Adds to the position element every global custom bucket whose dimension text is not
        /// already present in its custom bucket list.
        /// </summary>
        private void MergeWithGlobalCustomBuckets(XmlElement resultNode, WorkingPositionsRow positionRow)
        {
            foreach (GlobalCustomBucketsRow customBucketRowToAdd in GetCustomBucketsToAdd(resultNode))
            {
                AddGlobalCustomBucketNode(resultNode, customBucketRowToAdd, positionRow);
            }
        }

        /// <summary>
        /// When the position has no customBucket nodes every global bucket is returned; otherwise
        /// only those whose dimension text finds no match. Example: an existing bucket with
        /// dimension "Region" and a global bucket with constant dimension Region produce the same
        /// quoted text, so the global one is skipped.
        /// </summary>
        private List<GlobalCustomBucketsRow> GetCustomBucketsToAdd(XmlElement resultNode)
        {
            XmlNodeList customBucketNodes = resultNode.SelectNodes(CUSTOM_BUCKETS_VALUES_XPATH);
            GlobalCustomBucketsDataTable globalCustomBucketRows = controllerState.StateDO.GlobalCustomBuckets;
            List<GlobalCustomBucketsRow> localResult = new List<GlobalCustomBucketsRow>();

            if (customBucketNodes != null && customBucketNodes.Count > 0)
            {
                foreach (GlobalCustomBucketsRow globalCustomBucketRow in globalCustomBucketRows)
                {
                    if (!LookupForCustomBucketKey(resultNode, globalCustomBucketRow))
                        localResult.Add(globalCustomBucketRow);
                }
            }
            else
            {
                foreach (GlobalCustomBucketsRow globalCustomBucketRow in globalCustomBucketRows)
                {
                    localResult.Add(globalCustomBucketRow);
                }
            }
            return localResult;
        }

        /// <summary>
        /// Adds an empty customBucketList under the last fieldMapList only when neither buckets nor
        /// a list exist; without a fieldMapList nothing is added.
        /// </summary>
        private void GenerateEmptyCustomBucketList(XmlElement resultNode)
        {
            XmlNodeList customBucketNodes = resultNode.SelectNodes(CUSTOM_BUCKETS_VALUES_XPATH);
            if (customBucketNodes != null && customBucketNodes.Count > 0)
                return;

            //no empty custom bucket list if there is at least one
            if (resultNode.SelectSingleNode(CUSTOM_BUCKETS_LAST_VALUE_XPATH) != null)
                return;

            //add new list if there is fieldMap
            XmlNode lastFiledMapNode = resultNode.SelectSingleNode(CUSTOM_BUCKETS_LAST_FIELD_MAP_VALUE_XPATH);

            if (lastFiledMapNode == null)
                return;

            var localResult = xmlDocument.CreateElement(CUSTOM_BUCKETS_LIST_ATTRIBUTE);
            lastFiledMapNode.AppendChild(localResult);

        }

        /// <summary>
        /// Builds the XPath with RSTranslatorMappingGenerator.FormatCustomBucketKeyXPath from the
        /// template and the bucket's dimension text, and returns true when at least one
        /// customDimensionName node matches.
        /// </summary>
        private bool LookupForCustomBucketKey(XmlElement resultNode, GlobalCustomBucketsRow customBucketRow)
        {
            XmlNodeList xmlNodeEleemnts = resultNode.SelectNodes(
                RSTranslatorMappingGenerator.FormatCustomBucketKeyXPath(CUSTOM_BUCKET_KEY_XPATH, GetCustomBucketRowRepresentation(customBucketRow, CustomBucketNodeType.CustomBucketDimension)));

            if (xmlNodeEleemnts == null || xmlNodeEleemnts.Count == 0)
                return false;

            return true;
        }

        /// <summary>
        /// Reads either the dimension or the value group of columns from the bucket row and formats
        /// it with the same rules as a tree item; there is no restricted-item substitution here.
        /// Any other node type throws.
        /// </summary>
        private string GetCustomBucketRowRepresentation(GlobalCustomBucketsRow customBucketRow, CustomBucketNodeType nodeType)
        {
            int? inputDatasetColumnID = null;
            int? calculatedFieldID = null;
            int? lookUpRuleID = null;
            string stringValue = null;
            PositionDataTreeItemMappingType mappingType = PositionDataTreeItemMappingType.Empty;

            switch (nodeType)
            {
                case CustomBucketNodeType.CustomBucketDimension:
                    {
                        inputDatasetColumnID = customBucketRow.IsCustomDimensionColumnIDNull() ? null : (int?)customBucketRow.CustomDimensionColumnID;
                        calculatedFieldID = customBucketRow.IsCustomDimensionCalculatedFieldIDNull() ? null : (int?)customBucketRow.CustomDimensionCalculatedFieldID;
                        lookUpRuleID = customBucketRow.IsCustomDimensionLookUpRuleIDNull() ? null : (int?)customBucketRow.CustomDimensionLookUpRuleID;
                        mappingType = (PositionDataTreeItemMappingType)customBucketRow.CustomDimensionMappingType;
                        stringValue = customBucketRow.IsCustomDimensionValueNull() ? null : customBucketRow.CustomDimensionValue;
                        break;
                    }
                case CustomBucketNodeType.CustomBucketValue:
                    {
                        inputDatasetColumnID = customBucketRow.IsCustomBucketValueColumnIDNull() ? null : (int?)customBucketRow.CustomBucketValueColumnID;
                        calculatedFieldID = customBucketRow.IsCustomBucketValueCalculatedFieldIDNull() ? null : (int?)customBucketRow.CustomBucketValueCalculatedFieldID;
                        lookUpRuleID = customBucketRow.IsCustomBucketValueLookUpRuleIDNull() ? null : (int?)customBucketRow.CustomBucketValueLookUpRuleID;
                        mappingType = (PositionDataTreeItemMappingType)customBucketRow.CustomBucketValueMappingType;
                        stringValue = customBucketRow.IsCustomBucketValueNull() ? null : customBucketRow.CustomBucketValue;
                        break;

                    }
                default:
                    throw new Exception("Unable to get Custom Bucket Row representation for types other than Key and Value!");
            }
            return GetTextValueForTreeItemRow(inputDatasetColumnID, calculatedFieldID, lookUpRuleID, mappingType, stringValue);
        }

        /// <summary>
        /// Appends one customBucket element holding customDimensionName and customBucketValue to
        /// the last customBucketList, creating an empty list first if needed; if no fieldMapList
        /// exists the bucket is dropped without any reporting. Reporting runs in order: started,
        /// post-process rules, added, finished.
        /// </summary>
        private void AddGlobalCustomBucketNode(XmlElement resultNode, GlobalCustomBucketsRow globalCustomBucketRowToAdd, WorkingPositionsRow positionRow)
        {
            XmlNode lastCustomBucketNode = resultNode.SelectSingleNode(CUSTOM_BUCKETS_LAST_VALUE_XPATH);
            if (lastCustomBucketNode == null)
            {
                this.GenerateEmptyCustomBucketList(resultNode);
                lastCustomBucketNode = resultNode.SelectSingleNode(CUSTOM_BUCKETS_LAST_VALUE_XPATH);
            }
            if (lastCustomBucketNode == null)
                return;

            //log details
            var nodeLocal = xmlDocument.CreateElement(CUSTOM_BUCKET_NAME_ATTRIBUTE);

            controllerState.ReportingProxy.OnCustomBucketStarted(CUSTOM_BUCKET_NAME_ATTRIBUTE);

            //add first dimension
            var nodeKey = xmlDocument.CreateElement(CUSTOM_BUCKET_KEY_ATTRIBUTE);
            string keyValue = GetCustomBucketRowRepresentation(globalCustomBucketRowToAdd, CustomBucketNodeType.CustomBucketDimension);
            nodeKey.InnerText = keyValue;
            nodeLocal.AppendChild(nodeKey);

            //p-p for custom bucket name 
            PostProcessRulesRow ppRow1 = controller.GetPostProcessRuleRowByCustomBucketName(globalCustomBucketRowToAdd);
            if (ppRow1 != null)
            {
                this.ApplyPostProcessingTagForCustomBucket(nodeLocal, ppRow1);
                // Here RuleType is converted with ToString directly rather than cast to the enum
                // as in ProcessReporting.
                controllerState.ReportingProxy.OnGlobalCustomBucketPostProcessRuleAdded(ppRow1.RuleType.ToString(), ppRow1.ParentNode, ppRow1.ConditionNode, ppRow1.ConditionValue, ppRow1.Expression);
            }

            //p-p for custom dimension item
            PostProcessRulesRow ppRow2 = controller.GetPostProcessRuleRowByCustomDimensionItem(globalCustomBucketRowToAdd);
            if (ppRow2 != null)
            {
                this.ApplyPostProcessingTagForCustomBucket(nodeKey, ppRow2);
                controllerState.ReportingProxy.OnGlobalCustomBucketPostProcessRuleAdded(ppRow2.RuleType.ToString(), ppRow2.ParentNode, ppRow2.ConditionNode, ppRow2.ConditionValue, ppRow2.Expression);
            }

            //add second dimension 
            var nodeValue = xmlDocument.CreateElement(CUSTOM_BUCKET_VALUE_ATTRIBUTE);

            string value = GetCustomBucketRowRepresentation(globalCustomBucketRowToAdd, CustomBucketNodeType.CustomBucketValue);
            // The element receives the value after PostprocessCustomBucketValue, which is given
            // the key text and the position; the report later receives the value from before this
            // step.
            string postProcessedValue = controllerState.CustomBucketsController.PostprocessCustomBucketValue(globalCustomBucketRowToAdd, nodeKey.InnerText, value, positionRow);
            nodeValue.InnerText = postProcessedValue;
            nodeLocal.AppendChild(nodeValue);

            //p-p for custom bucket value
            PostProcessRulesRow ppRow3 = controller.GetPostProcessRuleRowByCustomBucketValue(globalCustomBucketRowToAdd);
            if (ppRow3 != null)
            {
                this.ApplyPostProcessingTagForCustomBucket(nodeValue, ppRow3);
                controllerState.ReportingProxy.OnGlobalCustomBucketPostProcessRuleAdded(ppRow3.RuleType.ToString(), ppRow3.ParentNode, ppRow3.ConditionNode, ppRow3.ConditionValue, ppRow3.Expression);
            }

            // Custom buckets are reported with fixed relative paths,
            // customBucket/customDimensionName and customBucket/customBucketValue, rather than
            // paths from the mapping tree.
            string xsltKey = string.Format("{0}/{1}", CUSTOM_BUCKET_NAME_ATTRIBUTE, CUSTOM_BUCKET_KEY_ATTRIBUTE);
            string xsltValue = string.Format("{0}/{1}", CUSTOM_BUCKET_NAME_ATTRIBUTE, CUSTOM_BUCKET_VALUE_ATTRIBUTE);
            string mappingTypeKey = GetMappingTypeName((PositionDataTreeItemMappingType)globalCustomBucketRowToAdd.CustomDimensionMappingType);
            string mappingTypeValue = GetMappingTypeName((PositionDataTreeItemMappingType)globalCustomBucketRowToAdd.CustomBucketValueMappingType);
            controllerState.ReportingProxy.OnCustomBucketAdded(xsltKey, mappingTypeKey, keyValue, xsltValue, mappingTypeValue, value);

            lastCustomBucketNode.AppendChild(nodeLocal);
            controllerState.ReportingProxy.OnCustomBucketFinished();
        }

        private void ApplyPostProcessingTagForCustomBucket(XmlElement element, PostProcessRulesRow customBucketValuePostProcessRule)
        {
            element.SetAttribute("postProcessRuleID", customBucketValuePostProcessRule.ID.ToString());
        }

        #endregion Custom Buckets

        #region Calculate Columns Usage

        /// <summary>
        /// Fills three maps from input column to referencing rows (tree items, filter items, custom
        /// buckets) with the UsedItemsCounterHelper calls, then, for each non-deleted column with a
        /// tree, filter or custom bucket counter above zero, combines entries from all three maps
        /// into one list and reports it once.
        /// </summary>
        private void GenerateColumnsUsageCount()
        {
            //Tree items
            var treeCountersMap = new Dictionary<InputDatasetColumnsRow, List<DataRow>>();
            UsedItemsCounterHelper.RecalculateInputDataSetColumnUsageForMappingTreeItems(controllerState.GetInputDatasetColumns(), controllerState.GetMappingTreeItemsForAllPositions().ToList(), controllerState.GetCalculatedFields(), controllerState.GetLookUpRuleRows(), treeCountersMap);

            //Filter items
            var filterCountersMap = new Dictionary<InputDatasetColumnsRow, List<DataRow>>();
            UsedItemsCounterHelper.RecalculateInputDataSetColumnUsageToFilterItems(controllerState.GetInputDatasetColumns(), controllerState.GetFilterExpressionItems(), filterCountersMap);

            //Custom Buckets
            var customBucketCountersMap = new Dictionary<InputDatasetColumnsRow, List<DataRow>>();
            UsedItemsCounterHelper.RecalculateInputDataSetColumnUsageToCustomBucketsItems(controllerState.GetInputDatasetColumns(), controllerState.GetCustomBuckets(), controllerState.GetCalculatedFields(), controllerState.GetLookUpRuleRows(), customBucketCountersMap);

            //foreach columns facilitate the reporting collection
            foreach (var inputColumn in controllerState.GetInputDatasetColumns())
            {
                if (inputColumn.RowState == DataRowState.Deleted)
                    continue;
               
                if (inputColumn.TreeCounter > 0 || inputColumn.FilterCounter > 0 || inputColumn.CustomBucketsCounter > 0)
                {
                    var resultList = new List<ColumnUsageDataModel>();

                    //Fill with dependent names
                    resultList.AddRange(FillCollectionWithMappingTreeItemNames(controllerState, inputColumn, treeCountersMap));
                    resultList.AddRange(FillDictionaryWithFilterExpressionNames(controllerState, inputColumn, filterCountersMap));
                    resultList.AddRange(FillCollectionCustomBucketNames(controllerState, inputColumn, customBucketCountersMap));

                    controllerState.ReportingProxy.OnUsedColumnAdded(resultList);
                }
            }
        }
        /// <summary>
        /// For each distinct bucket row referencing the column, checks six possible links: value
        /// column, dimension column, value calculated field, dimension calculated field, value
        /// look-up rule and dimension look-up rule. One bucket can therefore add up to six entries,
        /// all labelled Global.
        /// </summary>
        private List<ColumnUsageDataModel> FillCollectionCustomBucketNames(RSTranslatorControllerState controllerState, InputDatasetColumnsRow inputColumn, Dictionary<InputDatasetColumnsRow, List<DataRow>> inputColumnsReferenceDictionary)
        {
            List<ColumnUsageDataModel> localResult = new List<ColumnUsageDataModel>();
            if (!inputColumnsReferenceDictionary.Keys.Contains(inputColumn))
                return localResult;

            foreach (DataRow dependableDataRow in inputColumnsReferenceDictionary[inputColumn].Distinct())
            {
                GlobalCustomBucketsRow gcbr = dependableDataRow as GlobalCustomBucketsRow;
                
                // Direct column links count only when the mapping type is InputDatasetColumn and
                // the resolved row is the same object as the column being reported.
                if(!gcbr.IsCustomBucketValueColumnIDNull() && gcbr.CustomBucketValueMappingType == (int)PositionDataTreeItemMappingType.InputDatasetColumn)
                {
                    InputDatasetColumnsRow  cv = controllerState.GetInputDatasetColumn(gcbr.CustomBucketValueColumnID);

                    if (inputColumn == cv)
                    {
                        localResult.Add(new ColumnUsageDataModel(inputColumn.ColumnName,
                            string.Empty,
                            string.Empty,
                            null,
                            GLOBAL_DESCRIPTION, GLOBAL_DESCRIPTION, GLOBAL_DESCRIPTION,
                            inputColumn.TreeCounter + inputColumn.CustomBucketsCounter, inputColumn.FilterCounter));
                    }
                }
                if (!gcbr.IsCustomDimensionColumnIDNull() && gcbr.CustomDimensionMappingType == (int)PositionDataTreeItemMappingType.InputDatasetColumn)
                {
                    InputDatasetColumnsRow cv = controllerState.GetInputDatasetColumn(gcbr.CustomDimensionColumnID);

                    if (inputColumn == cv)
                    {
                        localResult.Add(new ColumnUsageDataModel(inputColumn.ColumnName,
                            string.Empty,
                            string.Empty,
                            null,
                            GLOBAL_DESCRIPTION, GLOBAL_DESCRIPTION, GLOBAL_DESCRIPTION,
                            inputColumn.TreeCounter + inputColumn.CustomBucketsCounter, inputColumn.FilterCounter));
                    }
                }
                // A calculated field counts when the column name appears as a word in its
                // expression, as decided by ExpressionContainsWord.
                if (!gcbr.IsCustomBucketValueCalculatedFieldIDNull())
                {
                    CalculatedFieldsRow cf1 = controllerState.GetCalculatedFieldByID(gcbr.CustomBucketValueCalculatedFieldID);
                    if (UsedItemsCounterHelper.ExpressionContainsWord(inputColumn.ColumnName, cf1.Expression))
                    {
                        localResult.Add(new ColumnUsageDataModel(inputColumn.ColumnName,
                            cf1.ColumnName,
                            cf1.Expression,
                            null,
                            GLOBAL_DESCRIPTION, GLOBAL_DESCRIPTION, GLOBAL_DESCRIPTION,
                            inputColumn.TreeCounter + inputColumn.CustomBucketsCounter, inputColumn.FilterCounter));
                    }
                }
                if (!gcbr.IsCustomDimensionCalculatedFieldIDNull())
                {
                    CalculatedFieldsRow cf2 = controllerState.GetCalculatedFieldByID(gcbr.CustomDimensionCalculatedFieldID);
                    if (UsedItemsCounterHelper.ExpressionContainsWord(inputColumn.ColumnName, cf2.Expression))
                    {
                        localResult.Add(new ColumnUsageDataModel(inputColumn.ColumnName,
                            cf2.ColumnName,
                            cf2.Expression,
                            null,
                            GLOBAL_DESCRIPTION, GLOBAL_DESCRIPTION, GLOBAL_DESCRIPTION,
                            inputColumn.TreeCounter + inputColumn.CustomBucketsCounter, inputColumn.FilterCounter));
                    }
                }
                // A look-up rule counts when its data source binding column name equals the column
                // name exactly.
                if (!gcbr.IsCustomBucketValueLookUpRuleIDNull())
                {
                    LookUpRulesRow luCbBucketValue = controllerState.GetLookUpRuleRowByID(gcbr.CustomBucketValueLookUpRuleID);
                    if (inputColumn.ColumnName == luCbBucketValue.DataSourceBindingColumnName)
                    {
                        localResult.Add(new ColumnUsageDataModel(inputColumn.ColumnName,
                            string.Empty,
                            string.Empty,
                            new LookUpRuleDescription(luCbBucketValue),
                            GLOBAL_DESCRIPTION, GLOBAL_DESCRIPTION, GLOBAL_DESCRIPTION,
                            inputColumn.TreeCounter + inputColumn.CustomBucketsCounter, inputColumn.FilterCounter));
                    }
                }
                if (!gcbr.IsCustomDimensionLookUpRuleIDNull())
                {
                    LookUpRulesRow luCbDimension = controllerState.GetLookUpRuleRowByID(gcbr.CustomDimensionLookUpRuleID);
                    if (inputColumn.ColumnName == luCbDimension.DataSourceBindingColumnName)
                    {
                        localResult.Add(new ColumnUsageDataModel(inputColumn.ColumnName,
                            string.Empty,
                            string.Empty,
                            new LookUpRuleDescription(luCbDimension),
                            GLOBAL_DESCRIPTION, GLOBAL_DESCRIPTION, GLOBAL_DESCRIPTION,
                            inputColumn.TreeCounter + inputColumn.CustomBucketsCounter, inputColumn.FilterCounter));
                    }
                }
            }
            return localResult;
        }

        /// <summary>
        /// Adds one entry per referencing tree row, without removing repeats, carrying the position
        /// description, the item's path and, depending on the mapping type, the calculated field
        /// name and expression or a look-up rule description. A look-up reference whose rule row is
        /// missing throws.
        /// </summary>
        private List<ColumnUsageDataModel> FillCollectionWithMappingTreeItemNames(RSTranslatorControllerState controllerState, InputDatasetColumnsRow inputColumn,
            Dictionary<InputDatasetColumnsRow, List<DataRow>> inputColumnsReferenceDictionary)
        {
            List<ColumnUsageDataModel> localResult = new List<ColumnUsageDataModel>();
            if (!inputColumnsReferenceDictionary.Keys.Contains(inputColumn))
                return localResult;

            foreach (DataRow dependableDataRow in inputColumnsReferenceDictionary[inputColumn])
            {
                MappingTreeItemsRow currentMappingTokenRow = dependableDataRow as MappingTreeItemsRow;
                WorkingPositionsRow treeItemPosition = controllerState.GetWorkingPositionRow(currentMappingTokenRow.WorkingPositionID);
                string positionname = treeItemPosition.IsDescriptionNull() ? string.Empty : treeItemPosition.Description;
                string xslt = controllerState.GetXSLTPathToMappingTreeItemRow(currentMappingTokenRow.WorkingPositionID, currentMappingTokenRow);
                string calculatedFiledName = string.Empty;
                string calculatedColumnExpression = string.Empty;
                string filterExpressionName = string.Empty;
                LookUpRuleDescription lookUpRuleDescription = null;
                if (currentMappingTokenRow.TreeItemMappingType == (int)PositionDataTreeItemMappingType.CalculatedField)
                {
                    CalculatedFieldsRow cf = controllerState.GetCalculatedFieldByID(currentMappingTokenRow.CalculatedFieldID);
                    calculatedFiledName = cf.ColumnName;
                    calculatedColumnExpression = cf.Expression;

                }
                if (currentMappingTokenRow.TreeItemMappingType == (int)PositionDataTreeItemMappingType.LookUpRule)
                {
                    LookUpRulesRow luRow = controllerState.GetLookUpRuleRowByID(currentMappingTokenRow.LookUpRuleID);
                    if (luRow == null)
                        throw new Exception();
                    lookUpRuleDescription = new LookUpRuleDescription(luRow);
                }
                localResult.Add(new ColumnUsageDataModel(inputColumn.ColumnName,
                    calculatedFiledName, calculatedColumnExpression, lookUpRuleDescription, positionname, xslt, filterExpressionName,
                    inputColumn.TreeCounter + inputColumn.CustomBucketsCounter, inputColumn.FilterCounter));

            }
            return localResult;
        }

        /// <summary>
        /// Collects the parent expression of each referencing filter item and adds one entry per
        /// distinct expression, named as rule name plus a count in parentheses. Example: two items
        /// in Rates and one in Dates give Rates (2) and Dates (1). Expressions without a working
        /// position are labelled Global.
        /// </summary>
        private List<ColumnUsageDataModel> FillDictionaryWithFilterExpressionNames(RSTranslatorControllerState controllerState, InputDatasetColumnsRow inputColumn,
            Dictionary<InputDatasetColumnsRow, List<DataRow>> inputColumnsReferenceDictionary)
        {
            List<ColumnUsageDataModel> localResult = new List<ColumnUsageDataModel>();

            if (!inputColumnsReferenceDictionary.Keys.Contains(inputColumn))
                return localResult;

            List<DataRow> rowsForInputColumn = inputColumnsReferenceDictionary[inputColumn];

            List<string> ruleNameForMappingTreeItems = new List<string>();
            List<FilterExpressionsRow> filterExpressionsForMappingTreeItems = new List<FilterExpressionsRow>();
            foreach (DataRow dependableDataRow in rowsForInputColumn)
            {
                FilterExpressionItemsRow currentMappingTokenRow = dependableDataRow as FilterExpressionItemsRow;

                int filterExpressionID = currentMappingTokenRow.FilterExpressionID;

                FilterExpressionsRow filterExpressionForRow = controllerState.GetFilterExpressionByID(filterExpressionID, false);

                string ruleName = filterExpressionForRow.IsRuleNameNull() ? null : filterExpressionForRow.RuleName;

                ruleNameForMappingTreeItems.Add(ruleName);
                filterExpressionsForMappingTreeItems.Add(filterExpressionForRow);
            }
            // DataRow does not override Equals, so Distinct removes only repeated references to
            // the same expression row object.
            filterExpressionsForMappingTreeItems = filterExpressionsForMappingTreeItems.Distinct().ToList();

            foreach (var ruleKey in filterExpressionsForMappingTreeItems)
            {
                string ruleKeyName = ruleKey.IsRuleNameNull() ? null : ruleKey.RuleName;
                // The count is taken by rule name, so two different expressions with the same rule
                // name both show the combined number of items.
                int numberOfConutes = ruleNameForMappingTreeItems.Where(p => p == ruleKeyName).Count();
                string filterExpressionName = string.Format("{0} ({1})", ruleKeyName, numberOfConutes.ToString());
                WorkingPositionsRow rulePosition = ruleKey.IsWorkingPositionIDNull() ? null : controllerState.GetWorkingPositionRow(ruleKey.WorkingPositionID);
                string positionName = rulePosition == null ? GLOBAL_DESCRIPTION : (rulePosition.IsDescriptionNull() ? string.Empty : rulePosition.Description);

                localResult.Add(new ColumnUsageDataModel(inputColumn.ColumnName,
                    string.Empty, string.Empty, null, positionName, string.Empty, filterExpressionName, inputColumn.TreeCounter + inputColumn.CustomBucketsCounter, inputColumn.FilterCounter));

            }
            return localResult;
        }

        #endregion Calculate Columns Usage
    }
}
