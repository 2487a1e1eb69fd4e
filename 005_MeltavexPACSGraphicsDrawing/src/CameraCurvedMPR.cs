/*
 * Camera model that carries a freehand path and can override the image plane it reports. Until
 * ImagePlane is assigned, reads fall through to the base camera's plane.
 */
namespace Meltavex.PACS.Graphics.Drawing
{
    public class CameraCurvedMPR : CameraModel
    {
        FreehandPath _path;
        Plane? _curvedImagePlane;
        public FreehandPath Path
        {
            get { return _path; }
            set { _path = value; }
        }

        public CameraCurvedMPR()
        {
            DrawType = DrawType.None;
            DrawStage = DrawStage.Stage0_None;
        }
        /// <summary>
        /// The property hides the base one rather than overriding it, so code holding this object
        /// as a CameraModel reads the base plane.
        /// </summary>
        public new Plane ImagePlane
        {
            get
            {
                if (_curvedImagePlane.HasValue && _curvedImagePlane != null)
                    return _curvedImagePlane.Value;
                return base.ImagePlane;
            }
            set { _curvedImagePlane = value; }
        }
    }
}
