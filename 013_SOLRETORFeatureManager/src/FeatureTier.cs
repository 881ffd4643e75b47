/*
 * License tiers, each tagged with the display name that GetActiveFeatureTierName reads through
 * reflection.
 */
namespace SOLRETOR.FeatureManager
{

	public enum FeatureTier
	{
		[FeatureTierDescription("Free")]
		Free,
		[FeatureTierDescription("Single User")]
		SingleUser,
		[FeatureTierDescription("Professional")]
		Professional,

		[FeatureTierDescription("Enterprise")]
		Enterprise
	}
}
