/*
 * Describes the view that hosts drawing models: its window handle, camera, scene and viewport, and
 * transforms between container mouse coordinates and world space. It also covers frames, layers,
 * window and level, render timers, tracked dialogs and image capture. Models rely on it to turn
 * mouse positions into world points, cast rays into the image data and measure screen pixel size.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Forms;
using Meltavex.PACS.Graphics.Drawing.Controls;

namespace Meltavex.PACS.Graphics.Drawing
{
	public interface IDrawingContainer
	{
		IntPtr Handle { get; }
		System.Windows.Forms.Control.ControlCollection Controls { get; }
		FixedView FixedView { get; }
		Viewport Viewport { get; }
		ICamera Camera { get; }
		SceneModel Scene { get; }
		float GetScreenPixelSize( Vector3 worldPt );
				
		// Transformation ==================================
		Matrix ViewTransform { get; }
		Matrix ProjectionTransform { get; }
		/// <summary>
		/// A 2D mouse position alone cannot fix a 3D point, so the caller supplies the plane on
		/// which the result must lie.
		/// </summary>
		Vector3 TransformContainerToWorld( float mousex, float mousey, Plane imageplane );
		Vector2 TransformWorldToContainer( Vector3 point );
		Matrix GetPlanarReferenceTransform();
		Plane DefaultDrawingPlane { get; }
		BoundingBox BoundingBox { get; }		
		Ray UnprojectRay( float mousex, float mousey );
		Vector3 ProjectPoint( Vector3 point );
		/// <summary>
		/// Returns whether the ray hit; intersection and pixelValue are out parameters, so the
		/// language requires every implementation to assign both even on a miss.
		/// </summary>
		bool RayCast( Ray ray, out Vector3 intersection, out PixelValue pixelValue );
		Plane FrontClippingPlane { get; }
		Plane BackClippingPlane { get; }

		// Images ==========================================
		int NumberFrames { get; }
		int ActiveFrame { get; set; }
		List<string> ImageLayers { get; }
		string ActiveLayer { get; set; }
		VolumeSettings GetVolumeSettings( string presentationId );

		// Pixel Values ====================================
		float GetPixelMagnification();
		float GetTrueMagnification();
		PixelInfo PixelInfo { get; }

		// Window Level ====================================
		float Window { get; }
		float Level { get; }
		ViewSettings ViewSettings { get; }

		// Timer info ======================================
		AveragingTimer RenderTimer { get; }
		AveragingTimer FrequencyTimer { get; }

		// Event handling/passthrough ======================
		void ProcessMouseDrag( MouseDrawingArgs e );
		void UpdateViewSpecificLabels();
		void InvalidateCachedTransforms();
		bool RenderingTimeOK();

		// Dialog management ===============================
		void TrackDialog( Form dialog, DialogPositioning positioning = DialogPositioning.None );
		void TrackDialog( Window dialog, DialogPositioning positioning = DialogPositioning.None );	
		void CloseAllDialogs();

		// Dicom support ===================================
		void DoImageCapture( byte[] image );		// 2D out
	}
}
