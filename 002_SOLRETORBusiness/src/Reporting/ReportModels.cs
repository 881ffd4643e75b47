/*
 * Holds the data gathered while a report is generated, and ReportingProxy builds it from a stream
 * of generation events. OnGenerationStarted must come first: it stores the caller's per-layer
 * models and resets three cursors, which track the open position, the open position filter and the
 * global filter. A position is opened and later closed, and mapping items and post-process rules
 * reach only the open one. Filter expressions arrive as nested started/finished pairs that build a
 * tree by moving a cursor down and back up. When each position closes, it is saved into its layer
 * together with the global filter current at that moment.
 */
using System;
using System.Collections.Generic;
using SOLRETOR.Business.StateLayers;
using SOLRETOR.Common;
using SOLRETOR.Data;

namespace SOLRETOR.Business.Reporting
{
    #region Filter Expression Models

    /// <summary>
    /// One condition of a filter expression, made of a logical operator, a field, an operation and
    /// a value. All are kept exactly as the strings given.
    /// </summary>
    public class ReportingFilterExpressionItemDataModel 
    {
        public string Operator { get; private set; }
        public string SourceField { get; private set; }
        public string Operation { get; private set; }
        public string Value { get; private set; }
        
        public ReportingFilterExpressionItemDataModel(string logicalOperator, string sourceField, string operation, string value)
        {
            Operator = logicalOperator;
            SourceField = sourceField;
            Operation = operation;
            Value = value;
        }
    }

    /// <summary>
    /// A node of a filter expression tree. ExpressionItems holds this node's own conditions,
    /// Children holds nested subexpressions, and Parent lets a builder step back up a level.
    /// </summary>
    public class ReportingFilterExpressionDataModel
    {
        #region Public fields
        public string Name { get; private set; }
        public string Operation { get; private set; }
        #endregion Public fields

        #region Public members
        /// <summary>
        /// This is a public field, unlike the other members, so a caller can replace the list.
        /// AddFilterExressionItem appends to whichever list it holds at that time.
        /// </summary>
        public List<ReportingFilterExpressionItemDataModel> ExpressionItems;
        public ReportingFilterExpressionDataModel Parent { get; private set; }
        public List<ReportingFilterExpressionDataModel> Children { get; private set; }

        /// <summary>
        /// parent is null for a root node. The constructor does not add the node to the parent's
        /// Children; the caller must also call AddChild, as ReportingProxy does.
        /// </summary>
        public ReportingFilterExpressionDataModel(string name, string operation, ReportingFilterExpressionDataModel parent) 
        {
            Name = name;
            Operation = operation;
            Parent = parent;
            Children = new List<ReportingFilterExpressionDataModel>();
            ExpressionItems = new List<ReportingFilterExpressionItemDataModel>();
        }

        /// <summary>
        /// Does not set child.Parent, which is fixed at construction. Keeping the two links
        /// consistent is up to the caller.
        /// </summary>
        public void AddChild(ReportingFilterExpressionDataModel child) 
        {
            Children.Add(child);
        }

        public void AddFilterExressionItem(ReportingFilterExpressionItemDataModel model) 
        {
            ExpressionItems.Add(model);
        }
        #endregion Public members
    }

    #endregion

    #region Custom Mapping Rules Models

    /// <summary>
    /// One attribute of a mapping rule, stored as four strings taken as given.
    /// </summary>
    public class ReportingMappingRuleAttributeDataModel
    {
        public string AttrPath { get; private set; }
        public string AttrType { get; private set; }
        public string AttrName { get; private set; }
        public string AttrValue { get; private set; }

        public ReportingMappingRuleAttributeDataModel(string attrPath, string attrType, string attrName, string attrValue)
        {
            AttrPath = attrPath;
            AttrType = attrType;
            AttrName = attrName;
            AttrValue = attrValue;
        }

    }
    
    /// <summary>
    /// One mapping item recorded for a position: path, type, name and value, kept as the strings
    /// given.
    /// </summary>
    public class ReportingMappingRuleDataModel
    {
        public string RulePath { get; private set; }
        public string RuleType { get; private set; }
        public string RuleName { get; private set; }
        public string RuleValue { get; private set; }

