using System;
using System.Data.SqlClient;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using Meltavex.Libraries.Viewer.Extensions;
using Meltavex.PACS;
using Meltavex.PACS.Data;
using Meltavex.PACS.Services;
using static Meltavex.Instrumentation.Logging;


namespace Meltavex.Applications.PacsViewer
{
	public class PeerReviewForm : System.Windows.Forms.Form
	{
		private Dictionary<string, PeerReviewPositionItem> _positions = new Dictionary<string, PeerReviewPositionItem>();
		private System.Windows.Forms.Label labelPosition;
		private System.Windows.Forms.Label labelComment;
		private System.Windows.Forms.TextBox textBoxComment;
		private System.Windows.Forms.Button buttonOK;
		private System.Windows.Forms.Button buttonCancel;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.TextBox textBoxModality;
		private System.Windows.Forms.TextBox textBoxAnatomicalArea;
		private System.Windows.Forms.TextBox textBoxBirthDate;
		private System.Windows.Forms.TextBox _patientNameTextBox;
		private System.Windows.Forms.TextBox textBoxPatientID;
		private System.Windows.Forms.TextBox textBoxAccessionNum;
		private System.Windows.Forms.TextBox textBoxStudyUID;
		private System.Windows.Forms.TextBox textBoxStudyID;
		private System.Windows.Forms.Label label10;
		private System.Windows.Forms.Label label9;
		private System.Windows.Forms.Label label7;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Label _patientNameLabel;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label labelConfirm;
		private System.Windows.Forms.RadioButton radioDiscrepancy_Major;
		private System.Windows.Forms.RadioButton radioDiscrepancy_Intermediate;
		private System.Windows.Forms.RadioButton radioDiscrepancy_Minor;
		private System.Windows.Forms.RadioButton radioConcur;
		private PeerReviewPositions _selectedPosition;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public PeerReviewForm( DataSource datasource,
							   string studyID,
							   string studyUID,
							   string accessionNum, 
							   string patientID,
							   string lastName,
							   string firstName,
							   DateTime? birthDate,
                               string anatomicalArea,
                               string modality,
                               string patientGroup )
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

            this.textBoxStudyID.Text = studyID;
            this.textBoxStudyUID.Text = studyUID;
            this.textBoxAccessionNum.Text = accessionNum;
            this.textBoxPatientID.Text = String.Format(Strings.R_PeerReviewForm0003, patientGroup, patientID);
            this._patientNameTextBox.Text = String.Format(Strings.R_PeerReviewForm0004, firstName, lastName);
            this.textBoxBirthDate.Text = birthDate.HasValue ? birthDate.ToString() : "";
            this.textBoxAnatomicalArea.Text = anatomicalArea;
            this.textBoxModality.Text = modality;

			PopulatePeerReviewPositions();
		}
		
		private void PopulatePeerReviewPositions()
		{
						
			// add the radio position items to a dictionary
            //
			_positions.Clear();
			_positions.Add( radioConcur.Name,						new PeerReviewPositionItem(PeerReviewPositions.Concur ) );
			_positions.Add( radioDiscrepancy_Minor.Name,			new PeerReviewPositionItem(PeerReviewPositions.Discrepancy_Minor ) );
			_positions.Add( radioDiscrepancy_Intermediate.Name,		new PeerReviewPositionItem(PeerReviewPositions.Discrepancy_Intermediate ) );
			_positions.Add( radioDiscrepancy_Major.Name,			new PeerReviewPositionItem(PeerReviewPositions.Discrepancy_Major ) );

			// set the text items
			//
			this.radioConcur.Text					= _positions[radioConcur.Name].DisplayText;
			this.radioDiscrepancy_Minor.Text		= _positions[radioDiscrepancy_Minor.Name].DisplayText;
			this.radioDiscrepancy_Intermediate.Text	= _positions[radioDiscrepancy_Intermediate.Name].DisplayText;
			this.radioDiscrepancy_Major.Text		= _positions[radioDiscrepancy_Major.Name].DisplayText;
		}

		public string SelectedPosition
		{
			get { return _selectedPosition.ToString(); }
		}

