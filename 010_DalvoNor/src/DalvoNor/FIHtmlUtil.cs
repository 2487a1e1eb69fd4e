using System;

namespace DalvoNor
{
    class FIHtmlUtil
    {
        /// <summary>
        /// Replaces characters in the specified string with their escape sequences.
        /// </summary>
        /// <param name="input">The specified string.</param>
        /// <returns>The escaped string.</returns>
        public static string HtmlEncode(string input)
        {
            // Null and empty input come back unchanged, so null in gives null out.
            if (String.IsNullOrEmpty(input))
            {
                return input;
            }

            return GoogleHttpUtility.HtmlEncode(input);
        }

        /// <summary>
        /// Replaces escape sequences in the specified string with their characters.
        /// </summary>
        /// <param name="input">The specified string.</param>
        /// <returns>The unescaped string.</returns>
        public static string HtmlDecode(string input)
        {
            // Same null and empty passthrough as HtmlEncode.
            if (String.IsNullOrEmpty(input))
            {
                return input;
            }

            return GoogleHttpUtility.HtmlDecode(input);
        }
    }
}
