/*
 * Sets up the securities state layer: it fixes the layer type and display name, returns constant
 * XPath strings that locate custom buckets in a field map XML document, and turns off unique
 * processing for all positions.
 */
using SOLRETOR.Data;
using SOLRETOR.Data.Enums;
using SOLRETOR.FeatureManager;

namespace SOLRETOR.Business.StateLayers
{
    public class SecuritiesStateLayer : StateLayer
    {
        /// <summary>
        /// The {0} is a format placeholder for a dimension name; filled with Sector, it matches the
        /// customDimensionName node whose text is exactly Sector.
        /// </summary>
        private const string CUSTOM_BUCKET_KEY_XPATH = "/fieldMapList/customBucketList/customBucket/customDimensionName[text() = '{0}']";
        private const string CUSTOM_BUCKETS_VALUES_XPATH = "/fieldMapList/customBucketList/customBucket";
        /// <summary>
        /// The [last()] predicate selects only the final customBucketList, or below the final
        /// fieldMapList, when the document holds several.
        /// </summary>
        private const string CUSTOM_BUCKETS_LAST_VALUE_XPATH = "/fieldMapList/customBucketList[last()]";
        private const string CUSTOM_BUCKETS_LAST_FIELD_MAP_VALUE_XPATH = "/fieldMapList[last()]";

        public SecuritiesStateLayer(RSTranslatorControllerState state, FeatureValidator featureValidator) : base(state, featureValidator) { LayerType = LayerType.Securities; }
        public override string GetLayerDisplayName() { return "Securities"; }

        #region ICustomBucketMapper Members
        /// <summary>
        /// Only one place is reported, and the getters below ignore placeID, returning the same
        /// XPath for any value.
        /// </summary>
        internal override int GetCustomBucketsPlaces() { return 1; }
        internal override string GetCustomBucketsKeyXPath(int placeID) { return SecuritiesStateLayer.CUSTOM_BUCKET_KEY_XPATH; }
        internal override string GetCustomBucketsValuesXPath(int placeID) { return SecuritiesStateLayer.CUSTOM_BUCKETS_VALUES_XPATH; }
        internal override string GetCustomBucketsLastValueXPath(int placeID) { return SecuritiesStateLayer.CUSTOM_BUCKETS_LAST_VALUE_XPATH; }
        internal override string GetCustomBucketsLastFieldMapValueXPath(int placeID) { return SecuritiesStateLayer.CUSTOM_BUCKETS_LAST_FIELD_MAP_VALUE_XPATH; }
        #endregion

        /// <summary>
        /// Both checks return false regardless of the row passed, so no securities position is
        /// marked for unique processing.
        /// </summary>
        public override bool ContainsPositionsWithUniqProcessing() { return false; }
        public override bool CheckPositionForUniqProcessing(RSTranslatorControllerStateDO.WorkingPositionsRow position) { return false; }
    }
}
