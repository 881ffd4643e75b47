namespace SOLRETOR.FeatureManager
{
	/// <summary>
	/// Immutable snapshot of one flag; setters are private, so changing a flag means AddItem
	/// replaces the whole item.
	/// </summary>
	public class FeatureCacheItem
	{
		#region Construction

		/// <summary>
		/// Initializes a new instance of the <see cref="FeatureCacheItem"/> class.
		/// </summary>
		/// <param name="featureSet">The feature set.</param>
		/// <param name="featureType">Type of the feature.</param>
		/// <param name="isEnabled">if set to <c>true</c> [is enabled].</param>
		public FeatureCacheItem(FeatureSet featureSet, FeatureType featureType, bool isEnabled)
		{
			this.FeatureSet = featureSet;
			this.FeatureType = featureType;
			this.IsEnabled = isEnabled;
		}

		#endregion

		#region Properties

		/// <summary> Gets or sets the feature set. </summary>
		public FeatureSet FeatureSet { get; private set; }

		/// <summary> Gets or sets the type of the feature. </summary>
		public FeatureType FeatureType { get; private set; }

		/// <summary> Gets or sets a value indicating whether this <see cref="FeatureCacheItem"/> is enabled. </summary>
		public bool IsEnabled { get; private set; }

		#endregion
	}
}
