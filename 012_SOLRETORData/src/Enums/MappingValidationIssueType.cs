namespace SOLRETOR.Data.Enums
{
    /// <summary>
    /// Severity of a mapping validation issue.
    /// </summary>
    public enum MappingValidationIssueType
    {
        Error,
        Warning
    }
}
