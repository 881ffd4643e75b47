/*
 * Report documentation rule with no tracked state. Its fixed false condition lets Loading mode
 * allow the feature, while Static mode always denies it with its message.
 */
namespace SOLRETOR.FeatureManager
{

	public class ReportsFeatureRule : BaseFeatureRule
	{
		#region Construction

		public ReportsFeatureRule()
		{
			RuleType = FeatureType.ReportDocumentation;
			RuleName = "ReportDocumentation";
		}

		#endregion

		#region Methods
		public override Response Execute(object featureData = null, FeatureRuleExecutionMode executionMode = FeatureRuleExecutionMode.Static)
		{
			return ExecuteWithOnlyModeCheck("Report Batch is not allowed in your License Tier.", false, executionMode);
		}

		#endregion
	}

}
