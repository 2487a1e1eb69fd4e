/*
 * Tool window for reading a study's comments and appending a new entry. The Study property must be
 * set before the form loads, because OnLoad reads the existing comments through it. It takes them
 * from the data source when there is one, otherwise from the cached document data, and scrolls the
 * read-only box to its end. OK sends only the new text, stamped with user name, time and date, to
 * the data source, then appends the same entry to the cached comments and closes. Failures on load
 * or save are logged and shown to the user.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Meltavex.Applications.PacsViewer.AppCore.Options;
using Meltavex.Applications.PacsViewer.DicomViewer;
using Meltavex.PACS.Data.Interfaces;
using Meltavex.PACS.Services;
using Meltavex.Pacs.PacsViewer;
using Meltavex.Utilities;


namespace Meltavex.Applications.PacsViewer {
    public class CommentsForm : ViewerChildWindow {
        private StudyDocumentViewModel study;
        private Panel buttonPanel;
        private Button okButton;
        private Button cancelButton;
        private Label warningLabel;
        private TextBox newCommentsTB;
        private Label additionsLabel;
        private Splitter splitter1;
        private TextBox commentsTB;

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

        public CommentsForm(Form parent, IDialogPreferenceProvider prefProvider)
            : base(parent, prefProvider) {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
            //
            // Keep the form from trying to autoscale itself.
            //
            AutoScaleMode = AutoScaleMode.None;
            TopMost = true;

            // Rescales by the ratio of current to base auto-scale dimensions when their widths
            // differ, e.g. a width of 8 against a base of 6 gives a horizontal factor of about
            // 1.33, then stores the new base so it matches the scaled layout.
            if (!DesignMode) {
                SizeF dimensions = AutoScaleDimensions;
                if (dimensions.Width != AutoScaleBaseSize.Width) {
                    SizeF scalingFactor = new SizeF(
                     dimensions.Width / AutoScaleBaseSize.Width,
                     dimensions.Height / AutoScaleBaseSize.Height);
                    Scale(scalingFactor);
                    AutoScaleBaseSize = dimensions.ToSize();
                }

                // Users without the add/edit comments permission can still read existing comments;
                // with the input box disabled its text stays empty, so OK saves nothing.
                newCommentsTB.Enabled = App.Instance.IsAuthorized(NovaPacsPermission.Page3AddEditStudyComments);
            }
        }

        [Browsable(false)]
        public StudyDocumentViewModel Study {
            get { return study; }
            set {
                // Setting null keeps the previous window title; a non-null study puts its name
                // into the title.
                study = value;
                if (study != null) {
                    Text = string.Format(Strings.CommentsForm0001, study.Name);
                }
            }
        }

        [Browsable(false)]
        public string Additions {
            // Raw text typed by the user, without the user/time/date stamp that OnOKClicked adds.
            get { return newCommentsTB.Text; }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing) {
                if (components != null) {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CommentsForm));
            this.buttonPanel = new System.Windows.Forms.Panel();
            this.cancelButton = new System.Windows.Forms.Button();
            this.okButton = new System.Windows.Forms.Button();
            this.warningLabel = new System.Windows.Forms.Label();
            this.newCommentsTB = new System.Windows.Forms.TextBox();
            this.additionsLabel = new System.Windows.Forms.Label();
            this.splitter1 = new System.Windows.Forms.Splitter();
            this.commentsTB = new System.Windows.Forms.TextBox();
            this.buttonPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // buttonPanel
            // 
            this.buttonPanel.Controls.Add(this.cancelButton);
            this.buttonPanel.Controls.Add(this.okButton);
            resources.ApplyResources(this.buttonPanel, "buttonPanel");
            this.buttonPanel.Name = "buttonPanel";
            // 
            // cancelButton
            // 
            resources.ApplyResources(this.cancelButton, "cancelButton");
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Click += new System.EventHandler(this.OnCancelClicked);
            // 
            // okButton
            // 
            resources.ApplyResources(this.okButton, "okButton");
            this.okButton.Name = "okButton";
            this.okButton.Click += new System.EventHandler(this.OnOKClicked);
            // 
            // warningLabel
            // 
            resources.ApplyResources(this.warningLabel, "warningLabel");
            this.warningLabel.ForeColor = System.Drawing.Color.Red;
            this.warningLabel.Name = "warningLabel";
            // 
            // newCommentsTB
            // 
            resources.ApplyResources(this.newCommentsTB, "newCommentsTB");
            this.newCommentsTB.Name = "newCommentsTB";
            // 
            // additionsLabel
            // 
            resources.ApplyResources(this.additionsLabel, "additionsLabel");
            this.additionsLabel.Name = "additionsLabel";
            // 
            // splitter1
            // 
            resources.ApplyResources(this.splitter1, "splitter1");
            this.splitter1.Name = "splitter1";
            this.splitter1.TabStop = false;
            // 
            // commentsTB
            // 
            resources.ApplyResources(this.commentsTB, "commentsTB");
            this.commentsTB.Name = "commentsTB";
            this.commentsTB.ReadOnly = true;
            this.commentsTB.TabStop = false;
            // 
            // CommentsForm
            // 
            resources.ApplyResources(this, "$this");
            this.CancelButton = this.cancelButton;
            this.Controls.Add(this.commentsTB);
            this.Controls.Add(this.splitter1);
            this.Controls.Add(this.additionsLabel);
            this.Controls.Add(this.newCommentsTB);
            this.Controls.Add(this.warningLabel);
            this.Controls.Add(this.buttonPanel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "CommentsForm";
            this.SaveLocation = true;
            this.SaveSize = true;
            this.ShowInTaskbar = false;
            this.buttonPanel.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        protected override void OnLoad(EventArgs e) {
            base.OnLoad(e);

            // fetch the study comments and append it to the comments textbox
            try {
                // With a data source the comments are fetched fresh from it; otherwise the
                // comments cached on the study document are shown.
                if (study.Model.DocumentData.Datasource != null) {
                    IClientPatientData patientData = study.Model.DocumentData.Datasource.PatientData;
                    commentsTB.Text = patientData.ReadStudyComments(study.Model.InstanceUID);
                }
                else
                    commentsTB.Text = study.Model.DocumentData.Comments;

                // Jumps to the newest entries, which are appended at the end.
                ScrollTextBoxEnd(commentsTB);
            }
            catch (Exception x) {
                study.Model.DocumentData.Datasource.Logging.Error(string.Format(Strings.CommentsForm0002, study.Model.InstanceUID), x, study.Model.GetContext());
                // The error text replaces the comments in the box, so the user sees why none
                // appear.
                commentsTB.Text = string.Format(Strings.CommentsForm0003, x.Message);
            }
        }

        private void OnOKClicked(object sender, EventArgs e)
        {
            try
            {
                // is there anything to save?
                if (newCommentsTB.Text.Length > 0)
                {
                    // we use the data directly rather than our access functions since we are updating it
                    IClientPatientData patientData = study.Model.DocumentData.Datasource.PatientData;
                    // Only the formatted new entry is sent, not the whole history; the same
                    // stamped string is appended locally below.
                    string updatedComments = string.Format(Strings.CommentsForm0004, study.Model.DocumentData.Datasource.UserName, DateTime.Now.ToShortTimeString(), DateTime.Now.ToShortDateString(), newCommentsTB.Text);
                    patientData.UpdateStudyComments(study.Model.InstanceUID, updatedComments);
                    // Keeps the cached comments in step without a reread: old text, a blank line,
                    // then the new entry.
                    study.Model.DocumentData.Comments = (commentsTB.Text.Length > 0 || newCommentsTB.Text.Length > 0) ? (commentsTB.Text + "\r\n\r\n" + updatedComments) : "";
                }
                // Closing only on success leaves the typed text in place after a failed save so
                // the user can try again.
                this.Close();
            }
            catch (Exception x)
            {
                study.Model.DocumentData.Datasource.Logging.Error(string.Format(Strings.CommentsForm0005, study.Model.InstanceUID), x, study.Model.GetContext());
                MessageBox.Show(this, Strings.CommentsForm0006 + x.Message);
            }
        }

        private void OnCancelClicked(object sender, EventArgs e) {
            this.Close();
        }

        /// <summary>
        /// Asks the text box to scroll to its bottom line; reading Handle creates the window handle
        /// if it does not exist yet.
        /// </summary>
        private void ScrollTextBoxEnd(TextBox tb) {
            IntPtr wParam = new IntPtr(7); // SB_BOTTOM
            IntPtr lParam = new IntPtr(0);
            SendMessage(tb.Handle, 0x0115 /* WM_VSCROLL */, wParam, lParam);
        }

        [DllImport("User32.dll", CharSet = CharSet.Auto)]
        private static extern IntPtr SendMessage(System.IntPtr hWnd, uint Msg, IntPtr wParam, IntPtr lParam);

    }
}
