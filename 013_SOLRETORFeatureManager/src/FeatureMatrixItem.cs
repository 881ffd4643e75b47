using System.Collections.Generic;
using System.Linq;

namespace SOLRETOR.FeatureManager
{
	/// <summary>
	/// Rule list for one tier; a rule type may have several rules and all of them must allow.
	/// </summary>
	public class FeatureMatrixItem
	{
		#region Properties

		public List<BaseFeatureRule> RulesList { get; private set; }

		#endregion

		#region Construction

		public FeatureMatrixItem()
		{
			RulesList = new List<BaseFeatureRule>();
		}

		#endregion

		/// <summary>
		/// Gets the type of the feature rules by feature.
		/// </summary>
		/// <param name="type">The type.</param>
		/// <returns></returns>
		public IEnumerable<BaseFeatureRule> GetFeatureRulesByFeatureType(FeatureType type)
		{
			// Deferred LINQ query, evaluated anew on each enumeration.
			return RulesList.Where(o => o.RuleType == type);
		}
	}
}
