using System;
using System.Collections.Generic;
using System.Linq;


namespace SOLRETOR.Business.Reporting
{
    /// <summary>
    /// Base report generator class
    /// </summary>
    public abstract class BaseReportGenerator
    {
        /// <summary>
        /// generates report
        /// </summary>
        /// <param name="model">input dataset</param>
        /// <param name="reportFileName">report file name</param>
        public abstract bool GenerateReport(ReportingDataModel model, string reportFileName);

        /// <summary>
        /// create aggregation of a string collection by providing separator
        /// </summary>
        /// <param name="collection">string collection</param>
        /// <param name="separator">separator string</param>
        /// <returns>aggregated string</returns>
        protected string AggregateStringSet(IEnumerable<string> collection, string separator)
        {
            // Aggregate without a seed throws on an empty sequence, so empty input returns an
            // empty string instead; the collection is enumerated twice.
            if (collection.Count() <= 0)
            {
                return string.Empty;
            }
            else
            {
                // For example, items a, b, c with separator ", " give "a, b, c"; a single item
                // comes back unchanged.
                return collection.Aggregate((a, b) => a + separator + b);
            }
        }

        /// <summary>
        /// converts dictionary to string list with (@ val).
        /// </summary>
        /// <param name="dictionary">input dictionary</param>
        /// <returns>string list</returns>
        protected List<string> ConvertDictionaryToStringList(Dictionary<string, int> dictionary)
        {
            List<string> thresholdResult = new List<string>();
            foreach (KeyValuePair<string, int> result in dictionary)
            {
                // An entry with key x and value 3 becomes "x (3)".
                thresholdResult.Add(result.Key + " (" + result.Value.ToString() + ")");
            }
            return thresholdResult;
        }
    }
}
