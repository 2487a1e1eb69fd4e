namespace Meltavex.Common.DicomData
{
    /// <summary>
    /// Denote justification ( how to orient an image in a image/graphic set box )
    /// </summary>
    public enum DisplaySetJustification
    {
        /// <summary>
        /// Centered
        /// </summary>
        Center,

        /// <summary>
        /// Right justified
        /// </summary>
        Right,

        /// <summary>
        /// Left justified
        /// </summary>
        Left,

        /// <summary>
        /// Top justified
        /// </summary>
        Top,

        /// <summary>
        /// Bottom justified
        /// </summary>
        Bottom
    }
}
