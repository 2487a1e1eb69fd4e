/*
 * A WinForms drawing surface that shows one camera view of a 3D scene, such as a volume, MPR,
 * curved MPR, endoscopic or panorama view, chosen by the camera's FixedView. DoInit connects it to
 * a SceneModel and camera, then uses FixedView bit groups to choose control and view defaults,
 * cross-localize models, orientation labels and vessel labels. Mouse drags arrive through a
 * MouseFilter, are remapped by modifier keys and turned into MovingOperations by ControlSettings.
 * Each operation is applied to the current VolumeSettings (window, level, time, blend) or to the
 * camera, and it marks the surface changed. Zoom changes and RenderingTimeOK use a fill-rate
 * estimate to scale back lighting, filtering or plane spacing. Captures become DICOM bytes through
 * the image loader of the current series.
 */
namespace Meltavex.PACS.Graphics.Drawing.Controls {
	using System;
	using System.Drawing;
	using System.Windows.Forms;
	using System.Collections.Generic;
	using System.Diagnostics;
	using System.Linq;
	
	public class DrawingContainer3D: DrawingContainerBase {
		#region Variables
		/// <summary>
		/// Parent control saved before maximizing, so RestoreViewWindow can put the container back.
		/// It is assigned only when a LayoutPanel ancestor was found.
		/// </summary>
		Control _savedParentControl;
		/// <summary>
		/// Stays null for views outside the Euclidean and Perspective groups that are not
		/// CurvedMPR, which is why OnRenderEnd and Dispose check it.
		/// </summary>
		OrientationLabels _orientationLabels;
		/// <summary>
		/// Last operation applied during a drag. While it is not None, GetImageDrawingArgs asks for
		/// fast drawing and ShouldDrawCrosshair may return true. It is reset by a zero-offset drag
		/// and by the drag end.
		/// </summary>
		MovingOperation _currentMovingOperation;
		bool _isMaximized;

		/// <summary>
		/// Set whenever SurfaceChanged is set to true. MouseFilter_MouseDragEnd checks it to mark
		/// the surface changed once the moving operation is cleared and to force a refresh.
		/// </summary>
		bool _needHiresSurfaceChanged;
	 
		/// <summary>
		/// Created only when FixedView is in GroupVessel and the camera is an ICameraCurve.
		/// </summary>
		Label2DClickable _labelVes = null;
		/// <summary>
		/// Created only for perspective views whose camera is a CameraEndoscopic. The camera also
		/// holds a reference to this label.
		/// </summary>
		Label2D _vesselDistanceLabel = null;

		private ContextMenuStrip _contextMenu;
		private bool _forceSurfaceCaching;

		protected MouseFilter _mouseFilter = new MouseFilter();
		private string _activeLayer = string.Empty;
		/// <summary>
		/// Filled only while ShouldSaveMouseOperation is true, and only with operations that
		/// InterpretMovingOperation forwards to the camera.
		/// </summary>
		public List<MouseCaptureOperation> MouseOps = new List<MouseCaptureOperation>();
		protected string _captureDescription = Strings.CaptureDescription3D;
		#endregion Variables

		#region Properties
		public override int NumberFrames {
			get { return Scene.TriggerTimes.Count; }
		}

		/// <summary>
		/// The trigger-time index is stored as a non-integer value because time drags add
		/// fractional deltas. The cast truncates it, so an index of 2.7 reads as frame 2.
		/// </summary>
		public override int ActiveFrame {
			get { return (int)GetVolumeSettings(ActiveLayer).TriggerTimeCurrentIdx; }
			set { GetVolumeSettings(ActiveLayer).TriggerTimeCurrentIdx = value; }
		}

		/// <summary>
		/// Null is stored and returned as an empty string, so layer comparisons elsewhere never
		/// meet null.
		/// </summary>
		public override string ActiveLayer {
			get { return _activeLayer ?? string.Empty; }
			set { _activeLayer = value ?? string.Empty; }
		}

		/// <summary>
		/// The container exposes exactly one image layer, the active one.
		/// </summary>
		public override List<string> ImageLayers {
			get { return new List<string>() { ActiveLayer }; }
		}

		/// <summary>
		/// Settings are looked up by presentation id together with this container's FixedView, so
		/// the same layer can carry different settings in different views.
		/// </summary>
		public override VolumeSettings GetVolumeSettings(string presentationId) {
			return Scene.GetVolumeSettingsByGuidAndFixedView(presentationId, this.FixedView);
		}

		/// <summary>
		/// Returns null when no camera is attached, and the setter then does nothing. Callers such
		/// as ZoomToFill check for null.
		/// </summary>
		public override ViewSettings ViewSettings {
			get {
				if(Camera == null) { return null; }
				return Camera.ViewSettings;
			}
			set {
				if(Camera != null) {
					Camera.ViewSettings = value;
				}
			}
		}

		/// <summary>
		/// Fast drawing is requested when it is forced or while any moving operation is in
		/// progress. An empty Guid string is passed as the id.
		/// </summary>
		protected override ImageDrawingArgs GetImageDrawingArgs(IRenderer renderer) {
			renderer.Defaults = GetRendererDefaults();
			return new ImageDrawingArgs(renderer, this, Guid.Empty.ToString(), _forceFast || _currentMovingOperation != MovingOperation.None);
		}

		/// <summary>
		/// Only a true value raises _needHiresSurfaceChanged. Setting false clears only the base
		/// flag.
		/// </summary>
		public override bool SurfaceChanged {
			get { return base.SurfaceChanged; }
			set {
				base.SurfaceChanged = value;
				if(value) {
					_needHiresSurfaceChanged = true;
				}
			}
		}

		public Label2DClickable LabelVes {
			get { return _labelVes; }
		}

		public bool ShouldSaveMouseOperation { get; set; }
		#endregion Properties

		#region Init
		/// <summary>
		/// Sets up the black background and the mouse filter hooks but does not call DoInit.
		/// Scene-dependent setup happens only when DoInit runs, as the two-argument constructor
		/// does.
		/// </summary>
		public DrawingContainer3D()	{
			this.BackColor = Color.Black;
			this.Margin = Padding.Empty;

			_mouseFilter.WrapMouse = true;
			_mouseFilter.Parent = this;
			_mouseFilter.MouseDrag += MouseFilter_MouseDrag;
			_mouseFilter.MouseDragEnd += MouseFilter_MouseDragEnd;
			
			_mouseFilter.MouseClick += MouseFilter_MouseClick;
			_mouseFilter.MouseDoubleClick += MouseFilter_MouseDoubleClick;
		}

		public DrawingContainer3D(SceneModel scene, ICamera camera)
			: this() {
			DoInit(scene, camera);
		}

