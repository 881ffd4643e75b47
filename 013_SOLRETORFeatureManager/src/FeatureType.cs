namespace SOLRETOR.FeatureManager
{
	/// <summary>
	/// A type with no rule in a tier is allowed by default in that tier.
	/// </summary>
	public enum FeatureType
	{
		/// <summary>
		/// Controls how many Mapping rules can be declared in specification document.
		/// </summary>
		MappingRulesLimitation,


		/// <summary>
		/// Controls the presence of calculated fields in specification document
		/// </summary>
		CalculatedFields,

		/// <summary>
		/// Controls the presence of lookup fields in specification document
		/// </summary>
		LookUpFields,

		/// <summary>
		/// Controls the Field Counter functionalty
		/// </summary>
		FieldCounter,

		/// <summary>
		/// Controls how the OLEDB connection is available
		/// </summary>
		OleDbConnetion,

		/// <summary>
		/// Controls the presence of Global filter settings in specification document
		/// </summary>
		GlobalFilter,

		/// <summary>
		/// Controls the presence of Global Custom Buckets in specification document
		/// </summary>
		GlobalCustomBuckets,

		/// <summary>
		/// Controls the possibility to copy paste the raws in the grid
		/// </summary>
		CopyPaste,

		/// <summary>
		/// Controls the possibility to copy/paste mapping rules in the grid
		/// </summary>
		MappingRuleCopyPaste,

		ConstrainedHoldings,

		UniquePositions,

		RMBatch,

		EnablePostProcessing,

		ReportDocumentation,

		LaunchReportBatch,

		UniqueHoldings,

		Real_Mapping_Generator,

		EnableFilterCriteria,

		FilterModes,
	}
}
