namespace SOLRETOR.Data.Enums
{
    /// <summary>
    /// Kind of project item a mapping validation issue points at.
    /// </summary>
    public enum MappingValidationIssueSource
    {
        TreeItem,
        FilterExpression,
        FilterExpressionItem,
        LookUpRule,
        GlobalCustomBucketItem
    }
}
