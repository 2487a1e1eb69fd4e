/*
 * Holds two read-write flags for what happens when a new user authenticates and when a session
 * expires.
 */
namespace Meltavex.PACS.Services
{
    public interface IPacsUserAuthentication
    {
        bool ForceRestartWhenNewUserAuthenticates
        {
            get;
            set;
        }

        bool ExitPacsIfNoSelectedWhenSessionExpires
        {
            get;
            set;
        }
    }
}
