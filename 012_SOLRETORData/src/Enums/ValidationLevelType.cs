namespace SOLRETOR.Data.Enums
{
    /// <summary>
    /// Validation level of a mapping tree item; read by name from the RML schema and stored as
    /// an int in MappingTreeItems.ValidationLevel.
    /// </summary>
    public enum ValidationLevelType
    {
        NotApplicable = 0,
        Required = 1,
        Demo = 2
    }
}
