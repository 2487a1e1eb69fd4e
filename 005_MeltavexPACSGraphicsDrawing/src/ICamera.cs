/*
 * Describes a camera model placed in the scene by position, focus, and forward, up and right axes,
 * with a depth range, an image plane and light direction. It also has methods returning view and
 * projection matrices for a viewport, applying moving operations and resetting against a
 * container.
 */
namespace Meltavex.PACS.Graphics.Drawing
{
	public interface ICamera : IDrawingModel
	{
		FixedView FixedView { get; set; }
		ViewSettings ViewSettings { get; set; }  // camera settings
		Vector3 WorldCenter { get; }
		Vector3 CameraPosition { get; }
		Vector3 CameraFocus { get; }
		Vector3 CameraForward { get; }
		Vector3 CameraUp { get; }
		Vector3 CameraRight { get; }
		Vector3 LightDirection { get; set; }  // for shader lighting in 3D
		Plane ImagePlane { get; }
		float MaxZ { get; }
		float MinZ { get; }

		Matrix GetProjectionMatrix( Viewport viewport, float pixelWidthDivHeight );
		Matrix GetViewMatrix();
		void AddMovingOperation( MovingOperation op, float delta, IDrawingContainer container );
		void Reset( IDrawingContainer container );
	}
}
