/*
 * Shows the vessel cross-section nearest the cross-curve camera's position on a spline, with its
 * diameters, area and narrowing against a compare location. Each Draw picks the metric whose arc
 * length is nearest the camera's SplineLocation and another nearest its CompareLocation, then
 * draws their perimeters as closed Catmull-Rom curves. Draw stores the camera as CrossCam, which
 * OnDragCreate and Stenosis then read. In edit mode the model claims every mouse hit, and a drag
 * moves perimeter points of the current contour.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Serialization;
using Meltavex.PACS.Graphics.Drawing.Controls;
using Meltavex.PACS.Graphics.Drawing.RegionGrowing;

namespace Meltavex.PACS.Graphics.Drawing
{
	/// <summary>
	/// VesselPerimeter owns the list of VesselMetric which are the perimeter contours.
	/// On update of the location of the CameraCrossCurve, the VesselPerimeter 
	/// determines which of its list is closest to the leader line on the 
	/// slab thickness indicator and sets it as the selected.
	/// 
	/// It also calculates the diameter and area of the closest one to the leader line
	/// and displays the data, including the catmull-rom spline of the closest to the leader line. 
	/// </summary>
	public class VesselPerimeter : DrawingModel
	{
		/// <summary>
		/// Contours along the spline; every lookup reads element 0 as its starting value, so the
		/// list needs at least one entry.
		/// </summary>
		private List<VesselMetric> _metrics;
		private SplineModel _splineModel;
		/// <summary>
		/// The three labels are created on first Draw, added as children and marked not to be
		/// saved.
		/// </summary>
		private LabelModel _label;
		private LabelModel _compareLabel;
		private LabelModel _distanceLabel;
		/// <summary>
		/// Replaced with the container's camera on each Draw; OnDragCreate writes the camera's
		/// spline location through it.
		/// </summary>
		private CameraCrossCurve _xcam;
		private bool _editMode;
        /// <summary>
        /// Exchanges red and blue between the current and compare drawings; label colors are read
        /// from it only when the labels are first created.
        /// </summary>
        private bool swap;
        private VesselAnalysis _analysisWindow;

		public VesselPerimeter()
		{
            VisibleViews = FixedView.CrossCurve;
			DrawStage = Graphics.DrawStage.Stage3_PostImage;
			DrawType = Graphics.DrawType.Annotation;
            _stenoses = new List<Stenosis>();
		}

		/// <summary>
		/// Collection of VesselMetric, caller may set.
		/// </summary>
		public List<VesselMetric> Metrics
		{
			get { return _metrics; }
			set { _metrics = value; }
		}

		#region SPLINE

		/// <summary>
		/// Serialize only as the id
		/// </summary>
		[XmlElement("Spline")]
		public Guid SplineModelId { get; set; }
		
		/// <summary>
		/// SplineModel is used to determine the spline.
		/// Caller sets this property.
		/// </summary>
		[XmlIgnore]
		public SplineModel SplineModel
		{
			get
			{
				if (_splineModel == null)
				{
					_splineModel = TopModel.GetDecendantById<SplineModel>(SplineModelId);
				}
				return _splineModel;
			}
			set
			{
				_splineModel = value;
				// A null spline stores Guid.Empty, so the id always has a value to serialize.
				SplineModelId = value == null ? Guid.Empty : value.Id;
			}
		}
		#endregion 

		[XmlIgnore]
		public CameraCrossCurve CrossCam
		{
			get { return _xcam; }
            set { _xcam = value ; }
		}
        [XmlIgnore]
		public bool EditMode
		{
			get { return _editMode; }
            set { _editMode = value; }
		}

        [XmlIgnore]
        public bool Swapped
        {
            get { return swap; }
            set { swap = value; }
        }        

        [XmlIgnore]
        public VesselAnalysis AnalysisWindow
        {
            get { return _analysisWindow; }
            set { _analysisWindow = value; }
        }

        private List<Stenosis> _stenoses;
        public List<Stenosis> Stenoses
        {
            get
            {
                // Rebuilt on each access by walking the descendants, so the caller gets a new
                // list; adding to it does not add a stenosis.
                return this.GetAllDecendantsOfType<Stenosis>().ToList();
            }
        }

		public override AnnotationMouseMode MouseMode
		{
			// Only in edit mode does the model ask for drag-create mouse input.
			get { return EditMode == false ? AnnotationMouseMode.None : AnnotationMouseMode.DragCreate; }
		}

		public override bool ModelValid
		{
			// Valid only with at least one metric and a spline that resolves.
			get { return _metrics != null && _metrics.Count > 0 && SplineModel != null; }
		}

		public override string Name
		{
			get	{ return "Vessel Metrics"; }
		}

		public override bool IsVisibleInContainer(IDrawingContainer container)
		{
			CameraCrossCurve crossCurveCamera = container.Camera as CameraCrossCurve;
			// Shown only in a cross-curve camera that follows this same spline object; the test
			// compares references.
			return crossCurveCamera != null && crossCurveCamera.SplineCurve == SplineModel;
		}

		public override Vector3 MouseToWorld(Vector2 mousePoint, IDrawingContainer container)
		{
			return container.TransformContainerToWorld(mousePoint.X, mousePoint.Y, container.DefaultDrawingPlane);
		}

        #region Analysis Form
        /// <summary>
        /// Show the new analysis form, passes in the spline model.
        /// </summary>
        /// <param name="mainForm"></param>
        /// <param name="container"></param>
        /// <param name="docking"></param>
        public void ShowAnalysis(Form mainForm, IDrawingContainer container, Control docking)
        {
            // Any earlier window is closed and disposed first, so each call leaves one open
            // analysis window.
            if (_analysisWindow != null)
            {
                _analysisWindow.Close();
                _analysisWindow.Dispose();
            }

            _analysisWindow = new VesselAnalysis(SplineModel);
            _analysisWindow.CrossCam = CrossCam;

            _analysisWindow.Owner = mainForm;
            container.TrackDialog(_analysisWindow, DialogPositioning.DockControl);
            _analysisWindow.Show();
            _analysisWindow.UpdateVesselList();
        }

        /// <summary>
        /// Works on the window made by ShowAnalysis, so ShowAnalysis must run before this.
        /// </summary>
        public void UpdateAnalysis()
        {
            _analysisWindow.UpdateStenosesList();
            _analysisWindow.OnDoneStenosis();
        }

        #endregion

        /// <summary>
        /// Linear search by arc length: with metrics at 10, 20 and 30 mm and a location at 24 mm,
        /// the distances are 14, 4 and 6, so the 20 mm metric is returned. A tie keeps the earlier
        /// metric because the comparison is strict.
        /// </summary>
        public VesselMetric FindMetricAtLocation(SplineLocation loc)
        {
            VesselMetric val = _metrics[0];
            float dist = float.MaxValue;
            float locDist = (float)SplineModel.Spline.GetLengthAtLocation(loc);
            foreach (VesselMetric metric in _metrics)
            {
                float newDist = System.Math.Abs((float)SplineModel.Spline.GetLengthAtLocation(metric.Location) - locDist);
                if (newDist < dist)
                {
                    dist = newDist;
                    val = metric;
                }
            }
            return val;
            
        }
        
        /// <summary>
		/// Get the VesselMetric that matches the current camera's SplineLocation
		/// </summary>
		/// <param name="camera"></param>
		/// <returns></returns>
		protected VesselMetric FindClosest(ICamera camera)
		{
            
            // Without a cross-curve camera the first metric is the fallback; FindCompare uses the
            // same fallback.
            VesselMetric val = _metrics[0];
			CameraCrossCurve xcam = camera as CameraCrossCurve;
            if (xcam == null)
            {
                return val;
            }

            return FindMetricAtLocation(xcam.SplineLocation);

		}

        /// <summary>
        /// Get the VesselMetric that matches the current camera's SplineLocation
        /// </summary>
        /// <param name="camera"></param>
        /// <returns></returns>
        protected VesselMetric FindCompare(ICamera camera)
        {
            VesselMetric val = _metrics[0];
            CameraCrossCurve xcam = camera as CameraCrossCurve;
            if (xcam == null)
            {
                return val;
            }

            // Same search as FindClosest, but keyed on the camera's compare location.
            val = FindMetricAtLocation(xcam.CompareLocation);
            return val;

        }

        #region MOUSE HANDLERS
		public override bool DoesIntersect(Vector2 mousePoint, IDrawingContainer container)
		{
			// In edit mode every mouse point counts as a hit.
			if (EditMode == true)
			{
                return true;
			}
			return false;
		}

		/// <summary>
		/// A drag on this model while in edit mode will cause it to find
		/// any perimeter controls points overlapping the drag path and
		/// moving those single points.
		/// </summary>
		/// <param name="e"></param>
		public override void OnDragCreate(MouseDrawingArgs e)
		{
            // The drag's last and current world points are moved into this model's local frame,
            // where perimeter points and spline positions are compared.
            Vector3 wcStart = Vector3.TransformCoordinate(e.WorldLast, FromWorldTransform);
            Vector3 wcEnd = Vector3.TransformCoordinate(e.WorldCurrent, FromWorldTransform);

            VesselMetric closest = FindClosest(e.DrawingContainer.Camera);
			// The contour's center is the spline position at its location; each perimeter point is
			// tested against the ray from that center through the point.
			Vector3 center = SplineModel.Spline.GetPosition(closest.Location);
            // Snaps the camera to the edited contour's location before the parent is signaled to
            // redraw.
            _xcam.SplineLocation = closest.Location;
            Parent.ChangeSignal.Fire(null, false, Graphics.DrawStage.Stage3_PostImage, Graphics.DrawType.None, null);

			for (int i = 0; i < closest.Perimeter.Length; ++i)
			{
				Vector3 ctrl = closest.Perimeter[i];
				Line ray = Line.NewRay(center, ctrl - center);
                float t; Vector3 p;
                // If the drag segment passes within 0.01 units of the ray and p lies between the
                // drag's end points, the control point is replaced by p.
                float dist = Line.Distance(Line.NewSegment(wcStart, wcEnd), ray, out t, out p);
                bool between = false;
                Vector3.IsBetweenSegment(p, wcStart, wcEnd, out between);
                if (dist < .01 && between)
                {
                    closest.Perimeter[i] = p;
                }
                closest.Calculate();
			}
            // Signals the top model so annotations redraw with the edited contour.
            TopModel.ChangeSignal.Fire(null, false, Graphics.DrawStage.Stage3_PostImage, Graphics.DrawType.Annotation, null);
		}

		public void OnDoneDragEdit(MouseDrawingArgs e)
		{
            VesselMetric closest = FindClosest(e.DrawingContainer.Camera);
		}

		public void OnEdit()
		{
			// Edit mode clears ModelFinished and sets the right-drag cursor; OnDoneEdit restores
			// both.
			EditMode = true;
            ModelFinished = false;
			Cursor = RightDragCursor;
		}

		public void OnDoneEdit()
		{
			EditMode = false;
            ModelFinished = true;
			Cursor = DefaultCursor;
		}
		#endregion
        
		public override void AddToolStripItems(System.Windows.Forms.ToolStripItemCollection menu, IDrawingContainer container)
		{
		}

		public override void Draw(ImageDrawingArgs e)
		{
            // Both lookups use the camera passed in; _xcam is refreshed from that same camera
            // between them.
            VesselMetric closest = FindClosest(e.Container.Camera);
            _xcam = e.Container.Camera as CameraCrossCurve;
            VesselMetric compare = FindCompare(e.Container.Camera);

			//
			// Create the labels only the first time
			//
			if (_label == null)
			{
				_label = new LabelModel();
				Children.Add(_label);
                // Color follows swap only here, at creation; later changes to Swapped do not
                // recolor the label.
                _label.Color = swap ? PixelValue.Red : PixelValue.Blue;
				_label.Pad = 100;
				_label.Font.Size = 12f;
				_label.Alignment = System.Drawing.ContentAlignment.TopCenter;
				_label.ShouldSave = false;
			}

            //
            // Create the labels only the first time
            //
            if (_compareLabel == null)
            {
                _compareLabel = new LabelModel();
                Children.Add(_compareLabel);
                _compareLabel.Color = swap ? PixelValue.Blue : PixelValue.Red;
                _compareLabel.Pad = 100;
                _compareLabel.Font.Size = 12f;
                _compareLabel.Alignment = System.Drawing.ContentAlignment.TopCenter;
                _compareLabel.ShouldSave = false;
            }

			//
			// Create the labels only the first time
			//
			if (_distanceLabel == null)
			{
				// The distance label uses a larger font and twice the pad of the other two, and it
				// sits below the anchor.
				_distanceLabel = new LabelModel();
				Children.Add(_distanceLabel);
                _distanceLabel.Color = PixelValue.Yellow;
				_distanceLabel.Pad = 200;
				_distanceLabel.Font.Size = 16f;
				_distanceLabel.Alignment = System.Drawing.ContentAlignment.BottomCenter;
				_distanceLabel.ShouldSave = false;
			}

			//
			// Position the labels on the spline
			//
			SplineLocation xloc = (e.Container.Camera as ICameraCurveLocation).SplineLocation;
			// All three labels anchor at the same spline point; their alignment and pad keep them
			// apart on screen.
			_label.ToParentTransform = Matrix.Translation(SplineModel.Spline.GetPosition(xloc));
            _compareLabel.ToParentTransform = Matrix.Translation(SplineModel.Spline.GetPosition(xloc));
			_distanceLabel.ToParentTransform = Matrix.Translation(SplineModel.Spline.GetPosition(xloc));
			//
			// Calculate the distance along the spline curve that this location is
			//
			double distance = SplineModel.Spline.GetLengthAtLocation(closest.Location);
			_distanceLabel.Text = string.Format("Distance: {0:0.0} mm.", distance);

            //
            // Draw a spline with the perimeter of the one closest to the leader line
            //
            if (closest.Area > 0)
            {
                SplineCatmullRom<Vector3> spline = new SplineCatmullRom<Vector3>();
                spline.Closed = true;
                // The perimeter points become the control points of a closed curve, drawn with
                // this model's world transform.
                spline.SetControlPoints(closest.Perimeter);
            
                SplineModel.DrawSpline(e, spline, swap ? PixelValue.Red : PixelValue.Blue, ToWorldTransform);

                // The compare contour is hidden while editing and when the camera has no compare
                // indicator.
                if (!EditMode && CrossCam.CompareIndicator != null)
                {
                    SplineCatmullRom<Vector3> splineCompare = new SplineCatmullRom<Vector3>();
                    splineCompare.Closed = true;
                    splineCompare.SetControlPoints(compare.Perimeter);

                    Matrix xform2 = Matrix.FromPositionTangentUp(SplineModel.Spline.GetPosition(compare.Location), SplineModel.Spline.GetTangent(compare.Location), e.Container.Camera.CameraUp);
                    // The compare contour is drawn through a frame built at its own spline
                    // position and tangent with the camera's up vector; that frame is inverted and
                    // composed with the camera's transform.
                    SplineModel.DrawSpline(e, splineCompare, swap ? PixelValue.Blue : PixelValue.Red, Matrix.Invert(xform2) * e.Container.Camera.ToParentTransform);
                }


                //
                // Calculate the average of twenty nearest used diameters
                //
                int count = _metrics.Count;
                // With 30 metrics, nearest is 20 and min_max is 2. The 20 other metrics nearest by
                // segment index are sorted by area, the 2 smallest and 2 largest are dropped, and
                // the middle 16 are averaged. With fewer than 8 metrics, min_max is 0 and nothing
                // is trimmed.
                int nearest = System.Math.Min(20, count);
                int min_max = nearest / 8;

                double avgDist = (from m
                                     in _metrics.Where(m => (m != closest))
                                  orderby System.Math.Abs((int)m.Location.Segment - (int)closest.Location.Segment)
                                  select m).Take(nearest).OrderBy(mm => mm.Area).Skip(min_max).Take(nearest - min_max * 2).Average(mm => mm.Area);
                // Area stenosis against the compare contour: areas of 8 and 32 mm² give 100 * (1 -
                // 0.25) = 75 %; a larger current area clamps to 0.
                float DisFromAvg = 100 * (float)System.Math.Max(0f, 1f - closest.Area / compare.Area);

                //
                // Display diameter data
                //
                _label.Text = string.Format("Min Diameter {0:0.0} mm.\nAvg Diameter {1:0.0} mm.\nMax Diameter {2:0.0} mm.\nArea {3:0.0} mm²\nArea Stenosis {4:0.0} %",
                                   closest.DiameterMin, closest.DiameterAvg, closest.DiameterMax, closest.Area, DisFromAvg);
                if (CrossCam.CompareIndicator != null)
                {
                    // The blank lines and tabs shift this text within the same anchor as the main
                    // label.
                    _compareLabel.Text = string.Format(" \n \n \n \t \t/ {0:0.0} mm²\n ", compare.Area);
                }
            }
            else
            {
                _label.Text = string.Empty;
                _compareLabel.Text = string.Empty;
            }
		}
	}
}
