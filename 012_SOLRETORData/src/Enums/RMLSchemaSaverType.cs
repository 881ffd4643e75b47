namespace SOLRETOR.Data.Enums
{
    /// <summary>
    /// Key of the RML schema saver in RMLSchemeSaverFactory.
    /// </summary>
    public enum RMLSchemaSaverType
    {
        CustomSchemaSaver
    }
}