		public string Comment
		{
			get { return textBoxComment.Text; }
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// Required method for Designer support, do not edit
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PeerReviewForm));
            this.labelPosition = new System.Windows.Forms.Label();
            this.labelComment = new System.Windows.Forms.Label();
            this.textBoxComment = new System.Windows.Forms.TextBox();
            this.buttonOK = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.radioDiscrepancy_Major = new System.Windows.Forms.RadioButton();
            this.radioDiscrepancy_Intermediate = new System.Windows.Forms.RadioButton();
            this.radioDiscrepancy_Minor = new System.Windows.Forms.RadioButton();
            this.radioConcur = new System.Windows.Forms.RadioButton();
            this.textBoxModality = new System.Windows.Forms.TextBox();
            this.textBoxAnatomicalArea = new System.Windows.Forms.TextBox();
            this.textBoxBirthDate = new System.Windows.Forms.TextBox();
            this._patientNameTextBox = new System.Windows.Forms.TextBox();
            this.textBoxPatientID = new System.Windows.Forms.TextBox();
            this.textBoxAccessionNum = new System.Windows.Forms.TextBox();
            this.textBoxStudyUID = new System.Windows.Forms.TextBox();
            this.textBoxStudyID = new System.Windows.Forms.TextBox();
            this.label10 = new System.Windows.Forms.Label();
            this.label9 = new System.Windows.Forms.Label();
            this.label7 = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this._patientNameLabel = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.labelConfirm = new System.Windows.Forms.Label();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // labelPosition
            // 
            this.labelPosition.FlatStyle = System.Windows.Forms.FlatStyle.System;
            resources.ApplyResources(this.labelPosition, "labelPosition");
            this.labelPosition.Name = "labelPosition";
            // 
            // labelComment
            // 
            this.labelComment.FlatStyle = System.Windows.Forms.FlatStyle.System;
            resources.ApplyResources(this.labelComment, "labelComment");
            this.labelComment.Name = "labelComment";
            // 
            // textBoxComment
            // 
            resources.ApplyResources(this.textBoxComment, "textBoxComment");
            this.textBoxComment.Name = "textBoxComment";
            // 
            // buttonOK
            // 
            resources.ApplyResources(this.buttonOK, "buttonOK");
            this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Click += new System.EventHandler(this.OnOK);
            // 
            // buttonCancel
            // 
            resources.ApplyResources(this.buttonCancel, "buttonCancel");
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Name = "buttonCancel";
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.radioDiscrepancy_Major);
            this.groupBox1.Controls.Add(this.radioDiscrepancy_Intermediate);
            this.groupBox1.Controls.Add(this.radioDiscrepancy_Minor);
            this.groupBox1.Controls.Add(this.radioConcur);
            this.groupBox1.Controls.Add(this.textBoxComment);
            this.groupBox1.Controls.Add(this.labelComment);
            this.groupBox1.Controls.Add(this.labelPosition);
            this.groupBox1.FlatStyle = System.Windows.Forms.FlatStyle.System;
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // radioDiscrepancy_Major
            // 
            resources.ApplyResources(this.radioDiscrepancy_Major, "radioDiscrepancy_Major");
            this.radioDiscrepancy_Major.Name = "radioDiscrepancy_Major";
            this.radioDiscrepancy_Major.UseVisualStyleBackColor = true;
            this.radioDiscrepancy_Major.CheckedChanged += new System.EventHandler(this.radioButtonCheck_changed);
            // 
            // radioDiscrepancy_Intermediate
            // 
            resources.ApplyResources(this.radioDiscrepancy_Intermediate, "radioDiscrepancy_Intermediate");
            this.radioDiscrepancy_Intermediate.Name = "radioDiscrepancy_Intermediate";
            this.radioDiscrepancy_Intermediate.UseVisualStyleBackColor = true;
            this.radioDiscrepancy_Intermediate.CheckedChanged += new System.EventHandler(this.radioButtonCheck_changed);
            // 
            // radioDiscrepancy_Minor
            // 
            resources.ApplyResources(this.radioDiscrepancy_Minor, "radioDiscrepancy_Minor");
            this.radioDiscrepancy_Minor.Name = "radioDiscrepancy_Minor";
            this.radioDiscrepancy_Minor.UseVisualStyleBackColor = true;
            this.radioDiscrepancy_Minor.CheckedChanged += new System.EventHandler(this.radioButtonCheck_changed);
            // 
            // radioConcur
            // 
            resources.ApplyResources(this.radioConcur, "radioConcur");
            this.radioConcur.Name = "radioConcur";
            this.radioConcur.UseVisualStyleBackColor = true;
            this.radioConcur.CheckedChanged += new System.EventHandler(this.radioButtonCheck_changed);
            // 
            // textBoxModality
            // 
            this.textBoxModality.BorderStyle = System.Windows.Forms.BorderStyle.None;
            resources.ApplyResources(this.textBoxModality, "textBoxModality");
            this.textBoxModality.Name = "textBoxModality";
            this.textBoxModality.ReadOnly = true;
            // 
            // textBoxAnatomicalArea
            // 
            this.textBoxAnatomicalArea.BorderStyle = System.Windows.Forms.BorderStyle.None;
            resources.ApplyResources(this.textBoxAnatomicalArea, "textBoxAnatomicalArea");
            this.textBoxAnatomicalArea.Name = "textBoxAnatomicalArea";
            this.textBoxAnatomicalArea.ReadOnly = true;
            // 
            // textBoxBirthDate
            // 
            this.textBoxBirthDate.BorderStyle = System.Windows.Forms.BorderStyle.None;
            resources.ApplyResources(this.textBoxBirthDate, "textBoxBirthDate");
            this.textBoxBirthDate.Name = "textBoxBirthDate";
            this.textBoxBirthDate.ReadOnly = true;
            // 
            // _patientNameTextBox
            // 
            this._patientNameTextBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
            resources.ApplyResources(this._patientNameTextBox, "_patientNameTextBox");
            this._patientNameTextBox.Name = "_patientNameTextBox";
            this._patientNameTextBox.ReadOnly = true;
            // 
            // textBoxPatientID
            // 
            this.textBoxPatientID.BorderStyle = System.Windows.Forms.BorderStyle.None;
            resources.ApplyResources(this.textBoxPatientID, "textBoxPatientID");
            this.textBoxPatientID.Name = "textBoxPatientID";
            this.textBoxPatientID.ReadOnly = true;
            // 
            // textBoxAccessionNum
            // 
            this.textBoxAccessionNum.BorderStyle = System.Windows.Forms.BorderStyle.None;
            resources.ApplyResources(this.textBoxAccessionNum, "textBoxAccessionNum");
            this.textBoxAccessionNum.Name = "textBoxAccessionNum";
            this.textBoxAccessionNum.ReadOnly = true;
            // 
            // textBoxStudyUID
            // 
            this.textBoxStudyUID.BorderStyle = System.Windows.Forms.BorderStyle.None;
            resources.ApplyResources(this.textBoxStudyUID, "textBoxStudyUID");
            this.textBoxStudyUID.Name = "textBoxStudyUID";
            this.textBoxStudyUID.ReadOnly = true;
            // 
            // textBoxStudyID
            // 
            this.textBoxStudyID.BorderStyle = System.Windows.Forms.BorderStyle.None;
            resources.ApplyResources(this.textBoxStudyID, "textBoxStudyID");
            this.textBoxStudyID.Name = "textBoxStudyID";
            this.textBoxStudyID.ReadOnly = true;
            // 
            // label10
            // 
            this.label10.FlatStyle = System.Windows.Forms.FlatStyle.System;
            resources.ApplyResources(this.label10, "label10");
            this.label10.Name = "label10";
            // 
            // label9
            // 
            this.label9.FlatStyle = System.Windows.Forms.FlatStyle.System;
            resources.ApplyResources(this.label9, "label9");
            this.label9.Name = "label9";
            // 
            // label7
            // 
            this.label7.FlatStyle = System.Windows.Forms.FlatStyle.System;
            resources.ApplyResources(this.label7, "label7");
            this.label7.Name = "label7";
            // 
            // label6
            // 
            this.label6.FlatStyle = System.Windows.Forms.FlatStyle.System;
            resources.ApplyResources(this.label6, "label6");
            this.label6.Name = "label6";
            // 
            // label5
            // 
            this.label5.FlatStyle = System.Windows.Forms.FlatStyle.System;
            resources.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
            // 
            // label4
            // 
            this.label4.FlatStyle = System.Windows.Forms.FlatStyle.System;
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // _patientNameLabel
            // 
            this._patientNameLabel.FlatStyle = System.Windows.Forms.FlatStyle.System;
            resources.ApplyResources(this._patientNameLabel, "_patientNameLabel");
            this._patientNameLabel.Name = "_patientNameLabel";
            // 
            // label1
            // 
            this.label1.FlatStyle = System.Windows.Forms.FlatStyle.System;
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // labelConfirm
            // 
            resources.ApplyResources(this.labelConfirm, "labelConfirm");
            this.labelConfirm.Name = "labelConfirm";
            // 
            // PeerReviewForm
            // 
            this.AcceptButton = this.buttonOK;
            resources.ApplyResources(this, "$this");
            this.CancelButton = this.buttonCancel;
            this.Controls.Add(this.labelConfirm);
            this.Controls.Add(this.textBoxModality);
            this.Controls.Add(this.textBoxAnatomicalArea);
            this.Controls.Add(this.textBoxBirthDate);
            this.Controls.Add(this._patientNameTextBox);
            this.Controls.Add(this.textBoxPatientID);
            this.Controls.Add(this.textBoxAccessionNum);
            this.Controls.Add(this.textBoxStudyUID);
            this.Controls.Add(this.textBoxStudyID);
            this.Controls.Add(this.label10);
            this.Controls.Add(this.label9);
            this.Controls.Add(this.label7);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.label4);
            this.Controls.Add(this._patientNameLabel);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOK);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "PeerReviewForm";
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
		}
		#endregion

		private void OnOK(object sender, EventArgs e)
		{
			if( _selectedPosition == PeerReviewPositions.None ) 
			{
				MessageBox.Show(Strings.PeerReviewForm0001, Strings.PeerReviewForm0002 );
				DialogResult = DialogResult.None;
				return;
			}
		}

		private void radioButtonCheck_changed(object sender, EventArgs e)
		{
			if( sender is RadioButton )
			{
				RadioButton button = sender as RadioButton;

				_selectedPosition = _positions[button.Name].Position;
			}
		
		}
	}
}
