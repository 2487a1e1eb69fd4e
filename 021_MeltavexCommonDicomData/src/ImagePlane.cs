namespace Meltavex.Common.DicomData
{
    /// <summary>
    /// Dicom enum for the image plane this image resides in.
    /// </summary>
    /// <remarks>
    /// ML.Dicom.Image.View is limited only to the viewer and is not used in DICOM's standard.
    /// http://medical.nema.org/medical/dicom/2009/09_03pu3.pdf
    /// http://medical.nema.org/medical/dicom/2009/09_04pu3.pdf
    ///*C.7.6.2.1.1:Patient Orientation
    ///*C.7.6.2.1.2:Image Position (Patient)
    ///*C.7.6.2.1.3:Image Orientation (Patient)
    ///*C.7.6.2.1.4:Patient Frame of Reference UID
    /// </remarks>
    public enum ImagePlane
    {
        /// <summary>
        /// Orientation not specified or known
        /// </summary> 
        Unknown = 0,
        /// <summary>
        /// Axial image looking from feet to head
        /// </summary>
        Transverse = 1,
        /// <summary>
        /// Front-to-back orientation image
        /// </summary>
        Coronal = 2,
        /// <summary>
        /// Side orientation
        /// </summary>
        Sagittal = 3,

        /// <summary>
        /// Direction of viewing is not parallel to X, Y, or Z axis of the display coordinate system.
        /// </summary>
        Oblique = 4,
    }
}
