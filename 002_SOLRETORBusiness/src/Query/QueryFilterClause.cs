/*
 * Represents one column/value filter condition whose name and value are fixed at construction;
 * ToString hands it to the decorator selected for it to produce the condition text.
 */
using System;

namespace SOLRETOR.Business.Query
{
    public class QueryFilterClause : QueryFilterToken
    {
        public QueryFilterClause(string filterName, string filterValue)
        {
            _filterName = filterName;
            _filterValue = filterValue;
        }

        public string FilterName => _filterName;

        public string FilterValue => _filterValue;
        public override String ToString()
        {
            return DecoratorFactory.GetDecorator(this).Decorate(this);
        }

        protected string _filterName;
        protected string _filterValue;
    }
}
