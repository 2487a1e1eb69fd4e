// Stand-in for the PACS server's sign-in service (SecurityAuthentication): one user, given when the
// server starts, logs in with its password and gets a session of one hour that activity renews; a
// sign-in as a Windows user is refused as an unknown user. A signed-in session is given tickets
// for the programs it starts (the dictation launcher carries one).
using System;
using System.Collections.Generic;
using Meltavex.Security;
using Meltavex.Security.Exceptions;

namespace Meltavex.Stubs.PacsServer
{
    public class AuthenticationService : MarshalByRefObject, IAuthentication
    {
        private static readonly TimeSpan SessionLength = TimeSpan.FromHours(1);
        private readonly Guid _systemId = Guid.NewGuid();
        private readonly string _userName;
        private readonly string _password;
        private readonly Dictionary<Guid, DateTime> _sessions = new Dictionary<Guid, DateTime>();

        public AuthenticationService(string userName, string password)
        {
            _userName = userName;
            _password = password;
        }

        public override object InitializeLifetimeService()
        {
            return null;
        }

        public Guid GetAuthenticatingSystemID()
        {
            return _systemId;
        }

        public AuthenticationToken Authenticate(string userName, string password, out bool passwordExpired)
        {
            passwordExpired = false;
            if (!string.Equals(userName, _userName, StringComparison.OrdinalIgnoreCase) || password != _password)
            {
                throw new InvalidUserOrPasswordException("The user name or password is not correct.");
            }
            var token = new AuthenticationToken
            {
                TokenID = Guid.NewGuid(),
                UserInformation = new UserInfo { UserID = 1, UserName = _userName },
                Expires = DateTime.UtcNow + SessionLength
            };
            lock (_sessions)
            {
                _sessions[token.TokenID] = token.Expires;
            }
            return token;
        }

        public DateTime ReportActivity(AuthenticationToken token)
        {
            if (!IsValid(token))
            {
                throw new InvalidUserException("The session has ended.");
            }
            lock (_sessions)
            {
                return _sessions[token.TokenID] = DateTime.UtcNow + SessionLength;
            }
        }

        public bool IsValid(AuthenticationToken token)
        {
            DateTime expires;
            lock (_sessions)
            {
                return _sessions.TryGetValue(token.TokenID, out expires) && expires > DateTime.UtcNow;
            }
        }

        public void LogOut(AuthenticationToken token)
        {
            lock (_sessions)
            {
                _sessions.Remove(token.TokenID);
            }
        }

        /// <summary>
        /// A new ticket for another program of the session's user; an ended session gets none.
        /// </summary>
        public Guid GetAuthenticationTicket(AuthenticationToken token)
        {
            if (!IsValid(token))
            {
                throw new InvalidUserException("The session has ended.");
            }
            return Guid.NewGuid();
        }

        /// <summary>
        /// The sign-in as the caller's Windows user: no Windows user is a user of this server.
        /// </summary>
        AuthenticationToken IAuthentication.Authenticate() { throw new InvalidUserException("No Windows user is a user of this server."); }
        AuthenticationToken IAuthentication.Authenticate(Guid ticket) { throw new NotSupportedException(); }
        AuthenticationToken IAuthentication.AuthenticateWithEncryptedGuid(string userName, string encryptedGuid) { throw new NotSupportedException(); }
    }
}