        public ReportingMappingRuleDataModel(string rulePath, string ruleType, string ruleName, string ruleValue)
        {
            RulePath = rulePath;
            RuleType = ruleType;
            RuleName = ruleName;
            RuleValue = ruleValue;
        }
    }
    
    /// <summary>
    /// A post-process rule. ReportingProxy stores these both per position and per state layer.
    /// </summary>
    public class ReportingPostProcessDataModel
    {
        public string PostProcessRuleType { get; private set; }
        public string ParentNode { get; private set; }
        public string ConditionNode { get; private set; }
        public string ConditionValue { get; private set; }
        public string Expression { get; private set; }

        public ReportingPostProcessDataModel(string postProcessRuleType, string parentNode, string conditionNode, string conditionValue, string expression)
        {
            PostProcessRuleType = postProcessRuleType;
            ParentNode = parentNode;
            ConditionNode = conditionNode;
            ConditionValue = conditionValue;
            Expression = expression;
        }
    }

    #endregion Custom Mapping Rules Models

    #region WorkingPosition Related Model

    /// <summary>
    /// Everything collected for one working position. ReportingProxy passes the position name as
    /// modelType and the position description as ruleName.
    /// </summary>
    public class ReportingPositionDataModel
    {
        #region Public members
        public string ModelType { get; private set; }
        public string RuleName { get; private set; }
        /// <summary>
        /// Null until SetPositionFilterModel is called. It stays null for a position with no filter
        /// expression.
        /// </summary>
        public ReportingFilterExpressionDataModel PositionFilterModel { get; private set; }
        public List<ReportingMappingRuleDataModel> MappingRuleItems { get; private set; }
        public List<ReportingPostProcessDataModel> PostProcessRules { get; private set; }

        public ReportingPositionDataModel(string modelType, string ruleName)
        {
            ModelType = modelType;
            RuleName = ruleName;
            MappingRuleItems = new List<ReportingMappingRuleDataModel>();
            PostProcessRules = new List<ReportingPostProcessDataModel>();
        }

        public void SetPositionFilterModel(ReportingFilterExpressionDataModel model) 
        {
            PositionFilterModel = model;
        }

        public void AddMappingRuleItem(ReportingMappingRuleDataModel item) 
        {
            MappingRuleItems.Add(item);
        }

        public void AddPostProcessRule(ReportingPostProcessDataModel item)
        {
            PostProcessRules.Add(item);
        }
        #endregion Public members
    }

    #endregion

    #region Global Custom bucket Model
    public class GlobalCustomBucketDataModel
    {
        public string BucketKeyPath { get; private set; }
        public string BucketKeyType { get; private set; }
        public string BucketKey { get; private set; }
        public string BucketValuePath { get; private set; }
        public string BucketValueType { get; private set; }
        public string BucketValue { get; private set; }

        #region Public members
        public GlobalCustomBucketDataModel(string bucketKeyPath, string bucketKeyType, string bucketKey, 
            string bucketValuePath, string bucketValueType, string bucketValue)
        {
            BucketKeyPath = bucketKeyPath;
            BucketKeyType = bucketKeyType;
            BucketKey = bucketKey;
            BucketValuePath = bucketValuePath;
            BucketValueType = bucketValueType;
            BucketValue = bucketValue;
        }
        #endregion Public members
    }
    #endregion Global Custom bucket Model

    #region LookUp Rule Description Model

    /// <summary>
    /// Describes a lookup rule. The second constructor copies the same five values out of a
    /// LookUpRules data row.
    /// </summary>
    public class LookUpRuleDescription
    {
        public string Source { get; set; }

        public string BindingColumnName { get; set; }

        public string LookUpKey { get; set; }

        public string LookUpValue { get; set; }

        public string ColumnNameToAdd { get; set; }

        public LookUpRuleDescription(string source, string bindingColumnName, string lookUpKey,
            string lookUpValue, string columnNameToAdd)
        {
            Source = source;
            BindingColumnName = bindingColumnName;
            LookUpKey = lookUpKey;
            LookUpValue = lookUpValue;
            ColumnNameToAdd = columnNameToAdd;
        }

