using System;
using System.Collections.Generic;

namespace SOLRETOR.Business.Query
{
    // This class defines the query filter expression that can include other filters as inner sections
    public class QueryFilterExpression : QueryFilterToken
    {
        // Private members
        List<QueryFilterToken> _tokens;

        /// <summary>
        /// Tokens are kept in insertion order. The live list is exposed, and BuildFilterExpression
        /// reads its last item to decide on an implicit AND.
        /// </summary>
        public List<QueryFilterToken> Tokens => _tokens;

        // Constructor
        public QueryFilterExpression()
        {
            _tokens = new List<QueryFilterToken>();
        }

        // Add a new token
        public void AddToken(QueryFilterToken token)
        {
            _tokens.Add(token);
        }
        public override String ToString()
        {
            return DecoratorFactory.GetDecorator(this).Decorate(this);
        }

    }
}
