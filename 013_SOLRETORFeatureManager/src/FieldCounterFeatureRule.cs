/*
 * Field counter rule with no tracked state. Its fixed false condition lets Loading mode allow the
 * feature, while Static mode always denies it.
 */
namespace SOLRETOR.FeatureManager
{

	public class FieldCounterFeatureRule : BaseFeatureRule
	{
		#region Construction

		public FieldCounterFeatureRule()
		{
			RuleType = FeatureType.FieldCounter;
			RuleName = "FieldCounter";
		}

		#endregion

		#region Methods
		public override Response Execute(object featureData = null, FeatureRuleExecutionMode executionMode = FeatureRuleExecutionMode.Static)
		{
			return ExecuteWithOnlyModeCheck("Field Counter is not allowed in your License Tier.", false, executionMode);
		}

		#endregion
	}
}