        public LookUpRuleDescription(RSTranslatorControllerStateDO.LookUpRulesRow row)
        {
            Source = row.LookUpSource;
            BindingColumnName = row.DataSourceBindingColumnName;
            LookUpKey = row.LookUpKey;
            LookUpValue = row.LookUpValue;
            ColumnNameToAdd = row.ColumnNameToAdd;
        }
    }

    /// <summary>
    /// Treats two lookup rules as equal only when they add the same column. Rules with different
    /// sources but an equal ColumnNameToAdd therefore count as duplicates, for example in a
    /// HashSet.
    /// </summary>
    internal class LookUpRuleDescriptionComparer : IEqualityComparer<LookUpRuleDescription>
    {
        public bool Equals(LookUpRuleDescription o1, LookUpRuleDescription o2)
        {
            // if both are null, return true
            if (o2 == null && o1 == null) 
                return true;


            // if one of is null it means they are not equal
            if ((o1 == null) | (o2 == null))
                return false;

            // two lookup rule descriptions are equal when they add the same column
            if (o1.ColumnNameToAdd == o2.ColumnNameToAdd) 
                return true;
            else
                return false;
        }

        /// <summary>
        /// Hashes only ColumnNameToAdd, which matches Equals, so equal rules always share a hash
        /// code.
        /// </summary>
        public int GetHashCode(LookUpRuleDescription ruleDescr)
        {
            return ruleDescr.ColumnNameToAdd.GetHashCode();
        }
    }

    #endregion LookUp Rule Description Model

    #region InputColumn usage Model

    /// <summary>
    /// Records one place where an input column is used: calculated field, lookup rule, working
    /// position, mapping tree item or filter expression, plus two counts.
    /// </summary>
    public class ColumnUsageDataModel
    {
        public string ColumnName { get; set; }

        public string CalculatedFieldDescription { get; set; }

        public string CalculatedFieldValue { get; set; }

        public string WorkingPositionDescription { get; set; }

        public string MappingTreeItem { get; set; }

        public LookUpRuleDescription LookUpRuleDescription { get; set; }
        
        public string FilterExpression { get; set; }

        public int TreeItemCount { get; set; }

        public int FilterExpressionCount { get; set; }

        public ColumnUsageDataModel(string columnName, string calculatedFieldDescription, string calculatedFieldValue, 
                                    LookUpRuleDescription lookUpRuleDescription, string workingPositionDescription, 
                                    string mappingTreeItem, string filterExpression, int treeItemCount, int filterExpressionCount)
        {
            ColumnName = columnName;
            CalculatedFieldDescription = calculatedFieldDescription;
            CalculatedFieldValue = calculatedFieldValue;
            WorkingPositionDescription = workingPositionDescription;
            MappingTreeItem = mappingTreeItem;
            LookUpRuleDescription = lookUpRuleDescription;
            FilterExpression = filterExpression;
            TreeItemCount = treeItemCount;
            FilterExpressionCount = filterExpressionCount;
        }
    }

    #endregion InputColumn usage Model

    #region Reporting layer Models
    /// <summary>
    /// The root of a report's data. The dictionary is stored as the reference passed in, so
    /// anything ReportingProxy later adds to a layer model is visible through the caller's
    /// dictionary too.
    /// </summary>
    public class ReportingDataModel
    {
        public string ProjectFile { get; private set; }
        public DateTime ProjectFileDateTime { get; private set; }
        public Dictionary<StateLayers.StateLayer, StateLayerReportingDataModel> LayersReportingDataModels { get; private set; }
        
        public ReportingDataModel(string projectFile, 
                                    DateTime projectFileDateTime, 
                                    Dictionary<StateLayers.StateLayer, StateLayerReportingDataModel> layersDataModels)
        {
            ProjectFile = projectFile;
            ProjectFileDateTime = projectFileDateTime;
            LayersReportingDataModels = layersDataModels;
        }
    }

