/*
 * Compares the batch mode a tier was built with against the mode switched to at run time.
 */
namespace SOLRETOR.FeatureManager
{

	public class RMBatchFeatureRule : BaseFeatureRule
	{
		#region Fields

		private RMBatchMode initialBatchMode;
		private RMBatchMode runTimeMode;

		#endregion

		#region Construction

		public RMBatchFeatureRule(RMBatchMode mode)
		{
			RuleType = FeatureType.RMBatch;
			initialBatchMode = mode;
			RuleName = "RMBatch";
		}

		#endregion

		#region Methods

		public override void HandleFeatureAction(FeatureAction actionType, object data)
		{
			if (actionType != FeatureAction.RMBatchSwitch)
				return;

			// The data must be a boxed RMBatchMode. Until this action arrives, runTimeMode stays
			// at its default, None.
			runTimeMode = (RMBatchMode)data;
		}

		public override Response Execute(object featureData = null, FeatureRuleExecutionMode executionMode = FeatureRuleExecutionMode.Static)
		{
			// Loading mode allows any pair of modes, unlike the shared mode check used by the
			// other rules.
			if (executionMode == FeatureRuleExecutionMode.Loading)
				return new Response(true, string.Empty);

			string responseMessage = "RM Batch is not allowed in your License Tier.";
			// Equal modes pass, and a run-time CIB also passes under a CIB_WS tier. For example, a
			// CIB tier switched to CIB_WS is denied.
			bool isAllowed = initialBatchMode == runTimeMode || (runTimeMode == RMBatchMode.CIB && initialBatchMode == RMBatchMode.CIB_WS);
			string reponseMessage = isAllowed ? string.Empty : responseMessage;

			return new Response(isAllowed, reponseMessage);

		}

		#endregion
	}
}
