namespace SOLRETOR.Data.Enums
{
    /// <summary>
    /// Output file format of the translator; key of OutputDataFormattersFactory.
    /// </summary>
    public enum GeneratorOutputFormatType
    {
        Rml3,
        Rml3DPlain,
        Rml4Holdings,
        Rml4Securities
    }
}
