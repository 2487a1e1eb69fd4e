namespace Meltavex.Pacs.Documents.Messaging
{
    /// <summary>
    /// DicomFile messages.
    /// </summary>
    public enum DicomFileMessages
    {
        /// <summary>
        /// Message identifier raised once a DICOM file has been loaded.
        /// </summary>
        DicomFileLoaded
    }
}
