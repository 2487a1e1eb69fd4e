using System;
using System.Linq;
using System.Linq.Expressions;
using System.Text.RegularExpressions;

namespace Meltavex.PACS.Data
{
    /// <summary>
    /// Filters of in-memory study queries.
    /// </summary>
    public static class QueryableExtensions
    {
        /// <summary>
        /// Keeps the items whose selected text matches the pattern, ignoring case; '*' stands for
        /// any run of characters and '?' for one character, as in DICOM queries.
        /// </summary>
        public static IQueryable<T> WhereLike<T>(this IQueryable<T> query, Expression<Func<T, string>> selector, string pattern)
        {
            Regex regex = new Regex("^" + Regex.Escape(pattern).Replace(@"\*", ".*").Replace(@"\?", ".") + "$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            Func<T, string> value = selector.Compile();
            return query.Where(item => value(item) != null && regex.IsMatch(value(item)));
        }
    }
}
