namespace SOLRETOR.Data.Enums
{
    /// <summary>
    /// Identifies a step of the progressive project loader, one member per step class.
    /// </summary>
    public enum ProgressiveLoaderStepType
    {
        LoadFileHeader,
        LoadMappingDO,
        CopyEnvironmentSettings,
        LoadLayout,
        ValidateInputSourceLocked,
        LoadDataFromInputSource,
        LoadRMLSchemaConfiguration,
        FixPostProcessRulesConfiguration,
        CheckLicenseFeatures,
        ValidateInputSourceConsistency
    }
}
