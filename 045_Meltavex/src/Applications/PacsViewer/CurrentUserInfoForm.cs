/*
 * Shows the signed-in user's name, roles and localized permissions for each connected data source.
 * OnLoad fills the combo box, and setting its SelectedIndex raises SelectedIndexChanged, which
 * InitializeComponent wires to OnSelectedDataSourceChanged. That handler clears the three fields,
 * then refills them only for a NovaPacs data source. Roles come from the data source's IUserData
 * service and permissions from its UserPermissions. Both list boxes are sorted and allow no
 * selection, so they serve only as read-only lists.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using Meltavex.PACS.Services;
using Meltavex.Pacs.PacsViewer;
using Meltavex.PACS.Data;

namespace Meltavex.Applications.PacsViewer
{
    public class CurrentUserInfoForm : System.Windows.Forms.Form
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label _userlabel;
        private System.Windows.Forms.Label _userNameLabel;
        private System.Windows.Forms.Label _rolesLabel;
        private System.Windows.Forms.ListBox _rolesListBox;
        private System.Windows.Forms.Label _permissionsLabel;
        private System.Windows.Forms.ListBox _permissionsListBox;
        private System.Windows.Forms.Button _okBtn;
        private System.Windows.Forms.Label _dataSourceLabel;
        private System.Windows.Forms.ComboBox _dataSourceCombo;

        public CurrentUserInfoForm()
        {
            this.InitializeComponent();
        }

        void OnLoad(object sender, System.EventArgs e)
        {
            // With no connected sources the combo stays empty, no selection event fires, and the
            // user fields keep their designer text.
            if(App.Instance.DataSources.ConnectedDataSources == null)
            {
                return;
            }

            foreach(DataSource ds in App.Instance.DataSources.ConnectedDataSources)
            {
                _dataSourceCombo.Items.Add( new DataSourceComboBoxItem(ds) );
            }
            
            // Chose the primary datasource or the first one in the list
            int index = Array.IndexOf(App.Instance.DataSources.ConnectedDataSources, App.Instance.DataSources.PrimaryArchive);
            // Array.IndexOf returns -1 when PrimaryArchive is not among the connected sources, for
            // example when it is null, and that case selects index 0. The assignment raises
            // SelectedIndexChanged, which fills the user fields.
            _dataSourceCombo.SelectedIndex = (index>=0) ? index : 0;
        }

        void OnSelectedDataSourceChanged(object sender, System.EventArgs e)
        {
            DataSourceComboBoxItem item = _dataSourceCombo.SelectedItem as DataSourceComboBoxItem;
            DataSource ds = null;
            // Fields are cleared before any early return so a non-Meltavex or empty selection
            // never shows the previous archive's user data.
            _userNameLabel.Text = "";
            _rolesListBox.Items.Clear();
            _permissionsListBox.Items.Clear();
            
            // contextValue is read through an `as` cast, so an item holding anything other than a
            // DataSource leaves ds null and ends at the next check.
            if(item != null && item.contextValue != null)
            {
                ds = item.contextValue as DataSource;
            }

            if(ds == null) // checks if there is no datasource
            {
                return;
            }
            
            if(ds.Type != DataSource.SourceType.NovaPacs) // checks if datasource is not Meltavex type
            {
                return;
            }

            _userNameLabel.Text = ds.UserName;

            // The roles are queried from the remote service again on every selection change. The
            // list box is Sorted, so the order GetRoles returns does not matter.
            foreach(Meltavex.Security.RoleInfo roleInfo in   ds.GetMeltavexServiceInterface<Meltavex.Security.IUserData>().GetRoles())
            {
                _rolesListBox.Items.Add(roleInfo.RoleName);
            }

            // The permissions are passed through PermissionLocalizer before display, and AddRange
            // adds the whole result in one call.
            _permissionsListBox.Items.AddRange( PermissionLocalizer.Localize(ds.UserPermissions.Permissions) );
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing && this.components != null )
            {
                this.components.Dispose();
            }
            base.Dispose( disposing );
        }

		#region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Meltavex.Applications.PacsViewer.CurrentUserInfoForm));
            this._userlabel = new System.Windows.Forms.Label();
            this._userNameLabel = new System.Windows.Forms.Label();
            this._rolesLabel = new System.Windows.Forms.Label();
            this._rolesListBox = new System.Windows.Forms.ListBox();
            this._permissionsLabel = new System.Windows.Forms.Label();
            this._permissionsListBox = new System.Windows.Forms.ListBox();
            this._okBtn = new System.Windows.Forms.Button();
            this._dataSourceLabel = new System.Windows.Forms.Label();
            this._dataSourceCombo = new System.Windows.Forms.ComboBox();
            this.SuspendLayout();
            // 
            // _userlabel
            // 
            resources.ApplyResources(this._userlabel, "_userlabel");
            this._userlabel.Name = "_userlabel";
            // 
            // _userNameLabel
            // 
            resources.ApplyResources(this._userNameLabel, "_userNameLabel");
            this._userNameLabel.Name = "_userNameLabel";
            // 
            // _rolesLabel
            // 
            resources.ApplyResources(this._rolesLabel, "_rolesLabel");
            this._rolesLabel.Name = "_rolesLabel";
            // 
            // _rolesListBox
            // 
            resources.ApplyResources(this._rolesListBox, "_rolesListBox");
            this._rolesListBox.FormattingEnabled = true;
            this._rolesListBox.Name = "_rolesListBox";
            this._rolesListBox.SelectionMode = System.Windows.Forms.SelectionMode.None;
            this._rolesListBox.Sorted = true;
            // 
            // _permissionsLabel
            // 
            resources.ApplyResources(this._permissionsLabel, "_permissionsLabel");
            this._permissionsLabel.Name = "_permissionsLabel";
            // 
            // _permissionsListBox
            // 
            resources.ApplyResources(this._permissionsListBox, "_permissionsListBox");
            this._permissionsListBox.FormattingEnabled = true;
            this._permissionsListBox.Name = "_permissionsListBox";
            this._permissionsListBox.SelectionMode = System.Windows.Forms.SelectionMode.None;
            this._permissionsListBox.Sorted = true;
            // 
            // _okBtn
            // 
            resources.ApplyResources(this._okBtn, "_okBtn");
            this._okBtn.DialogResult = System.Windows.Forms.DialogResult.OK;
            this._okBtn.Name = "_okBtn";
            this._okBtn.UseVisualStyleBackColor = true;
            // 
            // _dataSourceLabel
            // 
            resources.ApplyResources(this._dataSourceLabel, "_dataSourceLabel");
            this._dataSourceLabel.Name = "_dataSourceLabel";
            // 
            // _dataSourceCombo
            // 
            this._dataSourceCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this._dataSourceCombo.FormattingEnabled = true;
            resources.ApplyResources(this._dataSourceCombo, "_dataSourceCombo");
            this._dataSourceCombo.Name = "_dataSourceCombo";
            this._dataSourceCombo.SelectedIndexChanged += new System.EventHandler(this.OnSelectedDataSourceChanged);
            // 
            // CurrentUserInfoForm
            // 
            this.AcceptButton = this._okBtn;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this._okBtn;
            this.Controls.Add(this._dataSourceCombo);
            this.Controls.Add(this._dataSourceLabel);
            this.Controls.Add(this._okBtn);
            this.Controls.Add(this._permissionsListBox);
            this.Controls.Add(this._permissionsLabel);
            this.Controls.Add(this._rolesListBox);
            this.Controls.Add(this._rolesLabel);
            this.Controls.Add(this._userNameLabel);
            this.Controls.Add(this._userlabel);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "CurrentUserInfoForm";
            this.ShowIcon = false;
            this.Load += new System.EventHandler(this.OnLoad);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    }
}
