using System;
using System.Drawing;
using System.Drawing.Imaging;

namespace Meltavex.Dicom
{
    /// <summary>
    /// Delegate for passing informational text from an image to its listener.
    /// </summary>
    public delegate void InformationMessageHandler(object sender, string message);

    /// <summary>
    /// Potentially required DICOM tags for a DICOM image.
    /// </summary>
    [Flags]
    public enum RequiredTags
    {
        /// <summary>
        /// The required tags are not specified.
        /// </summary>
        None = 0x0000,
        /// <summary>
        /// The attributes required for a valid DICOM dataset are required.
        /// </summary>
        Dataset = 0x0001,
        /// <summary>
        /// The attributes required to construct the image pixel data are required.
        /// </summary>
        Image = 0x0002
    }
}
