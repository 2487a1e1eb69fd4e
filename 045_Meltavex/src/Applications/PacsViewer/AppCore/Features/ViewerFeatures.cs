/*
 * Lists three viewer features; values follow declaration order, starting at zero.
 */
namespace Meltavex.Applications.PacsViewer.AppCore.Features
{
    public enum ViewerFeatures
    {
        DataSources,
        StudyBrowser,
        Run_As_Patient_CD_Viewer,   
    }
}
