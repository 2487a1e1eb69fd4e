using System;
using System.Linq;
using Meltavex.Libraries.WindowsControls;
using System.Windows.Forms;
using Meltavex.Security;
using Meltavex.Security.Exceptions;
using Meltavex.Common.Remoting;
using Meltavex.Instrumentation;
using System.Windows.Input;

namespace Meltavex.PACS.Common.AuthenticationUtil
{
    /// <summary>
    /// The login and validation logic for the PACS system.
    /// </summary>
    public class PACSAuthenticationHelper : IPACSAuthenticationHelper
    {
        #region Static Variables

        /// <summary>
        /// Shared by every instance, so one login replaces the token for the whole process.
        /// </summary>
        static AuthenticationToken m_Token = null;

        #endregion

        #region Public Methods
        //Performs authentication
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
        public bool AuthenticateUser(string ipAddress, int port)
        {
            // Caption for the login dialog, such as the product name followed by host and port.
            string loginText = string.Format("{0} {1} {2}", Application.ProductName, ipAddress, port);
       
            AuthenticationToken token = null;
            //Get the windows credentials unless an alt key is being pressed.
            if (!(Keyboard.IsKeyDown(Key.LeftAlt) || Keyboard.IsKeyDown(Key.RightAlt)))
            {
                try
                {                   
                    token = AuthenticationHelper.Authenticate(ipAddress, port);
                    //log out any old tokens.
                    if(m_Token != null)
                        AuthenticationHelper.LogOut(m_Token);
                    m_Token = token;
                    return true;
                }
                catch (InvalidUserException)
                {
                    //An unknown windows user falls through to the login form.
                }
                catch (Exception ex)
                {
                    MessageBox.Show(string.Format("Unable to log in using windows credentials on {0} {1}: {2}", ipAddress, port, ex.Message));
                }
            }
            
            using (CredentialsForm credentials = new CredentialsForm(ipAddress, port, loginText))
            {
                // Credentials entered here are not kept for later logins.
                credentials.AllowStoreCredentials = false;

                credentials.StartPosition = FormStartPosition.CenterScreen;
               
                credentials.AuthenticationRequired += PluginAuthenticationRequired; 
                credentials.ValidatePassword = e1 =>
                    {
                        IUserData userData = RemotingHelper.GetRemoteObject<IUserData>(Meltavex.Security.ServiceNames.UserData.ToString(), ipAddress, port);
                        AuthenticationToken authToken = e1.AuthToken as AuthenticationToken;
                        // token is the captured local, which is still null whenever the dialog is
                        // reached, so this check governs whether validation runs.
                        if(token != null && authToken != null)
                            userData.ValidatePassword(authToken.UserInformation.UserID, e1.Password);
                    };
                credentials.PasswordChangeRequired += PluginSetPassword;

                var result = credentials.ShowDialog();

                // Cancel returns false without touching the stored token.
                if (result == DialogResult.Cancel)
                {
                    return false;
                }

                try
                {
                    // A null result means the dialog closed without a successful login, which
                    // returns false.
                    token = credentials.AuthenticationResult as AuthenticationToken;
                    //if we're not null, they've correctly Authenticated
                    if (token != null)
                    {
                        // Attach comes before logging out the old token, so later remoting calls
                        // carry the new one.
                        AuthenticationHelper.Attach(token);
                        //log out any old tokens.
                        if (m_Token != null)
                            AuthenticationHelper.LogOut(m_Token);
                        m_Token = token;
                        return true;
                    }
                }
                catch (Exception ex)
                {
                    Logging.Default.Error(string.Format("Login failed for {0}", Application.ProductName), ex);

                    MessageBox.Show(string.Format("Unable to log in supplied credentials on {0} {1}: {2}", ipAddress, port, ex.Message));
                }

                return false;
            }
        }

        public void SetupForRemotingCall()
        {
            // Attaches whatever token is stored, which is null before any successful login.
            AuthenticationHelper.Attach(m_Token);
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Authenticates the entered user name and password against the remote host
        /// and hands the result back to the login form.
        /// </summary>
        /// <param name="sender">The object that is the sender of this event.</param>
        /// <param name="e">Event information to send to registered event handlers.</param>
        private void PluginAuthenticationRequired(object sender, AuthenticationRequiredEventArgs e)
        {
            try
            {
                // Errors are handed back to the form through e.Error rather than thrown.
                e.AuthenticationResult = AuthenticationHelper.Authenticate(e.HostName, e.Port, e.UserName, e.Password);
            }
            catch (Exception ex)
            {
                //Assigns the error for logging.
                e.Error = ex;
            }
        }

        /// <summary>
        /// Looks up the user on the remote host and attempts to store the new password there.
        /// </summary>
        /// <param name="sender">The object that is the sender of this event.</param>
        /// <param name="e">Event information to send to registered event handlers.</param>
        private void PluginSetPassword(object sender, PasswordChangeRequiredEventArgs e)
        {
            try
            {
                var vl = RemotingHelper.GetRemoteObject<IUserData>(Meltavex.Security.ServiceNames.UserData.ToString(), e.HostName, e.Port);

                int? userId = vl.GetUserID(e.UserName);
                // An unknown user name leaves the password unchanged and reports no error.
                if(userId != null)
                    vl.UpdatePassword(userId.Value, e.OldPassword, e.NewPassword);
            }
            catch (Exception ex)
            {
                e.Error = ex;
            }
        }
        #endregion
    }
}
