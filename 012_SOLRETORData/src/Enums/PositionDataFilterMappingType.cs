namespace SOLRETOR.Data.Enums
{
    /// <summary>
    /// Kind of a filter expression item. Stored as long in the FilterTypeID column;
    /// ChangeDataSourceHelper compares that column with the literal 2 for expressions.
    /// </summary>
    public enum PositionDataFilterMappingType
    {
        /// <summary>An input column, referenced by InputDatasetColumnID.</summary>
        InputColumn = 0,
        /// <summary>A constant value.</summary>
        Constant = 1,
        /// <summary>An expression that may name input columns as placeholders.</summary>
        Expression = 2,
        /// <summary>An aggregated input column, referenced by InputDatasetColumnID.</summary>
        AggregatedColumn = 3
    }
}
