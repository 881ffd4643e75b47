namespace SOLRETOR.Data.Enums
{
    /// <summary>
    /// Layout version of a project file, stored as int in the FileVersionID header column.
    /// </summary>
    public enum MappingFileFormatVersionID
    {
        /// <summary>The header has no version.</summary>
        UNDEFINED = -1,
        /// <summary>RML 3.x layout, which can no longer be opened.</summary>
        Default = 0,
        /// <summary>RML 4.x layout.</summary>
        Version_1 = 1
    }
}
