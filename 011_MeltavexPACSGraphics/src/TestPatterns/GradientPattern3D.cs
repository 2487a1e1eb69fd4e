using System;

namespace Meltavex.PACS.Graphics.TestPatterns
{

    /// <summary>
    /// This is the 3D form of GradientPattern2D. Projection and clamping work the same way, with z
    /// included.
    /// </summary>
    public class GradientPattern3D : PatternBase
    {
        /// <summary>
        /// This pattern interpolates colors linearly between the start and end points.
        /// </summary>
        Vector3 start_;

        Vector4 startColor_;
        Vector4 endColor_;
        float denominator_;
        Vector3 normalizedDirection_;

        public GradientPattern3D(PixelRegion pixelRegion, Vector3 start, PixelValue startColor,
            Vector3 end, PixelValue endColor) : base(pixelRegion)
        {
            start_ = start;
            startColor_ = (Vector4)startColor;
            endColor_ = (Vector4)endColor;
            // Start and end must be distinct points, because this length divides every lookup.
            denominator_ = (end - start).Length;
            normalizedDirection_ = Vector3.Normalize(end - start);
        }

        public override void GetPixelValue(int x, int y, int z, out PixelValue pv)
        {
            // This formula gives us a float from 0 to 1.
            float lerpPercent = Vector3.Dot((new Vector3(x, y, z)) - start_, normalizedDirection_);
            Vector4 tempColor = Vector4.Lerp(startColor_, endColor_, lerpPercent / denominator_);
            // Clamp the value between 0 and 1 so that it doesn't overflow.
            tempColor = Vector4.Clamp(tempColor, Vector4.Zero, new Vector4(1, 1, 1, 1));
            PixelValue.SetFloat(tempColor.X, tempColor.Y, tempColor.Z, tempColor.W, out pv);
        }

        public override void GetPixelValue(int x, int y, out PixelValue pv)
        {
            GetPixelValue(x, y, 0, out pv);
        }
    }

}
