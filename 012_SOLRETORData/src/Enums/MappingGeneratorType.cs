namespace SOLRETOR.Data.Enums
{
    /// <summary>
    /// Key of the output mapping generator in MappingGeneratorFactory.
    /// </summary>
    public enum MappingGeneratorType
    {
        RSTranslator
    }
}
