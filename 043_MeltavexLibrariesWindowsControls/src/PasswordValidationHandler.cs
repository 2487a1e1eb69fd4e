/*
 * Delegate whose handlers get only PasswordValidationEventArgs, with no sender.
 */
namespace Meltavex.Libraries.WindowsControls
{
    public delegate void PasswordValidationHandler(PasswordValidationEventArgs args);
}
