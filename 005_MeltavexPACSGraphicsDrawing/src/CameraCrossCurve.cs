using System;
using System.Linq;
using Meltavex.PACS.Graphics.Drawing.Resources;

namespace Meltavex.PACS.Graphics.Drawing
{
	public class CameraCrossCurve : CameraModel, ICameraCurveLocation
	{
		private double distBetweenCompare = -5;

		public CameraCrossCurve() : base()
		{
			DrawType = DrawType.Tool;
			DrawStage = DrawStage.Stage3_PostImage;
		}

		/// <summary>
		/// Cross curve camera bookmark access.
		/// </summary>
		public SortableBindingList<Bookmark> BookMarks
		{
			// Returns null rather than forcing a curve lookup, so reading bookmarks never resolves
			// or subscribes to a spline as a side effect.
			get { return _splineCurve == null ? null : _splineCurve.Bookmarks; }
			set { _splineCurve.Bookmarks = value; Parent.ChangeSignal.Fire(); }
		}

		/// <summary>
		/// Compute the distances from the cross curve position to the curve's origin.
		/// </summary>
		/// <returns>A float indicating distances in mm</returns>
		public float ComputeDistanceToCurveOrigin()
		{
			if(SplineCurve == null)
				return 0;

			return (float)SplineCurve.Spline.GetLengthAtLocation(SplineLocation);
		}

		/// <summary>
		/// Return bounding positions for a position along the spline based on existing bookmarks.
		/// </summary>
		public double[] GetSection(double pos)
		{
			// Starts with the whole curve as the section; with no bookmarks the result is { 0,
			// TotalLength }.
			double back = 0.0, front = SplineCurve.Spline.TotalLength;
			foreach (var bm in SplineCurve.Bookmarks)
			{
				var pos2 = bm.Location;
				// A bookmark exactly at pos satisfies both tests, so back and front both become
				// pos and the section has zero width.
				if (pos2 <= pos)
					back = pos2;

				// back takes the last qualifying bookmark in list order, while front takes the
				// smallest one at or after pos, so back is the nearest lower bound only when the
				// list is sorted by location.
				if (pos2 >= pos)
					if (pos2 < front)
						front = pos2;
			}
			return new[] { back, front };
		}

		/// <summary>
		/// Triggered when either the spline curve or the associated bookmarks are changed.
		/// </summary>
		public event EventHandler SplineCurveChanged;

		/// <summary>
		/// Triggered when the label changes.
		/// </summary>
		public event EventHandler LabelChanged;

		/// <summary>
		/// Triggered when the spline location is changed externally.
		/// </summary>
		public event EventHandler SplineLocationChanged;

		/// <summary>
		/// Triggered when the camera position is changed (quad view).
		/// </summary>
		public event EventHandler CameraLocChanged;

		ITexture2D _positionImage; ITexture2D _bookmarkImage;

		/// <summary>
		/// Finds the first spline curve model in the scene model.
		/// </summary>
		/// <returns>the first spline curve model in the scene</returns>
		private ISplineModel FindFirstPath()
		{
			if (TopModel is SceneModel)
			{
				var as1View = TopModel as SceneModel;
				// Splines flagged HideFromCamera are skipped; a null flag still counts as visible
				// because only true is excluded.
				var sp = as1View.GetAllDecendantsOfType<ISplineModel>().Where(m => m.HideFromCamera != true);
				return sp.FirstOrDefault();
			}
			return null;
		}

		/// <summary>
		/// Finds the world coordinates of a bookmark location along the spline curve.
		/// </summary>
		private Vector3 BookmarkToWorld(double f)
		{
			Vector3 v;
			v = SplineCurve.GetWorldPosition(SplineCurve.Spline.MoveAlong(new SplineLocation(0, 0), (float)f));
			return v;

		}

