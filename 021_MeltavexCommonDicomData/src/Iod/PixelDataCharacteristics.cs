using System;
namespace Meltavex.Common.DicomData.Iod
{
    /// <summary>
    /// Describes whether the pixel data present has been altered through post acquisition 
    /// compression manipulation or masking. If DERIVED, the PIXEL DATA RELATIONSHIP MACRO - Derivation Code Sequence 
    /// Attribute shall convey details about how the image or frame data was derived from 
    /// original image or frame data through a series of codes.
    /// </summary>
    public enum PixelDataCharacteristics
    {
        /// <summary>
        /// No compression or post-acquisition manipulation 
        /// </summary>
        ORIGINAL,

        /// <summary>
        /// Data may have been altered through compression or post-acquisition manipulation.
        /// </summary>
        DERIVED
    }
}
