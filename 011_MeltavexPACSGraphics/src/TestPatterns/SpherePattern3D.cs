/*
 * Volume pattern of a sphere centred in its region, with a radius of half the smallest side, whose
 * unsigned 16-bit values fall off with distance from the centre.
 */
using System;

namespace Meltavex.PACS.Graphics.TestPatterns
{
    public class SpherePattern3D : PatternBase
    {
        Vector3 center_;
        float radius_;
        float power_;

        public SpherePattern3D(PixelRegion region, float power) :
            base(region)
        {
            center_ = new Vector3(region.X1 + region.X2, region.Y1 + region.Y2, region.Z1 + region.Z2) / 2;
            radius_ = Math.Min(region.Width, Math.Min(region.Height, region.Depth)) / 2.0f;
            power_ = power;
        }

        public override void GetPixelValue(int x, int y, int z, out PixelValue pv)
        {
            float distanceFromSphere = Vector3.Distance(center_, new Vector3(x, y, z)) / radius_;
            // With d as the distance divided by the radius, the value is (max(0, 1 - d^power) -
            // 0.5) * 2000 + 32768: 33768 at the centre and 31768 at or beyond the surface.
            PixelValue.SetUShort(
                (ushort)((Math.Max(0, 1 - Math.Pow(distanceFromSphere, power_)) - 0.5) * 2000 - (-32768)),
                out pv);
        }

        public override void GetPixelValue(int x, int y, out PixelValue pv)
        {
            GetPixelValue(x, y, (int)radius_, out pv);
        }
    }
}
