using System.Collections.Generic;
using SOLRETOR.Data.Enums;

namespace SOLRETOR.Business.MappingValidation
{
  /// <summary>
  /// encapsulates all validation issues, detected by all validation rules
  /// </summary>
  public class MappingValidationResult
  {
    // authorative list of all detected issues
    public List<MappingValidationIssue> IssuesList { get; private set; }

    // aggregated valid for quick access by other clients
    public int ErrorsCount { get; private set; }
    public int WarningsCount { get; private set; }

    public MappingValidationResult()
    {
      IssuesList = new List<MappingValidationIssue>();
      ErrorsCount = 0;
      WarningsCount = 0;
    }

    /// <summary>
    /// Only Warning and Error raise a count; any other issue type is still listed but changes
    /// neither count.
    /// </summary>
    public void AddValidationIssue(MappingValidationIssue issue)
    {
      switch (issue.IssueType)
      {
        case MappingValidationIssueType.Warning:
          WarningsCount++;
          break;

        case MappingValidationIssueType.Error:
          ErrorsCount++;
          break;
      }
      IssuesList.Add(issue);
    }

    /// <summary>
    /// Called at the start of every Validate, so a result never mixes issues from two runs. The
    /// counts are reset together with the list to keep them in step.
    /// </summary>
    public void CleanupValidationIssues()
    {
      IssuesList.Clear();
      ErrorsCount = 0;
      WarningsCount = 0;
    }
  }
}
