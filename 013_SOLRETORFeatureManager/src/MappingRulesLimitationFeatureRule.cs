using System;

namespace SOLRETOR.FeatureManager
{
	/// <summary>
	/// Counts mapping rules against a fixed limit; unlike the other rules it ignores the execution
	/// mode and answers the same in Loading and Static.
	/// </summary>
	public class MappingRulesLimitationFeatureRule : BaseFeatureRule
	{
		#region Fields

		readonly int availableMappingRulesNumber;
		/// <summary>
		/// A null payload counts up or down by one, while an int payload sets the count outright.
		/// Removals with null can take it below zero, which still counts as allowed.
		/// </summary>
		int currentMappingRulesNumber;

		#endregion

		#region Construction

		/// <summary>
		/// Initializes a new instance of the <see cref="MappingRulesLimitationFeatureRule"/> class.
		/// </summary>
		/// <param name="availableMappingRulesNumber">The available mapping rules number.</param>
		public MappingRulesLimitationFeatureRule(int availableMappingRulesNumber)
		{
			RuleType = FeatureType.MappingRulesLimitation;
			RuleName = "MappingRulesLimitation";
			this.availableMappingRulesNumber = availableMappingRulesNumber;
			this.currentMappingRulesNumber = 0;
		}

		#endregion

		#region Methods

		/// <summary>
		/// Handles the feature action.
		/// </summary>
		/// <param name="actionType">Type of the action.</param>
		/// <param name="data">The feature data.</param>
		public override void HandleFeatureAction(FeatureAction actionType, object data)
		{
			if (actionType == FeatureAction.OnPositionTypeAdded)
			{
				if (data == null)
					currentMappingRulesNumber++;
				else if (data is int)
					currentMappingRulesNumber = (int)data;
			}
			else if (actionType == FeatureAction.OnPositionTypeRemoved)
			{
				if (data == null)
					currentMappingRulesNumber--;
				else if (data is int)
					currentMappingRulesNumber = (int)data;
			}
			else if (actionType == FeatureAction.OnMDIWindowClosed)
			{
				// Closing the window resets the count, so the next document starts from zero.
				currentMappingRulesNumber = 0;
			}
		}

		/// <summary>
		/// Execute for specified feature rule
		/// </summary>
		/// <param name="featureData">data by which the rule will validate</param>
		/// <returns>
		/// Response: whether the mapping rules count is within the limit, with a message when it is not.
		/// </returns>
		public override Response Execute(object featureData = null, FeatureRuleExecutionMode executionMode = FeatureRuleExecutionMode.Static)
		{
			// The limit itself is allowed: with a limit of 5, a count of 5 passes and 6 fails.
			bool isAllowed = currentMappingRulesNumber <= availableMappingRulesNumber;
			string responseMessage = isAllowed ? string.Empty : string.Format("Maximum Mapping Rules count is limited to {0} in your License Tier.", availableMappingRulesNumber);

			return new Response(isAllowed, responseMessage);
		}

		#endregion
	}
}
