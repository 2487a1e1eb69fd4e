/*
 * A pop-up notification form that shows one RIS order's patient, referring physician, complaint,
 * reason, notes and procedure in read-only text boxes. The constructor gets a DialogPreferences
 * object from the provider and subscribes to the parent's SizeChanged, so the form is placed
 * relative to the parent. OnLoad applies the stored location and size. OnMove, OnSizeChanged and
 * OnClosed write them back while the window is in normal state. Setting OrderProcedure fills the
 * boxes and, when the fade-away preference is on, sets Timeout again.
 */
using System;
using System.Windows.Forms;

using Meltavex.Pacs.PacsViewer;
using Meltavex.Libraries.WindowsControls;
using Meltavex.Applications.PacsViewer.AppCore.Options;

namespace Meltavex.Applications.PacsViewer {
    internal class RISInformationForm : NotificationForm {

        private Form _parent;
        private Label lblComplaint;
		private TextBox _procedureNotesTextBox;
		private TextBox _procedureTextBox;
		private Label _procedureLabel;
		private TextBox _orderNotesTextBox;
		private Label _orderNotesLabel;
		private TextBox _reasonTextBox;
		private TextBox _referringTextBox;
		private Label _referringLabel;
		private TextBox _complaintTextBox;
		private TextBox _patientTextBox;
		private TextBox _accessionTextBox;
        private Label _accessionLabel;
		private Label _patientLabel;
        private TextBox _referringWorkPhoneTextBox;
        private TextBox _referringMobilePhoneTextBox;
        private Label _referringWorkPhoneLabel;
        private Label _referringMobilePhoneLabel;
        private Label _referringReasonLabel;
        private System.ComponentModel.Container components = null;
        /// <summary>
        /// This default is replaced in the constructor by whatever the provider returns;
        /// OnParentSizeChanged checks for null before using it, while OnLoad and the save handlers
        /// do not.
        /// </summary>
        private DialogPreferences _preferences = new DialogPreferences();

		public RISInformationForm(Form parent, IDialogPreferenceProvider prefProvider) {
			InitializeComponent();            
            // Placeholder patient text stays until OrderProcedure is assigned.
            _patientTextBox.Text = Strings.RISInformationForm0001;
			
			// The provider is required because the form's stored location and size come from it.
			if(prefProvider == null) {
				throw new ArgumentException(Strings.R_RISInformationForm0001);
			}

			_parent = parent;
			_preferences = prefProvider.GetPreferences(this);
            // The parent is dereferenced here, so it must be non-null.
            _parent.SizeChanged += this.OnParentSizeChanged;

			if(App.Instance.Preferences.General.FadeAwayRISInfo) {
				// The preference value is multiplied by 1000, so a setting of 5 gives a Timeout of
				// 5000.
				Timeout = App.Instance.Preferences.General.RISInfoTimeout * 1000;
			}
		}
		
		/// <summary>
		/// This property is write-only. Order, Patient and Procedure must all be non-null. The
		/// patient line is formatted as "first last (ID)".
		/// </summary>
		public RISInformation.RISOrderProceduresInfo OrderProcedure {
			set {
				_accessionTextBox.Text = value.Order.Accession;
				_patientTextBox.Text = string.Format("{0} {1} ({2})", value.Patient.FirstName, value.Patient.LastName, value.Patient.PatientID);
				_complaintTextBox.Text = value.Order.PatientComplaint;
				_orderNotesTextBox.Text = value.Order.Notes;
				_reasonTextBox.Text = value.Order.PhysicianReason;
				_referringTextBox.Text = string.Format("{0} {1}", value.Order.ReferringPhysicianFirstName, value.Order.ReferringPhysicianLastName);
                _referringWorkPhoneTextBox.Text = value.Order.ReferringPhysicianWorkPhone;
                _referringMobilePhoneTextBox.Text = value.Order.ReferringPhysicianMobilePhone;
				_procedureTextBox.Text = value.Procedure.Description;
				_procedureNotesTextBox.Text = value.Procedure.Notes;
				// The same conversion as in the constructor is applied again each time new order
				// data is shown.
				if(App.Instance.Preferences.General.FadeAwayRISInfo) {
					Timeout = App.Instance.Preferences.General.RISInfoTimeout * 1000;
				}
			}
		}

        protected override void Dispose( bool disposing ) {
            if( disposing && components != null ) {
                components.Dispose();            
            }
            base.Dispose(disposing);
        }

