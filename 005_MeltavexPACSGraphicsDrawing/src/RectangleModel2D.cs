/*
 * Builds an axis-aligned rectangle annotation in plane coordinates from a single drag and keeps it
 * as two opposite corners. OnDragCreate fixes one corner when the drag starts and moves the other
 * with every event. On drag end it selects the model, marks it finished and adds four corner
 * handles, whose drag handlers rewrite the two corners. Draw discards the handles whenever the
 * model is unselected, and SetSelectedModel rebuilds them for a finished model. Hit testing counts
 * only points near the edges.
 */
namespace Meltavex.PACS.Graphics.Drawing
{
    using System;
    using System.Collections.Generic;
    
    public class RectangleModel2D : PlanarModel
    {
        #region Fields

        /// <summary>
        /// Corner fixed when the drag starts, in plane coordinates; null until then.
        /// </summary>
        private Vector2? _startPt = null;

        /// <summary>
        /// Opposite corner, which follows the pointer during creation; corner handles can later
        /// move either corner.
        /// </summary>
        private Vector2? _endPt = null;

        /// <summary>
        /// Corner handles in the order UpdateDragHandles places them: start, (end X, start Y),
        /// (start X, end Y), end.
        /// </summary>
        private List<PlanarPointModel> _dragHandles = new List<PlanarPointModel>(4);

        #endregion

        #region Constructors and Destructors

        public RectangleModel2D()
        {
            _finished = false;
            this.Color = PixelValue.Green;
        }

        #endregion

        #region Properties

        public override bool ModelValid
        {
            get
            {
                // True when exactly one corner is set; false when neither is; with both set, valid
                // unless they coincide.
                if ((_startPt == null) != (_endPt == null))
                {
                    return true;
                }
                else if (_startPt == null)
                {
                    return false;
                }
                else
                {
                    return !(_startPt.Value == _endPt.Value); // They can't be the same point
                }
                
            }
        }

        public override string Name
        {
            get
            {
                return "Rectangle2D";
            }
        }

        public float Area
        {
            get
            {
                return this.CalculateArea();
            }
        }

        #endregion

        #region Public Methods and Operators

        public override void OnDragCreate(MouseDrawingArgs args)
        {
            if (args.DragOp == DragOp.Start)
            {
                // The drag's first position, taken from WorldLast, becomes the fixed corner.
                var pt = WorldToPlane(args.WorldLast);
                _startPt = new Vector2(pt.X, pt.Y);
            }
            // Updated on every drag event, including the start and end events.
            _endPt = WorldToPlane(args.WorldCurrent);

            if (args.DragOp == DragOp.End)
            {
                // Selection comes first so IsAnnotationSelected is already true when
                // CreateDragHandles calls UpdateDragHandles, which skips unselected models.
                this.SetSelectedModel();
                ModelFinished = true;
                this.CreateDragHandles();
            }
            this.ChangeSignal.Fire(args.DrawingContainer, true);
        }

        public override BoundingBox? WorldBoundingBox
        {
            get
            {
                return base.WorldBoundingBox;
            }
        }

        public override void Draw(ImageDrawingArgs e)
        {
            // Nothing is drawn until both corners exist.
            if ((_startPt == null || _endPt == null))
            {
                return;
            }

            var color = IsAnnotationSelected ? PixelValue.Yellow : PixelValue.Green;
            // Deselection is handled here: the handles are discarded whenever the model draws as
            // unselected.
            if (!IsAnnotationSelected)
                RemoveDragHandles();

            // Five vertices walk the four corners and return to the start to close the line strip;
            // the two unstored corners mix X and Y from the stored ones.
            List<Vector3> pts = new List<Vector3>();
            pts.Add(new Vector3(_startPt.Value.X,_startPt.Value.Y,0));
            pts.Add(new Vector3(_endPt.Value.X, _startPt.Value.Y, 0));
            pts.Add(new Vector3(_endPt.Value.X, _endPt.Value.Y, 0));
            pts.Add(new Vector3(_startPt.Value.X, _endPt.Value.Y, 0));
            pts.Add(new Vector3(_startPt.Value.X, _startPt.Value.Y, 0));
            e.Renderer.DrawSimple(DrawingType.LineStrip, pts, color, this.ToWorldTransform);
            
        }

