/*
 * Two spine labeling directions; Down is zero and the default.
 */
namespace Meltavex.Applications.PacsViewer
{
    public enum SpineLabelDirection
    {
        Down,
        Up,
    }
}