		/// <summary>
		/// base.DoInit must run first because the steps after it use _scene and Camera. FixedView
		/// is copied from the camera before the setup calls, because each of them branches on it.
		/// </summary>
		public override void	DoInit(SceneModel scene, ICamera camera) {
			base.DoInit(scene, camera);

			this.FixedView = camera.FixedView;

			SetupControlViewSettings(this.FixedView);
			SetupCrossLocalize(this.FixedView);
			
			// Added to _drawables here and removed again in Dispose.
			PatientLabelControl = new PatientLabelControl(_scene.GraphicsProvider, this);
			this._drawables.Add(PatientLabelControl);
			
			if(this.FixedView == FixedView.ThreeD) {
				// Only the full 3D view rebuilds the clipping plane list whenever the scene
				// bounding box changes.
				_scene.BoundingBoxChanged += (a, b) => { Scene.ReplaceClippingPlaneList(); };
			}

			SetupOrientation(this.FixedView);

			if(Licensing.IsDebug) {
				this.Controls.Add(new RenderStatsLabel(_scene.GraphicsProvider, this));
			}
			
			// GroupVessel and GroupPerspective are bit groups, so a single FixedView can set up
			// both labels. The vessel name label is created first, and the distance label
			// positions itself from it.
			if((this.FixedView & FixedView.GroupVessel) != 0) {
				SetupVesselNameLabel();
			}

			if ((FixedView & FixedView.GroupPerspective) != 0) {
				SetupVesselDistanceLabel();
			}
		}

		/// <summary>
		/// Takes out of _drawables the two drawables DoInit added before base disposal runs.
		/// </summary>
		protected override void Dispose(bool disposing) {
			if(disposing) {
				if (this._drawables != null) {
					if (this.PatientLabelControl != null) {
						this._drawables.Remove(this.PatientLabelControl);
					}
					if (this._orientationLabels != null) {
						this._drawables.Remove(this._orientationLabels);
					}
				}
			}

			base.Dispose(disposing);
		}
		#endregion Init
  
		#region Setup
		/// <summary>
		/// Clears highlights at scene level and on every Image3DModel, then rebuilds the clipping
		/// planes from the current bounding box.
		/// </summary>
		public override void ResetAll() {
			base.ResetAll();
			Scene.Highlights.Clear();
			foreach (var model in Scene.GetAllDecendantsOfType<Image3DModel>()) {
				model.ClearHighlights();
			}
			Scene.ReplaceClippingPlaneList();
		}

		/// <summary>
		/// Keeps the old zoom and limits, lets base fit the view, and then checks the fill rate. If
		/// rendering is too slow and the zoom did not grow, the old values are put back. For
		/// example, old 2.0 and new 1.5 while too slow restores 2.0. RenderingTimeOK may itself
		/// change filtering, lighting or plane spacing.
		/// </summary>
		public override void ZoomToFill() {
			if(this.ViewSettings != null) {
				var zoom = this.ViewSettings.Zoom;
				var zoomMax = this.ViewSettings.ZoomMax;
				var zoomMin = this.ViewSettings.ZoomMin;
				
				base.ZoomToFill();
				
				if(!RenderingTimeOK() && zoom >= this.ViewSettings.Zoom) {
					this.ViewSettings.Zoom = zoom;
					this.ViewSettings.ZoomMax = zoomMax;
					this.ViewSettings.ZoomMin = zoomMin;
				}
			}
		}

		/// <summary>
		/// Same save, check and restore rule as ZoomToFill, applied around the base zoom
		/// adjustment.
		/// </summary>
		protected override void AdjustZoom() {
			if(this.ViewSettings != null) {
				var zoom = this.ViewSettings.Zoom;
				var zoomMax = this.ViewSettings.ZoomMax;
				var zoomMin = this.ViewSettings.ZoomMin;
				
				base.AdjustZoom();

				if(!RenderingTimeOK() && zoom >= this.ViewSettings.Zoom) {
					this.ViewSettings.Zoom = zoom;
					this.ViewSettings.ZoomMax = zoomMax;
					this.ViewSettings.ZoomMin = zoomMin;
				}
			}
		}
	
		/// <summary>
		/// Considers only models of the active layer. If none match, the result stays
		/// Single.MaxValue.
		/// </summary>
		public override float GetMinImagePixelSize() {
			float minPixelSize = Single.MaxValue;

			foreach (Image3DModel model in Scene.GetAllDecendantsOfType<Image3DModel>())
			{
				if (ActiveLayer != model.PresentationId) continue;
				var pixelSize = model.GetImagePixelSize();
				if(minPixelSize > pixelSize)
					minPixelSize = pixelSize;
			}

			return minPixelSize;
		}

		/// <summary>
		/// Returns the pixel info of the first Image3DGrid whose region belongs to the active
		/// layer, or a default PixelInfo if none does.
		/// </summary>
		public override PixelInfo PixelInfo {
			get
			{
				foreach (var model in Scene.GetAllDecendantsOfType<Image3DGrid>())
				{
					if(model.PixelRegion.PresentationID != this.ActiveLayer) continue;
					return model.PixelRegion.PixelInfo;
				}
				return new PixelInfo();
			}
		}

		/// <summary>
		/// Uses the first stack of the first image loader matching the active layer. A missing
		/// loader or an empty stack list gives a default orientation.
		/// </summary>
		public PixelOrientation PixelOrientation {
			get
			{
				// HACK:: In the blend case we need to choose the correct image loader
				//        and we don't have a PresentationID for the container for some reason
				var loader = Scene.ImageLoaders.FirstOrDefault(l => l.PresentationId == this.ActiveLayer);

				if (loader != null && loader.Stacks != null && loader.Stacks.Count != 0) {
					return loader.Stacks[0].PixelOrientation;
				}

				return new PixelOrientation(); ;
			}
		}

		/// <summary>
		/// Same lookup as GetVolumeSettings for the active layer and this view.
		/// </summary>
		public override float Window {
			get
			{
				return Scene.GetVolumeSettingsByGuidAndFixedView(this.ActiveLayer, this.FixedView).Window;
			}
		}

		public override float Level {
			get
			{
				return Scene.GetVolumeSettingsByGuidAndFixedView(this.ActiveLayer, this.FixedView).Level;
			}
		}

		private void CameraChanged_EventHandler(object sender, ChangeSignalArgs e) {
			UpdateViewSpecificLabels();
		}


		/// <summary>
		/// Switches on exact FixedView values, so any value not listed, including combined flags,
		/// falls to the MPR defaults. ThreeDMIP gets MIP control settings but the ordinary 3D view
		/// settings.
		/// </summary>
		protected virtual void SetupControlViewSettings(FixedView fixedView) {
			switch(fixedView) {
				case FixedView.ThreeDMIP:
					this.ControlSettings = ControlSettings.GetDefault3DMIPControlSettings();
					ViewSettings.SetDefault3DViewSettings(this.ViewSettings);
					break;
					
				case FixedView.ThreeD:
				case FixedView.Orientation_3D:
				case FixedView.CurvedMPR_3D:
					this.ControlSettings = ControlSettings.GetDefault3DControlSettings();
					ViewSettings.SetDefault3DViewSettings(this.ViewSettings);
					break;
					
				case FixedView.Endoscopic:
					this.ControlSettings = ControlSettings.GetDefaultEndoscopicControlSettings();
					ViewSettings.SetDefaultEndoscopicViewSettings(this.ViewSettings);
					break;
					
				case FixedView.Panorama:
					this.ControlSettings = ControlSettings.GetDefaultPanoramaControlSettings();
					ViewSettings.SetDefaultPanoramaViewSettings(this.ViewSettings);
					break;

				case FixedView.CurvedMPR:
					this.ControlSettings = ControlSettings.GetDefaultCurvedMPRControlSettings();
					ViewSettings.SetDefaultCurvedMPRSettings(this.ViewSettings);
					break;

				default:
					this.ControlSettings = ControlSettings.GetDefaultMprControlSettings();
					ViewSettings.SetDefaultMprViewSettings(this.ViewSettings);
					break;
			}
		}
		
