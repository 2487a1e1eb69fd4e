using System;
using System.Windows.Forms;



namespace Meltavex.Libraries.WindowsControls
{
    // Summary:
    //     PasswordValidationEventArgs is used whenever we need to validate (OR more
    //     semanticlly AUTHENTICATE - may still prefer to have seperate calls for validate
    //     vs authenticate to keep those distinct) the user - presumably the password on
    //     the server for the user has expired, and this was their one chance to change
    //     it.
    public class PasswordValidationEventArgs : EventArgs
    {
        // Summary:
        //     A token associated with the person validating the password.  Can be a user's
        //     name, an object holding the user's login Id (which in turn told it possible
        //     orgnaizations) etc.  At the moment this was developed to support association
        //     with the RIS authentication response which includes the org name
        public object AuthToken;
        //
        // Summary:
        //     Value of the password that the user entered
        public string Password;

        //
        // Summary:
        //     Constructor for the PasswordValidationEventArgs class
        //
        // Parameters:
        //   authToken:
        //     Object associating the login response with the userid/password pair the
        //     person entered (or we extracted from the environment).
        //
        //   password:
        //     What was the value of the password.
        public PasswordValidationEventArgs(object authToken, string password)
        {
            AuthToken = authToken;
            Password = password;
        }
    }


    /// <summary>
    /// Modal dialog that collects a new password twice. It closes with OK only when both entries
    /// match and no ValidatePassword handler throws.
    /// </summary>
    public class NewPasswordDialog : Form
    {
        private System.Windows.Forms.Label passwordLabel;
        private System.Windows.Forms.TextBox passwordTB;
        private System.Windows.Forms.TextBox confirmedPasswordTB;
        private System.Windows.Forms.Label confirmedPasswordLabel;
        private System.Windows.Forms.Button cancelButton;
        private System.Windows.Forms.Button okButton;
        private System.Windows.Forms.Label label1;
        private object authToken;
        private System.ComponentModel.Container components;

        public NewPasswordDialog(object authToken)
        {
            this.authToken = authToken;
            InitializeComponent();
        }

        /// <summary>
        /// Read after the dialog closes with OK; holds the first box's text.
        /// </summary>
        public string NewPassword
        {
            get
            {
                return passwordTB.Text;
            }
        }

        /// <summary>
        /// Handlers reject a password by throwing; the message is shown and the dialog stays open.
        /// </summary>
        public event PasswordValidationHandler ValidatePassword;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();                
            }
            base.Dispose(disposing);
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            // Clears both boxes every time the dialog is shown, so a reused instance never shows
            // earlier input.
            ClearPasswordFields();
            passwordTB.Focus();
        }
        
        /// <summary>
        /// Enter triggers the OK button through AcceptButton and Esc triggers Cancel. With
        /// ControlBox off there is no title-bar close button.
        /// </summary>
        private void InitializeComponent()
        {
            var resources = new System.ComponentModel.ComponentResourceManager(typeof(NewPasswordDialog));
            this.passwordLabel = new System.Windows.Forms.Label();
            this.passwordTB = new System.Windows.Forms.TextBox();
            this.cancelButton = new System.Windows.Forms.Button();
            this.okButton = new System.Windows.Forms.Button();
            this.confirmedPasswordTB = new System.Windows.Forms.TextBox();
            this.confirmedPasswordLabel = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.SuspendLayout();

            resources.ApplyResources(this.passwordLabel, "passwordLabel");
            this.passwordLabel.Name = "passwordLabel";
                                                 
            resources.ApplyResources(this.passwordTB, "passwordTB");
            this.passwordTB.Name = "passwordTB";
            passwordTB.Enter += new EventHandler(textBox_Enter);
                                                 
            resources.ApplyResources(this.cancelButton, "cancelButton");
            cancelButton.DialogResult = DialogResult.Cancel;
            this.cancelButton.Name = "cancelButton";
                                                 
            resources.ApplyResources(this.okButton, "okButton");
            this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.okButton.Name = "okButton";
            this.okButton.Click += new EventHandler(okButton_Click);
            
            resources.ApplyResources(confirmedPasswordTB, "confirmPasswordTB");
            confirmedPasswordTB.Name = "confirmPasswordTB";
            confirmedPasswordTB.Enter += new EventHandler(textBox_Enter);            

            resources.ApplyResources(confirmedPasswordLabel, "confirmPasswordLabel");
            confirmedPasswordLabel.Name = "confirmPasswordLabel";
                        
            resources.ApplyResources(label1, "label1");
            label1.Name = "label1";

            this.AcceptButton = this.okButton;
            resources.ApplyResources(this, "$this");
            this.CancelButton = this.cancelButton;
            this.ControlBox = false;
            this.Controls.Add(label1);
            this.Controls.Add(confirmedPasswordTB);
            this.Controls.Add(passwordTB);
            this.Controls.Add(confirmedPasswordLabel);
            this.Controls.Add(passwordLabel);
            this.Controls.Add(cancelButton);
            this.Controls.Add(okButton);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.Name = "NewPasswordDialog";            
            this.ResumeLayout(false);
            this.PerformLayout();
                        
        }

        private void okButton_Click(object sender, EventArgs e)
        {
            try
            {
                // A mismatch goes through the same catch path as handler failures, so handlers
                // only ever see a confirmed password. Two empty boxes match and still reach the
                // handlers.
                if (passwordTB.Text != confirmedPasswordTB.Text)
                    throw new ApplicationException(Strings.R_NewPasswordDialog0001);

                if (ValidatePassword != null)
                {
                    ValidatePassword(new PasswordValidationEventArgs(authToken, passwordTB.Text));
                }
            }
            catch (Exception ex)
            {
                // The OK button has already set DialogResult to OK by the time Click runs;
                // resetting it to None keeps the modal dialog open.
                DialogResult = System.Windows.Forms.DialogResult.None;                
                ErrorBox.Show(this, Strings.R_NewPasswordDialog0002, ex, this.Text);
                // Both boxes are cleared after any failure, so the user has to retype both.
                ClearPasswordFields();
                passwordTB.Focus();
            }
        }

        private void textBox_Enter(object sender, EventArgs e)
        {
            TextBox textBox = sender as TextBox;

            // Selects the existing text on entry so that typing replaces it; this handler is
            // attached only to the two text boxes.
            textBox.SelectAll();
        }

        private void ClearPasswordFields()
        {
            passwordTB.Text = string.Empty;
            confirmedPasswordTB.Text = string.Empty;
        }

        
    }
}
