/*
 * Multi-line angle annotation. Points are taken in pairs, each pair a line segment, and the angle
 * between each two consecutive lines is labelled between their midpoints. A single line gets a
 * short perpendicular tick through its middle, and consecutive midpoints are joined. Undo and Redo
 * move whole lines, two points at a time, between Points and a private redo stack, and adding a
 * point empties that stack. Labels are cached and rebuilt on demand after any change sets the
 * cache to null.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Xml.Serialization;

using Meltavex.Common.DicomImaging.Interfaces;
using Meltavex.Libraries.Dicom;

namespace Meltavex.Libraries.Dicom
{
    [XmlType("SerializedAnnotationCobbAngle")]
    public class AnnotationCobbAngle : AnnotationPath, IAnnotationText
    {
        /// <summary>
        /// Null means stale; GetLabels rebuilds the list on its next call.
        /// </summary>
        private List<AnnotationLabel> labels;
        /// <summary>
        /// Holds points removed by Undo with the last removed at the end, so Redo puts them back in
        /// their first order.
        /// </summary>
        private List<PointF> redo = new List<PointF>();

        public AnnotationCobbAngle()
            : base()
        {
        }

        protected override void SaveAnnotationToIOD(IAnnotationStore annotationStore)
        {
            // Saving waits for IsFinished rather than IsValid, so a drawing that has enough points
            // but is not finished is not stored.
            if (IsFinished())
            {
                annotationStore.StorePath(GetDrawingPath(), false);
                foreach (var label in GetLabels())
                {
                    annotationStore.StoreText(new SimpleText()
                    {
                        Text = label.Text,
                        AnchorPoint = label.Position,
                        LinkAnchorPointAndText = false
                    });
                }
            }
        }

        public override RectangleF GetContainingRectFImageCoords()
        {
            return GetDrawingPath().GetBounds();
        }

        protected override int GetMaxPoints()
        {
            return 50;
        }

        public override bool IsValid()
        {
            return Points.Count >= 4;
        }

        public override bool IsFinished()
        {
            // Finished once Complete is set or 50 points, that is 25 lines, have been placed.
            return Complete || Points.Count >= GetMaxPoints();
        }

        /// <summary>
        /// Integer division ignores an unpaired trailing point: 5 points give 2 lines.
        /// </summary>
        private int NumLines { get { return Points.Count / 2; } }

        private PointF GetMidpointForLine(int i)
        {
            return Midpoint(Points[i * 2], Points[i * 2 + 1], 0.5f);
        }

        private void RemoveDuplicatePoint()
        {
            // An odd count means a line's second point is missing; that lone point is dropped
            // before whole pairs are moved.
            if (Points.Count % 2 == 1)
            {
                Points.RemoveAt(Points.Count - 1);
            }
        }

        public override bool CanUndo()
        {
            return Points.Count >= 2;
        }

        public override bool CanRedo()
        {
            return redo.Count >= 2;
        }

        private bool UpdatePointArrays(List<PointF> fromList, List<PointF> toList, int nPts)
        {
            // Nothing moves unless a full batch is there, so only whole lines cross between the
            // lists.
            if (fromList.Count < nPts)
            {
                return false;
            }
            for (var i = 0; i < nPts; i++)
            {
                toList.Add(fromList[fromList.Count - 1]);
                fromList.RemoveAt(fromList.Count - 1);
                // Any moved point makes the cached labels stale.
                labels = null;
            }
            return true;
        }

        public override bool Undo()
        {
            RemoveDuplicatePoint();
            return UpdatePointArrays(Points, redo, 2);
        }

        public override bool Redo()
        {
            RemoveDuplicatePoint();
            return UpdatePointArrays(redo, Points, 2);
        }

        protected override GraphicsPath GetDrawingPath()
        {
            var path = new GraphicsPath();

            // Draw the individual lines
            for (var i = 0; i < Points.Count - 1; i += 2)
            {
                path.StartFigure();
                path.AddLine(Points[i], Points[i + 1]);
            }
            // Draw a line bisecting the first line
            if (NumLines == 1)
            {
                path.StartFigure();
                var m = GetMidpointForLine(0); // The midpoint to draw through
                var angle = GetAnglePiMax(Points[0], Points[1], null); // the angle of the first line
                // The tick's half-length is a tenth of the line's length, and offsetting by (-sin,
                // cos) of the line angle makes it perpendicular to the line.
                var size = CalculateDistancePixels(Points[0], Points[1]) / 10;
                var dx = -(float)(size * Math.Sin(angle));
                var dy = (float)(size * Math.Cos(angle));
                path.AddLine(new PointF(m.X + dx, m.Y + dy), new PointF(m.X - dx, m.Y - dy));
            }
            // Joins the midpoints of consecutive lines, so three lines give two connectors.
            for (var i = 1; i < NumLines; i++)
            {
                path.StartFigure();
                path.AddLine(GetMidpointForLine(i - 1), GetMidpointForLine(i));
            }
            return path;
        }

        public override List<AnnotationLabel> GetLabels()
        {
            if (labels == null)
            {
                UpdateLabel();
            }
            return labels;
        }

        private AnnotationLabel GetAngleLabel(int line1, int line2)
        {
            var m1 = GetMidpointForLine(line1);
            var m2 = GetMidpointForLine(line2);
            var m = Midpoint(m1, m2, 0.5f);
            // The angle is measured at the crossing of the two lines, from the direction of the
            // first midpoint to that of the second.
            var ctr = GetCrossing(Points[2 * line1], Points[2 * line1 + 1], Points[2 * line2], Points[2 * line2 + 1]);
            var angleStart = GetAnglePiMax(ctr, m1, _image);
            var angleSpan = GetAnglePiMax(ctr, m2, _image) - angleStart;

            // Normalize span to -pi..pi
            if (angleSpan > Math.PI)
            {
                angleSpan -= 2 * Math.PI;
            }
            if (angleSpan < -Math.PI)
            {
                angleSpan += 2*Math.PI;
            }

            // After wrapping, a raw span of 300 degrees becomes -60, so the middle angle falls
            // inside the smaller turn and the label shows 60.
            var angleMid = angleStart + angleSpan/2;

            var label = new AnnotationLabel(string.Format("{0:F1} \x00BA", Math.Round(Math.Abs(ToDegrees(angleSpan)), 1)), m)
            {
                Pad = 20f
            };
            label.SetAnchorByAngle(angleMid);
            return label;
        }

        private void UpdateLabel()
        {
            labels = new List<AnnotationLabel>();
            // One label for each consecutive pair of lines: n lines give n-1 labels, and a single
            // line gives none.
            for (var i = 1; i < NumLines; i++)
            {
                var label = GetAngleLabel(i - 1, i);
                labels.Add(label);
            }
        }

        // Clear redo on Add
        public override void AddPoint(PointF newPt)
        {
            base.AddPoint(newPt);
            redo.Clear();
        }

        public override void DragPoint(PointF newPt)
        {
            // With an odd count the dragged point is appended as the line's second end, which also
            // empties the redo stack; with an even, nonzero count the last point follows the drag.
            if (Points.Count == 0 || Points.Count%2 == 1)
            {
                AddPoint(newPt);
                return;
            }

            Points[Points.Count - 1] = newPt;
            labels = null;
        }

        public override void LastPoint(PointF newPt)
        {
            // The same rule as DragPoint decides the final position of the line's end.
            if (Points.Count == 0 || Points.Count % 2 == 1)
            {
                AddPoint(newPt);
                return;
            }

            Points[Points.Count - 1] = newPt;
            labels = null;
        }

        protected override Annotation CreateClone()
        {
            return new AnnotationCobbAngle();
        }
    }
}