        public override bool DoesIntersectInPlane(Vector2 modelPoint, IDrawingContainer container)
        {
            // Until the rectangle is valid, every point counts as a hit so the creation drag keeps
            // reaching this model.
            if (!this.ModelValid)
            {
                Cursor = RightDragCursor;
                return true;
            }
            else if (_endPt != null && _startPt != null)
            {
                Cursor = DefaultCursor;
                var distXstart = _startPt.Value.X - modelPoint.X;
                var distYend = _endPt.Value.Y - modelPoint.Y;

                var distYstart = _startPt.Value.Y - modelPoint.Y;
                var distXend = _endPt.Value.X - modelPoint.X;

                // Only edges count: a point hits when it is within one unit of either horizontal
                // edge's Y and strictly between the X extents, or the same with the axes swapped.
                // With corners (0,0) and (10,5), the point (4,0.5) hits the bottom edge, while the
                // interior point (4,2.5) misses.
                if (Math.Abs(distYstart) < 1 || Math.Abs(distYend) < 1)
                {
                    if (_startPt.Value.X < _endPt.Value.X && modelPoint.X > _startPt.Value.X && modelPoint.X < _endPt.Value.X)
                        return true;
                    if (_startPt.Value.X > _endPt.Value.X && modelPoint.X < _startPt.Value.X && modelPoint.X > _endPt.Value.X)
                        return true;
                }
                if (Math.Abs(distXstart) < 1 || Math.Abs(distXend) < 1)
                {
                    if (_startPt.Value.Y < _endPt.Value.Y && modelPoint.Y > _startPt.Value.Y && modelPoint.Y < _endPt.Value.Y)
                        return true;
                    if (_startPt.Value.Y > _endPt.Value.Y && modelPoint.Y < _startPt.Value.Y && modelPoint.Y > _endPt.Value.Y)
                        return true;
                }
            }
            return false;
        }
       
        /// <summary>
        /// Creates drag handles on the four corners of the rectangle.
        /// </summary>
        private void CreateDragHandles()
        {
            // A full set already exists, so nothing is rebuilt.
            if (_dragHandles.Count >= 4)
                return;

            // Any partial set is cleared so exactly four handles are added.
            this.RemoveDragHandles();

            var startHandle = new PlanarPointModel(10);
            startHandle.Color = Color;
            // Handle 0 moves the start corner directly.
            startHandle.DragEdit += (sender, e) =>
            {
                var movedPoint = WorldToPlane(e.WorldCurrent);
                _startPt = movedPoint;

                this.UpdateDragHandles();
            };
            Children.Add(startHandle);
            _dragHandles.Add(startHandle);

            startHandle = new PlanarPointModel(10);
            startHandle.Color = Color;
            // Handle 1 sits at (end X, start Y), so dragging it changes the start Y and the end X;
            // handle 2 mirrors this with the axes swapped.
            startHandle.DragEdit += (sender,e) =>
                                          {
                                              var movedPoint = WorldToPlane(e.WorldCurrent);
                                              _startPt = new Vector2(_startPt.Value.X, movedPoint.Y);
                                              _endPt = new Vector2(movedPoint.X, _endPt.Value.Y);

                                              this.UpdateDragHandles();
                                          };
            Children.Add(startHandle);
            _dragHandles.Add(startHandle);

            startHandle = new PlanarPointModel(10);
            startHandle.Color = Color;
            startHandle.DragEdit += (sender, e) =>
            {
                var movedPoint = WorldToPlane(e.WorldCurrent);
                _startPt = new Vector2(movedPoint.X, _startPt.Value.Y);
                _endPt = new Vector2(_endPt.Value.X, movedPoint.Y);

                this.UpdateDragHandles();
            };
            Children.Add(startHandle);
            _dragHandles.Add(startHandle);

            startHandle = new PlanarPointModel(10);
            startHandle.Color = Color;
            // Handle 3 moves the end corner directly.
            startHandle.DragEdit += (sender, e) =>
            {
                var movedPoint = WorldToPlane(e.WorldCurrent);
                _endPt = movedPoint;
                this.UpdateDragHandles();
            };
            Children.Add(startHandle);
            _dragHandles.Add(startHandle);

            // Places the handles on the corners, then fires ChangeSignal so they get drawn.
            this.UpdateDragHandles();
            this.ChangeSignal.Fire(null, false);
        }

