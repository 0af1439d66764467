using System.Diagnostics;

namespace Connect.Utils
{
    internal static class StringExtensions
    {
        /// <summary>
        /// Check if null, empty or white space only.
        /// </summary>
        /// <param name="strValue">The string to be checked.</param>
        /// <returns>true if null, empty or white space only</returns>
        [DebuggerStepThrough]
        public static bool IsBlank(this string strValue)
        {
            // Whitespace-only input counts as blank, so "  " returns true where
            // string.IsNullOrEmpty would return false.
            return string.IsNullOrWhiteSpace(strValue);
        }
    }
}
