/*
 * Plain mutable holders for shape and text geometry in floating-point pixel coordinates. They
 * carry data to and from the graphic annotation store: a circle as a center plus one point on its
 * edge, an ellipse as the two endpoints of each axis, a polyline as a point array, and a text with
 * an anchor point. Every property only reads or writes its backing field, so nothing is validated
 * or copied. The annotation class adds 1 to each coordinate when storing these shapes and
 * subtracts 1 when reading them back.
 */
using System.Drawing;
using System.Drawing.Drawing2D;

namespace Meltavex.Common.DicomImaging.Interfaces
{
    /// <summary>
    /// The radius is implied by the distance between Center and PointOnCircumference, e.g. center
    /// (10,10) and edge point (13,14) give a radius of 5.
    /// </summary>
    public class SimpleCircle
    {
        private PointF center;
        private PointF pointoncircumference;
        private bool filled;

        public PointF Center
        {
            get
            {
                return center;
            }
            set
            {
                center = value;
            }
        }

        public PointF PointOnCircumference
        {
            get
            {
                return pointoncircumference;
            }
            set
            {
                pointoncircumference = value;
            }
        }

        public bool Filled
        {
            get
            {
                return filled;
            }
            set
            {
                filled = value;
            }
        }
    }

    /// <summary>
    /// The ellipse is fixed by four points, the two ends of the major axis and the two ends of the
    /// minor axis, and they are stored and read back in that order.
    /// </summary>
    public class SimpleEllipse
    {
        private PointF majorAxisA;
        private PointF majorAxisB;
        private PointF minorAxisA;
        private PointF minorAxisB;
        private bool filled;

        public PointF MajorAxisA
        {
            get
            {
                return majorAxisA;
            }
            set
            {
                majorAxisA = value;
            }
        }

        public PointF MajorAxisB
        {
            get
            {
                return majorAxisB;
            }
            set
            {
                majorAxisB = value;
            }
        }

        public PointF MinorAxisA
        {
            get
            {
                return minorAxisA;
            }
            set
            {
                minorAxisA = value;
            }
        }

        public PointF MinorAxisB
        {
            get
            {
                return minorAxisB;
            }
            set
            {
                minorAxisB = value;
            }
        }

        public bool Filled
        {
            get
            {
                return filled;
            }
            set
            {
                filled = value;
            }
        }
    }

    /// <summary>
    /// The array is held by reference, so changing its elements after assignment changes this
    /// polyline. A closed outline coming from StorePath repeats its first point as its last.
    /// </summary>
    public class SimplePolyLine
    {
        private PointF[] points;
        private bool filled;

        public PointF[] Points
        {
            get
            {
                return points;
            }
            set
            {
                points = value;
            }
        }

        public bool Filled
        {
            get
            {
                return filled;
            }
            set
            {
                filled = value;
            }
        } 
    }

    /// <summary>
    /// LinkAnchorPointAndText becomes the anchor-point visibility flag when stored, and is read
    /// back from that flag.
    /// </summary>
    public class SimpleText
    {
        private string text;
        private PointF anchorpoint;
        private bool linkAnchorpointAndText;

        public string Text
        {
            get
            {
                return text;
            }
            set
            {
                text = value;
            }
        }

        public PointF AnchorPoint
        {
            get
            {
                return anchorpoint;
            }
            set
            {
                anchorpoint = value;
            }
        }
        
        public bool LinkAnchorPointAndText
        {
            get
            {
                return linkAnchorpointAndText;
            }
            set
            {
                linkAnchorpointAndText = value;
            }
        }

    }
}
