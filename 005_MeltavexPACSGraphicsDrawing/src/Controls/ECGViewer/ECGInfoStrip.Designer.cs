namespace Meltavex.PACS.Graphics.Drawing.Controls.ECGViewer
{
    partial class ECGInfoStrip
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ECGInfoStrip));
            this._patientInfoPanel = new System.Windows.Forms.Panel();
            this._patientInfoTableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this._studyID_ValueLabel = new System.Windows.Forms.Label();
            this._studyIDLabel = new System.Windows.Forms.Label();
            this._ethnic_ValueLabel = new System.Windows.Forms.Label();
            this._ethnicLabel = new System.Windows.Forms.Label();
            this._gender_ValueLabel = new System.Windows.Forms.Label();
            this._genderLabel = new System.Windows.Forms.Label();
            this._DOB_ValueLabel = new System.Windows.Forms.Label();
            this._DOBLabel = new System.Windows.Forms.Label();
            this._age_ValueLabel = new System.Windows.Forms.Label();
            this._ageLabel = new System.Windows.Forms.Label();
            this._phsyciciansAndOperatorsTableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this._reviewersLabel = new System.Windows.Forms.Label();
            this._reviewersTextBox = new System.Windows.Forms.TextBox();
            this._refferringPhysicianLabel = new System.Windows.Forms.Label();
            this._refferringPhysicianTextBox = new System.Windows.Forms.TextBox();
            this._techniciansLabel = new System.Windows.Forms.Label();
            this._techniciansTextBox = new System.Windows.Forms.TextBox();
            this._actionsTableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this._revertButton = new System.Windows.Forms.Button();
            this._saveCheckBox = new System.Windows.Forms.CheckBox();
            this._notesTextBox = new System.Windows.Forms.TextBox();
            this._measurementsControl = new ECGMeasurementControl();
            this._editableMeasurementControl = new ECGEditableMeasurementControl();
            this._patientInfoPanel.SuspendLayout();
            this._patientInfoTableLayoutPanel.SuspendLayout();
            this._phsyciciansAndOperatorsTableLayoutPanel.SuspendLayout();
            this._actionsTableLayoutPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // _patientInfoPanel
            // 
            resources.ApplyResources(this._patientInfoPanel, "_patientInfoPanel");
            this._patientInfoPanel.Controls.Add(this._patientInfoTableLayoutPanel);
            this._patientInfoPanel.Name = "_patientInfoPanel";
            // 
            // _patientInfoTableLayoutPanel
            // 
            resources.ApplyResources(this._patientInfoTableLayoutPanel, "_patientInfoTableLayoutPanel");
            this._patientInfoTableLayoutPanel.Controls.Add(this._studyID_ValueLabel, 1, 4);
            this._patientInfoTableLayoutPanel.Controls.Add(this._studyIDLabel, 0, 4);
            this._patientInfoTableLayoutPanel.Controls.Add(this._ethnic_ValueLabel, 1, 3);
            this._patientInfoTableLayoutPanel.Controls.Add(this._ethnicLabel, 0, 3);
            this._patientInfoTableLayoutPanel.Controls.Add(this._gender_ValueLabel, 1, 2);
            this._patientInfoTableLayoutPanel.Controls.Add(this._genderLabel, 0, 2);
            this._patientInfoTableLayoutPanel.Controls.Add(this._DOB_ValueLabel, 1, 1);
            this._patientInfoTableLayoutPanel.Controls.Add(this._DOBLabel, 0, 1);
            this._patientInfoTableLayoutPanel.Controls.Add(this._age_ValueLabel, 1, 0);
            this._patientInfoTableLayoutPanel.Controls.Add(this._ageLabel, 0, 0);
            this._patientInfoTableLayoutPanel.Name = "_patientInfoTableLayoutPanel";
            // 
            // _studyID_ValueLabel
            // 
            resources.ApplyResources(this._studyID_ValueLabel, "_studyID_ValueLabel");
            this._studyID_ValueLabel.Name = "_studyID_ValueLabel";
            // 
            // _studyIDLabel
            // 
            resources.ApplyResources(this._studyIDLabel, "_studyIDLabel");
            this._studyIDLabel.Name = "_studyIDLabel";
            // 
            // _ethnic_ValueLabel
            // 
            resources.ApplyResources(this._ethnic_ValueLabel, "_ethnic_ValueLabel");
            this._ethnic_ValueLabel.Name = "_ethnic_ValueLabel";
            // 
            // _ethnicLabel
            // 
            resources.ApplyResources(this._ethnicLabel, "_ethnicLabel");
            this._ethnicLabel.Name = "_ethnicLabel";
            // 
            // _gender_ValueLabel
            // 
            resources.ApplyResources(this._gender_ValueLabel, "_gender_ValueLabel");
            this._gender_ValueLabel.Name = "_gender_ValueLabel";
            // 
            // _genderLabel
            // 
            resources.ApplyResources(this._genderLabel, "_genderLabel");
            this._genderLabel.Name = "_genderLabel";
            // 
            // _DOB_ValueLabel
            // 
            resources.ApplyResources(this._DOB_ValueLabel, "_DOB_ValueLabel");
            this._DOB_ValueLabel.Name = "_DOB_ValueLabel";
            // 
            // _DOBLabel
            // 
            resources.ApplyResources(this._DOBLabel, "_DOBLabel");
            this._DOBLabel.Name = "_DOBLabel";
            // 
            // _age_ValueLabel
            // 
            resources.ApplyResources(this._age_ValueLabel, "_age_ValueLabel");
            this._age_ValueLabel.Name = "_age_ValueLabel";
            // 
            // _ageLabel
            // 
            resources.ApplyResources(this._ageLabel, "_ageLabel");
            this._ageLabel.Name = "_ageLabel";
            // 
            // _phsyciciansAndOperatorsTableLayoutPanel
            // 
            resources.ApplyResources(this._phsyciciansAndOperatorsTableLayoutPanel, "_phsyciciansAndOperatorsTableLayoutPanel");
            this._phsyciciansAndOperatorsTableLayoutPanel.Controls.Add(this._reviewersLabel, 0, 0);
            this._phsyciciansAndOperatorsTableLayoutPanel.Controls.Add(this._reviewersTextBox, 0, 1);
            this._phsyciciansAndOperatorsTableLayoutPanel.Controls.Add(this._refferringPhysicianLabel, 0, 2);
            this._phsyciciansAndOperatorsTableLayoutPanel.Controls.Add(this._refferringPhysicianTextBox, 0, 3);
            this._phsyciciansAndOperatorsTableLayoutPanel.Controls.Add(this._techniciansLabel, 0, 4);
            this._phsyciciansAndOperatorsTableLayoutPanel.Controls.Add(this._techniciansTextBox, 0, 5);
            this._phsyciciansAndOperatorsTableLayoutPanel.Name = "_phsyciciansAndOperatorsTableLayoutPanel";
            // 
            // _reviewersLabel
            // 
            resources.ApplyResources(this._reviewersLabel, "_reviewersLabel");
            this._reviewersLabel.BackColor = System.Drawing.SystemColors.Control;
            this._reviewersLabel.Name = "_reviewersLabel";
            // 
            // _reviewersTextBox
            // 
            this._reviewersTextBox.BackColor = System.Drawing.SystemColors.Control;
            this._reviewersTextBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
            resources.ApplyResources(this._reviewersTextBox, "_reviewersTextBox");
            this._reviewersTextBox.Name = "_reviewersTextBox";
            this._reviewersTextBox.ReadOnly = true;
            this._reviewersTextBox.TextChanged += new System.EventHandler(this.TextBox_TextChanged);
            // 
            // _refferringPhysicianLabel
            // 
            resources.ApplyResources(this._refferringPhysicianLabel, "_refferringPhysicianLabel");
            this._refferringPhysicianLabel.BackColor = System.Drawing.SystemColors.Control;
            this._refferringPhysicianLabel.Name = "_refferringPhysicianLabel";
            // 
            // _refferringPhysicianTextBox
            // 
            this._refferringPhysicianTextBox.BackColor = System.Drawing.SystemColors.Control;
            this._refferringPhysicianTextBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
            resources.ApplyResources(this._refferringPhysicianTextBox, "_refferringPhysicianTextBox");
            this._refferringPhysicianTextBox.Name = "_refferringPhysicianTextBox";
            this._refferringPhysicianTextBox.ReadOnly = true;
            this._refferringPhysicianTextBox.TextChanged += new System.EventHandler(this.TextBox_TextChanged);
            // 
            // _techniciansLabel
            // 
            resources.ApplyResources(this._techniciansLabel, "_techniciansLabel");
            this._techniciansLabel.BackColor = System.Drawing.SystemColors.Control;
            this._techniciansLabel.Name = "_techniciansLabel";
            // 
            // _techniciansTextBox
            // 
            this._techniciansTextBox.BackColor = System.Drawing.SystemColors.Control;
            this._techniciansTextBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
            resources.ApplyResources(this._techniciansTextBox, "_techniciansTextBox");
            this._techniciansTextBox.Name = "_techniciansTextBox";
            this._techniciansTextBox.ReadOnly = true;
            this._techniciansTextBox.TextChanged += new System.EventHandler(this.TextBox_TextChanged);
            // 
            // _actionsTableLayoutPanel
            // 
            this._actionsTableLayoutPanel.Controls.Add(this._revertButton, 0, 0);
            this._actionsTableLayoutPanel.Controls.Add(this._saveCheckBox, 0, 1);
            resources.ApplyResources(this._actionsTableLayoutPanel, "_actionsTableLayoutPanel");
            this._actionsTableLayoutPanel.Name = "_actionsTableLayoutPanel";
            // 
            // _revertButton
            // 
            resources.ApplyResources(this._revertButton, "_revertButton");
            this._revertButton.Name = "_revertButton";
            this._revertButton.UseVisualStyleBackColor = true;
            this._revertButton.Click += new System.EventHandler(this._revertButton_Click);
            // 
            // _saveCheckBox
            // 
            resources.ApplyResources(this._saveCheckBox, "_saveCheckBox");
            this._saveCheckBox.Checked = true;
            this._saveCheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
            this._saveCheckBox.Name = "_saveCheckBox";
            this._saveCheckBox.UseVisualStyleBackColor = true;
            // 
            // _notesTextBox
            // 
            resources.ApplyResources(this._notesTextBox, "_notesTextBox");
            this._notesTextBox.Name = "_notesTextBox";
            this._notesTextBox.TextChanged += new System.EventHandler(this._notesTextBox_TextChanged);
            // 
            // _measurementsControl
            // 
            resources.ApplyResources(this._measurementsControl, "_measurementsControl");
            this._measurementsControl.Model = null;
            this._measurementsControl.Name = "_measurementsControl";
            // 
            // _editableMeasurementControl
            // 
            resources.ApplyResources(this._editableMeasurementControl, "_editableMeasurementControl");
            this._editableMeasurementControl.Name = "_editableMeasurementControl";
            // 
            // ECGInfoStrip
            // 
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this._patientInfoPanel);
            this.Controls.Add(this._measurementsControl);
            this.Controls.Add(this._editableMeasurementControl);
            this.Controls.Add(this._phsyciciansAndOperatorsTableLayoutPanel);
            this.Controls.Add(this._notesTextBox);
            this.Controls.Add(this._actionsTableLayoutPanel);
            this._patientInfoPanel.ResumeLayout(false);
            this._patientInfoPanel.PerformLayout();
            this._patientInfoTableLayoutPanel.ResumeLayout(false);
            this._patientInfoTableLayoutPanel.PerformLayout();
            this._phsyciciansAndOperatorsTableLayoutPanel.ResumeLayout(false);
            this._phsyciciansAndOperatorsTableLayoutPanel.PerformLayout();
            this._actionsTableLayoutPanel.ResumeLayout(false);
            this._actionsTableLayoutPanel.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.TextBox _notesTextBox;
        private System.Windows.Forms.TableLayoutPanel _phsyciciansAndOperatorsTableLayoutPanel;
        private System.Windows.Forms.TextBox _reviewersTextBox;
        private System.Windows.Forms.TextBox _refferringPhysicianTextBox;
        private System.Windows.Forms.TextBox _techniciansTextBox;
        private System.Windows.Forms.Label _reviewersLabel;
        private System.Windows.Forms.Label _refferringPhysicianLabel;
        private System.Windows.Forms.Label _techniciansLabel;
        private System.Windows.Forms.TableLayoutPanel _actionsTableLayoutPanel;
        private System.Windows.Forms.Button _revertButton;
        private System.Windows.Forms.CheckBox _saveCheckBox;
        private ECGMeasurementControl _measurementsControl;
        private System.Windows.Forms.Panel _patientInfoPanel;
        private System.Windows.Forms.TableLayoutPanel _patientInfoTableLayoutPanel;
        private System.Windows.Forms.Label _studyID_ValueLabel;
        private System.Windows.Forms.Label _studyIDLabel;
        private System.Windows.Forms.Label _ethnic_ValueLabel;
        private System.Windows.Forms.Label _ethnicLabel;
        private System.Windows.Forms.Label _gender_ValueLabel;
        private System.Windows.Forms.Label _genderLabel;
        private System.Windows.Forms.Label _DOB_ValueLabel;
        private System.Windows.Forms.Label _DOBLabel;
        private System.Windows.Forms.Label _age_ValueLabel;
        private System.Windows.Forms.Label _ageLabel;
        private ECGEditableMeasurementControl _editableMeasurementControl;
    }
}
