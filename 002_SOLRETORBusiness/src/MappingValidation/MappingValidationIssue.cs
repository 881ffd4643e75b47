/*
 * Carries one finding from a validation rule. Severity, source kind, message, layer and optional
 * working position are fixed by the constructor. The path and the row that caused the issue are
 * set afterwards, through an object initializer, by the rule that creates it.
 */
using SOLRETOR.Data;
using SOLRETOR.Data.Enums;
using static SOLRETOR.Data.RSTranslatorControllerStateDO;

namespace SOLRETOR.Business.MappingValidation
{
  /// <summary>
  /// Descibes/Bundles mapping validation issue
  /// </summary>
  public class MappingValidationIssue
  {
    public MappingValidationIssueType IssueType { get; private set; }
    public MappingValidationIssueSource IssueSource { get; private set; }
    public string IssueDescription { get; private set; }
    public LayerType LayerType { get; private set; }
    /// <summary>
    /// Null when the issue belongs to the whole layer rather than one working position, as for
    /// custom bucket and lookup rule issues.
    /// </summary>
    public int? WorkingPositionID { get; private set; }
    public string PathToIssueItem { get; set; }

    public MappingTreeItemsRow MappingTreeItem { get; set; }
    public FilterExpressionsRow FilterExpression { get; set; }
    public FilterExpressionItemsRow FilterExpressionItem { get; set; }
    public GlobalCustomBucketsRow GlobalCustomBucketItem { get; set; }
    public LookUpRulesRow LookUpRule { get; set; }

    public MappingValidationIssue(LayerType layerType, int? workingPositionID, MappingValidationIssueType issueType, MappingValidationIssueSource issueSource, string issueDescription)
    {
      LayerType = layerType;
      WorkingPositionID = workingPositionID;
      IssueType = issueType;
      IssueSource = issueSource;
      IssueDescription = issueDescription;

      // Starts as an empty string rather than null until a rule supplies a path.
      PathToIssueItem = string.Empty;
      MappingTreeItem = null;
      FilterExpression = null;
      FilterExpressionItem = null;
    }
  }
}
