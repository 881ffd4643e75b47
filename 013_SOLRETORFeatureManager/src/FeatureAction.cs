namespace SOLRETOR.FeatureManager
{
	/// <summary>
	/// Events the host reports to the rules; each rule reacts to at most one or two of them and
	/// ignores the rest.
	/// </summary>
	public enum FeatureAction
	{
		/// <summary>
		/// When new Mapping Rule Row is added
		/// </summary>
		OnPositionTypeAdded,

		/// <summary>
		/// When Mapping Rule Row is removed
		/// </summary>
		OnPositionTypeRemoved,

		/// <summary>
		/// Resets the mapping rules count to zero.
		/// </summary>
		OnMDIWindowClosed,

		OnCalculatedFieldsAdded,

		OnLookUpFieldsFieldsAdded,

		ConnectionStringChanged,

		OnGlobalFilterAdded,

		OnGlobalCustomBucketAdded,

		OnPostProcessingSwitched,

		OnUniqPositionsSwitched,

		RMBatchSwitch,

		UniqHoldingsModeForLayerEnabled
	}
}