		/// <summary>
		/// Adds a CrossLocalize only for MPR views, and only if none exists yet for this exact
		/// FixedView. A second container with the same view reuses the existing one.
		/// </summary>
		void SetupCrossLocalize(FixedView fixedView) {
			if((fixedView & FixedView.GroupMprAny) != 0 && !Scene.GetAllDecendantsOfType<CrossLocalize>().Any(cl => cl.Camera.FixedView == fixedView)) {
				Scene.Children.Add(new CrossLocalize(Camera));
			}
		}

		/// <summary>
		/// The X position is a third of the width minus the label width, or half the width minus
		/// 1.2 label widths for CurvedMPR, clamped at 0. For example, width 600 and label 80 give
		/// 120 normally and 300 − 96 = 204 for CurvedMPR.
		/// </summary>
		void SetupVesselNameLabel() {
			var cam = Camera as ICameraCurve;
			if (cam != null) {
				_labelVes = new Label2DClickable(cam, _scene.GraphicsProvider);
				_labelVes.ForeColor = Color.Yellow;
				_labelVes.AutoSize = true;
				_labelVes.Font = new System.Drawing.Font(FontFamily.GenericSansSerif, 10);
				_labelVes.Text = "";
				_labelVes.Anchor = AnchorStyles.Top;
				this.Controls.Add(_labelVes);
				TrackDisposable(_labelVes);

				// The menu items are rebuilt each time the menu opens, so the list always reflects
				// the splines currently in the scene.
				_labelVes.MenuOpening += delegate(object sender, MenuArgs args) {
					args.ToolStripItems.Clear();
					args.ToolStripItems.AddRange(GetMenuItemsForVesselLabels().ToArray());
				};

				if (cam.SplineCurve == null) {
					_labelVes.Text = "None";
				}
				else {
					_labelVes.Text = cam.SplineCurve.Text;
				}

				var labelX = Width / 3 - _labelVes.Size.Width;
				if (this.FixedView == Meltavex.PACS.Graphics.FixedView.CurvedMPR) {
					var halfWidth = Width / 2;
					var widthDelta = (int)((float)_labelVes.Size.Width * 1.2f);
					labelX = halfWidth - widthDelta;
				}
				_labelVes.Location = new Point(labelX > 0 ? labelX : 0, 0);
			}
		}

		/// <summary>
		/// Passes the lying position derived from the first loader's first stack to the endoscopic
		/// camera. The label is placed 20 px down and 1.5 of its own widths left of the vessel name
		/// label, clamped at 0.
		/// </summary>
		void SetupVesselDistanceLabel() {
			if (Camera is CameraEndoscopic) {
				var pixelOrientation = Scene.ImageLoaders[0].Stacks[0].PixelOrientation;
				(Camera as CameraEndoscopic).patientPosition = Meltavex.PACS.Graphics.Drawing.Orientation.PatientPositionExtensions.ToLyingPosition(pixelOrientation.PatientPosition);
				
				_vesselDistanceLabel = new Label2D(GraphicsProvider);
				_vesselDistanceLabel.ForeColor = Color.Yellow;
				_vesselDistanceLabel.AutoSize = true;
				_vesselDistanceLabel.Font = new System.Drawing.Font(FontFamily.GenericSansSerif, 15);
				_vesselDistanceLabel.Anchor = AnchorStyles.Top;
				_vesselDistanceLabel.Text = "";
				var labelX = _labelVes.Location.X - (int)(_vesselDistanceLabel.Size.Width * 1.5f);
				_vesselDistanceLabel.Location = new Point(labelX > 0 ? labelX : 0, 20);
				(Camera as CameraEndoscopic).ContainerDistanceLabel = _vesselDistanceLabel;
				this.Controls.Add(_vesselDistanceLabel);
				TrackDisposable(_vesselDistanceLabel);
			}

		}
		#endregion Setup
 
		/// <summary>
		/// Builds one menu item for each spline that is present, visible to cameras and named. The
		/// camera's current spline is checked. Clicking an item assigns the spline stored in Tag to
		/// the camera and refreshes the view.
		/// </summary>
		private List<ToolStripItem> GetMenuItemsForVesselLabels() {
			var vessels = this.Scene.GetAllDecendantsOfType<ISplineModel>();
			var camVessel = Camera as ICameraCurve;
			var items = new List<ToolStripItem>();
			foreach (var vessel in vessels) {
				if(vessel == null || vessel.HideFromCamera || vessel.Text == null) continue;
				var item = new ToolStripMenuItem(vessel.Text);
				item.Tag = vessel;
				item.Checked = (camVessel.SplineCurve == vessel);
				item.Click += delegate {
					if (camVessel != null) {
						camVessel.SplineCurve = item.Tag as ISplineModel;
						Refresh();
					}
				};
				items.Add(item);
			}
			return items;
		}

		/// <summary>
		/// Euclidean and Perspective views get all four labels, except that Panorama hides left and
		/// right. CurvedMPR hides top and bottom. Other views get no labels. SetupLabels runs
		/// before the labels join the drawables.
		/// </summary>
		void SetupOrientation(FixedView fixedView) {
			bool makeLabels = false;
			if((fixedView & FixedView.GroupEuclidean) != 0 || (fixedView & FixedView.GroupPerspective) != 0) {
				_orientationLabels = new OrientationLabels(_scene.GraphicsProvider, this);
				makeLabels = true;

				if(fixedView == FixedView.Panorama) {
					_orientationLabels.PanoramaMode = true;
					
					// Turn off the left and right labels
					_orientationLabels[OrientationLabels.Position.Left] = false;
					_orientationLabels[OrientationLabels.Position.Right] = false;
				}
			}
			else if(fixedView == FixedView.CurvedMPR) {
				_orientationLabels = new OrientationLabels(_scene.GraphicsProvider, this);

				// Turn off the top and bottom labels
				_orientationLabels[OrientationLabels.Position.Top] = false;
				_orientationLabels[OrientationLabels.Position.Bottom] = false;
				makeLabels = true;
			}

			if(makeLabels) {
				_orientationLabels.SetupLabels();
				this._drawables.Add(_orientationLabels);
			}
		}
		
		#region Input
		/// <summary>
		/// A right click opens the context menu. Other buttons are ignored here.
		/// </summary>
		public override void ProcessMouseClick(MouseDrawingArgs e) {
			if(e.Button == System.Windows.Forms.MouseButtons.Right) {
				ShowContextMenu();
			}
		}

		public override void ProcessMouseDrag(MouseDrawingArgs e) {
			this.ProcessMouseDrag2(e.ScreenOffset, e.Button);
		}
		
