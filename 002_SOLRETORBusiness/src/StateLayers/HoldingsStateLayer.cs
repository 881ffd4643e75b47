/*
 * Supplies the Holdings-specific pieces the shared StateLayer base asks for: a display name, one
 * custom-bucket place, and XPath strings that find custom buckets nested inside each holding of a
 * fieldMapList document. Every XPath getter ignores its placeID argument and returns one constant,
 * which matches the single place reported. Unique-processing detection runs over the rows from
 * GetPositions and flags a position only when its ProcessingType is set and equals 0.
 */
using SOLRETOR.Data;
using SOLRETOR.FeatureManager;
using System.Linq;

namespace SOLRETOR.Business.StateLayers
{
    public class HoldingsStateLayer : StateLayer
    {
        /// <summary>
        /// The {0} placeholder takes a custom dimension name, so the path matches
        /// customDimensionName elements with that text under any holding's customBucketList.
        /// </summary>
        private const string HOLDING_CUSTOM_BUCKET_KEY_XPATH = "/fieldMapList/holdingList/holding/customBucketList/customBucket/customDimensionName[text() = '{0}']";
        private const string HOLDING_CUSTOM_BUCKETS_VALUES_XPATH = "/fieldMapList/holdingList/holding/customBucketList/customBucket";
        /// <summary>
        /// [last()] picks the last customBucketList among the siblings under each holding, not one
        /// list across the whole document.
        /// </summary>
        private const string HOLDING_CUSTOM_BUCKETS_LAST_VALUE_XPATH = "/fieldMapList/holdingList/holding/customBucketList[last()]";
        private const string HOLDING_CUSTOM_BUCKETS_LAST_FIELD_MAP_VALUE_XPATH = "/fieldMapList/holdingList/holding[last()]";

        internal override int GetCustomBucketsPlaces()
        {
            return 1;
        }

        public HoldingsStateLayer(RSTranslatorControllerState state, FeatureValidator featureValidator) : base(state, featureValidator)
        {
            LayerType = SOLRETOR.Data.Enums.LayerType.Holdings;
        }

        public override string GetLayerDisplayName()
        {
            return "Holdings";
        }
        internal override string GetCustomBucketsKeyXPath(int placeID)
        {
            return HOLDING_CUSTOM_BUCKET_KEY_XPATH;
        }

        internal override string GetCustomBucketsValuesXPath(int placeID)
        {
            return HOLDING_CUSTOM_BUCKETS_VALUES_XPATH;
        }

        internal override string GetCustomBucketsLastValueXPath(int placeID)
        {
            return HOLDING_CUSTOM_BUCKETS_LAST_VALUE_XPATH;
        }

        internal override string GetCustomBucketsLastFieldMapValueXPath(int placeID)
        {
            return HOLDING_CUSTOM_BUCKETS_LAST_FIELD_MAP_VALUE_XPATH;
        }

        public override bool ContainsPositionsWithUniqProcessing()
        {
            // Any stops at the first flagged position and returns false when there are no
            // positions.
            return GetPositions().Any(o => CheckPositionForUniqProcessing(o));
        }

        public override bool CheckPositionForUniqProcessing(RSTranslatorControllerStateDO.WorkingPositionsRow position)
        {
           
                // The null test has to come first, because a typed DataSet row throws when a null
                // column is read.
                if (position.IsProcessingTypeNull())
                    return false;
                // Null gives false, 0 gives true, and any other value, such as 2, gives false.
                if (position.ProcessingType == 0)
                    return true;

            return false;
        }
    }
}
