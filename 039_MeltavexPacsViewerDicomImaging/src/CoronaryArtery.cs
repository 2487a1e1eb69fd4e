/*
 * Enumerates coronary arteries 1 to 7, with None as 0 and All as 100.
 */
namespace Meltavex.Pacs.ViewerDicomImaging {
    public enum CoronaryArtery {
        None = 0,
        LM = 1,
        LCX = 2,
        LAD = 3,
        DIAG = 4,
        RCA = 5,
        PDA = 6,
        Other = 7,
        All = 100
    }
}
