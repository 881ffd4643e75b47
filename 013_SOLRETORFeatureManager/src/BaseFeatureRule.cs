using System;

namespace SOLRETOR.FeatureManager
{
	/// <summary>
	/// Base for one feature check; subclasses set RuleType and RuleName in their constructors and
	/// keep their own tracked state.
	/// </summary>
	public abstract class BaseFeatureRule
	{
		#region Properties

		public FeatureType RuleType { get; protected set; }
		public string RuleName { get; protected set; }

		#endregion

		/// <summary>
		/// Execute for specified feature rule
		/// </summary>
		/// <param name="featureData">data by which the rule will validate</param>
		/// <returns>
		/// Response: whether the feature is allowed, with a message when it is not.
		/// </returns>
		public abstract Response Execute(object featureData = null, FeatureRuleExecutionMode executionMode = FeatureRuleExecutionMode.Static);

		/// <summary>
		/// Handles the feature action.
		/// </summary>
		/// <param name="actionType">Type of the action.</param>
		/// <param name="featureData">The feature data.</param>
		public virtual void HandleFeatureAction(FeatureAction actionType, object featureData = null)
		{			
		}


		/// <summary>
		/// In Loading, genericCondition true means deny. In Static, the rule always denies, so
		/// asking in Static mode about a feature listed for a tier means it is not in that tier.
		/// </summary>
		protected Response ExecuteWithOnlyModeCheck(string errorMSg, bool genericCondition, FeatureRuleExecutionMode executionMode)
		{
			Response errorResponse = new Response(false, errorMSg);
			Response successResonse = new Response(true, string.Empty);

			if (executionMode == FeatureRuleExecutionMode.Loading)
			{
				return genericCondition ? errorResponse : successResonse;
			}
			else if (executionMode == FeatureRuleExecutionMode.Static)
			{
				return errorResponse;
			}
			else
				throw new NotImplementedException("Unsupported FeatureRuleExecutionMode");
		}
	}
}
