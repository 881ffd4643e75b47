/*
 * Holdings variant of StateLayer: the constructor sets LayerType to Holdings, and its display name
 * is "Holdings", the table part ChangeDataSourceHelper compares against when selecting
 * replacements. It declares one custom bucket place, and every XPath override returns a fixed path
 * under /fieldMapList/holdingList whatever placeID is passed. The key path carries a {0} slot for
 * the dimension name text. A position counts as needing unique processing only when its
 * ProcessingType is set and equals 0, and the layer reports such processing if any position
 * matches.
 */
using System.Linq;
using SOLRETOR.Data;
using SOLRETOR.Common.Helpers;
using SOLRETOR.Data.Enums;

using SOLRETOR.Business.Helpers;
using SOLRETOR.Business.Configuration;

namespace SOLRETOR.Business.StateLayers
{
	public class HoldingsStateLayer : StateLayer
	{
		#region Constants

		/// <summary>
		/// The {0} slot is compared with the text of customDimensionName.
		/// </summary>
		private const string HOLDING_CUSTOM_BUCKET_KEY_XPATH = "/fieldMapList/holdingList/holding/customBucketList/customBucket/customDimensionName[text() = '{0}']";
		private const string HOLDING_CUSTOM_BUCKETS_VALUES_XPATH = "/fieldMapList/holdingList/holding/customBucketList/customBucket";
		/// <summary>
		/// [last()] selects only the final matching element.
		/// </summary>
		private const string HOLDING_CUSTOM_BUCKETS_LAST_VALUE_XPATH = "/fieldMapList/holdingList/holding/customBucketList[last()]";
		private const string HOLDING_CUSTOM_BUCKETS_LAST_FIELD_MAP_VALUE_XPATH = "/fieldMapList/holdingList/holding[last()]";

		#endregion

		public HoldingsStateLayer(RSTranslatorControllerState state, SOLRETOR.FeatureManager.FeatureValidator featureValidator)
			: base(state, featureValidator)
		{
            LayerType = LayerType.Holdings;
		}

		#region Implementation of abstract methods
        
		public override string GetLayerDisplayName()
		{
			return "Holdings";
		}

		/// <summary>
		/// One place, so the placeID arguments of the XPath overrides below are not used.
		/// </summary>
		internal override int GetCustomBucketsPlaces()
		{
			return 1;
		}

		#endregion

		#region Implementation of virtual methods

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

		/// <summary>
		/// Any stops at the first position that qualifies.
		/// </summary>
		public override bool ContainsPositionsWithUniqProcessing()
		{
			return GetPositions().Any(o => CheckPositionForUniqProcessing(o));
		}

		/// <summary>
		/// A null ProcessingType is read as no unique processing rather than being accessed
		/// directly.
		/// </summary>
		public override bool CheckPositionForUniqProcessing(RSTranslatorControllerStateDO.WorkingPositionsRow position)
		{
			if (position.IsProcessingTypeNull())
				return false;
			if (position.ProcessingType == 0)
				return true;
			return false;
		}

		#endregion

	}
}
