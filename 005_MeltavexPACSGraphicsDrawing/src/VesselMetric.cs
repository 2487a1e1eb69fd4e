/*
 * Derives vessel cross-section sizes at a spline location from its perimeter points; Calculate
 * must run after Perimeter is set, and it fills the diameter and area fields.
 */
namespace Meltavex.PACS.Graphics.Drawing
{
    using System;

    public class VesselMetric
    {
        public SplineLocation Location;
        public float Area;           // mm squared
        public float DiameterAvg;    // mm
        public float DiameterMin;    // mm
        public float DiameterMax;    // mm
        public Vector3[] Perimeter;  // mm

        public void Calculate()
        {
            var minDiam = float.MaxValue;
            var maxDiam = float.MinValue;
            var sumDiam = (float) 0;
            var sumQuadDiam = (double) 0;
            for (var i = 0; i < Perimeter.Length / 2; i++)
            {
                // Point i pairs with the point half the ring later; with an odd count the last
                // point is unused.
                var diamVector = Perimeter[i] - Perimeter[Perimeter.Length / 2 + i];
                var d = diamVector.Length;
                var r = d / 2;
                minDiam = Math.Min(minDiam, d);
                maxDiam = Math.Max(maxDiam, d);
                sumDiam += d;
                // Each pair adds pi r squared over 36, so with 36 pairs (72 points) Area is the
                // mean circle area of the measured diameters.
                sumQuadDiam += Math.PI/36.0 * r * r;
            }
            DiameterMin = minDiam;
            DiameterMax = maxDiam;
            DiameterAvg = sumDiam / (Perimeter.Length / 2);
            Area        = (float) sumQuadDiam;
        }
    }
}
