/*
 * A disclaimer form that collects a study description and a choice between all images and selected
 * images. It closes with OK or Cancel through the buttons' DialogResult values, and callers read
 * the choices through its two properties.
 */
using System.ComponentModel;
using System.Windows.Forms;
using Meltavex.Libraries.WindowsControls;

namespace Meltavex.Applications.PacsViewer
{
	public class MileNexDisclaimerDlg : Form
	{
		private System.Windows.Forms.Panel buttonPanel;
		private System.Windows.Forms.Button okButton;
		private System.Windows.Forms.Button cancelButton;
		private System.Windows.Forms.Label disclaimerLabel;
		private System.Windows.Forms.TextBox _studyDescriptionTextbox;
		private System.Windows.Forms.Label _studyDescriptionLabel;
		private System.Windows.Forms.RadioButton _allImagesRadioButton;
		private System.Windows.Forms.RadioButton _selectedImagesRadioButton;
		private System.ComponentModel.Container components;

		#region Constructors and Destructor

		public MileNexDisclaimerDlg()
		{
			InitializeComponent();
		}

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

		#endregion

		#region Properties

		/// <summary>
		/// True only when the all-images option is checked; the designer checks the selected-images
		/// option, so this starts out false.
		/// </summary>
		public bool IncludeAllImages
		{
			get{ return _allImagesRadioButton.Checked; }
		}

		/// <summary>
		/// Goes straight to the text box, so a value set before showing appears as editable text.
		/// </summary>
		public string StudyDescription
		{
			get { return _studyDescriptionTextbox.Text; }
			set { _studyDescriptionTextbox.Text = value; }
		}

		#endregion

		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager componentResourceManager = new System.ComponentModel.ComponentResourceManager(typeof(MileNexDisclaimerDlg));
			this.buttonPanel = new System.Windows.Forms.Panel();
			this.cancelButton = new System.Windows.Forms.Button();
			this.okButton = new System.Windows.Forms.Button();
			this.disclaimerLabel = new System.Windows.Forms.Label();
			this._studyDescriptionTextbox = new System.Windows.Forms.TextBox();
			this._studyDescriptionLabel = new System.Windows.Forms.Label();
			this._allImagesRadioButton = new System.Windows.Forms.RadioButton();
			this._selectedImagesRadioButton = new System.Windows.Forms.RadioButton();
			this.buttonPanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// buttonPanel
			// 
			this.buttonPanel.Controls.Add(this.cancelButton);
			this.buttonPanel.Controls.Add(this.okButton);
			componentResourceManager.ApplyResources(this.buttonPanel, "buttonPanel");
			this.buttonPanel.Name = "buttonPanel";
			// 
			// cancelButton
			// 
			componentResourceManager.ApplyResources(this.cancelButton, "cancelButton");
			this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancelButton.Name = "cancelButton";
			// 
			// okButton
			// 
			componentResourceManager.ApplyResources(this.okButton, "okButton");
			this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.okButton.Name = "okButton";
			// 
			// disclaimerLabel
			// 
			componentResourceManager.ApplyResources(this.disclaimerLabel, "disclaimerLabel");
			this.disclaimerLabel.Name = "disclaimerLabel";
			// 
			// _studyDescriptionTextbox
			// 
			componentResourceManager.ApplyResources(this._studyDescriptionTextbox, "_studyDescriptionTextbox");
			this._studyDescriptionTextbox.Name = "_studyDescriptionTextbox";
			// 
			// _studyDescriptionLabel
			// 
			componentResourceManager.ApplyResources(this._studyDescriptionLabel, "_studyDescriptionLabel");
			this._studyDescriptionLabel.Name = "_studyDescriptionLabel";
			// 
			// _allImagesRadioButton
			// 
			componentResourceManager.ApplyResources(this._allImagesRadioButton, "_allImagesRadioButton");
			this._allImagesRadioButton.Name = "_allImagesRadioButton";
			this._allImagesRadioButton.UseVisualStyleBackColor = true;
			// 
			// _selectedImagesRadioButton
			// 
			componentResourceManager.ApplyResources(this._selectedImagesRadioButton, "_selectedImagesRadioButton");
			this._selectedImagesRadioButton.Checked = true;
			this._selectedImagesRadioButton.Name = "_selectedImagesRadioButton";
			this._selectedImagesRadioButton.TabStop = true;
			this._selectedImagesRadioButton.UseVisualStyleBackColor = true;
			// 
			// MileNexDisclaimerDlg
			// 
			this.AcceptButton = this.okButton;
			componentResourceManager.ApplyResources(this, "$this");
			this.CancelButton = this.cancelButton;
			this.ControlBox = false;
			this.Controls.Add(this._selectedImagesRadioButton);
			this.Controls.Add(this._allImagesRadioButton);
			this.Controls.Add(this._studyDescriptionLabel);
			this.Controls.Add(this._studyDescriptionTextbox);
			this.Controls.Add(this.disclaimerLabel);
			this.Controls.Add(this.buttonPanel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "MileNexDisclaimerDlg";
			this.ShowInTaskbar = false;
			this.buttonPanel.ResumeLayout(false);
			this.buttonPanel.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion
	}
}
