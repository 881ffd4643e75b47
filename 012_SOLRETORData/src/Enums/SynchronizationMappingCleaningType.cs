namespace SOLRETOR.Data.Enums
{
    /// <summary>
    /// Kind of mapping that refers to an input column, carried by UpdateMappingDescriptor when
    /// the data source changes.
    /// </summary>
    public enum SynchronizationMappingCleaningType
    {
        NodeMapping,
        FilterMapping,
        LookUpRuleMapping,
        PostProcessRulesMapping,
        CalculatedFieldMapping,
        CustomBucketsDimensionMapping,
        CustomBucketsValueMapping
    }
}
