/*
 * A modal Windows Forms dialog that collects database credentials, either Windows authentication
 * or a user name and password, and checks them before closing. The constructor prefills the
 * fields, and the three properties read and write the controls directly so callers can set or read
 * values around ShowDialog. Toggling the check box enables or disables the text boxes. Pressing Ok
 * builds a connection string from the configured product settings plus the entered credentials and
 * runs a timestamp query with it. The outcome of that query decides whether the dialog closes with
 * OK, stays open for retry, or closes with Abort.
 */
using System;
using System.Windows.Forms;

namespace Meltavex.Data
{
    /// <summary>
    /// Helper form that can provide proper user credentials.
    /// </summary>
    /// 
    public class WindowHelper : Form
    {
        /// <summary>
        /// .ctor
        /// </summary>
        /// 
        public WindowHelper()
        {
            InitializeComponent();

            _UseWindowsAuthentication.Checked = false;
            {
                // Prefills a default user name; the password starts empty.
                _User.Text = "appowner";
            }
            _Password.Text = string.Empty;
            // Gives the Ok button initial focus, so pressing Enter tests the prefilled
            // credentials.
            button1.Select();
        }

        /// <summary>
        /// Use Windows authentication
        /// </summary>
        /// 
        public bool UseWindowAuthentication
        {
            get { return _UseWindowsAuthentication.Checked; }
            // Setting a different value raises CheckedChanged, which runs OnCheckChanged and
            // updates the text boxes' enabled state.
            set { _UseWindowsAuthentication.Checked = value; }
        }

        /// <summary>
        /// Database user name.
        /// </summary>
        /// 
        public string UserName
        {
            get { return _User.Text; }
            set { _User.Text = value; }
        }

        /// <summary>
        /// The database password
        /// </summary>
        /// 
        public string Password
        {
            get { return _Password.Text; }
            set { _Password.Text = value; }
        }

        /// <summary>
        /// Event handler for toggling check boxes
        /// </summary>
        /// <param name="sender">Object that created the event.</param>
        /// <param name="e">Extra event arguments</param>
        /// 
        private void OnCheckChanged(object sender, EventArgs e)
        {
            // With Windows authentication on, user name and password are ignored by OnOk, so their
            // boxes are disabled.
            _User.Enabled = !_UseWindowsAuthentication.Checked;
            _Password.Enabled = !_UseWindowsAuthentication.Checked;
        }

