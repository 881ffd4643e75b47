namespace SOLRETOR.FeatureManager
{
	/// <summary>
	/// Controls how the mode-checking rules answer; adding a value without handling it in
	/// ExecuteWithOnlyModeCheck makes those rules throw.
	/// </summary>
	public enum FeatureRuleExecutionMode
	{
		/// <summary>
		/// The normal execution mode.
		/// </summary>
		Static,

		/// <summary>
		/// Execution while the master application is loading; RM Batch rules allow any mode here,
		/// other rules report an error only when their tracked condition is set.
		/// </summary>
		Loading
	}
}
