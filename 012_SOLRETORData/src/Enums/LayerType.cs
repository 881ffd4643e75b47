namespace SOLRETOR.Data.Enums
{
    /// <summary>
    /// The state layers of a project. Stored as int in the LayerType columns and used as the key
    /// of the per-layer application settings.
    /// </summary>
    public enum LayerType
    {
        Holdings,
        Securities
    }
}
