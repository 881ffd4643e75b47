/*
 * Small text utilities: they add and remove double quotes, wrap column names in square brackets,
 * word-wrap text to a row length, and format values by escaping, unescaping or wrapping them as an
 * empty XML-style tag.
 */
using System.Linq;
using System.Text;
using System.Collections.Generic;

using SOLRETOR.Business.Query;
using System;

namespace SOLRETOR.Business.Helpers
{
    public static class StringHelper
    {
        /// <summary>
        /// The string needs at least two characters, so a lone double-quote character does not
        /// count as quoted.
        /// </summary>
        public static bool IsStringEnquoted(string str)
        {
            if (string.IsNullOrEmpty(str))
            {
                return false;
            }

            var strLen = str.Length;
            if(strLen > 1 && str[0] == '\"' && str[strLen - 1] == '\"')
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Input that is already quoted comes back as is, so a second call does not double the
        /// quotes. Null becomes a pair of quotes with nothing between them.
        /// </summary>
        public static string EnquoteString(string str)
        {
            if (IsStringEnquoted(str))
            {
                return str;
            }
            return string.Format("\"{0}\"", str);
        }

        /// <summary>
        /// Brackets are added only when the name contains a space, #, dot, slash, minus or plus.
        /// For example, "Unit Price" becomes "[Unit Price]", and "[Unit Price]" is returned
        /// unchanged.
        /// </summary>
        public static string EmbraceColumnName(this string columnName)
        {
            var badSymbols = " #./-+";
            var symbolsArr = badSymbols.ToCharArray();

            if(columnName.IndexOfAny(symbolsArr) == -1 || IsStringEmbraced(columnName))
            {
                return columnName;
            }

            return string.Format("[{0}]", columnName);
        }

        public static bool IsStringEmbraced(string value)
        {
            return value.StartsWith("[") && value.EndsWith("]");
        }

        public static string UnquoteString(string str)
        {
            if (!IsStringEnquoted(str))
            {
                return str;
            }

            var strLen = str.Length;
            return str.Substring(1, strLen - 2);
        }

        /// <summary>
        /// Greedy wrap that takes words from a stack in their original order. A word longer than
        /// rowLength is cut, and the rest is pushed back to be placed next. A new row starts when
        /// the row plus the word would pass rowLength; the trailing space after each word is
        /// counted then. For example, "aaa bb cccc" with a length of 5 gives "aaa ", "bb " and
        /// "cccc " on three lines.
        /// </summary>
        public static string SplitLineToMultiline(string input, int rowLength)
        {
            if (string.IsNullOrEmpty(input) || string.IsNullOrWhiteSpace(input))
                return string.Empty;
            if (input.Length < rowLength)
                return input;
            var result = new StringBuilder();
            var row = new StringBuilder();

            var words = new Stack<string>(input.Split(' ').Reverse());
            while (words.Count > 0)
            {
                var currectWord = words.Pop();
                if (currectWord.Length > rowLength)
                {
                    var firstHalfOfWord = currectWord.Substring(0, rowLength);
                    var secondHalfOfWord = currectWord.Substring(rowLength);
                    currectWord = firstHalfOfWord;
                    words.Push(secondHalfOfWord);
                }
                if (row.Length + currectWord.Length > rowLength)
                {
                    result.AppendLine(row.ToString());
                    row.Clear();                    
                }
                row.Append(currectWord + " ");
            }
            result.Append(row);
            return result.ToString();

        }

        /// <summary>
        /// A DateTime is first turned into eight digits (year, month, day), and any other value
        /// uses ToString. A format that matches no case yields an empty string.
        /// </summary>
        public static string ApplyDataFormatting(QueryFieldValueFormat format, object data,  Type sqlType)
        {
           
            var result = data.ToString();
            if (data is DateTime)
            {
                result = ((DateTime)data).ToString("yyyyMMdd");
            }
            string formatedStr = string.Empty;
            switch (format)
            {
                case QueryFieldValueFormat.EscapeText:
                    formatedStr = EscapeRawRata(result);
                    break;
                case QueryFieldValueFormat.PreserveFormatting:
                    formatedStr = result;
                    break;
                case QueryFieldValueFormat.FormatAsTag:
                    formatedStr = TagRawRata(result);
                    break;
                case QueryFieldValueFormat.UnescapeText:
                    formatedStr = UnescapeRawRata(result);
                    break;
            }
            return formatedStr;
        }

        /// <summary>
        /// The &amp; must be replaced first; otherwise the &amp; inside &amp;lt; and &amp;gt; would
        /// be escaped a second time.
        /// </summary>
        public static string EscapeRawRata(string data)
        {
            // & must be replaced first; otherwise the & inside &lt; and &gt; would be escaped a
            // second time.
            data = data.Replace("&", "&amp;");
            data = data.Replace("<", "&lt;");
            data = data.Replace(">", "&gt;");
            return data;
        }

        public static string UnescapeRawRata(string data)
        {
            // &amp; is decoded first, so "&amp;lt;" becomes "<" rather than "&lt;".
            data = data.Replace("&amp;", "&");
            data = data.Replace("&lt;", "<");
            data = data.Replace("&gt;", ">");
            return data;
        }

        /// <summary>
        /// Null or empty input gives an empty string instead of "&lt;/&gt;"; otherwise "abc"
        /// becomes "&lt;abc/&gt;".
        /// </summary>
        public static string TagRawRata(string data)
        {
            if (data == null || data == string.Empty)
                return string.Empty;
            
            return "<" + data + "/>";
        }
    }
}
