/*
 * Holds a labelled line segment, as start and end points, for drawing a reference on an image.
 */
using System.Drawing;

namespace Meltavex.Pacs.ViewerDicomImaging
{
    public class Reference
    {
        /// <summary>
        /// Start and End are both the image centre, so the segment has zero length. For a 512x256
        /// image both are at (256, 128).
        /// </summary>
        public Reference(bool coplanar, bool frameOfRefDifferent, int width, int height)
        {
            Label = frameOfRefDifferent ? "Different frame of reference" : "";
            Start = new PointF(width * 0.5f, height * 0.5f);
            End = new PointF(width * 0.5f, height * 0.5f);
        }

        public Reference(string label, PointF start, PointF end)
        {
            Label = label;
            Start = start;
            End = end;
        }

        public string Label { get; set; }

        public PointF Start { get; set; }
        
        public PointF End { get; set; }
    }
}
