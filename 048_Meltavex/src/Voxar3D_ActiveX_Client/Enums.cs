namespace Voxar3D_ActiveX_Client
{
    public enum eDicomEncoding
    {
        /// <summary>
        /// 255 marks an unknown encoding, set apart from the 0 and 1 codes so that unset is never
        /// read as implicit.
        /// </summary>
        DICOM_ENCODING_UNKNOWN = 255,

        //!< Value was explicitly indicated as implicit
        DICOM_ENCODING_IMPLICIT = 0,

        //!< Value was explicitly indicated as explicit
        DICOM_ENCODING_EXPLICIT = 1,
    }

    public enum eEndian
    {
        /// <summary>
        /// As with the encoding, 255 marks unknown byte order apart from 0 and 1.
        /// </summary>
        ENDIAN_UNKNOWN = 255,
        ENDIAN_LITTLE = 0,
        ENDIAN_BIG = 1,
    };

    /// <summary>
    /// Specifies image import mode
    /// </summary>
    public enum eImageImportMode
    {
        /// <summary>
        /// No explicit values, so the members number 0 to 3 in declaration order; reordering
        /// changes them.
        /// </summary>
        IMPORT_MODE_2D,
        IMPORT_MODE_COMPARE,
        IMPORT_MODE_3D,
        IMPORT_MODE_MPR
    }

    public enum eDispStatus
    {
        DISP_STATUS_OUT_CONTEXT = 0x01,
        DISP_STATUS_IN_CONTEXT = 0x02,
        DISP_STATUS_ENABLED = 0x04,
        DISP_STATUS_RUNNING = 0x08,
        DISP_STATUS_CANCELLABLE = 0x10,

        /// <summary>
        /// The combined values are bitwise ORs of the single flags: 0x06 is IN_CONTEXT | ENABLED,
        /// 0x0E adds RUNNING, and 0x1E adds CANCELLABLE.
        /// </summary>
        DISP_STATUS_IN_CONTEXT_ENABLED = 0x06,
        DISP_STATUS_IN_CONTEXT_ENABLED_RUNNING = 0x0E,
        DISP_STATUS_IN_CONTEXT_ENABLED_RUNNING_CANCELLABLE = 0x1E,
    }

    public enum eCaptureOperationStatus
    {
        CAPTURE_SUCCEEDED = 1,
        CAPTURE_FAILED = 2,
        CAPTURE_CANCELLED = 3
    }

    /// <summary>
    /// Specifies tag or pixel data to get used by
    /// DICOM object
    /// </summary>
    public enum eImageImportGetImageType
    {
        TAGS_SUBSET = 0,
        PIXEL_DATA = 1,
    }
}
