/*
 * Warns about leaf filter expressions whose items lack a filter value, checking a layer's
 * per-position expressions first and then its global ones. Group expressions with children are
 * skipped. So are items in the Deleted row state and items whose operation needs no value, such as
 * IS NULL. Each remaining item with a null or empty value adds one Warning pointing at its
 * expression.
 */
using SOLRETOR.Data.Enums;
using static SOLRETOR.Data.RSTranslatorControllerStateDO;
using System.Data;
using System.Linq;

namespace SOLRETOR.Business.MappingValidation.Rules
{
  public class FilterExpressionItemsNonEmptyValidationRule : BaseStateLayerMappingValidationRule
  {
    /// <summary>
    /// These are compared against the upper-cased operation, so only these two exact texts are
    /// exempt.
    /// </summary>
    private readonly string[] allowedEmptyValueOperations = {"IS NULL","IS NOT NULL"};
    private const string VALIDATION_ISSUE_DESCRIPTION = "Filter Expression is not completed.";
    private const string GLOBAL_FILTER_VALIDATION_ISSUE_DESCRIPTION = "Global Filter Expression is not completed.";

    public override void Validate(Business.StateLayers.StateLayer stateLayer, MappingValidationResult validationResult)
    {
      PerformValidation(stateLayer, validationResult, false);
      PerformValidation(stateLayer, validationResult, true);
    }        

    /// <summary>
    /// The position is ignored; the whole layer is checked, global expressions included.
    /// </summary>
    public override void Validate(Business.StateLayers.StateLayer stateLayer, int workingPositionID, MappingValidationResult validationResult)
    {
      Validate(stateLayer, validationResult);
    }

    protected void PerformValidation(Business.StateLayers.StateLayer stateLayer, MappingValidationResult validationResult, bool forGlobalFilter)
    {
      var expressions = GetFilterExpressions(stateLayer, forGlobalFilter);
      foreach (var expression in expressions)
      {
        if (!IsRelevantForValidation(stateLayer, expression))
        {
          continue;
        }

        //validate expression items only for expressions that do not have children
        var children = GetFilterExpressionChildren(stateLayer, expression, forGlobalFilter);
        // Children are themselves in the expression list and get checked in their own turn, so
        // only leaves are examined here.
        if (children.Count() > 0)
        {
          continue;
        }

        var expressionItems = GetFilterExpressionItems(stateLayer, expression, forGlobalFilter);
        foreach (var expressionItem in expressionItems)
        {
          if (expressionItem.RowState == DataRowState.Deleted)
          {
            continue;
          }

          if (IsFilterOperationAllowsEmptyValue(expressionItem))
          {
            continue;
          }

          // Whitespace-only text is not empty here, so a value of two spaces passes. For example,
          // operation "=" with value "" adds a warning, while "is null" with "" was already
          // skipped at the step above.
          if (expressionItem.IsFilterValueNull() || string.IsNullOrEmpty(expressionItem.FilterValue))
          {
            var validationIssue = new MappingValidationIssue(
              stateLayer.LayerType,
              !expression.IsWorkingPositionIDNull() ? (int?)expression.WorkingPositionID : null,
              MappingValidationIssueType.Warning,
              MappingValidationIssueSource.FilterExpressionItem,
              forGlobalFilter ? GLOBAL_FILTER_VALIDATION_ISSUE_DESCRIPTION : VALIDATION_ISSUE_DESCRIPTION)
            {
              FilterExpression = expression,
              FilterExpressionItem = expressionItem,
              PathToIssueItem = stateLayer.GetXSLTPathToExpressionTreeItemRow(!expression.IsWorkingPositionIDNull() ? (int?)expression.WorkingPositionID : null, expression, forGlobalFilter)
            };

            validationResult.AddValidationIssue(validationIssue);
          }
        }

      }
    }

    /// <summary>
    /// Example: "is not null" upper-cases to "IS NOT NULL" and matches, but "IS  NULL" with two
    /// spaces does not.
    /// </summary>
    public bool IsFilterOperationAllowsEmptyValue(FilterExpressionItemsRow itemRow)
    {
      foreach (var item in allowedEmptyValueOperations)
      {
        if (itemRow.FilterOperation.ToUpper() == item)
          return true;
      }

      return false;
    }
  }
}
