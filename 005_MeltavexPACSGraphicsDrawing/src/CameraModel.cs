using System;
using System.Collections.ObjectModel;
using Meltavex.PACS.Graphics.Drawing.Models.Camera;

namespace Meltavex.PACS.Graphics.Drawing
{
	/// <summary>
	/// Base of the volume cameras (MPR, 3D, curved MPR, cross curve, endoscopic). The camera's
	/// local frame has X to the right, Y up and Z pointing back out of the screen, so it looks
	/// along local -Z; ToParentTransform places that frame in the world.
	/// </summary>
	public class CameraModel : DrawingModel, ICamera
	{
		private ViewSettings _viewSettings = new ViewSettings();
		private FixedView _fixedView = FixedView.None;
		private Vector3 _lightDirection = -Vector3.UnitZ;

		/// <summary>
		/// Axis the orbital (turntable) yaw turns around, in world coordinates.
		/// </summary>
		public Vector3 _orbitalAxis = Vector3.UnitZ;

		/// <summary>
		/// Camera transforms recorded with their time while CaptureMouseEvents is set.
		/// </summary>
		public ObservableCollection<Tuple<Matrix, DateTime>> MouseOps = new ObservableCollection<Tuple<Matrix, DateTime>>();

		public bool CaptureMouseEvents { get; set; }

		/// <summary>
		/// When set, yaw turns around _orbitalAxis instead of the camera's own up axis.
		/// </summary>
		public bool OrbitalMovement3D { get; set; }

		/// <summary>
		/// Container point the next zoom keeps in place; null zooms about the centre.
		/// </summary>
		public Vector2? CameraZoomFocus { get; set; }

		public CameraModel()
		{
			DrawType = DrawType.None;
			DrawStage = DrawStage.Stage0_None;
		}

		#region Creation

		/// <summary>
		/// A new camera of the class and default settings that the view needs, placed at the
		/// view's initial orientation.
		/// </summary>
		public static CameraModel CreateCamera(FixedView fixedView)
		{
			CameraModel camera;
			switch (fixedView)
			{
				case FixedView.CurvedMPR:
				case FixedView.CurvedMPR_3D:
					camera = new CameraCurvedMPR();
					ViewSettings.SetDefaultCurvedMPRSettings(camera.ViewSettings);
					break;
				case FixedView.CrossCurve:
					camera = new CameraCrossCurve();
					ViewSettings.SetDefaultMprViewSettings(camera.ViewSettings);
					break;
				case FixedView.Endoscopic:
					camera = new CameraEndoscopic();
					ViewSettings.SetDefaultEndoscopicViewSettings(camera.ViewSettings);
					break;
				case FixedView.Panorama:
					camera = new CameraEndoscopic();
					ViewSettings.SetDefaultPanoramaViewSettings(camera.ViewSettings);
					break;
				case FixedView.TwoD:
					camera = new Camera2DImage();
					break;
				case FixedView.ThreeD:
				case FixedView.ThreeDMIP:
				case FixedView.Orientation_3D:
					camera = new CameraModel();
					ViewSettings.SetDefault3DViewSettings(camera.ViewSettings);
					break;
				default:
					camera = new CameraModel();
					ViewSettings.SetDefaultMprViewSettings(camera.ViewSettings);
					break;
			}
			camera.FixedView = fixedView;
			camera.ToParentTransform = GetInitialTransformation(fixedView);
			return camera;
		}

		/// <summary>
		/// The orientation a view starts in, in patient coordinates (x to the patient's left,
		/// y to the back, z to the head): axial seen from the feet, coronal from the front,
		/// sagittal from the patient's left. Rows are the camera's right, up and back axes.
		/// </summary>
		public static Matrix GetInitialTransformation(FixedView fixedView)
		{
			switch (fixedView)
			{
				case FixedView.Axial:
				case FixedView.Oblique:
				case FixedView.CrossCurve:
					return FromAxes(Vector3.UnitX, -Vector3.UnitY, -Vector3.UnitZ);
				case FixedView.Coronal:
				case FixedView.ThreeD:
				case FixedView.ThreeDMIP:
				case FixedView.Orientation_3D:
				case FixedView.CurvedMPR:
				case FixedView.CurvedMPR_3D:
					return FromAxes(Vector3.UnitX, Vector3.UnitZ, -Vector3.UnitY);
				case FixedView.Sagittal:
					return FromAxes(Vector3.UnitY, Vector3.UnitZ, Vector3.UnitX);
				default:
					return Matrix.Identity;
			}
		}

		private static Matrix FromAxes(Vector3 right, Vector3 up, Vector3 back)
		{
			return Matrix.FromFloats(
				right.X, right.Y, right.Z, 0,
				up.X, up.Y, up.Z, 0,
				back.X, back.Y, back.Z, 0,
				0, 0, 0, 1);
		}

		#endregion Creation

		#region ICamera

		public FixedView FixedView
		{
			get { return _fixedView; }
			set { _fixedView = value; }
		}

