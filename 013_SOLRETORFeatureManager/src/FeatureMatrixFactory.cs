/*
 * Builds one RML4 matrix and one RML3 matrix at construction and hands them out by feature set.
 */
using System.Collections.Generic;

namespace SOLRETOR.FeatureManager
{
	public class FeatureMatrixFactory
	{
		private Dictionary<FeatureSet, BaseFeatureMatrix> featureSetToMatrixDictionary;

		public BaseFeatureMatrix GetFeatureMatrixByFeatureSet(FeatureSet set)
		{
			// Only RML3 and RML4 are bound, so asking for Utilities throws KeyNotFoundException.
			return featureSetToMatrixDictionary[set];
		}

		public FeatureMatrixFactory()
		{
			featureSetToMatrixDictionary = new Dictionary<FeatureSet, BaseFeatureMatrix>();
			BindSetsToMatrixes();			
		}

		private void BindSetsToMatrixes()
		{
			featureSetToMatrixDictionary[FeatureSet.RML4] = new RML4FeatureMatrix();
			featureSetToMatrixDictionary[FeatureSet.RML3] = new RML3FeatureMatrix();
		}
	}
}