    /// <summary>
    /// The data collected for one state layer: positions, global filter, custom buckets,
    /// layer-level post-process rules and column usage.
    /// </summary>
    public class StateLayerReportingDataModel
    {
        #region Public members
        public string SourceFile { get; set; }
        public DateTime SourceFileDateTime { get; set; }
        public List<ReportingPositionDataModel> Positions { get; private set; }
        public ReportingFilterExpressionDataModel GlobalPositionFilter { get; private set; }
        /// <summary>
        /// Keyed by BucketValue, not BucketKey. AddGlobalCustomBucket controls what goes in.
        /// </summary>
        public Dictionary<string, GlobalCustomBucketDataModel> GlobalCustomBuckets { get; private set; }
        public List<ReportingPostProcessDataModel> PostProcessRules { get; private set; }
        /// <summary>
        /// A public field, appended to through AddColumnUsage.
        /// </summary>
        public List<ColumnUsageDataModel> ColumnUsageData;

        public StateLayerReportingDataModel(string sourceFile, DateTime sourceFileDateTime)
        {
            SourceFile = sourceFile;
            SourceFileDateTime = sourceFileDateTime;
            Positions = new List<ReportingPositionDataModel>();
            GlobalCustomBuckets = new Dictionary<string, GlobalCustomBucketDataModel>();
            ColumnUsageData = new List<ColumnUsageDataModel>();
            // Stays null until ReportingProxy finishes a position in this layer.
            GlobalPositionFilter = null;
            PostProcessRules = new List<ReportingPostProcessDataModel>();
        }

        public void AddPosition(ReportingPositionDataModel model) 
        {
            Positions.Add(model);
        }

        /// <summary>
        /// Skips a null BucketValue and keeps only the first model for each value. For example,
        /// adding two buckets whose value is "X" keeps the first and silently drops the second,
        /// with no exception.
        /// </summary>
        public void AddGlobalCustomBucket(GlobalCustomBucketDataModel model) 
        {
            if (model.BucketValue != null && GlobalCustomBuckets.ContainsKey(model.BucketValue) == false)
                GlobalCustomBuckets.Add(model.BucketValue, model);
        }

        /// <summary>
        /// Overwrites the previous filter. ReportingProxy calls this at every position finish, so
        /// the value set at the last one remains.
        /// </summary>
        public void SetGlobalPositionFilter(ReportingFilterExpressionDataModel globalPositionsFilter) 
        {
            GlobalPositionFilter = globalPositionsFilter;
        }

        /// <summary>
        /// Appends every entry of the list in order. A null list makes AddRange throw
        /// ArgumentNullException.
        /// </summary>
        public void AddColumnUsage(List<ColumnUsageDataModel> modelsReferedToInputColumn)
        {
            ColumnUsageData.AddRange(modelsReferedToInputColumn);
        }

        public void AddPostProcessRule(ReportingPostProcessDataModel item)
        {
            PostProcessRules.Add(item);
        }

        #endregion Public members
    }

    #endregion Reporting layer Models

    /// <summary>
    /// Turns report generation events into a ReportingDataModel. It keeps cursors for the position
    /// and filter expressions currently being built, so the events must arrive in a matching nested
    /// order.
    /// </summary>
    public class ReportingProxy
    {
        #region Private members
        /// <summary>
        /// The position that events are currently collected into. It is null between
        /// OnNewPositionFinished and the next OnNewPositionStarted.
        /// </summary>
        private ReportingPositionDataModel currentPosition;
        /// <summary>
        /// Points at the filter node currently open for the position. It walks down on each start
        /// and back up on each finish.
        /// </summary>
        private ReportingFilterExpressionDataModel currentPositionFilter;
        /// <summary>
        /// Like currentPositionFilter, but for the global filter. Only OnGenerationStarted resets
        /// it, so it survives across positions.
        /// </summary>
        private ReportingFilterExpressionDataModel globalPositionFilter;
        #endregion Private members

        #region Public fields

        public ReportingDataModel ReportingModel { get; private set; }
        #endregion Public fields

