/*
 * Internal file load source; Unknown is zero and the default value.
 */
namespace Meltavex.Pacs.PacsViewer.Helpers
{
    enum FileLoadSource
    {
        Unknown,
        Disk,
        Network,
    }
}
