/*
 * Tracks whether post-processing is switched on. It always denies in Static mode, and in Loading
 * mode only when the last switch turned post-processing on.
 */
namespace SOLRETOR.FeatureManager
{

	public class EnablePostProcessingFeatureRule : BaseFeatureRule
	{
		#region Fields

		private bool postProcessingEnabled;

		#endregion

		#region Construction

		public EnablePostProcessingFeatureRule()
		{
			RuleType = FeatureType.EnablePostProcessing;
			RuleName = "EnablePostProcessing";
		}

		#endregion

		#region Methods


		public override void HandleFeatureAction(FeatureAction actionType, object data)
		{
			if (actionType != FeatureAction.OnPostProcessingSwitched)
				return;

			// The data must be a boxed bool. Before any switch action the flag is false, so
			// Loading checks pass.
			postProcessingEnabled = (bool)data;
		}

		public override Response Execute(object featureData = null, FeatureRuleExecutionMode executionMode = FeatureRuleExecutionMode.Static)
		{
			return ExecuteWithOnlyModeCheck("Postprocessing is not allowed in your License Tier.", postProcessingEnabled, executionMode);
		}

		#endregion
	}
}
