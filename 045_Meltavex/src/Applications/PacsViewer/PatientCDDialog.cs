/*
 * Modal dialog that gathers options for writing patient data to CD/DVD or to a drive folder: which
 * studies and series, the compression level, whether to include reports and the target location.
 * OnLoad seeds the controls from App.Instance.Preferences.General and picks a default drive.
 * OnClosed writes the choices back to those preferences whenever the dialog closes. The caller
 * reads the outcome through CompressionLevel, IncludeReports, SaveToDrive and DriveLocation.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Meltavex.Libraries.WindowsControls;
using Meltavex.PACS.Common;
using Meltavex.Pacs.PacsViewer;

namespace Meltavex.Applications.PacsViewer
{
	public class PatientCDDialog : System.Windows.Forms.Form
	{
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.RadioButton entirePatientRB;
		private System.Windows.Forms.Button cancelButton;
		private System.Windows.Forms.Button okButton;
		private System.Windows.Forms.RadioButton selectedStudiesRB;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.ComboBox compressionCombo;
		private System.Windows.Forms.GroupBox groupBox2;
		private System.Windows.Forms.RadioButton allSeriesRB;
		private System.Windows.Forms.RadioButton selectSeriesRB;
		private CheckBox _includeReportsCB;
		private GroupBox groupBox3;
		private RadioButton toUSB_DriveRB;
		private RadioButton toCD_DVDRB;
		private Button driveLocationBrowseButton;
		private Label driveLocationLabel;
		private TextBox driveLocationTextBox;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components;

		public PatientCDDialog()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		public int CompressionLevel
		{
			// Casts the selected combo item, so a compression level must be selected before this
			// is read; OnClosed reads it as well.
			get { return ((CompressionLevelItem)compressionCombo.SelectedItem).CompressionLevel; }
		}

		public bool IncludeReports
		{
			get { return _includeReportsCB.Checked;	}
		}

        public bool SaveToDrive
        {
            // True means write to a drive and false means CD/DVD, because the two radio buttons
            // share groupBox3.
            get { return toUSB_DriveRB.Checked; }
        }

        public string DriveLocation
        {
            // The text box is read-only, so this is either the drive chosen in OnLoad or a folder
            // picked with the browse button.
            get { return driveLocationTextBox.Text; }
        }


		#region Windows Form Designer generated code
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}


		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PatientCDDialog));
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.entirePatientRB = new System.Windows.Forms.RadioButton();
            this.selectedStudiesRB = new System.Windows.Forms.RadioButton();
            this.cancelButton = new System.Windows.Forms.Button();
            this.okButton = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.compressionCombo = new System.Windows.Forms.ComboBox();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.selectSeriesRB = new System.Windows.Forms.RadioButton();
            this.allSeriesRB = new System.Windows.Forms.RadioButton();
            this._includeReportsCB = new System.Windows.Forms.CheckBox();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.driveLocationLabel = new System.Windows.Forms.Label();
            this.driveLocationBrowseButton = new System.Windows.Forms.Button();
            this.toUSB_DriveRB = new System.Windows.Forms.RadioButton();
            this.toCD_DVDRB = new System.Windows.Forms.RadioButton();
            this.driveLocationTextBox = new System.Windows.Forms.TextBox();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.groupBox3.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.entirePatientRB);
            this.groupBox1.Controls.Add(this.selectedStudiesRB);
            this.groupBox1.FlatStyle = System.Windows.Forms.FlatStyle.System;
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // entirePatientRB
            // 
            resources.ApplyResources(this.entirePatientRB, "entirePatientRB");
            this.entirePatientRB.Name = "entirePatientRB";
            // 
            // selectedStudiesRB
            // 
            resources.ApplyResources(this.selectedStudiesRB, "selectedStudiesRB");
            this.selectedStudiesRB.Name = "selectedStudiesRB";
            // 
            // cancelButton
            // 
            resources.ApplyResources(this.cancelButton, "cancelButton");
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Name = "cancelButton";
            // 
            // okButton
            // 
            resources.ApplyResources(this.okButton, "okButton");
            this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.okButton.Name = "okButton";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // compressionCombo
            // 
            resources.ApplyResources(this.compressionCombo, "compressionCombo");
            this.compressionCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.compressionCombo.Name = "compressionCombo";
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.selectSeriesRB);
            this.groupBox2.Controls.Add(this.allSeriesRB);
            resources.ApplyResources(this.groupBox2, "groupBox2");
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.TabStop = false;
            // 
            // selectSeriesRB
            // 
            resources.ApplyResources(this.selectSeriesRB, "selectSeriesRB");
            this.selectSeriesRB.Name = "selectSeriesRB";
            this.selectSeriesRB.TabStop = true;
            this.selectSeriesRB.UseVisualStyleBackColor = true;
            // 
            // allSeriesRB
            // 
            resources.ApplyResources(this.allSeriesRB, "allSeriesRB");
            this.allSeriesRB.Name = "allSeriesRB";
            this.allSeriesRB.TabStop = true;
            this.allSeriesRB.UseVisualStyleBackColor = true;
            // 
            // _includeReportsCB
            // 
            resources.ApplyResources(this._includeReportsCB, "_includeReportsCB");
            this._includeReportsCB.Checked = true;
            this._includeReportsCB.CheckState = System.Windows.Forms.CheckState.Checked;
            this._includeReportsCB.Name = "_includeReportsCB";
            this._includeReportsCB.UseVisualStyleBackColor = true;
            // 
            // groupBox3
            // 
            this.groupBox3.Controls.Add(this.driveLocationTextBox);
            this.groupBox3.Controls.Add(this.driveLocationLabel);
            this.groupBox3.Controls.Add(this.driveLocationBrowseButton);
            this.groupBox3.Controls.Add(this.toUSB_DriveRB);
            this.groupBox3.Controls.Add(this.toCD_DVDRB);
            this.groupBox3.FlatStyle = System.Windows.Forms.FlatStyle.System;
            resources.ApplyResources(this.groupBox3, "groupBox3");
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.TabStop = false;
            // 
            // driveLocationLabel
            // 
            resources.ApplyResources(this.driveLocationLabel, "driveLocationLabel");
            this.driveLocationLabel.Name = "driveLocationLabel";
            // 
            // driveLocationBrowseButton
            // 
            resources.ApplyResources(this.driveLocationBrowseButton, "driveLocationBrowseButton");
            this.driveLocationBrowseButton.Name = "driveLocationBrowseButton";
            this.driveLocationBrowseButton.UseVisualStyleBackColor = true;
            this.driveLocationBrowseButton.Click += new System.EventHandler(this.OnDriveLocationBrowseClick);
            // 
            // toUSB_DriveRB
            // 
            resources.ApplyResources(this.toUSB_DriveRB, "toUSB_DriveRB");
            this.toUSB_DriveRB.Name = "toUSB_DriveRB";
            this.toUSB_DriveRB.CheckedChanged += new System.EventHandler(this.toUSB_DriveRB_CheckedChanged);
            // 
            // toCD_DVDRB
            // 
            resources.ApplyResources(this.toCD_DVDRB, "toCD_DVDRB");
            this.toCD_DVDRB.Name = "toCD_DVDRB";
            // 
            // driveLocationTextBox
            // 
            resources.ApplyResources(this.driveLocationTextBox, "driveLocationTextBox");
            this.driveLocationTextBox.Name = "driveLocationTextBox";
            this.driveLocationTextBox.ReadOnly = true;
            // 
            // PatientCDDialog
            // 
            this.AcceptButton = this.okButton;
            resources.ApplyResources(this, "$this");
            this.CancelButton = this.cancelButton;
            this.ControlBox = false;
            this.Controls.Add(this.groupBox3);
            this.Controls.Add(this._includeReportsCB);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.compressionCombo);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.groupBox1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "PatientCDDialog";
            this.ShowInTaskbar = false;
            this.groupBox1.ResumeLayout(false);
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.groupBox3.ResumeLayout(false);
            this.groupBox3.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

		}
		#endregion

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // Save to CD/DVD vs USB/Drive
            toCD_DVDRB.Checked = App.Instance.Preferences.General.SaveToStorageMedium.Equals("CD/DVD");
            // If the stored medium matches neither string, both buttons stay unchecked and
            // OnClosed then stores "USB/Drive".
            toUSB_DriveRB.Checked = App.Instance.Preferences.General.SaveToStorageMedium.Equals("USB/Drive");
            // Called directly because CheckedChanged does not fire when the USB button keeps its
            // default unchecked state.
            UpdateDriveAppearance();

            // Init data from preferences:
            selectedStudiesRB.Checked = !App.Instance.Preferences.General.BurnAllStudiesForPatients;
            entirePatientRB.Checked = App.Instance.Preferences.General.BurnAllStudiesForPatients;
            allSeriesRB.Checked = App.Instance.Preferences.General.BurnAllSeriesForStudies;
            selectSeriesRB.Checked = !App.Instance.Preferences.General.BurnAllSeriesForStudies;

            // Create the settable settings:
            compressionCombo.Items.AddRange(CompressionLevelItem.StandardLevels);
            // IndexOf finds the saved level only if CompressionLevelItem equality compares levels;
            // a result of -1 leaves no item selected.
            compressionCombo.SelectedIndex = compressionCombo.Items.IndexOf(new CompressionLevelItem((byte)App.Instance.Preferences.General.PatientCDCompressionLevel));

            // Enumerate the USB and fixed drive letters:
            DriveInfo[] drives = Enumerable.Where(DriveInfo.GetDrives(),d => d.DriveType != DriveType.CDRom).ToArray();
            // With a ready removable E: and a ready fixed C:, E: is chosen; if no removable drive
            // is ready, the first ready drive, such as C:, is used instead.
            DriveInfo PreferredUsbDriveLocation = Enumerable.FirstOrDefault(drives, d => (d.IsReady == true && d.DriveType == DriveType.Removable));
            DriveInfo OtherAvailableDrive = Enumerable.FirstOrDefault(drives, d => d.IsReady );
            // Set the drive text box to the USB drive if there is one, otherwise use any drive, otherwise use this application's drive
            if (PreferredUsbDriveLocation != null) 
            {
                driveLocationTextBox.Text = PreferredUsbDriveLocation.ToString();
            }
            else if (OtherAvailableDrive != null)
            {
                driveLocationTextBox.Text = OtherAvailableDrive.ToString();
            }
            else
            {
                // Falls back to the root of the path of the running assembly, for example C:\,
                // when no listed drive is ready.
                driveLocationTextBox.Text = Path.GetPathRoot(System.Reflection.Assembly.GetExecutingAssembly().Location);
            }
        }

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            
            // Stash new data in preferences:
            App.Instance.Preferences.General.SaveToStorageMedium = toCD_DVDRB.Checked ? "CD/DVD" : "USB/Drive";
            App.Instance.Preferences.General.BurnAllStudiesForPatients = entirePatientRB.Checked;
            App.Instance.Preferences.General.BurnAllSeriesForStudies = allSeriesRB.Checked;
            App.Instance.Preferences.General.PatientCDCompressionLevel = CompressionLevel;
        }

        private void toUSB_DriveRB_CheckedChanged(object sender, EventArgs e)
        {
            // Only the USB button is wired; checking either button unchecks the other, so this
            // runs on every change of medium.
            UpdateDriveAppearance();
        }

        /// <summary>
        /// The drive label, text box and browse button are usable only while saving to a drive.
        /// </summary>
        private void UpdateDriveAppearance()
        {
            if (toUSB_DriveRB.Checked)
            {
                driveLocationLabel.Enabled = true;
                driveLocationBrowseButton.Enabled = true;
                driveLocationTextBox.Enabled = true;
            }
            else
            {
                driveLocationLabel.Enabled = false;
                driveLocationBrowseButton.Enabled = false;
                driveLocationTextBox.Enabled = false;
            }
        }

        private void OnDriveLocationBrowseClick(object sender, EventArgs e)
        {
            FolderSelectDialog fsd = new FolderSelectDialog();
            if (fsd.ShowDialog())
            {
                // Only an accepted selection replaces the drive location.
                driveLocationTextBox.Text = fsd.FileName;
            }
        }
    }
}
