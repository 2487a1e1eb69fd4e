/*
 * Holds one login's state as plain read/write properties: the auto-login flag, the credentials
 * dialog, and the tokens from before and after authentication.
 */
#region Using Directives

using Meltavex.Libraries.WindowsControls;
using Meltavex.Security;
#endregion Using Directives

namespace Meltavex.Applications.PacsViewer.AppCore
{
  public class UserAuthenticationSavedData
  {
    private bool _autoLogin;
    private CredentialsForm _credentialsDialog;
    private AuthenticationToken _token;
    private AuthenticationToken _previousToken;
    public bool AutoLogin { get { return _autoLogin; } set { _autoLogin = value; } }
    public CredentialsForm CredentialsDialog { get { return _credentialsDialog; } set { _credentialsDialog = value; } }
    public AuthenticationToken PreviousToken { get { return _previousToken; } set { _previousToken = value; } }
    /// <summary>
    /// Backed by _token; PreviousToken has its own field, so setting one leaves the other
    /// unchanged.
    /// </summary>
    public AuthenticationToken NewToken { get { return _token; } set { _token = value; } }
  }
}
