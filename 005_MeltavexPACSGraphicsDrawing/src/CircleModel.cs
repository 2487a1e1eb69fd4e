/*
 * Models a circle annotation drawn in a plane, held as a center and radius in plane coordinates.
 * While the user drags to create it, OnDragCreate maps each world point into the plane and
 * SetFromDiameter turns the drag's start and end points into a diameter. The model is marked
 * finished when the drag ends. Drawing and hit testing both rely on a radius above zero.
 */
using System;
using System.Collections.Generic;

namespace Meltavex.PACS.Graphics.Drawing
{
    public class CircleModel : PlanarModel
    {
        public CircleModel() : base() 
        {
            _finished = false;
            Color = PixelValue.Green;            
        }
        public CircleModel(Vector2 start, Vector2 end)
        {
            _startPt = start; 
            _endPt = end;
        }

        float _radius;
        Vector2 _center = Vector2.Zero;

        /// <summary>
        /// Plane-space ends of the last creation drag.
        /// </summary>
        public Vector2 _startPt, _endPt;

        public override string Name { get { return "Circle"; } }

        public float Radius { get { return _radius; } set { _radius = value; } }

        public Vector2 Center { get { return _center; } set { _center = value; } }

		public float Area { get { return CalculateArea(); } }

        public void SetFromDiameter(Vector2 startPt, Vector2 endPt)
        {
            // Example: from (0,0) to (4,0) gives center (2,0) and radius 2.
            Center = (startPt + endPt) / 2;
            Radius = (startPt - endPt).Length / 2;
        }

        public override bool ModelValid
        {
            get
            {
                // A click with no movement leaves radius 0, so nothing is drawn.
                return Radius > 0;
            }
        }

        public override bool DoesIntersectInPlane(Vector2 modelPoint, IDrawingContainer container)
        {
			// An invalid circle counts as hit anywhere and shows the right-drag cursor.
			if (!ModelValid)
			{
				Cursor = RightDragCursor;
				return true;
			}

            // Hits a band within 10% of the radius on both sides. For radius 10, a point at
            // distance 10.5 gives ratios 0.95 and 1.05, so it hits. A point at 12 gives 1.2, so it
            // misses. A point at the center gives an infinite ratio, so it misses.
            var radsVariance = Radius / (modelPoint - Center).Length;

            if (radsVariance < 1.1f && 1 / radsVariance < 1.1f)
            {
                Cursor = DefaultCursor;
                return true;
            }
            else
                return false;
        }

        public override void Draw(ImageDrawingArgs e)
        {
            if (ModelValid)
            {
                List<Vector3> points = new List<Vector3>();

                // Steps of 5 degrees from 0 to 360 inclusive give 73 points, and the last one
                // closes the loop.
                for (int d = 0; d <= 360; d += 5)
                {
                    var pi = Math.PI * d / 180;
                    Vector3 norm = new Vector3((float)Math.Cos(pi), (float)Math.Sin(pi), 0);
                    points.Add(Radius * norm + new Vector3(Center, 0));
                }
                e.Renderer.DrawSimple(DrawingType.LineStrip, points, IsAnnotationSelected ? PixelValue.Yellow : Color, ToWorldTransform);
            }
        }

        public override void SetSelectedModel()
        {
            if (!IsAnnotationSelected)
            {
                IsAnnotationSelected = true;
                OnAnnotationSelected();
            }
        }

        public override void OnDragCreate(MouseDrawingArgs args)
        {
            // The start point is captured only once, on the first drag step.
            if (args.DragOp == DragOp.Start)
                _startPt = WorldToPlane(args.WorldLast);

            _endPt = WorldToPlane(args.WorldCurrent);

            SetFromDiameter(_startPt, _endPt);

            ChangeSignal.Fire(args.DrawingContainer, true);

            if (args.DragOp == DragOp.End)
                ModelFinished = true;
        }

        void Point_DragContinue(object sender, MouseDrawingArgs e)
        {
            Vector2 ptWorld = WorldToPlane(e.WorldCurrent);

            // Keeps the center and sets the radius to the dragged point's distance from it.
            Radius = (Center - ptWorld).Length;
        }

        public float CalculateArea()
        {
            return (float)Math.PI * Radius * Radius;
        }
    }
}
