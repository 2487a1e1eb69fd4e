using System;

namespace Meltavex.Libraries.Dicom
{
    /// <summary>
    /// Regions of a finding that can be shown (highlighted).
    /// </summary>
    [Flags]
    public enum FindingPartType
    {
        /// <summary>
        /// Flag values are powers of two so parts can be combined, e.g. Center | Outline = 0x0003;
        /// None clears every part.
        /// </summary>
        None = 0x0000,
        Center = 0x0001,
        Outline = 0x0002,
        /// <summary>
        /// A new part must take the next unused bit, 0x0008, or it would overlap an existing part.
        /// </summary>
        IndCalc = 0x0004
    }
}