        #region Public methods
        #region On Report related methods
        /// <summary>
        /// Must be called before other events. Every StateLayer later passed to this proxy needs an
        /// entry in layersDataModels, because the indexer throws KeyNotFoundException for a missing
        /// key. Resetting the cursors keeps leftovers from an earlier run out of the new model.
        /// </summary>
        public void OnGenerationStarted(string projectFileName, DateTime projectFileDateTime, Dictionary<StateLayer, StateLayerReportingDataModel> layersDataModels)
        {
            ReportingModel = new ReportingDataModel(projectFileName, projectFileDateTime, layersDataModels);
            currentPosition = null;
            currentPositionFilter = null;
            globalPositionFilter = null;
        }

        public void OnGenerationFinished()
        {
        }

        #endregion On Report related methods

        #region On Position Change related methods
        /// <summary>
        /// Replaces any position still open without saving it; only OnNewPositionFinished stores a
        /// position.
        /// </summary>
        public void OnNewPositionStarted(string positionName, string positionDescription) 
        {
            currentPosition = new ReportingPositionDataModel(positionName, positionDescription);
        }

        /// <summary>
        /// Saves the position into the given layer and copies the current global filter onto that
        /// layer. Without a model or an open position nothing is stored, but the cursors are
        /// cleared either way.
        /// </summary>
        public void OnNewPositionFinished(StateLayers.StateLayer stateLayer) 
        {
            if (ReportingModel != null && currentPosition != null) 
            {
                ReportingModel.LayersReportingDataModels[stateLayer].AddPosition(currentPosition);
                ReportingModel.LayersReportingDataModels[stateLayer].SetGlobalPositionFilter(globalPositionFilter);
            }

            currentPosition = null;
            currentPositionFilter = null;
        }
        #endregion On Position Change related methods

        #region On Mapping Rule changed methods

        /// <summary>
        /// Ignored when no position is open.
        /// </summary>
        internal void OnMappingItemAdded(string mappingPath, string mappingType, string mappingName, string mappingValue)
        {
            if (currentPosition != null)
                currentPosition.AddMappingRuleItem(new ReportingMappingRuleDataModel(mappingPath, mappingType, mappingName, mappingValue));
        }

        internal void OnPostProcessRuleAdded(string postProcessRuleType, string parentNode, string conditionNode, string conditionValue, string expression)
        {
            if (currentPosition == null)
                return;

            currentPosition.AddPostProcessRule(new ReportingPostProcessDataModel(postProcessRuleType, parentNode, conditionNode, conditionValue, expression));
        }
        #endregion On Mapping Rule changed methods

        #region On Custom Bucket related methods

        /// <summary>
        /// Does nothing. Buckets are recorded only through OnCustomBucketAdded.
        /// </summary>
        internal void OnCustomBucketStarted(string customBucketName)
        {
            return;
        }

        /// <summary>
        /// The bucket is keyed by valueRepresentation, which becomes BucketValue. A duplicate or
        /// null value is dropped by AddGlobalCustomBucket.
        /// </summary>
        internal void OnCustomBucketAdded(StateLayers.StateLayer stateLayer, string customBucketKeyPath, string keyMappingType, string keyRepresentation, 
            string customBucketValuePath, string valueMappingType, string valueRepresentation)
        {
            if (ReportingModel == null)
                return;

            ReportingModel.LayersReportingDataModels[stateLayer].AddGlobalCustomBucket(new GlobalCustomBucketDataModel(customBucketKeyPath, keyMappingType, keyRepresentation, customBucketValuePath, valueMappingType, valueRepresentation)); 
        }

        internal void OnCustomBucketFinished()
        {
            return;
        }
        #endregion On Custom Bucket related methods

        #region On Filter Expression related methods
        /// <summary>
        /// Opens a node under the current one. Trace: Started A gives root A with the cursor on A;
        /// Started B makes B a child of A with the cursor on B; Finished moves back to A; Started C
        /// makes C a child of A; Finished returns to A; the final Finished leaves A in place, since
        /// it has no parent.
        /// </summary>
        internal void OnFilterExpressionStarted(string expressionName, string expressionOperation)
        {
            ReportingFilterExpressionDataModel parentExpression = currentPositionFilter;
            currentPositionFilter =  new ReportingFilterExpressionDataModel(expressionName, expressionOperation, parentExpression);
            if (parentExpression != null)
                parentExpression.AddChild(currentPositionFilter);
        }

