/*
 * Delegate for handlers taking a sender and PasswordChangeRequiredEventArgs.
 */
namespace Meltavex.Libraries.WindowsControls
{
    public delegate void PasswordChangeRequiredHandler(object sender, PasswordChangeRequiredEventArgs args);
}