		private void InitializeComponent() {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RISInformationForm));
            this.lblComplaint = new System.Windows.Forms.Label();
            this._procedureNotesTextBox = new System.Windows.Forms.TextBox();
            this._procedureTextBox = new System.Windows.Forms.TextBox();
            this._procedureLabel = new System.Windows.Forms.Label();
            this._orderNotesTextBox = new System.Windows.Forms.TextBox();
            this._orderNotesLabel = new System.Windows.Forms.Label();
            this._reasonTextBox = new System.Windows.Forms.TextBox();
            this._referringTextBox = new System.Windows.Forms.TextBox();
            this._referringLabel = new System.Windows.Forms.Label();
            this._complaintTextBox = new System.Windows.Forms.TextBox();
            this._patientTextBox = new System.Windows.Forms.TextBox();
            this._accessionTextBox = new System.Windows.Forms.TextBox();
            this._accessionLabel = new System.Windows.Forms.Label();
            this._patientLabel = new System.Windows.Forms.Label();
            this._referringWorkPhoneTextBox = new System.Windows.Forms.TextBox();
            this._referringMobilePhoneTextBox = new System.Windows.Forms.TextBox();
            this._referringWorkPhoneLabel = new System.Windows.Forms.Label();
            this._referringMobilePhoneLabel = new System.Windows.Forms.Label();
            this._referringReasonLabel = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // lblComplaint
            // 
            resources.ApplyResources(this.lblComplaint, "lblComplaint");
            this.lblComplaint.Name = "lblComplaint";
            // 
            // _procedureNotesTextBox
            // 
            resources.ApplyResources(this._procedureNotesTextBox, "_procedureNotesTextBox");
            this._procedureNotesTextBox.BackColor = System.Drawing.SystemColors.Control;
            this._procedureNotesTextBox.Name = "_procedureNotesTextBox";
            this._procedureNotesTextBox.ReadOnly = true;
            this._procedureNotesTextBox.TabStop = false;
            // 
            // _procedureTextBox
            // 
            resources.ApplyResources(this._procedureTextBox, "_procedureTextBox");
            this._procedureTextBox.BackColor = System.Drawing.SystemColors.Control;
            this._procedureTextBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this._procedureTextBox.Name = "_procedureTextBox";
            this._procedureTextBox.ReadOnly = true;
            this._procedureTextBox.TabStop = false;
            // 
            // _procedureLabel
            // 
            resources.ApplyResources(this._procedureLabel, "_procedureLabel");
            this._procedureLabel.Name = "_procedureLabel";
            // 
            // _orderNotesTextBox
            // 
            resources.ApplyResources(this._orderNotesTextBox, "_orderNotesTextBox");
            this._orderNotesTextBox.BackColor = System.Drawing.SystemColors.Control;
            this._orderNotesTextBox.Name = "_orderNotesTextBox";
            this._orderNotesTextBox.ReadOnly = true;
            this._orderNotesTextBox.TabStop = false;
            // 
            // _orderNotesLabel
            // 
            resources.ApplyResources(this._orderNotesLabel, "_orderNotesLabel");
            this._orderNotesLabel.Name = "_orderNotesLabel";
            // 
            // _reasonTextBox
            // 
            resources.ApplyResources(this._reasonTextBox, "_reasonTextBox");
            this._reasonTextBox.BackColor = System.Drawing.SystemColors.Control;
            this._reasonTextBox.Name = "_reasonTextBox";
            this._reasonTextBox.ReadOnly = true;
            this._reasonTextBox.TabStop = false;
            // 
            // _referringTextBox
            // 
            resources.ApplyResources(this._referringTextBox, "_referringTextBox");
            this._referringTextBox.BackColor = System.Drawing.SystemColors.Control;
            this._referringTextBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this._referringTextBox.Name = "_referringTextBox";
            this._referringTextBox.ReadOnly = true;
            this._referringTextBox.TabStop = false;
            // 
            // _referringLabel
            // 
            resources.ApplyResources(this._referringLabel, "_referringLabel");
            this._referringLabel.Name = "_referringLabel";
            // 
            // _complaintTextBox
            // 
            resources.ApplyResources(this._complaintTextBox, "_complaintTextBox");
            this._complaintTextBox.BackColor = System.Drawing.SystemColors.Control;
            this._complaintTextBox.Name = "_complaintTextBox";
            this._complaintTextBox.ReadOnly = true;
            this._complaintTextBox.TabStop = false;
            // 
            // _patientTextBox
            // 
            resources.ApplyResources(this._patientTextBox, "_patientTextBox");
            this._patientTextBox.BackColor = System.Drawing.SystemColors.Control;
            this._patientTextBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this._patientTextBox.Name = "_patientTextBox";
            this._patientTextBox.ReadOnly = true;
            this._patientTextBox.TabStop = false;
            // 
            // _accessionTextBox
            // 
            resources.ApplyResources(this._accessionTextBox, "_accessionTextBox");
            this._accessionTextBox.BackColor = System.Drawing.SystemColors.Control;
            this._accessionTextBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this._accessionTextBox.Name = "_accessionTextBox";
            this._accessionTextBox.ReadOnly = true;
            this._accessionTextBox.TabStop = false;
            // 
            // _accessionLabel
            // 
            resources.ApplyResources(this._accessionLabel, "_accessionLabel");
            this._accessionLabel.Name = "_accessionLabel";
            // 
            // _patientLabel
            // 
            resources.ApplyResources(this._patientLabel, "_patientLabel");
            this._patientLabel.Name = "_patientLabel";
            // 
            // _referringWorkPhoneTextBox
            // 
            resources.ApplyResources(this._referringWorkPhoneTextBox, "_referringWorkPhoneTextBox");
            this._referringWorkPhoneTextBox.BackColor = System.Drawing.SystemColors.Control;
            this._referringWorkPhoneTextBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this._referringWorkPhoneTextBox.Name = "_referringWorkPhoneTextBox";
            this._referringWorkPhoneTextBox.ReadOnly = true;
            this._referringWorkPhoneTextBox.TabStop = false;
            // 
            // _referringMobilePhoneTextBox
            // 
            resources.ApplyResources(this._referringMobilePhoneTextBox, "_referringMobilePhoneTextBox");
            this._referringMobilePhoneTextBox.BackColor = System.Drawing.SystemColors.Control;
            this._referringMobilePhoneTextBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this._referringMobilePhoneTextBox.Name = "_referringMobilePhoneTextBox";
            this._referringMobilePhoneTextBox.ReadOnly = true;
            this._referringMobilePhoneTextBox.TabStop = false;
            // 
            // _referringWorkPhoneLabel
            // 
            resources.ApplyResources(this._referringWorkPhoneLabel, "_referringWorkPhoneLabel");
            this._referringWorkPhoneLabel.Name = "_referringWorkPhoneLabel";
            // 
            // _referringMobilePhoneLabel
            // 
            resources.ApplyResources(this._referringMobilePhoneLabel, "_referringMobilePhoneLabel");
            this._referringMobilePhoneLabel.Name = "_referringMobilePhoneLabel";
            // 
            // _referringReasonLabel
            // 
            resources.ApplyResources(this._referringReasonLabel, "_referringReasonLabel");
            this._referringReasonLabel.Name = "_referringReasonLabel";
            // 
            // RISInformationForm
            // 
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this._referringReasonLabel);
            this.Controls.Add(this._referringMobilePhoneLabel);
            this.Controls.Add(this._referringWorkPhoneLabel);
            this.Controls.Add(this._referringMobilePhoneTextBox);
            this.Controls.Add(this._referringWorkPhoneTextBox);
            this.Controls.Add(this.lblComplaint);
            this.Controls.Add(this._procedureNotesTextBox);
            this.Controls.Add(this._procedureTextBox);
            this.Controls.Add(this._procedureLabel);
            this.Controls.Add(this._orderNotesTextBox);
            this.Controls.Add(this._orderNotesLabel);
            this.Controls.Add(this._reasonTextBox);
            this.Controls.Add(this._referringTextBox);
            this.Controls.Add(this._referringLabel);
            this.Controls.Add(this._complaintTextBox);
            this.Controls.Add(this._patientTextBox);
            this.Controls.Add(this._accessionTextBox);
            this.Controls.Add(this._accessionLabel);
            this.Controls.Add(this._patientLabel);
            this.Name = "RISInformationForm";
            this.TopMost = false;
            this.ResumeLayout(false);
            this.PerformLayout();

		}

		private void OnParentSizeChanged(object sender, EventArgs e) {
			if(_preferences != null) {
				// Keeps the form placed relative to the parent after the parent is resized.
				this.Location = _preferences.GetLocation(this.Size, _parent);
			}
		}
		
		protected override void OnLoad(EventArgs e) {
			base.OnLoad(e);
			// Location is computed from the current Size before the stored Size is applied.
			Location = _preferences.GetLocation(Size, _parent);
			Size = _preferences.Size;
			StartMouseTimer();
			FadeOnClose = true;
		}
		
		protected override void OnClosed(EventArgs e) {
			base.OnClosed(e);
			// Bounds are saved only in normal state, so minimized or maximized bounds are never
			// stored.
			if(this.WindowState == FormWindowState.Normal) {
				_preferences.SetLocation(Location, _parent);
				_preferences.Size = Size;
			}
		}

		protected override void OnSizeChanged(EventArgs e) {
			base.OnSizeChanged(e);
			// The Visible check skips size changes made before the form is shown, such as during
			// load.
			if(Visible && this.WindowState == FormWindowState.Normal) {
				_preferences.Size = Size;
			}
		}

		protected override void OnMove(EventArgs e) {
			base.OnMove(e);
			if(Visible && this.WindowState == FormWindowState.Normal) {
				_preferences.SetLocation(Location, _parent);
			}
		}
	}
}
