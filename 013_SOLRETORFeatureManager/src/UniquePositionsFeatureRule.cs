/*
 * Tracks whether unique positions are switched on. It always denies in Static mode, and in Loading
 * mode only when the last switch turned them on.
 */
namespace SOLRETOR.FeatureManager
{

	public class UniquePositionsFeatureRule : BaseFeatureRule
	{
		#region Fields

		private bool uniqPositionsEnabled;

		#endregion

		#region Construction

		public UniquePositionsFeatureRule()
		{
			RuleType = FeatureType.UniquePositions;
			RuleName = "UniquePositions";
		}

		#endregion

		#region Methods

		public override void HandleFeatureAction(FeatureAction actionType, object data)
		{
			if (actionType != FeatureAction.OnUniqPositionsSwitched)
				return;

			// The data must be a boxed bool. The flag starts false, so Loading checks pass until
			// true arrives.
			uniqPositionsEnabled = (bool)data;
		}

		public override Response Execute(object featureData = null, FeatureRuleExecutionMode executionMode = FeatureRuleExecutionMode.Static)
		{
			return ExecuteWithOnlyModeCheck("Unique Positions are not allowed in your License Tier.", uniqPositionsEnabled, executionMode);
		}

		#endregion
	}
}
