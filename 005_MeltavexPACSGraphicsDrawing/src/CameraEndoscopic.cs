/*
 * Builds an endoscopic fly-through camera that rides along a spline curve and produces nested
 * spherical shells of triangles around itself, which are used to sample the volume. UpdatePosition
 * places and orients the camera from spline tangents according to the chosen viewing direction. It
 * then refreshes a distance label and can shift linked orthogonal MPR cameras to the same point.
 * The shell vertex lists are generated lazily from ViewSettings and cached, and a ViewSettings
 * change signal discards the Cartesian list so the next read of Vertices rebuilds it. Location
 * setters raise OnSplineLocationChanged after updating the base, except SetLocationNoEvent.
 */
using System;
using System.Collections.Generic;
using Meltavex.PACS.Graphics.Drawing.Controls;
using Meltavex.PACS.Graphics.Drawing.Orientation;


namespace Meltavex.PACS.Graphics.Drawing
{
    //--------------------------------------

    public class CameraEndoscopic : CameraCrossCurve
    {
        /// <summary>
        /// Cached Cartesian shell list; null means it is regenerated on the next read of Vertices.
        /// </summary>
        IVertexList3D _vertices;

        /// <summary>
        /// Optional label; when null, UpdateContainerDistanceLabel does nothing.
        /// </summary>
        public Label2D ContainerDistanceLabel;
        private PatientPosition _patientPosition;

        public PatientPosition patientPosition { 
            get { 
                return _patientPosition; 
            } 
            set { 
                // Maps each prone or supine variant to a label prefix; any other value keeps the
                // previous prefix text.
                switch (value)
                {
                    case PatientPosition.Prone:
                    case PatientPosition.Prone_LateralLeft:
                    case PatientPosition.Prone_LateralRight:
                    case PatientPosition.Prone_Lithotomy:
                        patientPositionText = "Prone: ";
                        break;
                    case PatientPosition.Supine:
                    case PatientPosition.Supine_LateralLeft:
                    case PatientPosition.Supine_LateralRight:
                    case PatientPosition.Supine_Lithotomy:
                        patientPositionText = "Supine: ";
                        break;
                }
                _patientPosition = value;
            } 
        }
        
        /// <summary>
        /// Prefix for the distance label; it stays null until patientPosition is set to a listed
        /// value, and string.Format renders null as empty.
        /// </summary>
        string patientPositionText;

        public CameraEndoscopic()
        {
            // Subscribes to the ViewSettings present at construction so that its changes
            // invalidate the cached shell.
            ViewSettings.ChangeSignal.Fired += new EventHandler<ChangeSignalArgs>(ViewSettings_ChangeFired);
        }


        public override void MoveInOut(float delta, BoundingBox box)
        {
            base.MoveInOut(delta, box);
        }

        /// <summary>
        /// Moves along the spline without raising OnSplineLocationChanged, unlike SetLocation.
        /// </summary>
        public void SetLocationNoEvent(float loc)
        {
            base.SetLocation(loc);
        }

        public override SplineLocation SplineLocation
        {
            get
            {
                return base.SplineLocation;
            }
            set
            {
                base.SplineLocation = value;
                OnSplineLocationChanged();
            }
        }

        public override void SetLocation(float loc)
        {
            base.SetLocation(loc);
            OnSplineLocationChanged();
        }

        public override ViewSettings ViewSettings
        {
            get
            {
                return base.ViewSettings;
            }
            set
            {
                if (value != null)
                {
                    // Hooks the incoming settings before storing them so that their later changes
                    // also drop the cached shell vertices.
                    value.ChangeSignal.Fired += new EventHandler<ChangeSignalArgs>(ViewSettings_ChangeFired);
                }
                base.ViewSettings = value;
            }
        }

        void ViewSettings_ChangeFired(object sender, ChangeSignalArgs e)
        {
            // Disposes and clears only the Cartesian shell; PanoramaVertices keeps its cached
            // list.
            if (_vertices != null)
            {
                _vertices.Dispose();
                _vertices = null;
            }
        }

        public IVertexList3D Vertices
        {
            get
            {
                if (_vertices == null)
                {
                    // Built on first read and registered with TrackDisposable so the list is
                    // released along with the camera.
                    _vertices = GenerateShellVertices();
                    TrackDisposable(_vertices);
                }
                return _vertices;
            }
        }

        IVertexList3D _panoramaVertices;
        public IVertexList3D PanoramaVertices
        {
            get
            {
                if (_panoramaVertices == null)
                {
                    _panoramaVertices = GeneratePanoramaShellVertices();
                    TrackDisposable(_panoramaVertices);
                }
                return _panoramaVertices;
            }
        }

