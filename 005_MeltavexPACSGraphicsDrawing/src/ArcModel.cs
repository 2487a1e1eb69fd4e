/*
 * Models a circular arc in a plane from a start and end point captured by a drag, and renders it
 * as a polyline of sampled points. Until Center is set explicitly, the center is derived from the
 * two end points, with the chord length used as the radius. Center and Radius feed Draw, which
 * turns the two end points into an angle range and samples it every 5 degrees.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

namespace Meltavex.PACS.Graphics.Drawing
{
    public class ArcModel : PlanarModel
    {
        /// <summary>
        /// Nullable so the model can tell "not yet placed" from the origin; ModelValid needs both
        /// end points.
        /// </summary>
        private Vector2? _startPt = null;
        private Vector2? _endPt = null;
        /// <summary>
        /// Only filled through the Center setter; while null, Center and Radius are derived from
        /// the end points.
        /// </summary>
        private Vector2? _center = null;

        #region Public Members

        public Vector2? StartPt
        {
            get { return _startPt; }
            set { _startPt = value; }
        }
        public Vector2? EndPt
        {
            get { return _endPt; }
            set { _endPt = value; }
        }

        #endregion

        #region Constructor
        public ArcModel()
        {
            this.Color = PixelValue.Green;
        }

        #endregion

        #region Class Attributes

        public Vector2 Center
        {
            get
            {
                if (_center.HasValue)
                {
                    return _center.Value;
                }
                else
                {
                    // With no explicit center, Radius returns the chord length, so the center is
                    // placed where it is that distance from both ends, making an equilateral
                    // triangle and a 60 degree arc.
                    if (ModelValid)
                    {
                        Vector2 ptA = _startPt.Value;
                        Vector2 ptB = _endPt.Value;
                        Vector2 tempMidPt = (ptA + ptB) / 2;
                        Vector2 tempPt = tempMidPt - ptA;

                        float distPtMidpoint = tempPt.Length;

                        float radius = this.Radius;

                        // Distance from chord midpoint to center is sqrt(r² - (r/2)²). For start
                        // (0,0) and end (2,0): r = 2, half chord 1, so the center sits sqrt(3) ≈
                        // 1.732 away from (1,0), perpendicular to the chord.
                        float distMidToCenter = (float)(Math.Sqrt(radius * radius - distPtMidpoint * distPtMidpoint));
                        // Crossing the chord with the Z axis gives an in-plane vector
                        // perpendicular to it; its sign decides which side of the chord the center
                        // falls on.
                        Vector3 tempVec = Vector3.Cross(new Vector3(ptB - ptA, 0), Vector3.UnitZ);

                        Vector3 CenterPt3 = new Vector3(tempMidPt, 0) + distMidToCenter * (Vector3.Normalize(tempVec));
                        return new Vector2(CenterPt3.X, CenterPt3.Y);
                    }
                    // Invalid models report the zero vector rather than throwing.
                    return new Vector2();
                }
            }
            set
            {
                _center = value;
            }
        }

        public float Radius
        {
            get
            {
                // An explicit center gives the true radius to the start point; otherwise the chord
                // length is used, matching the center derivation above.
                if (_center.HasValue && _startPt.HasValue)
                {
                    return (_startPt.Value - _center.Value).Length;
                }
                else if (ModelValid)
                {
                    return (_startPt.Value - _endPt.Value).Length;
                }

                return 0;
            }
        }

        public override bool ModelValid
        {
            get { return (_startPt.HasValue && _endPt.HasValue); }
        }

        public override string Name
        {
            get { return "Arc Model"; }
        }

        #endregion

        #region Public Methods

        public override void OnDragCreate(MouseDrawingArgs args)
        {
            // The first drag event fixes the start at the press position; each later event only
            // moves the end, so the arc follows the mouse.
            if (args.DragOp == DragOp.Start)
                _startPt = WorldToPlane(args.WorldLast);
            _endPt = WorldToPlane(args.WorldCurrent);
            this.ChangeSignal.Fire(args.DrawingContainer, true);
        }

        public override void OnDragEdit(MouseDrawingArgs args)
        {
            base.OnDragEdit(args);
        }

        public override void OnClickCreate(MouseDrawingArgs args)
        {
        }

        #endregion

        #region Drawing Methods

        public override bool DoesIntersectInPlane(Vector2 modelPoint, IDrawingContainer container)
        {
            // While the arc is still unplaced it claims the mouse and shows the left-click cursor;
            // once valid it never reports a hit here.
            if (!this.ModelValid)
            {
                Cursor = LeftClickCursor;
                return true;
            }
            return false;
        }

        public override void Draw(ImageDrawingArgs e)
        {
            if (ModelValid)
            {
                Vector2 c = Center;
                float r = Radius;
                Vector2 v1 = _startPt.Value - c;
                Vector2 v2 = _endPt.Value - c;
                // Up till this point c,r v1,v2
                double t1 = Math.Atan2(v1.Y, v1.X) + 2 * Math.PI;
                double t2 = Math.Atan2(v2.Y, v2.X) + 2 * Math.PI;
                // If the two angles are more than π apart, the smaller one is moved up a full turn
                // so the sweep takes the shorter way. Example: 170° and -170° become 530° and
                // 190°; the second becomes 550°, giving a 20° sweep.
                if ((t2 > t1) && ((t2 - t1) > Math.PI))
                {
                    t1 += 2 * Math.PI;
                }
                if ((t1 > t2) && ((t1 - t2) > Math.PI))
                {
                    t2 += 2 * Math.PI;
                }
                // After the swap the loop always runs from the smaller to the larger angle.
                if (t1 > t2)
                {
                    double t = t1;
                    t1 = t2;
                    t2 = t;
                }
                List<Vector3> plist = new List<Vector3>();
                double step = (5 / 180.0) * Math.PI;
                // Samples step 5 degrees from t1; because the test is t <= t2, the last sample can
                // stop short of the end point by up to one step.
                for (double t = t1; t <= t2; t += step)
                {
                    Vector3 vec = new Vector3((float)Math.Cos(t), (float)Math.Sin(t), 0.0f);
                    plist.Add(r * vec + new Vector3(c, 0));
                }
                var color = IsAnnotationSelected ? PixelValue.Yellow : PixelValue.Green;
                e.Renderer.DrawSimple(DrawingType.LineStrip, plist, color, ToWorldTransform);
            }
        }
        #endregion

    }
}
