/*
 * Fills the four tier entries with rule objects at construction. Each tier gets its own rule
 * instances, so state tracked in one tier does not affect another. A feature type with no rule in
 * a tier is allowed there. As a result, Professional restricts only the OLEDB connection and RM
 * batch, and Enterprise restricts only RM batch.
 */
namespace SOLRETOR.FeatureManager
{
	public class RML4FeatureMatrix : BaseFeatureMatrix
	{
		/// <summary>
		/// Example: after a sixth OnPositionTypeAdded with null data on Free, the count is 6, which
		/// is above 5, so the mapping rules check is denied.
		/// </summary>
		private const int MAX_MAPPING_RULES_FOR_FREE_TIER = 5;

		public RML4FeatureMatrix() : base()
		{
			BindTierMatrixDictionary(); 
		}

		private void BindTierMatrixDictionary()
		{
			BindFreeTier();
			BindSingleUserTier();
			BindProffesionalTier();
			BindEnterpriseTier();
		}

		private void BindFreeTier()
		{
			FeatureMatrixItem item = new FeatureMatrixItem();
			// Only Free caps mapping rules; the other tiers have no such rule and allow any count.
			item.RulesList.Add(new MappingRulesLimitationFeatureRule(MAX_MAPPING_RULES_FOR_FREE_TIER));
			item.RulesList.Add(new CalculatedFieldsFeatureRule());
			item.RulesList.Add(new LookUpFieldsFeatureRule());
			item.RulesList.Add(new FieldCounterFeatureRule());
			item.RulesList.Add(new OLEDBConnectionFeatureRule());
			item.RulesList.Add(new GlobalFilterFeatureRule());
			item.RulesList.Add(new GlobalCustomBucketFeatureRule());
			item.RulesList.Add(new CopyPasteMappingFeatureRule());
			item.RulesList.Add(new ConstrainedHoldingsFeatureRule());
			// The RM batch rule is built with the mode the tier grants: None here, CIB for Single
			// User, and CIB_WS for Professional and Enterprise.
			item.RulesList.Add(new RMBatchFeatureRule(RMBatchMode.None));
			item.RulesList.Add(new EnablePostProcessingFeatureRule());
			item.RulesList.Add(new ReportsFeatureRule());
			item.RulesList.Add(new LaunchReportBatchFeatureRule());
			item.RulesList.Add(new UniqueHoldingsFeatureRule());

			// This assignment replaces any earlier item for the tier.
			tierToMatrixDic[FeatureTier.Free] = item;
		}

		private void BindSingleUserTier()
		{
			FeatureMatrixItem item = new FeatureMatrixItem();
			item.RulesList.Add(new CalculatedFieldsFeatureRule());
			item.RulesList.Add(new LookUpFieldsFeatureRule());
			item.RulesList.Add(new FieldCounterFeatureRule());
			item.RulesList.Add(new OLEDBConnectionFeatureRule());
			item.RulesList.Add(new GlobalFilterFeatureRule());
			item.RulesList.Add(new GlobalCustomBucketFeatureRule());
			item.RulesList.Add(new CopyPasteMappingFeatureRule());
			item.RulesList.Add(new RMBatchFeatureRule(RMBatchMode.CIB));
			item.RulesList.Add(new EnablePostProcessingFeatureRule());
			item.RulesList.Add(new ReportsFeatureRule());
			item.RulesList.Add(new LaunchReportBatchFeatureRule());
			item.RulesList.Add(new UniqueHoldingsFeatureRule());

			tierToMatrixDic[FeatureTier.SingleUser] = item;
		}

		private void BindProffesionalTier()
		{
			FeatureMatrixItem item = new FeatureMatrixItem();			
			item.RulesList.Add(new OLEDBConnectionFeatureRule());
			item.RulesList.Add(new RMBatchFeatureRule(RMBatchMode.CIB_WS));
			
			tierToMatrixDic[FeatureTier.Professional] = item;
		}

		private void BindEnterpriseTier()
		{
			FeatureMatrixItem item = new FeatureMatrixItem();			
			item.RulesList.Add(new RMBatchFeatureRule(RMBatchMode.CIB_WS));

			tierToMatrixDic[FeatureTier.Enterprise] = item;
		}
	}
}
