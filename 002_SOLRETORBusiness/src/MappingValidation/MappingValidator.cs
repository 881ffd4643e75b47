/*
 * Runs every registered validation rule against the controller state and the layers of a layer
 * manager, collecting all issues into one MappingValidationResult that the validator owns and
 * reuses. Each Validate call first clears that result, then runs the general rules once on the
 * controller state, then runs each layer-specific rule over each layer. The second overload
 * narrows the layer pass to one layer type and, when a position is given, to one working position.
 */
using System.Collections.Generic;
using SOLRETOR.Business.MappingValidation.Rules;
using SOLRETOR.Business.StateLayers;
using SOLRETOR.Data;
using SOLRETOR.Data.Enums;

namespace SOLRETOR.Business.MappingValidation
{
  /// <summary>
  /// drives the mapping validation process
  /// </summary>
  public class MappingValidator
  {
    /// <summary>
    /// The same instance is kept across runs and cleared at the start of each Validate, so a caller
    /// holding it sees the latest run's issues and counts.
    /// </summary>
    public MappingValidationResult ValidationResult { get; private set; }
    private Dictionary<MappingValidationRuleType, BaseGeneralMappingValidationRule> generalValidationRules;
    private Dictionary<MappingValidationRuleType, BaseStateLayerMappingValidationRule> layerSpecificValidationRules;

    public MappingValidator()
    {
      ValidationResult = new MappingValidationResult();
      BuildValidationRulesList();
    }

    public void Validate(RSTranslatorControllerState controllerState, RSTranslatorLayerManager layerManager)
    {
      // Without this reset, issues and counts from an earlier run would be added to.
      ValidationResult.CleanupValidationIssues();

      foreach (var generalValidationRule in generalValidationRules)
      {
        generalValidationRule.Value.Validate(controllerState, ValidationResult);
      }

      foreach (var validationRule in layerSpecificValidationRules)
      {
        foreach (StateLayer layer in layerManager)
        {
          validationRule.Value.Validate(layer, ValidationResult);

        }
      }
    }

    public void Validate(RSTranslatorControllerState controllerState, RSTranslatorLayerManager layerManager, LayerType layerType, int? workingPositionID)
    {
      ValidationResult.CleanupValidationIssues();

      foreach (var generalValidationRule in generalValidationRules)
      {
        generalValidationRule.Value.Validate(controllerState, ValidationResult);
      }

      foreach (var validationRule in layerSpecificValidationRules)
      {
        foreach (StateLayer layer in layerManager)
        {
          // Layers of other types are skipped, so their issues are not reported in this run.
          if (layer.LayerType == layerType)
          {
            // Only the obligatory-items rule and its TalsaVel subclass use the position. The
            // filter expression, custom bucket and lookup rules send this overload straight to
            // their layer-wide check, so they still report on the whole layer.
            if (workingPositionID != null)
            {
              validationRule.Value.Validate(layer, workingPositionID.Value, ValidationResult);
            }
            else
            {
              validationRule.Value.Validate(layer, ValidationResult);
            }            
          }
        }
      }
    }

    #region private members

    private void BuildValidationRulesList()
    {
      generalValidationRules = new Dictionary<MappingValidationRuleType, BaseGeneralMappingValidationRule>();
      layerSpecificValidationRules = new Dictionary<MappingValidationRuleType, BaseStateLayerMappingValidationRule>();

      // Dictionary.Add throws ArgumentException on a repeated key, so each rule type can be
      // registered only once.
      layerSpecificValidationRules.Add(MappingValidationRuleType.FilterExpressionsNonEmptyValidationRule, new FilterExpressionsNonEmptyValidationRule());
      layerSpecificValidationRules.Add(MappingValidationRuleType.FilterExpressionItemsNonEmptyValidationRule, new FilterExpressionItemsNonEmptyValidationRule());
      layerSpecificValidationRules.Add(MappingValidationRuleType.ObligatoryItemsMappingValidationRule, new ObligatoryItemsMappingValidationRule());
      layerSpecificValidationRules.Add(MappingValidationRuleType.LookUpRuleMappingValidationRule, new LookUpRuleMappingValidationRule());
      layerSpecificValidationRules.Add(MappingValidationRuleType.TalsaVelRecommendedValidationRule, new TalsaVelRecommendedMappingValidationRule());
      layerSpecificValidationRules.Add(MappingValidationRuleType.GlobalCustomBucketNotMappedValidationRule, new GlobalCustomBucketNotMappedValidationRule());
    }
    #endregion private members

  }
}
