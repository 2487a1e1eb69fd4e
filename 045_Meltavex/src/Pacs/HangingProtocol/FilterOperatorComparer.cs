using System;
using System.Collections.Generic;

namespace Meltavex.Pacs.HangingProtocol
{
    /// <summary>
    /// Static class to handle comparision logic for filter operators.
    /// </summary>
    internal static class FilterOperatorComparer
    {
        /// <summary>
        /// Checks to see if a given item is in the specified range (inclusive).
        /// </summary>
        /// <param name="r1">The first end point of the range.</param>
        /// <param name="r2">The second endpoint of the range.</param>
        /// <param name="v">The value to check.</param>
        /// <returns>True if r1 <= v <= r2.</returns>
        public static bool IsInRange(this decimal r1, decimal r2, decimal v)
        {
            // Both endpoints are included, and r1 is expected to be the lower one. If the
            // endpoints are reversed (r1 = 10, r2 = 5), no value is in range: v = 7 returns false.
            return v >= r1 && v <= r2;
        }

        /// <summary>
        /// Checks to see if a given item is in the specified range (inclusive).
        /// </summary>
        /// <param name="r1">The first end point of the range.</param>
        /// <param name="r2">The second endpoint of the range.</param>
        /// <param name="v">The value to check.</param>
        /// <returns>True if r1 <= v <= r2.</returns>
        public static bool IsInRange(this double r1, double r2, double v)
        {
            // Any comparison involving NaN is false, so a NaN value or endpoint gives false here.
            return v >= r1 && v <= r2;
        }

        /// <summary>
        /// Checks to see if a given item is in the specified range (inclusive).
        /// </summary>
        /// <param name="r1">The first end point of the range.</param>
        /// <param name="r2">The second endpoint of the range.</param>
        /// <param name="v">The value to check.</param>
        /// <returns>True if r1 <= v <= r2.</returns>
        public static bool IsInRange(this float r1, float r2, float v)
        {
            // As with double, NaN anywhere gives false.
            return v >= r1 && v <= r2;
        }

        /// <summary>
        /// Checks to see if a given item is in the specified range (inclusive).
        /// </summary>
        /// <param name="r1">The first end point of the range.</param>
        /// <param name="r2">The second endpoint of the range.</param>
        /// <param name="v">The value to check.</param>
        /// <returns>True if r1 <= v <= r2.</returns>
        public static bool IsInRange(this int r1, int r2, int v)
        {
            return v >= r1 && v <= r2;
        }

        /// <summary>
        /// Checks to see if a given item is in the specified range (inclusive).
        /// </summary>
        /// <param name="r1">The first end point of the range.</param>
        /// <param name="r2">The second endpoint of the range.</param>
        /// <param name="v">The value to check.</param>
        /// <returns>True if r1 <= v <= r2.</returns>
        public static bool IsInRange(this long r1, long r2, long v)
        {
            return v >= r1 && v <= r2;
        }

        /// <summary>
        /// Checks to see if a given item is in the specified range (inclusive).
        /// </summary>
        /// <param name="r1">The first end point of the range.</param>
        /// <param name="r2">The second endpoint of the range.</param>
        /// <param name="v">The value to check.</param>
        /// <returns>True if r1 <= v <= r2.</returns>
        public static bool IsInRange(this short r1, short r2, short v)
        {
            return v >= r1 && v <= r2;
        }

        /// <summary>
        /// Checks to see if a given item is in the specified range (inclusive).
        /// </summary>
        /// <param name="r1">The first end point of the range.</param>
        /// <param name="r2">The second endpoint of the range.</param>
        /// <param name="v">The value to check.</param>
        /// <returns>True if r1 <= v <= r2.</returns>
        public static bool IsInRange(this ulong r1, ulong r2, ulong v)
        {
            return v >= r1 && v <= r2;
        }

        /// <summary>
        /// Checks to see if a given item is in the specified range (inclusive).
        /// </summary>
        /// <param name="r1">The first end point of the range.</param>
        /// <param name="r2">The second endpoint of the range.</param>
        /// <param name="v">The value to check.</param>
        /// <returns>True if r1 <= v <= r2.</returns>
        public static bool IsInRange(this ushort r1, ushort r2, ushort v)
        {
            return v >= r1 && v <= r2;
        }

        /// <summary>
        /// Checks to see if a given item is in the specified range (inclusive).
        /// </summary>
        /// <param name="r1">The first end point of the range.</param>
        /// <param name="r2">The second endpoint of the range.</param>
        /// <param name="v">The value to check.</param>
        /// <returns>True if r1 <= v <= r2.</returns>
        public static bool IsInRange(this DateTime r1, DateTime r2, DateTime v)
        {
            // DateTime comparison uses ticks only and ignores Kind, so a local time and a UTC time
            // with the same ticks compare as equal.
            return v >= r1 && v <= r2;
        }

        /// <summary>
        /// This is the strict complement of IsInRange for ordered endpoints: the endpoints
        /// themselves count as inside. With reversed endpoints (r1 = 10, r2 = 5), every value is
        /// outside.
        /// </summary>
        public static bool IsOutsideRange(this decimal r1, decimal r2, decimal v)
        {
            return v < r1 || v > r2;
        }

