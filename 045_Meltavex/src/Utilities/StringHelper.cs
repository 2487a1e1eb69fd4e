using System;
using System.Globalization;
using System.IO;
using System.Text;

namespace Meltavex.Utilities
{
    /// <summary>
    /// String helpers: file-name and URL encoding, and a fuzzy comparison by edit distance.
    /// </summary>
    public static class StringHelper
    {
        private static readonly char[] InvalidFileNameChars = Path.GetInvalidFileNameChars();

        /// <summary>
        /// Makes a value usable as one file or folder name: '%' and every character not allowed in
        /// file names (Windows' set as well) become "%XX" (two hex digits). <see cref="DecodeString"/>
        /// reverses it.
        /// </summary>
        public static string EncodeForDiskIO(this string value)
        {
            if (value == null)
                return null;

            var builder = new StringBuilder(value.Length);
            foreach (char c in value)
            {
                if (c == '%' || c < 32 || "\"<>|:*?\\/".IndexOf(c) >= 0 || Array.IndexOf(InvalidFileNameChars, c) >= 0)
                    builder.AppendFormat("%{0:X2}", (int)c);
                else
                    builder.Append(c);
            }
            return builder.ToString();
        }

        /// <summary>
        /// Turns a name made by <see cref="EncodeForDiskIO"/> back into the original value.
        /// </summary>
        public static string DecodeString(string value)
        {
            if (value == null)
                return null;

            var builder = new StringBuilder(value.Length);
            for (int i = 0; i < value.Length; i++)
            {
                int code;
                if (value[i] == '%' && i + 2 < value.Length &&
                    int.TryParse(value.Substring(i + 1, 2), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out code))
                {
                    builder.Append((char)code);
                    i += 2;
                }
                else
                {
                    builder.Append(value[i]);
                }
            }
            return builder.ToString();
        }

        public static string EncodeForURL(this string value)
        {
            return Uri.EscapeDataString(value ?? string.Empty);
        }

        /// <summary>
        /// Number of single-character insertions, deletions or changes that turn one string into
        /// the other, ignoring case (Levenshtein distance). Null counts as empty.
        /// </summary>
        public static int StringDifference(string first, string second)
        {
            string a = (first ?? string.Empty).ToUpperInvariant();
            string b = (second ?? string.Empty).ToUpperInvariant();
            var previous = new int[b.Length + 1];
            var current = new int[b.Length + 1];
            for (int j = 0; j <= b.Length; j++)
                previous[j] = j;

            for (int i = 1; i <= a.Length; i++)
            {
                current[0] = i;
                for (int j = 1; j <= b.Length; j++)
                {
                    int change = previous[j - 1] + (a[i - 1] == b[j - 1] ? 0 : 1);
                    current[j] = Math.Min(change, Math.Min(previous[j], current[j - 1]) + 1);
                }
                int[] swap = previous;
                previous = current;
                current = swap;
            }
            return previous[b.Length];
        }

        /// <summary>
        /// True when the strings differ by at most maxDiffs edits (see <see cref="StringDifference"/>);
        /// exactMatch tells whether they are equal, ignoring case.
        /// </summary>
        public static bool CloseEnough(string first, string second, int maxDiffs, ref bool exactMatch)
        {
            int difference = StringDifference(first, second);
            exactMatch = (difference == 0);
            return difference <= maxDiffs;
        }
    }
}
