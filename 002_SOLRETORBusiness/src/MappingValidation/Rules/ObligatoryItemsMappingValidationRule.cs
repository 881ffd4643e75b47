/*
 * Reports tree items that must be mapped but are not, one working position at a time; the
 * layer-wide overload visits each position of the layer. An item is skipped when its position is
 * not relevant, and is checked only if it is obligatory, not unary, not restricted and used for
 * mapping. A miss is an Error, or a Warning when the item's validation level is Demo. The TalsaVel
 * rule subclasses this one and replaces only the per-item check.
 */
using System.Collections.Generic;
using System.Linq;
using SOLRETOR.Business.StateLayers;
using SOLRETOR.Data.Enums;
using static SOLRETOR.Data.RSTranslatorControllerStateDO;

namespace SOLRETOR.Business.MappingValidation.Rules
{
  /// <summary>
  /// Ensures that all obligatory items are mapped
  /// </summary>
  public class ObligatoryItemsMappingValidationRule : BaseStateLayerMappingValidationRule
  {
    private const string VALIDATION_ISSUE_DESCRIPTION = "An obligatory item is not mapped.";        

    #region public members

    public override void Validate(StateLayer stateLayer, int workingPositionID, MappingValidationResult validationResult)
    {
      // The whole group for the position is passed along so that the XSLT path can be built
      // relative to it.
      var mappingTreeItemsForPosition = stateLayer.GetMappingTreeItemsByPositionID(workingPositionID);
      foreach (MappingTreeItemsRow mappingTreeItem in mappingTreeItemsForPosition)
      {
        ValidateMappingTreeItem(stateLayer, mappingTreeItemsForPosition, mappingTreeItem, validationResult);
      }
    }

    public override void Validate(StateLayer stateLayer, MappingValidationResult validationResult)
    {
      // Every position is visited, checked or not; the per-item relevance test drops the unchecked
      // ones.
      foreach (var workingPositionID in stateLayer.GetPositions().Select(o => o.ID)) {
        Validate(stateLayer, workingPositionID, validationResult);
      }

    }

    /// <summary>
    /// Returns false when the item's position is not relevant and true otherwise, whether or not an
    /// issue was added.
    /// </summary>
    protected virtual bool ValidateMappingTreeItem(StateLayer stateLayer, IEnumerable<MappingTreeItemsRow> groupToSearchIn, MappingTreeItemsRow mappingTreeItem, MappingValidationResult validationResult)
    {
      var workingPosition = stateLayer.GetPositionByID(mappingTreeItem.WorkingPositionID);
      if (!IsRelevantForValidation(workingPosition))
      {
        return false;
      }

      if (mappingTreeItem.IsObligatory && !mappingTreeItem.IsUnary && !mappingTreeItem.IsRestricted && mappingTreeItem.IsUsedForMapping)
      {
        if (!IsMappingTreeItemMapped(mappingTreeItem))
        {
          var validationIssueType = MappingValidationIssueType.Error;
          // Example: an unmapped obligatory item at Demo level adds a Warning; at any other level
          // it adds an Error.
          if (mappingTreeItem.ValidationLevel == (int)ValidationLevelType.Demo)
          {
            validationIssueType = MappingValidationIssueType.Warning;
          }

          var validationIssue = new MappingValidationIssue(stateLayer.LayerType, mappingTreeItem.WorkingPositionID, validationIssueType, MappingValidationIssueSource.TreeItem, VALIDATION_ISSUE_DESCRIPTION)
                                {
                                  PathToIssueItem = stateLayer.GetXSLTPathToMappingTreeItemRow(groupToSearchIn, mappingTreeItem),
                                  MappingTreeItem = mappingTreeItem
                                };

          validationResult.AddValidationIssue(validationIssue);
        }
      }

      return true;
    }

    #endregion public members

    #region private members

    /// <summary>
    /// Any one of four sources is enough: a fixed value, an input column, a calculated field or a
    /// lookup rule. An item that has only a LookUpRuleID counts as mapped.
    /// </summary>
    protected bool IsMappingTreeItemMapped(MappingTreeItemsRow mappingTreeItem)
    {
      if (!mappingTreeItem.IsTreeItemValueNull())
        return true;

      if (!mappingTreeItem.IsInputDatasetColumnIDNull())
        return true;

      if (!mappingTreeItem.IsCalculatedFieldIDNull())
        return true;

      if (!mappingTreeItem.IsLookUpRuleIDNull())
        return true;

      return false;
    }

    #endregion private members
  }
}
