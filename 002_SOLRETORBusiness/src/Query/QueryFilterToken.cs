/*
 * Base filter token; its ToString yields an empty string unless a subclass overrides it.
 */
using System;

namespace SOLRETOR.Business.Query
{
    public class QueryFilterToken
    {
        public override string ToString()
        {
            return String.Empty;
        }
    }
}
