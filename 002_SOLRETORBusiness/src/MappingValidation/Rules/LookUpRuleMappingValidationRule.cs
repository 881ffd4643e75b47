/*
 * Tests every lookup rule of a layer by turning its source into an absolute connection string and
 * running the validator chosen for its source type. Each failed test adds a layer-wide Error that
 * uses the rule's added column name as its path.
 */
using SOLRETOR.Common.Helpers;
using SOLRETOR.Common.Helpers.ConnectionStringValidators;
using SOLRETOR.Data;
using SOLRETOR.Data.Enums;

namespace SOLRETOR.Business.MappingValidation.Rules
{
  /// <summary>
  /// Checks if LookUp Attributes are properly defined and can be successfully tested
  /// </summary>
  public class LookUpRuleMappingValidationRule : BaseStateLayerMappingValidationRule
  {
    #region public members

    /// <summary>
    /// The position is ignored; lookup rules are checked for the whole layer.
    /// </summary>
    public override void Validate(StateLayers.StateLayer stateLayer, int workingPositionID, MappingValidationResult validationResult)
    {
      Validate(stateLayer, validationResult);
    }

    public override void Validate(StateLayers.StateLayer stateLayer, MappingValidationResult validationResult)
    {
      var lookUpRuleRows = stateLayer.GetLookUpRuleRows();
      foreach (var lookUpRuleRow in lookUpRuleRows)
      {
        // Relative sources are resolved against the controller state's reference path, which is
        // also passed to the validator.
        string absoluteConnectionString = RelativePathHelper.RelativeToAbsolute(lookUpRuleRow.LookUpSource, stateLayer.ControllerState.GetReferencePath());
        ConnectionStringValidationResult result = ConnectionStringValidatorsFactory.GetValidatorByDBConnectionType(ConnectionParams.GetConnectionType(lookUpRuleRow.SourceType)).Validate(absoluteConnectionString, stateLayer.ControllerState.GetReferencePath());
        if (!result.Succeeded)
        {
          // Example: a message "M" and a resolved string "S" become "M (connection string: S)", so
          // the reader can see which source was tested.
          string message = string.Format("{0} (connection string: {1})", result.Message, absoluteConnectionString);
          var validationIssue = new MappingValidationIssue(
            stateLayer.LayerType,
            null,
            MappingValidationIssueType.Error,
            MappingValidationIssueSource.LookUpRule,
            message)
                                {
                                  LookUpRule = lookUpRuleRow,
                                  PathToIssueItem = lookUpRuleRow.ColumnNameToAdd
                                };
          validationResult.AddValidationIssue(validationIssue);
        }        
      }
    }

    #endregion public members
  }
}