		public virtual ViewSettings ViewSettings
		{
			get { return _viewSettings; }
			set { _viewSettings = value; }
		}

		public Vector3 CameraPosition
		{
			get
			{
				// The eye sits Distance behind the focus for perspective views; orthographic views
				// look from the focus itself.
				if (_viewSettings.ProjectionType == ProjectionType.Orthographic)
					return WorldCenter - _viewSettings.Distance * CameraForward;
				return WorldCenter;
			}
		}

		public Vector3 CameraFocus
		{
			get
			{
				if (_viewSettings.ProjectionType == ProjectionType.Orthographic)
					return WorldCenter;
				return WorldCenter + _viewSettings.Distance * CameraForward;
			}
		}

		public Vector3 CameraForward
		{
			get { return Vector3.Normalize(Vector3.TransformNormal(-Vector3.UnitZ, ToWorldTransform)); }
		}

		public Vector3 CameraUp
		{
			get { return Vector3.Normalize(Vector3.TransformNormal(Vector3.UnitY, ToWorldTransform)); }
		}

		public Vector3 CameraRight
		{
			get { return Vector3.Cross(CameraForward, CameraUp); }
		}

		public Vector3 LightDirection
		{
			get { return _lightDirection; }
			set { _lightDirection = value; }
		}

		/// <summary>
		/// The plane through the world centre that faces the viewer.
		/// </summary>
		public Plane ImagePlane
		{
			get { return new Plane(WorldCenter, -CameraForward); }
		}

		public float MaxZ
		{
			get { return _viewSettings.Far; }
		}

		public float MinZ
		{
			get { return _viewSettings.Near; }
		}

		/// <summary>
		/// Ray from the world centre along the viewing direction.
		/// </summary>
		public Ray ImageForwardRay
		{
			get { return new Ray(WorldCenter, CameraForward); }
		}

		/// <summary>
		/// Ray from the world centre back toward the viewer.
		/// </summary>
		public Ray ImageBackwardRay
		{
			get { return new Ray(WorldCenter, -CameraForward); }
		}

		public Matrix GetProjectionMatrix(Viewport viewport, float pixelWidthDivHeight)
		{
			if (_viewSettings.ProjectionType == ProjectionType.Perspective)
			{
				float fovWidth, fovHeight;
				_viewSettings.CalculateFovWidthAndHeight(viewport.Width, viewport.Height, out fovWidth, out fovHeight);
				fovHeight /= pixelWidthDivHeight;
				float near = _viewSettings.Near;
				float far = _viewSettings.Far;
				// Right-handed perspective onto the near-plane window, depth mapped to 0..1.
				return Matrix.FromFloats(
					2 * near / fovWidth, 0, 0, 0,
					0, 2 * near / fovHeight, 0, 0,
					0, 0, far / (near - far), -1,
					0, 0, near * far / (near - far), 0);
			}
			// Orthographic: Zoom is world units per pixel; the slab in front of and behind the
			// image plane is Distance deep on each side.
			return Matrix.OrthoRH(
				viewport.Width * _viewSettings.Zoom,
				(viewport.Height * _viewSettings.Zoom) / pixelWidthDivHeight,
				_viewSettings.Near,
				_viewSettings.Far + _viewSettings.Distance);
		}

		public Matrix GetViewMatrix()
		{
			return Matrix.LookAtRH(CameraPosition, CameraFocus, CameraUp);
		}

		public virtual void AddMovingOperation(MovingOperation op, float delta, IDrawingContainer container)
		{
			Vector3 center = WorldCenter;
			switch (op)
			{
				case MovingOperation.Pitch:
					Rotate(CameraRight, delta, center);
					break;
				case MovingOperation.Yaw:
					Rotate(OrbitalMovement3D ? _orbitalAxis : CameraUp, delta, center);
					break;
				case MovingOperation.Roll:
					Rotate(CameraForward, delta, center);
					break;
				case MovingOperation.Horizontal:
					ToParentTransform = ToParentTransform * Matrix.Translation(-CameraRight * delta * _viewSettings.Zoom);
					break;
				case MovingOperation.Vertical:
					ToParentTransform = ToParentTransform * Matrix.Translation(CameraUp * delta * _viewSettings.Zoom);
					break;
				case MovingOperation.InOut:
					BoundingBox? box = TopModel == null ? null : TopModel.WorldBoundingBox;
					if (box.HasValue)
						MoveInOut(delta, box.Value);
					break;
				case MovingOperation.Zoom:
					Zoom(delta, container);
					break;
				case MovingOperation.Thickness:
					_viewSettings.LastThickness = _viewSettings.Thickness;
					_viewSettings.Thickness = Math.Max(1, _viewSettings.Thickness + delta);
					break;
				case MovingOperation.FieldOfView:
					_viewSettings.FieldOfView = Math.Min((float)Math.PI * 0.95f, Math.Max(0.05f, _viewSettings.FieldOfView + delta));
					break;
				case MovingOperation.LightLatitude:
					_lightDirection = Vector3.TransformNormal(_lightDirection, Matrix.RotationAxis(CameraRight, delta));
					break;
				case MovingOperation.LightLongitude:
					_lightDirection = Vector3.TransformNormal(_lightDirection, Matrix.RotationAxis(CameraUp, delta));
					break;
				case MovingOperation.CutAngle:
					SplineModel splineModel = TopModel == null ? null : TopModel.GetFirstDecendantOfType<SplineModel>();
					if (splineModel != null)
						splineModel.CutAngle += delta;
					break;
			}
			ChangeSignal.Fire(container, false);
		}

