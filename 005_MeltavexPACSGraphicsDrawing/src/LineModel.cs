/*
 * Two-point line annotation whose end points, kept in local coordinates, stay unset until a drag
 * creates them. During a creating drag, the start point is fixed on the first event and the end
 * point follows the mouse until the drag ends, which marks the line finished. Drawing goes through
 * the world transform, or in panorama view through projected screen points, and then refreshes an
 * optional child label that shows the world length. Hit testing measures the pixel distance from
 * the mouse to the projected segment.
 */
using Meltavex.PACS.Graphics;
using System.Drawing;
using System.Xml.Serialization;
using System.ComponentModel;

namespace Meltavex.PACS.Graphics.Drawing
{
    public class LineModel : PanoramaAwareModel
    {
        /// <summary>
        /// The points are nullable so that ModelValid can tell an unset point from the origin.
        /// </summary>
        protected Vector3? _startPt = null;
        protected Vector3? _endPt = null;
        protected LabelModel _labelModel = null;

        public LineModel() : base()
        {
            // The line starts unfinished so that the first drag goes to DragCreate; ModelFinished
            // also needs both points to be set.
            ModelFinished = false;
            Color = Graphics.PixelValue.Green;
        }

        public Vector3 StartPoint
        {
            get
            {
                // An unset point reads as the zero vector, so check ModelValid before trusting
                // this value.
                if (!_startPt.HasValue)
                {
                    return new Vector3();
                }
                else
                {
                    return _startPt.Value;
                }
            }
            set
            {
                _startPt = value;
            }
        }

        public Vector3 EndPoint
        {
            get
            {
                if (!_endPt.HasValue)
                {
                    return new Vector3();
                }
                else
                {
                    return _endPt.Value;
                }
            }
            set
            {
                _endPt = value;
            }
        }

        [XmlAttribute]
        public bool DisplayLength
        {
            set;
            get;
        }

        public override string Name
        {
            get
            {
                return "Line";
            }
        }

        public override Graphics.PixelValue Color
        {
            set
            {
                base.Color = value;
                // Keeps the length label's colour in step; control points from AddControlPoints
                // get the colour only when they are created.
                if (_labelModel != null)
                {
                    _labelModel.Color = value;
                }
            }
            get
            {
                return base.Color;
            }
        }

        protected PointModel CreatePointModel(Vector3 position)
        {
            return new PointModel(10.0f)
            {
                Parent = this,
                InParentPosition = position
            };
        }

        public override void Draw(ImageDrawingArgs e)
        {
            if (ModelValid)
            {
                // ModelValid was checked above, so .Value cannot fail here. The points are
                // projected to the screen, and identity world and view matrices with the window
                // transform as projection draw them in pixel coordinates.
                if (e.Container.FixedView == FixedView.Panorama)
                {
                    ISimpleParams p = e.Renderer.NewSimpleParams();
                    p.Renderer.WorldTransform = Matrix.Identity;
                    p.Renderer.ViewTransform = Matrix.Identity;
                    p.Renderer.ProjectionTransform = e.Container.Viewport.FromWindowTransform;
                    p.Color = Color;
                    Vector3[] coords = new Vector3[]
                    {
                        ModelToScreenPoint(e.Container, _startPt.Value),
                        ModelToScreenPoint(e.Container, _endPt.Value)
                    };
                    ((IVertex3DParams)p).SetVertices3D(coords, DrawingType.LineList);
                    e.Renderer.Draw(p);
                }
                else
                {
                    Vector3[] coords = new Vector3[]
                    {
                        StartPoint,
                        EndPoint
                    };
                    e.Renderer.DrawSimple(DrawingType.LineList, coords, Color, ToWorldTransform);
                }
                // The label is refreshed on every draw, so a change to DisplayLength shows up at
                // the next draw.
                UpdateLabel();
            }
        }

        private void UpdateLabel()
        {
            if (DisplayLength)
            {
                if (_labelModel == null)
                {
                    AddLengthLabel();
                }
                UpdateLabelInfo();
            }
            else
            {
                if (_labelModel != null)
                {
                    // Turning DisplayLength off detaches and disposes the label.
                    _labelModel.RemoveFromParent();
                    _labelModel.Dispose();
                    _labelModel = null;
                }
            }
        }

