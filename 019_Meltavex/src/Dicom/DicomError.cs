namespace Meltavex.Dicom
{
    /// <summary>
    /// The kind of failure a <see cref="DicomException"/> reports.
    /// </summary>
    public enum DicomError
    {
        /// <summary>
        /// The peer did not accept the presentation context of the requested service.
        /// </summary>
        NonNegotiatedService
    }
}