		/// <summary>
		/// ChangeSignal events are suspended for the whole drag step and resumed in finally. This
		/// also covers the early return and any exception, which is logged rather than rethrown.
		/// </summary>
		void ProcessMouseDrag2(Point offset, MouseButtons buttons)
		{
			try
			{
				ChangeSignal.SuspendEvents();

				// A zero offset means the drag has stopped moving, so the current operation is
				// cleared without applying anything.
				if (offset == Point.Empty) {
					_currentMovingOperation = MovingOperation.None;
					return;
				}
				// Applies only when the left button is down together with a modifier. Each
				// modifier combination becomes a virtual button set, so Ctrl+left drag is treated
				// as XButton1. Combinations not listed keep the original buttons.
				if (!(Control.MouseButtons != MouseButtons.Left || Control.ModifierKeys == Keys.None)) {
					if (Control.ModifierKeys == Keys.Control) {
						buttons = MouseButtons.XButton1;
					}	else if (Control.ModifierKeys == Keys.Alt) {
						buttons = MouseButtons.Right;
					}	else if (Control.ModifierKeys == Keys.Shift) {
						buttons = MouseButtons.Middle;
					}	else if (Control.ModifierKeys == (Keys.Control | Keys.Alt)) {
						buttons = MouseButtons.Left | MouseButtons.Right;
					}	else if (Control.ModifierKeys == (Keys.Shift | Keys.Control)) {
						buttons = MouseButtons.Left | MouseButtons.Middle;
					}	else if (Control.ModifierKeys == (Keys.Shift | Keys.Alt)) {
						buttons = MouseButtons.Right | MouseButtons.Middle;
					}	else if (Control.ModifierKeys == (Keys.Shift | Keys.Control | Keys.Alt)) {
						buttons = MouseButtons.XButton2;
					}
				}
				float amount;
				// ControlSettings is asked twice, first with true and then with false, so one drag
				// step can apply two operations. The second one applied becomes
				// _currentMovingOperation.
				MovingOperation op1 = ControlSettings.InterpretMouseEvent(buttons, offset, true, out amount);
				if (amount != 0f && op1 != MovingOperation.None)
				{
					this._currentMovingOperation = op1;
					InterpretMovingOperation(op1, amount);
				}
				float amount2;
				MovingOperation op2 = ControlSettings.InterpretMouseEvent(buttons, offset, false, out amount2);
				if (amount2 != 0f && op2 != MovingOperation.None)
				{
					this._currentMovingOperation = op2;
					InterpretMovingOperation(op2, amount2);
				}
			}
			catch (Exception ex)
			{
				GraphicsLogging.LogError(ex);
			}
			finally
			{
				ChangeSignal.ResumeEvents();
			}
		}
		
		/// <summary>
		/// Drags are processed only in the None and PointCrossLocalize left-click modes. In every
		/// other mode the left button belongs to annotations, and drags are ignored here.
		/// </summary>
		protected virtual void MouseFilter_MouseDrag(object sender, MouseEventArgs e) {
			// Ignore mouse events when the left mouse button is down, since it's used for annotations
			if (Scene.AnnotationSettings.LeftClickMode == LeftClickMode.None) {
				ProcessMouseDrag2(_mouseFilter.ComputeOffset(e.Location), e.Button);
			} else if (Scene.AnnotationSettings.LeftClickMode == LeftClickMode.PointCrossLocalize) {
				ProcessMouseDrag2(_mouseFilter.ComputeOffset(e.Location), e.Button);
			}
		}

		/// <summary>
		/// Refreshes if a crosshair was being drawn, if this is a volume view, or if a
		/// high-resolution redraw is pending. ShouldDrawCrosshair is read before the operation is
		/// cleared, and the refresh comes after, so the redraw is not fast and shows no crosshair.
		/// </summary>
		void MouseFilter_MouseDragEnd(object sender, MouseEventArgs e) {
			try
			{
				bool ShouldRefresh = false;

				if (ShouldDrawCrosshair) ShouldRefresh = true;
				if ((this.FixedView & FixedView.GroupVolume) != 0) ShouldRefresh = true;

				if (_needHiresSurfaceChanged) {
					_needHiresSurfaceChanged = false;
					SurfaceChanged = true;
					ShouldRefresh = true;
				}

				_currentMovingOperation = MovingOperation.None;

				// Special case for setting a point of interest when in PointCrossLocalization mode.
				if(Scene.AnnotationSettings.LeftClickMode == LeftClickMode.PointCrossLocalize && e.Button == MouseButtons.Left) {
					SetPointCrossLocalizePosition(e);
					Scene.ChangeSignal.Fire(this, true); // Updates the other crosshairs
				}

				if (ShouldRefresh) {
					this.Refresh();
				}
			}
			catch(Exception ex)
			{
				GraphicsLogging.LogError(ex);
			}
		}

		protected virtual void MouseFilter_MouseDoubleClick(object sender, MouseEventArgs e) {
			this.MaximizeAndRestoreView();
		}

		/// <summary>
		/// Toggles between the maximized and normal layouts with change events suspended. Errors
		/// are logged and not rethrown.
		/// </summary>
		public void MaximizeAndRestoreView ()
		{
			try
			{
				ChangeSignal.SuspendEvents();

				if(!this._isMaximized)
					MaximizeViewWindow();
				else
					RestoreViewWindow();
			}
			catch(Exception ex)
			{
				GraphicsLogging.LogError(ex);
			}
			finally 
			{
				ChangeSignal.ResumeEvents();
			}
		}

		/// <summary>
		/// Does nothing if the container is already maximized.
		/// </summary>
		public void MaximizeView ()
		{
			try
			{
				ChangeSignal.SuspendEvents();

				if(!this._isMaximized)
					MaximizeViewWindow();
			}
			catch(Exception ex)
			{
				GraphicsLogging.LogError(ex);
			}
			finally 
			{
				ChangeSignal.ResumeEvents();
			}
		}

		/// <summary>
		/// Does nothing unless the container is maximized.
		/// </summary>
		public void RestoreView ()
		{
			try
			{
				ChangeSignal.SuspendEvents();

				if(_isMaximized)
					RestoreViewWindow();
			}
			catch(Exception ex)
			{
				GraphicsLogging.LogError(ex);
			}
			finally 
			{
				ChangeSignal.ResumeEvents();
			}
		}

		/// <summary>
		/// Walks up the parent chain to the nearest LayoutPanel, reparents the container into it
		/// and brings it to the front. If there is no such ancestor, only the flag changes and the
		/// parent stays the same.
		/// </summary>
		private void MaximizeViewWindow() {
			_isMaximized = true;

			Control parentPanel = this;
			while(parentPanel != null && !(parentPanel is LayoutPanel)) 
				parentPanel = parentPanel.Parent;
    
			if(parentPanel != null) {
				_lastsize = this.Size;

				_savedParentControl = this.Parent;
				this.Parent = parentPanel;
				this.BringToFront();
			}
		}

		/// <summary>
		/// Records the current size in _lastsize before moving back to the saved parent, if one was
		/// kept.
		/// </summary>
		private void RestoreViewWindow() {
			_isMaximized = false;
			
			_lastsize = this.Size;

			if(_savedParentControl != null) {
				this.Parent = _savedParentControl;
			}
		}
  
		/// <summary>
		/// Unlike RestoreView, this has no catch, so an exception from RestoreViewWindow reaches
		/// the caller after events are resumed.
		/// </summary>
		public void Unmaximize() {
			if(this._isMaximized) {
				try
				{
					ChangeSignal.SuspendEvents();
					RestoreViewWindow();
				}
				finally {
					ChangeSignal.ResumeEvents();
				}
			}
		}

