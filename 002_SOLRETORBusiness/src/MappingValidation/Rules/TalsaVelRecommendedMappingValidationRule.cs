using SOLRETOR.Data.Enums;
using static SOLRETOR.Data.RSTranslatorControllerStateDO;
using System.Collections.Generic;

namespace SOLRETOR.Business.MappingValidation.Rules
{
  /// <summary>
  /// Ensures that all TalsaVel recommended items are mapped
  /// </summary>
  public class TalsaVelRecommendedMappingValidationRule : ObligatoryItemsMappingValidationRule
  {
    private const string VALIDATION_ISSUE_DESCRIPTION = "An item is recommended by TalsaVel, but is't mapped.";

    /// <summary>
    /// Uses the same exemptions and the same mapped test as the base rule, but keys on
    /// TalsaVelRecommended and always reports a Warning. An item that is both obligatory and
    /// recommended yields one issue from each rule.
    /// </summary>
    protected override bool ValidateMappingTreeItem(StateLayers.StateLayer stateLayer, IEnumerable<MappingTreeItemsRow> groupToSearchIn, MappingTreeItemsRow mappingTreeItem, MappingValidationResult validationResult)
    {
      var workingPosition = stateLayer.GetPositionByID(mappingTreeItem.WorkingPositionID);
      if (!IsRelevantForValidation(workingPosition))
      {
        return false;
      }

      if (mappingTreeItem.TalsaVelRecommended && !mappingTreeItem.IsUnary && !mappingTreeItem.IsRestricted && mappingTreeItem.IsUsedForMapping)
      {
        if (!IsMappingTreeItemMapped(mappingTreeItem))
        {
          MappingValidationIssue validationIssue = new MappingValidationIssue(stateLayer.LayerType, mappingTreeItem.WorkingPositionID, MappingValidationIssueType.Warning, MappingValidationIssueSource.TreeItem, VALIDATION_ISSUE_DESCRIPTION)
                                                   {
                                                     PathToIssueItem = stateLayer.GetXSLTPathToMappingTreeItemRow(groupToSearchIn, mappingTreeItem),
                                                     MappingTreeItem = mappingTreeItem
                                                   };

          validationResult.AddValidationIssue(validationIssue);
        }
      }

      return true;
    }
  }
}
