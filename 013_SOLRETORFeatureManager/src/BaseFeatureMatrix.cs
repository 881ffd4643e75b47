/*
 * Holds the per-tier rule lists that derived matrices fill, and answers feature questions against
 * them. IsAllowed runs the tier's rules for one feature type and returns the first denial. If no
 * rule denies, or the tier has no rule for that type, it returns an allowed response.
 * HandleFeatureAction sends an action to every rule of the tier so each can update its own state.
 */
using System.Collections.Generic;

namespace SOLRETOR.FeatureManager
{
	public abstract class BaseFeatureMatrix
	{
		protected Dictionary<FeatureTier, FeatureMatrixItem> tierToMatrixDic;

		public BaseFeatureMatrix()
		{
			tierToMatrixDic = new Dictionary<FeatureTier, FeatureMatrixItem>();
		}

		public Response IsAllowed(FeatureTier tier, FeatureType featureType, object featureData, FeatureRuleExecutionMode executionMode)
		{
			// A tier with no bound entry makes this lookup throw KeyNotFoundException.
			foreach (BaseFeatureRule rule in tierToMatrixDic[tier].GetFeatureRulesByFeatureType(featureType))
			{
				Response ruleResponse = rule.Execute(featureData, executionMode);
				if (!ruleResponse.IsAllowed)
					return ruleResponse;
			}

			return new Response(true, string.Empty);
		}

		public void HandleFeatureAction(FeatureTier tier, FeatureAction action, object actionData)
		{
			FeatureMatrixItem item = tierToMatrixDic[tier];

			foreach (BaseFeatureRule rule in item.RulesList)
			{
				rule.HandleFeatureAction(action, actionData);
			}
		}

		public List<FeatureType> GetFeatureTypesForMatrix(FeatureTier tier)
		{
			FeatureMatrixItem item = tierToMatrixDic[tier];
			List<FeatureType> retList = new List<FeatureType>();

			item.RulesList.ForEach(o => { retList.Add(o.RuleType); });
				
			return retList;
		}
	}
}
