namespace Meltavex.Libraries.Dicom
{
    /// <summary>
    /// Status of a storage commitment result.
    /// </summary>
    public enum StorageCommitmentResultStatus : ushort
    {
        /// <summary>
        /// Values are DICOM status codes, not ordinals, so they must not be renumbered or
        /// reordered.
        /// </summary>
        Success = 0x0000,
        ProcessingFailure = 0x0110,
        NoObjectInstance = 0x0112,
        ResourceLimitation = 0x0213,
        SOPClassNotSupported = 0x0122,
        ClassInstanceConflict = 0x0119,
        DuplicateTransactionUID = 0x0131
    }
}
