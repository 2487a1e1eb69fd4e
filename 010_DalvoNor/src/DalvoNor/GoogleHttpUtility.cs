using System;
using System.Net;

namespace DalvoNor
{
    /// <summary>
    /// HTML entity encoding and decoding for the text placed in and read from the proxy's XML messages.
    /// </summary>
    static class GoogleHttpUtility
    {
        /// <summary>
        /// Replaces the characters that are special in HTML with their entities.
        /// </summary>
        public static string HtmlEncode(string input)
        {
            return WebUtility.HtmlEncode(input);
        }

        /// <summary>
        /// Replaces HTML entities with the characters they stand for.
        /// </summary>
        public static string HtmlDecode(string input)
        {
            return WebUtility.HtmlDecode(input);
        }
    }
}