		/// <summary>
		/// Loads the marker images into textures
		/// </summary>
		/// <param name="renderer">a context for using graphics API</param>
		private void LoadImages(IRenderer renderer)
		{
			// Both markers load the same bitmap into separate textures, each tracked so it is
			// disposed with this model.
			var ps = PixelStream.FromBitmap(Bitmaps.GetBitmap("eye1616.png"));
			_bookmarkImage = renderer.GraphicsProvider.CreateSingleTexture2D(new PixelRegion(ps.PixelRegion.Width, ps.PixelRegion.Height, PixelType.ABGR32F), 1);
			ps.Fill(_bookmarkImage.LockForWriting());
			_bookmarkImage.UnlockAll();
			TrackDisposable(_bookmarkImage);

			ps = PixelStream.FromBitmap(Bitmaps.GetBitmap("eye1616.png"));
			_positionImage = renderer.GraphicsProvider.CreateSingleTexture2D(new PixelRegion(ps.PixelRegion.Width, ps.PixelRegion.Height, PixelType.ABGR32F), 1);
			ps.Fill(_positionImage.LockForWriting());
			_positionImage.UnlockAll();
			TrackDisposable(_positionImage);
		}

		/// <summary>
		/// OnDraw method for rendering
		/// </summary>
		/// <param name="e">valid ImageDrawingArgs which contain arguments needed for rendering</param>
		public override void Draw(ImageDrawingArgs e)
		{
			if (SplineCurve != null && SplineCurve.ModelFinished)
			{
				// Textures are created lazily on first draw because a renderer is only available
				// here.
				if (_bookmarkImage == null)
					LoadImages(e.Renderer);

				var loc = SplineLocation;
				VesselMetric metric = new VesselMetric();
				// When a vessel perimeter exists only its outline at the current location is
				// drawn; bookmarks and the position dot are skipped by the early return.
				if (SplineCurve.VesselPerimeter != null)
				{
					metric = SplineCurve.VesselPerimeter.FindMetricAtLocation(loc);

					e.Renderer.DrawSimple(DrawingType.LineStrip, metric.Perimeter, PixelValue.Blue);
					return;
				}

				e.Renderer.DrawDots(SplineCurve.Bookmarks.Select(f => new Vector4(BookmarkToWorld(f.Location),30)), PixelValue.Yellow, _bookmarkImage);
				e.Renderer.DrawDot(SplineCurve.GetWorldPosition(_splineLocation), 30, PixelValue.Blue, _positionImage);
			}
		}

		/// <summary>
		/// IDrawingModel method, determines whether the camera drawing is visible for a given container. It is hidden in cross curve, endoscopic and panorama views.
		/// </summary>
		public override bool IsVisibleInContainer(IDrawingContainer container)
		{
			// Hidden in views that already present the position along the curve themselves.
			return container.FixedView != FixedView.CrossCurve &&
				container.FixedView != FixedView.Endoscopic &&
				container.FixedView != FixedView.Panorama;
		}

		#region prototype move along curve implementation

		/// <summary>
		/// Move in and out along the spine of the CameraCrossCurve.
		/// </summary>
		public override void MoveInOut(float delta, BoundingBox box)
		{
			//Falls back to the base behaviour while no finished curve is available.
			if (SplineCurve == null || !SplineCurve.ModelFinished)
			{
				base.MoveInOut(delta, box);
				return;
			}
			double compiledLength = SplineCurve.Spline.GetLengthAtLocation(_splineLocation);
			// The total length is truncated to whole mm, so forward moves stop at the last whole
			// millimetre; e.g. at 40.3 of 42.8 mm, a delta of 5 is cut to 1.7, ending at 42.
			// Backward moves are not clamped here.
			int totalLength = (int)SplineCurve.Spline.TotalLength;
			if (compiledLength + delta > totalLength)
				delta = (float)(totalLength - compiledLength);
			_splineLocation = SplineCurve.Spline.MoveAlong(_splineLocation, delta);
			UpdatePosition();
			this.ChangeSignal.Fire(null, false, DrawStage.Stage3_PostImage, DrawType.Tool, null);
		}

		/// <summary>
		/// Changes the current spline location based on a specified location.
		/// </summary>
		/// <param name="loc">new location in mm</param>
		public virtual void SetLocation(float loc)
		{
			if (SplineCurve != null && SplineCurve.ModelFinished)
			{
				_splineLocation = SplineCurve.Spline.MoveAlong(new SplineLocation(0, 0), loc);
				UpdatePosition();
				this.ChangeSignal.Fire(null, false, DrawStage.Stage3_PostImage, DrawType.Tool, null);
			}
		}

		#endregion

