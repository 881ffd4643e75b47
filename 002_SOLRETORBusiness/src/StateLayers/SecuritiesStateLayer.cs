/*
 * Securities counterpart of HoldingsStateLayer: a fixed display name, one custom-bucket place, and
 * XPaths that find custom buckets directly under the fieldMapList root instead of inside holdings.
 * Both unique-processing checks return false whatever the positions are.
 */
using SOLRETOR.Data;
using SOLRETOR.Data.Enums;
using SOLRETOR.FeatureManager;

namespace SOLRETOR.Business.StateLayers
{
    public class SecuritiesStateLayer : StateLayer
    {
        /// <summary>
        /// Same shape as the holdings key path without the holdingList/holding steps, with {0}
        /// filled by a dimension name.
        /// </summary>
        private const string CUSTOM_BUCKET_KEY_XPATH = "/fieldMapList/customBucketList/customBucket/customDimensionName[text() = '{0}']";
        private const string CUSTOM_BUCKETS_VALUES_XPATH = "/fieldMapList/customBucketList/customBucket";
        private const string CUSTOM_BUCKETS_LAST_VALUE_XPATH = "/fieldMapList/customBucketList[last()]";
        /// <summary>
        /// An XML document has one root element, so [last()] here matches that single fieldMapList.
        /// </summary>
        private const string CUSTOM_BUCKETS_LAST_FIELD_MAP_VALUE_XPATH = "/fieldMapList[last()]";

        public SecuritiesStateLayer(RSTranslatorControllerState state, FeatureValidator featureValidator) : base(state, featureValidator)
        {

            LayerType = SOLRETOR.Data.Enums.LayerType.Securities;
        }

        public override string GetLayerDisplayName()
        {
            return "Securities";
        }

        internal override int GetCustomBucketsPlaces()
        {
            return 1;
        }

        internal override string GetCustomBucketsKeyXPath(int placeID)
        {
            return CUSTOM_BUCKET_KEY_XPATH;
        }

        internal override string GetCustomBucketsValuesXPath(int placeID)
        {
            return CUSTOM_BUCKETS_VALUES_XPATH;
        }

        internal override string GetCustomBucketsLastValueXPath(int placeID)
        {
            return CUSTOM_BUCKETS_LAST_VALUE_XPATH;
        }

        internal override string GetCustomBucketsLastFieldMapValueXPath(int placeID)
        {
            return CUSTOM_BUCKETS_LAST_FIELD_MAP_VALUE_XPATH;
        }

        public override bool ContainsPositionsWithUniqProcessing()
        {
            return false;
        }

        /// <summary>
        /// The row is never read, so even a null position gives false.
        /// </summary>
        public override bool CheckPositionForUniqProcessing(RSTranslatorControllerStateDO.WorkingPositionsRow position)
        {
            return false;
        }
    }
}
