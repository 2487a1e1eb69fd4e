/*
 * Five teaching file states; CreateNew is zero and the default.
 */
namespace Meltavex.Applications.PacsViewer
{
    public enum TeachingFileStates
    {
        CreateNew,
        InsertUpdateMap,
        RemoveFlagOnly,
        InprogressStatus,
        NoChange,
    }
}
