/*
 * Product sets a validator can be built for; each one maps to a license set.
 */
namespace SOLRETOR.FeatureManager
{
	public enum FeatureSet
	{
		RML3,
		RML4,
		Utilities
	}
}
