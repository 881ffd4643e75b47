namespace SOLRETOR.Data.Enums
{
    /// <summary>
    /// Kind of the fields dragged from a dock grid; FieldTypeMappingTypeConversionHelper converts
    /// it to and from PositionDataTreeItemMappingType.
    /// </summary>
    public enum FieldType
    {
        /// <summary>An input dataset column.</summary>
        Column = 0,
        /// <summary>A calculated field.</summary>
        CalculatedField = 1,
        /// <summary>A look-up rule.</summary>
        LookupRule = 2
    }
}
