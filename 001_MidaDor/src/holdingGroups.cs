/*
 * Plain data holders with no behavior: a holding group owns an array of custom buckets, each
 * pairing a dimension name with a value, while rmlField and PortfolioInfo carry string fields.
 */
namespace MidaDor
{
    public class customBucket
    {
        public string customDimensionName { get; set; }
        public string customBucketValue { get; set; }
        public customBucket()
        {

        }
    }

    public class rmlField
    {
        public string rmlFieldName { get; set; }
        public string rmlFieldValue { get; set; }
        public rmlField() { }
    }
    public class holdingGroup
    {
        public string holdingGroupName { get; set; }
        /// <summary>
        /// A public field, not a property, left null until assigned.
        /// </summary>
        public customBucket[] customBuckets;
        public holdingGroup()
        {

        }
    }

    public class PortfolioInfo{
        public string portfolioName { get; set; }
        public string blendName { get; set; }
        public string currency { get; set; }
        public string benchmarkName { get; set; }
        public string benchmarkID { get; set; }
        public string NAV { get; set; }
        public string AsOfDate { get; set; }
    }

}
