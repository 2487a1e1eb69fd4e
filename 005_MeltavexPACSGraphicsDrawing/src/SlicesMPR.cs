/*
 * Builds the planes for a flat MPR view: planes parallel to the camera image plane, stepped
 * against the camera's forward direction by pixel size times PlaneSpacing, as many as the shown
 * thickness allows.
 */
using System.Collections.Generic;

namespace Meltavex.PACS.Graphics.Drawing
{
	public class SlicesMPR : SlicesParallelSlab
	{
		
		#region Methods
		protected override List<Vector3> GetDrawingVertices(ImageDrawingArgs e)
		{
			var container = e.Container;

			Plane initialPlane;
			Vector3 planeAdvanceAmt;
			int maxSlice;

			var imagePixelSize = _image3d.GetImagePixelSize();
			var spacing = imagePixelSize * container.ViewSettings.PlaneSpacing;

			{
				planeAdvanceAmt = Vector3.TransformNormalLengthWithInverse(-container.Camera.CameraForward * spacing, _image3d.Cube.FromWorldTransform, _image3d.Cube.ToWorldTransform);
            }
            float sliceThickness;
			if (container.Scene.AnnotationSettings.ShowThickness)
				sliceThickness = container.ViewSettings.Thickness;
			else sliceThickness = 0;
			// Thickness counts only when shown; thickness 5 with spacing 2 gives 2 planes, and
			// anything under one spacing gives 1.
			maxSlice = (int)(sliceThickness / spacing);
			if (maxSlice < 1) maxSlice = 1;
            if ( maxSlice == 1)
            {
                initialPlane = Plane.Transform(container.Camera.ImagePlane, _image3d.Cube.FromWorldTransform);
            }
            else
            {
                // With several planes the start moves half the thickness along the negative
                // image-plane normal before entering cube space.
                var transMatrix = Matrix.Translation(-container.Camera.ImagePlane.Normal * (sliceThickness / 2f));
                initialPlane = Plane.Transform(Plane.Transform(container.Camera.ImagePlane, transMatrix), _image3d.Cube.FromWorldTransform);
            }

			_planeSpacingLength = planeAdvanceAmt.Length;

            var resultList = FindIntersections(initialPlane, planeAdvanceAmt, maxSlice);
            return resultList;
        }

        #endregion Methods
    }
}
