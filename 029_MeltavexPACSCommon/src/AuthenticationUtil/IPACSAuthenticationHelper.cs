namespace Meltavex.PACS.Common.AuthenticationUtil
{
    /// <summary>
    /// Interface for authenticating a user logging into a PACS system
    /// </summary>
    public interface IPACSAuthenticationHelper
    {
        /// <summary>
        /// Authenticates the user.
        /// 1. Holding down the Alt key will prevent anyone from using the windows credentials.
        /// 2. Windows controls are used to facilitate the displaying of the login packet.
        /// 3. Login credentials are passed into this function for determining if the user has
        /// the privelages to log into the server and interact as well as being informed when
        /// the user's password is going to expire.
        /// 
        /// </summary>
        /// <param name="ipAddress">The IP address of the host.</param>
        /// <param name="port">The port at which the host is located.</param>
        /// <returns>Returns authentication success or failure for the user.</returns>
        bool AuthenticateUser(string ipAddress, int port);

        /// <summary>
        /// Attaches the stored authentication token for calls to remote objects.
        /// </summary>
        void SetupForRemotingCall();
    }
}
