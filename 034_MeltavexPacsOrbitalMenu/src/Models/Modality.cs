/*
 * DICOM-style imaging modality codes, with All as the first member, valued zero.
 */
namespace Meltavex.Pacs.OrbitalMenu.Models
{
    public enum Modality
    {
        All,
        CR,
        CT,
        DX,
        ECG,
        EPS,
        ES,
        GM,
        HD,
        IO,
        IVUS,
        MR,
        MG,
        NM,
        PT,
        PX,
        RF,
        RG,
        RTIMAGE,
        SC,
        SM,
        US,
        XA,
        XC
    }
}
