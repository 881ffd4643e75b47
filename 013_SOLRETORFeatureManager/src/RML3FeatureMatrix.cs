/*
 * Extends the RML4 tiers with a unique positions rule for Free and Single User.
 */
namespace SOLRETOR.FeatureManager
{

	public class RML3FeatureMatrix : RML4FeatureMatrix
	{
		public RML3FeatureMatrix() : base()
		{
			tierToMatrixDic[FeatureTier.Free].RulesList.Add(new UniquePositionsFeatureRule());
			tierToMatrixDic[FeatureTier.SingleUser].RulesList.Add(new UniquePositionsFeatureRule());
		}
	}
}
