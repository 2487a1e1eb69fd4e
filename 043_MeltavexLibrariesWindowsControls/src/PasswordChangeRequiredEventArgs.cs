/*
 * Carries host, port, user name and the old and new passwords to a PasswordChangeRequired handler.
 * CredentialsForm treats a non-null Error set by the handler as a failed change and shows it.
 */
using System;

namespace Meltavex.Libraries.WindowsControls
{
    public class PasswordChangeRequiredEventArgs
    {
        public string HostName;
        public int Port;
        public string UserName;
        public string OldPassword;
        public string NewPassword;
        public bool IsPasswordExpired;
        public Exception Error;

        public PasswordChangeRequiredEventArgs(
            string hostName, int port, string userName, string oldPassword, string newPassword)
        {
            HostName = hostName;
            Port = port;
            UserName = userName;
            OldPassword = oldPassword;
            NewPassword = newPassword;
        }
    }
}
