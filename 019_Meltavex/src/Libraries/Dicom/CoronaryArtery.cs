/*
 * Lists coronary artery choices; All is set apart at 100.
 */
namespace Meltavex.Libraries.Dicom
{
    public enum CoronaryArtery
    {
        None,
        LM,
        LCX,
        LAD,
        DIAG,
        RCA,
        PDA,
        Other,
        All = 100
    }
}
