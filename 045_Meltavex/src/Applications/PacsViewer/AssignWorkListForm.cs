/*
 * Shows the studies to be assigned and lets the user pick a role, then a user holding that role,
 * from a remote data source; after OK the choice is read through SelectedUser and
 * SelectedUserName. Roles are fetched on a thread-pool thread started from OnLoad, and each role
 * change starts a fetch of that role's users. Both callbacks hop back to the UI thread before
 * touching controls. On closing, the dialog's size, location and last role ID are written to the
 * main form preferences, which the constructor reads back next time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.Remoting.Messaging;
using System.Windows.Forms;

using Meltavex.Applications.PacsViewer;
using Meltavex.Applications.PacsViewer.AppCore.Options;
using Meltavex.Common.Remoting;
using Meltavex.Libraries.WindowsControls;
using Meltavex.PACS.Data;
using Meltavex.PACS.Services;
using Meltavex.Pacs.PacsViewer;
using Meltavex.Pacs.PacsViewer.StudyBrowser;
using Meltavex.Security;

namespace Meltavex.Applications.PacsViewer
{
	public class AssignWorkListForm : Form
	{
		/// <summary>
		/// Both delegates let the remote calls run through delegate BeginInvoke/EndInvoke; each
		/// callback recovers its delegate from the AsyncResult to end the call.
		/// </summary>
		private delegate List<ControlItem> RolesRetriever();
		private delegate List<ControlItem> UsersRetriever(RoleInfo roleInfo);

		/// <summary>
		/// Static, so it outlives a single dialog; when set, OnRolesRetrieved assigns it as the
		/// selection instead of looking up the saved preference ID.
		/// </summary>
		private static ControlItem _lastSelectedRole;
		private UserInfo _selectedUser;

		/// <summary>
		/// Stays -1 until the constructor loads the role ID saved in preferences; it is used only
		/// when no role is held in the static field.
		/// </summary>
		private int _savedRoleID = -1;
		private string _selectedUserName = "";
		private Label instructionLabel;
		private Button buttonOK;
		private Button buttonCancel;
		private DataSource _dataSource;
		private IEnumerable<PatientStudyItem> _studies;
		private Label label1;
		private ListViewEx _studiesListView;
		private Label label2;
		private ComboBox _roleDropDown;
		private ListBox _userListBox;
		private Dictionary<int, UserInfo> _usersByRole = new Dictionary<int, UserInfo>();
		private ColumnHeader _studyDateHeader;
		private ColumnHeader _patientNameHeader;
		private ColumnHeader _descriptionHeader;
		private ColumnHeader _modalityHeader;
		private DialogPreferences _prefs;
		private Container components;

		public AssignWorkListForm(DataSource dataSource, IEnumerable<PatientStudyItem> studies)
		{
			// These preferences may be null on first use; OnClosing then creates and registers
			// them.
			_prefs = App.Instance.Preferences.General.MainFormPreferences.AssignStudiesDialogPrefs;
			_savedRoleID = App.Instance.Preferences.General.MainFormPreferences.SelectedRoleForStudyAssignment;
			_dataSource = dataSource;
			_studies = studies;

			this.InitializeComponent();
			// The title loaded from resources is used as a format string, with the data source
			// name as its argument.
			this.Text = string.Format(this.Text, _dataSource.SourceName);

			foreach (PatientStudyItem studyItem in studies)
			{
				_studiesListView.Items.Add(new SimpleStudyListItem(studyItem.Data));
			}

			// Size is restored first because GetLocation takes it to place the window.
			if (_prefs != null)
			{
				this.Size = _prefs.Size;
				this.Location = _prefs.GetLocation(this.Size, null);
			}
		}

		public UserInfo SelectedUser
		{
			get { return _selectedUser; }
		}

		public string SelectedUserName
		{
			get { return _selectedUserName; }
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}



		private void InitializeComponent()
		{
			ComponentResourceManager resources = new ComponentResourceManager(typeof(AssignWorkListForm));
			this.instructionLabel = new Label();
			this.buttonOK = new Button();
			this.buttonCancel = new Button();
			this.label1 = new Label();
			this._studiesListView = new Meltavex.Libraries.WindowsControls.ListViewEx();
			this._studyDateHeader = new ColumnHeader();
			this._patientNameHeader = new ColumnHeader();
			this._descriptionHeader = new ColumnHeader();
			this._modalityHeader = new ColumnHeader();
			this.label2 = new Label();
			this._roleDropDown = new ComboBox();
			this._userListBox = new ListBox();
			this.SuspendLayout();
			// 
			// instructionLabel
			// 
			resources.ApplyResources(this.instructionLabel, "instructionLabel");
			this.instructionLabel.FlatStyle = FlatStyle.System;
			this.instructionLabel.Name = "instructionLabel";
			// 
			// buttonOK
			// 
			resources.ApplyResources(this.buttonOK, "buttonOK");
			this.buttonOK.DialogResult = DialogResult.OK;
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.Click += this.OnOK;
			// 
			// buttonCancel
			// 
			resources.ApplyResources(this.buttonCancel, "buttonCancel");
			this.buttonCancel.DialogResult = DialogResult.Cancel;
			this.buttonCancel.Name = "buttonCancel";
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// _studiesListView
			// 
			this._studiesListView.AllowColumnReorder = true;
			resources.ApplyResources(this._studiesListView, "_studiesListView");
			this._studiesListView.Columns.AddRange(new ColumnHeader[] {
																	  this._studyDateHeader,
																	  this._patientNameHeader,
																	  this._descriptionHeader,
																	  this._modalityHeader});
			this._studiesListView.FullRowSelect = true;
			this._studiesListView.GroupByAlignment = HorizontalAlignment.Left;
			this._studiesListView.GroupByColumn = -1;
			this._studiesListView.GroupByColumnsExcludeList = ((System.Collections.Generic.IEnumerable<int>)(resources.GetObject("_studiesListView.GroupByColumnsExcludeList")));
			this._studiesListView.HeaderStyle = ColumnHeaderStyle.Nonclickable;
			this._studiesListView.MultiSelect = false;
			this._studiesListView.Name = "_studiesListView";
			this._studiesListView.ShowGroups = false;
			this._studiesListView.Sortable = true;
			this._studiesListView.UseCompatibleStateImageBehavior = false;
			this._studiesListView.View = View.Details;
			// 
			// _studyDateHeader
			// 
			resources.ApplyResources(this._studyDateHeader, "_studyDateHeader");
			// 
			// _patientNameHeader
			// 
			resources.ApplyResources(this._patientNameHeader, "_patientNameHeader");
			// 
			// _descriptionHeader
			// 
			resources.ApplyResources(this._descriptionHeader, "_descriptionHeader");
			// 
			// _modalityHeader
			// 
			resources.ApplyResources(this._modalityHeader, "_modalityHeader");
			// 
			// label2
			// 
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			// 
			// _roleDropDown
			// 
			resources.ApplyResources(this._roleDropDown, "_roleDropDown");
			this._roleDropDown.DropDownStyle = ComboBoxStyle.DropDownList;
			this._roleDropDown.Name = "_roleDropDown";
			this._roleDropDown.SelectedIndexChanged += this.OnSelectedRoleChanged;
			// 
			// _userListBox
			// 
			resources.ApplyResources(this._userListBox, "_userListBox");
			this._userListBox.FormattingEnabled = true;
			this._userListBox.Name = "_userListBox";
			this._userListBox.Sorted = true;
			// 
			// AssignWorkListForm
			// 
			this.AcceptButton = this.buttonOK;
			resources.ApplyResources(this, "$this");
			this.CancelButton = this.buttonCancel;
			this.ControlBox = false;
			this.Controls.Add(this._userListBox);
			this.Controls.Add(this.label2);
			this.Controls.Add(this._roleDropDown);
			this.Controls.Add(this._studiesListView);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.buttonOK);
			this.Controls.Add(this.instructionLabel);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "AssignWorkListForm";
			this.Load += this.OnLoad;
			this.ResumeLayout(false);
			this.PerformLayout();
		}



		private void OnLoad(object sender, EventArgs e)
		{
			// Placeholders are plain strings, not ControlItems, so OnOK rejects them as a
			// selection and OnSelectedRoleChanged starts no fetch for them.
			_userListBox.Items.Add(Strings.AssignWorkListFormSelectRole);
			_roleDropDown.Items.Add(Strings.AssignWorkListFormRetrievingRoles);

			RolesRetriever rolesRetriever = new RolesRetriever(RetrieveRoles);
			// Runs RetrieveRoles on a thread-pool thread so the remote call does not block the
			// form; OnRolesRetrieved receives the result.
			rolesRetriever.BeginInvoke(OnRolesRetrieved, null);
		}

		private void OnOK(object sender, EventArgs e)
		{
			// Permission is checked only when OK is pressed; without it, the dialog closes with
			// Cancel after the error box, so no user is returned.
			if (!_dataSource.UserPermissions.IsAuthorized(NovaPacsPermission.AssignStudiesForReading))
			{
				Meltavex.Libraries.WindowsControls.ErrorBox.Show(string.Format(Strings.UnauthorizedAssignForDS, _dataSource.SourceName),
																null,
																Strings.StudyAssignmentFailed);
				this.DialogResult = DialogResult.Cancel;
				return;
			}

			// Setting DialogResult to None keeps the dialog open even though the OK button carries
			// DialogResult.OK.
			if (_userListBox.SelectedIndex == -1 || !(_userListBox.SelectedItem is ControlItem))
			{
				MessageBox.Show(this, Strings.AssignWorkListFormSelectUser);
				this.DialogResult = DialogResult.None;
				return;
			}

			ControlItem selectedUserItem = (ControlItem)_userListBox.SelectedItem;
			// In these items, the context value is the UserInfo and the display value is the text
			// that RetrieveUsers formatted.
			_selectedUser = (UserInfo)selectedUserItem.contextValue;
			_selectedUserName = (string)selectedUserItem.displayValue;
		}

		private void OnSelectedRoleChanged(object sender, EventArgs e)
		{
			// The selection may be a placeholder string, which the as-cast turns into null, so the
			// list is left empty and no fetch starts.
			_userListBox.Items.Clear();

			ControlItem selectedRole = _roleDropDown.SelectedItem as ControlItem;
			if (selectedRole != null)
			{
				_userListBox.Items.Add(Strings.AssignWorkListFormRetrievingUsers);
				_lastSelectedRole = selectedRole;
				RoleInfo selectedRoleInfo = (RoleInfo)selectedRole.contextValue;

				UsersRetriever usersRetriever = new UsersRetriever(RetrieveUsers);
				// The role goes in both as the argument and as AsyncState, so OnUsersRetrieved can
				// tell which role a late result belongs to.
				usersRetriever.BeginInvoke(selectedRoleInfo, OnUsersRetrieved, selectedRoleInfo);
			}
		}

		protected override void OnClosing(CancelEventArgs e)
		{
			base.OnClosing(e);

			// Preferences are created on the first close and attached to the main form preferences
			// so later dialogs restore this size and location.
			if (_prefs == null)
			{
				_prefs = new DialogPreferences();
				App.Instance.Preferences.General.MainFormPreferences.AssignStudiesDialogPrefs = _prefs;
			}

			// Absolute coordinates are stored to match the Location that is assigned directly.
			_prefs.RelativeCoordinates = false;
			_prefs.Size = this.Size;
			_prefs.Location = this.Location;
			
			// The role ID is saved only if a role was chosen or matched in this or an earlier
			// dialog.
			if (_lastSelectedRole != null)
				App.Instance.Preferences.General.MainFormPreferences.SelectedRoleForStudyAssignment = ((RoleInfo)_lastSelectedRole.contextValue).RoleID;
		}

		private void OnRolesRetrieved(IAsyncResult ar)
		{
			// EndInvoke and the control updates run on the UI thread, so the callback re-posts
			// itself with the same IAsyncResult.
			if (InvokeRequired)
			{
				BeginInvoke(new AsyncCallback(OnRolesRetrieved), ar);
				return;
			}

			try
			{
				ControlItem[] rolesArray = ((ar as AsyncResult).AsyncDelegate as RolesRetriever).EndInvoke(ar).ToArray();

				// Example: with a saved ID of 3 and no earlier selection, the role whose RoleID is
				// 3 is chosen; if none matches, Array.Find returns null and no role is selected.
				if (_lastSelectedRole == null)
					_lastSelectedRole = Array.Find(rolesArray, role => _savedRoleID == ((RoleInfo)role.contextValue).RoleID);

				_roleDropDown.Items.Clear();
				_roleDropDown.Items.AddRange(rolesArray);
				// When this changes the selected index, SelectedIndexChanged fires and starts the
				// users fetch for that role.
				_roleDropDown.SelectedItem = _lastSelectedRole;
			}
			catch (Exception ex)
			{
				// A failure of the remote call is rethrown by EndInvoke and lands here, so it is
				// shown in an error box instead of escaping the callback.
				ErrorBox.Show(this, Strings.AssignWorkListForm0001, ex, this.Text);
			}
		}

		private void OnUsersRetrieved(IAsyncResult ar)
		{
			if (InvokeRequired)
			{
				BeginInvoke(new AsyncCallback(OnUsersRetrieved), ar);
				return;
			}

			try
			{
				List<ControlItem> roleUserControlItems = ((ar as AsyncResult).AsyncDelegate as UsersRetriever).EndInvoke(ar);
				ControlItem selectedRole = _roleDropDown.SelectedItem as ControlItem;
				// AsyncState holds the RoleInfo passed to BeginInvoke in OnSelectedRoleChanged.
				RoleInfo calledWithRole = (RoleInfo)ar.AsyncState;

				//Ensure the call was for the currently selected role
				if (calledWithRole.RoleID == ((RoleInfo)selectedRole.contextValue).RoleID)
				{
					_userListBox.Items.Clear();
					_userListBox.Items.AddRange(roleUserControlItems.ToArray());
				}
			}
			catch (Exception ex)
			{
				ErrorBox.Show(this, Strings.AssignWorkListForm0001, ex, this.Text);
			}
		}

		private List<ControlItem> RetrieveRoles()
		{
			List<ControlItem> newRoleItems = new List<ControlItem>();
			// A remote proxy is obtained on each call from the data source's address and port.
			IRoleData roleData = RemotingHelper.GetRemoteObject<IRoleData>(
				ServiceNames.RoleData.ToString(),
				_dataSource.IPAddress,
				(int)_dataSource.Port);
			RoleInfo[] roles = roleData.GetRoles();
			foreach (RoleInfo role in roles)
			{
				ControlItem newItem = new ControlItem(role.RoleName, role);
				newRoleItems.Add(newItem);
			}

			return newRoleItems;
		}

		private List<ControlItem> RetrieveUsers(RoleInfo roleInfo)
		{
			List<ControlItem> newUserItems = new List<ControlItem>();
			IUserData userData = RemotingHelper.GetRemoteObject<IUserData>(
				ServiceNames.UserData.ToString(),
				_dataSource.IPAddress,
				(int)_dataSource.Port);
			UserFilter params1 = new UserFilter();
			// The filter narrows users by both the role and its product.
			params1.RoleID = roleInfo.RoleID;
			params1.ProductID = roleInfo.ProductID;
			UserInfo[] users = userData.GetUsers(params1);
			foreach (UserInfo user in users)
			{
				// Because the list box is sorted, users appear ordered by this display text, not
				// in the order the server returned them.
				ControlItem newUser = new ControlItem(string.Format(Strings.Format_0comma1paranthesis2, user.LastName, user.FirstName, user.UserName), user);
				newUserItems.Add(newUser);
			}

			return newUserItems;
		}

		/// <summary>
		/// Holds one study row; the text and sub-items follow the four column headers in order:
		/// date and time, patient name, anatomical area and modality.
		/// </summary>
		internal class SimpleStudyListItem : ListViewItem
		{
			private PatientStudyInfo _study;

			public SimpleStudyListItem(PatientStudyInfo study)
			{
				_study = study;

				Text = string.Format(Strings.R_PatientStudyItem0003, study.StudyDate.ToShortDateString(), study.StudyDate.ToLongTimeString());
				SubItems.AddRange(new[] {
					new ListViewItem.ListViewSubItem(this, string.Format(Strings.NameFormatter, study.LastName, study.FirstName)),
					new ListViewItem.ListViewSubItem(this, study.AnatomicalArea),
					new ListViewItem.ListViewSubItem(this, study.Modality)
				});
			}

			public PatientStudyInfo Study
			{
				get { return _study; }
			}
		}
	}
}
