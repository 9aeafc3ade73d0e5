using System;

namespace Lanvonor.Extensions
{
    /// <summary>
    /// Extension helpers for strings.
    /// </summary>
    public static class StringExtensions
    {
        /// <summary>
        /// Determines if a string is all whitespace or NULL
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        public static bool IsNullOrBlank(this string s)
        {
            // An empty string counts as blank, as does any string made only of whitespace.
            return ((s == null) || (s.Trim().Length == 0));
        }

        /// <summary>
        /// Shorthand for string.Format with this string as the format
        /// </summary>
        public static string f(this string format, params object[] args)
        {
            return string.Format(format, args);
        }
    }

}
