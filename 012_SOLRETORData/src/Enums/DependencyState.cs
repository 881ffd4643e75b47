namespace SOLRETOR.Data.Enums
{
    /// <summary>
    /// State of an RML schema dependency rule; read by name from the RML schema.
    /// </summary>
    public enum DependencyState
    {
        Disabled,
        Enabled
    }
}
