/*
 * Provides an options page that edits one DataSource. The constructor copies the source's fields
 * into the controls and sets which controls are enabled for the Meltavex-family or DICOM types.
 * The DataSource getter validates the controls and writes them back into that same instance, so
 * edits land on the object that was passed in. It returns null after showing an error message.
 * OnSave reads the getter and, on success, persists the application's data-source list. The
 * stored-credentials check box and the user-name link open a CredentialsForm through
 * ChangeAuthentication and keep the resulting token in _authToken. That token is logged out when
 * the box is unchecked or the page is disposed.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;

using Meltavex.Pacs.PacsViewer;
using Meltavex.PACS.Data;
using Meltavex.Security;
using Meltavex.Common.Remoting;
using Meltavex.Libraries.WindowsControls;

namespace Meltavex.Applications.PacsViewer
{
	public class DataSourceEditControl : OptionsPage
	{
	    /// <summary>
	    /// Holds the token from the last successful credential dialog. On save, its user name
	    /// becomes StoredUserName. It is logged out when the check box is cleared or in Dispose.
	    /// </summary>
	    private AuthenticationToken _authToken;
        
        #region Controls

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.TextBox textBoxIPAddress;
        private System.Windows.Forms.TextBox textBoxName;
        private System.Windows.Forms.GroupBox groupBoxSourceType;
        private System.Windows.Forms.CheckBox streamImagesCheck;
        private System.Windows.Forms.ComboBox cbCompression;
        private System.Windows.Forms.Label labelCompression;
        private System.Windows.Forms.TextBox textBoxDicomPort;
        private System.Windows.Forms.TextBox textBoxMeltavexPort;
        private System.Windows.Forms.Label labelDicomPort;
        private System.Windows.Forms.Label labelNovapacsPort;
        private System.Windows.Forms.TextBox textBoxAETitle;
        private System.Windows.Forms.Label labelAETitle;
        private System.Windows.Forms.RadioButton radioButtonDICOM;
        private System.Windows.Forms.RadioButton radioButtonMeltavex;
        private System.Windows.Forms.Label labelIPAddress;
        private System.Windows.Forms.Label labelName;
        private System.Windows.Forms.CheckBox clientRequestedTransferCheck;
        private LinkLabel _userNameLink;
        private CheckBox _useStoredCredentialsCheckBox;
	    private ToolTip _toolTip;

        #endregion

        #region .ctor & Component Designer methods

        /// <summary>
        /// Builds the page for a new, fully editable data source, backed by the default instance in
        /// _dataSource.
        /// </summary>
        public DataSourceEditControl() : this(null)
	    {
	    }

        public DataSourceEditControl( DataSource ds ) : this(ds, true)
	    {
	    }

	    /// <summary>
	    /// Field initializers run before the constructor body, so _dataSource is non-null at the
	    /// read-only checks below even when no source was passed in.
	    /// </summary>
	    DataSource _dataSource = new DataSource();

	    /// <summary>
	    /// When canModify is false, the address, port and type controls are locked. Server data
	    /// sources are locked the same way regardless of canModify.
	    /// </summary>
	    public DataSourceEditControl(DataSource ds, bool canModify)
		{
		    Title = Strings.DataSourceEditControl0001;

            // Required for Windows Form Designer support
            InitializeComponent();
			
            // Set default CompressionLevel
            cbCompression.Items.Add(  DefaultCompressionItem );
            cbCompression.Items.AddRange(CompressionLevelItem.StandardLevels);
            // The default item is added first, so this selects index 0. It stays the selection
            // unless a stored compression ratio replaces it.
            cbCompression.SelectedIndex = cbCompression.Items.IndexOf(DefaultCompressionItem);

			if(ds != null)
			{
				_dataSource = ds;
				
                textBoxName.Text = _dataSource.SourceName;
                textBoxIPAddress.Text = _dataSource.IPAddress;
                
                if(_dataSource.Type == DataSource.SourceType.NovaPacs ||
                    _dataSource.Type == DataSource.SourceType.MeltavexAnonymized||
                    _dataSource.Type == DataSource.SourceType.AnonymizedDataFilter )
				{
                    textBoxMeltavexPort.Text = _dataSource.Port.ToString();

                    if(_dataSource.RequestCompressionRatio)
                        cbCompression.SelectedIndex = cbCompression.Items.IndexOf( new CompressionLevelItem(_dataSource.RetrievalCompressionRatio) );

                    radioButtonMeltavex.Checked = true;
					textBoxAETitle.Text = "";

					labelCompression.Enabled = cbCompression.Enabled = true;
					textBoxMeltavexPort.Enabled = true;

					textBoxDicomPort.Enabled = false;
					textBoxAETitle.Enabled = false;
					streamImagesCheck.Enabled = true;
					streamImagesCheck.Checked = _dataSource.StreamImages;
					
                    clientRequestedTransferCheck.Enabled = true;
                    clientRequestedTransferCheck.Checked = _dataSource.ClientRequested;

					// The credential controls appear only when auto-login is allowed or a
					// credential is already stored. For example,
					// AllowAutoLoginWithStoredCredentials false with UseStoredCredential true
					// still shows them, checked and with the link enabled.
					_useStoredCredentialsCheckBox.Visible = _userNameLink.Visible = _dataSource.AllowAutoLoginWithStoredCredentials || _dataSource.UseStoredCredential;
                    // This Checked assignment runs before the CheckedChanged handler is attached
                    // at the end of the constructor, so loading a stored credential does not open
                    // the login dialog.
                    _userNameLink.Enabled = _useStoredCredentialsCheckBox.Checked = _dataSource.UseStoredCredential;

					if(_dataSource.UseStoredCredential)
					{
					    _userNameLink.Text = _dataSource.StoredUserName;
					}
				}
				else if(_dataSource.Type == DataSource.SourceType.Dicom)
				{
                    textBoxDicomPort.Text = _dataSource.Port.ToString();
					radioButtonDICOM.Checked = true;
					textBoxAETitle.Text = _dataSource.AETitle;
					
					labelCompression.Enabled = cbCompression.Enabled = false;
					textBoxMeltavexPort.Enabled = false;
					
					textBoxDicomPort.Enabled = true;
					textBoxAETitle.Enabled = true;
					streamImagesCheck.Enabled = false;
					
					clientRequestedTransferCheck.Enabled = false;

                    _userNameLink.Enabled = false;
                    _useStoredCredentialsCheckBox.Enabled = false;
				}
				else throw new ApplicationException( string.Format(Strings.R_DataSourceEditControl0002, _dataSource.Type) );
			}

			if(!canModify || _dataSource.IsServerDataSource)
			{
                textBoxIPAddress.ReadOnly = true;
                textBoxMeltavexPort.ReadOnly = true;
                radioButtonDICOM.Enabled = false;
                radioButtonMeltavex.Enabled = false;
                textBoxDicomPort.Enabled = false;
                textBoxAETitle.Enabled = false;
			}

			if(_dataSource.IsServerDataSource)
			{
                textBoxName.ReadOnly = true;
			}

            // The designer creates the tooltip inactive, so tooltips show only for server data
            // sources.
            _toolTip.Active = _dataSource.IsServerDataSource;
            // The handler is attached last so that the constructor's own changes to the check box
            // never trigger authentication.
            _useStoredCredentialsCheckBox.CheckedChanged += OnStoredCredentialsCheckChanged;
		}

        /// <summary>
        /// Each read re-validates the controls and mutates _dataSource, then returns that same
        /// instance. errorControl follows the field being parsed, so on failure focus moves to it,
        /// a message box shows the exception text, and null is returned.
        /// </summary>
        public DataSource DataSource
        {
            get
            {
                string name = "", ipAddress = "", aeTitle="";
                DataSource.SourceType type = DataSource.SourceType.NovaPacs;
                UInt16 port = 0;
                Control errorControl = null;
                bool compressionRequest = false;
                bool streamImages = false;
                bool requestProgression = true;
                // These defaults are what a DICOM source gets written: compression not requested
                // at level 4, streaming off, and client-requested transfer on.
                byte compressionLevel = 4;

                try
                {
                    errorControl = textBoxName;
                    name = ValidateName();

                    errorControl = textBoxIPAddress;
                    ipAddress = ValidateIPAddress();

                    if (radioButtonMeltavex.Checked)
                    {
                        // The name "milenex", in any letter case, selects the anonymized
                        // Meltavex type instead of the plain one.
                        type = string.Equals(name, "milenex", StringComparison.InvariantCultureIgnoreCase) ? DataSource.SourceType.MeltavexAnonymized : DataSource.SourceType.NovaPacs;
                        errorControl = textBoxMeltavexPort;
                        // UInt16.Parse throws FormatException for empty or non-numeric text and
                        // OverflowException above 65535, for example "70000". The catch below
                        // turns either into a message.
                        port = UInt16.Parse(textBoxMeltavexPort.Text);

                        CompressionLevelItem item = cbCompression.SelectedItem as CompressionLevelItem;
                        // This compares by reference against the shared static default item.
                        // Choosing it leaves compressionRequest false and compressionLevel at 4.
                        compressionRequest = (item != DefaultCompressionItem);
                        if (compressionRequest)
                            compressionLevel = item.CompressionLevel;

                        streamImages = streamImagesCheck.Checked;
                        requestProgression = clientRequestedTransferCheck.Checked;
                    }
                    if (radioButtonDICOM.Checked)
                    {
                        type = DataSource.SourceType.Dicom;
                        errorControl = textBoxAETitle;
                        // The trimmed AE title is written back into the text box as well as used.
                        // A title made only of blanks is rejected as empty.
                        aeTitle = textBoxAETitle.Text = textBoxAETitle.Text.Trim();
                        if (aeTitle.Length == 0)
                            throw new Exception(Strings.DataSourcesAddForm0005);
                        errorControl = textBoxDicomPort;
                        port = UInt16.Parse(textBoxDicomPort.Text);

                    }
                }
                catch (Exception ex)
                {
                    if (errorControl != null)
                        errorControl.Focus();

                    MessageBox.Show(this, ex.Message, Text);
                    return null;
                }

                if (_dataSource == null)
                    _dataSource = new DataSource();

                _dataSource.SourceName = name;
                _dataSource.IPAddress = ipAddress;
                _dataSource.Port = port;
                // An AnonymizedDataFilter keeps its type. Any other source takes the type chosen
                // from the radio buttons and the name.
                if(_dataSource.Type != DataSource.SourceType.AnonymizedDataFilter) // Don't change the source type 
                    _dataSource.Type = type;
                _dataSource.AETitle = aeTitle;
                _dataSource.StreamImages = streamImages;
                _dataSource.RequestCompressionRatio = compressionRequest;
                _dataSource.RetrievalCompressionRatio = compressionLevel;
                _dataSource.ClientRequested = requestProgression;
                _dataSource.UseStoredCredential = _useStoredCredentialsCheckBox.Checked;
                
                // Turning on stored credentials logs out any live session. StoredUserName changes
                // only when this page obtained a new token; otherwise the previously stored name
                // remains.
                if(_dataSource.UseStoredCredential)
                {
                    if(_dataSource.Authenticated)
                        _dataSource.Logout();
                    if(_authToken != null)
                        _dataSource.StoredUserName = _authToken.UserInformation.UserName;
                }

                return _dataSource;
            }
        }

        /// <summary>
        /// A null DataSource cancels the save so the page stays open with the bad field focused.
        /// Otherwise the data sources are notified of the change, their preferences are updated,
        /// and both the preferred list and the full list are saved.
        /// </summary>
        public override void OnSave(object sender, CancelEventArgs e)
        {
            DataSource ds = DataSource;
            e.Cancel = false;
            if (ds != null)
            {
                App.Instance.DataSources.OnDataSourcesChanged();
                App.Instance.DataSources.UpdateDataSourcePreferences();
                App.Instance.DataSources.SavePreferredDatasources();
                App.Instance.DataSources.Save();
            }
            else
                e.Cancel = true;
        }
        #endregion

        #region Event Handlers

        /// <summary>
        /// This runs on the radio button's Click event, so the constructor's programmatic Checked
        /// settings do not trigger it, which is why the constructor sets these states itself. The
        /// user-name link is disabled here even if the check box is already checked.
        /// </summary>
        private void OnNovaPACSRadio(object sender, System.EventArgs e)
        {
            cbCompression.Enabled = labelCompression.Enabled = true;
            textBoxAETitle.Enabled = labelAETitle.Enabled = false;
            textBoxDicomPort.Enabled = labelDicomPort.Enabled = false;
            textBoxMeltavexPort.Enabled = labelNovapacsPort.Enabled = true;
            streamImagesCheck.Enabled = true;
            clientRequestedTransferCheck.Enabled = true;
            _userNameLink.Enabled = false;
            _useStoredCredentialsCheckBox.Enabled = true;
        }

        /// <summary>
        /// Unlike the Meltavex handler, this one leaves the user-name link's enabled state
        /// unchanged.
        /// </summary>
        private void OnDICOMRadio(object sender, System.EventArgs e)
        {
            textBoxAETitle.Enabled = labelAETitle.Enabled = true;
            textBoxDicomPort.Enabled = labelDicomPort.Enabled = true;
            cbCompression.Enabled = labelCompression.Enabled = false;
            textBoxMeltavexPort.Enabled = labelNovapacsPort.Enabled = false;
            streamImagesCheck.Enabled = false;
            clientRequestedTransferCheck.Enabled = false;
            _useStoredCredentialsCheckBox.Enabled = false;
        }

        #endregion

        #region Protected Members

        protected override void Dispose( bool disposing )
        {
            if( disposing && components != null )
            {
                components.Dispose();
                // The creator of this control is responsible for logging out of
                // the stored credential when the dialog is closed without changes.
                if(_authToken != null)
                {
                    AuthenticationHelper.LogOut(_authToken);
                    _authToken = null;
                }
            }
            base.Dispose( disposing );
        }


        #endregion

        #region Private Members

        string ValidateIPAddress()
        {
            // The trimmed address is written back to the text box. Only blank input is rejected;
            // no address format is checked here.
            string ip = textBoxIPAddress.Text = textBoxIPAddress.Text.Trim();
            if (ip==null || ip.Length == 0)
                throw new Exception(Strings.DataSourcesAddForm0002);
            return ip;
        }

        string ValidateName()
        {
            string name = textBoxName.Text = textBoxName.Text.Trim();
            if (name.Length == 0)
                throw new Exception(Strings.DataSourcesAddForm0003);

            // A name already used by another data source is rejected, but the source's own current
            // name is accepted. For example, editing "A" and typing an existing "B" fails, while
            // keeping "A" passes.
            if (App.Instance.DataSources.FindByName(name) != null
                && _dataSource.SourceName != name)
                throw new Exception(Strings.DataSourcesAddForm0004);

            return name;
        }

        /// <summary>
        /// Re-running the dialog replaces _authToken with the new token and shows the new user
        /// name. A cancelled or failed dialog leaves the current token and text unchanged.
        /// </summary>
        void OnUserNameLinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            if(_userNameLink.Enabled && _useStoredCredentialsCheckBox.Checked)
            {
                AuthenticationToken authToken = null;
                authToken = ChangeAuthentication();
                if(authToken != null)
                {
                    // We don't log off authtoken since we need it for future logons
                    _authToken = authToken;
                    _userNameLink.Text = _authToken.UserInformation.UserName;
                }
            }
        }
        
        /// <summary>
        /// If the dialog fails or is cancelled, clearing the check box re-enters this handler
        /// through the else branch. With _authToken already null, that branch logs nothing out,
        /// resets the link text and disables the link.
        /// </summary>
        void OnStoredCredentialsCheckChanged(object sender, EventArgs e)
        {
            if(_useStoredCredentialsCheckBox.Checked)
            {
                _userNameLink.Enabled = true;
                _authToken = ChangeAuthentication();
                if(_authToken == null)
                {
                    _useStoredCredentialsCheckBox.Checked = false;
                    return;
                }
                _userNameLink.Text = _authToken.UserInformation.UserName;
            }
            else
            {
                // Log off stored credential
                if(_authToken != null)
                    AuthenticationHelper.LogOut(_authToken);
                _authToken = null;
                _userNameLink.Text = Strings.R_DataSourceEditControl0003;
                _userNameLink.Enabled = false;
            }
        }
        
        /// <summary>
        /// Validates the name, address and Meltavex port first, showing any error through
        /// App.Instance and returning null. It then runs CredentialsForm modally. A Cancel result
        /// throws inside the try, and the empty catch turns that and any other exception into a
        /// null return.
        /// </summary>
        AuthenticationToken ChangeAuthentication()
        {
            AuthenticationToken authToken = null;
            string name = null;
            string ipAddress = null;
            UInt16 port = 0;

            try
            {
                name = ValidateName();
                ipAddress = ValidateIPAddress();
                port = UInt16.Parse(textBoxMeltavexPort.Text);
            }
            catch(Exception ex)
            {
                App.Instance.ShowMessage(ex.Message);
                return null;
            }

            try
            {
                using(CredentialsForm credForm = 
                      new CredentialsForm( ipAddress, port, name ))
                {
                    credForm.LoginWithStoredCredentials = false;
                    // The dialog is made to ask for fresh credentials instead of logging in with
                    // stored ones, and its remember-credentials option is forced on.
                    credForm.ForceRememberCredentials = true;
 
                    credForm.AuthenticationRequired += 
                        OnCredentialsFormAuthenticationRequired;
                    
                    // Password validation connects to the address and port currently held in
                    // _dataSource, not to the values typed into the text boxes. It runs only when
                    // the dialog supplies an AuthenticationToken.
                    credForm.ValidatePassword = (PasswordValidationEventArgs args) =>
                        {
                            IUserData userData =  RemotingHelper.GetRemoteObject<IUserData>(
                                Meltavex.Security.ServiceNames.UserData.ToString(),
                                _dataSource.IPAddress,
                                _dataSource.Port );

                            AuthenticationToken token = args.AuthToken as AuthenticationToken;
                            if(token != null)
                                userData.ValidatePassword( token.UserInformation.UserID, args.Password );
                        };

                    credForm.PasswordChangeRequired += 
                        OnCredentialsFormPasswordChangedRequired;

                    credForm.ShowDialog( App.Instance.BrowserParentWindow );

                    if( credForm.DialogResult == DialogResult.Cancel )
                        throw new ApplicationException( Strings.MainForm0062 );
                    authToken = credForm.AuthenticationResult as AuthenticationToken;
                }
            }
            catch
            {
            }
                
            return authToken;
        }
       
        /// <summary>
        /// Authenticates against the host and port the dialog supplies and fills IsPasswordExpired
        /// through the out argument. Success goes back in AuthenticationResult; any exception goes
        /// back in args.Error instead of propagating.
        /// </summary>
        void OnCredentialsFormAuthenticationRequired(object sender, AuthenticationRequiredEventArgs args)
    	{
            try
            {
                AuthenticationToken authToken = AuthenticationHelper.Authenticate(
                    args.HostName, 
                    args.Port, 
                    args.UserName, 
                    args.Password, 
                    out args.IsPasswordExpired );

                args.AuthenticationResult = authToken;           
            }
            catch(Exception ex)
            {
                args.Error = ex;                
            }
        }

        /// <summary>
        /// Resolves the user ID from the user name on the remote IUserData service, then updates
        /// the password there. A failure is handed back in args.Error.
        /// </summary>
        void OnCredentialsFormPasswordChangedRequired( object sender, PasswordChangeRequiredEventArgs args )
        {
            try
            {
                IUserData userData = RemotingHelper.GetRemoteObject<IUserData>( 
                    Meltavex.Security.ServiceNames.UserData.ToString(), 
                    args.HostName, 
                    args.Port );
                
                int userId = (int)userData.GetUserID(args.UserName);
                
                userData.UpdatePassword(userId, args.OldPassword, args.NewPassword);
            }
            catch(Exception ex)
            {
                args.Error = ex;
            }
        }

        #endregion

		#region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DataSourceEditControl));
            this.textBoxIPAddress = new System.Windows.Forms.TextBox();
            this.textBoxName = new System.Windows.Forms.TextBox();
            this.groupBoxSourceType = new System.Windows.Forms.GroupBox();
            this._userNameLink = new System.Windows.Forms.LinkLabel();
            this._useStoredCredentialsCheckBox = new System.Windows.Forms.CheckBox();
            this.textBoxDicomPort = new System.Windows.Forms.TextBox();
            this.clientRequestedTransferCheck = new System.Windows.Forms.CheckBox();
            this.streamImagesCheck = new System.Windows.Forms.CheckBox();
            this.cbCompression = new System.Windows.Forms.ComboBox();
            this.labelCompression = new System.Windows.Forms.Label();
            this.textBoxMeltavexPort = new System.Windows.Forms.TextBox();
            this.labelDicomPort = new System.Windows.Forms.Label();
            this.labelNovapacsPort = new System.Windows.Forms.Label();
            this.textBoxAETitle = new System.Windows.Forms.TextBox();
            this.labelAETitle = new System.Windows.Forms.Label();
            this.radioButtonDICOM = new System.Windows.Forms.RadioButton();
            this.radioButtonMeltavex = new System.Windows.Forms.RadioButton();
            this.labelIPAddress = new System.Windows.Forms.Label();
            this.labelName = new System.Windows.Forms.Label();
            this._toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.groupBoxSourceType.SuspendLayout();
            this.SuspendLayout();
            // 
            // textBoxIPAddress
            // 
            resources.ApplyResources(this.textBoxIPAddress, "textBoxIPAddress");
            this.textBoxIPAddress.Name = "textBoxIPAddress";
            this._toolTip.SetToolTip(this.textBoxIPAddress, resources.GetString("textBoxIPAddress.ToolTip"));
            // 
            // textBoxName
            // 
            resources.ApplyResources(this.textBoxName, "textBoxName");
            this.textBoxName.Name = "textBoxName";
            this._toolTip.SetToolTip(this.textBoxName, resources.GetString("textBoxName.ToolTip"));
            // 
            // groupBoxSourceType
            // 
            resources.ApplyResources(this.groupBoxSourceType, "groupBoxSourceType");
            this.groupBoxSourceType.Controls.Add(this._userNameLink);
            this.groupBoxSourceType.Controls.Add(this._useStoredCredentialsCheckBox);
            this.groupBoxSourceType.Controls.Add(this.textBoxDicomPort);
            this.groupBoxSourceType.Controls.Add(this.clientRequestedTransferCheck);
            this.groupBoxSourceType.Controls.Add(this.streamImagesCheck);
            this.groupBoxSourceType.Controls.Add(this.cbCompression);
            this.groupBoxSourceType.Controls.Add(this.labelCompression);
            this.groupBoxSourceType.Controls.Add(this.textBoxMeltavexPort);
            this.groupBoxSourceType.Controls.Add(this.labelDicomPort);
            this.groupBoxSourceType.Controls.Add(this.labelNovapacsPort);
            this.groupBoxSourceType.Controls.Add(this.textBoxAETitle);
            this.groupBoxSourceType.Controls.Add(this.labelAETitle);
            this.groupBoxSourceType.Controls.Add(this.radioButtonDICOM);
            this.groupBoxSourceType.Controls.Add(this.radioButtonMeltavex);
            this.groupBoxSourceType.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.groupBoxSourceType.Name = "groupBoxSourceType";
            this.groupBoxSourceType.TabStop = false;
            // 
            // _userNameLink
            // 
            resources.ApplyResources(this._userNameLink, "_userNameLink");
            this._userNameLink.Name = "_userNameLink";
            this._userNameLink.TabStop = true;
            this._userNameLink.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.OnUserNameLinkClicked);
            // 
            // _useStoredCredentialsCheckBox
            // 
            resources.ApplyResources(this._useStoredCredentialsCheckBox, "_useStoredCredentialsCheckBox");
            this._useStoredCredentialsCheckBox.Name = "_useStoredCredentialsCheckBox";
            this._useStoredCredentialsCheckBox.UseVisualStyleBackColor = true;
            // 
            // textBoxDicomPort
            // 
            resources.ApplyResources(this.textBoxDicomPort, "textBoxDicomPort");
            this.textBoxDicomPort.Name = "textBoxDicomPort";
            this._toolTip.SetToolTip(this.textBoxDicomPort, resources.GetString("textBoxDicomPort.ToolTip"));
            // 
            // clientRequestedTransferCheck
            // 
            this.clientRequestedTransferCheck.AccessibleRole = System.Windows.Forms.AccessibleRole.None;
            resources.ApplyResources(this.clientRequestedTransferCheck, "clientRequestedTransferCheck");
            this.clientRequestedTransferCheck.Name = "clientRequestedTransferCheck";
            this.clientRequestedTransferCheck.UseVisualStyleBackColor = true;
            // 
            // streamImagesCheck
            // 
            resources.ApplyResources(this.streamImagesCheck, "streamImagesCheck");
            this.streamImagesCheck.Name = "streamImagesCheck";
            this.streamImagesCheck.UseVisualStyleBackColor = true;
            // 
            // cbCompression
            // 
            this.cbCompression.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.cbCompression, "cbCompression");
            this.cbCompression.Name = "cbCompression";
            // 
            // labelCompression
            // 
            resources.ApplyResources(this.labelCompression, "labelCompression");
            this.labelCompression.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.labelCompression.Name = "labelCompression";
            // 
            // textBoxMeltavexPort
            // 
            resources.ApplyResources(this.textBoxMeltavexPort, "textBoxMeltavexPort");
            this.textBoxMeltavexPort.Name = "textBoxMeltavexPort";
            this._toolTip.SetToolTip(this.textBoxMeltavexPort, resources.GetString("textBoxMeltavexPort.ToolTip"));
            // 
            // labelDicomPort
            // 
            resources.ApplyResources(this.labelDicomPort, "labelDicomPort");
            this.labelDicomPort.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.labelDicomPort.Name = "labelDicomPort";
            // 
            // labelNovapacsPort
            // 
            resources.ApplyResources(this.labelNovapacsPort, "labelNovapacsPort");
            this.labelNovapacsPort.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.labelNovapacsPort.Name = "labelNovapacsPort";
            this._toolTip.SetToolTip(this.labelNovapacsPort, resources.GetString("labelNovapacsPort.ToolTip"));
            // 
            // textBoxAETitle
            // 
            resources.ApplyResources(this.textBoxAETitle, "textBoxAETitle");
            this.textBoxAETitle.Name = "textBoxAETitle";
            this._toolTip.SetToolTip(this.textBoxAETitle, resources.GetString("textBoxAETitle.ToolTip"));
            // 
            // labelAETitle
            // 
            resources.ApplyResources(this.labelAETitle, "labelAETitle");
            this.labelAETitle.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.labelAETitle.Name = "labelAETitle";
            // 
            // radioButtonDICOM
            // 
            resources.ApplyResources(this.radioButtonDICOM, "radioButtonDICOM");
            this.radioButtonDICOM.Name = "radioButtonDICOM";
            this.radioButtonDICOM.Click += new System.EventHandler(this.OnDICOMRadio);
            // 
            // radioButtonMeltavex
            // 
            this.radioButtonMeltavex.Checked = true;
            resources.ApplyResources(this.radioButtonMeltavex, "radioButtonMeltavex");
            this.radioButtonMeltavex.Name = "radioButtonMeltavex";
            this.radioButtonMeltavex.TabStop = true;
            this.radioButtonMeltavex.Click += new System.EventHandler(this.OnNovaPACSRadio);
            // 
            // labelIPAddress
            // 
            resources.ApplyResources(this.labelIPAddress, "labelIPAddress");
            this.labelIPAddress.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.labelIPAddress.Name = "labelIPAddress";
            this._toolTip.SetToolTip(this.labelIPAddress, resources.GetString("labelIPAddress.ToolTip"));
            // 
            // labelName
            // 
            resources.ApplyResources(this.labelName, "labelName");
            this.labelName.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.labelName.Name = "labelName";
            this._toolTip.SetToolTip(this.labelName, resources.GetString("labelName.ToolTip"));
            // 
            // _toolTip
            // 
            this._toolTip.Active = false;
            // 
            // DataSourceEditControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.textBoxIPAddress);
            this.Controls.Add(this.textBoxName);
            this.Controls.Add(this.groupBoxSourceType);
            this.Controls.Add(this.labelIPAddress);
            this.Controls.Add(this.labelName);
            this.Name = "DataSourceEditControl";
            this.groupBoxSourceType.ResumeLayout(false);
            this.groupBoxSourceType.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

		#endregion

        /// <summary>
        /// This is a single shared instance that the getter compares by reference. Its level 99 is
        /// never written to a data source, because selecting it keeps compression unrequested.
        /// </summary>
        static CompressionLevelItem DefaultCompressionItem = new CompressionLevelItem(
            Strings.R_DataSourcesAddForm0006, 
            99);

    }
}
