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
        /// <summary>
        /// A required attribute is missing.
        /// </summary>
        MissingRequiredAttribute,
        /// <summary>
        /// The image data could not be read or converted.
        /// </summary>
        ImageIODataError,
        /// <summary>
        /// The image content (format, bit depth, photometric interpretation) is not supported.
        /// </summary>
        UnsupportedImageContent,
        /// <summary>
        /// A parameter asks for a feature that is not supported.
        /// </summary>
        UnsupportedParameterFeature,
        /// <summary>
        /// A parameter is invalid.
        /// </summary>
        InvalidParameter,
        /// <summary>
        /// The operation is not valid in the current state.
        /// </summary>
        InvalidOperation,
        /// <summary>
        /// The operation is not supported.
        /// </summary>
        NotSupported,
        /// <summary>
        /// The feature is not implemented yet.
        /// </summary>
        FeatureNotImplementedYet,
        /// <summary>
        /// The imaging operation is not implemented.
        /// </summary>
        ImagingNotImplemented,
        /// <summary>
        /// The data is not validly encoded for its transfer syntax.
        /// </summary>
        InvalidEncodingError,
        /// <summary>
        /// The data goes beyond what the implementation can handle.
        /// </summary>
        FunctionalityExceededError,
    }
}
