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
        public static bool IsInRange(decimal r1, decimal r2, decimal v)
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
        public static bool IsInRange(double r1, double r2, double v)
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
        public static bool IsInRange(float r1, float r2, float v)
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
        public static bool IsInRange(int r1, int r2, int v)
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
        public static bool IsInRange(long r1, long r2, long v)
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
        public static bool IsInRange(short r1, short r2, short v)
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
        public static bool IsInRange(ulong r1, ulong r2, ulong v)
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
        public static bool IsInRange(ushort r1, ushort r2, ushort v)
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
        public static bool IsInRange(DateTime r1, DateTime r2, DateTime v)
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
        public static bool IsOutsideRange(decimal r1, decimal r2, decimal v)
        {
            return v < r1 || v > r2;
        }

        public static bool IsOutsideRange(double r1, double r2, double v)
        {
            // For NaN, both comparisons are false, so NaN is neither in range nor outside it.
            return v < r1 || v > r2;
        }

        public static bool IsOutsideRange(float r1, float r2, float v)
        {
            return v < r1 || v > r2;
        }

        public static bool IsOutsideRange(int r1, int r2, int v)
        {
            return v < r1 || v > r2;
        }

        public static bool IsOutsideRange(long r1, long r2, long v)
        {
            return v < r1 || v > r2;
        }

        public static bool IsOutsideRange(short r1, short r2, short v)
        {
            return v < r1 || v > r2;
        }

        public static bool IsOutsideRange(ulong r1, ulong r2, ulong v)
        {
            return v < r1 || v > r2;
        }

        public static bool IsOutsideRange(ushort r1, ushort r2, ushort v)
        {
            return v < r1 || v > r2;
        }

        /// <summary>
        /// The threshold comes first and the value second. IsGreaterOrEqual(5, 7) asks whether 7
        /// &gt;= 5 and returns true.
        /// </summary>
        public static bool IsGreaterOrEqual(decimal t, decimal v)
        {
            return v >= t;
        }

        public static bool IsGreaterOrEqual(double t, double v)
        {
            // A NaN threshold or value returns false.
            return v >= t;
        }

        public static bool IsGreaterOrEqual(float t, float v)
        {
            return v >= t;
        }

        public static bool IsGreaterOrEqual(int t, int v)
        {
            return v >= t;
        }

        public static bool IsGreaterOrEqual(long t, long v)
        {
            return v >= t;
        }

        public static bool IsGreaterOrEqual(short t, short v)
        {
            return v >= t;
        }

        public static bool IsGreaterOrEqual(ulong t, ulong v)
        {
            return v >= t;
        }

        public static bool IsGreaterOrEqual(ushort t, ushort v)
        {
            return v >= t;
        }

        /// <summary>
        /// The argument order matches IsGreaterOrEqual: IsLessOrEqual(5, 7) asks whether 7 &lt;= 5
        /// and returns false.
        /// </summary>
        public static bool IsLessOrEqual(decimal t, decimal v)
        {
            return v <= t;
        }

        public static bool IsLessOrEqual(double t, double v)
        {
            return v <= t;
        }

        public static bool IsLessOrEqual(float t, float v)
        {
            return v <= t;
        }

        public static bool IsLessOrEqual(int t, int v)
        {
            return v <= t;
        }

        public static bool IsLessOrEqual(long t, long v)
        {
            return v <= t;
        }

        public static bool IsLessOrEqual(short t, short v)
        {
            return v <= t;
        }

        public static bool IsLessOrEqual(ulong t, ulong v)
        {
            return v <= t;
        }

        public static bool IsLessOrEqual(ushort t, ushort v)
        {
            return v <= t;
        }

        /// <summary>
        /// The comparison is strict, so a value equal to the threshold returns false:
        /// IsGreaterThan(5, 5) is false.
        /// </summary>
        public static bool IsGreaterThan(decimal t, decimal v)
        {
            return v > t;
        }

        public static bool IsGreaterThan(double t, double v)
        {
            return v > t;
        }

        public static bool IsGreaterThan(float t, float v)
        {
            return v > t;
        }

        public static bool IsGreaterThan(int t, int v)
        {
            return v > t;
        }

        public static bool IsGreaterThan(long t, long v)
        {
            return v > t;
        }

        public static bool IsGreaterThan(short t, short v)
        {
            return v > t;
        }

        public static bool IsGreaterThan(ulong t, ulong v)
        {
            return v > t;
        }

        public static bool IsGreaterThan(ushort t, ushort v)
        {
            return v > t;
        }

        /// <summary>
        /// The comparison is strict, so IsLessThan(5, 5) is false. Threshold first, value second.
        /// </summary>
        public static bool IsLessThan(decimal t, decimal v)
        {
            return v < t;
        }

        public static bool IsLessThan(double t, double v)
        {
            return v < t;
        }

        public static bool IsLessThan(float t, float v)
        {
            return v < t;
        }

        public static bool IsLessThan(int t, int v)
        {
            return v < t;
        }

        public static bool IsLessThan(long t, long v)
        {
            return v < t;
        }

        public static bool IsLessThan(short t, short v)
        {
            return v < t;
        }

        public static bool IsLessThan(ulong t, ulong v)
        {
            return v < t;
        }

        public static bool IsLessThan(ushort t, ushort v)
        {
            return v < t;
        }

        /// <summary>
        /// The match ignores surrounding whitespace and case: " ct " matches "CT". An empty dataset
        /// returns false.
        /// </summary>
        public static bool IsMemberOf(IEnumerable<String> dataset, String v)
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
        public static bool IsMemberOf(IEnumerable<decimal> dataset, decimal v)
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

        public static bool IsMemberOf(IEnumerable<double> dataset, double v)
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

        public static bool IsMemberOf(IEnumerable<float> dataset, float v)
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

        public static bool IsMemberOf(IEnumerable<int> dataset, int v)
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

        public static bool IsMemberOf(IEnumerable<long> dataset, long v)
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

        public static bool IsMemberOf(IEnumerable<short> dataset, short v)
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

        public static bool IsMemberOf(IEnumerable<ulong> dataset, ulong v)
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

        public static bool IsMemberOf(IEnumerable<ushort> dataset, ushort v)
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

        public static bool IsMemberOf(IEnumerable<DateTime> dataset, DateTime v)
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
        public static bool IsNotMemberOf(IEnumerable<String> dataset, String v)
        {
            return !IsMemberOf(dataset, v);
        }

        public static bool IsNotMemberOf(IEnumerable<decimal> dataset, decimal v)
        {
            return !IsMemberOf(dataset, v);
        }

        public static bool IsNotMemberOf(IEnumerable<double> dataset, double v)
        {
            return !IsMemberOf(dataset, v);
        }

        public static bool IsNotMemberOf(IEnumerable<float> dataset, float v)
        {
            return !IsMemberOf(dataset, v);
        }

        public static bool IsNotMemberOf(IEnumerable<int> dataset, int v)
        {
            return !IsMemberOf(dataset, v);
        }

        public static bool IsNotMemberOf(IEnumerable<long> dataset, long v)
        {
            return !IsMemberOf(dataset, v);
        }

        public static bool IsNotMemberOf(IEnumerable<short> dataset, short v)
        {
            return !IsMemberOf(dataset, v);
        }

        public static bool IsNotMemberOf(IEnumerable<ulong> dataset, ulong v)
        {
            return !IsMemberOf(dataset, v);
        }

        public static bool IsNotMemberOf(IEnumerable<ushort> dataset, ushort v)
        {
            return !IsMemberOf(dataset, v);
        }

        /// <summary>
        /// Defined as the negation of IsMemberOf, so for every overload an empty dataset returns
        /// true.
        /// </summary>
        public static bool IsNotMemberOf(IEnumerable<DateTime> dataset, DateTime v)
        {
            return !IsMemberOf(dataset, v);
        }
    }
}