		/// <summary>
		/// Reads settings through GetCurrentVolumeSettings for this view rather than through the
		/// active layer. Window, level, time and blend change those settings, light operations move
		/// the camera's light direction, and everything else goes to the camera.
		/// </summary>
		protected virtual void InterpretMovingOperation(MovingOperation op, float delta) {
			VolumeSettings vs = this.Scene.GetCurrentVolumeSettings(this.FixedView);
			if(op == MovingOperation.Window) {
				float w1 = vs.Window;// No need to round.  Round will happen on ToPixelValueTransformFactory.MinWindow() AND use of GetImageValue().ConvertWindow(w2);;
				vs.Window = this.GetNewWindow(delta, w1);
				_scene.ChangeSignal.Fire(this, true);
				vs.ChangeSignal.Fire(this, true);
			}
			else if(op == MovingOperation.Level) {
				// No need to round.  Level is about 0 across the PixelValueRange.  Round will happen on window_level_transform_factory.prepare_transform().
				vs.Level = this.GetNewLevel(delta, vs.Window, vs.Level);
				vs.ChangeSignal.Fire(this, true);
				_scene.ChangeSignal.Fire(this, true);
			}
			else if(op == MovingOperation.LightLatitude) {
				// Latitude adds the delta to the Y component of the light direction, and longitude
				// adds it to X.
				Camera.LightDirection = new Vector3(Camera.LightDirection.X, Camera.LightDirection.Y + delta, Camera.LightDirection.Z);
				_scene.ChangeSignal.Fire(this, true);
			}
			else if(op == MovingOperation.LightLongitude) {
				Camera.LightDirection = new Vector3(Camera.LightDirection.X + delta, Camera.LightDirection.Y, Camera.LightDirection.Z);
				_scene.ChangeSignal.Fire(this, true);
            }
            else if (op == MovingOperation.Time)
            {
                // With zero or one trigger time, a time drag changes nothing and fires no signal.
                if (Scene.TriggerTimes.Count > 1)
                {

                    vs.TriggerTimeCurrentIdx += delta;

                    // Wraps the index into the range from 0 to Count. For example, with 5 trigger
                    // times, 4 + 2 = 6 becomes 1, and 0 − 1 becomes 4.
                    while (vs.TriggerTimeCurrentIdx < 0)
                    {
                        vs.TriggerTimeCurrentIdx += Scene.TriggerTimes.Count;
                    }
                    while (vs.TriggerTimeCurrentIdx >= Scene.TriggerTimes.Count)
                    {
                        vs.TriggerTimeCurrentIdx -= Scene.TriggerTimes.Count;
                    }

                    _scene.ChangeSignal.Fire(this, true);
                }
            }
            else if (op == MovingOperation.Blend0)
            {
                // Blend0 adjusts the blend factor of the first image loader's settings and clamps
                // it to [0, 1]. For example, 0.9 + 0.3 becomes 1. Blend1 does the same for the
                // second loader.
                float blend = this.Scene.GetVolumeSettingsByGuidAndFixedView(Scene.ImageLoaders[0].PresentationId, this.FixedView).BlendFactor;
                blend += delta;
                if (blend < 0) blend = 0;
                else if (blend > 1) blend = 1;
                this.Scene.GetVolumeSettingsByGuidAndFixedView(Scene.ImageLoaders[0].PresentationId, this.FixedView).BlendFactor = blend;
                _scene.ChangeSignal.Fire(this, true);
            }
            else if (op == MovingOperation.Blend1)
            {
                float blend = this.Scene.GetVolumeSettingsByGuidAndFixedView(Scene.ImageLoaders[1].PresentationId, this.FixedView).BlendFactor;
                blend += delta;
                if (blend < 0) blend = 0;
                else if (blend > 1) blend = 1;
                this.Scene.GetVolumeSettingsByGuidAndFixedView(Scene.ImageLoaders[1].PresentationId, this.FixedView).BlendFactor = blend;
                _scene.ChangeSignal.Fire(this, true);
            }
			else {
				// Only camera operations are recorded into MouseOps when saving is enabled.
				Camera.AddMovingOperation(op, delta, this);
				if(ShouldSaveMouseOperation) {
					MouseOps.Add(new MouseCaptureOperation() {
						MovingOp = op,
						Delta = delta
					});
				}
			}
			// Every branch ends by marking the surface changed, which also sets
			// _needHiresSurfaceChanged.
			SurfaceChanged = true;
		}

		protected override void OnMouseClick(MouseEventArgs e) {
			try
			{
				base.OnMouseClick(e);

				// The context menu is suppressed whenever the mouse filter has set
				// CancelContextMenu.
				if(e.Button == MouseButtons.Right && !_mouseFilter.CancelContextMenu) {
					ShowContextMenu();
				}
			}
			catch(Exception ex)
			{
				GraphicsLogging.LogError(ex);
			}
		}

		/// <summary>
		/// Builds the menu once, binds its commands with this container as the root, and tracks it
		/// for disposal. Later calls only show it at the cursor.
		/// </summary>
		protected virtual void ShowContextMenu() {
			if(_contextMenu == null) {
				_contextMenu = new ContextMenuStrip();
				TrackDisposable(_contextMenu);
				CommandBinder.BindAndPopulate(new CommandContext() { Root = this }, _contextMenu);
			}
			_contextMenu.Show(Cursor.Position);
		}

		/// <summary>
		/// The wheel is handled the same way in every left-click mode. ControlSettings maps it to
		/// an operation and a normalized delta, which go straight to the camera and are not
		/// recorded in MouseOps.
		/// </summary>
		protected override void OnMouseWheel(MouseEventArgs e) {
			try
			{
				base.OnMouseWheel(e);

				// normalize
				float delta;
				MovingOperation mo = this.ControlSettings.InterperateMouseWheel(e.Delta, out delta);

				// processs it
				Camera.AddMovingOperation(mo, delta, this);
				SurfaceChanged = true;
			}
			catch(Exception ex)
			{
				GraphicsLogging.LogError(ex);
			}
		}

		/// <summary>
		/// A single left click in PointCrossLocalize mode places the point and fires the scene
		/// signal with false, whereas the drag end fires it with true.
		/// </summary>
		protected void MouseFilter_MouseClick(object sender, MouseEventArgs e) {
			try
			{
				if(Scene.AnnotationSettings.LeftClickMode == LeftClickMode.PointCrossLocalize) {
					if (e.Button == MouseButtons.Left) {
						SetPointCrossLocalizePosition(e);
						Scene.ChangeSignal.Fire(this, false);
					}
				}
			}
			catch(Exception ex)
			{
				GraphicsLogging.LogError(ex);
			}
		}
  
		private void SetPointCrossLocalizePosition(MouseEventArgs e) {
			Vector3 position;
			if(!TryFindMouseCoordinatesInWorld(e, out position)) { return; }

			if(BoundingBox.Contains(Scene.WorldBoundingBox.Value, position) != ContainmentType.Disjoint)
				return;

			// The scene keeps one PointCrossLocalizeModel: it is created on first use and moved
			// afterwards.
			var pointCross = Scene.GetFirstDecendantOfType<PointCrossLocalizeModel>();
			if (pointCross == null) {
				pointCross = new PointCrossLocalizeModel(position);
				Scene.Children.Add(pointCross);
			}
			else {
				pointCross.MouseWorld = position;
			}
            
            // move the camera around a bit as well.
			foreach (var cameraModel in Scene.GetAllDecendantsOfType<CameraModel>())
			{
				// Every other camera in an orthogonal MPR view shifts its image plane through the
				// chosen point.
				if (cameraModel == Camera) continue;

				if ((cameraModel.FixedView & FixedView.GroupMprOrtho) != 0)
					cameraModel.ShiftImagePlane(position);
			}
		}

