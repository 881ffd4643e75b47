/*
 * Immutable carrier for one mapping update: position, cleaning type, mapped row, source field and
 * custom bucket ID, all fixed in the constructor.
 */
using SOLRETOR.Data.Enums;

namespace SOLRETOR.Common.Helpers
{
    public class UpdateMappingDescriptor
    {
        public int? PositionId { get; private set; }
        public int? GlobalCustomBucketID { get; private set; }
        public SynchronizationMappingCleaningType CleaningType { get; private set; }
        public string MappedRow { get; private set; }
        public string SourceField { get; private set; }

        /// <summary>
        /// globalCustomBucketID comes last in the argument list though it is the second property;
        /// both IDs may be null.
        /// </summary>
        public UpdateMappingDescriptor(
            int? positionID,
            SynchronizationMappingCleaningType cleaningType,
            string mappedRow,
            string sourceField,
            int? globalCustomBucketID)
        {
            PositionId = positionID;
            CleaningType = cleaningType;
            MappedRow = mappedRow;
            SourceField = sourceField;
            GlobalCustomBucketID = globalCustomBucketID;
        }

    }
}
