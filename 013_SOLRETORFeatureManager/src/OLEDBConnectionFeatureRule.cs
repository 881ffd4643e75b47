/*
 * Tracks the connection type string. In Loading mode it denies only when the string equals "OLEDB"
 * exactly; in Static mode it always denies.
 */
namespace SOLRETOR.FeatureManager
{

	public class OLEDBConnectionFeatureRule : BaseFeatureRule
	{
		#region Fields

		private string connectoinType;

		#endregion

		#region Construction

		public OLEDBConnectionFeatureRule()
		{
			RuleType = FeatureType.OleDbConnetion;
			RuleName = "OLEDBConnection";
		}

		#endregion

		#region Methods

		public override void HandleFeatureAction(FeatureAction actionType, object data)
		{
			if (actionType != FeatureAction.ConnectionStringChanged)
				return;

			// The data must be a string or null. Until this action arrives the field is null, so
			// Loading checks pass.
			connectoinType = (string)data;
		}

		public override Response Execute(object featureData = null, FeatureRuleExecutionMode executionMode = FeatureRuleExecutionMode.Static)
		{
			return ExecuteWithOnlyModeCheck("Source Connection is limited to CSV files only in your License Tier.", connectoinType == "OLEDB", executionMode);
		}

		#endregion
	}

}
