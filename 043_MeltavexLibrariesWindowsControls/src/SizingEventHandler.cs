/*
 * Delegate for handlers taking a sender and SizingEventArgs.
 */
namespace Meltavex.Libraries.WindowsControls
{
    public delegate void SizingEventHandler(object sender, SizingEventArgs e);
}
