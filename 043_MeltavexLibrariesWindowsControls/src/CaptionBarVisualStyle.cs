/*
 * Two caption bar looks, flat (0) or gradient (1), stored as ints.
 */
namespace Meltavex.Libraries.WindowsControls
{
    public enum CaptionBarVisualStyle : int
    {
        Flat = 0,
        Gradient = 1
    }
}