        public static bool IsOutsideRange(this double r1, double r2, double v)
        {
            // For NaN, both comparisons are false, so NaN is neither in range nor outside it.
            return v < r1 || v > r2;
        }

        public static bool IsOutsideRange(this float r1, float r2, float v)
        {
            return v < r1 || v > r2;
        }

        public static bool IsOutsideRange(this int r1, int r2, int v)
        {
            return v < r1 || v > r2;
        }

        public static bool IsOutsideRange(this long r1, long r2, long v)
        {
            return v < r1 || v > r2;
        }

        public static bool IsOutsideRange(this short r1, short r2, short v)
        {
            return v < r1 || v > r2;
        }

        public static bool IsOutsideRange(this ulong r1, ulong r2, ulong v)
        {
            return v < r1 || v > r2;
        }

        public static bool IsOutsideRange(this ushort r1, ushort r2, ushort v)
        {
            return v < r1 || v > r2;
        }

        /// <summary>
        /// The threshold comes first and the value second. IsGreaterOrEqual(5, 7) asks whether 7
        /// &gt;= 5 and returns true.
        /// </summary>
        public static bool IsGreaterOrEqual(this decimal t, decimal v)
        {
            return v >= t;
        }

        public static bool IsGreaterOrEqual(this double t, double v)
        {
            // A NaN threshold or value returns false.
            return v >= t;
        }

        public static bool IsGreaterOrEqual(this float t, float v)
        {
            return v >= t;
        }

        public static bool IsGreaterOrEqual(this int t, int v)
        {
            return v >= t;
        }

        public static bool IsGreaterOrEqual(this long t, long v)
        {
            return v >= t;
        }

        public static bool IsGreaterOrEqual(this short t, short v)
        {
            return v >= t;
        }

        public static bool IsGreaterOrEqual(this ulong t, ulong v)
        {
            return v >= t;
        }

        public static bool IsGreaterOrEqual(this ushort t, ushort v)
        {
            return v >= t;
        }

        /// <summary>
        /// The argument order matches IsGreaterOrEqual: IsLessOrEqual(5, 7) asks whether 7 &lt;= 5
        /// and returns false.
        /// </summary>
        public static bool IsLessOrEqual(this decimal t, decimal v)
        {
            return v <= t;
        }

        public static bool IsLessOrEqual(this double t, double v)
        {
            return v <= t;
        }

        public static bool IsLessOrEqual(this float t, float v)
        {
            return v <= t;
        }

        public static bool IsLessOrEqual(this int t, int v)
        {
            return v <= t;
        }

        public static bool IsLessOrEqual(this long t, long v)
        {
            return v <= t;
        }

        public static bool IsLessOrEqual(this short t, short v)
        {
            return v <= t;
        }

        public static bool IsLessOrEqual(this ulong t, ulong v)
        {
            return v <= t;
        }

        public static bool IsLessOrEqual(this ushort t, ushort v)
        {
            return v <= t;
        }

        /// <summary>
        /// The comparison is strict, so a value equal to the threshold returns false:
        /// IsGreaterThan(5, 5) is false.
        /// </summary>
        public static bool IsGreaterThan(this decimal t, decimal v)
        {
            return v > t;
        }

        public static bool IsGreaterThan(this double t, double v)
        {
            return v > t;
        }

        public static bool IsGreaterThan(this float t, float v)
        {
            return v > t;
        }

        public static bool IsGreaterThan(this int t, int v)
        {
            return v > t;
        }

        public static bool IsGreaterThan(this long t, long v)
        {
            return v > t;
        }

        public static bool IsGreaterThan(this short t, short v)
        {
            return v > t;
        }

        public static bool IsGreaterThan(this ulong t, ulong v)
        {
            return v > t;
        }

        public static bool IsGreaterThan(this ushort t, ushort v)
        {
            return v > t;
        }

        /// <summary>
        /// The comparison is strict, so IsLessThan(5, 5) is false. Threshold first, value second.
        /// </summary>
        public static bool IsLessThan(this decimal t, decimal v)
        {
            return v < t;
        }

        public static bool IsLessThan(this double t, double v)
        {
            return v < t;
        }

        public static bool IsLessThan(this float t, float v)
        {
            return v < t;
        }

        public static bool IsLessThan(this int t, int v)
        {
            return v < t;
        }

        public static bool IsLessThan(this long t, long v)
        {
            return v < t;
        }

        public static bool IsLessThan(this short t, short v)
        {
            return v < t;
        }

        public static bool IsLessThan(this ulong t, ulong v)
        {
            return v < t;
        }

        public static bool IsLessThan(this ushort t, ushort v)
        {
            return v < t;
        }

