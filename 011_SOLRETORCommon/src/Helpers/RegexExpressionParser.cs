/*
 * Extracts column names from a formula string with two regular expressions, text inside square
 * brackets first and then runs of name characters in what remains, and renames a column by
 * applying the same two patterns as replacements. IsNameInExpression and UpdateExpression both
 * rest on Parse, so all three agree on what counts as a name.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace SOLRETOR.Common.Helpers
{
    public class RegexExpressionParser : IExpressionParser
    {
        public List<TokenData> Parse(string expression)
        {
            List<TokenData> list = new List<TokenData>();

            const string NamesWithinBracers = @"(?<=\[).*?(?=\])";
            // Name characters are $ through ', *, A through _ (which takes in the uppercase
            // letters and [ \ ] ^ _), digits and letters; '+', '-', spaces and parentheses end a
            // name, so "Price+Qty" yields Price and Qty.
            const string Names = @"[$-'*A-_0-9A-Za-z]+";

            var namesWithBracers = Regex.Matches(expression, NamesWithinBracers);

            foreach (var item in namesWithBracers)
            {
                string name = item.ToString();
                list.Add(new TokenData(TokenData.TokenType.ColumnName, name.Trim()));

                // Deletes the first occurrence of the bracketed text so the second pass does not
                // report it again.
                int index = expression.IndexOf(name);
                int delLenth = name.Length;
                if (index != -1 && delLenth > 0)
                {
                    expression = expression.Remove(index, delLenth);
                }
            }

            var names = Regex.Matches(expression, Names);

            foreach (var item in names)
            {
                list.Add(new TokenData(TokenData.TokenType.ColumnName, item.ToString()));
            }

            return list;
        }

        public bool IsNameInExpression(string expression, string name)
        {
            return Parse(expression).Any(t => t.Type == TokenData.TokenType.ColumnName && t.Value == name);
        }

        #region UpdateExpression

        public string UpdateExpression(string expression, string oldName, string newName)
        {
            // Example: "Price+Qty" with Price renamed Cost gives "Cost+Qty"; only whole, exact,
            // case-sensitive matches are replaced.
            if (!IsNameInExpression(expression, oldName))
                return expression;

            // update names with bracers
            string resultName = Regex.Replace(expression, @"(?<=\[).*?(?=\])",
                 o => IsEqual(o, oldName, newName));

            // update names without bracers
            return Regex.Replace(resultName, @"[$-'*A-_0-9A-Za-z]+",
                 o => IsEqual(o, oldName, newName));
        }

        private string IsEqual(Match match, string oldName, string newName)
        {
            return match.ToString() == oldName ? newName : match.ToString();
        }
        #endregion
    }
}
