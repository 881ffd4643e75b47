using System.Collections.Generic;
using System.Linq;

namespace SOLRETOR.FeatureManager
{
	/// <summary>
	/// Holds at most one enabled flag per feature set and feature type pair; lookups are linear
	/// over a list.
	/// </summary>
	public class FeatureCache
	{
		#region Fields

		private List<FeatureCacheItem> featureCacheItems;

		#endregion

		#region Construction

		/// <summary>
		/// Initializes a new instance of the <see cref="FeatureCache"/> class.
		/// </summary>
		public FeatureCache()
		{
			featureCacheItems = new List<FeatureCacheItem>();
		}

		#endregion

		#region Methods

		/// <summary>
		/// Gets the item.
		/// </summary>
		/// <param name="featureSet">The feature set.</param>
		/// <param name="featureType">Type of the feature.</param>
		/// <returns></returns>
		public FeatureCacheItem GetItem(FeatureSet featureSet, FeatureType featureType)
		{
			// Returns null when the pair was never added or after Cleanup.
			return featureCacheItems.Where(item => item.FeatureSet == featureSet && item.FeatureType == featureType).FirstOrDefault();
		}

		/// <summary>
		/// Adds the item.
		/// </summary>
		/// <param name="featureSet">The feature set.</param>
		/// <param name="featureType">Type of the feature.</param>
		/// <param name="isEnabled">if set to <c>true</c> [is enabled].</param>
		public void AddItem(FeatureSet featureSet, FeatureType featureType, bool isEnabled)
		{
			// Replacing rather than appending keeps the pair unique, so GetItem's FirstOrDefault
			// always sees the latest flag.
			FeatureCacheItem item = GetItem(featureSet, featureType);
			if (item != null)
			{
				featureCacheItems.Remove(item);
			}

			FeatureCacheItem newItem = new FeatureCacheItem(featureSet, featureType, isEnabled);
			featureCacheItems.Add(newItem);
		}

		/// <summary>
		/// Cleanups this instance.
		/// </summary>
		public void Cleanup()
		{
			// Drops every cached flag; later GetItem calls return null until AddItem is called
			// again.
			featureCacheItems.Clear();
		}

		#endregion
	}
}
