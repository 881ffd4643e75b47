using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace SOLRETOR.Common.Helpers
{
    /// <summary>
    /// Packs several filter values into one string: a header marker, the values joined by "|||",
    /// then a footer marker.
    /// </summary>
    public class MultipleFilterValuesParser
    {
        private const string MULTIPLE_VALUES_HEADER = @"@#$^@";
        private const string MULTIPLE_VALUES_FOOTER = @"@&#%@";
        private const string MULTIPLE_VALUES_SEPARATOR = @"|||";

        /// <summary>
        /// Cheks the specified string value is it special string. 
        /// If the string contains the constants we have in this class then it is a special string.
        /// Otherwise it is just a string.
        /// Special string is: the string which contains the list of values.
        /// It has form: @#$^@value1|||value2|||value3...@&#%@
        /// </summary>
        /// <param name="value">String value to check</param>
        /// <returns>True if the specified string is special otherwise false.</returns>
        public static bool IsMultipleValue(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return false;
            }

            // Both markers are required. A string carrying only one of them is treated as a single
            // plain value.
            return value.StartsWith(MULTIPLE_VALUES_HEADER) && value.EndsWith(MULTIPLE_VALUES_FOOTER);
        }

        /// <summary>
        /// If the specified value is a special string separates individual values and
        /// returns them in a form of List.
        /// </summary>
        /// <param name="value">Value to parse</param>
        /// <returns>List of strings</returns>
        public static List<string> ParseMultipleValue(string value)
        {
            List<string> valuesList = new List<string>();

            // Input that is not special, including null, comes back as a one-element list.
            if (!IsMultipleValue(value))
            {
                valuesList.Add(value);
                return valuesList;
            }

            // Example: "@#$^@a|||b@&#%@" strips to "a|||b" and yields "a" and "b".
            string parseString = value.Remove(value.Length - MULTIPLE_VALUES_FOOTER.Length, MULTIPLE_VALUES_FOOTER.Length);
            parseString = parseString.Remove(0, MULTIPLE_VALUES_HEADER.Length);

            int separatorPosition = parseString.IndexOf(MULTIPLE_VALUES_SEPARATOR);

            // Each pass takes the text before the next separator, so empty values between
            // separators are kept. For example, "a||||||b" gives "a", "", "b".
            while (separatorPosition != -1)
            {
                string innerString = parseString.Substring(0, separatorPosition);
                valuesList.Add(innerString);
                parseString = parseString.Remove(0, separatorPosition + MULTIPLE_VALUES_SEPARATOR.Length);
                separatorPosition = parseString.IndexOf(MULTIPLE_VALUES_SEPARATOR);
            }

            // A trailing empty value is dropped, so "a|||" gives only "a".
            if (!String.IsNullOrEmpty(parseString))
            {
                valuesList.Add(parseString);
            }

            return valuesList;
        }

        /// <summary>
        /// Renders a special string as comma-separated, double-quoted values, e.g. "a|||b" inside
        /// the markers becomes "a","b". Plain strings are returned untouched.
        /// </summary>
        public static string MultipleValueToString(string value)
        {
            if (!IsMultipleValue(value))
            {
                return value;
            }

            List<string> values = ParseMultipleValue(value);

            StringBuilder builder = new StringBuilder();

            foreach (string part in values)
            {
                builder.Append(EnquoteString(part));
                builder.Append(",");
            }

            // Drops the comma after the last value.
            builder.Remove(builder.Length - 1, 1);

            return builder.ToString();
        }

        /// <summary>
        /// Builds the one string value with the use of the list of values.
        /// Returns one separated string which will be parsed later by the use of ParseMultipleValue.
        /// </summary>
        /// <param name="valuesList">The list of values to separate.</param>
        /// <returns>Special string which contains values of the list separated.</returns>
        public static string BuildMultipleValue(List<string> valuesList)
        {
            if (valuesList.Count == 0)
            {
                return String.Empty;
            }

            // A single value is stored plain, without markers. ParseMultipleValue still returns it
            // as a one-element list.
            if (valuesList.Count == 1)
            {
                return valuesList[0];
            }

            StringBuilder stringBuilder = new StringBuilder();
            stringBuilder.Append(MULTIPLE_VALUES_HEADER);

            // Values are not escaped, so a value containing "|||" comes back as several values
            // when parsed.
            stringBuilder.Append(string.Join(MULTIPLE_VALUES_SEPARATOR, valuesList));

            stringBuilder.Append(MULTIPLE_VALUES_FOOTER);

            return stringBuilder.ToString();
        }
        
        private static bool IsStringEnquoted(string value)
        {
            if (string.IsNullOrEmpty(value) || value.Length < 2)
            {
                return false;
            }

            return value[0] == '"' && value[value.Length - 1] == '"';
        }

        /// <summary>
        /// Values already wrapped in quotes are kept; inner quotes are not escaped. A lone quote
        /// character is shorter than two, so it gets wrapped.
        /// </summary>
        private static string EnquoteString(string value)
        {
            if (IsStringEnquoted(value))
            {
                return value;
            }

            return string.Format("\"{0}\"", value);
        }
    }
}
