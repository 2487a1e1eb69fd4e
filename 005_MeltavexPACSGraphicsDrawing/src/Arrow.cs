/*
 * An arrow annotation anchored at a model-space head point, with its tail stored as a screen-pixel
 * offset so its on-screen length stays fixed as the view zooms. While the arrow is drag-created,
 * the head is set where the drag starts and each mouse move is added to the offset. Drawing scales
 * and rotates one unit arrow shape by that offset. In panorama view the shape is placed directly
 * in viewport pixels; otherwise it is turned to face the camera. Hit testing measures the pixel
 * distance from the mouse to the on-screen shaft.
 */
using System;
using Meltavex.PACS.Graphics;
using Point = System.Drawing.Point;
using Size = System.Drawing.Size;

namespace Meltavex.PACS.Graphics.Drawing
{
    public class Arrow : PanoramaAwareModel
    {
        #region Protected Fields
        protected Vector3 _head;
        protected Vector2 _tailScreenOffset;
        /// <summary>
        /// Line-list pairs: the shaft from the origin to (1,0,0), and two barbs from the origin to
        /// (.25,±.18). The head sits at the origin, and the shape is unit length along +X until it
        /// is scaled.
        /// </summary>
        protected static Vector3[] _arrowVectors = new[] { new Vector3(0, 0, 0), new Vector3(1, 0, 0), new Vector3(0, 0, 0), new Vector3(.25f, .18f, 0), 
                                                         new Vector3(0, 0, 0), new Vector3(.25f, -.18f, 0) };
        #endregion Protected Fields

        #region Public Constructors
        public Arrow() { Moveable = true; }
        #endregion Public Constructors

        #region Public Properties
        public Vector3 Head { get { return _head; } set { _head = value; } }
        public Vector2 TailOffset { get { return _tailScreenOffset; } set { _tailScreenOffset = value; } }
        public override string Name { get { return "Arrow"; } }
        /// <summary>
        /// A click with no mouse movement leaves the offset at zero, so the arrow is invalid and
        /// Draw skips it.
        /// </summary>
        public override bool ModelValid { get { return _tailScreenOffset.LengthSquared > 0; } }
        public override Vector3 WorldCenter { get { return Vector3.TransformCoordinate(_head, ToWorldTransform); } }
        #endregion Public Properties

        #region Protected Properties
        protected override bool IsVisiblePlanerSlab(IDrawingContainer container)
        {
            // Only the head is tested, so the arrow counts as visible when the head lies on the
            // non-positive side of both clipping planes, even if the tail does not.
            return Plane.DotCoordinate(container.FrontClippingPlane, _head) <= 0 && Plane.DotCoordinate(container.BackClippingPlane, _head) <= 0;
        }
        #endregion Protected Properties

        #region Public Methods
        public override void OnDragCreate(MouseDrawingArgs args)
        {
            base.OnDragCreate(args);

            if (args.DragOp == DragOp.Start)
            {
                _head = MouseToWorld(new Vector2(args.ScreenLast.X, args.ScreenLast.Y), args.DrawingContainer);
                ModelFinished = false;
            }

            // Each event's delta is summed, the start event's included; moves of (3,4) and then
            // (2,1) give an offset of (5,5).
            _tailScreenOffset += new Vector2(args.ScreenCurrent.X - args.ScreenLast.X, args.ScreenCurrent.Y - args.ScreenLast.Y);

            if (args.DragOp == DragOp.End)
            {
                ModelFinished = true;
            }

            ChangeSignal.Fire(args.DrawingContainer, true);
        }

        protected Matrix GetBillboardToWorldTransform(IDrawingContainer container)
        {
            Vector3 cameraPosition = Vector3.TransformCoordinate(container.Camera.CameraPosition, FromWorldTransform);
            Vector3 normal = Vector3.TransformNormalOrtho(container.Camera.CameraForward, FromWorldTransform);
            Vector3 up = Vector3.TransformNormalOrtho(container.Camera.CameraUp, FromWorldTransform);
            return Matrix.Billboard(Head, cameraPosition, up, normal) * ToWorldTransform;
        }

        protected Matrix ArrowToWorldTransform(IDrawingContainer container)
        {
            // This uses the angle of the negated offset, whereas the panorama branch in Draw uses
            // the offset as is.
            float pixelAngle = (float)Math.Atan2(-_tailScreenOffset.Y, -_tailScreenOffset.X);
            float flatSpotSize = container.GetScreenPixelSize(Vector3.TransformCoordinate(_head, ToWorldTransform));
            // The pixel length of the offset is multiplied by the size the container reports for
            // one screen pixel at the head, so the drawn arrow keeps its on-screen length.
            float pixelSize = _tailScreenOffset.Length * flatSpotSize;
            // Row-vector order applies the rotation first, then the uniform scale, then the move
            // to the head.
            return Matrix.RotationZ(pixelAngle) * Matrix.Scaling(pixelSize, pixelSize, pixelSize) * Matrix.Translation(Head);
        }

        public override void Draw(ImageDrawingArgs e)
        {
            if (ModelValid)
            {
                var parms = e.Renderer.NewSimpleParams();
                parms.Color = Color;
                parms.SetVertices3D(_arrowVectors, DrawingType.LineList);
                if (e.Container.FixedView == FixedView.Panorama)
                {
                    float angle = (float)Math.Atan2(_tailScreenOffset.Y, _tailScreenOffset.X);
                    float dist = _tailScreenOffset.Length;
                    Vector3 point = ModelToScreenPoint(e.Container, _head);
                    // Here the world transform puts the vertices straight into pixel coordinates;
                    // the ortho view maps the viewport with y pointing down.
                    parms.Renderer.WorldTransform = Matrix.RotationZ(angle) * Matrix.Scaling(dist, dist, dist) * Matrix.Translation(point.X, point.Y, 0);
                    parms.Renderer.ViewTransform = Matrix.OrthoOffCenterRH(0, e.Container.Viewport.Width, e.Container.Viewport.Height, 0, 0, 1);
                    parms.Renderer.ProjectionTransform = Matrix.Identity;
                }
                else
                {
                    parms.Renderer.WorldTransform = ArrowToWorldTransform(e.Container) * GetBillboardToWorldTransform(e.Container);
                }
                e.Renderer.Draw(parms);
            }
        }

        public override bool DoesIntersect(Vector2 mousePoint, IDrawingContainer container)
        {
            // While the arrow is still being created it always reports a hit, so the drag keeps
            // going to this arrow.
            if (!ModelFinished)
            {
                Cursor = RightDragCursor;
                return true;
            }

            Vector3 screenHead = ModelToScreenPoint(container, _head);
            // A hit means the mouse lies within the configured pixel distance of the segment from
            // the screen head to head plus offset.
            if (Line.Distance(Line.NewSegment(screenHead, screenHead + new Vector3(_tailScreenOffset, 0)), new Vector3(mousePoint, 0)) < container.Scene.AnnotationSettings.MouseCloseInPixels)
            {
                return true;
            }
            return false;
        }
        #endregion Public Methods
    }
}
