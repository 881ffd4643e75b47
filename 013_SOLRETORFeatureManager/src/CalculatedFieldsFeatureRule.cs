/*
 * Tracks the count of calculated fields. In Loading mode it denies them only when the last
 * reported count is above zero; in Static mode it always denies them.
 */
namespace SOLRETOR.FeatureManager
{

	public class CalculatedFieldsFeatureRule : BaseFeatureRule
	{
		#region Fields

		private int calculatedFieldsCount;

		#endregion

		#region Construction

		public CalculatedFieldsFeatureRule()
		{
			RuleType = FeatureType.CalculatedFields;
			RuleName = "CalculatedFields";
		}

		#endregion

		#region Methods

		public override void HandleFeatureAction(FeatureAction actionType, object data)
		{
			if (actionType != FeatureAction.OnCalculatedFieldsAdded)
				return;

			// The data must be a boxed int. Each action replaces the count rather than adding to
			// it, so 3 followed by 0 leaves 0 and Loading checks pass.
			calculatedFieldsCount = (int)data;
		}

		public override Response Execute(object featureData = null, FeatureRuleExecutionMode executionMode = FeatureRuleExecutionMode.Static)
		{
			return ExecuteWithOnlyModeCheck("Usage of Calculated Fields is not allowed in your License Tier.", calculatedFieldsCount > 0, executionMode);
		}

		#endregion
	}
}
