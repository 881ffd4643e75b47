/*
 * Describes one position query built by LayerQueryBuilder: its name, internal and rule names,
 * table name, filter expression, field list and post-process rules, plus a back-reference to the
 * shared QueryData. Fields are appended in the order the field map is walked. Before
 * post-processing, InitPostProcessingDataCache prepares a data cache for the expression rules.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using SOLRETOR.Data.Enums;

namespace SOLRETOR.Business.Query
{
    // This class defines a query
    public class QueryInfo
    {
        //Private members
        private QueryFieldList _fields;
        private string _name;
        private string _tablename;
        private XmlNode _fieldMapNode;
        private QueryFilterExpression _filters = new QueryFilterExpression();

        public QueryFilterExpression FilterExpression => _filters;

        public QueryFieldList FieldList => _fields;

        public string Name => _name;

        public string InternalName { get; set; }

        public string RuleName { get; set; }

        public string SeparatedFileDestination { get; set; }

        public string TableName
        {
            get => _tablename;
            set => _tablename = value;
        }

        public XmlNode FieldMapNode
        {
            get => _fieldMapNode;
            set => _fieldMapNode = value;
        }

        public ProcessingType ProcessingType { get; set; }

        public QueryData QueryData { get; private set; }

        public List<PostProcessRule> PostProcessRules { get; private set; }

        // Constructor
        public QueryInfo(string name, string internalname ,QueryData queryData, 
                        List<PostProcessRule> postProcessRules, string ruleName = "", string separatedFileDestination = "")
        {
            // The field list is created with this query as its owner.
            _fields = new QueryFieldList(this);

            _name = name;
            InternalName = internalname;
            RuleName = ruleName;
            SeparatedFileDestination = separatedFileDestination;
            QueryData = queryData;
            PostProcessRules = postProcessRules;
        }

        public void AddField(QueryFieldClause field)
        {
            _fields.Add(field);
        }

        public void InitPostProcessingDataCache(SOLRETOR.Common.DataReader.DataReader reader, string tableName, string fieldString, string fieldNameWithNumber, QueryInfo queryInfo)
        {
            // With no post-process rules there is nothing to cache, so the method returns.
            // LayerQueryBuilder supplies null when the position has no rules node.
            if (PostProcessRules == null)
                return;

            // Each call replaces the cache with a new one built from the given reader, table and
            // field strings.
            dataCache = new PostProcessExpressionDataCache(reader, tableName, fieldString, fieldNameWithNumber);
            // fill dataCache with filters for all Expression rules
            foreach (var postProcessingRule in PostProcessRules.Where(o => o.RuleType == PostProcessRuleType.Expression))
            {
                // Rules typed Expression are cast with as to ExpressionPostProcessRule. Each is
                // initialised with the cache, and then its expression and result are registered in
                // it. Any failure is wrapped with the expression, the working node and the names
                // from queryInfo, which is passed in rather than taken from this instance.
                var postProcessingExpressionRule = postProcessingRule as ExpressionPostProcessRule;
                try
                {
                    postProcessingExpressionRule.Init(dataCache);
                    dataCache.AddFilterToCache(postProcessingExpressionRule.Expression,
                        postProcessingExpressionRule.ExpressionResult);
                }
                catch (Exception ex)
                {
                    throw new PostProcessRuleProcessingException(postProcessingExpressionRule.Expression, postProcessingExpressionRule.WorkingNode, queryInfo.Name, queryInfo.RuleName, ex);
                }
            }
        }
        private PostProcessExpressionDataCache dataCache;
    }
}
