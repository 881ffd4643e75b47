/*
 * Copy/paste mapping rule with a fixed false condition, registered under FeatureType.CopyPaste.
 * Loading mode allows it and Static mode always denies it.
 */
namespace SOLRETOR.FeatureManager
{

	public class CopyPasteMappingFeatureRule : BaseFeatureRule
	{
		public CopyPasteMappingFeatureRule()
		{
			RuleType = FeatureType.CopyPaste;
			RuleName = "CopyPasteMapping";
		}

		public override Response Execute(object featureData = null, FeatureRuleExecutionMode executionMode = FeatureRuleExecutionMode.Static)
		{
			return ExecuteWithOnlyModeCheck("Copy/Paste Mapping Rule functionality is not allowed in your License Tier.", false, executionMode);
		}
	}
}
