using System;

namespace Meltavex.PACS.Graphics.TestPatterns
{

    public class CirclePattern : PatternBase
    {
        // This pattern draws a circle.
        private Vector3 center_;
        /// <summary>
        /// Center and radius fit the largest circle inside the region, centered on it.
        /// </summary>
        private float radius_;

        public CirclePattern(PixelRegion region) : base(region)
        {
            // For region x 0..10, y 0..6, the center is (5,3) and the radius is 3.
            center_ = new Vector3(region.X1 + region.X2, region.Y1 + region.Y2, 0.0f) / 2.0f;
            radius_ = Math.Min(region.Width, region.Height) / 2.0f;
        }

        public override void GetPixelValue(int x, int y, int z, out PixelValue pv)
        {
            GetPixelValue(x, y, out pv);
        }

        public override void GetPixelValue(int x, int y, out PixelValue pv)
        {
            // This is the center of the pixel in the absolute frame.
            Vector3 voxelPosition = new Vector3(x + 0.5f, y + 0.5f, 0.0f);
            // This is the distance of the pixel from the center of the circle.
            float distance = Vector3.Distance(center_, voxelPosition);
            // We use just the pixel center to determine if a pixel has no alpha at all (much faster).
            // Or if we should do subsampling to find out how much alpha to use (returns a float).
            if (Math.Abs(distance - radius_) < 0.7071f)
            {
                // This pixel is on the edge of the circle.
                const float step = .25f;
                int alphaNumerator = 0;
                int alphaDenominator = 0;
                // Steps of 0.25 from 0 to 1 inclusive give a 5x5 grid of 25 samples. Alpha is the
                // fraction of those samples inside the circle.
                for (float dy = 0.0f; dy <= 1.0f; dy+= step)
                {
                    for (float dx = 0.0f; dx <= 1.0f; dx+= step)
                    {
                        Vector3 samplePosition = new Vector3(x + dx, y + dy, 0.0f);
                        if (Vector3.Distance(center_, samplePosition) < radius_) alphaNumerator++;
                        alphaDenominator++;
                    }
                }

                PixelValue.SetFloat(1.0f, 1.0f, 1.0f, alphaNumerator/(float)alphaDenominator, out pv);
                return;
            }
            if (distance < radius_)
            {
                // This pixel is entirely inside the circle.
                PixelValue.SetFloat(1.0f, 1.0f, 1.0f, 1.0f, out pv);
                return;
            }

            // This pixel is entirely outside the circle.
            PixelValue.SetFloat(1.0f, 1.0f, 1.0f, 0.0f, out pv);
        }
    }

}
