/*
 * Login dialog that collects a user name and password and hands them to the AuthenticationRequired
 * handler on a worker thread. It can also keep them in the Windows Credential Manager under a
 * "host:port" target. The constructor reads any stored credential through ManageableCredential,
 * which wraps CredRead and CredWrite and converts between the managed CREDENTIAL and the
 * pointer-based _CREDENTIAL structures. The OK button, AutoLogin on show and TryAutoLogin all go
 * through ValidateInput, which waits up to a second before showing a cancel dialog and then copies
 * the handler's result, expiry flag and error into fields. An expired password leads to
 * ChangePassword, which raises PasswordChangeRequired and logs in again with the new password;
 * credentials reach the Windows store only when remembering is requested.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Threading;
using Microsoft.Win32.SafeHandles;
using System.Security;

namespace Meltavex.Libraries.WindowsControls
{
    /// <summary>
    /// OnLoad requires an AuthenticationRequired handler and either both or neither of
    /// PasswordChangeRequired and ValidatePassword. After the dialog closes, callers read
    /// AuthenticationResult, Error and IsPasswordExpired.
    /// </summary>
    public class CredentialsForm : Form
    {
        #region Manageable credentials (Windows Credentials Manager)
        /// <summary>
        /// See http://msdn.microsoft.com/en-us/library/windows/desktop/aa374788(v=vs.85).aspx
        /// </summary>
        private enum CRED_TYPE : uint
        {
            /// <summary>
            /// GENERIC is the type passed to CredRead and written by both _CREDENTIAL.Create and
            /// WriteCredential.
            /// </summary>
            GENERIC = 0x00000001,
            DOMAIN_PASSWORD = 0x00000002,
            DOMAIN_CERTIFICATE = 0x00000003,
            DOMAIN_VISIBLE_PASSWORD = 0x00000004
        }

        /// <summary>
        /// See http://msdn.microsoft.com/en-us/library/windows/desktop/aa374788(v=vs.85).aspx
        /// </summary>
        private enum CRED_PERSIST : uint
        {
            SESSION = 0x00000001,
            /// <summary>
            /// LOCAL_MACHINE is the persistence set on every written credential, so the credential
            /// is kept for later logon sessions on this machine.
            /// </summary>
            LOCAL_MACHINE = 0x00000002,
            ENTERPRISE = 0x00000003
        }

        /// <summary>
        /// Native CREDENTIAL structure. This structure need to be marshalled to a managed
        /// struct to avoid memory access violation.
        /// See http://msdn.microsoft.com/en-us/library/windows/desktop/aa374788(v=vs.85).aspx
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        struct CREDENTIAL
        {
            /// <summary>
            /// Managed view of a credential: the strings here are ordinary managed strings,
            /// converted to and from native pointers through _CREDENTIAL.
            /// </summary>
            public uint Flags;
            public uint Type;
            public string TargetName;
            public string Comment;
            public System.Runtime.InteropServices.ComTypes.FILETIME LastWritten;
            /// <summary>
            /// Size of the secret in bytes, not characters: an 8-char UTF-16 password gives 16.
            /// </summary>
            public uint CredentialBlobSize;
            public string CredentialBlob;
            public uint Persist;
            public uint AttributeCount;
            public IntPtr Attributes;
            public string TargetAlias;
            public string UserName;
        };

        /// <summary>
        /// Used to marshal native CREDENTIAL struct to a managed struct.
        /// See http://msdn.microsoft.com/en-us/library/windows/desktop/aa374788(v=vs.85).aspx
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        struct _CREDENTIAL
        {
            /// <summary>
            /// Same field order as CREDENTIAL but with raw pointers, so it matches the native
            /// layout that CredRead returns and CredWrite expects.
            /// </summary>
            public uint Flags;
            public uint Type;
            public IntPtr TargetName;
            public IntPtr Comment;
            public System.Runtime.InteropServices.ComTypes.FILETIME LastWritten;
            public uint CredentialBlobSize;
            public IntPtr CredentialBlob;
            public uint Persist;
            public uint AttributeCount;
            public IntPtr Attributes;
            public IntPtr TargetAlias;
            public IntPtr UserName;

            /// <summary>
            /// Builds the native form for writing. Type and Persist are forced to GENERIC and
            /// LOCAL_MACHINE whatever cred holds, comment, alias and attributes are cleared, and
            /// the three strings are copied into COM task memory as null-terminated UTF-16.
            /// </summary>
            static internal _CREDENTIAL Create(CREDENTIAL cred)
            {
                _CREDENTIAL _cred = new _CREDENTIAL();
                _cred.AttributeCount = 0;
                _cred.Attributes = IntPtr.Zero;
                _cred.Comment = IntPtr.Zero;
                _cred.TargetAlias = IntPtr.Zero;
                _cred.Type = (uint) CRED_TYPE.GENERIC;
                _cred.Persist = (uint)CRED_PERSIST.LOCAL_MACHINE;

                // The byte size is taken from the caller unchanged and does not count the
                // terminator that StringToCoTaskMemUni appends.
                _cred.CredentialBlobSize = cred.CredentialBlobSize;
                _cred.TargetName = Marshal.StringToCoTaskMemUni(cred.TargetName);
                _cred.CredentialBlob = Marshal.StringToCoTaskMemUni(cred.CredentialBlob);
                _cred.UserName = Marshal.StringToCoTaskMemUni(cred.UserName);
                return _cred;
            }
        };

        /// <summary>
        /// Win32 CredWrite API.
        /// Creates a new credential or modifies an existing credential in the user's credential set.
        /// The new credential is associated with the logon session of the current token.
        /// The token must not have the user's security identifier (SID) disabled.
        /// See http://msdn.microsoft.com/en-us/library/windows/desktop/aa374804(v=vs.85).aspx
        /// </summary>
        [DllImport("Advapi32.dll", EntryPoint = "CredWriteW", SetLastError = true, CharSet = CharSet.Unicode)]
        static private extern bool CredWrite([In] ref _CREDENTIAL userCredential, [In] UInt32 flags);

        /// <summary>
        /// Win32 CredRead API.
        /// Reads a credential from the user's credential set.
        /// The credential set used is the one associated with the logon session of the current token.
        /// The token must not have the user's security identifier (SID) disabled.
        /// </summary>
        [DllImport("Advapi32.dll", EntryPoint = "CredReadW", SetLastError = true, CharSet = CharSet.Unicode)]
        static private extern bool CredRead(string target, uint type, int reservedFlag, out IntPtr credentialPtr);

        /// <summary>
        /// Frees a buffer returned by any of the credentials management functions.
        /// See http://msdn.microsoft.com/en-us/library/windows/desktop/aa374796(v=vs.85).aspx
        /// </summary>
        /// <returns>True if successful, false otherwise</returns>
        [DllImport("Advapi32.dll", SetLastError=true)]
        static private extern bool CredFree([In] IntPtr cred);

        /// <summary>
        /// Safe handle to CREDENTIAL in unmanaged code
        /// </summary>
        private sealed class SafeCredentialHandle : CriticalHandleZeroOrMinusOneIsInvalid
        {
            /// <summary>
            /// Takes ownership of a buffer returned by CredRead; disposing the handle frees it
            /// through ReleaseHandle.
            /// </summary>
            internal SafeCredentialHandle(IntPtr preexistingHandle)
            {
                SetHandle(preexistingHandle);
            }

            /// <summary>
            /// Copies every string out of the native buffer into managed strings, so the result
            /// stays valid after the handle frees that buffer. Throws if the handle is zero or -1.
            /// </summary>
            internal CREDENTIAL GetCredential()
            {
                if (!IsInvalid)
                {
                    // Get the Credential from the mem location
                    _CREDENTIAL cred = (_CREDENTIAL)Marshal.PtrToStructure(handle, typeof(_CREDENTIAL));

                    // Create a CREDENTIAL from the MEM CREDENTIAL
                    CREDENTIAL ret = new CREDENTIAL();
                    ret.CredentialBlobSize = cred.CredentialBlobSize;
                    // The blob is counted in bytes and is read as exactly that many UTF-16 chars,
                    // not up to a terminator: a 12-byte blob yields a 6-char string.
                    ret.CredentialBlob = Marshal.PtrToStringUni(cred.CredentialBlob, (int)cred.CredentialBlobSize / 2);
                    ret.UserName = Marshal.PtrToStringUni(cred.UserName);
                    ret.TargetName = Marshal.PtrToStringUni(cred.TargetName);
                    ret.TargetAlias = Marshal.PtrToStringUni(cred.TargetAlias);
                    ret.Type = cred.Type;
                    ret.Flags = cred.Flags;
                    ret.Persist = cred.Persist;
                    return ret;
                }
                else
                {
                    throw new InvalidOperationException("Invalid CriticalHandle!");
                }
            }

            /// <summary>
            /// Frees the CredRead buffer once and marks the handle invalid; returns false when
            /// there was nothing valid to free.
            /// </summary>
            override protected bool ReleaseHandle()
            {
                if (!IsInvalid)
                {
                    CredentialsForm.CredFree(handle);
                    SetHandleAsInvalid();
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Managed user credentials
        /// </summary>
        private class ManageableCredential : IDisposable
        {
            /// <summary>
            /// Target name of the credential.
            /// </summary>
            string key;

            /// <summary>
            /// Constructor
            /// </summary>
            /// <param name="key">Target name of the credential.</param>
            public ManageableCredential(string key)
            {
                // Null and empty target names are rejected before any native call.
                if (string.IsNullOrEmpty(key))
                    throw new NotSupportedException("key cannot be null");

                // The key is kept for Store. The constructor then loads any existing credential
                // for it, so UserName and CredentialBlob start filled, or null when none exists.
                this.key = key;
                
                // Read existing values from Win32.
                ReadCredential(this, this.key);
            }

            /// <summary>
            /// Login name
            /// </summary>
            public string UserName { get; set; }

            /// <summary>
            /// Password
            /// </summary>
            public string CredentialBlob { get; set; }

            /// <summary>
            /// Update the native manageable credential with updated data.
            /// </summary>
            public void Store()
            {
                // Persists the current UserName and CredentialBlob; setting those properties alone
                // changes nothing in the Windows store.
                WriteCredential(this, this.key);
            }

            /// <summary>
            /// The CredWrite function creates a new credential or modifies an existing credential in the user's credential set. The new credential is associated with the logon session of the current token.
            /// </summary>
            /// <param name="credential">The credential to be stored.</param>
            /// <returns>0 if successful</returns>
            static internal int WriteCredential(ManageableCredential credential, string key)
            {
                // The secret is limited to 512 bytes of UTF-16: a 256-char password is 512 bytes
                // and passes, while a 257-char one is 514 bytes and throws.
                if (Encoding.Unicode.GetBytes(credential.CredentialBlob).Length > 512)
                {
                    throw new ArgumentOutOfRangeException("The secret message has exceeded 512 bytes.");
                }
                else
                {
                    // The managed struct is filled first and then converted to pointers by
                    // _CREDENTIAL.Create; comment, alias and attributes stay empty.
                    CREDENTIAL credential1 = new CREDENTIAL();
                    credential1.TargetName = key;
                    credential1.CredentialBlob = credential.CredentialBlob;
                    credential1.CredentialBlobSize = (UInt32)Encoding.Unicode.GetBytes(credential.CredentialBlob).Length;
                    credential1.AttributeCount = 0;
                    credential1.Attributes = IntPtr.Zero;
                    credential1.Comment = null;
                    credential1.TargetAlias = null;
                    credential1.Type = (UInt32)CRED_TYPE.GENERIC;
                    credential1.Persist = (UInt32)CRED_PERSIST.LOCAL_MACHINE;
                    credential1.UserName = credential.UserName;

                    // Write the info into the CredMan storage.  CredWriteW is the Unicode
                    // version of CredWrite.
                    _CREDENTIAL _credential = _CREDENTIAL.Create(credential1);
                    bool written = CredWrite(ref _credential, 0);
                    // The error code is read right after the native call, before another call can
                    // overwrite it. Success returns 0 and failure throws with that code.
                    int lastError = Marshal.GetLastWin32Error();
                    if (written)
                    {
                        return 0;
                    }
                    else
                    {
                        throw new Exception(string.Format("CredWrite failed with the error code {0}.", lastError));
                    }
                }
            }

            /// <summary>
            /// The CredRead function reads a credential from the user's credential set.
            /// </summary>
            /// <param name="credential">The credential to be read.</param>
            static private void ReadCredential(ManageableCredential credential, string key)
            {
                IntPtr credPointer;
                // Only a GENERIC credential with this exact target name is looked up.
                bool read = CredRead(key, (uint)CRED_TYPE.GENERIC, 0, out credPointer);
                int lastError = Marshal.GetLastWin32Error();
                if (read)
                {
                    // The handle frees the native buffer when the using block ends, after
                    // GetCredential has already copied the strings out.
                    using (SafeCredentialHandle credentialHandle = new SafeCredentialHandle(credPointer))
                    {
                        CREDENTIAL storedCredential = credentialHandle.GetCredential();
                        credential.UserName = storedCredential.UserName;
                        credential.CredentialBlob = storedCredential.CredentialBlob;
                    }
                }
                else if (lastError != (int)0x00000490 /*ERROR_NOT_FOUND*/)
                {
                    // A missing credential (ERROR_NOT_FOUND) leaves both properties null without
                    // an error; any other failure throws with the Win32 code.
                    throw new Exception(string.Format("ReadCred failed with the error code {0}.", lastError));
                }
            }

            public void Dispose()
            {
                // Nothing to dispose
            }
        }
        #endregion

        #region Fields
        /// <summary>
        /// Host name.
        /// </summary>
        private string _hostName;

        /// <summary>
        /// Port.
        /// </summary>
        private int _port = 0;

        /// <summary>
        /// Login result.
        /// </summary>
        private object _authenticationResult;

        /// <summary>
        /// Login exception.
        /// </summary>
        private Exception _loginException = null;

        /// <summary>
        /// Cancel dialog showed when login trying is in progress.
        /// </summary>
        private AsyncCancelForm asyncCancel;
        #endregion

        #region Child controls
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;
        /// <summary>
        /// Backing field for the AuthenticationRequired event; it changes only through the
        /// compare-exchange loops in the event's add and remove accessors.
        /// </summary>
        private AuthenticationRequiredHandler authenticationRequired = null;
        private PasswordChangeRequiredHandler passwordChangeRequired = null;
        /// <summary>
        /// Set through the ValidatePassword property and forwarded to NewPasswordDialog in
        /// ChangePassword.
        /// </summary>
        private PasswordValidationHandler passwordValidation = null;
        /// <summary>
        /// Created by the host/port constructor. It is null after the parameterless constructor, in
        /// which case Store, AutoLogin, TryAutoLogin and persisting in ValidateCredentials do
        /// nothing.
        /// </summary>
        private ManageableCredential _credentialManager;
        /// <summary>
        /// Mirrors AllowStoreCredentials; OnShown attempts AutoLogin only while it is true.
        /// </summary>
        private bool allowStoreCredentials = true;
        /// <summary>
        /// Written by the worker thread in AuthenticationRequiredCaller and read on the UI thread
        /// after ValidateInput's wait returns.
        /// </summary>
        private bool _isPasswordExpired = false;
        private System.Windows.Forms.Label loginNameLabel;
        private System.Windows.Forms.Label passwordLabel;
        private System.Windows.Forms.TextBox _loginNameTB;
        private System.Windows.Forms.TextBox _passwordTB;
        private System.Windows.Forms.Button okButton;
        private System.Windows.Forms.CheckBox _rememberCredentials;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.Panel _buttonPanel;
        private System.Windows.Forms.Panel _credentialsPanel;
        private System.Windows.Forms.Panel _autoLoginPanel;
        /// <summary>
        /// Set by LoginWithStoredCredentials. It gates AutoLogin and TryAutoLogin and makes OnLoad
        /// tick the remember box.
        /// </summary>
        private bool loginWithStoreCredentials = false;
        private System.Windows.Forms.Button cancelButton;
        #endregion

        #region Public methods
        /// <summary>
        /// Builds only the controls; with no host and port no credential manager is created, so
        /// nothing is read or stored.
        /// </summary>
        public CredentialsForm()
        {
            ///
            /// Required for Windows Form Designer support
            ///
            InitializeComponent();
        }

        /// <summary>
        /// Initializes a new instance of the CredentialsForm.
        /// </summary>
        /// <param name="hostname">Service host name.</param>
        /// <param name="port">IP port.</param>
        /// <param name="title">Window title.</param>
        public CredentialsForm(string hostname, int port, string title)
            : this()
        {
            // Host and port go into every event args object and form the credential target name.
            _hostName = hostname;
            _port = port;
            Text = title;

            // Read any previously stored credentials.
            if (_credentialManager == null)
            {
                // The target is "host:port", so host db with port 5432 gives db:5432. Any CredRead
                // failure other than not-found throws out of this constructor.
                _credentialManager = InifitializeStoredCredentialManager(string.Format("{0}:{1}", _hostName, _port));
            }
        }

        /// <summary>
        /// Gets or sets the object that will handle the AuthenticationRequired event.
        /// </summary>
        /// <returns>
        /// AuthenticationRequiredHandler Gets or sets the event handler that will handle AuthenticationRequired events.
        /// </returns>
        public event AuthenticationRequiredHandler AuthenticationRequired
        {
            // Lock-free add: combines the handler into a snapshot and publishes it with
            // CompareExchange. If another thread changed the field in between, it retries, so no
            // concurrent add or remove is lost.
            add
            {
                AuthenticationRequiredHandler _current = authenticationRequired;
                AuthenticationRequiredHandler _new;
                AuthenticationRequiredHandler _check;
                do
                {
                    _check = _current;
                    _new = (AuthenticationRequiredHandler)System.Delegate.Combine(_check, value);
                    _current = System.Threading.Interlocked.CompareExchange<AuthenticationRequiredHandler>(ref authenticationRequired, _new, _check);
                } while ((object)_current != (object)_check);
            }
            // Same retry loop as add, using Delegate.Remove; removing a handler that was never
            // added leaves the delegate unchanged.
            remove
            {
                AuthenticationRequiredHandler _current = authenticationRequired;
                AuthenticationRequiredHandler _new;
                AuthenticationRequiredHandler _check;
                do
                {
                    _check = _current;
                    _new = (AuthenticationRequiredHandler)System.Delegate.Remove(_check, value);
                    _current = System.Threading.Interlocked.CompareExchange<AuthenticationRequiredHandler>(ref authenticationRequired, _new, _check);
                } while ((object)_current != (object)_check);
            }
        }

        /// <summary>
        /// Gets or sets the object that will handle the PasswordChangeRequired event.
        /// </summary>
        /// <returns>
        /// PasswordChangeRequiredHandler Gets or sets the event handler that will handle PasswordChangeRequired events.
        /// </returns>
        public event PasswordChangeRequiredHandler PasswordChangeRequired
        {
            // Same compare-exchange pattern as AuthenticationRequired, applied to the
            // PasswordChangeRequired field.
            add
            {
                PasswordChangeRequiredHandler _current = passwordChangeRequired;
                PasswordChangeRequiredHandler _new;
                PasswordChangeRequiredHandler _check;
                do
                {
                    _check = _current;
                    _new = (PasswordChangeRequiredHandler)System.Delegate.Combine(_check, value);
                    _current = System.Threading.Interlocked.CompareExchange<PasswordChangeRequiredHandler>(ref passwordChangeRequired, _new, _check);
                } while ((object)_current != (object)_check);
            }
            remove
            {
                PasswordChangeRequiredHandler _current = passwordChangeRequired;
                PasswordChangeRequiredHandler _new;
                PasswordChangeRequiredHandler _check;
                do
                {
                    _check = _current;
                    _new = (PasswordChangeRequiredHandler)System.Delegate.Remove(_check, value);
                    _current = System.Threading.Interlocked.CompareExchange<PasswordChangeRequiredHandler>(ref passwordChangeRequired, _new, _check);
                } while ((object)_current != (object)_check);
            }
        }

        /// <summary>
        /// Gets or sets the object that will handle the PasswordValidation event.
        /// 
        /// This event should be assigned by consumer of this dialog to provide
        /// password validation based on their own password policies.
        /// </summary>
        /// <returns>
        /// PasswordValidationHandler Gets or sets the event handler that will handle PasswordValidation events.
        /// </returns>
        public PasswordValidationHandler ValidatePassword
        {
            // The getter is private: only OnLoad's pairing check and ChangePassword read this
            // handler.
            private get
            {
                return passwordValidation;
            }
            set
            {
                passwordValidation = value;
            }
        }

        /// <summary>
        /// Gets the authentication result.
        /// </summary>
        public object AuthenticationResult
        {
            get
            {
                // While the password is expired the result is hidden, so ValidateCredentials does
                // not accept the dialog.
                if (this.IsPasswordExpired)
                    return null;

                return _authenticationResult;
            }
        }

        /// <summary>
        /// Gets an exception occured during login.
        /// </summary>
        public Exception Error
        {
            get
            {
                // Holds the Error reported by the last AuthenticationRequired call; ValidateInput
                // clears it to null before each attempt.
                return _loginException;
            }
        }

        /// <summary>
        /// Indicated that if function should return true then login is finished while password shoult be modified.
        /// </summary>
        public bool IsPasswordExpired
        {
            get
            {
                // Updated from the handler's IsPasswordExpired on every authentication call,
                // including the repeat login after a password change.
                return _isPasswordExpired;
            }
        }

        /// <summary>
        /// Determines visibility of "Remember credentials" checkbox.
        /// </summary>
        public bool AllowStoreCredentials
        {
            get
            {
                return this.allowStoreCredentials;
            }
            // Hides or shows the panel and checkbox together. Because OnShown checks this flag,
            // false also prevents automatic login when the dialog is shown.
            set
            {
                this.allowStoreCredentials = value;
                if (this.allowStoreCredentials)
                {
                    _autoLoginPanel.Visible = true;
                    _rememberCredentials.Enabled = true;
                    _rememberCredentials.Visible = true;
                }
                else
                {
                    _autoLoginPanel.Visible = false;
                    _rememberCredentials.Enabled = false;
                    _rememberCredentials.Visible = false;
                }
            }
        }

        /// <summary>
        /// Determines whether dialog should login with stored credentials automatically.
        /// </summary>
        public bool LoginWithStoredCredentials
        {
            set
            {
                // OnLoad and OnShown read this when the dialog is shown, so set it beforehand;
                // TryAutoLogin also reads it.
                this.loginWithStoreCredentials = value;
            }
        }

        public bool ForceRememberCredentials
        {
            set
            {
                // True ticks the box and locks it so the user cannot opt out; false unticks and
                // unlocks it.
                this._rememberCredentials.Checked = value;
                this._rememberCredentials.Enabled = !value;
            }
        }

        public bool RememberCredentials
        {
            get
            {
                // Reflects the checkbox, which OnLoad or ForceRememberCredentials may have ticked
                // as well as the user.
                return this._rememberCredentials.Checked;
            }
        }
        #endregion

        #region Form events
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // Without this handler, ValidateInput would do nothing beyond the empty-field checks,
            // so showing the dialog without one throws.
            if (this.authenticationRequired == null)
            {
                throw new ArgumentNullException("AuthenticationRequired event must be assigned");
            }
            // The two password-change hooks are all-or-nothing: setting exactly one of them
            // throws, since ChangePassword uses both.
            if ((this.passwordChangeRequired == null && this.ValidatePassword != null) ||
                (this.passwordChangeRequired != null && this.ValidatePassword == null))
            {
                throw new ArgumentNullException("PasswordChangeRequired and ValidatePassword events must both be assigned.");
            }
            
            if (this.loginWithStoreCredentials)
            {
                // Stored-credential login also ticks the remember box, so a login made through OK
                // is written back to the store.
                this._rememberCredentials.Checked = true;
            }

            this.BringToFront();
            this.Activate();
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);

            if (this.allowStoreCredentials)
            {
                // AutoLogin runs once the form is visible; it either closes the dialog with OK or
                // leaves it open for manual input.
                AutoLogin();
            }
        }
        #endregion

        #region Form invisible components
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (this.components != null)
                {
                    this.components.Dispose();
                }

                if (_credentialManager != null)
                {
                    // The credential manager is disposed together with the designer components.
                    _credentialManager.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CredentialsForm));
            this.loginNameLabel = new System.Windows.Forms.Label();
            this.passwordLabel = new System.Windows.Forms.Label();
            this._loginNameTB = new System.Windows.Forms.TextBox();
            this._passwordTB = new System.Windows.Forms.TextBox();
            this.okButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            this._rememberCredentials = new System.Windows.Forms.CheckBox();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this._credentialsPanel = new System.Windows.Forms.Panel();
            this._buttonPanel = new System.Windows.Forms.Panel();
            this._autoLoginPanel = new System.Windows.Forms.Panel();
            this.tableLayoutPanel1.SuspendLayout();
            this._credentialsPanel.SuspendLayout();
            this._buttonPanel.SuspendLayout();
            this._autoLoginPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // loginNameLabel
            // 
            resources.ApplyResources(this.loginNameLabel, "loginNameLabel");
            this.loginNameLabel.Name = "loginNameLabel";
            // 
            // passwordLabel
            // 
            resources.ApplyResources(this.passwordLabel, "passwordLabel");
            this.passwordLabel.Name = "passwordLabel";
            // 
            // _loginNameTB
            // 
            resources.ApplyResources(this._loginNameTB, "_loginNameTB");
            this._loginNameTB.Name = "_loginNameTB";
            this._loginNameTB.Enter += new System.EventHandler(this.tb_Enter);
            // 
            // _passwordTB
            // 
            resources.ApplyResources(this._passwordTB, "_passwordTB");
            this._passwordTB.Name = "_passwordTB";
            this._passwordTB.Enter += new System.EventHandler(this.tb_Enter);
            // 
            // okButton
            // 
            resources.ApplyResources(this.okButton, "okButton");
            this.okButton.Name = "okButton";
            this.okButton.Click += new System.EventHandler(this.Ok_Click);
            // 
            // cancelButton
            // 
            resources.ApplyResources(this.cancelButton, "cancelButton");
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Name = "cancelButton";
            // 
            // _rememberCredentials
            // 
            resources.ApplyResources(this._rememberCredentials, "_rememberCredentials");
            this._rememberCredentials.Name = "_rememberCredentials";
            this._rememberCredentials.UseVisualStyleBackColor = true;
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
            this.tableLayoutPanel1.Controls.Add(this._credentialsPanel, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this._buttonPanel, 0, 2);
            this.tableLayoutPanel1.Controls.Add(this._autoLoginPanel, 0, 1);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // _credentialsPanel
            // 
            this._credentialsPanel.Controls.Add(this.loginNameLabel);
            this._credentialsPanel.Controls.Add(this.passwordLabel);
            this._credentialsPanel.Controls.Add(this._passwordTB);
            this._credentialsPanel.Controls.Add(this._loginNameTB);
            resources.ApplyResources(this._credentialsPanel, "_credentialsPanel");
            this._credentialsPanel.Name = "_credentialsPanel";
            // 
            // _buttonPanel
            // 
            this._buttonPanel.Controls.Add(this.okButton);
            this._buttonPanel.Controls.Add(this.cancelButton);
            resources.ApplyResources(this._buttonPanel, "_buttonPanel");
            this._buttonPanel.Name = "_buttonPanel";
            // 
            // _autoLoginPanel
            // 
            this._autoLoginPanel.Controls.Add(this._rememberCredentials);
            resources.ApplyResources(this._autoLoginPanel, "_autoLoginPanel");
            this._autoLoginPanel.Name = "_autoLoginPanel";
            // 
            // CredentialsForm
            // 
            this.AcceptButton = this.okButton;
            resources.ApplyResources(this, "$this");
            this.CancelButton = this.cancelButton;
            this.ControlBox = false;
            this.Controls.Add(this.tableLayoutPanel1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "CredentialsForm";
            this.tableLayoutPanel1.ResumeLayout(false);
            this._credentialsPanel.ResumeLayout(false);
            this._credentialsPanel.PerformLayout();
            this._buttonPanel.ResumeLayout(false);
            this._autoLoginPanel.ResumeLayout(false);
            this._autoLoginPanel.PerformLayout();
            this.ResumeLayout(false);
        }
        #endregion

        #region Fields accessors

        /// <summary>
        /// Host name.
        /// </summary>
        protected string HostName
        {
            set
            {
                _hostName = value;
            }
        }

        /// <summary>
        /// Port name.
        /// </summary>
        protected int Port
        {
            set
            {
                _port = value;
            }
        }
        #endregion

        /// <summary>
        /// Invokes authentication procedure and shows waiting dialog if needed.
        /// </summary>
        /// <param name="userName">User name splitted by domain.</param>
        /// <param name="password">Password.</param>
        protected void ValidateInput(string userName, string password)
        {
            // Empty fields throw a localized message before any handler runs; ValidateCredentials
            // catches it and shows it in an error box.
            if (userName.Length == 0)
            {
                throw new Exception(Strings.R_CredentialsForm0001);
            }

            if (password.Length == 0)
            {
                throw new Exception(Strings.R_CredentialsForm0002);
            }

            // With no AuthenticationRequired handler, nothing is authenticated or stored and the
            // method returns normally.
            if (this.authenticationRequired != null)
            {
                // Fire the user's AuthenticationRequired event asynchronously.
                _authenticationResult = null;
                // Results of a previous attempt are cleared, so no stale result or error can be
                // read after this call.
                _loginException = null;

                AuthenticationRequiredCallerDelegate authRequiredCaller = new AuthenticationRequiredCallerDelegate(
                    AuthenticationRequiredCaller);
                // The handler runs through the delegate's BeginInvoke on a pool thread, leaving
                // this UI thread free to show the wait UI. The handler therefore runs off the
                // thread that owns this form's controls.
                IAsyncResult res = authRequiredCaller.BeginInvoke(userName, password, null, null);

                this.Cursor = Cursors.WaitCursor;
                // The form is disabled while waiting, so its buttons cannot start a second
                // attempt.
                this.Enabled = false;
                try
                {
                    // A login that finishes within 1000 ms never shows the cancel dialog; a slower
                    // one opens AsyncCancelForm modally with the call's wait handle.
                    if (!res.AsyncWaitHandle.WaitOne(1000, false))
                    {
                        this.Cursor = Cursors.Default;
                        // Создаем свою версию диалога прерывания (асинхронного ожидания)
                        asyncCancel = new AsyncCancelForm(this.Text, Strings.R_CredentialsForm0003, res.AsyncWaitHandle);
                        asyncCancel.ShowDialog(this);
                        asyncCancel.Dispose();
                        asyncCancel = null;
                    }
                }
                finally
                {
                    // Cursor and enabled state are restored whether the wait ended normally or
                    // threw.
                    this.Cursor = Cursors.Default;
                    this.Enabled = true;
                }

                if (_loginException == null) // Если исключения при вызове AuthenticationRequired не было
                {
                    // Only the manager's in-memory UserName and CredentialBlob change here; they
                    // reach the Windows store only when ValidateCredentials calls Store on the
                    // manager.
                    Store(userName, password);
                }
                else
                {
                    // The handler's Error is rethrown on the UI thread, where ValidateCredentials
                    // either shows it or rethrows it.
                    throw _loginException;
                }
            }
        }

        /// <summary>
        /// Invoke AuthenticationRequired procedure.
        /// </summary>
        /// <param name="userName">User name.</param>
        /// <param name="password">Password.</param>
        private void AuthenticationRequiredCaller(string userName, string password)
        {
            // Runs on the worker thread: packs host, port, inputs and the current
            // AuthenticationResult into event args and lets the handler fill in its outputs. It
            // then copies the result, expiry flag and error into fields for ValidateInput to read.
            AuthenticationRequiredEventArgs eventArgs = new AuthenticationRequiredEventArgs(
                this._hostName, this._port, userName, password, this.AuthenticationResult);

            // The handler reports failure by setting eventArgs.Error, which ValidateInput later
            // rethrows.
            authenticationRequired(this, eventArgs);

            _authenticationResult = eventArgs.AuthenticationResult;
            _isPasswordExpired = eventArgs.IsPasswordExpired;
            _loginException = eventArgs.Error;
        }

        /// <summary>
        /// Does nothing unless both ValidatePassword and PasswordChangeRequired are set. Otherwise
        /// it asks the user, then loops on NewPasswordDialog until a change succeeds or that dialog
        /// is cancelled.
        /// </summary>
        protected void ChangePassword(string userName, string password)
        {
            if (ValidatePassword != null && passwordChangeRequired != null)
            {
                NewPasswordDialog newPasswordDialog = new NewPasswordDialog(this.AuthenticationResult);
                // The dialog's ValidatePassword event is wired to this form's handler, so new
                // passwords are checked with the caller's policy.
                newPasswordDialog.ValidatePassword += this.ValidatePassword;
                DialogResult isChangePassword = MessageBox.Show(
                    this.Parent, Strings.CredentialsForm_ChangePassword,
                    Strings.CredentialsForm_ChangePasswordTitle,
                    MessageBoxButtons.OKCancel,
                    MessageBoxIcon.Asterisk);

                if (DialogResult.OK == isChangePassword)
                {
                    // The same dialog instance is shown again after each failed change.
                    bool _continue = true;
                    while (_continue)
                    {
                        // Spawns NewPasswordDialog that asks for new password and allows to input it.
                        // NewPasswordDialog also validates password for wrong format.
                        if (newPasswordDialog.ShowDialog(this.Parent) == DialogResult.OK)
                        {
                            // Fire event that changes password (on server side)
                            PasswordChangeRequiredEventArgs changePasswordEventArgs = new PasswordChangeRequiredEventArgs(
                                this._hostName, this._port, userName, password, newPasswordDialog.NewPassword);

                            // Unlike AuthenticationRequired, this handler runs synchronously on
                            // the UI thread.
                            passwordChangeRequired(this, changePasswordEventArgs);
                            
                            // On success the new password goes into the manager and a full login
                            // is repeated with it, which refreshes AuthenticationResult and the
                            // expiry flag. If that login fails, its exception leaves both the loop
                            // and this method.
                            if (changePasswordEventArgs.Error == null)
                            {
                                // Autologin with new password
                                Store(userName, newPasswordDialog.NewPassword);
                                ValidateInput(userName, newPasswordDialog.NewPassword);

                                _continue = false;
                            }
                            else
                            {
                                // A failed change shows the error and loops back to the
                                // new-password dialog.
                                ErrorBox.Show(
                                    Strings.R_NewPasswordDialog0002,
                                    changePasswordEventArgs.Error,
                                    Strings.CredentialsForm_ErrorUpdatingPasswordTitle);
                            }
                        }
                        else
                        {
                            // Cancelling the new-password dialog clears the result, so
                            // ValidateCredentials does not accept the dialog.
                            this._authenticationResult = null;
                            break;
                        }
                    }
                }
                else
                {
                    // Declining the change prompt clears the result in the same way.
                    this._authenticationResult = null;
                }
            }
        }
        #region Utility methods
        /// <summary>
        /// Creates the credential manager for the given target key and reads any stored values.
        /// </summary>
        /// <param name="targetServerKey">Target name of the stored credential.</param>
        /// <returns></returns>
        private ManageableCredential InifitializeStoredCredentialManager(string targetServerKey)
        {
            return new ManageableCredential(targetServerKey);
        }

        /// <summary>
        /// Logs in with stored username/password when the dialog is shown.
        /// </summary>
        private void AutoLogin()
        {
            bool loggedIn = false;
            // Auto-login needs a credential manager, a stored user name and
            // LoginWithStoredCredentials; otherwise the dialog waits for input.
            if (_credentialManager != null && !string.IsNullOrEmpty(_credentialManager.UserName) && this.loginWithStoreCredentials)
            {
                // The stored values are put into the text boxes, so they stay visible if the
                // attempt fails.
                _loginNameTB.Text = _credentialManager.UserName;
                _passwordTB.Text = _credentialManager.CredentialBlob;
                try
                {
                    // Unlike ValidateCredentials, this path neither writes to the store nor
                    // reports errors; any exception just leaves the dialog open.
                    ValidateInput(_loginNameTB.Text, _passwordTB.Text);
                    if (_isPasswordExpired)
                    {
                        ChangePassword(_loginNameTB.Text, _passwordTB.Text);
                    }
                    loggedIn = true;
                }
                catch (Exception)
                {
                }
            }

            if (loggedIn)
            {
                // Setting DialogResult and closing ends a modal ShowDialog with OK.
                this.DialogResult = DialogResult.OK;
                this.Close();
            }
        }

        /// <summary>
        /// Try to auto login with stored username/password.
        /// </summary>
        public bool TryAutoLogin()
        {
            // Works without showing the dialog: it validates the stored user name and password and
            // asks ValidateCredentials to persist them and rethrow failures. Any exception becomes
            // false.
            if (this.loginWithStoreCredentials && _credentialManager != null)
            {
                bool stored = false;
                try
                {
                    this.ValidateCredentials(_credentialManager.UserName, _credentialManager.CredentialBlob, true, true);
                    // True means no exception was thrown; it does not check that
                    // AuthenticationResult is set.
                    stored = true;
                }
                catch (Exception)
                {
                    stored = false;
                }
                return stored;
            }
            return false;
        }

        /// <summary>
        /// Stores credentials for futher usage.
        /// </summary>
        /// <param name="userName">User name splitted by domain.</param>
        /// <param name="password">Password.</param>
        private void Store(string userName, string password)
        {
            // Without a manager nothing is kept. With one, only its properties change until Store
            // is called on the manager.
            if (this._credentialManager != null)
            {
                _credentialManager.UserName = userName;
                _credentialManager.CredentialBlob = password;
            }
        }
        #endregion

        #region Events handlers
        /// <summary>
        /// Implements logic for OK button.
        /// </summary>
        private void Ok_Click(object sender, System.EventArgs e)
        {
            // The OK button has no DialogResult of its own, so the dialog closes only when
            // ValidateCredentials sets one.
            ValidateCredentials(_loginNameTB.Text, _passwordTB.Text);
        }

        /// <summary>
        /// Validates username/password.
        /// </summary>
        public void ValidateCredentials(string loginName, string password, bool rememberCredential = false, bool rethrowException=false)
        {
            // The arguments are written to the text boxes first, so the fields show what was tried
            // and the later calls read the values back from there.
            _loginNameTB.Text = loginName;
            _passwordTB.Text = password;
            try
            {
                ValidateInput(_loginNameTB.Text, _passwordTB.Text);

                // IsPasswordExpired reflects the login just made; an expired password goes through
                // ChangePassword before anything is stored.
                if (IsPasswordExpired)
                {
                    ChangePassword(_loginNameTB.Text, _passwordTB.Text);
                }

                // The Windows store is written when the box is ticked or the caller passes
                // rememberCredential, as TryAutoLogin does. A WriteCredential failure lands in the
                // catch below just like a login failure.
                if (_credentialManager != null && (this._rememberCredentials.Checked || rememberCredential))
                {
                    _credentialManager.Store();
                }
            }
            // If user supplied an incorrect user name / password combination then display an error
            // message.
            catch (Exception err)
            {
                // TryAutoLogin asks for rethrow so it can return false. The interactive path
                // instead refocuses the password box and shows the error without closing.
                if (rethrowException)
                {
                    throw err;
                }
                _passwordTB.Focus();
                ErrorBox.Show(this, Strings.R_SimpleLoginDialog0001, err, this.Text);
                return;
            }

            // A non-null result that is not an Exception sets DialogResult OK, which closes a
            // modal dialog. An expired password yields null here and keeps the dialog open.
            if (AuthenticationResult != null && !(AuthenticationResult is Exception))
            {
                this.DialogResult = DialogResult.OK;
            }
        }



        /// <summary>
        /// Shared Enter handler for both text boxes: selects all text, so typing replaces it.
        /// </summary>
        private void tb_Enter(object sender, System.EventArgs e)
        {
            TextBox tb = (TextBox)sender;
            tb.SelectAll();
        }
        #endregion

        /// <summary>
        /// Signature used to call AuthenticationRequiredCaller through BeginInvoke.
        /// </summary>
        private delegate void AuthenticationRequiredCallerDelegate(string userName, string password);

        /// <summary>
        /// Copies the SecureString into an unmanaged UTF-16 buffer and builds a managed string from
        /// it. The buffer is zeroed and freed in finally, even when the conversion fails.
        /// </summary>
        public static string ConvertToUnsecureString(SecureString securePassword)
        {
            if (securePassword == null)
                throw new ArgumentNullException("securePassword");

            IntPtr unmanagedString = IntPtr.Zero;
            try
            {
                unmanagedString = Marshal.SecureStringToGlobalAllocUnicode(securePassword);
                return Marshal.PtrToStringUni(unmanagedString);
            }
            finally
            {
                Marshal.ZeroFreeGlobalAllocUnicode(unmanagedString);
            }
        }

        /// <summary>
        /// Pins the string's characters with fixed, builds a SecureString from them and makes it
        /// read-only; this needs the project compiled with unsafe code enabled.
        /// </summary>
        public static SecureString ConvertToSecureString(string password)
        {
            if (password == null)
                throw new ArgumentNullException("password");

            unsafe
            {
                fixed (char* passwordChars = password)
                {
                    SecureString securePassword = new SecureString(passwordChars, password.Length);
                    securePassword.MakeReadOnly();
                    return securePassword;
                }
            }
        }
    }
}
