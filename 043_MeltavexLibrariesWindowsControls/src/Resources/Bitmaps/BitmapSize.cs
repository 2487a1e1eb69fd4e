/*
 * Sizes 16 and 48, which Bitmaps.GetBitmap appends as numbers to png resource names.
 */
namespace Meltavex.Libraries.WindowsControls.Resources.Bitmaps
{
    public enum BitmapSize : int
    {
        Small = 16,
        Large = 48
    }
}
