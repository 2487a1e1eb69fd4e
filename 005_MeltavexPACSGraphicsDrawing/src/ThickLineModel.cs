/*
 * Models a polyline annotation drawn by mouse drags, rendered as thick triangles with round dot
 * markers and a drop shadow. OnDragCreate records start and end points in model coordinates and
 * appends a vertex at each drag's start and end. Draw runs only once both endpoints exist,
 * building triangles through ThickLine.CreateThickLine; while unfinished, the live EndPoint is
 * appended as a trailing vertex. The world-space endpoints and the view transform captured during
 * the drag feed the length label. The context menu offers remove, colour, keep-on-screen, finish
 * and a ThickLineEditorDialog that writes settings back into this model.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;
using Meltavex.PACS.Graphics.TestPatterns;

namespace Meltavex.PACS.Graphics.Drawing
{
    public class ThickLineModel : DrawingModel
    {
        /// <summary>
        /// The editor opened from the context menu. It is kept so that removal from the menu and
        /// disposal can close it.
        /// </summary>
        private ThickLineEditorDialog dialog;

        #region Properties
        #region IDrawingContainer
        /// <summary>
        /// Set by the keep-on-screen toggle; IsVisibleInContainer compares containers against it.
        /// </summary>
        private IDrawingContainer _keepOnScreenContainer;
        public IDrawingContainer KeepOnScreenContainer
        {
            get { return _keepOnScreenContainer; }
            set { _keepOnScreenContainer = value; }
        } 
        #endregion
        public float Thickness
        {
            get { return _thickness; }
            set { _thickness = value; }
        }
        public float DropShadowThickness
        {
            get { return _dropShadowThickness; }
            set { _dropShadowThickness = value; }
        }
        public float DropShadowHorizOffset
        {
            get { return _dropShadowHorizOffset; }
            set { _dropShadowHorizOffset = value; }
        }
        public float DropShadowVertOffset
        {
            get { return _dropShadowVertOffset; }
            set { _dropShadowVertOffset = value; }
        }
        public int DropShadowTransparency
        {
            get { return _dropShadowTransparency; }
            set { _dropShadowTransparency = value; }
        }
        public List<Vector3> Vertices
        {
            get { return _vertices; }
            set { _vertices = value; }
        }
        public DrawingType LineType
        {
            get { return _lineType; }
            set { _lineType = value; }
        }
        public ThickLineCaps EndCap
        {
            get { return _endCap; }
            set { _endCap = value; }
        }
        public ThickLineCaps MidCap
        {
            get { return _midCap; }
            set { _midCap = value; }
        }
        /// <summary>
        /// The starting point of the line, in parent coordinates.
        /// </summary>
        public Vector3 StartPoint
        {
            get
            {
                // An unset point reads as Vector3.Zero; use StartPtValid to tell that apart from a
                // real origin.
                if (_startPt.HasValue == false) return Vector3.Zero;
                return _startPt.Value;
            }
            set
            {
                _startPt = value;
            }
        }

        public bool StartPtValid
        {
            get { return _startPt.HasValue; }
        }

        /// <summary>
        /// The ending point of the line, in parent coordinates
        /// </summary>
        public Vector3 EndPoint
        {
            get
            {
                if (_endPt.HasValue == false) return Vector3.Zero;
                return _endPt.Value;
            }
            // Assigning also recomputes the length label, which requires _lengthLabelMod to exist
            // when length display is on.
            set
            {
                _endPt = value;
                DisplayLineLength();
            }
        }

        public bool EndPtValid
        {
            get { return _endPt.HasValue; }
        }

        public override bool ModelValid
        {
            get { return StartPtValid && EndPtValid; }
        }

        public override string Name
        {
            get { return "Line"; }
        }

        /// <summary>
        /// The setter passes the colour on to the length label so the two stay matched.
        /// </summary>
        public override PixelValue Color
        {
            get
            {
                return base.Color;
            }
            set
            {
                base.Color = value;
                if (_lengthLabelMod != null)
                {
                    _lengthLabelMod.Color = value;
                }
            }
        }
        #endregion

        /// <summary>
        /// The view transform from the last drag event. DisplayLineLength uses it to choose which
        /// end the label sits at.
        /// </summary>
        private Matrix _viewTx = Matrix.Identity;
        private Vector3? _startPt;
        private Vector3? _endPt;
        /// <summary>
        /// World-space copies of the endpoints, used only for the label's length and placement.
        /// </summary>
        private Vector3 _worldStartPt;
        private Vector3 _worldEndPt;
        private LabelModel _lengthLabelMod;
        private bool _shouldDisplayLength;
        private bool _showOnAllSlices;
        private float _thickness = 4.0f;
        private float _dropShadowThickness = 4.0f;
        private float _dropShadowHorizOffset = 1.0f;
        private float _dropShadowVertOffset = 1.0f;
        private int _dropShadowTransparency = 255;
        private List<Vector3> _vertices;
        private DrawingType _lineType = DrawingType.LineStrip;
        private ThickLineCaps _endCap;
        private ThickLineCaps _midCap;
        private bool lineStarted = false;

        /// <summary>
        /// A new model starts unfinished and green, with an empty vertex list ready for drag
        /// creation.
        /// </summary>
        public ThickLineModel(bool shouldDisplayLength)
            : base()
        {
            ModelFinished = false;
            Color = PixelValue.Green;
            _shouldDisplayLength = true;
            Vertices = new List<Vector3>();
        }

        /// <summary>
        /// Nothing is drawn until both endpoints are set. The dots are submitted before the
        /// triangles.
        /// </summary>
        public override void Draw(ImageDrawingArgs e)
        {
            if (ModelValid)
            {
                LineParts lineParts = CreateLineParts(e);
                DrawPoints(e);
                DrawLines(e, lineParts);
            }
        }

        /// <summary>
        /// While unfinished, the live EndPoint is appended after the stored vertices. For example,
        /// after a drag-start vertex A, dragging to C builds from [A, C]; once the drag ends and
        /// adds B, the vertices become [A, B].
        /// </summary>
        private LineParts CreateLineParts(ImageDrawingArgs e)
        {
            LineParts lineParts;
            IDrawingContainer container = e.Container;
           
            if (!ModelFinished)
            { // Only draw the last point of the line as the mouse is dragging LastPoint it will change (so 
                // only the protion of the line in which the mouse is draging will be affected)
                Vector3[] controlPoint = new Vector3[_vertices.Count + 1];
                for (int j = 0; j < _vertices.Count; j++)
                    controlPoint[j] = _vertices[j];
                controlPoint[controlPoint.Length - 1] = EndPoint;

                lineParts = ThickLine.CreateThickLine(controlPoint, _thickness, _lineType, _endCap, _midCap, container.Camera.CameraForward);
            }
            else lineParts = ThickLine.CreateThickLine(_vertices.ToArray(), _thickness, _lineType, _endCap, _midCap, container.Camera.CameraForward);

            return lineParts;
        }

        private void DrawLines(ImageDrawingArgs e, LineParts lineParts)
        {
            // Vertices are in model coordinates, hence ToWorldTransform. A selected model is drawn
            // yellow instead of its colour.
            e.Renderer.DrawSimple(DrawingType.TriangleList, lineParts.Triangles, IsAnnotationSelected ? PixelValue.Yellow : Color, ToWorldTransform);
        }

        private void DrawPoints(ImageDrawingArgs e)
        {
            // A new 256×256 ARGB circle texture is built on every Draw. It must be unlocked before
            // use and is handed to dotParams through TrackDisposable.
            ITexture2D point = GraphicsProvider.CreateSingleTexture2D(new PixelRegion(256, 256, PixelType.ARGB), 0);
            ((CirclePattern)new CirclePattern(new PixelRegion(256, 256, PixelType.ARGB))).Fill(point.LockForWriting());
            point.UnlockAll();
            
            IDotParams dotParams = e.Renderer.NewDotParams();
            dotParams.Renderer.WorldTransform = ToWorldTransform;
            dotParams.Color = Color;
            dotParams.Image = point;
            dotParams.TrackDisposable(point);

            dotParams.DropShadow.DropShadow = true;
            dotParams.DropShadow.ShadowOffset = new Vector2(DropShadowHorizOffset, DropShadowVertOffset);
            // The shadow is grey (60, 60, 60) with alpha taken from DropShadowTransparency. The
            // byte cast wraps values outside 0–255, so 300 gives 44.
            dotParams.DropShadow.ShadowColor = PixelValue.FromByte(60, 60, 60, (byte)(DropShadowTransparency));

            dotParams.SetVertices4D(_vertices.Select(v => new Vector4(v, 20)));
            e.Renderer.Draw(dotParams);
        }

        /// <summary>
        /// The checks run in order. Group-volume views, and the keep-on-screen container while the
        /// toggle is on, always show the line. With length display on, any other container hides
        /// it. An incomplete model is shown. Otherwise both endpoints (not the middle vertices)
        /// must lie on the non-positive side of the front and back clipping planes.
        /// </summary>
        public override bool IsVisibleInContainer(IDrawingContainer container)
        {
            if ((container.FixedView & FixedView.GroupVolume) != 0 || (_showOnAllSlices && KeepOnScreenContainer == container))
            {
                return true;
            }
            if (_shouldDisplayLength && KeepOnScreenContainer != container) return false;
            else if (!ModelValid) return true;
            else
            {
                return Plane.DotCoordinate(container.FrontClippingPlane, Vector3.TransformCoordinate(_startPt.Value, ToWorldTransform)) <= 0
                    && Plane.DotCoordinate(container.BackClippingPlane, Vector3.TransformCoordinate(_startPt.Value, ToWorldTransform)) <= 0
                    && Plane.DotCoordinate(container.FrontClippingPlane, Vector3.TransformCoordinate(_endPt.Value, ToWorldTransform)) <= 0
                    && Plane.DotCoordinate(container.BackClippingPlane, Vector3.TransformCoordinate(_endPt.Value, ToWorldTransform)) <= 0;
            }
        }

        /// <summary>
        /// OnAnnotationSelected fires only on the change from unselected to selected, not on
        /// repeated calls.
        /// </summary>
        public override void SetSelectedModel()
        {
            if (!IsAnnotationSelected)
            {
                IsAnnotationSelected = true;
                OnAnnotationSelected();
            }
        }

        /// <summary>
        /// The open editor is closed before base cleanup so it cannot outlive the model.
        /// </summary>
        protected override void DisposeManaged()
        {
            if (dialog != null)
            {
                dialog.Close();
            }
            base.DisposeManaged();
        }

        /// <summary>
        /// Handles are created only when there are no children yet and both endpoints exist. Each
        /// handle's change signal writes its position back to StartPoint or EndPoint.
        /// </summary>
        public void AddControlPoints()
        {
            if (Children.Count == 0 && _startPt.HasValue && _endPt.HasValue)
            {
                PointModel startpt = CreatePointModel(_startPt.Value);
                startpt.Color = Color;
                startpt.ChangeSignal.Fired += (a, b) =>
                {
                    StartPoint = startpt.InParentPosition;
                };
                Children.Add(startpt);

                PointModel endpt = CreatePointModel(_endPt.Value);
                endpt.Color = Color;
                endpt.ChangeSignal.Fired += (a, b) =>
                {
                    EndPoint = endpt.InParentPosition;
                };
                Children.Add(endpt);
            }
        }
        /// <summary>
        /// This removes every child, including the length label, not only the handles.
        /// </summary>
        public void RemoveControlPoints()
        {
            Children.Clear();
        }

        protected PointModel CreatePointModel(Vector3 position)
        {
            // The handle's position is given in this model's coordinates because its parent is
            // this model.
            return new PointModel(10) { Parent = this, InParentPosition = position };
        }

        #region Drawing Methods
        public override void OnClickCreate(MouseDrawingArgs args)
        {
            base.OnClickCreate(args);
        }

        /// <summary>
        /// A drag start creates the label, sets the start point and adds the first vertex at
        /// WorldLast. Every event, including the first and last, moves the end point and fires a
        /// change. A drag end adds WorldCurrent as a vertex, so each full drag adds two vertices.
        /// </summary>
        public override void OnDragCreate(MouseDrawingArgs args)
        {
            if (args.DragOp == DragOp.Start)
            {
                SetupLengthLabel();
                SetStartPt(args.WorldLast);
                SetPt(args.WorldLast);
            }
            if (!lineStarted)
            {
                lineStarted = true;
            }
            SetEndPt(args.WorldCurrent, args.DrawingContainer.ViewTransform);
            ChangeSignal.Fire(args.DrawingContainer, true);

            if (args.DragOp == DragOp.End)
            {
                SetPt(args.WorldCurrent);
            }
        }

        protected virtual void SetupLengthLabel()
        {
            if (_shouldDisplayLength)
            {
                _lengthLabelMod = new LabelModel();
                _lengthLabelMod.Color = Color;
                _lengthLabelMod.Alignment = ContentAlignment.MiddleLeft;
                Children.Add(_lengthLabelMod);
            }
        }

        /// <summary>
        /// Adds a control point in model coordinates which also adds to 
        /// the list of verticies
        /// </summary>
        protected void SetPt(Vector3 worldPt)
        {
            _vertices.Add(WorldToModel(worldPt));
        }

        protected void SetStartPt(Vector3 worldPt)
        {
            StartPoint = WorldToModel(worldPt);
            _worldStartPt = worldPt;
        }

        protected void SetEndPt(Vector3 worldPt, Matrix viewTx)
        {
            // The EndPoint setter runs DisplayLineLength at once, so it reads _worldEndPt and
            // _viewTx before the next two lines update them.
            EndPoint = WorldToModel(worldPt);
            _worldEndPt = worldPt;
            _viewTx = viewTx;
        }

        /// <summary>
        /// The length is the world distance between the endpoints, shown to two decimals with "mm".
        /// If the end lies at positive view-space X relative to the start, the label goes at
        /// EndPoint, otherwise at StartPoint. For example, with an identity view, start (0,0,0) and
        /// end (3,4,0) give "5.00 mm", placed at EndPoint because 3 &gt; 0.
        /// </summary>
        protected virtual void DisplayLineLength()
        {
            if (!_shouldDisplayLength) return;
            if ((Vector3.Dot(Vector3.UnitX, Vector3.TransformNormal(_worldEndPt - _worldStartPt, _viewTx))) > 0)
                _lengthLabelMod.ToParentTransform = Matrix.Translation(EndPoint);
            else
                _lengthLabelMod.ToParentTransform = Matrix.Translation(StartPoint);

            _lengthLabelMod.Text = string.Format("{0:0.00} {1}", ((_worldEndPt - _worldStartPt).Length), "mm");
        }

        protected Vector3 WorldToModel(Vector3 worldPt)
        {
            // This is the inverse of ToWorldTransform. Every stored point and vertex is in these
            // model coordinates.
            return Vector3.TransformCoordinate(worldPt, FromWorldTransform);
        }

        #endregion

        public override Vector3 MouseToWorld(Vector2 mousePoint, IDrawingContainer container)
        {
            // The mouse point is projected onto the container's default drawing plane.
            return container.TransformContainerToWorld(mousePoint.X, mousePoint.Y, container.DefaultDrawingPlane);
        }

        /// <summary>
        /// An unfinished or invalid model always counts as hit and shows the drag cursor. Otherwise
        /// the ray is moved into model coordinates and each consecutive vertex pair is tested as a
        /// segment.
        /// </summary>
        public override bool DoesIntersect(Vector2 mousePoint, IDrawingContainer container)
        {
            if (!ModelValid || !ModelFinished)
            {
                Cursor = RightDragCursor;
                return true;
            }

            var ray = container.UnprojectRay(mousePoint.X, mousePoint.Y);
            ray = Ray.TransformNormal(ray, FromWorldTransform);

            // A finished, valid model is assumed to have at least one vertex. With only one, the
            // loop doesn't run and the result is false.
            Vector3 u0 = _vertices[0];
            for (int i = 1; i < _vertices.Count; i++)
            {
                Vector3 u1 = _vertices[i];
                Vector3 a = u0 - u1;
                Vector3 b = Vector3.Cross(a, ray.Direction);
                Vector3 c = Vector3.Cross(a, b);
                float u;

                // c = a × (a × direction) is perpendicular to the segment, so the plane through u0
                // with normal c contains the whole segment line. A ray parallel to the segment
                // makes c zero.
                if (Ray.Intersects(ray, new Plane(u0, c), out u))
                {
                    Vector3 intersectionPt = ray.Position + u * ray.Direction;
                    Vector3 vecFromIntersectToLine = u1 - u0;
                    bool insideSegment;
                    Vector3 closestPointToIntersection = Vector3.IsBetweenSegment(intersectionPt, u0, u1, out insideSegment);
                    if (insideSegment)
                    {
                        // Inside the segment: the distance to the line is the area of the
                        // parallelogram divided by the segment length
                        u = Vector3.Cross(vecFromIntersectToLine, (intersectionPt - u0)).Length / vecFromIntersectToLine.Length;
                    }
                    else
                    {
                        // Otherwise, the returned vector is the closest point on the line to the intersection point
                        u = (intersectionPt - closestPointToIntersection).Length;
                    }

                    // A hit must fall within ten screen pixels, with the pixel size measured at
                    // StartPoint.
                    if (u < container.GetScreenPixelSize(StartPoint) * 10)
                    {
                        Cursor = DefaultCursor;
                        return true;
                    }
                }

                u0 = u1;
            }

            return false;
        }

        /// <summary>
        /// Remove and change-colour appear only when the model has a parent. Keep-on-screen and
        /// edit-parameters are enabled only in MPR views, and finish-line appears only while the
        /// model is unfinished.
        /// </summary>
        public override void AddToolStripItems(ToolStripItemCollection menu, IDrawingContainer container)
        {
            if (Parent != null)
            {
                ToolStripMenuItem item = new ToolStripMenuItem(Strings.MenuItemRemove + " " + Name);
                item.Click += (a, b) =>
                {
                    if (dialog != null)
                    {
                        dialog.Close();
                    }
                    RemoveFromParent();
                    ChangeSignal.Fire(container, false);
                };
                menu.Add(item);
                item = new ToolStripMenuItem(Strings.MenuItemChangeColor);
                item.Click += (a, b) =>
                {
                    // This local ColorDialog hides the dialog field, so the remove item never
                    // closes it. It is shown modally.
                    ColorDialog dialog = new ColorDialog();
                    dialog.AllowFullOpen = false;
                    dialog.Color = System.Drawing.Color.FromArgb(Color.ToArgb());
                    if (dialog.ShowDialog() == DialogResult.OK)
                    {
                        Color = PixelValue.FromByte(dialog.Color.R, dialog.Color.G, dialog.Color.B, dialog.Color.A);
                    }

                    ChangeSignal.Fire(container, false);
                };
                menu.Add(item);
            }

            ToolStripMenuItem toggleItem = new ToolStripMenuItem(Strings.ModelLineKeepOnScreen);
            toggleItem.Enabled = ((container.FixedView & FixedView.GroupMprAny) != 0);
            toggleItem.Checked = _showOnAllSlices;
            toggleItem.Click += (a, b) =>
            {
                // Turning the toggle off leaves KeepOnScreenContainer unchanged; only
                // _showOnAllSlices stops the always-visible case.
                _showOnAllSlices = !(_showOnAllSlices);
                if (_showOnAllSlices)
                {
                    KeepOnScreenContainer = container;
                }
            };
            menu.Add(toggleItem);


            if (!ModelFinished)
            {
                var finishLineItem = new ToolStripMenuItem(Strings.FinishLine);
                finishLineItem.Checked = _showOnAllSlices;
                finishLineItem.Click += (a, b) =>
                {
                    ModelFinished = true;
                };
                menu.Add(finishLineItem);
            }

            ToolStripMenuItem editParamsItem = new ToolStripMenuItem(Strings.EditLineParameters);
            editParamsItem.Enabled = ((container.FixedView & FixedView.GroupMprAny) != 0);
            editParamsItem.Checked = _showOnAllSlices;
            editParamsItem.Click += (a, b) =>
            {
                // Each click opens a new modeless editor and replaces the field, so removal and
                // disposal close only the latest one.
                dialog = new ThickLineEditorDialog(this);
                dialog.Show();
            };
            menu.Add(editParamsItem);
        }
    }
}