        #region private methods

        /// <summary>
        /// Generates the panorama shell as triangles whose vertices hold (radius, inclination,
        /// azimuth) directly rather than Cartesian points, for rendering with spherical
        /// coordinates. Azimuth starts at -(π + overlap/2) and runs over extendlatitudes steps,
        /// which widens the range by the overlap. For example, 10 latitudes and an overlap of π
        /// give ceil(10 × 1.5) = 15 azimuth steps.
        /// </summary>
        private IVertexList3D GeneratePanoramaShellVertices()
        {
            int longatudes = ViewSettings.EndoscopicLongatudes;
            int latitudes = ViewSettings.EndoscopicLatitudes;
            float overlap = ViewSettings.PanoramaOverlap;

            int extendlatitudes = (int)Math.Ceiling(latitudes * (1 + overlap / (2 * Math.PI)));

            double startinclination = -(Math.PI + overlap / 2);

            double azdelta = 2 * Math.PI / longatudes;

            IVertexList3D vertices = GraphicsProvider.CreateVertexList3D(DrawingType.TriangleList);
            float radius = ViewSettings.Far;

            // Emits one shell per radius, starting at Far and moving inward while the radius stays
            // above Near; the loop only ends if each step is positive.
            while (radius > ViewSettings.Near)
            {

                for (int x = 0; x < latitudes; x++)
                {
                    float theta;
                    float nextTheta;

                    theta = (float)Math.PI * x / latitudes;
                    nextTheta = (float)Math.PI * (x + 1) / latitudes;

                    for (int y = 0; y < extendlatitudes; y++)
                    {
                        float phi = (float)(startinclination + y * azdelta);
                        float nextPhi = (float)(startinclination + (y + 1) * azdelta);

                        Vector3 p0 = new Vector3(radius, theta, phi);
                        Vector3 p1 = new Vector3(radius, theta, nextPhi);
                        Vector3 p2 = new Vector3(radius, nextTheta, phi);
                        Vector3 p3 = new Vector3(radius, nextTheta, nextPhi);

                        // Two triangles per grid cell, (p0, p1, p2) and (p2, p1, p3), so each cell
                        // adds six vertices.
                        vertices.AddVertex(p0); vertices.AddVertex(p1); vertices.AddVertex(p2);
                        vertices.AddVertex(p2); vertices.AddVertex(p1); vertices.AddVertex(p3);
                    }
                }

                // The step grows with distance. With Far 100, Near 10, PlaneSpacing 1 and
                // EndoscopicScaling 0.1, the first step is 1 × (1 + 0.1 × 9) = 1.9, giving a
                // radius of 98.1. Steps shrink toward PlaneSpacing as the radius approaches Near.
                radius -= ViewSettings.PlaneSpacing *
                            (1 + ViewSettings.EndoscopicScaling * (radius / ViewSettings.Near - 1));
            }

            return vertices;
        }

        /// <summary>
        /// Builds concentric Cartesian spheres. Unit-sphere points are computed once on a grid and
        /// then scaled by each shell radius, so every shell adds latitudes × longatudes × 6
        /// vertices.
        /// </summary>
        private IVertexList3D GenerateShellVertices()
        {
            int longatudes = ViewSettings.EndoscopicLongatudes;
            int latitudes = ViewSettings.EndoscopicLatitudes;

            IVertexList3D vertices = GraphicsProvider.CreateVertexList3D(DrawingType.TriangleList);
            
            // Grid of (latitudes + 1) rows by (longatudes + 1) columns. The extra column repeats
            // azimuth 2π, so the last cell closes the ring without wrap-around indexing.
            List<Vector3> prePoints
                = new List<Vector3>((latitudes + 1) * (longatudes + 1));

            for (int i = 0; i <= latitudes; ++i)
            {

                double inclination = (Math.PI * i / latitudes);

                for (int j = 0; j <= ViewSettings.EndoscopicLongatudes; ++j)
                {

                    double azimuth = Math.PI * 2 * j / longatudes;

                    prePoints.Add(CalculateSpherePoint(1, inclination, azimuth));
                }
            }

            float radius = ViewSettings.Far;


            while (radius > ViewSettings.Near)
            {

                for (int i = 0; i < latitudes; ++i)
                {
                    for (int j = 0; j < longatudes; ++j)
                    {
                        // Triangles are constructed clockwise so they're not culled while rendering.
                        // If not specified, the front-face is a counter-clockwise one.
                        
                        Vector3 p0 = radius * prePoints[i * (longatudes + 1) + j];
                        // Uses the row-major index i × (longatudes + 1) + j. For example,
                        // longatudes 4, i 1 and j 2 give p0 7, p1 8, p2 12 and p3 13.
                        Vector3 p1 = radius * prePoints[1 + i * (longatudes + 1) + j];
                        Vector3 p2 = radius * prePoints[(i + 1) * (longatudes + 1) + j];
                        Vector3 p3 = radius * prePoints[1 + (i + 1) * (longatudes + 1) + j];

                        vertices.AddVertex(p0); vertices.AddVertex(p1); vertices.AddVertex(p2);
                        vertices.AddVertex(p2); vertices.AddVertex(p1); vertices.AddVertex(p3);
                    }
                }

                radius -= ViewSettings.PlaneSpacing *
                            (1 + ViewSettings.EndoscopicScaling * (radius / ViewSettings.Near - 1));
            }

            return vertices;
        }