		/// <summary>
		/// Indicates whether the model should redraw on change.
		/// </summary>
		/// <param name="container">the drawing container</param>
		/// <param name="e">the change signal</param>
		/// <returns>true</returns>
		public override bool ShouldRedrawOnChange(IDrawingContainer container, ChangeSignalArgs e) { return true; }

		/// <summary>
		/// Update the position based on the new spline model.
		/// </summary>
		private void SplineModel_Changed(object sender, ChangeSignalArgs e)
		{
			// Rapid change signals are skipped so the pose is not recomputed on every intermediate
			// step of an interactive edit.
			if (!e.Rapid)
				UpdatePosition();
		}

		/// <summary>
		/// Invokes the OnSplineCurveChanged event.
		/// </summary>
		/// <param name="e">event arguments</param>
		private void OnSplineCurveChanged(EventArgs e)
		{
			if (SplineCurveChanged != null)
				SplineCurveChanged(this, e);

			if (LabelChanged != null)
				LabelChanged(this, e);
		}

		/// <summary>
		/// Invokes the SplineLocationChanged event.
		/// </summary>
		public virtual void OnSplineLocationChanged()
		{
			if (SplineLocationChanged != null)
				SplineLocationChanged(this, new EventArgs());
		}

		/// <summary>
		/// Updates object orientation based on position along the curve.
		/// </summary>
		public virtual void UpdatePosition(bool linkMPR = true)
		{
			if (SplineCurve == null)
				return;

			var pos = SplineCurve.GetWorldPosition(_splineLocation);
			var tang = SplineCurve.GetWorldTangent(_splineLocation);

			// A fixed up vector of -Y orients the camera frame around the tangent; it degenerates
			// if the tangent runs along Y.
			ToParentTransform = Matrix.FromPositionTangentUp(pos, tang, new Vector3(0, -1, 0)); //auto-up
			UpdateCurvedMPRIndicator();
		}

		/// <summary>
		/// Updates the position based on the current location.
		/// </summary>
		public virtual void UpdatePositionAndCamera(float loc)
		{
			SetLocation(loc);
			if (CameraLocChanged != null)
				CameraLocChanged(this, new EventArgs());
		}

		/// <summary>
		/// Update the curved MPR indicator.
		/// </summary>
		protected void UpdateCurvedMPRIndicator()
		{
			var cmprList = TopModel.GetAllDecendantsOfType<SlicesCurvedMPR>();

			if (cmprList != null)
			{
				foreach (var cmpr in cmprList)
				{
					if (cmpr.CurvedCamera is CameraCurveMPR2D)
					{
						var spline = cmpr.SplineModel;

						if (SplineCurve != null && SplineCurve.SplineIsValid && spline == SplineCurve)
						{
							/* Initialize Cross Curve Indicator on the Curved MPR View */
							if (_xCurveIndicator == null)
							{
								_xCurveIndicator = new CrossCurveIndicator(cmpr.CurvedCamera);
								_xCurveIndicator.CrossCurveCamera = this;
								TopModel.Children.Add(_xCurveIndicator);
								TrackDisposable(_xCurveIndicator);

								// start dragging indicator
								var cmprNew = cmpr;
								_xCurveIndicator.DragEdit += (sender, mouseArgs) =>
								{
									// A compare distance of exactly zero is nudged to 0.5 mm so
									// the two markers keep a sign and never coincide.
									if (distBetweenCompare == 0)
										distBetweenCompare = 0.5;
									UpdateCrossCurveLocationFromCurvedMPR(mouseArgs, cmprNew, _splineLocation);
								};

								// refresh indicator stats when the cut angle changes
								var cam = cmprNew.CurvedCamera as CameraCurveMPR2D;
								if (cam != null)
									cam.CutAngleChanged += (sender, args) => { UpdateCrossCurveStats(cmprNew); };
							}

							/* Initialize Compare Cross Curve Indicator on the Curved MPR View */
							if (_compareIndicator == null)
							{
								_compareIndicator = new CrossCurveIndicator(cmpr.CurvedCamera);
								_compareIndicator.CrossCurveCamera = this;
								_compareIndicator.Compare = true;
								TopModel.Children.Add(_compareIndicator);
								TrackDisposable(_compareIndicator);

								// start dragging indicator
								var cmprNew = cmpr;
								_compareIndicator.DragEdit += (sender, mouseArgs) =>
								{
									UpdateCrossCurveLocationFromCurvedMPR(mouseArgs, cmprNew, _compareLocation);
									// After a drag the compare offset is kept at least 0.5 mm from
									// the position, keeping its sign; e.g. -0.2 becomes -0.5 and
									// 0.3 becomes 0.5.
									var temp = .5;
									if (Math.Abs(distBetweenCompare) < temp)
									{
										if (distBetweenCompare < 0)
											distBetweenCompare = -temp;
										else
											distBetweenCompare = temp;
									}

									// Recomputed here because dragging the compare marker does not
									// go through UpdatePosition's stats path on its own.
									UpdateCurvedMPRIndicator();

									this.Parent.ChangeSignal.Fire();
								};

								// refresh indicator stats when the cut angle changes
								var cam = cmprNew.CurvedCamera as CameraCurveMPR2D;
								if (cam != null)
									cam.CutAngleChanged += (sender, args) => { UpdateCrossCurveStats(cmprNew); };
							}

							UpdateCrossCurveStats(cmpr);
						}
					}
				}
			}
		}