        /// <summary>
        /// Event handler for the form load.
        /// </summary>
        /// <param name="sender">Object that created the event.</param>
        /// <param name="e">Extra event arguments</param>
        /// 
        private void OnFormLoad(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Event handler that tests the entered credentials against the database.
        /// </summary>
        /// <param name="sender">Object that created the event.</param>
        /// <param name="e">Extra event arguments</param>
        /// 
        private void OnOk(object sender, EventArgs e)
        {
            var ConnectionStringBuilder = new System.Data.Common.DbConnectionStringBuilder();
            // Starts from the configured connection string so server and database settings are
            // kept and only the credential keys change.
            ConnectionStringBuilder.ConnectionString = Meltavex.Common.Configuration.ProductSettings.Current.ConnectionString;

            ConnectionStringBuilder["integrated security"] = _UseWindowsAuthentication.Checked;

            // When Windows authentication is checked, any User Id or Password already in the
            // configured string is left in place.
            if (!_UseWindowsAuthentication.Checked)
            {
                ConnectionStringBuilder["User Id"] = _User.Text;
                ConnectionStringBuilder["Password"] = _Password.Text;
            }

            Exception ExceptionFound = null;
            try
            {
                // The query serves only as a connection test; its returned timestamp is discarded.
                Meltavex.Common.Data.DBHelper.GetCurrentTimestamp(
                    ConnectionStringBuilder.ConnectionString );
            }
            catch (System.Data.SqlClient.SqlException e1)
            {
                // Only SQL Server and PostgreSQL exceptions are caught here; any other exception
                // propagates out of the click handler.
                ExceptionFound = e1;
            }
            catch (Devart.Data.PostgreSql.PgSqlException e2)
            {
                ExceptionFound = e2;
            }

            if (null != ExceptionFound)
            {
                var Message = ExceptionFound.Message;

                // The format places the message after the Error: prefix, followed by a newline.
                var Result = System.Windows.Forms.MessageBox.Show(
                    this, string.Format("Error: {1}{0}", Environment.NewLine, Message ),
                    "Login Failed", MessageBoxButtons.RetryCancel );

                if (Result == DialogResult.Retry)
                {
                    // None keeps the modal dialog open so the user can edit the fields and press
                    // Ok again.
                    DialogResult = DialogResult.None;
                }
                else
                {
                    // Abort closes the dialog, letting the caller tell a cancelled login apart
                    // from a successful one.
                    DialogResult = DialogResult.Abort;
                }
                return;
            }

            // Reached only when the test query threw nothing; setting OK closes the modal dialog.
            DialogResult = DialogResult.OK;
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// 
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The designer code shown never assigns components, so this check keeps Dispose
                // from failing on null.
                if (components != null)
                {
                    components.Dispose();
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
            _tableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            _useWindowsPanel = new System.Windows.Forms.Panel();
            _UseWindowsAuthentication = new System.Windows.Forms.CheckBox();
            _credentialsPanel = new System.Windows.Forms.Panel();
            _User = new System.Windows.Forms.TextBox();
            label1 = new System.Windows.Forms.Label();
            _okPanel = new System.Windows.Forms.Panel();
            _Password = new System.Windows.Forms.TextBox();
            label2 = new System.Windows.Forms.Label();
            button1 = new System.Windows.Forms.Button();
            _tableLayoutPanel.SuspendLayout();
            _useWindowsPanel.SuspendLayout();
            _credentialsPanel.SuspendLayout();
            _okPanel.SuspendLayout();
            SuspendLayout();
            // 
            // _tableLayoutPanel
            // 
            _tableLayoutPanel.ColumnCount = 1;
            _tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            _tableLayoutPanel.Controls.Add(_useWindowsPanel, 0, 0);
            _tableLayoutPanel.Controls.Add(_credentialsPanel, 0, 1);
            _tableLayoutPanel.Controls.Add(_okPanel, 0, 2);
            _tableLayoutPanel.Controls.Add(button1, 0, 3);
            _tableLayoutPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            _tableLayoutPanel.Location = new System.Drawing.Point(0, 0);
            _tableLayoutPanel.Name = "_tableLayoutPanel";
            _tableLayoutPanel.RowCount = 4;
            _tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 25F));
            _tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 25F));
            _tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 25F));
            _tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 25F));
            _tableLayoutPanel.Size = new System.Drawing.Size(192, 125);
            _tableLayoutPanel.TabIndex = 6;
            // 
            // _useWindowsPanel
            // 
            _useWindowsPanel.Controls.Add(_UseWindowsAuthentication);
            _useWindowsPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            _useWindowsPanel.Location = new System.Drawing.Point(3, 3);
            _useWindowsPanel.Name = "_useWindowsPanel";
            _useWindowsPanel.Size = new System.Drawing.Size(186, 25);
            _useWindowsPanel.TabIndex = 0;
            // 
            // _UseWindowsAuthentication
            // 
            _UseWindowsAuthentication.Anchor = System.Windows.Forms.AnchorStyles.Left;
            _UseWindowsAuthentication.AutoSize = true;
            _UseWindowsAuthentication.Location = new System.Drawing.Point(9, 4);
            _UseWindowsAuthentication.Name = "_UseWindowsAuthentication";
            _UseWindowsAuthentication.Size = new System.Drawing.Size(147, 17);
            _UseWindowsAuthentication.TabIndex = 1;
            _UseWindowsAuthentication.Text = "Use &Windows Credentials";
            _UseWindowsAuthentication.UseVisualStyleBackColor = true;
            _UseWindowsAuthentication.CheckedChanged += OnCheckChanged;
            // 
            // _credentialsPanel
            // 
            _credentialsPanel.Controls.Add(_User);
            _credentialsPanel.Controls.Add(label1);
            _credentialsPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            _credentialsPanel.Location = new System.Drawing.Point(3, 34);
            _credentialsPanel.Name = "_credentialsPanel";
            _credentialsPanel.Size = new System.Drawing.Size(186, 25);
            _credentialsPanel.TabIndex = 1;
            // 
            // _User
            // 
            _User.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            _User.Enabled = false;
            _User.Location = new System.Drawing.Point(69, 0);
            _User.Name = "_User";
            _User.Size = new System.Drawing.Size(117, 20);
            _User.TabIndex = 4;
            // 
            // label1
            // 
            label1.Anchor = System.Windows.Forms.AnchorStyles.Left;
            label1.AutoSize = true;
            label1.Location = new System.Drawing.Point(6, 3);
            label1.Name = "label1";
            label1.Size = new System.Drawing.Size(32, 13);
            label1.TabIndex = 3;
            label1.Text = "&User:";
            // 
            // _okPanel
            // 
            _okPanel.Controls.Add(_Password);
            _okPanel.Controls.Add(label2);
            _okPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            _okPanel.Location = new System.Drawing.Point(3, 65);
            _okPanel.Name = "_okPanel";
            _okPanel.Size = new System.Drawing.Size(186, 25);
            _okPanel.TabIndex = 2;
            // 
            // _Password
            // 
            _Password.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            _Password.Enabled = false;
            _Password.Location = new System.Drawing.Point(69, 0);
            _Password.Name = "_Password";
            _Password.PasswordChar = '*';
            _Password.Size = new System.Drawing.Size(117, 20);
            _Password.TabIndex = 6;
            // 
            // label2
            // 
            label2.Anchor = System.Windows.Forms.AnchorStyles.Left;
            label2.AutoSize = true;
            label2.Location = new System.Drawing.Point(6, 3);
            label2.Name = "label2";
            label2.Size = new System.Drawing.Size(56, 13);
            label2.TabIndex = 5;
            label2.Text = "&Password:";
            // 
            // button1
            // 
            button1.Anchor = System.Windows.Forms.AnchorStyles.Right;
            button1.Location = new System.Drawing.Point(114, 97);
            button1.Name = "button1";
            button1.Size = new System.Drawing.Size(75, 23);
            button1.TabIndex = 6;
            button1.Text = "&Ok";
            button1.UseVisualStyleBackColor = true;
            button1.Click += OnOk;
            // 
            // WindowHelper
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            ClientSize = new System.Drawing.Size(192, 125);
            ControlBox = false;
            Controls.Add(_tableLayoutPanel);
            MaximumSize = new System.Drawing.Size(1600, 164);
            MinimumSize = new System.Drawing.Size(200, 164);
            Name = "WindowHelper";
            StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            Text = "Database credentials";
            Load += OnFormLoad;
            _tableLayoutPanel.ResumeLayout(false);
            _useWindowsPanel.ResumeLayout(false);
            _useWindowsPanel.PerformLayout();
            _credentialsPanel.ResumeLayout(false);
            _credentialsPanel.PerformLayout();
            _okPanel.ResumeLayout(false);
            _okPanel.PerformLayout();
            ResumeLayout(false);

        }

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.TableLayoutPanel _tableLayoutPanel;
        private System.Windows.Forms.Panel _useWindowsPanel;
        private System.Windows.Forms.Panel _credentialsPanel;
        /// <summary>
        /// Despite its name, this panel holds the password box and its label, not the Ok button.
        /// </summary>
        private System.Windows.Forms.Panel _okPanel;
        private System.Windows.Forms.CheckBox _UseWindowsAuthentication;
        private System.Windows.Forms.TextBox _User;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox _Password;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Button button1;
        #endregion
    }
}
