/*
 * Enumerates photometric interpretation names, numbered from zero in declaration order without
 * explicit values.
 */
namespace Meltavex.Common.DicomData
{
    public enum PhotometricInterpretations
    {
        MONOCHROME1,
        MONOCHROME2,
        PALETTE_COLOR,
        RGB,
        HSV_RETIRED,
        ARGB_RETIRED,
        CMYK_RETIRED,
        YBR_FULL,
        YBR_FULL_422,
        YBR_PARTIAL_422,
        YBR_ICT,
        YBR_RCT,
    }
}
