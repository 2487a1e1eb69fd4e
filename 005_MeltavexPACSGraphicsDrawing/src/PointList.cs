/*
 * Stores a list of 3D points drawn as dots and hit-tested by distance from the mouse ray.
 * FindClosestPoint moves the world ray into model space and returns the index of the nearest
 * point, which DoesIntersect compares against a threshold of about 10 screen pixels. An empty or
 * null list makes the model invalid, so it neither draws nor reports hits.
 */
using System.Collections.Generic;
using System.Linq;
using System.Drawing;

namespace Meltavex.PACS.Graphics.Drawing
{
    public class PointList : DrawingModel
	{
        protected float _pointSize = 5.0f;
        protected float _mouseSize = 10.0f;
		
        #region Public Members
        public List<Vector3> Points
        {
            get { return _points; }
            set { _points = value; }
        }

        public float PointSize 
        { 
            get { return _pointSize; }
            set { _pointSize = value; }
        }
        #endregion

        #region Class Attributes

        public override bool ModelValid
        {
            get { return _points != null && _points.Count > 0; }
        }
        #endregion

        #region Member Variables
        private List<Vector3> _points = new List<Vector3>();
        #endregion

        #region Constructor
        public PointList()
        {
        }
        public override string Name
        {
            get
            {
                return "Group of Points";
            }
        }

        #endregion

		#region Class Methods
		public override bool IsVisibleInContainer(IDrawingContainer container)
        {
			// Hidden in any container whose camera is a CameraCrossCurve.
			if (container.Camera is CameraCrossCurve)
				return false;
			return true;
        }

        public override Vector3 MouseToWorld(Vector2 mousePoint, IDrawingContainer container)
        {
            return container.TransformContainerToWorld(mousePoint.X, mousePoint.Y, container.DefaultDrawingPlane);
        }
		#endregion

		#region Public Methods
		public int FindClosestPoint(Ray worldRay, out float distance)
		{
			// An invalid model returns index 0 with distance float.MaxValue, so any threshold test
			// fails.
			if (!ModelValid)
			{
				distance = float.MaxValue;
				return 0;
			}
			// Points are stored in model space, so the ray is moved into it rather than
			// transforming every point out.
			Ray modelRay = Ray.TransformDirected(worldRay, FromWorldTransform);
			int min = Util.MinIndex(_points, p => Ray.Distance(modelRay, p));
			distance = Ray.Distance(modelRay, _points[min]);
			return min;
		}
		#endregion

        public override bool DoesIntersect(Vector2 mousePoint, IDrawingContainer container)
        {
			if (!ModelValid)
				return false;
			Ray worldRay = container.UnprojectRay(mousePoint.X, mousePoint.Y);
			
			float distance;
			Vector3 pt = _points[FindClosestPoint(worldRay, out distance)];

			// Pixel size times _mouseSize gives about 10 screen pixels, scaled by the model's
			// uniform scale to match the model-space distance.
			float threshold = UniformScaleComponent * container.GetScreenPixelSize(WorldCenter) * _mouseSize;
			return distance < threshold;
        }


        #region Drawing Methods
        public override void Draw(ImageDrawingArgs e)
        {
			if (!ModelValid)
				return;
            // Each dot is sent as a Vector4 whose W carries the point size.
            e.Renderer.DrawDots(_points.Select(v => new Vector4(v, _pointSize)), Color, null, ToWorldTransform);
            return;
        }
        #endregion
    }
}
