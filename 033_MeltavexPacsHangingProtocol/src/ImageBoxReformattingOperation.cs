/*
 * Enumerates reformatting operations an image box can apply, with Unknown as zero.
 */
using Meltavex.Pacs.ComponentModel;

#pragma warning disable 1591

namespace Meltavex.Pacs.HangingProtocol
{
    public enum ImageBoxReformattingOperation
    {
        Unknown     = 0,
        MPR         = 1,
        Rendering_3D,
        Slab,
        Fusion,
        ECG,
        Doc,
    }
}