		/// <summary>
		/// Update cross curve location with respect to the position in the curven MPR view.
		/// </summary>
		/// <param name="mouseArgs">the event arguments for mouse drag</param>
		/// <param name="cmprNew">a slices curved MPR</param>
		private void UpdateCrossCurveLocationFromCurvedMPR(MouseDrawingArgs mouseArgs, SlicesCurvedMPR cmprNew, SplineLocation active)
		{
			var ray = mouseArgs.DrawingContainer.UnprojectRay(mouseArgs.ScreenCurrent.X, mouseArgs.ScreenCurrent.Y);
			// The screen ray's Y is mapped back to a spline location, searching from the segment
			// of the location being dragged.
			var syncLoc = cmprNew.FindSyncSplineLocation(ray.Position.Y, active.Segment);

			// The move is rounded to whole mm, so drags advance the marker in 1 mm steps.
			var delta = (float)Math.Round(SplineCurve.Spline.GetLengthAtLocation(syncLoc) - SplineCurve.Spline.GetLengthAtLocation(active));

			try
			{
				// Which marker moves depends on value equality with the compare location; if both
				// locations are equal the compare marker is the one moved.
				if(active.Equals(_compareLocation)) {
					var compiledLength = SplineCurve.Spline.GetLengthAtLocation(_compareLocation);
					var totalLength = (int)SplineCurve.Spline.TotalLength;
					if (compiledLength + delta > totalLength)
						delta = (float)(totalLength - compiledLength);
					_compareLocation = SplineCurve.Spline.MoveAlong(_compareLocation, delta);

					//update distBeteenCompare
					distBetweenCompare = SplineCurve.Spline.GetLengthAtLocation(_compareLocation) - SplineCurve.Spline.GetLengthAtLocation(_splineLocation);
				}
				else
					MoveInOut(delta, TopModel.WorldBoundingBox.Value);

				UpdatePosition();
				this.Parent.ChangeSignal.Fire();
			}
			catch (ArgumentException) { }
		}

		/// <summary>
		/// Update curved MPR cross curve indicator statistics.
		/// </summary>
		private void UpdateCrossCurveStats(SlicesCurvedMPR cmpr)
		{
			float distance = ComputeDistanceToCurveOrigin();
			Vector2 xc = cmpr.ComputeCoordinatesInCurvedMPRView(SplineCurve, SplineLocation);
			Matrix tf1 = cmpr.ComputeTransformToCurvedMPRView(SplineCurve, SplineLocation);

			if (_xCurveIndicator != null)
			{
				_xCurveIndicator.UpdateIndicator(xc.X, xc.Y, distance);
				_xCurveIndicator.UpdateIndicator(tf1, distance);
			}

			// update compare location and distance
			if (!_compareIndicator.Fixed && _splineCurve.VesselPerimeter != null && !_splineCurve.VesselPerimeter.Swapped)
				_compareLocation = SplineCurve.Spline.MoveAlong(SplineLocation, (float)distBetweenCompare);
			else
				distBetweenCompare = (int)(SplineCurve.Spline.GetLengthAtLocation(_compareLocation) - SplineCurve.Spline.GetLengthAtLocation(_splineLocation));
			

			float distance2 = (float)SplineCurve.Spline.GetLengthAtLocation(_compareLocation);
			
			Vector2 xc2 = cmpr.ComputeCoordinatesInCurvedMPRView(SplineCurve, CompareLocation);
			Matrix tf2 = cmpr.ComputeTransformToCurvedMPRView(SplineCurve, CompareLocation);
			
			if (_compareIndicator != null)
			{
				_compareIndicator.UpdateIndicator(xc2.X, xc2.Y, distance2);
				_compareIndicator.UpdateIndicator(tf2, distance2);
			}
		}
		