        /// <summary>
        /// The match ignores surrounding whitespace and case: " ct " matches "CT". An empty dataset
        /// returns false.
        /// </summary>
        public static bool IsMemberOf(this IEnumerable<String> dataset, String v)
        {
            bool matchFound = false;
            // The probe is normalised once, before the loop, so that each element needs only its
            // own Trim and ToUpper.
            String trimString = v.Trim().ToUpper();

            foreach (String element in dataset)
            {
                // ToUpper uses the current culture, so which strings fold together depends on the
                // culture the thread runs under.
                if (trimString == element.Trim().ToUpper())
                {
                    matchFound = true;
                    // Stops at the first match, so duplicate entries in the dataset do not change
                    // the result.
                    break;
                }
            }

            return matchFound;
        }

        /// <summary>
        /// Decimal equality is by value, so 1.0m matches 1.00m. An empty dataset returns false.
        /// </summary>
        public static bool IsMemberOf(this IEnumerable<decimal> dataset, decimal v)
        {
            bool matchFound = false;

            foreach (decimal element in dataset)
            {
                if (element == v)
                {
                    matchFound = true;
                    break;
                }
            }

            return matchFound;
        }

        public static bool IsMemberOf(this IEnumerable<double> dataset, double v)
        {
            bool matchFound = false;

            foreach (double element in dataset)
            {
                // Exact floating-point equality: 0.1 + 0.2 does not match 0.3, and NaN never
                // matches, not even NaN.
                if (element == v)
                {
                    matchFound = true;
                    break;
                }
            }

            return matchFound;
        }

        public static bool IsMemberOf(this IEnumerable<float> dataset, float v)
        {
            bool matchFound = false;

            foreach (float element in dataset)
            {
                // Exact float equality, as for double. NaN never matches.
                if (element == v)
                {
                    matchFound = true;
                    break;
                }
            }

            return matchFound;
        }

        public static bool IsMemberOf(this IEnumerable<int> dataset, int v)
        {
            bool matchFound = false;

            foreach (int element in dataset)
            {
                if (element == v)
                {
                    matchFound = true;
                    break;
                }
            }

            return matchFound;
        }

        public static bool IsMemberOf(this IEnumerable<long> dataset, long v)
        {
            bool matchFound = false;

            foreach (long element in dataset)
            {
                if (element == v)
                {
                    matchFound = true;
                    break;
                }
            }

            return matchFound;
        }

        public static bool IsMemberOf(this IEnumerable<short> dataset, short v)
        {
            bool matchFound = false;

            foreach (short element in dataset)
            {
                if (element == v)
                {
                    matchFound = true;
                    break;
                }
            }

            return matchFound;
        }

        public static bool IsMemberOf(this IEnumerable<ulong> dataset, ulong v)
        {
            bool matchFound = false;

            foreach (ulong element in dataset)
            {
                if (element == v)
                {
                    matchFound = true;
                    break;
                }
            }

            return matchFound;
        }

        public static bool IsMemberOf(this IEnumerable<ushort> dataset, ushort v)
        {
            bool matchFound = false;

            foreach (ushort element in dataset)
            {
                if (element == v)
                {
                    matchFound = true;
                    break;
                }
            }

            return matchFound;
        }

        public static bool IsMemberOf(this IEnumerable<DateTime> dataset, DateTime v)
        {
            bool matchFound = false;

            foreach (DateTime element in dataset)
            {
                // DateTime equality compares ticks and ignores Kind, as in IsInRange.
                if (element == v)
                {
                    matchFound = true;
                    break;
                }
            }

            return matchFound;
        }

        /// <summary>
        /// Defined as the negation of IsMemberOf, so the same trimming and case folding apply. An
        /// empty dataset returns true.
        /// </summary>
        public static bool IsNotMemberOf(this IEnumerable<String> dataset, String v)
        {
            return !IsMemberOf(dataset, v);
        }

        public static bool IsNotMemberOf(this IEnumerable<decimal> dataset, decimal v)
        {
            return !IsMemberOf(dataset, v);
        }

        public static bool IsNotMemberOf(this IEnumerable<double> dataset, double v)
        {
            return !IsMemberOf(dataset, v);
        }

        public static bool IsNotMemberOf(this IEnumerable<float> dataset, float v)
        {
            return !IsMemberOf(dataset, v);
        }

        public static bool IsNotMemberOf(this IEnumerable<int> dataset, int v)
        {
            return !IsMemberOf(dataset, v);
        }

        public static bool IsNotMemberOf(this IEnumerable<long> dataset, long v)
        {
            return !IsMemberOf(dataset, v);
        }

        public static bool IsNotMemberOf(this IEnumerable<short> dataset, short v)
        {
            return !IsMemberOf(dataset, v);
        }

        public static bool IsNotMemberOf(this IEnumerable<ulong> dataset, ulong v)
        {
            return !IsMemberOf(dataset, v);
        }

        public static bool IsNotMemberOf(this IEnumerable<ushort> dataset, ushort v)
        {
            return !IsMemberOf(dataset, v);
        }

        /// <summary>
        /// Defined as the negation of IsMemberOf, so for every overload an empty dataset returns
        /// true.
        /// </summary>
        public static bool IsNotMemberOf(this IEnumerable<DateTime> dataset, DateTime v)
        {
            return !IsMemberOf(dataset, v);
        }
    }
}
