using System;
namespace Meltavex.Common.DicomData.Iod
{
    /// <summary>
    /// Enum for Sop Instance Types associated with:
    /// C.13.3.3 R&V STATUS IOD NEMA PS 3.3-2011 Page 1079 
    /// </summary>
    /// <remarks>
    /// A SOP Instance is approved only after it has been successfully verified. An Unverified SOP 
    /// Instance may also be approved if all documents it is intended to supersede have been approved 
    /// (e.g. the verifying process has been completed without change). In actual
    /// practice, each institution may adopt to the DICOM verification system that suites their need.
    /// </remarks>
    public enum SopInstanceStatusTypes
    {
        /// <summary>
        /// Not Signed . In the case of draft  Document this could mean a partially completed document.
        /// </summary>
        NS,
        /// <summary>
        /// Unsigned Original . Underlying Document has been changed and needs new signature to be valid
        /// </summary>
        OR,

        /// <summary>
        /// Signed Original
        /// </summary>
        AO,

        /// <summary>
        /// Amended Original
        /// </summary>
        AC
    }
}
