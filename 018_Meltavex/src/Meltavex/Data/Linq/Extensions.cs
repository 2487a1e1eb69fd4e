using System;

namespace Meltavex.Data.Linq
{
    /// <summary>
    /// Provides extension methods for accomplishing Linq related tasks.
    /// </summary>
    public static class Extensions
    {
        /// <summary>
        /// This method determines if the passed in string matches any of the elements of the string array 
        /// using a partial match syntax.
        /// </summary>
        /// <param name="array">The array to search.</param>
        /// <param name="stringToSearch">The string to search for.</param>
        /// <returns>True if the array contains the specified string using a partial matching syntax.</returns>
        public static bool ContainsPartialStringMatch(this string[] array, string stringToSearch)
        {
            // A null search string never matches; a null array is not checked and would throw when
            // enumerated.
            if (stringToSearch == null)
                return false;

                // The match is reversed from what the name suggests: each array element is looked
                // for inside the search string, ignoring case, so "ab" matches a search string of
                // "xABy".
                foreach (string item in array)
                    if (stringToSearch.IndexOf(item, StringComparison.OrdinalIgnoreCase) > -1)
                        return true;
            
            return false;
        }
    }
}
