namespace Meltavex.Common.DicomData
{
    /// <summary>
    /// Unit specifiers.
    /// </summary>
    public enum AnnotationUnits
    {
        /// <summary>
        /// Specifies the pixel coordinate space.
        /// </summary>
        Pixel,

        /// <summary>
        /// Specifies the device coordinate space.
        /// </summary>
        Display
    };
}