        /// <summary>
        /// Converts spherical to Cartesian coordinates as x = r·cos(az)·sin(inc), y =
        /// r·sin(az)·sin(inc) and z = r·cos(inc), so inclination 0 points along +Z.
        /// </summary>
        private static Vector3 CalculateSpherePoint(double radius, double inclination, double azimuth)
        {

            double sininclination = Math.Cos(inclination);
            double cosinclination = Math.Sin(inclination);

            double sinazimuth = Math.Cos(azimuth);
            double cosazimuth = Math.Sin(azimuth);


            return new Vector3(
                (float)(radius * sinazimuth * cosinclination),
                (float)(radius * cosazimuth * cosinclination),
                (float)(radius * sininclination      ));
            
        }

        /// <summary>
        /// When SmoothTangentMM is positive, the tangent is the normalized chord between the points
        /// that distance ahead of and behind the location, which smooths local bends. Otherwise the
        /// curve's own tangent is used.
        /// </summary>
        public Vector3 GetTan(SplineLocation pathlocation)
        {
            if (ViewSettings.SmoothTangentMM > 0)
            {
                Vector3 fpos =
                    SplineCurve.GetWorldPosition(
                    SplineCurve.Spline.MoveAlong(pathlocation, ViewSettings.SmoothTangentMM));

                Vector3 bpos =
                    SplineCurve.GetWorldPosition(
                    SplineCurve.Spline.MoveAlong(pathlocation, -ViewSettings.SmoothTangentMM));

                return Vector3.Normalize(fpos - bpos);
            }
            else
            {
                return SplineCurve.GetWorldTangent(pathlocation);
            }
        }

        // down: 0 left: 90 up: 180 right: 270
        private static int GetDirectionDegrees(EndoscopicDirection dir)
        {
            switch (dir)
            {
                case EndoscopicDirection.Down: return 0;
                case EndoscopicDirection.Left: return 90;
                case EndoscopicDirection.Up: return 180;
                case EndoscopicDirection.Right: return 270;
            }
            // Forward, Backward and any other value map to 0.
            return 0;
        }

        // Rotates the camera to match the endoscopic direction.
        void AdjustSideDirection()
        {
            EndoscopicDirection dir = ViewSettings.EndoscopicDirection;
            // Forward and Backward don't update _lastdir, so returning to a side view rotates
            // relative to the last side direction used.
            if (_lastdir == dir ||
                dir == EndoscopicDirection.Forward ||
                dir == EndoscopicDirection.Backward)
                return;

            // Rotates only by the difference. For example, going from Down (0) to Right (270)
            // gives 270 degrees, which is 3π/2 radians about CameraUp.
            int degs = GetDirectionDegrees(dir) - GetDirectionDegrees(_lastdir);

            ToParentTransform = ToParentTransform *
                Matrix.RotationAxis( CameraUp, (float)(Math.PI * degs / 180.0) );

            _lastdir = dir;
        }

        /// <summary>
        /// Starts at Down, which matches 0 degrees.
        /// </summary>
        EndoscopicDirection _lastdir = EndoscopicDirection.Down;

        #endregion