		public void Swap()
		{
			if(_splineCurve.VesselPerimeter != null)
				_splineCurve.VesselPerimeter.Swapped = !_splineCurve.VesselPerimeter.Swapped;
			// The offset flips sign and is truncated to whole mm, since the two markers trade
			// places.
			CompareDistance = -(int)CompareDistance;
			SplineLocation temp = CompareLocation;
			// Setting these properties calls UpdatePosition each time, so the compare stats are
			// refreshed during the swap.
			CompareLocation = SplineLocation;
			SplineLocation = temp;
			_xCurveIndicator.Compare = !_xCurveIndicator.Compare;
			_compareIndicator.Compare = !_compareIndicator.Compare;
		}

		SplineLocation _compareLocation;

		private CrossCurveIndicator _compareIndicator, _xCurveIndicator;
		/// <summary>
		/// Current comparison location along spline (wrt _splineCurve).
		/// </summary>
		public SplineLocation CompareLocation
		{
			get { return _compareLocation; }
			set { _compareLocation = value; UpdatePosition(); }
		}

		public double CompareDistance
		{
			get	{ return distBetweenCompare; }
			set	{ distBetweenCompare = value;}
		}
		
		public CrossCurveIndicator CrossCurveIndicator 
		{
			get { return _xCurveIndicator; }
		}

		public CrossCurveIndicator CompareIndicator
		{
			get { return _compareIndicator; }
		}

        public CameraCurveMPR2D CurvedCam
        {
			get { return TopModel.GetFirstDecendantOfType<CameraCurveMPR2D>(); }
            set{ _xCurveIndicator.CurvedCamera = value; }
        }

		Guid _spCurveId;
		/// <summary>
		/// The unique ID for the Spline curve associated with this camera.
		/// </summary>
		public Guid SplineCurveId { get { return _spCurveId; } set { _spCurveId = value; } }

		ISplineModel _splineCurve;
		/// <summary>
		/// Current center-line model.
		/// </summary>
		public ISplineModel SplineCurve
		{
			get
			{
				// A cached curve whose Id no longer matches SplineCurveId is replaced; lookup
				// prefers the Id, then falls back to the first visible spline.
				if (_splineCurve == null || _splineCurve.Id != SplineCurveId)
				{
					var s = TopModel.GetAllDecendantsOfType<ISplineModel>().FirstOrDefault(m => m.Id == SplineCurveId);
					if (s == null)
						s = FindFirstPath();
					if (s != null)
					{
						_splineCurve = s;
						SplineCurveId = s.Id;

						_splineCurve.ChangeSignal.Fired += SplineModel_Changed;
						// Unsubscribes when the spline is removed so the removed model no longer
						// calls back into this camera.
						_splineCurve.Removing += delegate(object a, EventArgs b) { _splineCurve.ChangeSignal.Fired -= SplineModel_Changed; };

						OnSplineCurveChanged(EventArgs.Empty);
					}
				}
				return _splineCurve;
			}
			set
			{
				_splineCurve = value;
				// Clearing the curve sets the Id to an empty Guid; the next get then falls back to
				// the first visible spline.
				SplineCurveId = value == null ? new Guid() : value.Id;

				OnSplineCurveChanged(EventArgs.Empty);
			}
		}


		SplineLocation _splineLocation;
		/// <summary>
		/// Current position along spline given by its spline location.
		/// </summary>
		public virtual SplineLocation SplineLocation
		{
			get
			{
				return _splineLocation;
			}
			set
			{
				_splineLocation = value; UpdatePosition();
			}
		}
    }
}
