/*
 * Holds one CAD marker geometry for a single referenced image and draws it on screen. The parser
 * creates it with a part type, and UpdateData then sets the graphic type, points and image UID.
 * Draw maps the stored coordinates into the destination rectangle and draws outlined shapes with
 * white inner bands and black outer bands. The static helpers draw the circle, square and triangle
 * shapes and are also used by the renderer's legend.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using Meltavex.Pacs.ViewerDicomImaging;

namespace Meltavex.Applications.PacsViewer.DicomViewer
{
    /// <summary>
    /// Represents a marker located on the image
    /// </summary>
    internal class SpatialCoordinate
    {
        private delegate PointF TransScalePoint(PointF p);
        /// <summary>
        /// The pens and brush are static, shared by every instance and by the static helpers.
        /// </summary>
        private static Pen InnerBandPen = new Pen(new SolidBrush(Color.White), 1);
        private static Pen OuterBandPen = new Pen(new SolidBrush(Color.Black), 1);
        private static SolidBrush FillBrush = new SolidBrush(Color.White);

        public SpatialCoordinate(FindingPartType findingType)
        {
            this.FindingPartType = findingType;
        }

        #region Public members

        public FindingPartType FindingPartType
        { get; private set; }



        /// <summary>
        /// The internal setter lets SingleImageFinding replace the parsed type with square or
        /// triangle markers for masses.
        /// </summary>
        public GraphicType GraphicType
        { get; internal set; }

        public List<PointF> Points
        {
            get;
            private set;
        }

        public string ReferencedImage
        {
            get;
            private set;
        }

        /// <summary>
        /// Replaces the shared static pen with a width-4 pen, changing the inner band of every
        /// coordinate drawn afterwards.
        /// </summary>
        public Color InnerBandColor
        {
            set
            {
                InnerBandPen = new Pen(new SolidBrush(value), 4);
            }
        }

        /// <summary>
        /// Replaces the shared static pen with a width-6 pen, changing the outer band of every
        /// coordinate drawn afterwards.
        /// </summary>
        public Color OuterBandColor
        {
            set
            {
                OuterBandPen = new Pen(new SolidBrush(value), 6);
            }
        }

        #endregion

        /// <summary>
        /// Parses the coordinate 
        /// </summary>
        public void UpdateData(string referencedImage, GraphicType type, List<PointF> points)
        {
            // Must run before Draw, which reads Points and ReferencedImage without checks.
            GraphicType = type;
            Points = points;
            ReferencedImage = referencedImage;
        }

        internal void Draw(IGraphicsRenderer g, Rectangle destRect, RectangleF imageRect, int size)
        {
            // The factor comes from the widths alone and is applied to both axes.
            float scale = destRect.Width / (float)imageRect.Width;

            // Maps an image point to the screen: with imageRect X 100 and width 1000, and destRect
            // X 0 and width 500, scale is 0.5, so x 300 maps to (300 - 100) * 0.5 + 0 = 100.
            TransScalePoint translate = delegate(PointF pt)
            {
                return new PointF((pt.X - imageRect.X) * scale + destRect.X,
                                  (pt.Y - imageRect.Y) * scale + destRect.Y);
            };


            switch (this.GraphicType)
            {
                case Applications.PacsViewer.DicomViewer.GraphicType.Point:
                    foreach (PointF p in Points)
                    {
                        // Points outside the visible image region are skipped.
                        if (imageRect.Contains(p))
                        {
                            PointF drawPoint = translate(p);
                            
                            float radius = 1f;
                            // Radius 1 with three bands gives a white dot ringed in white out to
                            // radius 3, closed by black at radius 4.
                            DrawOutlinedCircleAroundCenter(g, drawPoint, radius, 3);
                        }
                    }
                    break;

                case Applications.PacsViewer.DicomViewer.GraphicType.Multipoint:
                    foreach (PointF p in Points)
                    {
                        if (imageRect.Contains(p))
                        {
                            PointF drawPoint = translate(p);

                            float radius = 1f;
                            DrawOutlinedCircleAroundCenter(g, drawPoint, radius, 3);
                        }
                    }
                    break;

                case Applications.PacsViewer.DicomViewer.GraphicType.Circle:
                    // Points[0] is the center and Points[1] a point on the edge, so at least two
                    // points are needed. The radius is their distance scaled to the screen: 10
                    // image pixels at scale 0.5 gives 5.
                    PointF center = translate(Points[0]);
                    PointF edgePoint = Points[1];
                    double distance = Math.Sqrt(Math.Pow(edgePoint.X - Points[0].X, 2) + Math.Pow(edgePoint.Y - Points[0].Y, 2)) * scale;

                    DrawOutlinedCircleAroundCenter(g, center, (float)distance, 4);

                    break;

                case Applications.PacsViewer.DicomViewer.GraphicType.Ellipse:
                    // The ellipse is the bounding box of all the points.
                    float minX = float.MaxValue;
                    float maxX = 0f;
                    float minY = float.MaxValue;
                    float maxY = 0f;

                    foreach (PointF p in Points)
                    {
                        if (p.X < minX)
                            minX = p.X;
                        if (p.X > maxX)
                            maxX = p.X;
                        if (p.Y < minY)
                            minY = p.Y;
                        if (p.Y > maxY)
                            maxY = p.Y;
                    }
                    
                    RectangleF r = new RectangleF();
                    PointF p2 = translate(new PointF(minX, minY));
                    r.X = p2.X;
                    r.Y = p2.Y;
                    r.Height = (maxY - minY) * scale;
                    r.Width = (maxX - minX) * scale;

                    // The box is drawn as a black ring, four white rings each inflated by one more
                    // pixel, then a black ring outside them.
                    SizeF tinySize = new SizeF(1, 1);
                    g.DrawEllipse(OuterBandPen, r);
                    r.Inflate(tinySize);
                    for (int i = 0; i < 4; i++)
                    {
                        g.DrawEllipse(InnerBandPen, r);
                        r.Inflate(tinySize);
                    }
                    g.DrawEllipse(OuterBandPen, r);
                    break;

                case Applications.PacsViewer.DicomViewer.GraphicType.Polyline:
                    // Every point is a line point, and the first is also flagged as the path
                    // start.
                    PointF[] points2 = new PointF[Points.Count];
                    byte[] types = new byte[Points.Count];
                    int i2 = 0;
                    foreach (PointF p in Points)
                    {
                        points2[i2] = translate(p);

                        types[i2] = (byte)PathPointType.Line;
                        i2++;
                    }
                    types[0] |= (byte)PathPointType.Start;
                    GraphicsPath g1 = new GraphicsPath(points2, types);

                    //GraphicsPath containing lines outted by both the Out and 
                    //into the Widened lines
                    int numberOfBands = 3;

                    // Each inner band widens the path with a pen one pixel wider than the last.
                    // From the default width-1 pen the bands use widths 1, 2 and 3, and the black
                    // outer path uses 5.
                    Pen currentPen = (Pen)InnerBandPen.Clone();
                    GraphicsPath outerPath = (GraphicsPath)g1.Clone();
                    GraphicsPath[] innerPaths = new GraphicsPath[numberOfBands];
                    for (int j = 0; j < numberOfBands; j++)
                    {
                        innerPaths[j] = (GraphicsPath)g1.Clone();
                        innerPaths[j].Widen(currentPen);
                        currentPen.Width += 1;
                    }

                    currentPen.Width += 1;
                    outerPath.Widen(currentPen);
                    // The outer path is drawn first so the white bands paint over its middle.
                    g.DrawPath(OuterBandPen, outerPath);

                    for (int j = 0; j < numberOfBands; j++)
                    {
                        g.DrawPath(InnerBandPen, innerPaths[j]);
                    }


                    break;
                case Applications.PacsViewer.DicomViewer.GraphicType.TriangleAroundCenter:
                    // Triangle and square markers use the pixel size passed in rather than the
                    // image scale, so they keep their size at any zoom. Only the first point is
                    // used.
                    PointF pt = translate(Points[0]);
                    DrawOutlinedTriangleAroundCenter(g, pt, size);
                    break;
                case Applications.PacsViewer.DicomViewer.GraphicType.SquareAroundCenter:
                    PointF pt2 = translate(Points[0]);
                    DrawOutlinedSquareAroundCenter(g, pt2, size);
                    break;
            }
        }


        public static void DrawOutlinedCircleAroundCenter(IGraphicsRenderer g, PointF center, float radius, int lineWidth)
        {
            // An inner black ring at radius - 1 is drawn only when that radius is positive; for
            // radius 1 or less a single white point marks the center instead.
            if (radius - 1 > 0)
            {
                g.DrawCircle(OuterBandPen, center, radius - 1);
            }
            else
            {
                g.DrawPoint(InnerBandPen.Brush, center);
            }

            // White circles run from radius to radius + lineWidth - 1, and black closes them at
            // radius + lineWidth.
            for (int i = 0; i < lineWidth; i++)
                g.DrawCircle(InnerBandPen, center, radius + i);

            g.DrawCircle(OuterBandPen, center, radius + lineWidth);
        }


        public static void DrawOutlinedSquareAroundCenter(IGraphicsRenderer g, PointF center, int rectWidth)
        {
            RectangleF markerRect = new RectangleF(center.X, center.Y, 1,1);
            // Integer division: rectWidth 10 inflates the 1x1 rectangle by 5 on each side, giving
            // an 11-pixel square from center - 5 to center + 6.
            markerRect.Inflate(new SizeF(rectWidth / 2, rectWidth / 2));
            PointF[] points = new PointF[4]{
                new PointF(markerRect.Left ,markerRect.Top),
                new PointF(markerRect.Right ,markerRect.Top ),
                new PointF(markerRect.Right ,markerRect.Bottom ),
                new PointF(markerRect.Left ,markerRect.Bottom )};

            g.DrawFilledPolygon(FillBrush, points, OuterBandPen);
        }

        public static void DrawOutlinedTriangleAroundCenter(IGraphicsRenderer g, PointF center, int triangleWidth)
        {
            PointF[] points = new PointF[3];
            // Adds 4 pixels first, so 10 becomes 14, putting the apex at center Y - 7 and the base
            // corners at center X ± 7, center Y + 7.
            triangleWidth += 4;
            
            float offset = triangleWidth / 2f;
            points[0] = new PointF(center.X, center.Y - offset);
            points[1] = new PointF(center.X + offset, center.Y + offset);
            points[2] = new PointF(center.X - offset, center.Y + offset);

            g.DrawFilledPolygon(FillBrush ,points, OuterBandPen);
        }        
    }
}
