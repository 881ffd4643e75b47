/*
 * Represents a logical operator between filter tokens, holding its text exactly as given with no
 * validation; ToString returns that text. And and Or are shared instances, and LayerQueryBuilder
 * inserts And between adjacent conditions.
 */
using System;

namespace SOLRETOR.Business.Query
{
    // This class defines the filter query logical operation
    public class QueryFilterOperation : QueryFilterToken
    {
        public QueryFilterOperation(string input)
        {
            Parse(input);
        }
        public void Parse(string input)
        {
            _value = input;
        }

        public override String ToString()
        {
            return _value.ToString();
        }

        public static readonly QueryFilterOperation And = new QueryFilterOperation("AND");
        public static readonly QueryFilterOperation Or = new QueryFilterOperation("OR");
        private string _value;
    }
}
