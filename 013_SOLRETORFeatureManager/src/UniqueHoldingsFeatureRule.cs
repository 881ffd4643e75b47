/*
 * Tracks whether unique holdings mode is on for a layer. It always denies in Static mode, and in
 * Loading mode only when the last action turned the mode on.
 */
namespace SOLRETOR.FeatureManager
{

	public class UniqueHoldingsFeatureRule : BaseFeatureRule
	{
		#region Fields

		private bool unqiHoldingsEnabledForLayer;

		#endregion

		#region Construction

		public UniqueHoldingsFeatureRule()
		{
			RuleType = FeatureType.UniqueHoldings;
			RuleName = "UniqueHoldings";
		}

		#endregion

		#region Methods

		public override void HandleFeatureAction(FeatureAction actionType, object data)
		{
			if (actionType != FeatureAction.UniqHoldingsModeForLayerEnabled)
				return;

			// The data must be a boxed bool. The flag starts false, so Loading checks pass until
			// true is reported.
			unqiHoldingsEnabledForLayer = (bool)data;
		}
		public override Response Execute(object featureData = null, FeatureRuleExecutionMode executionMode = FeatureRuleExecutionMode.Static)
		{
			return ExecuteWithOnlyModeCheck("Unique Holdings are not allowed in your License Tier.", unqiHoldingsEnabledForLayer, executionMode);
		}

		#endregion
	}

}
