/*
 * Batch modes that a tier grants and that the application switches between at run time.
 */
namespace SOLRETOR.FeatureManager
{
	public enum RMBatchMode
	{
		None,
		CIB,
		CIB_WS,
	}
}