        /// <summary>
        /// Must follow OnFilterExpressionStarted. Otherwise currentPositionFilter is null and the
        /// call throws NullReferenceException.
        /// </summary>
        internal void OnFilterExpressionItemAdded(string logicalOperator, string fieldName, string filterOperation, string filterValue)
        {
            currentPositionFilter.AddFilterExressionItem(new ReportingFilterExpressionItemDataModel(logicalOperator, fieldName, filterOperation, filterValue)); 
        }

        /// <summary>
        /// The cursor stays on the root, so OnFilterExpressionGenerated receives the whole tree
        /// rather than a leaf.
        /// </summary>
        internal void OnFilterExpressionFinished()
        {
            // set to upper level expression
            if (currentPositionFilter != null && currentPositionFilter.Parent != null)
                currentPositionFilter = currentPositionFilter.Parent;
        }

        /// <summary>
        /// Hands the finished tree to the open position and clears the cursor. With no open
        /// position the tree stays as the cursor, and a following Started nests under it.
        /// </summary>
        internal void OnFilterExpressionGenerated()
        {
            if (currentPosition != null) 
            {
                currentPosition.SetPositionFilterModel(currentPositionFilter);
                currentPositionFilter = null;
            }
        }

        /// <summary>
        /// Works like OnFilterExpressionStarted, but on the global cursor. Since the root stays as
        /// the cursor after its finish, a later Started in the same run becomes a child of that
        /// root.
        /// </summary>
        internal void OnGlobalFilterExpressionStarted(string expressionName, string expressionOperation)
        {
            ReportingFilterExpressionDataModel parentExpression = globalPositionFilter;
            globalPositionFilter = new ReportingFilterExpressionDataModel(expressionName, expressionOperation, parentExpression);
            if (parentExpression != null)
                parentExpression.AddChild(globalPositionFilter);

        }

        /// <summary>
        /// Needs an open global expression. With a null globalPositionFilter it throws
        /// NullReferenceException.
        /// </summary>
        internal void OnGlobalFilterExpressionItemAdded(string logicalOperator, string fieldName, string filterOperation, string filterValue)
        {
            globalPositionFilter.AddFilterExressionItem(new ReportingFilterExpressionItemDataModel(logicalOperator, fieldName, filterOperation, filterValue));
        }

        internal void OnGlobalFilterExpressionFinished()
        {
            if (globalPositionFilter != null && globalPositionFilter.Parent != null)
                globalPositionFilter = globalPositionFilter.Parent;
        }
        #endregion On Filter Expression related methods

        #region On ColumnUsage related method
        /// <summary>
        /// Adds the column usage records to the layer's list. Nothing happens before
        /// OnGenerationStarted.
        /// </summary>
        internal void OnUsedColumnAdded(StateLayer stateLayer, List<ColumnUsageDataModel> modelsReferedToInputColumn)
        {
            if (ReportingModel != null)
                ReportingModel.LayersReportingDataModels[stateLayer].AddColumnUsage(modelsReferedToInputColumn);
        }

        #endregion On ColumnUsage related method

        /// <summary>
        /// Stores the rule at layer level, in the layer's PostProcessRules, not on the open
        /// position, so it does not depend on a position being open.
        /// </summary>
        internal void OnGlobalCustomBucketPostProcessRuleAdded(StateLayer stateLayer, string postProcessRuleType, string parentNode, string conditionNode, string conditionValue, string expression)
        {
            if (ReportingModel == null)
                return;

            ReportingModel.LayersReportingDataModels[stateLayer].AddPostProcessRule(new ReportingPostProcessDataModel(postProcessRuleType, parentNode, conditionNode, conditionValue, expression));
        }

        #endregion Public controller methods
    }
}
