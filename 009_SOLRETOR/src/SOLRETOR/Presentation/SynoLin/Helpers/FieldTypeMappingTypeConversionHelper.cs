using SOLRETOR.Data.Enums;
using System;
using System.Linq;

namespace SOLRETOR.Presentation.SynoLin.Helpers
{
    /// <summary>
    /// This class is used for some conversions between mapping types from tree items and 
    /// mapping types from fields in the splitter panel.
    /// </summary>
    public class FieldTypeMappingTypeConversionHelper
    {
        /// <summary>
        /// Gets the mapping item match the field type.
        /// </summary>
        /// <param name="fieldType">Type of the field.</param>
        /// <returns>The corresponding tree item mapping type.</returns>
        /// <exception cref="System.NotImplementedException"></exception>
        public static PositionDataTreeItemMappingType GetMappingItemEquivalent(FieldType fieldType)
        {
            // Only these three field kinds have a counterpart. Any other FieldType throws
            // NotImplementedException, so callers must restrict the input first.
            switch (fieldType)
            {
                case FieldType.Column:
                    return PositionDataTreeItemMappingType.InputDatasetColumn;
                case FieldType.CalculatedField:
                    return PositionDataTreeItemMappingType.CalculatedField;
                case FieldType.LookupRule:
                    return PositionDataTreeItemMappingType.LookUpRule;
                default:
                    throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Gets the field type match the mapping items.
        /// </summary>
        /// <param name="mappingType">Type of the mapping.</param>
        /// <returns>The field type equivalence.</returns>
        /// <exception cref="System.NotImplementedException"></exception>
        public static FieldType GetFieldTypeEquivalent(PositionDataTreeItemMappingType mappingType)
        {
            // This reverses GetMappingItemEquivalent for the same three pairs, so Column maps to
            // InputDatasetColumn and back to Column. Constant, Expression, Empty and
            // any other mapping type throw.
            switch (mappingType)
            {
                case PositionDataTreeItemMappingType.InputDatasetColumn:
                    return FieldType.Column;
                case PositionDataTreeItemMappingType.CalculatedField:
                    return FieldType.CalculatedField;
                case PositionDataTreeItemMappingType.LookUpRule:
                    return FieldType.LookupRule;
                default:
                    throw new NotImplementedException();
            }
        }
    }
}
