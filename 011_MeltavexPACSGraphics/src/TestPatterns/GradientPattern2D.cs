using System;

namespace Meltavex.PACS.Graphics.TestPatterns
{

    /// <summary>
    /// The color follows the projection of each pixel onto the start-&gt;end line. Colors are
    /// clamped beyond either end.
    /// </summary>
    public class GradientPattern2D : PatternBase
    {
        /// <summary>
        /// This pattern interpolates colors linearly between the start and end points.
        /// </summary>
        Vector2 start_;

        Vector4 startColor_;
        Vector4 endColor_;
        float denominator_;
        Vector2 normalizedDirection_;

        public GradientPattern2D(PixelRegion pixelRegion, Vector2 start, PixelValue startColor,
            Vector2 end, PixelValue endColor) : base(pixelRegion)
        {
            start_ = start;
            startColor_ = (Vector4)startColor;
            endColor_ = (Vector4)endColor;
            // Start and end must differ. Otherwise the length is zero and the division in
            // GetPixelValue is undefined.
            denominator_ = (end - start).Length;
            normalizedDirection_ = Vector2.Normalize(end - start);
        }

        public override void GetPixelValue(int x, int y, out PixelValue pv)
        {
            // This formula gives us a float from 0 to 1.
            float lerpPercent = Vector2.Dot((new Vector2(x,y)) - start_, normalizedDirection_);
            Vector4 tempColor = Vector4.Lerp(startColor_, endColor_, lerpPercent/denominator_);
            // Clamp the value between 0 and 1 so that it doesn't overflow.
            tempColor = Vector4.Clamp(tempColor, Vector4.Zero, new Vector4(1,1,1,1));
            PixelValue.SetFloat(tempColor.X, tempColor.Y, tempColor.Z, tempColor.W, out pv);
        }

        public override void GetPixelValue(int x, int y, int z, out PixelValue pv)
        {
            GetPixelValue(x, y, out pv);
        }
    }

}
