/*
 * Null and empty checks for argument validation.
 */
using System;

namespace BrariVan.Utility.Common
{
    public static class ValueUtility
    {
        /// <summary>
        /// Throws ArgumentNullException with the given parameter name when value is null; otherwise
        /// returns.
        /// </summary>
        public static void AssertNotNullObject(string name, object value)
        {
            if (value == null)
            {
                throw new ArgumentNullException(name);
            }
        }

        /// <summary>
        /// True for strings of length one or more, including whitespace-only strings.
        /// </summary>
        public static bool IsNotEmptyOrNullString(string value)
        {
            return !String.IsNullOrEmpty(value);
        }
    }
}
