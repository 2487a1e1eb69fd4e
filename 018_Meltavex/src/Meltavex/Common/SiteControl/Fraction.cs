using System;

namespace Meltavex.Common.SiteControl
{
    /// <summary>
    /// A ratio of two whole numbers, such as the share of connection requests sent to a replica
    /// (1/4 sends one request in four).
    /// </summary>
    [Serializable]
    public struct Fraction : IEquatable<Fraction>
    {
        public static readonly Fraction Zero = new Fraction(0, 1);

        public readonly long Numerator;
        public readonly long Denominator;

        /// <summary>
        /// Neither argument is checked, so a zero denominator is kept; default(Fraction) is 0/0,
        /// unlike Zero.
        /// </summary>
        public Fraction(long numerator, long denominator)
        {
            Numerator = numerator;
            Denominator = denominator;
        }

        public bool IsZero
        {
            get { return Numerator == 0; }
        }

        /// <summary>
        /// Returns the same ratio in lowest terms with a positive denominator, e.g. 25/100 gives 1/4.
        /// </summary>
        public Fraction GetReduced()
        {
            // Example: 6/-8 gives a divisor of 2, negated because the denominator is negative, so
            // the result is -3/4.
            long divisor = GreatestCommonDivisor(Math.Abs(Numerator), Math.Abs(Denominator));
            if (Denominator < 0)
                divisor = -divisor;
            return new Fraction(Numerator / divisor, Denominator / divisor);
        }

        public double ToDouble()
        {
            // The division is done in double, so a zero denominator yields infinity or NaN instead
            // of throwing.
            return (double)Numerator / Denominator;
        }

        public bool Equals(Fraction other)
        {
            // Compares the stored numbers, so 1/4 and 2/8 are unequal unless both are reduced
            // first.
            return Numerator == other.Numerator && Denominator == other.Denominator;
        }

        public override bool Equals(object obj)
        {
            return obj is Fraction && Equals((Fraction)obj);
        }

        public override int GetHashCode()
        {
            return Numerator.GetHashCode() ^ Denominator.GetHashCode();
        }

        public static bool operator ==(Fraction left, Fraction right)
        {
            return left.Equals(right);
        }

        public static bool operator !=(Fraction left, Fraction right)
        {
            return !left.Equals(right);
        }

        private static long GreatestCommonDivisor(long a, long b)
        {
            while (b != 0)
            {
                long remainder = a % b;
                a = b;
                b = remainder;
            }
            // For 0/0 the loop leaves 0; returning 1 lets GetReduced return such a fraction
            // unchanged instead of dividing by zero.
            return a == 0 ? 1 : a;
        }
    }
}
