/*
 * Enumerates the 3D rendering styles an image box may use, with Unknown as zero.
 */
using Meltavex.Common.DicomData;
using Meltavex.Pacs.ComponentModel;

#pragma warning disable 1591

namespace Meltavex.Pacs.HangingProtocol
{
    public enum ImageBox3DRenderingType
    {
        Unknown     = 0,
        MIP         = 1,
        Surface,
        Volume,
    }
}
