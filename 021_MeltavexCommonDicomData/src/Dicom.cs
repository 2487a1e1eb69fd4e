namespace Meltavex.Common.DicomData
{
    /// <summary>
    /// The implementation's identity as written into the files it makes, and the shared dictionary
    /// of its private tags.
    /// </summary>
    public static class Dicom
    {
        public const string ImplementationUID = "1.2.840.114051.6.0";

        public const string ImplementationVersionName = "MeltaVex 6.0";

        /// <summary>
        /// The VRs of the private (NR_*) tags, handed to every file that is read.
        /// </summary>
        public static readonly IVrDictionary NRDictionary = new PrivateDictionary();
    }
}
