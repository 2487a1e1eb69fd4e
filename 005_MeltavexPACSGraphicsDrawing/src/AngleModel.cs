/*
 * Holds two child line models and, while both are valid, recomputes a point from their slopes and
 * end points, storing it in _startPt. The constructor adds both lines to Children, so the angle's
 * validity depends only on those two children. Drawing only triggers that recomputation, and a
 * drag-create that reaches its End operation marks the model finished.
 */
using System.Collections.Generic;
using System.Drawing;

namespace Meltavex.PACS.Graphics.Drawing
{
    public class AngleModel : PlanarModel
    {
        /// <summary>
        /// First of the two arms; it is also registered in Children by the constructor.
        /// </summary>
        private LineModel line1;
        private LineModel line2;
        private Vector3 _startPt;

        List<LineModel> lines = new List<LineModel>();

        public AngleModel()
        {
            line1 = new LineModel();
            line2 = new LineModel();
            this.Color = PixelValue.Green;
            this.Children.Add(line1);
            this.Children.Add(line2);
        }

        public override string Name
        {
            get { return "Angle Model"; }
        }

        public override bool ModelValid
        {
            get { return line1.ModelValid && line2.ModelValid; }
        }

        private void ComputeArc()
        {
            if (ModelValid)
            {
                // The segments built here are not stored or used later in this method.
                Line.NewSegment(line1.StartPoint, line1.EndPoint);
                Line.NewSegment(line2.StartPoint, line2.EndPoint);

                // Each slope is rise over run of one arm; a vertical arm makes the run zero, which
                // in float arithmetic gives an infinity or NaN rather than an exception.
                float m1 = (line1.EndPoint.Y - line1.StartPoint.Y) / (line1.EndPoint.X - line1.StartPoint.X);
                float m2 = (line2.EndPoint.Y - line2.StartPoint.Y) / (line2.EndPoint.X - line2.StartPoint.X);

                float b1 = line1.EndPoint.X;
                float b2 = line2.EndPoint.X;

                float y1 = line1.EndPoint.Y;
                float y2 = line2.EndPoint.Y;

                // Combines both slopes with each arm's end point (b holds its X, y its Y);
                // parallel arms give m1 - m2 = 0 and so a non-finite X.
                float tempPtX = (m1 * b2 + y2 - (y1 + m1 * b1)) / (m1 - m2);
                float tempPtY = m2 * (b2 - b1) + y1;

                _startPt = new Vector3(tempPtX, tempPtY, 0);
            }
        }

        public override void OnDragCreate(MouseDrawingArgs args)
        {
            base.OnDragCreate(args);
            if (args.DragOp == DragOp.End)
                ModelFinished = true;
        }

        public override bool DoesIntersectInPlane(Vector2 modelPoint, IDrawingContainer container)
        {
            return false;
        }

        public override void Draw(ImageDrawingArgs e)
        {
            if (ModelValid)
            {
                ComputeArc();
            }
        }

    }
}
