/*
 * Models an ellipse edited through four handles: A1/A2 at the ends of one axis and B1/B2 at the
 * ends of the perpendicular one, with an EllipseEdge child drawing the outline. Dragging any
 * handle mirrors its partner through the opposite pair's midpoint, rebuilds the other pair
 * perpendicular to it at that pair's old half-length, and pushes center, angle and both
 * half-lengths into the edge. During creation the drag sets A1 and A2, derives B at a quarter of
 * the A half-length, and on drag end shows the handles and marks both models finished.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

namespace Meltavex.PACS.Graphics.Drawing
{
    internal class EllipseModel : PlanarModel
    {
        PlanarPointModel cpA1 = new PlanarPointModel(7.0f);
        PlanarPointModel cpA2 = new PlanarPointModel(7.0f);
            
        PlanarPointModel cpB1 = new PlanarPointModel(7.0f);
        PlanarPointModel cpB2 = new PlanarPointModel(7.0f);
        EllipseEdge edge = new EllipseEdge();

        
        #region Constructor
        public EllipseModel()
        {
            _finished = false;
            Color = PixelValue.Green;
            SetupChildren();
        }
        #endregion

        #region Class Attributes

        public override string Name
        {
            get { return "Ellipse"; }
        }

        public Vector2 Center
        {
            // Midpoint of the A handles; A2 plus half the A1–A2 difference.
            get { return (cpA1.InParentPosition - cpA2.InParentPosition) / 2 + cpA2.InParentPosition; }
        }
        public Vector2 CenterB
        {
            get { return (cpB1.InParentPosition - cpB2.InParentPosition) / 2 + cpB2.InParentPosition; }
        }

        /// <summary>
        /// Angle from the X axis to the direction from Center to A2. Acos alone gives 0 to π, so
        /// the sign of the cross product's Z picks the side, giving a range of -π to π.
        /// </summary>
        public float Theta
        {
            get
            {
                Vector3 tempVec = Vector3.Normalize((Vector3)(cpA2.InParentPosition - Center));
                float tempTheta = (float)Math.Acos(Vector3.Dot(Vector3.UnitX, tempVec));
                //this is the cross product
                if (Vector3.Cross(Vector3.UnitX, tempVec).Z < 0)
                    return -tempTheta;
                else
                    return tempTheta;
            }
        }

        public float Aaxis
        {
            get { return Vector2.Distance(cpA1.InParentPosition, cpA2.InParentPosition) / 2; }
        }
        public float Baxis
        {
            get { return Vector2.Distance(cpB1.InParentPosition, cpB2.InParentPosition) / 2; }
        }

        public float Area
        {
            get { return (3.1415926f * Aaxis * Baxis); }
        }

        public override bool ModelValid
        {
            get { return true; }
        }
        #endregion

        #region Private Methods
        private void SetupChildren()
        {
            // Moving A1 keeps the B midpoint fixed: A2 is mirrored through it, and B is rebuilt
            // perpendicular to the new A direction. Baxis is read before B moves, so the B
            // half-length is kept. Example: center (0,0), A1 at (3,0), Baxis 1 gives A2 (-3,0) and
            // B at (0,±1).
            cpA1.DragEdit += delegate(object sender, MouseDrawingArgs e)
            {
                var center = CenterB;
                cpA2.InParentPosition = center - (cpA1.InParentPosition - center );
                float aaxis = Baxis;
                Vector3 tempVec = Vector3.Normalize(Vector3.Cross((Vector3)(cpA1.InParentPosition - center), Vector3.UnitZ)) * aaxis;
                cpB1.InParentPosition = new Vector2(tempVec.X, tempVec.Y) + center;
                cpB2.InParentPosition = center - new Vector2(tempVec.X, tempVec.Y);
                edge.UpdateValues(center, Theta, Aaxis, Baxis);
            };
            cpA2.DragEdit += delegate(object sender, MouseDrawingArgs e)
            {
                var oppositePoint = CenterB;
                cpA1.InParentPosition = oppositePoint - (cpA2.InParentPosition - oppositePoint);
                float aaxis = Baxis;
                Vector3 tempVec = Vector3.Normalize(Vector3.Cross((Vector3)(cpA2.InParentPosition - oppositePoint), Vector3.UnitZ)) * aaxis;
                cpB1.InParentPosition = new Vector2(tempVec.X, tempVec.Y) + oppositePoint;
                cpB2.InParentPosition = oppositePoint - new Vector2(tempVec.X, tempVec.Y);
                edge.UpdateValues(oppositePoint, Theta, Aaxis, Baxis);
            };
            // Moving a B handle keeps the A midpoint fixed and rebuilds A perpendicular to the new
            // B direction, keeping the A half-length read just before.
            cpB1.DragEdit += delegate(object sender, MouseDrawingArgs e)
            {
                var center = Center;
                cpB2.InParentPosition = center - (cpB1.InParentPosition - center);
                float baxis = Aaxis;

                Vector3 tempVec = Vector3.Normalize(Vector3.Cross((Vector3)(cpB1.InParentPosition - center), Vector3.UnitZ)) * baxis;
                cpA1.InParentPosition = new Vector2(tempVec.X, tempVec.Y) + center;
                cpA2.InParentPosition = center - new Vector2(tempVec.X, tempVec.Y);
                edge.UpdateValues(center, Theta, Aaxis, Baxis);
            };
            cpB2.DragEdit += delegate(object sender, MouseDrawingArgs e)
            {
                var center = Center;
                cpB1.InParentPosition = center - (cpB2.InParentPosition - center);
                float baxis = Aaxis;

                Vector3 tempVec = Vector3.Normalize(Vector3.Cross((Vector3)(cpB2.InParentPosition - center), Vector3.UnitZ)) * baxis;
                cpA1.InParentPosition = new Vector2(tempVec.X, tempVec.Y) + center;
                cpA2.InParentPosition = center - new Vector2(tempVec.X, tempVec.Y);
                edge.UpdateValues(center, Theta, Aaxis, Baxis);
            };
            // Dragging the outline forwards to the base class's drag edit for this ellipse.
            edge.DragEdit += delegate(object sender, MouseDrawingArgs e)
            {
                base.OnDragEdit(e);
            };
        }

        private void SetControlPointVisibility(bool visible)
        {
            // The edge is removed first so re-adding it after the four handles neither duplicates
            // it (it was added at drag start) nor leaves it before them in Children.
            if (visible)
            {
                edge.RemoveFromParent();
                Children.Add(cpA1);
                Children.Add(cpA2);
                Children.Add(cpB1);
                Children.Add(cpB2);
                Children.Add(edge);
            }
            else
            {
                // Hiding removes only the handles; the edge stays a child.
                cpA1.RemoveFromParent();
                cpA2.RemoveFromParent();
                cpB1.RemoveFromParent();
                cpB2.RemoveFromParent();
            }
        }
        #endregion

        #region Public Methods

        public override void Draw(ImageDrawingArgs e)
        {
            // Renders nothing itself; the outline is drawn by the EllipseEdge child.
            return;
        }

        public override void OnClickCreate(MouseDrawingArgs args)
        {
            base.OnClickCreate(args);
        }

        public override void OnDragCreate(MouseDrawingArgs args)
        {
            if (args.DragOp == DragOp.Start)
            {
                cpA1.InParentPosition = WorldToPlane(args.WorldLast);
                Children.Add(edge);
            }
            cpA2.InParentPosition = WorldToPlane(args.WorldCurrent);

            // Crossing with Z gives a perpendicular vector as long as A1 - Center, so dividing by
            // 4 makes Baxis a quarter of Aaxis. Example: drag from (0,0) to (8,0) gives Center
            // (4,0), Aaxis 4, B at (4,±1), Baxis 1.
            Vector3 tempVec = Vector3.Cross((Vector3)(cpA1.InParentPosition - Center), Vector3.UnitZ) / 4;
            cpB1.InParentPosition = new Vector2(tempVec.X, tempVec.Y) + Center;
            cpB2.InParentPosition = Center - new Vector2(tempVec.X, tempVec.Y);
            edge.UpdateValues(CenterB, Theta, Aaxis, Baxis);
            ChangeSignal.Fire(args.DrawingContainer, true);

            if (args.DragOp == DragOp.End)
            {
                SetControlPointVisibility(true);
                ModelFinished = true;
                edge.ModelFinished = true;
            }
        }

        public override bool DoesIntersectInPlane(Vector2 modelPoint, IDrawingContainer container)
        {
            // While the ellipse is still being created it claims the mouse with the right-drag
            // cursor; afterwards hit testing is left to the children.
            if (!this.ModelFinished)
            {
                this.Cursor = RightDragCursor;
                return true;
            }
            return false;
        }
        #endregion
    }

    internal class EllipseEdge : PlanarModel
    {
        /// <summary>
        /// Set only through UpdateValues, which EllipseModel calls after every handle move.
        /// </summary>
        public Vector2 Center;
        public float Theta;
        public float Aaxis;
        public float Baxis;
        #region Constructor
        public EllipseEdge()
        {
            _finished = false;
            Color = PixelValue.Green;
        }
        #endregion

        #region Class Attributes
        
        public override string Name
        {
            get { return "EllipseEdge"; }
        }

        public override bool ModelValid
        {
            get { return true; }
        }
        #endregion
        public void UpdateValues(Vector2 middle, float angle, float xaxis, float yaxis)
        {
            this.Center = middle;
            this.Theta = angle;
            this.Aaxis = xaxis;
            this.Baxis = yaxis;
        }

        #region Drawing Methods
        public override void Draw(ImageDrawingArgs e)
        {
            // Rotates by Theta about Center by moving Center to the origin, rotating, and moving
            // back, so the points below can be built axis-aligned.
            ToParentTransform = Matrix.Translation (-Center.X, -Center.Y , 0) * Matrix.RotationAxis(Vector3.UnitZ, Theta) * Matrix.Translation(Center.X, Center.Y, 0);
            var points = new List<Vector3>();
            // Steps 0 to 360 inclusive in 5 degree steps, 73 points, so the strip closes on its
            // first point.
            for (int i = 0; i <= 360; i += 5)
            {
                double radian = 2 * Math.PI * i / 360;
                Vector2 tempPoint = new Vector2((float)Math.Cos(radian) * Aaxis, (float)Math.Sin(radian) * Baxis) + Center;
                points.Add((Vector3)tempPoint);
            }
            e.Renderer.DrawSimple(DrawingType.LineStrip, points, IsAnnotationSelected ? PixelValue.Yellow : PixelValue.Green, ToWorldTransform);
        }

        public override bool DoesIntersectInPlane(Vector2 modelPoint, IDrawingContainer container)
        {
            // An unfinished edge never reports a hit.
            if (!ModelFinished)
                return false;
            var points = new List<Vector2>();
            for (int i = 0; i <= 360; i += 5)
            {
                double radian = 2 * Math.PI * i / 360;
                Vector2 tempPoint = new Vector2((float)Math.Cos(radian) * Aaxis, (float)Math.Sin(radian) * Baxis) + Center;
                points.Add(tempPoint);
            }
            // Tests the mouse against each segment between neighbouring sample points, with the
            // index wrapping at the end, and reports a hit within about 10 screen pixels.
            for (int i = 0; i < points.Count; i++)
            {
                Line line = Line.NewSegment(new Vector3(points[i], 0), new Vector3(points[(i + 1) % points.Count], 0));
                if (Line.Distance(line, new Vector3(modelPoint, 0)) < container.GetScreenPixelSize(WorldCenter) * 10)
                    return true;
            }
            return false;
        }
        #endregion
    }
}
