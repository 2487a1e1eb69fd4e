/*
 * Bundles a spine label annotation with the image, frame, frame of reference, geometry and pixel
 * spacing of the image it was placed on. These values travel as one object.
 */
namespace Meltavex.Pacs.ViewerDicomImaging
{
    /// <summary>
    /// Contains a spine label and information about the image it was placed in
    /// </summary>
    public class SpineLabelReference
    {
        /// <summary>
        /// Each argument is assigned unchanged to its matching property, with no checks. Null UIDs,
        /// null annotations and zero sizes or spacings pass straight through.
        /// </summary>
        public SpineLabelReference(AnnotationSpineLabel annotation, string imageSOPInstanceUID, int frameNumber, string frameOfRefUID, Vector3D patientPos, Plane imagePlane, Vector3D orientationX, Vector3D orientationY, int width, int height, float pixelSpacingX, float pixelSpacingY, Vector3D patientPoint)
        {
            this.SpineLabelAnnotation = annotation;
            this.ImageSOPInstanceUID = imageSOPInstanceUID;
            this.FrameNumber = frameNumber;
            this.FrameOfRefUID = frameOfRefUID;
            this.PatientPos = patientPos;
            this.ImagePlane = imagePlane;
            this.OrientationX = orientationX;
            this.OrientationY = orientationY;
            this.Width = width;
            this.Height = height;
            this.PixelSpacingX = pixelSpacingX;
            this.PixelSpacingY = pixelSpacingY;
            this.PatientPoint = patientPoint;
        }

        /// <summary>
        /// All properties keep public setters, so a holder can change any field after construction.
        /// Code that reads one must not assume it still matches the values given to the
        /// constructor.
        /// </summary>
        public AnnotationSpineLabel SpineLabelAnnotation { get; set; }

        public string ImageSOPInstanceUID { get; set; }

        public int FrameNumber { get; set; }

        public string FrameOfRefUID { get; set; }

        public Vector3D PatientPos { get; set; }

        public Plane ImagePlane { get; set; }

        public Vector3D OrientationX { get; set; }

        public Vector3D OrientationY { get; set; }

        public int Width { get; set; }

        public int Height { get; set; }

        public float PixelSpacingX { get; set; }

        public float PixelSpacingY { get; set; }

        public Vector3D PatientPoint { get; set; }
    }
}
