/*
 * Report batch launch rule with no tracked state. Its fixed false condition lets Loading mode
 * allow the feature, and Static mode always denies it.
 */
namespace SOLRETOR.FeatureManager
{

	public class LaunchReportBatchFeatureRule : BaseFeatureRule
	{
		public LaunchReportBatchFeatureRule()
		{
			RuleType = FeatureType.LaunchReportBatch;
			RuleName = "LaunchReportBatch";
		}

		public override Response Execute(object featureData = null, FeatureRuleExecutionMode executionMode = FeatureRuleExecutionMode.Static)
		{
			return ExecuteWithOnlyModeCheck("Report Batch is not allowed in your License Tier.", false, executionMode);
		}
	}

}