        public override void UpdatePosition(bool linkMPR=true)
        {
            // With spherical shells off, positioning is left entirely to the base class.
            if (!ViewSettings.EndoscopicSphericalShells)
            {
                base.UpdatePosition();
                return;
            }

            if (SplineCurve == null)
                return;

            AdjustSideDirection();



            Vector3 position = SplineCurve.GetWorldPosition(SplineLocation);
            Vector3 tanPos = GetTan(SplineLocation);

            // Tangents taken EndoscopicLookAhead ahead of and behind the location orient the
            // Forward and Backward views, so the view anticipates bends in the path.
            Vector3 tanForward =
                GetTan(SplineCurve.Spline.MoveAlong(SplineLocation, ViewSettings.EndoscopicLookAhead));

            Vector3 tanBackward =
                -GetTan(SplineCurve.Spline.MoveAlong(SplineLocation, -ViewSettings.EndoscopicLookAhead));
                
            Vector3 down;

            switch (ViewSettings.EndoscopicDirection)
            {
                case EndoscopicDirection.Forward:

                    // For a unit tangent t, (t × up) × t is the part of CameraUp perpendicular to
                    // t, which gives an up vector orthogonal to the path.
                    down = Vector3.Cross(Vector3.Cross(tanPos, CameraUp), tanPos);

                    ToParentTransform = Matrix.FromPositionTangentUpRH(position, tanForward, down);
                    break;

                case EndoscopicDirection.Backward:

                    down = Vector3.Cross(Vector3.Cross(tanPos, CameraUp), tanPos);

                    ToParentTransform = Matrix.FromPositionTangentUpRH(position, tanBackward, down);
                    break;

                case EndoscopicDirection.Left:
                case EndoscopicDirection.Right:
                case EndoscopicDirection.Up:
                case EndoscopicDirection.Down:
                    
                    // For side views the spline tangent becomes the up vector. The look direction
                    // is (t × CameraForward) × t, the part of CameraForward perpendicular to the
                    // path.
                    Vector3 forwardcross = Vector3.Cross(tanPos, CameraForward);

                    ToParentTransform = Matrix.FromPositionTangentUpRH(
                        position, Vector3.Cross(forwardcross, tanPos), tanPos);


                    break;
            }

            UpdateCurvedMPRIndicator();
            UpdateContainerDistanceLabel();

            // Recenters each other camera flagged GroupMprOrtho by translating it by the gap
            // between this position and its WorldCenter, which keeps those MPR views on the
            // endoscope point.
            if (linkMPR)
            {
                foreach (CameraModel cm in
                    TopModel.GetAllDecendantsOfType<CameraModel>())
                {
                    if (cm == this)
                        continue;

                    if ((cm.FixedView & FixedView.GroupMprOrtho) != 0)
                    {
                        Vector3 offsetdiff = position - cm.WorldCenter;
                        
                        cm.ToParentTransform = cm.ToParentTransform * Matrix.Translation(offsetdiff);
                    }
                }
            }
        }

        /// <summary>
        /// Modified this function so any Scrolling/Moving in Panorama mode
        /// 
        /// affects the MPR as well
        /// </summary>
        /// <param name="op"></param>
        /// <param name="delta"></param>
        /// <param name="container"></param>
        public override void AddMovingOperation(MovingOperation op, float delta, IDrawingContainer container)
        {
            // When nested under a CameraModel, the move is applied to that parent and the parent's
            // change signal is fired. The location-changed notification follows in both branches.
            if (Parent != null && Parent is CameraModel)
            {
                CameraModel itself = Parent as CameraModel;
                itself.AddMovingOperation(op, delta, container);
                itself.ChangeSignal.Fire(null, false);
            }
            else
                base.AddMovingOperation(op, delta, container);

            OnSplineLocationChanged();
        }

        public override Matrix ToParentTransform
        {
            get
            {
                return base.ToParentTransform;
            }
            set
            {
                base.ToParentTransform = value;
            }
        }

        private void UpdateContainerDistanceLabel()
        {
            //path length will give us the distance between 2 points...

            if (ContainerDistanceLabel != null)
            {
                // Arc length from the spline start is divided by 10 to show centimetres. For
                // example, a length of 253 with the Supine prefix gives "Supine: Distance = 25.3
                // cm".
                double length = SplineCurve.Spline.GetLengthAtLocation(SplineLocation);
                float distance = (float)length / 10f;
                ContainerDistanceLabel.Text = string.Format("{1}Distance = {0:0.0} cm",distance,patientPositionText);
               
                if (ContainerDistanceLabel.Parent != null)
                {
                    DrawingContainer3D dccp = ContainerDistanceLabel.Parent as DrawingContainer3D;
                    // Places the label at one fifth of the parent container's width and 20 down.
                    ContainerDistanceLabel.Location = new System.Drawing.Point(dccp.Width / 5, 20);
                }
            }
           
        }
    }
}
