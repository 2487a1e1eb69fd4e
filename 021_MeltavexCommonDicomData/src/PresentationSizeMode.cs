namespace Meltavex.Common.DicomData
{
    /// <summary>
    /// This specifies how to resize the display set. Often used to remove noise/empty space from view/set.
    /// </summary>
    /// <example>
    /// Defined
    /// CID 2126
    /// Graphic Layer Definition Presentation Size Mode
    ///<item>   SCALE TO FIT</item>
    ///<item>   TRUE SIZE</item>
    ///<item>   MAGNIFY</item>
    /// </example>
    public enum PresentationSizeMode
    {
        /// <summary>
        /// The graphic shall be scaled to fit within a rectangular area drawn end to end without the need for any clipping.
        /// </summary>
        ScaleToFit,

        /// <summary>
        /// The graphic shall be drawn at true size without scaling up or down.
        /// </summary>
        TrueSize,

        /// <summary>
        /// The graphic shall be scaled by the factor specified by Presentation Pixel 
        /// Agspect Ratio (0070,0A03) to magnify (if greater than 1) or reduce (if less than 1)
        /// </summary>
        Magnify,
    }
}
