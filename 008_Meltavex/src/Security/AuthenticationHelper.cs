using System;
using System.Runtime.Remoting.Messaging;
using Meltavex.Common.Remoting;

namespace Meltavex.Security
{
    /// <summary>
    /// Logs users in and out of a PACS server and attaches their session to the remoting calls
    /// of the thread.
    /// </summary>
    public static class AuthenticationHelper
    {
        private const string CallContextKey = "Meltavex.Security.AuthenticationToken";

        /// <summary>
        /// Logs in the current Windows user.
        /// </summary>
        public static AuthenticationToken Authenticate(string hostName, int port)
        {
            return Remember(GetService(hostName, port).Authenticate(), hostName, port);
        }

        /// <summary>
        /// Logs in with a user name and password.
        /// </summary>
        public static AuthenticationToken Authenticate(string hostName, int port, string userName, string password)
        {
            bool passwordExpired;
            return Authenticate(hostName, port, userName, password, out passwordExpired);
        }

        /// <summary>
        /// Logs in with a user name and password; passwordExpired tells that the password must be
        /// changed now.
        /// </summary>
        public static AuthenticationToken Authenticate(string hostName, int port, string userName, string password, out bool passwordExpired)
        {
            return Remember(GetService(hostName, port).Authenticate(userName, password, out passwordExpired), hostName, port);
        }

        /// <summary>
        /// Logs in with a ticket got from <see cref="GetAuthenticationTicket"/>.
        /// </summary>
        public static AuthenticationToken Authenticate(string hostName, int port, Guid ticket)
        {
            return Remember(GetService(hostName, port).Authenticate(ticket), hostName, port);
        }

        /// <summary>
        /// Logs in the limited use user with its encrypted token.
        /// </summary>
        public static AuthenticationToken AuthenticateWithEncryptedGuid(string hostName, int port, string userName, string encryptedGuid)
        {
            return Remember(GetService(hostName, port).AuthenticateWithEncryptedGuid(userName, encryptedGuid), hostName, port);
        }

        /// <summary>
        /// Gets a ticket another program can log in with as the token's user.
        /// </summary>
        public static Guid GetAuthenticationTicket(AuthenticationToken token)
        {
            return GetService(token.HostName, token.Port).GetAuthenticationTicket(token);
        }

        /// <summary>
        /// Keeps the session alive.
        /// </summary>
        /// <returns>When the session now ends (UTC).</returns>
        public static DateTime ReportActivity(AuthenticationToken token)
        {
            token.Expires = GetService(token.HostName, token.Port).ReportActivity(token);
            return token.Expires;
        }

        /// <summary>
        /// Whether the session is still open.
        /// </summary>
        /// <param name="token">The session.</param>
        /// <param name="askServer">False to judge by the session's end alone, true to ask the server too.</param>
        public static bool IsValid(AuthenticationToken token, bool askServer)
        {
            if (token == null || token.Expires <= DateTime.UtcNow)
            {
                return false;
            }
            return !askServer || GetService(token.HostName, token.Port).IsValid(token);
        }

        /// <summary>
        /// Makes the remoting calls of this thread, and of the threads it starts, carry the token;
        /// null stops that.
        /// </summary>
        public static void Attach(AuthenticationToken token)
        {
            if (token == null)
            {
                CallContext.FreeNamedDataSlot(CallContextKey);
            }
            else
            {
                CallContext.SetData(CallContextKey, token);
            }
        }

        /// <summary>
        /// Ends the session.
        /// </summary>
        public static void LogOut(AuthenticationToken token)
        {
            GetService(token.HostName, token.Port).LogOut(token);
        }

        private static IAuthentication GetService(string hostName, int port)
        {
            return RemotingHelper.GetRemoteObject<IAuthentication>(ServiceNames.SecurityAuthentication.ToString(), hostName, port);
        }

        private static AuthenticationToken Remember(AuthenticationToken token, string hostName, int port)
        {
            if (token != null)
            {
                token.HostName = hostName;
                token.Port = port;
            }
            return token;
        }
    }
}
