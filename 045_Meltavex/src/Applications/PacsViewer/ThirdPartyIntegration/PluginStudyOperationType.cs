/*
 * Plugin study operations: open, close and switch, with values zero to two.
 */
namespace Meltavex.Applications.PacsViewer.ThirdPartyIntegration
{
    public enum PluginStudyOperationType
    {
        STUDYOPEN,
        STUDYCLOSE,
        STUDYSWITCH
    }

}
