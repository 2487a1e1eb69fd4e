namespace Meltavex.Common.DicomData
{
    /// <summary>
    /// Dicom enumeration for laterlity (what side of body we're viewing)
    /// </summary>
    public enum Laterality
    {
        /// <summary>
        /// Unknown
        /// </summary>
        Unknown = 0,
        /// <summary>
        /// Right
        /// </summary>
        Right = 1,
        /// <summary>
        /// Left
        /// </summary>
        Left = 2,
        /// <summary>
        /// Both
        /// </summary>
        Both = 3,
        /// <summary>
        /// Unpaired (median)
        /// </summary>
        Unpaired = 4,
        NA,
        /// <summary>
        /// Not set: a matching criterion that names no laterality, told apart from Unknown.
        /// </summary>
        LateralityNotSet
    }
}
