/*
 * Selects between two study info views, series or report; Series is the zero default.
 */
namespace Meltavex.Applications.PacsViewer.AppCore.Options
{
    public enum StudyInfoControlInfoView
    {
        Series,
     
        Report,
    }
}