        /// <summary>
        /// Detaches and disposes each handle and empties the list so CreateDragHandles can build a
        /// fresh set.
        /// </summary>
        private void RemoveDragHandles()
        {
            foreach (var child in _dragHandles)
            {
                child.RemoveFromParent();
                child.Dispose();
            }
            _dragHandles.Clear();
        }

        private void UpdateDragHandles()
        {
            // Positions are refreshed only for a full set of handles on a selected model.
            if (_dragHandles.Count < 4 || !IsAnnotationSelected)
                return;

            _dragHandles[0].InParentPosition = new Vector2(_startPt.Value.X, _startPt.Value.Y);
            _dragHandles[1].InParentPosition = new Vector2(_endPt.Value.X, _startPt.Value.Y);
            _dragHandles[2].InParentPosition = new Vector2(_startPt.Value.X, _endPt.Value.Y);
            _dragHandles[3].InParentPosition = new Vector2(_endPt.Value.X, _endPt.Value.Y);

        }

        public override void SetSelectedModel()
        {
            // A finished rectangle gets its handles back when reselected, since Draw discards them
            // while it is unselected.
            if (_finished)
            {
                this.CreateDragHandles();
            }

            if (!this.IsAnnotationSelected)
            {               
                this.IsAnnotationSelected = true;
                this.OnAnnotationSelected();
            }                
        }


        #endregion


        public Vector2 Center
        {
            // Midpoint of the two corners in plane coordinates; both corners must be set, because
            // reading Value on a null corner throws.
            get { return (_startPt.Value + _endPt.Value) / 2; }
        }

        /// <summary>
        /// Rotates about Center by the signed angle the pointer swept between the last and current
        /// positions. Acos gives 0 to pi, and the sign of the cross product's Z picks the
        /// direction. Only ToParentTransform changes; the stored corners stay as they are.
        /// </summary>
        public void RotateRectangle(MouseDrawingArgs args)
        {
            var v1 = new Vector3(WorldToPlane(args.WorldLast) - Center, 0);
            var v2 = new Vector3(WorldToPlane(args.WorldCurrent) - Center, 0);

            float phi = (float)Math.Acos(Vector3.Dot( v1,v2 ) / (v1.Length * v2.Length));
            if (Vector3.Cross(v1, v2).Z < 0)
                phi = -phi;

            var mat =
                Matrix.Translation(-Center.X, -Center.Y, 0) *
                Matrix.RotationAxis(Vector3.UnitZ, phi) *
                Matrix.Translation(Center.X, Center.Y, 0);

            ToParentTransform = mat * ToParentTransform;
            
        }

        public float CalculateArea()
        {
            // Width and height come from vector lengths, so they are positive whichever corner is
            // larger: corners (2,8) and (6,3) give 4 by 5, an area of 20 plane units.
            Vector2 sideLength = new Vector2(_endPt.Value.X - _startPt.Value.X, 0);
            var width = sideLength.Length;
            sideLength = new Vector2(0, _endPt.Value.Y - _startPt.Value.Y);
            var height = sideLength.Length;
            return width*height;
        }
    }
}
