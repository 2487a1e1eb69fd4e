/*
 * A modal dialog asking which calcium-scoring annotations to erase: the last one, those of one
 * artery, or all of them. The caller sets CurrentArtery (LM by default) before showing it, the
 * load step writes that artery into one option's label, and after OK the caller reads Selection.
 */
namespace Meltavex.Applications.PacsViewer {
	using System;
	using System.Windows.Forms;

	using Meltavex.Applications.PacsViewer.DicomViewer.Interfaces;
	using Meltavex.Pacs.ViewerDicomImaging;

	public class CalciumScoringEraseForm : Form { 
		
		public enum EraseSelection {
			Last,
			CurrentArtery,
			All,
		}

		private System.ComponentModel.IContainer components;
		private Label _instructionsLabel;
		private RadioButton _eraseAllRadioButton;
		private RadioButton _eraseLastRadioButton;
		private RadioButton _currentArteryRadioButton;
		private Button _OKBtn;
		private Button _cancelBtn;
		
		public CalciumScoringEraseForm() {
			InitializeComponent();
			CurrentArtery = CoronaryArtery.LM;
		}

		public CoronaryArtery CurrentArtery {
			get;
			set;
		}
		private void OnLoad(object sender, EventArgs e) {
			// The button's resource text acts as a format string whose first placeholder receives
			// the artery name.
			_currentArteryRadioButton.Text = String.Format(_currentArteryRadioButton.Text, CurrentArtery);
		}

		/// <summary>
		/// Maps the checked option to a choice; "Last" starts checked, so the exception needs every
		/// option unchecked.
		/// </summary>
		public EraseSelection Selection {
			get {
				if (_eraseLastRadioButton.Checked) {
					return EraseSelection.Last;
				} else if (_currentArteryRadioButton.Checked) {
					return EraseSelection.CurrentArtery;
				} else if (_eraseAllRadioButton.Checked) {
					return EraseSelection.All;
				} else {
					throw new InvalidOperationException(Strings.R_CalciumScoringEraseForm0001);
				}
			}
		}

		protected override void Dispose(bool disposing) {
			if (disposing && components != null) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		private void InitializeComponent() {
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CalciumScoringEraseForm));
			this._instructionsLabel = new System.Windows.Forms.Label();
			this._eraseAllRadioButton = new System.Windows.Forms.RadioButton();
			this._eraseLastRadioButton = new System.Windows.Forms.RadioButton();
			this._currentArteryRadioButton = new System.Windows.Forms.RadioButton();
			this._OKBtn = new System.Windows.Forms.Button();
			this._cancelBtn = new System.Windows.Forms.Button();
			this.SuspendLayout();
			//
			// _instructionsLabel
			//
			resources.ApplyResources(this._instructionsLabel, "_instructionsLabel");
			this._instructionsLabel.Name = "_instructionsLabel";
			//
			// _eraseAllRadioButton
			//
			resources.ApplyResources(this._eraseAllRadioButton, "_eraseAllRadioButton");
			this._eraseAllRadioButton.Name = "_eraseAllRadioButton";
			this._eraseAllRadioButton.UseVisualStyleBackColor = true;
			//
			// _eraseLastRadioButton
			//
			resources.ApplyResources(this._eraseLastRadioButton, "_eraseLastRadioButton");
			this._eraseLastRadioButton.Checked = true;
			this._eraseLastRadioButton.Name = "_eraseLastRadioButton";
			this._eraseLastRadioButton.TabStop = true;
			this._eraseLastRadioButton.UseVisualStyleBackColor = true;
			//
			// _currentArteryRadioButton
			//
			resources.ApplyResources(this._currentArteryRadioButton, "_currentArteryRadioButton");
			this._currentArteryRadioButton.Name = "_currentArteryRadioButton";
			this._currentArteryRadioButton.UseVisualStyleBackColor = true;
			//
			// _OKBtn
			//
			resources.ApplyResources(this._OKBtn, "_OKBtn");
			this._OKBtn.DialogResult = System.Windows.Forms.DialogResult.OK;
			this._OKBtn.Name = "_OKBtn";
			this._OKBtn.UseVisualStyleBackColor = true;
			//
			// _cancelBtn
			//
			resources.ApplyResources(this._cancelBtn, "_cancelBtn");
			this._cancelBtn.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this._cancelBtn.Name = "_cancelBtn";
			this._cancelBtn.UseVisualStyleBackColor = true;
			//
			// CalciumScoringEraseForm
			//
			this.AcceptButton = this._OKBtn;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this._cancelBtn;
			this.ControlBox = false;
			this.Controls.Add(this._cancelBtn);
			this.Controls.Add(this._OKBtn);
			this.Controls.Add(this._currentArteryRadioButton);
			this.Controls.Add(this._eraseLastRadioButton);
			this.Controls.Add(this._eraseAllRadioButton);
			this.Controls.Add(this._instructionsLabel);
			this.Name = "CalciumScoringEraseForm";
			this.Load += new System.EventHandler(this.OnLoad);
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion
	}
}
