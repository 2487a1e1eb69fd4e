/*
 * A sphere region drawn by dragging across its diameter, together with an enumerator over the
 * image voxels inside it. OnDragCreate turns the drag into a center and radius and, when the drag
 * ends, attaches a VOI_DCEMRI label child. Drawing and hit testing use the circle where the sphere
 * meets the container's drawing plane. GetRegion collects the Image3DModels that share a
 * presentation id and trigger time with the request, then chains one PixelEnumerator_DCEMRI per
 * image. Each enumerator locks its image while it runs and yields only voxels whose centers map
 * inside the sphere.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Meltavex.PACS.Graphics;

namespace Meltavex.PACS.Graphics.Drawing
{
    public class Sphere_DCEMRI : DrawingModel
    {
        public Sphere_DCEMRI()
        {
            _finished = false;
            Color = PixelValue.Yellow;
        }

        float _radius = 0;
        public float Radius
        {
            get
            {
                return _radius;
            }
            set
            {
                _radius = value;
            }
        }
        Vector3 _center = Vector3.Zero;
        public Vector3 Center
        {
            get
            {
                return _center;
            }
            set
            {
                _center = value;
            }
        }
        /// <summary>
        /// Two points across a diameter: the center is their midpoint and the radius half their
        /// distance. For example, (0,0,0) and (10,0,0) give center (5,0,0) and radius 5.
        /// </summary>
        public void SetFromDiameter(Vector3 startPt, Vector3 endPt)
        {
            Center = (startPt + endPt) / 2f;
            Radius = (startPt - endPt).Length / 2f;
        }
        public override bool ModelValid
        {
            // The radius stays zero until a drag has moved. Until then the model is not valid,
            // nothing is drawn, and the mouse cursor is set for dragging.
            get { return _radius > 0; }
        }
        public override string Name
        {
            get { return "Sphere"; }
        }
        public override void AddToolStripItems(ToolStripItemCollection menu, IDrawingContainer container)
        {
            base.AddToolStripItems(menu, container);
            if (_voi != null)
            {
                menu.Add(new ToolStripSeparator());
                _voi.AddToolStripItems(menu, container);
            }
        }
        public BoundingSphere WorldBoundingSphere
        {
            get
            {
                // The radius is measured as the world distance between the transformed center and
                // the transformed model point (_radius, 0, 0).
                Vector3 c = Vector3.TransformCoordinate(_center, ToWorldTransform);
                Vector3 d = Vector3.TransformCoordinate(new Vector3(_radius, 0f, 0f), ToWorldTransform);
                return new BoundingSphere(c, (d - c).Length);
            }
        }

        public override BoundingBox? WorldBoundingBox
        {
            get
            {
                return BoundingBox.FromSphere(WorldBoundingSphere);
            }
        }
        public float WorldVolume
        {
            get
            {
                BoundingSphere s = WorldBoundingSphere;
                // Sphere volume 4πr³/3. For example, r = 10 gives about 4188.8.
                return (float)(4 * Math.PI * s.Radius * s.Radius * s.Radius / 3);
            }
        }
        public override bool IsVisibleInContainer(IDrawingContainer container)
        {
            if (!ModelValid)
            {
                Cursor = RightDragCursor;
                return true;
            }
            // In group-volume views the whole sphere counts as visible. Otherwise it must cross
            // the drawing plane rather than lie on one side of it.
            if ((container.FixedView & FixedView.GroupVolume) != 0)
            {
                return true;
            }
            return Plane.Intersects(container.DefaultDrawingPlane, WorldBoundingSphere) == PlaneIntersectionType.Intersecting;
        }

        public override Vector3 MouseToWorld(Vector2 mousePoint, IDrawingContainer container)
        {
            return container.TransformContainerToWorld(mousePoint.X, mousePoint.Y, container.DefaultDrawingPlane);
        }
        /// <summary>
        /// Gives the radius of the circle where the drawing plane cuts the sphere, by Pythagoras.
        /// For example, radius 10 with the plane 6 from the center gives 8. If the plane is farther
        /// from the center than the radius, the square root gets a negative number and returns NaN.
        /// </summary>
        private float GetModelRadiusInContainer(IDrawingContainer container)
        {
            if ((container.FixedView & FixedView.GroupVolume) != 0)
            {
                return _radius;
            }
            // The plane is moved into model space so that its distance to the model-space center
            // can be measured directly.
            Plane P = Plane.Transform(container.DefaultDrawingPlane, FromWorldTransform);
            float dist = Math.Abs(Plane.DotCoordinate(P, _center));
            return (float)Math.Sqrt(_radius * _radius - dist * dist);
        }
        /// <summary>
        /// While the sphere is still being created, any mouse point counts as a hit. After that,
        /// only points near the drawn circle outline count.
        /// </summary>
        public override bool DoesIntersect(Vector2 mousePoint, IDrawingContainer container)
        {
            if (!_finished)
            {
                return true;
            }
            // The mouse ray is hit against a plane through the center that faces the camera, all
            // in model coordinates.
            Vector3 forwardCam = Vector3.TransformNormal(container.Camera.CameraForward, FromWorldTransform);
            Plane sliceToIntersect = new Plane(_center, forwardCam);
            Ray ray = Ray.TransformNormal(container.UnprojectRay(mousePoint.X, mousePoint.Y), FromWorldTransform);

            float tin;
            if (!Ray.Intersects(ray, sliceToIntersect, out tin))
            {
                return false;
            }
            Vector3 rayIntersect = ray.Position + tin * ray.Direction;
            float distance = (rayIntersect - Center).Length;
            float exRadius = GetModelRadiusInContainer(container);
            float ratio = distance / exRadius;

            // The two ratio tests accept distances from about 0.91 to 1.1 times the circle radius.
            // For example, with radius 10, a distance of 10.5 is accepted and 9 is rejected, since
            // 1/0.9 is about 1.11.
            if (ratio < 1.1f && 1f/ratio < 1.1f)
            {
                Cursor = DefaultCursor;
                return true;
            }
            return false;
        }
        public override void OnDragCreate(MouseDrawingArgs args)
        {
            if (args.DragOp == DragOp.Start)
            {
                // The start point is captured only when the drag begins. Each later event moves
                // only the end point, so the start stays the opposite end of the diameter.
                _startPt = Vector3.TransformCoordinate(args.WorldLast, FromWorldTransform);
            }
            _endPt = Vector3.TransformCoordinate(args.WorldCurrent, FromWorldTransform);
            SetFromDiameter(_startPt, _endPt);
            // At the end of the drag the VOI label is created once, takes the sphere's color, is
            // placed at the center and is added as a child.
            if (args.DragOp == DragOp.End)
            {
                ModelFinished = true;
                _voi = new VOI_DCEMRI(this);
                _voi.Color = Color;
                _voi.Alignment = ContentAlignment.MiddleCenter;
                _voi.ToParentTransform = Meltavex.PACS.Graphics.Matrix.Translation(Center);
                this.Children.Add(_voi);
            }
            ChangeSignal.Fire(args.DrawingContainer, true);
        }
        public override void Draw(ImageDrawingArgs e)
        {
            if (!ModelValid)
            {
                return;
            }
            IDrawingContainer container = e.Container;
            
            float modelradiusincontainer = GetModelRadiusInContainer(container);

            // Steps of 5 degrees from 0 to 360 inclusive give 73 points. The last point repeats
            // the first, which closes the line strip.
            const float angleInterval = 5f;
            Vector3 forwardCam = container.Camera.CameraForward;
            // x and y for circle
            Vector3 x = Vector3.Normalize(Vector3.GetANormal(forwardCam));
            Vector3 y = Vector3.Normalize(Vector3.Cross(forwardCam, x));

            List<Vector3> pts = new List<Vector3>();
            for (int i = 0; i <= 360; i += (int)angleInterval)
            {
                double angle = (2 * Math.PI * i) / 360.0;
                Vector3 xy = (float)Math.Cos(angle) * x + (float)Math.Sin(angle) * y;
                pts.Add(modelradiusincontainer * xy + Center);
            }
            e.Renderer.DrawSimple(DrawingType.LineStrip, pts, Color, ToWorldTransform);
        }

        /// <summary>
        /// Searches the whole tree from TopModel. An image is kept only if its presentation id
        /// matches and its trigger time is exactly equal to the given time.
        /// </summary>
        public List<Image3DModel> GetImages(string presentationId, decimal time)
        {
            DrawingModel root = TopModel;
            List<Image3DModel> ret = new List<Image3DModel>();
            if (root != null)
            {
                var images = root.GetAllDecendantsOfType<Image3DModel>();
                foreach (var image in images)
                {
                    if (image.PresentationId != presentationId)
                    {
                        continue;
                    }
                    if (image.PixelRegion.PixelInfo.TriggerTime != time)
                    {
                        continue;
                    }
                    ret.Add(image);
                }
            }
            return ret;
        }

        /// <summary>
        /// Gives one voxel enumerator per matching image, combined through EnumeratorEnumerator. No
        /// image is locked until enumeration starts.
        /// </summary>
        public IEnumerable<Vector3i> GetRegion(string presentationId, decimal time)
        {
            List<IEnumerator<Vector3i>> pes = new List<IEnumerator<Vector3i>>();
            var images = GetImages(presentationId, time);
            foreach (var image in images)
            {
                pes.Add(new PixelEnumerator_DCEMRI(image, this)); 
            }
            return new EnumeratorEnumerator<Vector3i>(pes);
        }
        /// <summary>
        /// The point must be in the sphere's model coordinates. Points exactly on the surface count
        /// as inside.
        /// </summary>
        internal bool ContainsModelCoord(Vector3 pt)
        {
            return (_center - pt).Length <= Radius;
        }

        public Vector3 _startPt;
        public Vector3 _endPt;
        VOI_DCEMRI _voi;
    }
    /// <summary>
    /// Enumerates the integer voxel coordinates of one image whose positions fall inside a sphere.
    /// The image is locked for reading from the first MoveNext until the scan finishes or Dispose
    /// is called.
    /// </summary>
    public class PixelEnumerator_DCEMRI : IEnumerator<Vector3i>
    {
        Sphere_DCEMRI _model;
        Image3DModel _image;
        public PixelEnumerator_DCEMRI(Image3DModel image, Sphere_DCEMRI bounds)
        {
            _model = bounds;
            _image = image;
            // This composes image-to-world with world-to-sphere-model, so each voxel index can be
            // tested against the sphere with a single transform.
            _toModelTransform = _image.ToWorldTransform * _model.FromWorldTransform;
        }
        Vector3i _current;
        public Vector3i Current
        {
            get
            {
                // Reading Current is valid only while a scan is running, which is after a MoveNext
                // that returned true. Before the scan starts and after it ends, it throws.
                if (!_locked)
                {
                    throw new InvalidOperationException();
                }
                return _current;
            }
        }
        bool _locked = false;
        bool _done = false;
        Vector3i _min;
        Vector3i _max;
        Matrix _toModelTransform;
        /// <summary>
        /// Disposing midway through a scan releases the read lock. Disposing after the scan has
        /// finished does nothing more, because the lock is already released.
        /// </summary>
        public void Dispose()
        {
            if (_locked)
            {
                _image.UnlockForReading();
            }
            _locked = false;
        }
        object System.Collections.IEnumerator.Current
        {
            get
            {
                return Current;
            }
        }
        /// <summary>
        /// A finished enumerator stays finished, because _done is never cleared and Reset is
        /// refused.
        /// </summary>
        public void Reset()
        {
            throw new NotSupportedException();
        }
        public bool MoveNext()
        {
            // This setup block runs on the first MoveNext, when the image is locked and the search
            // box is computed.
            if (!_locked)
            {
                if (_done)
                {
                    return false;
                }
                _image.LockForReading();
                _locked = true;
                BoundingBox world = _model.WorldBoundingBox.Value;
                BoundingBox inSelf = BoundingBox.Transform(world, _image.FromWorldTransform);
                // The sphere's bounding box in image coordinates is clamped to between zero and
                // the region size, then widened outward to whole voxels.
                Vector3 max = Vector3.Minimize((Vector3)_image.PixelRegion.Size, inSelf.Maximum);
                Vector3 min = Vector3.Maximize(Vector3.Zero, inSelf.Minimum);
                _max = Vector3i.Ceiling(max);
                _min = Vector3i.Floor(min);
                _current = _min;
                // The start sits one step before _min.X, so the first increment in the loop lands
                // exactly on _min.
                _current.X -= 1;
            }
            // The scan goes X fastest, then Y, then Z, and skips voxels outside the sphere. For
            // example, with min (2,3,4) and max (5,6,7), the step after (5,3,4) is (2,4,4).
            // Passing max Z ends the scan and releases the lock.
            do
            {
                _current.X++;
                if (_current.X > _max.X)
                {
                    _current.X = _min.X;
                    _current.Y++;
                    if (_current.Y > _max.Y)
                    {
                        _current.Y = _min.Y;
                        _current.Z++;
                        if (_current.Z > _max.Z)
                        {
                            _done = true;
                            _image.UnlockForReading();
                            _locked = false;
                            return false;
                        }
                    }
                }

            }
            while (!_model.ContainsModelCoord(Vector3.TransformCoordinate((Vector3)_current, _toModelTransform)));
            return true;
        }
    }
}
