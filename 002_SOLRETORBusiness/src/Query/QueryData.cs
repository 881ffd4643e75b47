/*
 * Holds everything LayerQueryBuilder.Configure reads from one layer configuration: source
 * settings, lookup rules and their provider, global and holdings filters, and per-position queries
 * keyed by name plus index. FilteringErrors starts empty and collects position filter errors.
 */
using System.Collections.Generic;
using SOLRETOR.Data;

namespace SOLRETOR.Business.Query
{
    public class QueryData
    {
        public string sourceDataType;
        public string sourceConnectionString;
        public string sourceTable;
        public Dictionary<string, QueryInfo> queryDict;
        public Dictionary<string, string> sourceColumnTypes;
        public List<LookUpRule> lookUpRules;
        public QueryFilterExpression globalFilterExpression;
        public QueryFilterExpression holdingOnlyFilterExpression;
        public string holdingColumnName;
        public LookUpDataProvider lookUpDataProvider;
        public List<string> FilteringErrors { get; private set; }

        public QueryData()
        {
            FilteringErrors = new List<string>();
        }

    }
}
