/*
 * Immutable pair of token kind and text, produced by RegexExpressionParser.Parse.
 */
namespace SOLRETOR.Common.Helpers
{
    public class TokenData
    {
        public enum TokenType { ColumnName, Separator }

        public TokenType Type { get; private set; }
        public string Value { get; private set; }

        public TokenData(TokenType type, string value)
        {
            Type = type;
            Value = value;
        }
    }
}
