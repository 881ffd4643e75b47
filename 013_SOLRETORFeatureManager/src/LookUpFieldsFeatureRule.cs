/*
 * Tracks the count of lookup fields. In Loading mode it denies them only when the last count is
 * above zero; in Static mode it always denies them.
 */
namespace SOLRETOR.FeatureManager
{

	public class LookUpFieldsFeatureRule : BaseFeatureRule
	{
		#region Fields

		private int lookUpFieldsCount;

		#endregion

		#region Construction

		public LookUpFieldsFeatureRule()
		{
			RuleType = FeatureType.LookUpFields;
			RuleName = "LookUpFields";
		}

		#endregion

		#region Methods

		public override void HandleFeatureAction(FeatureAction actionType, object data)
		{
			if (actionType != FeatureAction.OnLookUpFieldsFieldsAdded)
				return;

			// The data must be a boxed int, and each action replaces the count instead of adding
			// to it.
			lookUpFieldsCount = (int)data;
		}
		public override Response Execute(object featureData = null, FeatureRuleExecutionMode executionMode = FeatureRuleExecutionMode.Static)
		{
			return ExecuteWithOnlyModeCheck("Usage of Lookup Fields is not allowed in your License Tier.", lookUpFieldsCount > 0, executionMode);
		}

		#endregion
	}
}