		public virtual void Reset(IDrawingContainer container)
		{
			Vector3 center = WorldCenter;
			ToParentTransform = GetInitialTransformation(_fixedView) * Matrix.Translation(center);
			_orbitalAxis = Vector3.UnitZ;
			CameraZoomFocus = null;
			ChangeSignal.Fire(container, false);
		}

		#endregion ICamera

		#region Moves

		private void Rotate(Vector3 axis, float angle, Vector3 center)
		{
			ToParentTransform = ToParentTransform
				* Matrix.Translation(-center) * Matrix.RotationAxis(Vector3.Normalize(axis), angle) * Matrix.Translation(center);
		}

		/// <summary>
		/// Zoom is a relative change of the world units per pixel: 0.1 shows 10% more. A stored
		/// CameraZoomFocus keeps the world point under it in place.
		/// </summary>
		private void Zoom(float delta, IDrawingContainer container)
		{
			float old = _viewSettings.Zoom;
			float zoom = Math.Min(_viewSettings.ZoomMax, Math.Max(_viewSettings.ZoomMin, old * (1 + delta)));
			if (CameraZoomFocus.HasValue && container != null)
			{
				Vector3 point;
				Vector2 focus = CameraZoomFocus.Value;
				if (Ray.Intersects(container.UnprojectRay(focus.X, focus.Y), ImagePlane, out point))
				{
					Vector3 offset = (point - WorldCenter) * (1 - zoom / old);
					ToParentTransform = ToParentTransform * Matrix.Translation(offset);
				}
			}
			_viewSettings.Zoom = zoom;
		}

		/// <summary>
		/// Moves the camera along its viewing direction, kept inside the box.
		/// </summary>
		public virtual void MoveInOut(float delta, BoundingBox box)
		{
			Vector3 center = WorldCenter + CameraForward * delta;
			center = Vector3.Clamp(center, box.Minimum, box.Maximum);
			ToParentTransform = ToParentTransform * Matrix.Translation(center - WorldCenter);
			ChangeSignal.Fire(null, false);
		}

		/// <summary>
		/// Moves the image plane, along its normal only, so it passes through position.
		/// </summary>
		public void ShiftImagePlane(Vector3 position)
		{
			float amount = Vector3.Dot(position - WorldCenter, CameraForward);
			if (amount == 0)
				return;
			ToParentTransform = ToParentTransform * Matrix.Translation(CameraForward * amount);
			ChangeSignal.Fire(null, false);
		}

		/// <summary>
		/// Flips or quarter-turns the view about its centre.
		/// </summary>
		public void FlipRotate(QuickCameraOp op)
		{
			Vector3 center = WorldCenter;
			switch (op)
			{
				case QuickCameraOp.FlipVertical:
					Rotate(CameraRight, (float)Math.PI, center);
					break;
				case QuickCameraOp.FlipHorizontal:
					Rotate(CameraUp, (float)Math.PI, center);
					break;
				case QuickCameraOp.RotCW:
					Rotate(CameraForward, (float)Math.PI / 2, center);
					break;
				case QuickCameraOp.RotCCW:
					Rotate(CameraForward, -(float)Math.PI / 2, center);
					break;
			}
			ChangeSignal.Fire(null, false);
		}

		#endregion Moves

		#region DrawingModel

		public override Matrix ToParentTransform
		{
			get { return base.ToParentTransform; }
			set
			{
				base.ToParentTransform = value;
				if (CaptureMouseEvents)
					MouseOps.Add(new Tuple<Matrix, DateTime>(value, DateTime.Now));
			}
		}

		public override bool ModelValid
		{
			get { return true; }
		}

		public override string Name
		{
			get { return "Camera"; }
		}

		public override bool IsVisibleInContainer(IDrawingContainer container)
		{
			return false;
		}

		public override Vector3 MouseToWorld(Vector2 mousePoint, IDrawingContainer container)
		{
			Vector3 point;
			Ray.Intersects(container.UnprojectRay(mousePoint.X, mousePoint.Y), ImagePlane, out point);
			return point;
		}

		public override bool DoesIntersect(Vector2 mousePoint, IDrawingContainer container)
		{
			return false;
		}

		public override bool ShouldRedrawOnChange(IDrawingContainer container, ChangeSignalArgs e)
		{
			return true;
		}

		public override void Draw(ImageDrawingArgs e)
		{
		}

		#endregion DrawingModel
	}
}
