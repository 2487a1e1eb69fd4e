/*
 * Provides an abstract plot control whose child Curve2D controls hold the channel curves, as
 * points normalized to 0..1. Derived classes turn the curves into LUT byte arrays and import or
 * export them. When a curve raises update, PlotChanged stores the position, makes that curve the
 * active one and forwards the event to this control's update subscribers. The control can also
 * split a channel where the curve jumps almost vertically and merge split pieces back when their
 * ends meet. It includes a static Douglas-Peucker point reduction.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Meltavex.PACS.Graphics.Drawing.Controls
{
    public abstract class LutPlotBase : DrawingControl
    {
        /// <summary>
        /// The channels and splitChannels lists are not created here; derived classes must assign
        /// them before adding, splitting or combining channels.
        /// </summary>
        public LutPlotBase()
        {
            valuePosition = new PointF(0,0);
            InitializeComponent();
            BackColor = Color.Gray;
        }

        public List<Curve2D> channels;
        public List<Curve2D> splitChannels;
        public PointF valuePosition;
        public Curve2D activeCurve;

        public delegate void updateEvent(object sender, EventArgs e);
        public event updateEvent update;
        /// <summary>
        /// The sender must be a Curve2D. update is invoked directly, so a handler must be attached
        /// before any curve reports a change.
        /// </summary>
        protected void PlotChanged(object sender, EventArgs e, PointF position)
        {
            valuePosition = position;
            UpdateActiveCurve((Curve2D)sender);
            update(sender, e);
        }

        private void UpdateActiveCurve(Curve2D aCurve)
        {
            // Every child control is cast to Curve2D here, so Controls may hold only curves.
            foreach (Curve2D c in this.Controls)
                c.Active = false;
            var temp = aCurve;
            // Bringing the curve to the front and focusing it means it gets mouse and keyboard
            // input ahead of the other curves.
            temp.BringToFront();
            temp.Focus();
            temp.Active = true;
            activeCurve = temp;
        }

        #region PAINTING

        protected override void OnPaintGDI(PaintEventArgs e)
        {
            base.OnPaintGDI(e);
            // Children are walked from last down to index 1.
            for (int i = (this.Controls.Count - 1); i > 0; i--)
            {
                if (this.Controls[i] is Curve2D)
                {
                    var curve = this.Controls[i] as Curve2D;
                    Pen curPen = new Pen(Color.FromArgb(curve.ForeColor.ToArgb()), 1);
                    PointF firstPoint = curve.points[0].Point;

                    for (int l = 1; l < curve.points.Count; l++)
                    {
                        // Normalized points are scaled to the control size, so (0.5, 0.25) on a
                        // 200x100 control becomes (100, 25).
                        e.Graphics.DrawLine(curPen, new Point((int)(firstPoint.X * Width), (int)(firstPoint.Y * Height)), new Point((int)(curve.points[l].X * Width), ((int)(curve.points[l].Y * Height))));
                    }
                }
            }
        }
        public abstract byte[] GenerateValue(int width);
        public abstract byte[] GenerateValueRange(int width);
        /// <summary>
        /// Builds an identity ramp with four equal bytes per entry; entry 3 fills bytes 12..15 with
        /// 3. The buffer is width * channels.Count, so it holds every entry only when there are at
        /// least four channels, and entries past 255 wrap on the byte cast.
        /// </summary>
        public byte[] GenerateDefaultLut(int width)
        {
            byte[] temp = new byte[width * channels.Count];
            for (int i = 0; i < width; i++)
            {
                temp[i * 4] = (byte)(i);
                temp[i * 4 + 1] = (byte)(i);
                temp[i * 4 + 2] = (byte)(i);
                temp[i * 4 + 3] = (byte)(i);
            }
            return temp;
        }
        public abstract byte[] GenerateLut(int width);
        public abstract void ExportLUT(int width, string path);
        public abstract void ImportLUT(byte[] values);
        #endregion

        #region README
        
        #region Drawing global function of control


        /// <summary>
        /// Lists with fewer than three points are returned as they are. Otherwise the first and
        /// last indices are always kept, the result keeps the input order, and trailing points
        /// equal to the first are left out of the search range.
        /// </summary>
        public static List<PointF> DouglasPeuckerReduction(List<PointF> Points, Double Tolerance)
        {
            if (Points == null || Points.Count < 3)
                return Points;

            Int32 firstPoint = 0;
            Int32 lastPoint = Points.Count - 1;
            List<Int32> pointIndexsToKeep = new List<Int32>();

            //Add the first and last index to the keepers
            pointIndexsToKeep.Add(firstPoint);
            pointIndexsToKeep.Add(lastPoint);

            //The first and the last point cannot be the same
            while (Points[firstPoint].Equals(Points[lastPoint]))
            {
                lastPoint--;
            }

            DouglasPeuckerReduction(Points, firstPoint, lastPoint,
            Tolerance, ref pointIndexsToKeep);

            List<PointF> returnPoints = new List<PointF>();
            pointIndexsToKeep.Sort();
            foreach (int index in pointIndexsToKeep)
            {
                returnPoints.Add(Points[index]);
            }

            return returnPoints;
        }

        /// <summary>
        /// Finds the point farthest from the chord between the two end points. If it lies beyond
        /// the tolerance, the point is kept and both halves are processed recursively. If no point
        /// is farther, the range is left with only its ends.
        /// </summary>
        private static void DouglasPeuckerReduction(List<PointF> points, Int32 firstPoint, Int32 lastPoint,
            Double tolerance, ref List<Int32> pointIndexsToKeep)
        {
            Double maxDistance = 0;
            Int32 indexFarthest = 0;

            for (Int32 index = firstPoint; index < lastPoint; index++)
            {
                Double distance = PerpendicularDistance
                    (points[firstPoint], points[lastPoint], points[index]);
                if (distance > maxDistance)
                {
                    maxDistance = distance;
                    indexFarthest = index;
                }
            }

            if (maxDistance > tolerance && indexFarthest != 0)
            {
                //Add the largest point that exceeds the tolerance
                pointIndexsToKeep.Add(indexFarthest);

                DouglasPeuckerReduction(points, firstPoint,
                    indexFarthest, tolerance, ref pointIndexsToKeep);
                DouglasPeuckerReduction(points, indexFarthest,
                    lastPoint, tolerance, ref pointIndexsToKeep);
            }
        }

        /// <summary>
        /// Height of the triangle from twice its area over the base. For (0,0), (2,0) and (1,1):
        /// area 1, base 2, height 1 * 2 / 2 = 1.
        /// </summary>
        public static Double PerpendicularDistance
            (PointF Point1, PointF Point2, PointF Point)
        {
            //Area = |(1/2)(x1y2 + x2y3 + x3y1 - x2y1 - x3y2 - x1y3)|   *Area of triangle
            //Base = v((x1-x2)²+(x1-x2)²)                               *Base of Triangle*
            //Area = .5*Base*H                                          *Solve for height
            //Height = Area/.5/Base

            Double area = Math.Abs(.5 * (Point1.X * Point2.Y + Point2.X *
                Point.Y + Point.X * Point1.Y - Point2.X * Point1.Y - Point.X *
                Point2.Y - Point1.X * Point.Y));
            Double bottom = Math.Sqrt(Math.Pow(Point1.X - Point2.X, 2) +
                Math.Pow(Point1.Y - Point2.Y, 2));
            Double height = area / bottom * 2;

            return height;
        }

        #endregion
        #endregion README

        #region Manage Internal ChannelList (no more real use)
        protected void AddChannel(string name, Color color, PointF[] points)
        {
            var curve = new Curve2D(name, color);
            curve.update += PlotChanged;
            // A main channel's points are sorted after adding, while a split channel keeps the
            // order it is given.
            curve.AddPoints(points);
            curve.SortPoints();
            channels.Add(curve);
            Controls.Add(curve);
        }
        protected Curve2D AddSplitChannel(string name, Color color, DragablePoint[] points)
        {
            var curve = new Curve2D(name, color);
            curve.update += PlotChanged;
            curve.AddOrderedPoints(points);
            splitChannels.Add(curve);
            splitChannels.Sort();
            Controls.Add(curve);
            return curve;
        }
        /// <summary>
        /// Only split channels can be removed; a curve in channels is ignored.
        /// </summary>
        protected void RemoveChannel(Curve2D channel)
        {
            if (splitChannels.Contains(channel))
            {
                splitChannels.Remove(channel);
                Controls.Remove(channel);
            }
        }
        #endregion

        #region Combine / Split Channels
        /// <summary>
        /// Copies c2's points onto the end of c1, in order, then empties c2 and drops it from the
        /// split channels and the controls.
        /// </summary>
        protected void CombineChannels(Curve2D c1, Curve2D c2)
        {
            var oPoints = new DragablePoint[c2.points.Count];
            for (int i = 0; i < c2.points.Count; i++)
                oPoints[i] = c2.points[i];            
            c1.AddOrderedPoints(oPoints);
            c2.RemoveAllPoints();
            RemoveChannel(c2);
        }
        /// <summary>
        /// Moves the split point and every point after it into a new split channel with the same
        /// name and color. RemovePoint shrinks the list, so the same index reaches each following
        /// point in turn.
        /// </summary>
        protected void SplitChannel(Curve2D channel,DragablePoint splitpoint)
        {
            List<DragablePoint> newpoints = new List<DragablePoint>();
            int start = channel.points.IndexOf(splitpoint);
            while (start < channel.points.Count)
            {
                newpoints.Add(channel.points[start]);
                channel.RemovePoint(channel.points[start]);
            }
            AddSplitChannel(channel.Name, channel.Color, newpoints.ToArray());
            channel.UpdateIsMovable();
        }
        /// <summary>
        /// Splits where two neighbouring interior points are less than 0.015 apart in X but more
        /// than 0.95 apart in Y. For example, a previous point at (0.40, 0.02) and a next point at
        /// (0.41, 0.99) give 0.01 and 0.97, so the curve splits at the next point. The first and
        /// last points are never tested.
        /// </summary>
        public void CheckChannelsForSplit()
        {
            float splittolerance = 0.015f;
            float combinetolerance = 0.95f;
            //check first channel for splitpoints
            if (channels[0].points.Count > 3)
            {
                var prevpoint = channels[0].points[1];
                // Count is read on every pass, so a split earlier in the loop shortens the range
                // still checked.
                for (int i = 2; i < (channels[0].points.Count-1); i++)
                {
                    var nextpoint = channels[0].points[i];
                    if (((float)(nextpoint.X-prevpoint.X) < splittolerance)&&(Math.Abs(nextpoint.Y - prevpoint.Y) > combinetolerance))
                        SplitChannel(channels[0], nextpoint);
                    prevpoint = nextpoint;
                }
            }
            //check splitted channels for splitpoints
            if(splitChannels.Count > 0)
            {
                for (int ctr = 0; ctr < splitChannels.Count; ctr++)
                {
                    if (splitChannels[ctr].points.Count > 3) 
                    {
                        var prevpoint = splitChannels[ctr].points[1];
                        for (int i = 2; i < (splitChannels[ctr].points.Count - 1); i++)
                        {
                            var nextpoint = splitChannels[ctr].points[i];
                            if (((float)(nextpoint.X - prevpoint.X) < splittolerance) && (Math.Abs(nextpoint.Y - prevpoint.Y) > combinetolerance))
                                SplitChannel(splitChannels[ctr], nextpoint);
                            prevpoint = nextpoint;
                        }
                                                
                    }
                }
            }
        }
        /// <summary>
        /// Compares the first point of each split channel with the last point of the channel before
        /// it, starting from channels[0]. Pieces whose Y values differ by less than 0.95 are
        /// merged.
        /// </summary>
        public void CheckChannelsForCombine()
        {
            float combinetolerance = 0.95f;

            if (splitChannels.Count > 0)
            {
                //only works when one channel is split in two
                var prevchannel = channels[0];
                for (int ctr = 0; ctr < splitChannels.Count; ctr++)
                {
                    var nextchannel = splitChannels[ctr];
                    if (Math.Abs(nextchannel.points[0].Y - prevchannel.points[prevchannel.points.Count-1].Y) < combinetolerance)              
                    {
                        CombineChannels(prevchannel, nextchannel);
                    }
                    prevchannel = nextchannel;
                }
                
            }

            
        }
        #endregion

        /// <summary>
        /// Releases the designer container before the base control disposes.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private System.ComponentModel.IContainer components = null;
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        }

        #endregion
    }
}
