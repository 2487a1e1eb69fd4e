/*
 * Draws, in a 3D view, the cut each localizer camera's image plane makes through the volume,
 * skipping the container's own camera, and sends all cuts as one triangle list.
 */
using System;
using System.Collections.Generic;

namespace Meltavex.PACS.Graphics.Drawing
{
	public class SlicesOrientation3D: SlicesBase
	{
		public override void Draw(ImageDrawingArgs e)
		{
			var container = e.Container;
			var resultList = new List<Vector3>();
			var localCrosses = container.Scene.GetAllDecendantsOfType<Drawing.CrossLocalize>();
			foreach (var localCross in localCrosses)
			{
				var camera = localCross.Camera;
				if (camera != container.Camera)
				{
					var spacingRaw = container.Camera.ImagePlane.Normal * (float)container.ViewSettings.PlaneSpacing;
					var spacing = Vector3.TransformNormalWithInverse(spacingRaw, _image3d.Cube.ToWorldTransform);
					var planeAdvanceAmt = spacing;

					Plane initialPlane = Plane.Transform(camera.ImagePlane, _image3d.Cube.FromWorldTransform);
					initialPlane.Normalize();
					// With a single slice FindIntersections cuts only the plane itself, so the
					// advance vector does not change the result.
					int maxSlice = 1;
					resultList.AddRange(FindIntersections(initialPlane, planeAdvanceAmt, maxSlice));
				}
			}
			// Nothing is drawn when no plane cuts the cube.
			if (resultList.Count > 0)
			{
				var Tex3Params = SetupEffect(e.Renderer, container);
				Tex3Params.Renderer.WorldTransform = _image3d.Cube.ToWorldTransform;
				Tex3Params.SetVertices3D(resultList, DrawingType.TriangleList);
				e.Renderer.Draw(Tex3Params);
            }
        }

	}
}
