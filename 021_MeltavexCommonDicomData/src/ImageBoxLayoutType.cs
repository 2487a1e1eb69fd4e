namespace Meltavex.Common.DicomData
{
    /// <summary>
    /// THe layout type of an image box
    /// </summary>
    public enum ImageBoxLayoutType
    {
        /// <summary>
        /// Unknown comes first, so a default value reads as Unknown.
        /// </summary>
        Unknown,

        Tiled,

        Stack,

        Cine,

        Processed,

        Single,

        Reformat,

        ECG,

        EncapsulatedDocument
    }
}
