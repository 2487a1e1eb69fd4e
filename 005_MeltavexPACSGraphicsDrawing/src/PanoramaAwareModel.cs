/*
 * Base drawing model for annotations tied to a spline flight path, so that perspective views show
 * them only near where the camera currently sits on that spline. When the model is created by
 * click or drag, it records a spline curve and a location on it. These come from the camera, or
 * else from the first ancestor of the scene that carries them. The spline is stored by its Guid
 * and resolved lazily from the top model's descendants. Visibility checks invalid models first,
 * then 3D views, then perspective views (compared by arc-length distance), and finally planar slab
 * views, which subclasses decide.
 */
using System.Linq;
using System.Xml.Serialization;

namespace Meltavex.PACS.Graphics.Drawing
{
   public abstract class PanoramaAwareModel : DrawingModel
   {
      public PanoramaAwareModel()
      {
         // Adds perspective views to whatever VisibleViews the base constructor set, without
         // clearing the existing flags.
         VisibleViews |= FixedView.GroupPerspective;
      }

      /// <summary>
      /// Persisted identity of the flight path; it is reset to the default Guid when FlightPath is
      /// cleared.
      /// </summary>
      public System.Guid Spline { get; set; }

      public SplineLocation Location { get; set; }

      private ISplineModel _splineModel;
      /// <summary>
      /// Resolves the spline by matching Id among the top model's descendants and caches the first
      /// match. If nothing matches, the cache stays null and the search runs again on the next
      /// access.
      /// </summary>
      private ISplineModel FlightPath
      {
         get
         {
            if (_splineModel == null)
               _splineModel = TopModel.GetAllDecendantsOfType<ISplineModel>().Where(s => s.Id == Spline).FirstOrDefault();
            return _splineModel;
         }
         set
         {
            _splineModel = value;
            // Keeps the persisted Guid in step with the cached spline.
            Spline = (value != null) ? value.Id : default(System.Guid);
         }
      }

      protected Vector3 ModelToScreenPoint(IDrawingContainer container, Vector3 modelPt)
      {
         Vector3 worldPt = Vector3.TransformCoordinate(modelPt, ToWorldTransform);
         Vector3 sp = container.ProjectPoint(worldPt);
         return sp;
      }

      /// <summary>
      /// Records the path only once: if a path is already resolved, the earlier location is kept.
      /// The camera itself wins over scene ancestors.
      /// </summary>
      protected void RecordFlightLocation(IDrawingContainer container)
      {
         if (FlightPath == null)
         {
            ICameraCurveLocation cl;
            if (container.Camera is ICameraCurveLocation)
               cl = container.Camera as ICameraCurveLocation;
            else
               cl = container.Scene.GetAllAncestorsOfType<ICameraCurveLocation>().FirstOrDefault();

            if (cl != null)
            {
               FlightPath = cl.SplineCurve;
               Location = cl.SplineLocation;
            }
         }
      }

      /// <summary>
      /// Compares positions by arc length along the spline. For example, camera at length 120 and
      /// annotation at 100 with a distance setting of 30 gives |20| &lt; 30, so the annotation is
      /// close.
      /// </summary>
      protected bool IsCloseToFlightLocation(IDrawingContainer container)
      {
         var cl = container.Camera as ICameraCurveLocation;

         if (cl != null && FlightPath != null)
         {
            // Only the same spline instance counts, since arc lengths on different curves are not
            // comparable.
            if (cl.SplineCurve == FlightPath ) 
            {
               if (System.Math.Abs (FlightPath.Spline.GetLengthAtLocation (cl.SplineLocation) - FlightPath.Spline.GetLengthAtLocation (Location)) < container.Scene.AnnotationSettings.EndoscopicAnnotationDistance) {
                  return true;
               }
            }
         }

         return false;
      }

      public override void OnDragCreate(MouseDrawingArgs args)
      {
         RecordFlightLocation(args.DrawingContainer);
         base.OnDragCreate(args);
      }

      public override void OnClickCreate(MouseDrawingArgs args)
      {
         RecordFlightLocation(args.DrawingContainer);
         base.OnClickCreate(args);
      }

      public override bool IsVisibleInContainer(IDrawingContainer container)
      {
         // A model that is not yet valid stays visible so it can still be drawn while being
         // created.
         if (!ModelValid)
            return true;

         if (FixedView.GroupThreeD.HasFlag(container.FixedView))
            return true;

         if (FixedView.GroupPerspective.HasFlag(container.FixedView) && IsCloseToFlightLocation(container))
            return true;

         if (FixedView.GroupPlanerSlab.HasFlag(container.FixedView))
            if (IsVisiblePlanerSlab(container))
               return true;

         return false;
      }

      protected abstract bool IsVisiblePlanerSlab(IDrawingContainer container);
		
		public override Vector3 MouseToWorld(Vector2 mousePoint, IDrawingContainer container)
		{
			// Slab views pick on the container's drawing plane; other views take the point where
			// the unprojected ray hits the volume.
			if(FixedView.GroupPlanerSlab.HasFlag(container.FixedView))
				return container.TransformContainerToWorld(mousePoint.X, mousePoint.Y, container.DefaultDrawingPlane);
			
			Vector3 worldPoint;
			PixelValue pv;
			container.RayCast (container.UnprojectRay (mousePoint.X, mousePoint.Y), out worldPoint, out pv);
			return worldPoint;
		}
		
		/// <summary>
		/// Excluded from XML. Finishing the model also restores the default cursor.
		/// </summary>
		[XmlIgnore]
		public override bool ModelFinished 
		{
			get { return base.ModelFinished; }
			set {
				base.ModelFinished = value;
				if (base.ModelFinished)
					Cursor = DefaultCursor;
			}
		}
	}
}
