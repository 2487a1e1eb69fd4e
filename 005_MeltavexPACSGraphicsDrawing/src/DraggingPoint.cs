/*
 * Records a path of points while the user drags, and draws the latest point as a dot with a line
 * strip through the whole path. Drag-edit events turn world points into model space, append them
 * to the shared list and raise begin, continue and end events. Mouse moves keep the camera centred
 * on the latest point. Draw, DoesIntersect, SnapCamera and Position all read the same list through
 * its last entry, so the list must not be empty.
 */
using OpenTK;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace Meltavex.PACS.Graphics.Drawing
{
    public class DraggingPoint : DrawingModel
    {
        private ITexture2D _texture;
        /// <summary>
        /// True from a drag Start to its End, and hides the end dot while the path is being drawn.
        /// </summary>
        private bool _dragging;

        /// <summary>
        /// Optional point in the same model space as the path: drawn as a fixed size-10 dot, and
        /// appended to the path when a drag ends.
        /// </summary>
        public Vector3? SnapTo { get; set; }

        public event EventHandler<MouseDrawingArgs> DragBegin;
        public event EventHandler<MouseDrawingArgs> DragContinue;
        public event EventHandler<MouseDrawingArgs> DragEnd;

        private float _size = 10f;
        /// <summary>
        /// Path points in model space; Position is always the last entry.
        /// </summary>
        private List<Vector3> _points = new List<Vector3>();

        public DraggingPoint(Vector3 position)
        {
            _points.Add(position);
            Cursor = LeftDragCursor;
            DrawType = DrawType.Tool;
        }

        /// <summary>
        /// The sequence should hold at least one point, because Position calls Last() and that
        /// throws on an empty list.
        /// </summary>
        public DraggingPoint(IEnumerable<Vector3> positions)
        {
            _points.AddRange(positions);
            Cursor = LeftDragCursor;
            DrawType = DrawType.Tool;
        }

        public List<Vector3> Path { get { return _points; } }

        public float Size { get { return _size; } set { _size = value; } }

        public Vector3 Position { get { return _points.Last(); } }

        public ITexture2D Texture { get { return _texture; } set { _texture = value; } }

        public override bool ModelValid { get { return true; } }

        public override string Name { get { return "Dragging Point"; } }

        public override bool HasClickMenu { get { return false; } }

        public override AnnotationMouseMode MouseMode { get { return AnnotationMouseMode.DragEdit; } }

        public override bool IsVisibleInContainer(IDrawingContainer container)
        {
            // Visible only in containers whose FixedView shares at least one flag with
            // GroupMprAny.
            return (container.FixedView & FixedView.GroupMprAny) != 0;
        }

        public override void Draw(ImageDrawingArgs e)
        {
            // The dot is skipped while dragging, and a line strip needs at least two points.
            if(!_dragging) e.Renderer.DrawDot(Position, _size, Color, Texture, ToWorldTransform);

            if(_points.Count > 1)
            {
                e.Renderer.DrawSimple(DrawingType.LineStrip, _points, Color, ToWorldTransform);
            }

            if(SnapTo.HasValue)
            {
                e.Renderer.DrawDot(SnapTo.Value, 10f, Color, null, ToWorldTransform);
            }
        }

        public override Vector3 MouseToWorld(Vector2 mousePoint, IDrawingContainer container)
        {
            return container.TransformContainerToWorld(mousePoint.X, mousePoint.Y, container.DefaultDrawingPlane);
        }

        public override bool DoesIntersect(Vector2 mousePoint, IDrawingContainer container)
        {
            // The mouse ray is moved into model space and tested against a sphere around Position.
            // Its radius is scale × screen pixel size × _size × 2; with scale 1, pixel size 0.5
            // and size 10 it is 10.
            var ray = Ray.TransformDirected(container.UnprojectRay(mousePoint.X, mousePoint.Y), FromWorldTransform);
            float size = UniformScaleComponent * container.GetScreenPixelSize(WorldCenter) * _size * 2;
            var sphere = new BoundingSphere(Position, size);
            float tempFloat;
            return Ray.Intersects(ray, sphere, out tempFloat);
        }

        public override void OnMouseMove(MouseDrawingArgs args)
        {
            SnapCamera(args.DrawingContainer);
        }

        public override void OnDragEdit(MouseDrawingArgs e)
        {
            // A Start adds WorldLast here and then WorldCurrent below, so it appends two points
            // and raises DragContinue twice.
            if(e.DragOp == DragOp.Start)
            {
                _dragging = true;
                OnDragBegin(e);
                _points.Add(Vector3.TransformCoordinate(e.WorldLast, FromWorldTransform));
                OnDragContinue(e);
            }

            _points.Add(Vector3.TransformCoordinate(e.WorldCurrent, FromWorldTransform));
            OnDragContinue(e);

            // The End point was already appended above; SnapTo, if set, becomes the final point
            // after it.
            if(e.DragOp == DragOp.End)
            {
                _dragging = false;
                if(SnapTo.HasValue) _points.Add(SnapTo.Value);
                OnDragEnd(e);
            }

            // Every drag step asks for a tool redraw at the post-image stage.
            ChangeSignal.Fire(e.DrawingContainer, true, DrawStage.Stage3_PostImage, DrawType.Tool, (PixelInfo)null);
        }

        protected virtual void OnDragBegin(MouseDrawingArgs e)
        {
            if(DragBegin != null) DragBegin(this, e);
        }

        protected virtual void OnDragContinue(MouseDrawingArgs e)
        {
            if(DragContinue != null) DragContinue(this, e);
        }

        protected virtual void OnDragEnd(MouseDrawingArgs e)
        {
            if(DragEnd != null) DragEnd(this, e);
        }

        public void SnapCamera(IDrawingContainer container)
        {
            // The camera moves only when its centre is more than 1E-3 away from Position in world
            // space, so repeated mouse moves over the same spot raise no change signal.
            var cameraPoint = Vector3.TransformCoordinate(Position, ToWorldTransform);

            ICamera camera = container.Camera;

            if(!camera.WorldCenter.EqualsAlmost(cameraPoint, 1E-3f))
            {
                camera.ToParentTransform = camera.ToParentTransform * Matrix.Translation(cameraPoint - camera.WorldCenter);
                camera.ChangeSignal.Fire(container, true);
            }
        }
    }
}
