/*
 * Tests the authentication helper against an in-process login server reached through remoting, and
 * tests the merging of permission sets. The first test hosts LoginServer on a free loopback port
 * and logs in through the helper with a wrong password and then a right one. It then logs out and
 * reads the static LoggedOut field to see which token the server received. The second test merges
 * two permission lists and looks permissions up by name.
 */
using System;
using System.Net;
using System.Net.Sockets;
using Meltavex.Common.Remoting;
using Meltavex.PACS.Services;
using Meltavex.Security;
using Meltavex.Security.Exceptions;
using Xunit;

namespace Meltavex.Tests.Security
{
    public class AuthenticationHelperTests
    {
        // The PACS server's login service is not part of the project: this one knows one user.
        public class LoginServer : MarshalByRefObject, IAuthentication
        {
            /// <summary>
            /// Static, so the test can read the token ID that LogOut received without holding the
            /// hosted instance.
            /// </summary>
            public static Guid LoggedOut;

            public AuthenticationToken Authenticate(string userName, string password, out bool passwordExpired)
            {
                // Only one user name and password pair is accepted. Anything else throws, and the
                // test expects that exception type to reach the client.
                if (userName != "reader" || password != "secret")
                {
                    throw new InvalidUserOrPasswordException("wrong");
                }
                passwordExpired = false;
                // The token carries a fresh ID, UserID 7 and an expiry 30 minutes after the
                // current UTC time, and the assertions below rely on these.
                return new AuthenticationToken { TokenID = Guid.NewGuid(), Expires = DateTime.UtcNow.AddMinutes(30), UserInformation = new UserInfo { UserID = 7, UserName = userName } };
            }

            public void LogOut(AuthenticationToken token) { LoggedOut = token.TokenID; }
            /// <summary>
            /// This and every member below throws NotSupportedException, so the server handles only
            /// the password login and LogOut.
            /// </summary>
            public Guid GetAuthenticatingSystemID() { throw new NotSupportedException(); }
            public AuthenticationToken Authenticate() { throw new NotSupportedException(); }
            public AuthenticationToken Authenticate(Guid ticket) { throw new NotSupportedException(); }
            public AuthenticationToken AuthenticateWithEncryptedGuid(string userName, string encryptedGuid) { throw new NotSupportedException(); }
            public Guid GetAuthenticationTicket(AuthenticationToken token) { throw new NotSupportedException(); }
            public DateTime ReportActivity(AuthenticationToken token) { throw new NotSupportedException(); }
            public bool IsValid(AuthenticationToken token) { throw new NotSupportedException(); }
        }

        [Fact]
        public void LoginGivesATokenForTheUserAndLogOutReachesTheServerThatGaveIt()
        {
            // Binding to port 0 lets the system choose a free port. The port number is read and
            // the listener released so that the remoting host can take it.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            RemotingHelper.PrepareHost(port, false);
            RemotingHelper.HostObjectForRemoteAccess(new LoginServer(), ServiceNames.SecurityAuthentication.ToString());
            int hostPort = port;

            Assert.Throws<InvalidUserOrPasswordException>(() => AuthenticationHelper.Authenticate("127.0.0.1", hostPort, "reader", "guess"));

            AuthenticationToken token = AuthenticationHelper.Authenticate("127.0.0.1", hostPort, "reader", "secret");
            Assert.Equal(7, token.UserInformation.UserID);
            Assert.True(AuthenticationHelper.IsValid(token, false));

            AuthenticationHelper.LogOut(token);
            Assert.Equal(token.TokenID, LoginServer.LoggedOut);
        }

        [Fact]
        public void PermissionsOfSeveralSourcesMergeAndAreCheckedByName()
        {
            var merged = new PermissionSet();
            merged.Merge(new PermissionSet { Permissions = new[] { NovaPacsPermission.CreatePatientCDs.ToString() } });
            // CreatePatientCDs comes from both sets but is expected only once, so the merged list
            // holds two names.
            merged.Merge(new PermissionSet { Permissions = new[] { NovaPacsPermission.ExportImages.ToString(), NovaPacsPermission.CreatePatientCDs.ToString() } });

            Assert.True(merged.IsAuthorized(NovaPacsPermission.ExportImages));
            Assert.False(merged.IsAuthorized(NovaPacsPermission.DicomPrinting));
            Assert.Equal(2, merged.Permissions.Length);
        }
    }
}