		// Animations
		public void ShowCaptureAnimation () {
			// Centered popup that appears at once, holds for 100 ms and fades out over 400 ms.
			FadeInFadeOut capturePopup = new FadeInFadeOut();
			capturePopup.Image = Resources.Bitmaps.GetBitmap("SaveImageGraphic.png");
			capturePopup.Location = new Point(this.Width / 2 - capturePopup.Size.Width / 2, this.Height / 2 - capturePopup.Size.Height / 2);
			capturePopup.FadeInMilliseconds = 0;
			capturePopup.DurationMilliseconds = 100;
			capturePopup.FadeOutMilliseconds = 400;

			this.Controls.Add(capturePopup);
			capturePopup.BringToFront();
		}

		public void ShowFlashingCaptureAnimation () {
			// Horizontally centered popup, placed one popup height from the top, that fades in and
			// out over a second each.
			FlashingControl capturePopup = new FlashingControl();
			capturePopup.Image = Resources.Bitmaps.GetBitmap("SaveImageGraphic.png");
			capturePopup.Location = new Point(this.Width / 2 - capturePopup.Size.Width / 2, capturePopup.Size.Height);
			capturePopup.FadeInMilliseconds = 1000;
			capturePopup.DurationMilliseconds = 2000;
			capturePopup.FadeOutMilliseconds = 1000;

			this.Controls.Add(capturePopup);
			capturePopup.BringToFront();
		}

		/// <summary>
		/// Sets ShouldStop on each flashing popup. The popups themselves are not removed here.
		/// </summary>
		public void StopFlashingCaptureAnimation() {
			foreach(var c in this.Controls) {
				if(c is FlashingControl) {
					(c as FlashingControl).ShouldStop = true;
				}
			}
		}

		#endregion Input
  
		#region General
		/// <summary>
		/// Moves the camera's backward image ray back by the box diagonal, so that it starts
		/// outside the box. It then returns the point where that ray first meets the box.
		/// </summary>
		public Vector3 GetFrontExtent()
		{
			var bbox = this.BoundingBox;
			var worldSize = bbox.Maximum - bbox.Minimum;

			// Pad the ray back to the back of the box
			var ray = (this.Camera as CameraModel).ImageBackwardRay;
			ray.Position = ray.Position - ray.Direction * worldSize.Length;
			float distance;
			BoundingBox.Intersects(bbox, ray, out distance);
			return ray.Position + ray.Direction * distance;
		}

		/// <summary>
		/// Same construction as GetFrontExtent, using the camera's forward image ray.
		/// </summary>
		public Vector3 GetBackExtent()
		{
			var bbox = this.BoundingBox;
			var worldSize = bbox.Maximum - bbox.Minimum;

			// Pad the ray back to the back of the box
			var ray = (this.Camera as CameraModel).ImageForwardRay;
			ray.Position = ray.Position - ray.Direction * worldSize.Length;
			float distance;
			BoundingBox.Intersects(bbox, ray, out distance);
			return ray.Position + ray.Direction * distance;
		}

		/// <summary>
		/// True only for planar slab views while a zoom, roll, horizontal or vertical move is in
		/// progress.
		/// </summary>
		bool ShouldDrawCrosshair {
			get {
				if((this.FixedView & FixedView.GroupPlanerSlab) == 0) { return false; }
				
				switch(_currentMovingOperation) {
					case MovingOperation.Zoom:
					case MovingOperation.Roll:
					case MovingOperation.Horizontal:
					case MovingOperation.Vertical:
						return true;
				}
				return false;
			}
		}

		/// <summary>
		/// Label text is refreshed on each render, and the crosshair is drawn before base rendering
		/// ends.
		/// </summary>
		protected override void OnRenderEnd(IRenderer renderer) {
			if (_orientationLabels != null) _orientationLabels.UpdateLabelText();
			DrawCrosshair(renderer);
			base.OnRenderEnd(renderer);
		}

		/// <summary>
		/// Draws four segments around the viewport centre, leaving a gap. For an 800×600 viewport,
		/// rad is 60 and notch is 20, so the vertical segments run from y 220 to 280 and from 320
		/// to 380 at x 400. The orthographic projection has top 0, so vertices are in pixel
		/// coordinates.
		/// </summary>
		void DrawCrosshair(IRenderer renderer) {
			if(ShouldDrawCrosshair && 
				((Scene.AnnotationSettings.DrawTypes & DrawType.Tool) != 0)) {
				using(var squiggles = this.GraphicsProvider.CreateVertexList3D(DrawingType.LineList)) {
					int width = renderer.Viewport.Width;
					int height = renderer.Viewport.Height;

					int rad = Math.Min(width, height) / 10;
					int notch = rad / 3;
					int ctrx = width / 2;
					int ctry = height / 2;

					var p = new SimpleParams();
					p.Renderer.WorldTransform = Matrix.Identity;
					p.Renderer.ViewTransform = Matrix.Identity;
					p.Renderer.ProjectionTransform = Matrix.OrthoOffCenterRH(0.0f, (float)width, (float)height, 0.0f, 0.0f, 1.0f);
					p.Color = PixelValue.Green;

					squiggles.AddVertex(new Vector3((float)ctrx, (float)(ctry - notch - rad), 0.0f));
					squiggles.AddVertex(new Vector3((float)ctrx, (float)(ctry - notch), 0.0f));
					squiggles.AddVertex(new Vector3((float)ctrx, (float)(ctry + notch + rad), 0.0f));
					squiggles.AddVertex(new Vector3((float)ctrx, (float)(ctry + notch), 0.0f));
					squiggles.AddVertex(new Vector3((float)(ctrx - notch - rad), (float)ctry, 0.0f));
					squiggles.AddVertex(new Vector3((float)(ctrx - notch), (float)ctry, 0.0f));
					squiggles.AddVertex(new Vector3((float)(ctrx + notch + rad), (float)ctry, 0.0f));
					squiggles.AddVertex(new Vector3((float)(ctrx + notch), (float)ctry, 0.0f));

					p.Vertices3D = squiggles;

					renderer.Draw(p);
				}
			}
		}

		/// <summary>
		/// Draws a red border inset by 4 px and the FixedView name, centred in yellow.
		/// </summary>
		protected override void OnPaintGDI(PaintEventArgs e) {
			e.Graphics.DrawRectangle(new Pen(Color.Red), 4, 4, this.Width - 8, this.Height - 8);
			var txt = this.FixedView.ToString();
			var txtSize = e.Graphics.MeasureString(txt, Font);
			e.Graphics.DrawString(txt, this.Font, Brushes.Yellow, (this.Width - txtSize.Width)/2, (this.Height - txtSize.Height)/2);
		}
		#endregion General

