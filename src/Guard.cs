using System;
using System.Diagnostics;

namespace Connect.Utils
{
    /// <summary>
    /// The class for check inputs in simple way.
    /// </summary>
    public class Guard
    {
        /// <summary>
        /// Check whether the input is "null".
        /// </summary>
        /// <param name="arg">The object to be checked.</param>
        /// <param name="argName">The object name to be checked.</param>
        /// <exception cref="ArgumentNullException">Thrown if "null" passed.,</exception>
        [DebuggerStepThrough]
        public static void NotNull(object arg, string argName)
        {
            // Only null fails. Value types arrive boxed and therefore non-null, so their default
            // values pass.
            if (arg == null)
            {
                throw new ArgumentNullException(argName);
            }
        }

        /// <summary>
        /// Check whether the input is "Empty" or spaces.
        /// </summary>
        /// <param name="arg">The object to be checked.</param>
        /// <param name="argName">The object name to be checked.</param>
        /// <exception cref="ArgumentNullException">Thrown if "Empty" passed.,</exception>
        [DebuggerStepThrough]
        public static void NotEmpty(string arg, string argName)
        {
            // Whitespace-only strings pass this check. Null and empty both throw
            // ArgumentNullException, not ArgumentException.
            if (string.IsNullOrEmpty(arg))
            {
                throw new ArgumentNullException(argName);
            }
        }
    }
}
