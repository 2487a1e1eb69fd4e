/*
 * Adds alglib.complex extension methods for the modulus, sqrt(x² + y²), and the argument, Atan2(y,
 * x) in radians.
 */
using System;

namespace Meltavex.Pacs.ViewerDicomImaging
{
    static class alglib_extensions
    {
        public static double GetModulus(this alglib.complex c)
        {
            var re = c.x;
            var imag = c.y;
            return Math.Sqrt(re * re + imag * imag);
        }

        public static double GetArgument(this alglib.complex c)
        {
            return Math.Atan2(c.y, c.x);
        }
    }
}