		/// <summary>
		/// Without smart window/level or a histogram, the delta is simply added, and a negative
		/// result becomes 1e-5. In smart mode the step is scaled by the window's share of the
		/// histogram range, clamped to [0.045, 1]. For example, range 4000 and window 400 give 0.1,
		/// so a delta of 50 yields 405.
		/// </summary>
		private float GetNewWindow(float delta, float oldWindow) {
			if (!this.Scene.AnnotationSettings.ShouldUseSmartWL || this.Scene._histogram == null) {
				//  Window must be open. i.e. > 0.  Otherwise we end up a path of correction annimation that depends on outside events to finish, like Mouse-over events.
				return (oldWindow + delta < 0) ? .000010f : oldWindow + delta;
			}

			//  Smart window.  Adjusted for entire image histogram.
			float newWindow = oldWindow;
			//  Calculate range.
			float range = this.Scene._histogram.Stats.Max - this.Scene._histogram.Stats.Min;

			float percentRange = oldWindow / range;
			if (percentRange < 0.045f) percentRange = 0.045f;
			else if (percentRange > 1.0f) percentRange = 1.0f;

			if (oldWindow + (delta * percentRange) < 0) {
				newWindow = 1e-5f;
			} else if (oldWindow > range * 2) {	//  Catch dead zone @ half-way rightmount.
                newWindow = range - delta; // - instead of + is needed so that the scroll wheel stays in same direction.
			} else if (oldWindow + delta < range * 2) { //  Catch too far in dead zone @ half-way rightmount.
				newWindow = newWindow + delta * percentRange;
			}
			return newWindow;
		}

		/// <summary>
		/// Without smart mode the delta is added directly. In smart mode the step is scaled by
		/// (window + 0.1) / (fraction of pixels in window + 0.1). For example, window 400 and
		/// fraction 0.5 give about 666.8 per unit of delta.
		/// </summary>
		private float GetNewLevel(float delta, float window, float oldLevel) {
			float newLevel = oldLevel;

			//  Level of 0 is straight forward,  no need for smart level.  min_output and max_output are calibrated wrt 0.
			if (!this.Scene.AnnotationSettings.ShouldUseSmartWL || this.Scene._histogram == null) {
				return oldLevel + delta;
			}

			//  Smart level.  Adjusted for WL of image loaded in viewbox.
			float fractionImageFull = this.Scene._histogram.FractionPixelsInWindow(oldLevel - window/2, oldLevel + window/2);

			//  Epsilon to keep the denominator/enumerator positive.
			float epsilon = 0.1f;

			//  Standard inverse proportion percent: window/(image pixels in window)
			//  Extra epsilon is there to ensure SOME delta movement in empty image is detected as larger 
			//    than SOME delta movement in filled image, where the pixel count is large.
			float scaleFactor = (window + epsilon)/(fractionImageFull + epsilon);
			newLevel += delta * scaleFactor;

			// Bound so Level never goes so far to darkness from seeing window at all.
			float levelMax = this.Scene._histogram.Stats.Max + window / 2;
			float levelMin = this.Scene._histogram.Stats.Min - window / 2;
			if (newLevel > levelMax) newLevel = levelMax;
			if (newLevel < levelMin) newLevel = levelMin;

			return newLevel;
		}

		/// <summary>
		/// A color map adds Colorize. Lighting flags are added only with BlendFactor blending. Each
		/// known filter adds its own flag, while linear and other filters add nothing. Visible
		/// clipping planes add ClippingPlanes.
		/// </summary>
		public EffectTechnique3D GetDrawingEffectTechnique() {
			EffectTechnique3D flags = EffectTechnique3D.None;
			var vs = this.Scene.GetCurrentVolumeSettings(this.FixedView);

			if(this.GetColorMap() != null) { flags |= EffectTechnique3D.Colorize; }
		
			if(vs.BlendingTechnique == BlendingTechnique.BlendFactor) {
				switch(this.ViewSettings.LightingTechnique) {
					case LightingTechnique.Sample3:
						flags |= EffectTechnique3D.Sample3Lighting;
						break;
					case LightingTechnique.Sample6:
						flags |= EffectTechnique3D.Sample6Lighting;
						break;
					case LightingTechnique.Sample24:
						flags |= EffectTechnique3D.Sample24Lighting;
						break;
				}
			}
		
			switch(this.ViewSettings.FilteringTechnique) {
				case FilteringTechnique.BSpline:
					flags |= EffectTechnique3D.BSplineFilter;
					break;
				case FilteringTechnique.Bell:
					flags |= EffectTechnique3D.BellFilter;
					break;
				case FilteringTechnique.Tent:
					flags |= EffectTechnique3D.TentFilter;
					break;
				case FilteringTechnique.Parameterized:
					flags |= EffectTechnique3D.ParameterizedFilter;
					break;
			}
		
			if(Scene.AnnotationSettings.ClippingPlaneVisible) {
				flags |= EffectTechnique3D.ClippingPlanes;
            }

			return flags;
		}

		public ColorMap GetColorMap() {
			var vs = this.Scene.GetCurrentVolumeSettings(this.FixedView);
			// The FusionContainer3D subclass uses the fusion color map instead of the normal one.
			return this is FusionContainer3D ? vs.FusionColorMap : vs.ColorMap;
		}
		#region Rendering Speed

		/// <summary>
		/// Caching is on when forced, with Max blending, or for any volume view. The setter changes
		/// only the forced flag.
		/// </summary>
		public override bool DoSurfaceCaching  {
			get	{
				return _forceSurfaceCaching || Scene.GetCurrentVolumeSettings(this.FixedView).BlendingTechnique == BlendingTechnique.Max
					 || (this.FixedView & FixedView.GroupVolume) != 0;
			}
			set { _forceSurfaceCaching = value; }
		}


		public override bool HiQualitySurface {
			get	{
				// Max blending always requests a high-quality surface, on top of the base setting.
				return base.HiQualitySurface || (Scene != null && Scene.GetCurrentVolumeSettings(this.FixedView).BlendingTechnique == BlendingTechnique.Max);
			}
			set { base.HiQualitySurface = value; }
		}
		
		/// <summary>
		/// Planar slab views map the pixel directly onto the drawing plane and always succeed.
		/// Volume views cast a ray into the volume and fail on a miss. All other views fail and
		/// return Vector3.Zero.
		/// </summary>
		protected bool TryFindMouseCoordinatesInWorld(MouseEventArgs e, out Vector3 mouseWorld) {
			mouseWorld = Vector3.Zero;
			bool success = true;
			if((this.FixedView & FixedView.GroupPlanerSlab) != 0) {
				mouseWorld = this.TransformContainerToWorld(e.X, e.Y);
				success = true;
			}
			else if((this.FixedView & FixedView.GroupVolume) != 0) {
				Ray ray = this.UnprojectRay(e.X, e.Y);
				PixelValue sampleValue;
				if (!this.RayCast(ray, out mouseWorld, out sampleValue))
				{
					success = false;
				}
			}
			else {
				success = false;
			}
			return success;
		}
		#endregion Rendering Speed
		
		#region Capture
		public string CaptureDescription
		{
			get
			{
				return this._captureDescription;
			}
			set
			{
				this._captureDescription = value;
			}
		}
		
		protected PixelOrientation GetCurrentOrientation() {
			// Maps the container pixels (0,0), (1,0) and (0,1) onto the drawing plane. The
			// differences give one-pixel step vectors: their lengths become the spacings, their
			// directions the row and column axes, and their cross product the slice normal.
			var position = TransformContainerToWorld(0, 0, DefaultDrawingPlane);
			var offset = TransformContainerToWorld(1, 0, DefaultDrawingPlane) - position;
			var colAxis = TransformContainerToWorld(0, 1, DefaultDrawingPlane) - position;

			var orientation = new PixelOrientation() {
				SliceThickness = this.ViewSettings.Thickness,
				ImagePosition = new Vector3(position.X, position.Y, position.Z),
				ColSpacing = offset.Length,
				RowSpacing = colAxis.Length,
				ImageOrientationX = Vector3.Normalize(offset),
				ImageOrientationY = Vector3.Normalize(colAxis),
				ImageOrientationZ = Vector3.Normalize(Vector3.Cross(offset, colAxis))
			};
			return orientation;
		}
		
