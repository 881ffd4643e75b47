namespace SOLRETOR.Data.Enums
{
    /// <summary>
    /// The flag of a target tree item that a dependency rule sets; read by name from the RML schema.
    /// </summary>
    public enum DependencyItemType
    {
        Obligatory,
        Visible
    }
}
