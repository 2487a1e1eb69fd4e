namespace Meltavex.Common.DicomData.Enums
{
    /// <summary>
    /// Represents the level this collection encompasses within the dataset.
    /// </summary>
    /// <remarks>RENAMING: Warning renaming can cause mass problems from an index concept!</remarks>
    public enum LevelType
    {
        /// <summary>
        /// A collection at the patient level.
        /// </summary>
        PATIENT,

        /// <summary>
        /// A collection at the study level.
        /// </summary>
        STUDY,

        /// <summary>
        /// A collection at the series level.
        /// </summary>
        SERIES,

        /// <summary>
        /// A collection at the image level
        /// </summary>
        IMAGE,

        /// <summary>
        /// This is bad and should never happen! :)
        /// </summary>
        UNKNOWN
    }
}
