namespace Meltavex.Common.DicomData
{
    /// <summary>
    /// Display Rotation Enumeration
    /// </summary>
    public enum ImageRotationEnum
    {
        /// <summary>
        /// No rotation
        /// </summary>
        Zero = 0,

        /// <summary>
        /// Rotate 90 Degrees
        /// </summary>
        Ninety = 90,

        /// <summary>
        /// Rotate 180 Degrees
        /// </summary>
        OneHundredEighty = 180,

        /// <summary>
        /// Rotate 270 Degrees
        /// </summary>
        TwoHundredSeventy = 270
    }
}
