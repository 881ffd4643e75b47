/*
 * Post-process rules attached to mapping tree items and to global custom buckets are kept in a
 * StateLayer as rule rows, which the owning rows reference by ID fields. A custom bucket row has
 * three ID slots: dimension, value and name. The public update methods choose add, update or
 * delete from whether the owner already holds an ID and whether a rule is given. The add, update
 * and delete steps for items and buckets call ControllerState.NotifyPostProcessRulesChanged after
 * changing the store. GeneratePostProcessNode turns the stored rules into XML, and a static
 * registry maps XML type names to rule classes for loading.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SOLRETOR.Business;
using SOLRETOR.Data.Enums;
using static SOLRETOR.Data.RSTranslatorControllerStateDO;
using System.Xml;
using System.Data;
using SOLRETOR.Data;
using SOLRETOR.Business.StateLayers;
using SOLRETOR.Common.Helpers;
using SOLRETOR.Common.DataReader;

namespace SOLRETOR.Business
{
	public class PostProcessRulesManager
	{
		#region Constants

		/// <summary>
		/// Holdings paths carry the "holdingList/holding/" prefix that the securities paths below
		/// lack; GetCustomBucketXSLTPath picks the set by the layer type.
		/// </summary>
		private const string HOLDINGS_CUSTOM_BUCKET_DIMENSION_PATH = "holdingList/holding/customBucketList/customBucket/customDimensionName";
		private const string HOLDINGS_CUSTOM_BUCKET_VALUE_PATH = "holdingList/holding/customBucketList/customBucket/customBucketValue";
		private const string HOLDINGS_CUSTOM_BUCKET_NAME_PATH = "holdingList/holding/customBucketList/customBucket";

		private const string SECURITIES_CUSTOM_BUCKET_DIMENSION_PATH = "customBucketList/customBucket/customDimensionName";
		private const string SECURITIES_CUSTOM_BUCKET_VALUE_PATH = "customBucketList/customBucket/customBucketValue";
		private const string SECURITIES_CUSTOM_BUCKET_NAME_PATH = "customBucketList/customBucket";

		private const string POST_PROCESS_RULES_SCHEME = "postProcessRulesScheme";
		private const string POST_PROCESS_RULES = "postProcessRules";
		private const string POSTOSITION_TYPE = "positionType";
		/// <summary>
		/// {0} is the condition node after RelativePathHelper.CutWasteXSLTPathPrefix has been
		/// applied to it.
		/// </summary>
		private const string REMOVE_IF_EMPTY_POST_PROCESS_PATERN = "(Post-process: REMOVE if node \"{0}\" is empty)";
		/// <summary>
		/// {0} is the expression and {1} is the ExpressionResult enum name, for example
		/// "SumExcluded".
		/// </summary>
		private const string EXPRESSION_POST_PROCESS_PATERN = "(Post-process: REMOVE if expression \"{0}\" is \"{1}\")";

		public const string POST_PROCESS_RULE_ID = "postProcessRuleID";
		#endregion

		#region  Fields

		/// <summary>
		/// Filled once by the static constructor and shared by all instances.
		/// </summary>
		private static List<Type> postProcessRuleTypes;
		private static Dictionary<string, Type> postProcessRuleNameDictionary;

		#endregion

		#region  Properties

		public StateLayer StateLayer { get; private set; }
		public RSTranslatorControllerState ControllerState { get; private set; }

		#endregion

		#region  Construction & Finalization

		public PostProcessRulesManager(StateLayer stateLayer, RSTranslatorControllerState controllerState)
		{
			StateLayer = stateLayer;
			ControllerState = controllerState;
		}

		/// <summary>
		/// Each registered class is keyed by the name in its XmlType attribute, for example
		/// ExpressionPostProcessRule under "expressionRule". Two classes with the same name would
		/// leave only the later one, because indexer assignment overwrites.
		/// </summary>
		static PostProcessRulesManager()
		{
			postProcessRuleTypes = new List<Type> { typeof(ReduceIfEmptyPostProcessRule), typeof(ExpressionPostProcessRule)};
			postProcessRuleNameDictionary = new Dictionary<string, Type>();
			postProcessRuleTypes.ForEach(ruleType => postProcessRuleNameDictionary[ruleType.GetAttributeValue<System.Xml.Serialization.XmlTypeAttribute, string>(dna => dna.TypeName)] = ruleType );
		}
		#endregion

		#region  Public Methods

		/// <summary>
		/// A name that is not registered throws KeyNotFoundException.
		/// </summary>
		public static Type GetPostProcessRuleTypeByXMLName(string xmlNodeName)
		{
			return postProcessRuleNameDictionary[xmlNodeName];
		}

		/// <summary>
		/// The root element is named by POST_PROCESS_RULES. Rules from every global custom bucket
		/// are appended first, then the rules of this position's mapping items that have a rule ID,
		/// in query order.
		/// </summary>
		public XmlElement GeneratePostProcessNode(XmlDocument xmlDocument, int workingPositionID)
		{
			XmlElement postProcessRulesSchemeElement = xmlDocument.CreateElement(POST_PROCESS_RULES);
			WorkingPositionsRow selectedPosition = StateLayer.GetPositionByID(workingPositionID);
			GetGlobalCustomBucketsRulesToMerge().ForEach(o => postProcessRulesSchemeElement.AppendChild(o.GeneratePostProcessNode(xmlDocument)));
			var query = StateLayer.GetMappingTreeItemsByPositionID(selectedPosition.ID).Where(o => !o.IsPostProcessRuleIDNull());
			// Count enumerates the query, and the foreach below enumerates it again. With no
			// mapping rules, the element holds only the custom bucket rules.
			if( query.Count() == 0 )
				return postProcessRulesSchemeElement;
			foreach (MappingTreeItemsRow line in query)
			{

				// Null when the referenced rule row no longer exists, in which case that item is
				// skipped.
				PostProcessRule rule = GetPostProcessRuleByID(line.PostProcessRuleID);
				if (rule != null)
				{
					// The rule built from the row has no ID set, so the mapping item's ID is
					// copied onto it before the node is generated.
					rule.ID = line.PostProcessRuleID;
					postProcessRulesSchemeElement.AppendChild(rule.GeneratePostProcessNode(xmlDocument));
				}
			}

			return postProcessRulesSchemeElement;
		}

		

		/// <summary>
		/// The lookup is told not to throw, so a missing row yields null. The row's integer
		/// RuleType selects the concrete class, and an unknown type throws NotImplementedException.
		/// The returned rule's ID is not set.
		/// </summary>
		public PostProcessRule GetPostProcessRuleByID(int id)
		{
			PostProcessRulesRow row = StateLayer.GetPostProcessRuleRowByID(id, false);
			if (null == row)
				return null;

			PostProcessRule rule = null;
			if ((int)PostProcessRuleType.ReduceIfEmpty == row.RuleType)
				rule = new ReduceIfEmptyPostProcessRule(row.ParentNode, row.ConditionNode, row.ConditionValue);
			else if ((int)PostProcessRuleType.Expression == row.RuleType)
				rule = new ExpressionPostProcessRule(row.ParentNode, row.Expression, (PostProcessExpressionRuleResult)row.ExpressionResult);
			else
				throw new NotImplementedException();
			return rule;
		}

		/// <summary>
		/// Decision table: with no ID, the rule is added (nothing happens if it is null). With an
		/// ID and a rule, the stored rule is updated. With an ID and a null rule, the stored rule
		/// is deleted, and a missing rule row then throws.
		/// </summary>
		public void UpdatePostProcessRuleForMappingRow(SOLRETOR.Data.RSTranslatorControllerStateDO.MappingTreeItemsRow selectedRow, PostProcessRule postProcessRule, bool rememberUndoRedoSate)
		{
			if (selectedRow.IsPostProcessRuleIDNull())
				AddPostProcessRuleForMappingTreeItemRow(selectedRow, postProcessRule, rememberUndoRedoSate);
			else if (postProcessRule != null)
				UpdateExistingPostProcessRuleForMappingRow(selectedRow, postProcessRule, rememberUndoRedoSate);
			else
				DeleteExistingPostProcessRuleForMappingRow(selectedRow, rememberUndoRedoSate, true);
		}

		/// <summary>
		/// Same decision table as for mapping rows, applied to the single ID slot that nodeType
		/// selects.
		/// </summary>
		public void UpdatePostProcessRuleForCustomBucket(SOLRETOR.Data.RSTranslatorControllerStateDO.GlobalCustomBucketsRow selectedRow, PostProcessRule postProcessRule, bool rememberUndoRedoSate, CustomBucketNodeType nodeType)
		{
			if (IsCustomBucketIDNull(selectedRow, nodeType))
				AddPostProcessRuleForCustomBucket(selectedRow, postProcessRule, rememberUndoRedoSate, nodeType);
			else if (postProcessRule != null)
				UpdateExistingPostProcessRuleCustomBucket(selectedRow, postProcessRule, rememberUndoRedoSate, nodeType);
			else
				DeleteExistingPostProcessRuleForCustomBucket(selectedRow, rememberUndoRedoSate, true, nodeType);
		}

		public void DuplicateTreeItemPostProcessRule(SOLRETOR.Data.RSTranslatorControllerStateDO.MappingTreeItemsRow originalTreeItem, SOLRETOR.Data.RSTranslatorControllerStateDO.MappingTreeItemsRow newTreeItem, bool rememberUndoRedoSate)

		{
			if (originalTreeItem.IsPostProcessRuleIDNull())
				return;
			// The undo snapshot is taken before the copy, so undo returns to the state without the
			// duplicated rule.
			if (rememberUndoRedoSate)
				ControllerState.RememberCurrentUndoRedoState(StateLayer);
			newTreeItem.PostProcessRuleID = StateLayer.DuplicatePostProcessRule(originalTreeItem.PostProcessRuleID);
			ControllerState.NotifyPostProcessRulesChanged();
		}

		/// <summary>
		/// Passes false for throwExceptionIfAbsent, so a missing rule row makes this a no-op, and
		/// the item's ID is left as it was.
		/// </summary>
		public void DeletePostProcessRuleFromMappingRow(SOLRETOR.Data.RSTranslatorControllerStateDO.MappingTreeItemsRow selectedRow, bool rememberUndoRedoSate)
		{
			if (!selectedRow.IsPostProcessRuleIDNull())
				DeleteExistingPostProcessRuleForMappingRow(selectedRow, rememberUndoRedoSate, false);
		}


		/// <summary>
		/// Each of the three slots is checked and deleted independently, so one call can notify up
		/// to three times.
		/// </summary>
		public void DeletePostProcessRuleFromCustomBucket(SOLRETOR.Data.RSTranslatorControllerStateDO.GlobalCustomBucketsRow selectedRow, bool rememberUndoRedoSate)
		{
			if (!selectedRow.IsCustomDimensionPostProcessRuleIDNull())
				DeleteExistingPostProcessRuleForCustomBucket(selectedRow, rememberUndoRedoSate, false, CustomBucketNodeType.CustomBucketDimension);
			if (!selectedRow.IsCustomBucketValuePostProcessRuleIDNull())
				DeleteExistingPostProcessRuleForCustomBucket(selectedRow, rememberUndoRedoSate, false, CustomBucketNodeType.CustomBucketValue);
			if (!selectedRow.IsCustomBucketNamePostProcessRuleIDNull())
				DeleteExistingPostProcessRuleForCustomBucket(selectedRow, rememberUndoRedoSate, false, CustomBucketNodeType.CustomBucketName);
		}

		/// <summary>
		/// Removes only the rule row. Owner IDs that point at it are not cleared, and
		/// NotifyPostProcessRulesChanged is not called here.
		/// </summary>
		public void DeletePostProcessRuleByID(int postprocessRuleID, bool rememberUndoRedoState = false)
		{
			PostProcessRulesRow ruleRow = StateLayer.GetPostProcessRuleRowByID(postprocessRuleID, false);
			if (null == ruleRow)
				return;
			StateLayer.DeleteExistingPostProcessRule(ruleRow, rememberUndoRedoState);
		}

		/// <summary>
		/// Returns null when the chosen slot is empty or its rule row is missing, and throws for an
		/// unknown node type.
		/// </summary>
		public PostProcessRule GetCustomBucketPostProcessRule(SOLRETOR.Data.RSTranslatorControllerStateDO.GlobalCustomBucketsRow selectedRow, CustomBucketNodeType nodeType)
		{
			switch (nodeType)
			{
				case CustomBucketNodeType.CustomBucketDimension:
					if (!selectedRow.IsCustomDimensionPostProcessRuleIDNull())
					{
						return GetPostProcessRuleByID(selectedRow.CustomDimensionPostProcessRuleID);
					}
					break;
				case CustomBucketNodeType.CustomBucketValue:
					if (!selectedRow.IsCustomBucketValuePostProcessRuleIDNull())
					{
						return GetPostProcessRuleByID(selectedRow.CustomBucketValuePostProcessRuleID);
					}
					break;
				case CustomBucketNodeType.CustomBucketName:
					if (!selectedRow.IsCustomBucketNamePostProcessRuleIDNull())
					{
						return GetPostProcessRuleByID(selectedRow.CustomBucketNamePostProcessRuleID);
					}
					break;
				default:
					throw new NotImplementedException();
			}
			return null;
		}

		/// <summary>
		/// Example: a Holdings layer with CustomBucketValue yields
		/// HOLDINGS_CUSTOM_BUCKET_VALUE_PATH. Every other layer type falls into the securities
		/// branch.
		/// </summary>
		public string GetCustomBucketXSLTPath(CustomBucketNodeType nodeType)
		{
			string xsltPath = string.Empty;
			if (StateLayer.LayerType == LayerType.Holdings)
			{
				switch (nodeType)
				{
					case CustomBucketNodeType.CustomBucketDimension:
						xsltPath = HOLDINGS_CUSTOM_BUCKET_DIMENSION_PATH;
						break;
					case CustomBucketNodeType.CustomBucketValue:
						xsltPath = HOLDINGS_CUSTOM_BUCKET_VALUE_PATH;
						break;
					case CustomBucketNodeType.CustomBucketName:
						xsltPath = HOLDINGS_CUSTOM_BUCKET_NAME_PATH;
						break;
					default:
						throw new NotImplementedException();
				}
			}
			else
			{
				switch (nodeType)
				{
					case CustomBucketNodeType.CustomBucketDimension:
						xsltPath = SECURITIES_CUSTOM_BUCKET_DIMENSION_PATH;
						break;
					case CustomBucketNodeType.CustomBucketValue:
						xsltPath = SECURITIES_CUSTOM_BUCKET_VALUE_PATH;
						break;
					case CustomBucketNodeType.CustomBucketName:
						xsltPath = SECURITIES_CUSTOM_BUCKET_NAME_PATH;
						break;
					default:
						throw new NotImplementedException();
				}
			}
			return xsltPath;
		}

		/// <summary>
		/// The as-casts rely on RuleType matching the concrete class. Example: expression "Amount
		/// &gt; 0" with SumExcluded yields: (Post-process: REMOVE if expression "Amount &gt; 0" is
		/// "SumExcluded"). Rule types other than the two handled throw NotImplementedException.
		/// </summary>
		public string GetPostProcessTextPresentation(PostProcessRule rule, string xsltPath)
		{
			if (rule.RuleType == PostProcessRuleType.ReduceIfEmpty)
			{
				string cuttedConditionNode = RelativePathHelper.CutWasteXSLTPathPrefix((rule as ReduceIfEmptyPostProcessRule).ConditionNode, xsltPath);
				return String.Format(REMOVE_IF_EMPTY_POST_PROCESS_PATERN, cuttedConditionNode);
			}
			if (rule.RuleType == PostProcessRuleType.Expression)
			{
				ExpressionPostProcessRule expressionRule = rule as ExpressionPostProcessRule;
				return String.Format(EXPRESSION_POST_PROCESS_PATERN, expressionRule.Expression, expressionRule.ExpressionResult);
			}
			
			throw new NotImplementedException();
			
		}

		/// <summary>
		/// Formats custom-bucket rules exactly as GetPostProcessTextPresentation does, with the
		/// same two rule types and the same exception for others.
		/// </summary>
		public string GetPostProcessTextPresentationForCustomBuckets(PostProcessRule rule, string xsltPath)
		{
			if (rule.RuleType == PostProcessRuleType.ReduceIfEmpty)
			{
				string cuttedConditionNode = RelativePathHelper.CutWasteXSLTPathPrefix((rule as ReduceIfEmptyPostProcessRule).ConditionNode, xsltPath);
				return String.Format(REMOVE_IF_EMPTY_POST_PROCESS_PATERN, cuttedConditionNode);
			}
			if (rule.RuleType == PostProcessRuleType.Expression)
			{
				ExpressionPostProcessRule expressionRule = rule as ExpressionPostProcessRule;
				return String.Format(EXPRESSION_POST_PROCESS_PATERN, expressionRule.Expression, expressionRule.ExpressionResult);
			}

			throw new NotImplementedException();

		}

		#endregion

		#region  Private Methods

		/// <summary>
		/// Maps nodeType to the null test of the matching slot column, and throws for unknown
		/// types.
		/// </summary>
		private bool IsCustomBucketIDNull(SOLRETOR.Data.RSTranslatorControllerStateDO.GlobalCustomBucketsRow selectedRow, CustomBucketNodeType nodeType)
		{
			bool isNull = false;
			switch (nodeType)
			{
				case CustomBucketNodeType.CustomBucketDimension:
					isNull = selectedRow.IsCustomDimensionPostProcessRuleIDNull();
					break;
				case CustomBucketNodeType.CustomBucketValue:
					isNull = selectedRow.IsCustomBucketValuePostProcessRuleIDNull();
					break;
				case CustomBucketNodeType.CustomBucketName:
					isNull = selectedRow.IsCustomBucketNamePostProcessRuleIDNull();
					break;
				default:
					throw new NotImplementedException();
			}
			return isNull;
		}

		/// <summary>
		/// Callers reach here only after finding the slot non-null. The rule row is removed before
		/// the slot is cleared, and if the row is missing and throwExceptionIfAbsent is false, the
		/// method returns before clearing the slot or notifying.
		/// </summary>
		private void DeleteExistingPostProcessRuleForCustomBucket(SOLRETOR.Data.RSTranslatorControllerStateDO.GlobalCustomBucketsRow selectedRow, bool rememberUndoRedoSate, bool throwExceptionIfAbsent, CustomBucketNodeType nodeType)
		{
			int id = GetPostProcessRuleIDFromCustomBucket(selectedRow, nodeType);
			PostProcessRulesRow ruleRow = StateLayer.GetPostProcessRuleRowByID(id, throwExceptionIfAbsent);
			if (null == ruleRow)
				return;
			StateLayer.DeleteExistingPostProcessRule(ruleRow, rememberUndoRedoSate);
			switch (nodeType)
			{
				case CustomBucketNodeType.CustomBucketDimension:
					selectedRow.SetCustomDimensionPostProcessRuleIDNull();
					break;
				case CustomBucketNodeType.CustomBucketValue:
					selectedRow.SetCustomBucketValuePostProcessRuleIDNull();
					break;
				case CustomBucketNodeType.CustomBucketName:
					selectedRow.SetCustomBucketNamePostProcessRuleIDNull();
					break;
				default:
					throw new NotImplementedException();
			}
			ControllerState.NotifyPostProcessRulesChanged();

		}

		/// <summary>
		/// The initial 0 is never returned, because every unmatched type throws. The chosen slot
		/// must be non-null before it is read.
		/// </summary>
		private int GetPostProcessRuleIDFromCustomBucket(SOLRETOR.Data.RSTranslatorControllerStateDO.GlobalCustomBucketsRow selectedRow, CustomBucketNodeType nodeType)
		{
			int postProcessRuleID = 0;
			switch (nodeType)
			{
				case CustomBucketNodeType.CustomBucketDimension:
					postProcessRuleID = selectedRow.CustomDimensionPostProcessRuleID;
					break;
				case CustomBucketNodeType.CustomBucketValue:
					postProcessRuleID = selectedRow.CustomBucketValuePostProcessRuleID;
					break;
				case CustomBucketNodeType.CustomBucketName:
					postProcessRuleID = selectedRow.CustomBucketNamePostProcessRuleID;
					break;
				default:
					throw new NotImplementedException();
			}
			return postProcessRuleID;
		}

		/// <summary>
		/// The stored row is found through the slot's current ID and rewritten in place, so the
		/// bucket keeps the same rule ID.
		/// </summary>
		private void UpdateExistingPostProcessRuleCustomBucket(SOLRETOR.Data.RSTranslatorControllerStateDO.GlobalCustomBucketsRow selectedRow, PostProcessRule newPostProcessRule, bool rememberUndoRedoSate, CustomBucketNodeType nodeType)
		{
			int postProcessRuleID = GetPostProcessRuleIDFromCustomBucket(selectedRow, nodeType);
			PostProcessRulesRow ruleRow = StateLayer.GetPostProcessRuleRowByID(postProcessRuleID, false);
			StateLayer.UpdateExistingPostProcessRule(ruleRow, newPostProcessRule, rememberUndoRedoSate);
			ControllerState.NotifyPostProcessRulesChanged();
		}

		/// <summary>
		/// A null rule means there is nothing to add. The working node is set to the bucket path
		/// for the current layer before storing. The ID returned by AddPostProcessRule is then
		/// written into the chosen slot.
		/// </summary>
		private void AddPostProcessRuleForCustomBucket(SOLRETOR.Data.RSTranslatorControllerStateDO.GlobalCustomBucketsRow selectedRow, PostProcessRule postProcessRule, bool rememberUndoRedoSate, CustomBucketNodeType nodeType)
		{
			if (null == postProcessRule)
				return;
			postProcessRule.WorkingNode = GetCustomBucketXSLTPath(nodeType);
			int ruleID = StateLayer.AddPostProcessRule(postProcessRule, rememberUndoRedoSate);
			switch (nodeType)
			{
				case CustomBucketNodeType.CustomBucketDimension:
					selectedRow.CustomDimensionPostProcessRuleID = ruleID;
					break;
				case CustomBucketNodeType.CustomBucketValue:
					selectedRow.CustomBucketValuePostProcessRuleID = ruleID;
					break;
				case CustomBucketNodeType.CustomBucketName:
					selectedRow.CustomBucketNamePostProcessRuleID = ruleID;
					break;
				default:
					throw new NotImplementedException();
			}

			ControllerState.NotifyPostProcessRulesChanged();
		}

		/// <summary>
		/// Same order as the bucket variant: delete the row, clear the item's ID, notify. A missing
		/// row under a false throw flag leaves everything unchanged.
		/// </summary>
		private void DeleteExistingPostProcessRuleForMappingRow(SOLRETOR.Data.RSTranslatorControllerStateDO.MappingTreeItemsRow selectedRow, bool rememberUndoRedoSate, bool throwExceptionIfAbsent)
		{
			PostProcessRulesRow ruleRow = StateLayer.GetPostProcessRuleRowByID(selectedRow.PostProcessRuleID, throwExceptionIfAbsent);
			if (null == ruleRow)
				return;
			StateLayer.DeleteExistingPostProcessRule(ruleRow, rememberUndoRedoSate);
			selectedRow.SetPostProcessRuleIDNull();
			ControllerState.NotifyPostProcessRulesChanged();
		}

		/// <summary>
		/// The item keeps its rule ID; only the stored rule's contents change.
		/// </summary>
		private void UpdateExistingPostProcessRuleForMappingRow(SOLRETOR.Data.RSTranslatorControllerStateDO.MappingTreeItemsRow selectedRow, PostProcessRule newPostProcessRule, bool rememberUndoRedoSate)
		{
			PostProcessRulesRow ruleRow = StateLayer.GetPostProcessRuleRowByID(selectedRow.PostProcessRuleID, false);
			StateLayer.UpdateExistingPostProcessRule(ruleRow, newPostProcessRule, rememberUndoRedoSate);
			ControllerState.NotifyPostProcessRulesChanged();
		}

		/// <summary>
		/// The working node is computed from the item's position and place in the mapping tree
		/// before the rule is stored, and the new ID is then recorded on the item.
		/// </summary>
		private void AddPostProcessRuleForMappingTreeItemRow(SOLRETOR.Data.RSTranslatorControllerStateDO.MappingTreeItemsRow selectedRow, PostProcessRule postProcessRule, bool rememberUndoRedoSate)
		{
			if (null == postProcessRule)
				return;
			string selectedRowPath = StateLayer.GetXSLTPathToMappingTreeItemRow(selectedRow.WorkingPositionID, selectedRow);
			postProcessRule.WorkingNode = selectedRowPath;
			int ruleID = StateLayer.AddPostProcessRule(postProcessRule, rememberUndoRedoSate);
			selectedRow.PostProcessRuleID = ruleID;
			ControllerState.NotifyPostProcessRulesChanged();
		}

		/// <summary>
		/// Only buckets with at least one slot set are visited. Within each bucket the order is
		/// dimension, value, name, and each rule gets its slot's ID copied onto it.
		/// </summary>
		private List<PostProcessRule> GetGlobalCustomBucketsRulesToMerge()
		{
			List<PostProcessRule> result = new List<PostProcessRule>();

			foreach( GlobalCustomBucketsRow row in StateLayer.GetCustomBuckets().Where( bucket => !bucket.IsCustomDimensionPostProcessRuleIDNull() || 
				!bucket.IsCustomBucketValuePostProcessRuleIDNull() || !bucket.IsCustomBucketNamePostProcessRuleIDNull() ))
			{
				if (!row.IsCustomDimensionPostProcessRuleIDNull())
				{
					var rule = GetPostProcessRuleByID(row.CustomDimensionPostProcessRuleID);
					rule.ID = row.CustomDimensionPostProcessRuleID;
					result.Add(rule);
				}
				if (!row.IsCustomBucketValuePostProcessRuleIDNull())
				{
					var rule = GetPostProcessRuleByID(row.CustomBucketValuePostProcessRuleID);
					rule.ID = row.CustomBucketValuePostProcessRuleID;
					result.Add(rule);
				}
				if (!row.IsCustomBucketNamePostProcessRuleIDNull())
				{
					var rule = GetPostProcessRuleByID(row.CustomBucketNamePostProcessRuleID);
					rule.ID = row.CustomBucketNamePostProcessRuleID;
					result.Add(rule);
				}
			}

			return result;
		}

		#endregion
	}
}
