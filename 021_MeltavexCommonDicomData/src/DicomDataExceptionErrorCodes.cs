namespace Meltavex.Common.DicomData
{
    /// <summary>
    /// Pointer to DicomDataException enumeration of possible error values
    /// </summary>
    public enum DicomDataExceptionErrorCodes
    {
        /// <summary>
        /// Undefined or Unknown
        /// </summary>
        ErrorUnknown,
        /// <summary>
        /// Nondescript error.
        /// </summary>
        ErrorUnspecified,
        /// <summary>
        /// Pixel data is not compressed.
        /// </summary>
        ErrorPixelDataNotCompressed,
        /// <summary>
        /// Pixel data is compressed, but should not be.
        /// </summary>
        ErrorPixelDataCompressed,
        /// <summary>
        /// Pixel data is missing.
        /// </summary>
        ErrorPixelDataMissing,
        /// <summary>
        /// The pixel data compression library returned an error.
        /// </summary>
        ErrorPixelDataCompressionLibraryError,
        /// <summary>
        /// Lost pixel data (cached to disk)
        /// </summary>
        ErrorPixelDataLost,
        /// <summary>
        /// The transfer syntax for this DICOM object is not supported.
        /// </summary>
        ErrorInvalidTransferSyntax,
        /// <summary>
        /// Photometric interpretation is invalid or unsupported.
        /// </summary>
        ErrorInvalidPhotometricInterpretation,
        /// <summary>
        /// Invalid pixel format.
        /// </summary>
        ErrorInvalidPixelFormat,
        /// <summary>
        /// Doesn't match the position of the header.
        /// </summary>
        ErrorInvalidElementData,
        /// <summary>
        /// A required element is missing.
        /// </summary>
        ErrorMissingRequiredElement,
    }
}
