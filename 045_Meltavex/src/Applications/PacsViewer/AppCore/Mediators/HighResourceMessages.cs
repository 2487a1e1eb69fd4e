/*
 * Two message identifiers marking the start and end of a high-resource operation.
 */
namespace Meltavex.Applications.PacsViewer.AppCore.Mediators
{
    public enum HighResourceMessages
    {
        HighResourceOperationStarted,
        HigResourceOperationEnded,
    }
}
