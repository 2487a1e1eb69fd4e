/*
 * Passes host, port, user name and password to an AuthenticationRequired handler and carries its
 * outputs back. CredentialsForm copies AuthenticationResult, IsPasswordExpired and Error after the
 * handler returns, and a non-null Error fails the login.
 */
using System;

namespace Meltavex.Libraries.WindowsControls
{
    /// <summary>
    /// Auth arguments.
    /// </summary>
    public class AuthenticationRequiredEventArgs
    {
        public string HostName;
        public int Port;
        public string UserName;
        public string Password;
        public object AuthenticationResult;
        public bool IsPasswordExpired;
        public Exception Error;

        public AuthenticationRequiredEventArgs(
            string hostname, int port, string userName, string password, object authenticationResult)
        {
            HostName = hostname;
            Port = port;
            UserName = userName;
            Password = password;
            AuthenticationResult = authenticationResult;
        }
    }
}
