using System.Collections.Generic;

namespace SOLRETOR.Business.Query
{
    // This class defines the query fields and includes the query itself as an inner section
    public class QueryFieldList : List<QueryFieldClause>
    {
        /// <summary>
        /// Fields of one query in the order they were added, with a back-reference to the owning
        /// query.
        /// </summary>
        public QueryFieldList(QueryInfo info)
        {
            OwnerQueryInfo = info;
        }
        public override string ToString()
        {
            return DecoratorFactory.GetDecorator(this).Decorate(this);
        }
        public QueryInfo OwnerQueryInfo { get; private set; }
    }
}
