/*
 * Rule for global custom buckets. Execute passes a fixed false condition, so Loading mode allows
 * the feature and Static mode always denies it.
 */
namespace SOLRETOR.FeatureManager
{

	public class GlobalCustomBucketFeatureRule : BaseFeatureRule
	{
		#region Fields

		private int globalCustomBucketsMappingCount;

		#endregion

		#region Construction

		public GlobalCustomBucketFeatureRule()
		{
			RuleType = FeatureType.GlobalCustomBuckets;
			RuleName = "GlobalCustomBucket";
		}

		#endregion

		#region Methods

		public override void HandleFeatureAction(FeatureAction actionType, object data)
		{
			if (actionType != FeatureAction.OnGlobalCustomBucketAdded)
				return;

			// The data must be a boxed int. Each OnGlobalCustomBucketAdded action overwrites the
			// stored count.
			globalCustomBucketsMappingCount = (int)data;
		}
		public override Response Execute(object featureData = null, FeatureRuleExecutionMode executionMode = FeatureRuleExecutionMode.Static)
		{
			return ExecuteWithOnlyModeCheck("Global Custom Buckets are not allowed in your License Tier.", false, executionMode);
		}

		#endregion
	}

}
