/*
 * Turns a user-typed filter into a LIKE-style pattern. Both '*' and '%' become '%', and a
 * backslash makes the next character literal. A trailing '%' is added for prefix matching unless
 * the input already ends in a wildcard or a lone backslash.
 */
using System;
using System.Linq;
using System.Text;

namespace Meltavex.PACS.Services
{
    public class StringUtilities
    {
        /// <summary>
        /// Returns null for null or whitespace input. Example: "ab*c" gives "ab%c%", and "a\*"
        /// gives "a[*]%", where the brackets keep the wildcard literal.
        /// </summary>
        public static string LikableFilterParameter(string filterValue)
        {
            if (string.IsNullOrWhiteSpace(filterValue))
                return null;

            char[] escapeChars = new[] { '\\' };
            char[] wildcardChars = new[] { '%', '*' };
            bool noTrailingEscapeChar = true;

            string searchString = filterValue.Trim();
            // Trim would drop a space the user escaped with a final backslash, so one space is put
            // back. For example, "a\ " then yields "a %".
            if (escapeChars.Contains(searchString.Last()) && filterValue.EndsWith(" "))
                searchString += " ";

            int i = 0;
            StringBuilder newSearchString = new StringBuilder();
            while (i < searchString.Length)
            {
                char currentChar = searchString[i];
                if (escapeChars.Contains(currentChar))
                {
                    if (i + 1 < searchString.Length)
                    {
                        char nextChar = searchString[i + 1];
                        if (wildcardChars.Contains(nextChar))
                        {
                            newSearchString.Append(String.Format("[{0}]", nextChar));
                            i += 2;
                        }
                        else
                        {
                            newSearchString.Append(nextChar);
                            i += 2;
                        }
                    }
                    else
                    {
                        // A lone final backslash is dropped and also suppresses the trailing '%',
                        // so "ab\" gives "ab".
                        noTrailingEscapeChar = false;
                        i += 1;
                    }
                }
                else if (wildcardChars.Contains(currentChar))
                {
                    // A final wildcard already ends the pattern with '%', so no second '%' is
                    // added after the loop.
                    if (i + 1 >= searchString.Length)
                        noTrailingEscapeChar = false;

                    newSearchString.Append(wildcardChars[0]);
                    i += 1;
                }
                else
                {
                    newSearchString.Append(currentChar);
                    i += 1;
                }
            }
            if (noTrailingEscapeChar)
                newSearchString.Append(wildcardChars[0]);
            
            return newSearchString.ToString();
        }
    }
}
