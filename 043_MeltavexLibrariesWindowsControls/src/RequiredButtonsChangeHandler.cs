/*
 * Delegate whose handlers receive only the source object, with no event arguments.
 */
namespace Meltavex.Libraries.WindowsControls
{
    public delegate void RequiredButtonsChangeHandler(object source);
}
