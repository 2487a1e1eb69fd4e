/*
 * Draws simple outline bitmaps for the CC and MLO views on a filled background, gray for a prior
 * image and black for a current one. The public Generate methods only forward to private builders.
 * The builders scale every point from fractions of the requested size, so the drawing stretches
 * with any width and height. The L coordinates mirror the R ones horizontally, with x becoming 1
 * minus x, and only the exact values "R" and "L" select a shape. The CC builder draws one smooth
 * curve through three points, while the MLO builder draws a chain of Bezier segments plus one
 * straight line.
 */
using System.Drawing;

namespace Meltavex.Pacs.ViewerDicomImaging
{
    public static class ImageGeneration
    {
        /// <summary>
        /// Background for prior images is a mid gray of 85 out of 255 per channel, which sets it
        /// apart from the black used for current images.
        /// </summary>
        private static Color PriorBackgroundColor = Color.FromArgb(85, 85, 85);
        private static Color CurrentBackgroundColor = Color.Black;

        public static Bitmap GenerateCCBitmap(Size size, string laterality, bool forPrior)
        {
            return CreateCCBitmap(size, laterality, forPrior);
        }

        public static Bitmap GenerateMLOBitmap(Size size, string laterality, bool forPrior)
        {
            return CreateMLOBitmap(size, laterality, forPrior);
        }

        private static Bitmap CreateCCBitmap(Size size, string laterality, bool forPrior)
        {
            Bitmap bitmap = new Bitmap(size.Width, size.Height);

            using (Graphics graph = Graphics.FromImage(bitmap))
            {
                graph.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
                graph.FillRectangle(new SolidBrush(forPrior ? PriorBackgroundColor : CurrentBackgroundColor), 0, 0, size.Width, size.Height);

                // The points start at (0,0); if laterality is neither "R" nor "L", the curve is
                // drawn through three identical origin points.
                Point t, b, m;
                t = new Point();
                m = new Point();
                b = new Point();
                switch (laterality)
                {
                    case "R":
                        // Example for a 200 by 400 size with "R": m becomes (60, 200), while t and
                        // b sit near the right edge at y 50 and y 350, so the curve bows leftward
                        // from the right side.
                        t = new Point((int)(size.Width * 0.95f), (int)(size.Height * 0.125f));
                        m = new Point((int)(size.Width * 0.3f), (int)(size.Height * 0.5f));
                        b = new Point((int)(size.Width * 0.95f), (int)(size.Height * 0.875f));
                        break;
                    case "L":
                        t = new Point((int)(size.Width * 0.05f), (int)(size.Height * 0.125f));
                        m = new Point((int)(size.Width * 0.7f), (int)(size.Height * 0.5f));
                        b = new Point((int)(size.Width * 0.05f), (int)(size.Height * 0.875f));
                        break;
                }
                Point[] points = { t, m, b };

                // DrawCurve draws a cardinal spline through t, m and b with tension 0.75, which
                // gives a rounded arc rather than two straight segments.
                graph.DrawCurve(new Pen(Color.White, 1), points, 0.75f);
            }

            return bitmap;
        }

        private static Bitmap CreateMLOBitmap(Size size, string laterality, bool forPrior)
        {
            Bitmap bitmap = new Bitmap(size.Width, size.Height);

            Graphics graph = Graphics.FromImage(bitmap);
            graph.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;

            graph.FillRectangle(new SolidBrush(forPrior ? PriorBackgroundColor : CurrentBackgroundColor), 0, 0, size.Width, size.Height);

            // Both arrays stay null unless laterality is "R" or "L".
            Point[] points = null;
            Point[] lines = null;

            switch (laterality)
            {
                case "R":
                    // Thirteen points are one start point plus four groups of three, the 3n+1
                    // count that DrawBeziers needs, so they form four joined cubic segments; every
                    // fourth point lies on the outline and the points between them are control
                    // points.
                    points = new Point[]{
                        new Point((int)(size.Width * 0.95f), (int)(size.Height * 0.125f)),
                        new Point((int)(size.Width * 0.84f), (int)(size.Height * 0.28f)),
                        new Point((int)(size.Width * 0.72f), (int)(size.Height * 0.37f)),
                        new Point((int)(size.Width * 0.5f), (int)(size.Height * 0.48f)),
                        new Point((int)(size.Width * 0.33f), (int)(size.Height * 0.555f)),
                        new Point((int)(size.Width * 0.31f), (int)(size.Height * 0.7f)),
                        new Point((int)(size.Width * 0.39f), (int)(size.Height * 0.78f)),
                        new Point((int)(size.Width * 0.49f), (int)(size.Height * 0.85f)),
                        new Point((int)(size.Width * 0.65f), (int)(size.Height * 0.85f)),
                        new Point((int)(size.Width * 0.75f), (int)(size.Height * 0.83)),
                        new Point((int)(size.Width * 0.85f), (int)(size.Height * 0.81f)),
                        new Point((int)(size.Width * 0.93f), (int)(size.Height * 0.8f)),
                        new Point((int)(size.Width * 0.95f), (int)(size.Height * 0.875f))};

                    // A single straight segment near the top right, running from 0.78 to 0.98 of
                    // the width and from 0.02 to 0.4 of the height.
                    lines = new Point[] {
                        new Point((int)(size.Width * 0.78f), (int)(size.Height * 0.02f)),
                        new Point((int)(size.Width * 0.98f), (int)(size.Height * 0.4f)) };
                    break;
                case "L":
                    points = new Point[]{
                        new Point((int)(size.Width * 0.05f), (int)(size.Height * 0.125f)),
                        new Point((int)(size.Width * 0.16f), (int)(size.Height * 0.28f)),
                        new Point((int)(size.Width * 0.28f), (int)(size.Height * 0.37f)),
                        new Point((int)(size.Width * 0.5f), (int)(size.Height * 0.48f)),
                        new Point((int)(size.Width * 0.67f), (int)(size.Height * 0.555f)),
                        new Point((int)(size.Width * 0.69f), (int)(size.Height * 0.7f)),
                        new Point((int)(size.Width * 0.61f), (int)(size.Height * 0.78f)),
                        new Point((int)(size.Width * 0.51f), (int)(size.Height * 0.85f)),
                        new Point((int)(size.Width * 0.35f), (int)(size.Height * 0.85f)),
                        new Point((int)(size.Width * 0.25f), (int)(size.Height * 0.83)),
                        new Point((int)(size.Width * 0.15f), (int)(size.Height * 0.81f)),
                        new Point((int)(size.Width * 0.07f), (int)(size.Height * 0.8f)),
                        new Point((int)(size.Width * 0.05f), (int)(size.Height * 0.875f))};

                    lines = new Point[] {
                        new Point((int)(size.Width * 0.22f), (int)(size.Height * 0.02f)),
                        new Point((int)(size.Width * 0.02f), (int)(size.Height * 0.4f)) };
                    break;
            }
            // The same one-pixel white pen draws both the Bezier outline and the straight segment.
            Pen pen = new Pen(Color.White, 1);
            graph.DrawBeziers(pen, points);
            graph.DrawLines(pen, lines);

            return bitmap;
        }
    }
}
