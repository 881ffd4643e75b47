/*
 * Shared base for rules that check one state layer, either as a whole or for one working position,
 * and add issues to a shared MappingValidationResult. Its helpers decide which positions and
 * filter expressions count for validation and walk the filter-expression tree. A global flag
 * switches each lookup between the per-position tables and the global ones.
 */
using System.Collections.Generic;
using System.Linq;
using SOLRETOR.Business.StateLayers;
using SOLRETOR.Data;
using static SOLRETOR.Data.RSTranslatorControllerStateDO;

namespace SOLRETOR.Business.MappingValidation
{
  public abstract class BaseStateLayerMappingValidationRule
  {
    public abstract void Validate(StateLayer stateLayer, MappingValidationResult validationResult);

    public abstract void Validate(StateLayer stateLayer, int workingPositionID, MappingValidationResult validationResult);

    #region protected members

    /// <summary>
    /// A position counts when its IsChecked field was never set or is true; a null row never
    /// counts.
    /// </summary>
    protected bool IsRelevantForValidation(WorkingPositionsRow workingPosition)
    {
      if (workingPosition == null)
      {
        return false;
      }

      return (workingPosition.IsIsCheckedNull() || workingPosition.IsChecked);
    }

    protected bool IsRelevantForValidation(StateLayer stateLayer, FilterExpressionsRow filterExpression)
    {
      if (filterExpression == null)
      {
        return false;
      }

      // Expressions not bound to a position are always checked. Bound ones follow their position,
      // so an unchecked position, or one the lookup returns null for, hides them.
      if (filterExpression.IsWorkingPositionIDNull())
      {
        return true;
      }

      var workingPosition = stateLayer.GetPositionByID(filterExpression.WorkingPositionID);
      return IsRelevantForValidation(workingPosition);
    }

    /// <summary>
    /// Scans every item row of the chosen table for a matching FilterExpressionID; an expression
    /// with no items gives an empty list.
    /// </summary>
    protected static List<FilterExpressionItemsRow> GetFilterExpressionItems(StateLayer stateLeyer, FilterExpressionsRow filterExpression, bool forGlobalFilter)
    {
      return (from filterExpressionItem in (forGlobalFilter ? stateLeyer.GetGlobalFilterExpressionItems() : stateLeyer.GetFilterExpressionItems())
              where filterExpressionItem.FilterExpressionID == filterExpression.ID
              select filterExpressionItem).ToList();
    }

    /// <summary>
    /// A non-empty result marks parentRow as a group node; rows with no GroupParentID are top-level
    /// and never match.
    /// </summary>
    protected List<FilterExpressionsRow> GetFilterExpressionChildren(StateLayer stateLayer, FilterExpressionsRow parentRow, bool forGlobalFilter)
    {
      return (from childExpression in GetFilterExpressions(stateLayer, forGlobalFilter)
              where !childExpression.IsGroupParentIDNull() && childExpression.GroupParentID == parentRow.ID
              select childExpression).ToList();
    }

    protected List<FilterExpressionsRow> GetFilterExpressions(StateLayer stateLayer, bool forGlobalFilter)
    {
      if (!forGlobalFilter)
      {
        return stateLayer.GetFilterExpressionsForAllPositions();
      }

      return stateLayer.GetGlobalFilterExpressions();
    }
    #endregion

  }
}
