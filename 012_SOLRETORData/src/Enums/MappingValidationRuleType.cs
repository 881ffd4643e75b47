namespace SOLRETOR.Data.Enums
{
    /// <summary>
    /// Registration key of each mapping validation rule.
    /// </summary>
    public enum MappingValidationRuleType
    {
        FilterExpressionsNonEmptyValidationRule,
        FilterExpressionItemsNonEmptyValidationRule,
        ObligatoryItemsMappingValidationRule,
        LookUpRuleMappingValidationRule,
        TalsaVelRecommendedValidationRule,
        GlobalCustomBucketNotMappedValidationRule
    }
}
