/*
 * Delegate type for handlers taking a sender and AuthenticationRequiredEventArgs.
 */
namespace Meltavex.Libraries.WindowsControls
{
    public delegate void AuthenticationRequiredHandler(object sender, AuthenticationRequiredEventArgs args);
}
