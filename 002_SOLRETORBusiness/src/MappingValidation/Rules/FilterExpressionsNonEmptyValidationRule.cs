/*
 * Reports an Error for each relevant leaf filter expression that has no items at all, checking a
 * layer's global expressions first and then those of its positions. Group expressions with
 * children are skipped, since their items sit on their leaves. An expression with no items is an
 * error here, while one whose items lack values is only a warning from the items rule.
 */
using System.Linq;
using SOLRETOR.Data.Enums;

namespace SOLRETOR.Business.MappingValidation.Rules
{
  public class FilterExpressionsNonEmptyValidationRule : BaseStateLayerMappingValidationRule
  {
    private const string VALIDATION_ISSUE_DESCRIPTION = "Filter Expression does not contain any Filtering Rules.";
    private const string GLOBAL_FILTER_VALIDATION_ISSUE_DESCRIPTION = "Global Filter Expression does not contain any Filtering Rules.";

    /// <summary>
    /// The position is ignored, and the whole layer, global expressions included, is checked.
    /// </summary>
    public override void Validate(StateLayers.StateLayer stateLayer, int workingPositionID, MappingValidationResult validationResult)
    {
      Validate(stateLayer, validationResult);
    }

    public override void Validate(StateLayers.StateLayer stateLayer, MappingValidationResult validationResult)
    {
      PerformValidation(stateLayer, validationResult, true);
      PerformValidation(stateLayer, validationResult, false);
    }

    protected void PerformValidation(StateLayers.StateLayer stateLayer, MappingValidationResult validationResult, bool forGlobalFilter)
    {
      var expressions = GetFilterExpressions(stateLayer, forGlobalFilter);
      foreach (var expression in expressions)
      {
        if (!IsRelevantForValidation(stateLayer, expression))
        {
          continue;
        }

        //if filter expression have child expressions -> skip it
        var children = GetFilterExpressionChildren(stateLayer, expression, forGlobalFilter);
        if (children.Count() > 0)
        {
          continue;
        }

        // Counts item rows linked by FilterExpressionID. For example, a leaf with zero items adds
        // one Error, while a leaf with one item adds none here, even if that item's value is
        // empty.
        int expressionItemsCount = GetFilterExpressionItems(stateLayer, expression, forGlobalFilter).Count();
        if (expressionItemsCount == 0)
        {
          var validationIssue = new MappingValidationIssue(
            stateLayer.LayerType,
            !expression.IsWorkingPositionIDNull() ? (int?)expression.WorkingPositionID : null,
            MappingValidationIssueType.Error,
            MappingValidationIssueSource.FilterExpression,
            forGlobalFilter ? GLOBAL_FILTER_VALIDATION_ISSUE_DESCRIPTION : VALIDATION_ISSUE_DESCRIPTION)
                            {
                              PathToIssueItem = stateLayer.GetXSLTPathToExpressionTreeItemRow(!expression.IsWorkingPositionIDNull() ? (int?)expression.WorkingPositionID : null, expression, forGlobalFilter),
                              FilterExpression = expression
                            };

          validationResult.AddValidationIssue(validationIssue);
        }
      }
    }
  }
}
