/*
 * Rule for constrained holdings with no tracked state. Its condition is fixed false, so Loading
 * mode allows the feature and Static mode always denies it.
 */
namespace SOLRETOR.FeatureManager
{
		
	public class ConstrainedHoldingsFeatureRule : BaseFeatureRule
	{
		#region Construction

		public ConstrainedHoldingsFeatureRule()
		{
			RuleType = FeatureType.ConstrainedHoldings;
			RuleName = "ConstrainedHoldings";
		}

		#endregion

		#region Methods

		public override Response Execute(object featureData = null, FeatureRuleExecutionMode executionMode = FeatureRuleExecutionMode.Static)
		{		
			return ExecuteWithOnlyModeCheck("Constrained Holdings are not allowed in your License Tier.", false, executionMode);
		}	

		#endregion
	}
}
