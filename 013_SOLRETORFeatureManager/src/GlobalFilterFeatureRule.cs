/*
 * Tracks the global filter count. It always denies global filters in Static mode, and in Loading
 * mode only when the count is above zero.
 */
namespace SOLRETOR.FeatureManager
{

	public class GlobalFilterFeatureRule : BaseFeatureRule
	{
		#region Fields

		private int globalFiltersCount;

		#endregion

		#region Construction

		public GlobalFilterFeatureRule()
		{
			RuleType = FeatureType.GlobalFilter;
			RuleName = "GlobalFiltter";
		}

		#endregion

		#region Methods

		public override void HandleFeatureAction(FeatureAction actionType, object data)
		{
			if (actionType != FeatureAction.OnGlobalFilterAdded)
				return;

			// The data must be a boxed int; for example, 2 makes a Loading check fail and 0 makes
			// it pass.
			globalFiltersCount = (int)data;
		}

		public override Response Execute(object featureData = null, FeatureRuleExecutionMode executionMode = FeatureRuleExecutionMode.Static)
		{
			return ExecuteWithOnlyModeCheck("Global Filter is not allowed in your License Tier.", globalFiltersCount > 0, executionMode);
		}
		#endregion
	}
}
