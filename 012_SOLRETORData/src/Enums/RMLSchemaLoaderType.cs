namespace SOLRETOR.Data.Enums
{
    /// <summary>
    /// Which RML schema loader builds a layer's schema. Stored as int in the RMLSchemaLoaderType
    /// settings column (default 1) and by name in the application settings.
    /// </summary>
    public enum RMLSchemaLoaderType
    {
        /// <summary>Fixed schema built in code.</summary>
        Hardcode = 0,
        /// <summary>Schema read from the RML schema file.</summary>
        Custom = 1
    }
}
