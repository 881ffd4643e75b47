namespace SOLRETOR.Data.Enums
{
    /// <summary>
    /// How a mapping is applied to all position types; read by name from the RML schema.
    /// </summary>
    public enum ApplyMappingToAllType
    {
        MappingByCompleteXSLTPath,
        MappingByTreeMappingValue,
        MappingByReplacingWholeTree
    }
}
