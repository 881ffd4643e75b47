namespace IxlaBex
{
    using System;

    /// <summary>
    /// Case-insensitive matching of command-line switches. A switch matches only when a whole
    /// argument equals it, so /WU does not match /WU_async and /P does not match /PW or /PI.
    /// </summary>
    public static class StringExtensions
    {
        public static bool ContainsNoCase(this string[] args, string s)
        {
            return Array.Exists(args, argument => argument.EqualsNoCase(s));
        }

        public static bool EqualsNoCase(this string a, string b)
        {
            return String.Equals(a, b, StringComparison.OrdinalIgnoreCase);
        }
    }
}
