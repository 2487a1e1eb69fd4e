/*
 * Samples a pixel stream at a fractional position with cubic weighting. It builds the result from
 * eight integer-position reads, blended by successive linear interpolations along Z, then Y, then
 * X. The private helper makes those reads relative to the stream's region origin and returns them
 * as four-component vectors.
 */
using System;

namespace Meltavex.PACS.Graphics.Drawing
{
    static class PixelStreamExtension
    {
        internal static PixelValue GetPixelIntensityTriCubic(this PixelStream pixStream, Vector3 textureSpace)
        {
            // set up coordinates
            var src = new Vector3((float)Math.Floor(textureSpace.X), (float)Math.Floor(textureSpace.Y), (float)Math.Floor(textureSpace.Z));
            var fra = textureSpace - src;

            Vector3 fSquared = fra * fra;
            Vector3 omfrp1 = Vector3.AllOne - fra;
            Vector3 omfrp1Squared = omfrp1 * omfrp1;

            // Computes cubic weights per axis from the fractional part f. g0+g1 becomes the blend
            // factor, and h0 and h1 the two read positions. For example, f = 0 gives g0g1 = 5/6
            // and h0 = src + 0.3, truncated to src.
            Vector3 g0 = 1.0f / 6.0f * (omfrp1Squared * omfrp1);
            Vector3 g1 = 2.0f / 3.0f - 1.0f / 2.0f * fSquared * (2.0f - fra);
            Vector3 g2 = 2.0f / 3.0f - 1.0f / 2.0f * omfrp1Squared * (2.0f - fra);
            Vector3 g3 = 1.0f / 6.0f * (fSquared * fra);
            Vector3 g0g1 = g0 + g1;
            Vector3 g2g3 = g2 + g3;

            Vector3 h0 = g1 / g0g1 - 0.5f + src;
            Vector3 h1 = g3 / g2g3 + 1.5f + src;

            // read eight texels
            var tex000 = pixStream.GetPixelIntensity((int)h0.X, (int)h0.Y, (int)h0.Z);
            var tex001 = pixStream.GetPixelIntensity((int)h0.X, (int)h0.Y, (int)h1.Z);
            var tex010 = pixStream.GetPixelIntensity((int)h0.X, (int)h1.Y, (int)h0.Z);
            var tex011 = pixStream.GetPixelIntensity((int)h0.X, (int)h1.Y, (int)h1.Z);
            var tex100 = pixStream.GetPixelIntensity((int)h1.X, (int)h0.Y, (int)h0.Z);
            var tex101 = pixStream.GetPixelIntensity((int)h1.X, (int)h0.Y, (int)h1.Z);
            var tex110 = pixStream.GetPixelIntensity((int)h1.X, (int)h1.Y, (int)h0.Z);
            var tex111 = pixStream.GetPixelIntensity((int)h1.X, (int)h1.Y, (int)h1.Z);

            // Lerp(a, b, t) gives t·b + (1−t)·a, so the h0 sample gets weight g0+g1 and the h1
            // sample the rest.
            tex000 = Vector4.Lerp(tex001, tex000, g0g1.Z);
            tex010 = Vector4.Lerp(tex011, tex010, g0g1.Z);
            tex100 = Vector4.Lerp(tex101, tex100, g0g1.Z);
            tex110 = Vector4.Lerp(tex111, tex110, g0g1.Z);

            tex000 = Vector4.Lerp(tex010, tex000, g0g1.Y);
            tex100 = Vector4.Lerp(tex110, tex100, g0g1.Y);

            tex000 = Vector4.Lerp(tex100, tex000, g0g1.X);

            return new PixelValue()
            {
                R = tex000.X,
                G = tex000.Y,
                B = tex000.Z,
                A = tex000.W,
            };
        }

        private static Vector4 GetPixelIntensity(this PixelStream pixStream, int tx, int ty, int tz)
        {
            PixelValue pv;
            // Coordinates are relative to the region, so (0, 0, 0) reads the pixel at its X1, Y1,
            // Z1 corner.
            pixStream.GetPixelValue(tx + pixStream.PixelRegion.X1, ty + pixStream.PixelRegion.Y1, tz + pixStream.PixelRegion.Z1, out pv);

            return (Vector4)pv;
        }
    }
}
