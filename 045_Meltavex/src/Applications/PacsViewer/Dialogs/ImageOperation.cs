/*
 * Enumerates eight image operation codes; values run from zero through seven in declaration order.
 */
namespace Meltavex.Applications.PacsViewer.Dialogs
{
    public enum ImageOperation
    {
        SubIm,
        SubS,
        MaxSl,
        MinSl,
        SWI,
        Mag,
        MagPhase,
        Unwrap,
    }
}