        public override bool ModelValid
        {
            get
            {
                return _startPt.HasValue && _endPt.HasValue;
            }
        }

        protected override bool IsVisiblePlanerSlab(IDrawingContainer container)
        {
            // The line is visible if either end point, in world space, is on the non-positive side
            // of both clipping planes; && binds tighter than ||.
            return Plane.DotCoordinate(container.FrontClippingPlane, Vector3.TransformCoordinate(StartPoint, ToWorldTransform)) <= 0
                && Plane.DotCoordinate(container.BackClippingPlane, Vector3.TransformCoordinate(StartPoint, ToWorldTransform)) <= 0
                || Plane.DotCoordinate(container.FrontClippingPlane, Vector3.TransformCoordinate(EndPoint, ToWorldTransform)) <= 0
                && Plane.DotCoordinate(container.BackClippingPlane, Vector3.TransformCoordinate(EndPoint, ToWorldTransform)) <= 0;
        }

        public override bool DoesIntersect(Vector2 mousePoint, IDrawingContainer container)
        {
            // While it is being created, the line claims every mouse point and shows the
            // right-drag cursor.
            if (!ModelFinished)
            {
                Cursor = RightDragCursor;
                return true;
            }
            Vector3 invertedFirst = ModelToScreenPoint(container, StartPoint);
            Vector3 invertedSecond = ModelToScreenPoint(container, EndPoint);
            var line = Line.NewSegment(invertedFirst, invertedSecond);
            float d = Line.Distance(line, new Vector3(mousePoint, 0));
            // A hit needs the distance between the mouse and the segment joining the projected end
            // points to be below the scene's MouseCloseInPixels.
            return d < container.Scene.AnnotationSettings.MouseCloseInPixels;
        }

        protected void AddLengthLabel()
        {
            _labelModel = new LabelModel();
            _labelModel.Color = Color;
            _labelModel.Alignment = ContentAlignment.MiddleLeft;
            _labelModel.VisibleViews = VisibleViews;
            // The label is derived from the line, so it is left out of saving.
            _labelModel.ShouldSave = false;
            Children.Add(_labelModel);
        }

        protected void AddControlPoints()
        {
            // Handles are added only when there are no children at all, so an existing label
            // blocks them; each handle's signal writes its position back into the matching end
            // point.
            if ((Children.Count == 0) &&
                _startPt.HasValue &&
                _endPt.HasValue)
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
        public override void OnDragCreate(MouseDrawingArgs args)
        {
            // The base method raises DragCreate first. On Start, the anchor comes from ScreenLast
            // and the world point is passed through FromParentTransform; the end point is updated
            // on every event, including Start.
            base.OnDragCreate(args);
            if (args.DragOp == DragOp.Start)
            {
                Vector3 worldOld = MouseToWorld(new Vector2(args.ScreenLast.X, args.ScreenLast.Y), args.DrawingContainer);
                StartPoint = Vector3.TransformCoordinate(worldOld, FromParentTransform);
                ModelFinished = false;
            }
            var worldCurrent = MouseToWorld(new Vector2(args.ScreenCurrent.X, args.ScreenCurrent.Y), args.DrawingContainer);
            EndPoint = Vector3.TransformCoordinate(worldCurrent, FromParentTransform);
            if (args.DragOp == DragOp.End)
            {
                ModelFinished = true;
            }
            ChangeSignal.Fire(args.DrawingContainer, true);
        }
        protected virtual void UpdateLabelInfo()
        {
            if (DisplayLength && ModelValid)
            {
                Vector3 worldStart = Vector3.TransformCoordinate(StartPoint, ToWorldTransform);
                Vector3 worldEnd = Vector3.TransformCoordinate(EndPoint, ToWorldTransform);
                // The text shows the world length to two decimals, for example 12.3 becomes "12.30
                // mm"; the label sits at EndPoint, with Alignment3D pointing back toward the
                // start.
                _labelModel.Text = string.Format("{0:0.00} {1}", (worldEnd - worldStart).Length, "mm");
                _labelModel.ToParentTransform = Matrix.Translation(EndPoint);
                _labelModel.Alignment3D = StartPoint - EndPoint;
            }
        }
    }
}
