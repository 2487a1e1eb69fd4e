using System;

namespace Meltavex.Security
{
    /// <summary>
    /// The PACS server's login service, published as <see cref="ServiceNames.SecurityAuthentication"/>.
    /// The login methods throw the exceptions of Meltavex.Security.Exceptions when they refuse.
    /// </summary>
    public interface IAuthentication
    {
        /// <summary>
        /// The id of the system that authenticates the users of this server.
        /// </summary>
        Guid GetAuthenticatingSystemID();

        /// <summary>
        /// Logs in the Windows user the call comes from.
        /// </summary>
        AuthenticationToken Authenticate();

        /// <summary>
        /// Logs in with a user name and password; passwordExpired tells that the password must be
        /// changed now.
        /// </summary>
        AuthenticationToken Authenticate(string userName, string password, out bool passwordExpired);

        /// <summary>
        /// Logs in with a ticket that another logged in program got from <see cref="GetAuthenticationTicket"/>.
        /// </summary>
        AuthenticationToken Authenticate(Guid ticket);

        /// <summary>
        /// Logs in the limited use user with its encrypted token.
        /// </summary>
        AuthenticationToken AuthenticateWithEncryptedGuid(string userName, string encryptedGuid);

        /// <summary>
        /// Gets a ticket another program can log in with as the token's user.
        /// </summary>
        Guid GetAuthenticationTicket(AuthenticationToken token);

        /// <summary>
        /// Keeps the session alive and returns its new end (UTC).
        /// </summary>
        DateTime ReportActivity(AuthenticationToken token);

        bool IsValid(AuthenticationToken token);

        void LogOut(AuthenticationToken token);
    }
}
