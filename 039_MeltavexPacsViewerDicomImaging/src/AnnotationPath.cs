/*
 * Base for annotations defined by a list of points: it exposes the points and completion state to
 * XML serialization, needs at least two points to be valid, and bounds the shape by the smallest
 * rectangle holding every point.
 */
namespace Meltavex.Pacs.ViewerDicomImaging
{
    using Meltavex.Common.DicomImaging;
    using Meltavex.Common.DicomImaging.Interfaces;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.Linq;
    using System.Linq.Expressions;
    using System.Xml.Serialization;

    public abstract class AnnotationPath : AnnotationDrawing
    {
        /// <summary>
        /// Serialized copy of Points; assigning it replaces the point list.
        /// </summary>
        [XmlArray("points")]
        public PointF[] XmlPoints
        {
            get
            {
                return Points.ToArray();
            }

            set
            {
                Points = value;
            }
        }

        /// <summary>
        /// The setter ignores the incoming value and always sets Complete to true, so any
        /// deserialized annotation comes back complete.
        /// </summary>
        [XmlElement("pointsValid")]
        public bool PointsValid
        {
            get
            {
                return Complete;
            }                

            set
            {
                Complete = true;
            }
        }

        public override bool IsValid()
        {
            return Points.Count > 1;
        }
        
        public override RectangleF GetContainingRectFImageCoords()
        {
            return GetContainingRectFImageCoords(Points);
        }

        /// <summary>
        /// Tracks the minimum and maximum X and Y in one pass, and null or empty input gives
        /// RectangleF.Empty. Example: (2,5), (7,1) and (4,9) yield the corners (2,1) and (7,9).
        /// </summary>
        public static RectangleF GetContainingRectFImageCoords(IList<PointF> points)
        {
            if (points == null || points.Count == 0)
                return RectangleF.Empty;

            float minX = points[0].X;
            float maxX = minX;
            float minY = points[0].Y;
            float maxY = minY;

            foreach (var pt in points)
            {
                if (pt.X < minX)
                    minX = pt.X;

                if (pt.Y < minY)
                    minY = pt.Y;

                if (pt.X > maxX)
                    maxX = pt.X;

                if (pt.Y > maxY)
                    maxY = pt.Y;
            }

            return RectFFromPoints(new PointF(minX, minY), new PointF(maxX, maxY));
        }
    }
}
