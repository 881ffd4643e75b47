namespace SOLRETOR.Data.Enums
{
    /// <summary>
    /// What a mapping tree item or one side of a global custom bucket is mapped to. Stored as int
    /// in the TreeItemMappingType, CustomDimensionMappingType and CustomBucketValueMappingType
    /// columns; UsedItemsCounterHelper and ChangeDataSourceHelper compare those columns with the
    /// literal values 0, 2, 4 and 5.
    /// </summary>
    public enum PositionDataTreeItemMappingType
    {
        /// <summary>An input dataset column, referenced by InputDatasetColumnID.</summary>
        InputDatasetColumn = 0,
        /// <summary>A constant text value; also the type of new and cleared items.</summary>
        Constant = 1,
        /// <summary>An expression that may name input columns as placeholders.</summary>
        Expression = 2,
        /// <summary>Mapped to an empty value (an unmapped unary item also gets this type).</summary>
        Empty = 3,
        /// <summary>A calculated field, referenced by CalculatedFieldID.</summary>
        CalculatedField = 4,
        /// <summary>A look-up rule, referenced by LookUpRuleID.</summary>
        LookUpRule = 5
    }
}