		public override void OnDrawingCaptured(PixelSourceArgs e) {
			base.OnDrawingCaptured(e);
			
			byte[] resultBytes = null;
			string currentGuid = this.Scene.CurrentSeriesID;

			// Only the loader whose PresentationId equals the current series id is used. If
			// CreateDicomImage throws, the loop stops with no bytes, so no capture event is
			// raised.
			foreach(var loader in Scene.ImageLoaders) {
				
				if(loader.PresentationId != currentGuid) continue;
				try {
					resultBytes = loader.CreateDicomImage(e.PixelSource, 
							GetCurrentOrientation(), 
							GetCaptureDescription(e),
							e.IsSeriesCapture,
							e.ShouldAddNewSeries,
							false /*Flip on X*/);
					break;
				} catch {
					break;
				}
			}
			if(resultBytes != null) { OnImageCaptured(new ImageCapturedArgs(resultBytes)); }
		}

		/// <summary>
		/// A non-empty description in the args wins over the container's own CaptureDescription.
		/// </summary>
		private string GetCaptureDescription(PixelSourceArgs args) {
				//  If assigned in args, then assigned.  If not assigned, then is viewport's Type.
				string captureDescription = this.CaptureDescription;
				if (!String.IsNullOrEmpty(args.CaptureDescription)) {
					captureDescription = args.CaptureDescription;
				}
				return captureDescription;
		}
		#endregion Capture

		#region GPU Analysis
		/// <summary>
		/// Strips out the containers that are not on the current timestep and sums up the estimated number of pixels
		/// drawn.
		/// </summary>
		public ulong GetTotalPixelsDrawn() {
			// With no models, or none active for this container, the total is 0.
			ulong pixDrawn = 0;
			
			foreach (Image3DModel model in this.Scene.GetAllDecendantsOfType<Image3DModel>()) {
				if(!model.IsMyTriggerTimeActive(this)) { continue; }
				pixDrawn += model.GetPixelsDrawn(this);
			}
			
			return pixDrawn;
		}
		
		public ulong GetTotalPixelsRendered() {
			// Applies only to the full 3D view and returns 0 for all others. It multiplies the
			// volume, or the clipping box when there is one, by the cube of screen pixels per
			// world unit. For example, a 1,000,000 volume at 1.5 px per unit gives 3,375,000.
			ulong pixRendered = 0;

			if(this.FixedView == FixedView.ThreeD) {
				BoundingBox? box = this.BoundingBox;
				var sceneModel = Scene;
				if(sceneModel != null && box.HasValue) {
					var clipList = sceneModel.ClippingPlaneList;
					var volumeDim = this.WorldToScreenPixelSize(1f);
					if (clipList != null) {
						var bb = clipList.GetClippingBox();
						pixRendered = (ulong)(bb.Volume * (volumeDim * volumeDim * volumeDim));
					}
					else {
						pixRendered = (ulong)(box.Value.Volume * volumeDim * volumeDim * volumeDim);
					}
				}
			}
			
			return pixRendered;
		}

		/// <summary>
		/// Figures out if our drawing process was too slow and enables GPU dependent effects as needed.
		/// Returns true if the rendering time was okay.
		/// </summary>
		public override bool RenderingTimeOK() {
			// The check runs only when the debugging setting is on and the view is a volume view,
			// otherwise it reports OK. A fill-rate estimate below 1 also counts as OK. Lighting or
			// advanced filtering is handled by reducing effects, and otherwise by changing plane
			// spacing. Both paths change settings as a side effect.
			var flags = GetDrawingEffectTechnique();
			bool okay = true;

			if(Settings.Debugging.ShouldCheckRenderingTime && ((this.FixedView & FixedView.GroupVolume) != 0)) {
				var maxPixels = GraphicsRuntime.GetTotalPixelsEstimation(flags);
				if(maxPixels < 1) {
					Trace.WriteLine("Invalid Fillrate result: " + maxPixels);
					return true;
				}
				var pixDrawn = GetTotalPixelsDrawn();
				
				if((flags & (EffectTechnique3D.GroupLighting | EffectTechnique3D.GroupAdvancedFilter)) != 0) {
					okay = !ShouldAdjustRenderingEffect(flags, maxPixels, pixDrawn);
				}
				else {
					okay = !ShouldAdjustPlaneSpacing(maxPixels, pixDrawn);
				}
			}
			return okay;
		}
		
		/// <summary>
		/// When the drawn pixels reach the estimate, one step is taken per call: advanced filtering
		/// drops to Linear first. Only if no advanced filter is set does lighting drop to Sample3
		/// with Average blending. Returns true when a step was needed.
		/// </summary>
		public bool ShouldAdjustRenderingEffect(EffectTechnique3D flags, ulong maxPixels, ulong pixDrawn) {
			bool tooSlow = false;
			
			if(flags == EffectTechnique3D.None) { return false; }
			if(pixDrawn >= maxPixels) {
				// Disable filtering/lighting
				if((flags & (EffectTechnique3D.GroupAdvancedFilter)) != 0) {
					this.ViewSettings.FilteringTechnique = FilteringTechnique.Linear;
				}
				else if((flags & (EffectTechnique3D.GroupLighting)) != 0) {
					this.ViewSettings.LightingTechnique = LightingTechnique.Sample3;
					this.Scene.GetCurrentVolumeSettings(this.FixedView).BlendingTechnique = BlendingTechnique.Average;
				}
				tooSlow = true;
			}
			return tooSlow;
		}

		/// <summary>
		/// Skipped when the scene fixes plane spacing. Under budget the default spacing is
		/// restored; over budget it is set to twice the default, so 0.5 becomes 1.0. Repeated slow
		/// checks do not compound.
		/// </summary>
		bool ShouldAdjustPlaneSpacing(ulong maxPixels, ulong pixDrawn) {
			bool rendersSlowly = false;
			// Everything is off, just the base
			if(!this.Scene.FixedPlaneSpacing) {
				if(pixDrawn < maxPixels) {
					if(this.ViewSettings.PlaneSpacing != this.ViewSettings.PlaneSpacingDefault) {
						this.ViewSettings.PlaneSpacing = this.ViewSettings.PlaneSpacingDefault;
					}
				}
				else {
					this.ViewSettings.PlaneSpacing = this.ViewSettings.PlaneSpacingDefault*2;
					rendersSlowly = true;
				}
			}
			return rendersSlowly;
		}
		#endregion GPU Analysis
		
		#region Series Capture
		/// <summary>
		/// Creates a container on the same scene with a new camera for the same FixedView and
		/// copies only the active layer. DoInit therefore gives the clone the default view settings
		/// for that view.
		/// </summary>
		public virtual DrawingContainer3D CloneForSeriesCapture() {
			var container = new DrawingContainer3D(this.Scene, CameraModel.CreateCamera(this.FixedView));
			container.ActiveLayer = this.ActiveLayer;
			return container;
		}
		#endregion Series Capture
    }
}
