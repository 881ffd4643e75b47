using System.Collections.Generic;

namespace SOLRETOR.Common.Helpers
{
    /// <summary>
    /// Base for expesion parsers
    /// </summary>
    public interface IExpressionParser
    {
        /// <summary>
        /// Implementations turn one expression string into a list of TokenData.
        /// </summary>
        List<TokenData> Parse(string expression);
    }
}
