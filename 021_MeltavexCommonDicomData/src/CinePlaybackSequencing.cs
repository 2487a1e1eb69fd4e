namespace Meltavex.Common.DicomData
{
    /// <summary>
    /// Dicom Code for Cine Playback Sequencing ( Computed from frames )
    /// </summary>
    /// <example>
    /// RecommendedPlaybackSequencing
    /// CodeValue (113040)
    /// shall not be present. The recommended playback sequencing is computed from the Frame Increment Pointer (0028,0009) if present, or, if absent, the images are cycled in the same order as spatial ordering (up/down, left/right).
    /// Defined CID 75 Cine Playback Sequencing
    /// </example>
    public enum CinePlaybackSequencing
    {
        /// <summary>
        /// Undefined
        /// </summary>
        Unknown = 0,

        /// <summary>
        /// Cycling repeatedly from first to last and then first to last ...
        /// </summary>
        Looping = 0,

        /// <summary>
        /// Cycling repeatedly from first to last then from last back to first and then 
        /// </summary>
        Sweeping = 1,

        /// <summary>
        /// Stop
        /// </summary>
        Stop = 2,
    }
}
