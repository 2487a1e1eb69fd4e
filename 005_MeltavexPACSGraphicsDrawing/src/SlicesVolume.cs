/*
 * Renders the volume as a stack of view-aligned slices starting at the cube point furthest from
 * the camera, with coarser spacing and a larger alpha factor while drawing fast. In 3D views it
 * passes on the clipping planes that cross the container's bounds.
 */
using System.Collections.Generic;

namespace Meltavex.PACS.Graphics.Drawing
{
	public class SlicesVolume : SlicesParallelSlab
	{

        /// <summary>
        /// Written by GetDrawingVertices and read by SetupEffect, so it holds the factor from the
        /// latest vertex build.
        /// </summary>
        private float _alphaMultiplier = 1f;

		protected override ITexture3DParams SetupEffect(IRenderer renderer, IDrawingContainer container)
		{
			var Tex3Params = base.SetupEffect(renderer, container);
            SetClippingPlanes(container, renderer, Tex3Params);
			Tex3Params.AlphaMultiplier = _alphaMultiplier;
			return Tex3Params;
		}

        private void SetClippingPlanes(IDrawingContainer container, IRenderer renderer, ITexture3DParams tex3)
        {
            // Skipped unless clipping planes are visible and the view is ThreeD; planes that miss
            // the container's bounding box are dropped, and with no bounds an empty list is set.
            if (!container.Scene.AnnotationSettings.ClippingPlaneVisible) return;
            if (container.FixedView == FixedView.ThreeD)
            {
                var scene = container.Scene;
                if (scene != null)
                {
                    var clippingPlaneList = scene.ClippingPlaneList;
                    if (clippingPlaneList != null)
                    {
                        var clippingPlane = new List<Plane>();
                        BoundingBox? bounds = container.BoundingBox;
                        foreach (var plane in clippingPlaneList.ClippingPlanes)
                        {
                            var worldPlane = plane.WorldCrossPlane;
                            if (bounds != null && bounds.HasValue && PlaneIntersectionType.Intersecting == Plane.Intersects(worldPlane, bounds.Value))
                            {
                                clippingPlane.Add(worldPlane);
                            }
                        }
                        tex3.ClippingPlanes = clippingPlane ;
                    }
                }
            }
        }

        protected override List<Vector3> GetDrawingVertices(ImageDrawingArgs e)
        {
            var container = e.Container;
			Plane initialPlane;
			Vector3 planeAdvanceAmt;
			int maxSlice;

			var spacing = container.ViewSettings.PlaneSpacing;
			var spacingMoving = container.ViewSettings.PlaneSpacingMoving;
			var shouldDrawFast = e.DrawFast;
			var imagePixelSize = _image3d.GetImagePixelSize();
			// Fast drawing uses PlaneSpacingMoving: spacing 0.5 and moving 2 put planes four times
			// farther apart and scale alpha by 4.
			var distance = imagePixelSize * (shouldDrawFast ? spacingMoving : spacing);
			_alphaMultiplier = shouldDrawFast ? spacingMoving / spacing : 1f;
            planeAdvanceAmt = Vector3.TransformNormalLengthWithInverse(-container.Camera.CameraForward * distance, _image3d.Cube.FromWorldTransform, _image3d.Cube.ToWorldTransform);
            var cameraForward = Vector3.TransformNormalWithInverse(-container.Camera.CameraForward, _image3d.Cube.ToWorldTransform);
			cameraForward.Normalize();
			initialPlane = new Plane(_image3d.Cube.PointFurthestFromCamera(container.Camera), cameraForward);
			initialPlane.Normalize();
			// No slice cap here: FindIntersections stops once the planes pass √3 and keep moving
			// away.
			maxSlice = int.MaxValue;
            _planeSpacingLength = planeAdvanceAmt.Length;
            var resultList = FindIntersections(initialPlane, planeAdvanceAmt, maxSlice);
            return resultList;
		}
    }
}
