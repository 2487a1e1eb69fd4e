/*
 * Modal WinForms dialog for editing the automatic window/level parameters of one modality. A
 * caller assigns the public properties before ShowDialog. Each setter writes straight into a
 * control, and each getter reads or parses that control's text back, so no value is kept outside
 * the controls. The OK button has no preset result: OnOKClicked checks the modality and the two
 * pixel bounds and sets DialogResult.OK only when all of them pass. Cancel and Esc return Cancel,
 * and Enter runs the same check through AcceptButton.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace Meltavex.Applications.PacsViewer
{
	public class EditAutoWinLevelParamDialog : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.TextBox modalityTB;
		private System.Windows.Forms.Button okButton;
		private System.Windows.Forms.Button cancelButton;
		private System.Windows.Forms.TextBox minPixelTB;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.TextBox maxPixelTB;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.CheckBox checkBoxTestLevelLocation;
		private System.Windows.Forms.TextBox textBoxLevelTolerance;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.TextBox textBoxCloserTolerance;
		private System.Windows.Forms.Label label3;
        private System.Windows.Forms.CheckBox checkBoxPreferCloser;
        private System.Windows.Forms.TextBox textBoxMaxWidth;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.CheckBox checkBoxTestMaxWidth;
        private System.Windows.Forms.TextBox textBoxMinWidth;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.CheckBox checkBoxTestMinWidth;
        private System.Windows.Forms.CheckBox checkBoxCalculateEachImage;
        private System.Windows.Forms.ComboBox useDicomCombo;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.CheckBox alwaysUseCalculatedValuesCheckBox;

        /// <summary>
        /// Required designer variable.
        /// </summary>
		private System.ComponentModel.Container components;

		/// <summary>
		/// InitializeComponent must run before any property is used, because every property reads a
		/// control field that stays null until it is created there.
		/// </summary>
		public EditAutoWinLevelParamDialog()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		public string Modality
		{
			get
			{
				return this.modalityTB.Text;
			}
			set
			{
				this.modalityTB.Text = value;
				// Once a modality is assigned, the box is disabled so the user cannot change it,
				// and the title is swapped for a resource string. A dialog that is never given a
				// modality keeps the box editable and keeps its designer title.
				this.modalityTB.Enabled = false;
				this.Text = Strings.R_EditAutoWinLevelParamDialog0004;
			}
		}

		public int MinPixel
		{
			get
			{
				// int.Parse throws FormatException on empty or non-numeric text; OnOKClicked tests
				// both pixel boxes the same way before it allows OK.
				return int.Parse(this.minPixelTB.Text);
			}
			set
			{
				this.minPixelTB.Text = value.ToString();
			}
		}
		public int MaxPixel
		{
			get
			{
				return int.Parse(this.maxPixelTB.Text);
			}
			set
			{
				this.maxPixelTB.Text = value.ToString();
			}
		}

		public double LocationTolerance
		{
			get
			{
				// double.Parse follows the current culture, so the decimal separator depends on
				// locale, and it throws on empty or non-numeric text; the OK check does not
				// examine the tolerance boxes.
				return double.Parse(this.textBoxLevelTolerance.Text);
			}
			set
			{
				this.textBoxLevelTolerance.Text = value.ToString();
			}
		}
		public double InnerTolerance
		{
			get
			{
				return double.Parse(this.textBoxCloserTolerance.Text);
			}
			set
			{
				this.textBoxCloserTolerance.Text = value.ToString();
			}
		}

        public double MaxWidthTolerance
        {
            get
            {
                return double.Parse(this.textBoxMaxWidth.Text);
            }
            set
            {
                this.textBoxMaxWidth.Text = value.ToString();
            }
        }

        public double MinWidthTolerance
        {
            get
            {
                return double.Parse(this.textBoxMinWidth.Text);
            }
            set
            {
                this.textBoxMinWidth.Text = value.ToString();
            }
        }

        public String UseDICOMValues
        {
            get
            {
                return this.useDicomCombo.Text;
            }
            set
            {
                this.useDicomCombo.Text = value;
            }
        }

		/// <summary>
		/// The location, prefer-closer, max-width and min-width boxes start checked by the designer
		/// code, while CalculateEachImage and AlwaysUseCalculated start unchecked.
		/// </summary>
		public bool UseLocationTest
		{
			get
			{
				return checkBoxTestLevelLocation.Checked;
			}
			set
			{
				this.checkBoxTestLevelLocation.Checked = value;
			}
		}
		public bool PreferCloserValues
		{
			get
			{
				return this.checkBoxPreferCloser.Checked;
			}
			set
			{
				this.checkBoxPreferCloser.Checked = value;
			}
		}

        public bool UseMaxWidthTest
        {
            get
            {
                return this.checkBoxTestMaxWidth.Checked;
            }
            set
            {
                this.checkBoxTestMaxWidth.Checked = value;
            }
        }

        public bool UseMinWidthTest
        {
            get
            {
                return this.checkBoxTestMinWidth.Checked;
            }
            set
            {
                this.checkBoxTestMinWidth.Checked = value;
            }
        }

        public bool AlwaysUseCalculated
        {
            get
            {
                return this.alwaysUseCalculatedValuesCheckBox.Checked;
            }
            set
            {
                this.alwaysUseCalculatedValuesCheckBox.Checked = value;
            }
        }

        public bool CalculateEachImage
        {
            get
            {
                return checkBoxCalculateEachImage.Checked;
            }
            set
            {
                checkBoxCalculateEachImage.Checked = value;
            }
        }

        /// <summary>
        /// True only when the combo text equals the Always string; for WhenReasonable, both this
        /// and NeverUseDicom are false.
        /// </summary>
        public bool UseDICOM
        {
            get
            {
                return useDicomCombo.Text == Strings.Always;
            }
        }

        public bool NeverUseDicom
        {
            get
            {
                return useDicomCombo.Text == Strings.Never;
            }
        }
        
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Owned components are released only on an explicit Dispose, not from a finalizer;
			// base.Dispose runs in both cases.
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EditAutoWinLevelParamDialog));
			this.label1 = new System.Windows.Forms.Label();
			this.modalityTB = new System.Windows.Forms.TextBox();
			this.okButton = new System.Windows.Forms.Button();
			this.cancelButton = new System.Windows.Forms.Button();
			this.minPixelTB = new System.Windows.Forms.TextBox();
			this.label4 = new System.Windows.Forms.Label();
			this.maxPixelTB = new System.Windows.Forms.TextBox();
			this.label5 = new System.Windows.Forms.Label();
			this.checkBoxTestLevelLocation = new System.Windows.Forms.CheckBox();
			this.textBoxLevelTolerance = new System.Windows.Forms.TextBox();
			this.label2 = new System.Windows.Forms.Label();
			this.textBoxCloserTolerance = new System.Windows.Forms.TextBox();
			this.label3 = new System.Windows.Forms.Label();
            this.checkBoxPreferCloser = new System.Windows.Forms.CheckBox();
            this.textBoxMaxWidth = new System.Windows.Forms.TextBox();
            this.label6 = new System.Windows.Forms.Label();
            this.checkBoxTestMaxWidth = new System.Windows.Forms.CheckBox();
            this.textBoxMinWidth = new System.Windows.Forms.TextBox();
            this.label7 = new System.Windows.Forms.Label();
            this.checkBoxTestMinWidth = new System.Windows.Forms.CheckBox();
            this.checkBoxCalculateEachImage = new System.Windows.Forms.CheckBox();
            this.useDicomCombo = new System.Windows.Forms.ComboBox();
            this.label8 = new System.Windows.Forms.Label();
            this.alwaysUseCalculatedValuesCheckBox = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // modalityTB
            // 
            resources.ApplyResources(this.modalityTB, "modalityTB");
            this.modalityTB.Name = "modalityTB";
            // 
            // okButton
            // 
            resources.ApplyResources(this.okButton, "okButton");
            this.okButton.Name = "okButton";
            this.okButton.Click += new System.EventHandler(this.OnOKClicked);
            // 
            // cancelButton
            // 
            resources.ApplyResources(this.cancelButton, "cancelButton");
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Name = "cancelButton";
            // 
            // minPixelTB
            // 
            resources.ApplyResources(this.minPixelTB, "minPixelTB");
            this.minPixelTB.Name = "minPixelTB";
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // maxPixelTB
            // 
            resources.ApplyResources(this.maxPixelTB, "maxPixelTB");
            this.maxPixelTB.Name = "maxPixelTB";
            // 
            // label5
            // 
            resources.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
            // 
            // checkBoxTestLevelLocation
            // 
            this.checkBoxTestLevelLocation.Checked = true;
            this.checkBoxTestLevelLocation.CheckState = System.Windows.Forms.CheckState.Checked;
            resources.ApplyResources(this.checkBoxTestLevelLocation, "checkBoxTestLevelLocation");
            this.checkBoxTestLevelLocation.Name = "checkBoxTestLevelLocation";
            // 
            // textBoxLevelTolerance
            // 
            resources.ApplyResources(this.textBoxLevelTolerance, "textBoxLevelTolerance");
            this.textBoxLevelTolerance.Name = "textBoxLevelTolerance";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // textBoxCloserTolerance
            // 
            resources.ApplyResources(this.textBoxCloserTolerance, "textBoxCloserTolerance");
            this.textBoxCloserTolerance.Name = "textBoxCloserTolerance";
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // checkBoxPreferCloser
            // 
            this.checkBoxPreferCloser.Checked = true;
            this.checkBoxPreferCloser.CheckState = System.Windows.Forms.CheckState.Checked;
            resources.ApplyResources(this.checkBoxPreferCloser, "checkBoxPreferCloser");
            this.checkBoxPreferCloser.Name = "checkBoxPreferCloser";
            // 
            // textBoxMaxWidth
            // 
            resources.ApplyResources(this.textBoxMaxWidth, "textBoxMaxWidth");
            this.textBoxMaxWidth.Name = "textBoxMaxWidth";
            // 
            // label6
            // 
            resources.ApplyResources(this.label6, "label6");
            this.label6.Name = "label6";
            // 
            // checkBoxTestMaxWidth
            // 
            this.checkBoxTestMaxWidth.Checked = true;
            this.checkBoxTestMaxWidth.CheckState = System.Windows.Forms.CheckState.Checked;
            resources.ApplyResources(this.checkBoxTestMaxWidth, "checkBoxTestMaxWidth");
            this.checkBoxTestMaxWidth.Name = "checkBoxTestMaxWidth";
            // 
            // textBoxMinWidth
            // 
            resources.ApplyResources(this.textBoxMinWidth, "textBoxMinWidth");
            this.textBoxMinWidth.Name = "textBoxMinWidth";
            // 
            // label7
            // 
            resources.ApplyResources(this.label7, "label7");
            this.label7.Name = "label7";
            // 
            // checkBoxTestMinWidth
            // 
            this.checkBoxTestMinWidth.Checked = true;
            this.checkBoxTestMinWidth.CheckState = System.Windows.Forms.CheckState.Checked;
            resources.ApplyResources(this.checkBoxTestMinWidth, "checkBoxTestMinWidth");
            this.checkBoxTestMinWidth.Name = "checkBoxTestMinWidth";
            // 
            // checkBoxCalculateEachImage
            // 
            resources.ApplyResources(this.checkBoxCalculateEachImage, "checkBoxCalculateEachImage");
            this.checkBoxCalculateEachImage.Name = "checkBoxCalculateEachImage";
            // 
            // useDicomCombo
            // 
            this.useDicomCombo.FormattingEnabled = true;
            resources.ApplyResources(this.useDicomCombo, "useDicomCombo");
            this.useDicomCombo.Name = "useDicomCombo";
            // 
            // label8
            // 
            resources.ApplyResources(this.label8, "label8");
            this.label8.Name = "label8";
            // 
            // alwaysUseCalculatedValuesCheckBox
            // 
            resources.ApplyResources(this.alwaysUseCalculatedValuesCheckBox, "alwaysUseCalculatedValuesCheckBox");
            this.alwaysUseCalculatedValuesCheckBox.Name = "alwaysUseCalculatedValuesCheckBox";
            // 
            // EditAutoWinLevelParamDialog
            // 
            this.AcceptButton = this.okButton;
            resources.ApplyResources(this, "$this");
            this.CancelButton = this.cancelButton;
            this.Controls.Add(this.alwaysUseCalculatedValuesCheckBox);
            this.Controls.Add(this.label8);
            this.Controls.Add(this.useDicomCombo);
            this.Controls.Add(this.checkBoxCalculateEachImage);
            this.Controls.Add(this.textBoxMinWidth);
            this.Controls.Add(this.label7);
            this.Controls.Add(this.checkBoxTestMinWidth);
            this.Controls.Add(this.textBoxMaxWidth);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.checkBoxTestMaxWidth);
            this.Controls.Add(this.textBoxCloserTolerance);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.checkBoxPreferCloser);
            this.Controls.Add(this.textBoxLevelTolerance);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.checkBoxTestLevelLocation);
            this.Controls.Add(this.maxPixelTB);
            this.Controls.Add(this.minPixelTB);
            this.Controls.Add(this.modalityTB);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.label1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "EditAutoWinLevelParamDialog";
            this.InitializeUseDicomCombobox();
            this.ShowInTaskbar = false;
            this.ResumeLayout(false);
            this.PerformLayout();

        }
		#endregion

        #region InitializeUseDicomCombobox
        /// <summary>
        /// Called from InitializeComponent, so the three choices exist before a caller assigns
        /// UseDICOMValues; their text is what UseDICOM and NeverUseDicom compare against.
        /// </summary>
        private void InitializeUseDicomCombobox()
        {
            this.useDicomCombo.Items.Add(Strings.Always);
            this.useDicomCombo.Items.Add(Strings.WhenReasonable);
            this.useDicomCombo.Items.Add(Strings.Never);
        }
        #endregion

        #region Event handlers

        private void OnOKClicked(object sender, EventArgs e)
		{
			bool bOK = true;
			// Both checks run even when the first one fails, so the user may see two message boxes
			// in a row.
			if (this.modalityTB.Text.Length == 0)
			{
				MessageBox.Show(this, Strings.EditAutoWinLevelParamDialog0001, 
					Strings.EditAutoWinLevelParamDialog0003);
				bOK = false;
			}
			try
			{
				// The parsed values are thrown away; these calls only prove that the MinPixel and
				// MaxPixel getters will not throw later.
				int.Parse(this.minPixelTB.Text);
				int.Parse(this.maxPixelTB.Text);
			}
			catch
			{
				MessageBox.Show(this,
					Strings.EditAutoWinLevelParamDialog0002,
					Strings.EditAutoWinLevelParamDialog0003);
				bOK = false;
			}

			if (bOK)
			{
				// Setting DialogResult on a modal form closes it; if any check fails, it stays
				// unset and the dialog remains open for correction.
				this.DialogResult = DialogResult.OK;
				
			}
		}

		#endregion
	}
}
