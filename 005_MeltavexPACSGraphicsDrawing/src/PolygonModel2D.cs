/*
 * Builds a closed outline annotation on a plane from mouse clicks and keeps its vertices in plane
 * coordinates in _points. While the outline is unfinished, each left click appends a vertex, and
 * OnMouseMove records the pointer so Draw can show a trailing edge to it. A left click near the
 * first vertex finishes the shape and turns every vertex into a removable child handle. The
 * splined flag, flipped from the context menu, chooses straight segments or a Catmull-Rom curve
 * for both Draw and DoesIntersect. The hit index from DoesIntersect tells AddControlPoint where to
 * insert a middle-clicked vertex.
 */
namespace Meltavex.PACS.Graphics.Drawing
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows.Forms;

    public class PolygonModel2D : PlanarModel
    {
        /// <summary>
        /// Pointer position in plane coordinates, updated only while the outline is unfinished; it
        /// is snapped to the first vertex when within one unit of it.
        /// </summary>
        private Vector2 _mouseLocation;

        /// <summary>
        /// Vertices in plane coordinates in outline order; Draw, DoesIntersect and RotatePolygon
        /// read them, and AddControlPoint inserts by position.
        /// </summary>
        private List<PlanarPointModel> _points = new List<PlanarPointModel>();

        /// <summary>
        /// Chooses spline or straight segments for both drawing and hit testing; a new polygon
        /// starts as a spline.
        /// </summary>
        private bool splined = true;

        #region Constructors and Destructors
        public PolygonModel2D()
        {
            _finished = false;
            Color = PixelValue.Green;
        }
        #endregion

        #region Properties

        public override string Name
        {
            get { return "Polygon2D"; }
        }

        public override bool ModelValid
        {
            get
            {
                // Two vertices are enough to form at least one segment.
                return _points.Count > 1;
            }
        }

        public override AnnotationMouseMode MouseMode
        {
            get
            {
                // Clicks add vertices until the shape is closed; after that, drags edit it.
                if (!ModelFinished)
                {
                    return AnnotationMouseMode.ClickCreate;
                }
                else
                {
                    return AnnotationMouseMode.DragEdit;
                }
            }
        }

        #endregion

        #region Public Methods and Operators

        public override void AddToolStripItems(ToolStripItemCollection menu, IDrawingContainer container)
        {
            base.AddToolStripItems(menu, container);
            // The menu offers only the style not in use; clicking it flips the flag and fires
            // ChangeSignal so the container redraws in the other style.
            if (splined)
            {
                ToolStripMenuItem item = new ToolStripMenuItem(Strings.StraightLineShape);
                item.Click += (a, b) =>
                                  {
                                      this.splined = false;
                                      this.ChangeSignal.Fire(container, false);
                                  };
                menu.Add(item);
            }
            else
            {
                ToolStripMenuItem item = new ToolStripMenuItem(Strings.SplinedLineShape);
                item.Click += (a, b) =>
                                  {
                                      this.splined = true;
                                      this.ChangeSignal.Fire(container, false);
                                  };
                menu.Add(item);
            }



        }
        public override void OnClickCreate(MouseDrawingArgs args)
        {
            if (args.Button == System.Windows.Forms.MouseButtons.Left)
            {
                
                // The click is converted to plane coordinates, the space the stored vertices use.
                Vector2 worldVector2 = WorldToPlane(args.WorldCurrent);
                var pt = new PlanarPointModel(7);
                pt.InParentPosition = worldVector2;

                //if it is close to the end point
                if (_points.Count > 2 && IsCloseToStart(worldVector2))
                {
                    // Closing needs more than two vertices and a click within one plane unit of
                    // the first one; the closing click itself is not stored as a vertex.
                    _finished = true;
                }
                if (ModelFinished && args.Button == System.Windows.Forms.MouseButtons.Left)
                {
                    // On finishing, each vertex becomes a child so it can be dragged or removed;
                    // its Removing handler drops it from _points and fires ChangeSignal so the
                    // outline redraws without it.
                    foreach (var p in _points)
                    {
                        // Each handler captures its own vertex through this local.
                        var point = p;
                        point.Color = Color;
                        Children.Add(point);
                        point.Removing += (sender, e) =>
                        {
                            _points.Remove(point);
                            this.ChangeSignal.Fire(null, true);
                        };

                    }
                    this.ChangeSignal.Fire(null, true);
                }
                else
                {
                    _points.Add(pt);
                }
                this.ChangeSignal.Fire(args.DrawingContainer, false);
            }
            else if (args.Button == System.Windows.Forms.MouseButtons.Middle)
            {
                // A middle click inserts a vertex on the outline under the pointer.
                AddControlPoint(args);
            }
        }
        /// <summary>
        /// Inserts a vertex where the pointer touches the outline, using the hit index from
        /// DoesIntersect. In straight mode segment i joins vertex i to vertex i+1, so a hit on
        /// segment 1 of four vertices inserts at 2, and a hit on the closing segment inserts at 1 -
        /// 1 = 0. In spline mode the index is one higher, so segment 1 inserts at 3 and the last
        /// segment at 1. Nothing is added when nothing is hit.
        /// </summary>
        public void AddControlPoint(MouseDrawingArgs e)
        {
            var pt = new PlanarPointModel(7);
            pt.InParentPosition = WorldToPlane(e.WorldCurrent);

            int? index = null;
            // The pointer is passed in container coordinates because DoesIntersect maps from there
            // back to the plane.
            if (DoesIntersect(e.DrawingContainer.TransformWorldToContainer(e.WorldCurrent), e.DrawingContainer, out index))
            {
                if (index == _points.Count - 1)
                {
                    index = 1;
                }
                else
                {
                    index = index + 2;
                }
                if (!splined)
                {
                    index = index - 1;
                }
                _points.Insert((int)index, pt);
                // The new vertex gets the same handle setup as those made on finishing: outline
                // color, child membership and removal from _points.
                pt.Color = Color;
                Children.Add(pt);
                pt.Removing += (sender, args) =>
                                   {
                                       _points.Remove(pt);
                                       this.ChangeSignal.Fire(null, true);
                                   };
                this.ChangeSignal.Fire(null, true);
            }
            
        }

        public override void OnMouseMove(MouseDrawingArgs args)
        {
            base.OnMouseMove(args);
            // Preview tracking matters only while vertices are still being placed.
            if (!ModelFinished && _points.Count > 0)
            {
                _mouseLocation = WorldToPlane(args.WorldCurrent);
                if (IsCloseToStart(_mouseLocation))
                {
                    // Snapping to the exact first vertex makes the preview's last control point
                    // equal its first, which GetDrawnVerticesForSpline treats as a closed curve.
                    _mouseLocation = _points[0].InParentPosition;
                }
                this.ChangeSignal.Fire(args.DrawingContainer, true, this.DrawStage, this.DrawType, null);
            }



        }

        public override void Draw(ImageDrawingArgs e)
        {
            // Straight mode draws a line strip through the vertices, ending at the first vertex
            // when finished or at the pointer while placing.
            if (_points.Count > 0 && !splined)
            {
                List<Vector3> ptList = new List<Vector3>();

                foreach (var point in _points)
                {
                    ptList.Add(new Vector3(point.InParentPosition, 0));
                }

                if (ModelFinished)
                {
                    //close the polygon with a line
                    ptList.Add(new Vector3(_points[0].InParentPosition, 0));
                }
                else
                {
                    ptList.Add(new Vector3(_mouseLocation, 0));
                }

                e.Renderer.DrawSimple(DrawingType.LineStrip, ptList, IsAnnotationSelected ? PixelValue.Yellow : PixelValue.Green, ToWorldTransform);

            }
            else
            {
                // Spline mode, also reached when there are no vertices: the pointer is appended as
                // a temporary last control point while placing, the curve is sampled, and the
                // temporary point is removed afterwards.
                List<Vector2> ptList = new List<Vector2>();

                //Draw the 2D polygon defined by the control point list
                foreach (var point in _points)
                {
                    ptList.Add(point.InParentPosition);
                }

                if (!ModelFinished)
                {
                    ptList.Add(_mouseLocation);
                }
                var movingPixels = GetDrawnVerticesForSpline(ptList, 0.1f);

                PixelValue color = IsAnnotationSelected ? PixelValue.Yellow : PixelValue.Green;
                var convertedList = movingPixels.Select(v => new Vector3(v, 0));
                e.Renderer.DrawSimple(DrawingType.LineStrip, convertedList, color, this.ToWorldTransform);
                if (!ModelFinished)
                {
                    ptList.RemoveAt(ptList.Count - 1);
                }
            }
            
        }

        /// <summary>
        /// Samples a Catmull-Rom curve through the control points. It returns the start of the
        /// first segment, then for each segment the points at multiples of maxSegmentSize below 1
        /// and the segment end. The curve is closed when the model is finished or when the first
        /// and last control points are equal. In that second case the duplicate is removed before
        /// the spline sees it and restored afterwards, so the caller's list is unchanged. The list
        /// must not be empty, since its first element is read. An invalid spline yields an empty
        /// result.
        /// </summary>
        public List<Vector2> GetDrawnVerticesForSpline(List<Vector2> controlPoints, float maxSegmentSize)
        {
            var ret = new List<Vector2>();
            var spline = new SplineCatmullRom<Vector2>();
            if (ModelFinished)
            {
                spline.Closed = true;
            }
            bool removeLast = false;
            Vector2 lastPoint = Vector2.Zero;
            if (controlPoints[0] == controlPoints[controlPoints.Count - 1])
            {
                lastPoint = controlPoints[controlPoints.Count - 1];
                controlPoints.RemoveAt(controlPoints.Count - 1);
                spline.Closed = true;
                removeLast = true;
            }

            spline.SetControlPoints(controlPoints);

            if (spline.Valid)
            {
                ret.Add(spline.GetSegment(0).C2);
                for (int i = 0; i < spline.SegmentCount; i++)
                {
                    for (double x = maxSegmentSize; x < 1; x += maxSegmentSize)
                    {
                        ret.Add(spline.GetSegment(i).GetPoint((float)x));
                    }
                    ret.Add(spline.GetSegment(i).C3);
                }
            }
            if(removeLast)
                controlPoints.Add(lastPoint); // dont mess it up, put it back
            return ret;
        }

        public override bool IsVisibleInContainer(IDrawingContainer container)
        {
            return base.IsVisibleInContainer(container);
        }
        public override bool DoesIntersect(Vector2 mousePoint, IDrawingContainer container)
        {
            int? id = null;
            return DoesIntersect(mousePoint, container, out id);
        }

        /// <summary>
        /// The plane point is taken back to the container, where DoesIntersect does the test.
        /// </summary>
        public override bool DoesIntersectInPlane(Vector2 modelPoint, IDrawingContainer container)
        {
            int? id = null;
            return DoesIntersect(container.TransformWorldToContainer(Vector3.TransformCoordinate(new Vector3(modelPoint, 0), ToWorldTransform)), container, out id);
        }

        
        /// <summary>
        /// Hit test in container coordinates that also reports which segment was hit. Before the
        /// shape is finished it always reports a hit with no index, so the model keeps receiving
        /// creation clicks. After that it converts the pointer to plane coordinates and checks its
        /// distance to each straight segment or sampled spline piece. The first one closer than ten
        /// times GetScreenPixelSize at the model's world center wins.
        /// </summary>
        public bool DoesIntersect(Vector2 mousePoint, IDrawingContainer container, out int? index)
        {
            index = null;

            //If not yet finished, always return DoesIntersect so it can continue
            if (!this._finished)
            {
                Cursor = LeftClickCursor;
                return true;
            }
            else
            {
                if (!splined)
                {
                    //Iterate through all lines, see if one intersects the mouse position.
                    Cursor = DefaultCursor;
                    var mouseWorld = this.MouseToWorld(mousePoint, container);
                    mousePoint = WorldToPlane(mouseWorld);

                    for (int i = 0; i < _points.Count; i++)
                    {
                        var p1 = _points[i].InParentPosition;
                        // The modulo wraps the last vertex to the first, so the closing edge is
                        // tested too.
                        var p2 = _points[(i + 1) % _points.Count].InParentPosition; // if p1 = p2, then this is a dot.
                        if (Line.Distance(Line.NewSegment(new Vector3(p1, 0), new Vector3(p2, 0)), new Vector3(mousePoint, 0)) < container.GetScreenPixelSize(this.WorldCenter) * 10)
                        {
                            index = i;

                            return true;
                        }
                    }

                }
                else
                {
                    // do it with a spline
                    Cursor = DefaultCursor;
                    var mouseWorld = this.MouseToWorld(mousePoint, container);
                    mousePoint = WorldToPlane(mouseWorld);


                    List<Vector2> splinedPoints = new List<Vector2>();
                    var spline = new SplineCatmullRom<Vector2>();
                    if (this._finished)
                    {
                        spline.Closed = true;
                    }
                    var controlPoints = new List<Vector2>();

                    foreach (var point in _points)
                    {
                        controlPoints.Add(point.InParentPosition);
                    }
                    // The spline is built from the same vertices as in Draw, closed because the
                    // shape is finished, and sampled in 0.1 steps so hits follow the drawn curve.
                    spline.SetControlPoints(controlPoints, true);

                    if (spline.Valid)
                    {
                        splinedPoints.Add(spline.GetSegment(0).C2); // add start
                        for (int i = 0; i < spline.SegmentCount; i++)
                        {
                            // Adding 0.1 in double ten times gives 0.9999999999999999, which is
                            // still below 1, so this loop yields ten interior points; with the
                            // segment end, each segment contributes eleven samples.
                            for (double x = 0.1; x < 1; x += 0.1)
                            {
                                splinedPoints.Add(spline.GetSegment(i).GetPoint((float)x));
                            }
                            splinedPoints.Add(spline.GetSegment(i).C3); // add end
                        }

                        for (int i = 0; i < splinedPoints.Count; i++)
                        {
                            var p1 = splinedPoints[i];
                            var p2 = splinedPoints[(i + 1) % splinedPoints.Count];
                            if (Line.Distance(Line.NewSegment(new Vector3(p1, 0), new Vector3(p2, 0)), new Vector3(mousePoint, 0)) < container.GetScreenPixelSize(this.WorldCenter) * 10)
                            {                                
                                // The sample list is one start point followed by eleven samples
                                // per segment, so with integer division sample i maps to segment
                                // (i - 1) / 11; for example i = 12 gives 1, and i = 0 gives -1 /
                                // 11, which truncates to 0.
                                index = ((i-1)/ 11);
                                return true;
                            }
                        }


                    }
                }
            }


            index = null;
            return false;
        }

        
        public override void SetSelectedModel()
        {
            
            // Selection is raised only on the change from unselected, so repeated calls don't fire
            // OnAnnotationSelected again.
            if (!this.IsAnnotationSelected)
            {
                this.IsAnnotationSelected = true;
                this.OnAnnotationSelected();
            }    
        }

        #endregion

        #region Methods

        /// <summary>
        /// The threshold is one unit in plane coordinates; with no vertices, nothing counts as
        /// close.
        /// </summary>
        private bool IsCloseToStart(Vector2 pt)
        {
            if (_points.Count > 0)
            {
                return (pt - _points[0].InParentPosition).Length < 1f;
            }

            return false;
        }

        /// <summary>
        /// Rotates the polygon about the center of its vertices' bounding box by the angle the
        /// pointer swept around that center between the last and current mouse positions. Acos
        /// gives only 0 to pi, so the direction comes from the sign of the cross product's Z; from
        /// (1,0) to (0,1) the angle is pi/2 and Z is 1, so phi stays positive. The rotation,
        /// wrapped between translations by minus and plus the center, is folded into
        /// ToParentTransform, and the stored vertices don't change.
        /// </summary>
        public void RotatePolygon(MouseDrawingArgs args)
        {
            // The extreme start values make the first vertex replace both bounds.
            Vector3 polyMin = new Vector3(float.MaxValue, float.MaxValue, 0);
            Vector3 polyMax = new Vector3(float.MinValue, float.MinValue, 0);
            for (int i = 0; i < _points.Count; i++)
            {
                polyMax = Vector3.Maximize(new Vector3(_points[i].InParentPosition, 0), polyMax);
            }
            for (int i = 0; i < _points.Count; i++)
            {
                polyMin = Vector3.Minimize(new Vector3(_points[i].InParentPosition, 0), polyMin);
            }
            var center = new Vector2(((polyMin.X + polyMax.X)/2), ((polyMax.Y + polyMin.Y)/2));
            var v1 = new Vector3(WorldToPlane(args.WorldLast) - center, 0);
            var v2 = new Vector3(WorldToPlane(args.WorldCurrent) - center, 0);

            float phi = (float)Math.Acos(Vector3.Dot( v1,v2 ) / (v1.Length * v2.Length));
            if (Vector3.Cross(v1, v2).Z < 0)
                phi = -phi;

            var mat =
                Matrix.Translation(-center.X, -center.Y, 0) *
                Matrix.RotationAxis(Vector3.UnitZ, phi) *
                Matrix.Translation(center.X, center.Y, 0);

            ToParentTransform = mat * ToParentTransform;
        }
        #endregion

    }
}
