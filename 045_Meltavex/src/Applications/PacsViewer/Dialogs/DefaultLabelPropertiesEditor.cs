using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Windows.Forms;
using static Meltavex.Applications.PacsViewer.AppCore.Options.LabelPreferences;
using Meltavex.Libraries;
using Meltavex.Libraries.Dicom;
using Meltavex.Libraries.WindowsControls;
using Meltavex.Pacs.PacsViewer;

namespace Meltavex.Applications.PacsViewer.Dialogs
{
    /// <summary>
    /// Dialog for editing the default display properties of the image labels for each level.
    /// </summary>
    public class DefaultLabelPropertiesEditor : Form
    {
        /// <summary>
        /// Represents an item in the level combo box. The item stores the label type but 
        /// displays the read only name of the level.
        /// </summary>
        private class LevelComboBoxItem
        {
            private ImageLabel.LabelType _type;
            private string _displayText;

            /// <summary>
            /// Constructor.
            /// </summary>
            /// <param name="type">The label type which this item represents.</param>
            /// <param name="displayText">The text to display for this item.</param>
            public LevelComboBoxItem(ImageLabel.LabelType type, string displayText)
            {
                _type = type;
                _displayText = displayText;
            }

            /// <summary>
            /// Returns the text to display.
            /// </summary>
            /// <returns>The text to display</returns>
            public override string ToString()
            {
                return _displayText;
            }

            /// <summary>
            /// Implement equals so that we can compare against the selected item in a ComboBox.
            /// A LevelComboBoxItem is equal to another item if the label types are the same
            /// </summary>
            /// <param name="obj"></param>
            /// <returns></returns>
            public override bool Equals(object obj)
            {
                var item = obj as LevelComboBoxItem;
                if (item != null)
                {
                    return item.LabelType.Equals(this.LabelType);
                }
                else
                {
                    return base.Equals(obj);
                }
            }

            /// <summary>
            /// Returns the hash code for this object.  This is defined as the hash code for the 
            /// label type of this object.
            /// </summary>
            /// <returns></returns>
            public override int GetHashCode()
            {
                return _type.GetHashCode();
            }

            /// <summary>
            /// The label type which this item represents.
            /// </summary>
            public ImageLabel.LabelType LabelType
            {
                get { return _type; }
            }
        }

        #region Member Variables 

        List<DicomLabelLevelProperties> _labelLevelProperties = new List<DicomLabelLevelProperties>();

        LabelDisplayPropertiesControl _labelDisplayPropertiesControl;
        DicomLabelLevelProperties _selectedlevelProperties;

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label _labelLevelLabel;
        private System.Windows.Forms.ComboBox _labelLevelCombo;
        private System.Windows.Forms.Button _okButton;
        private System.Windows.Forms.Button _cancelButton;

        #endregion

        /// <summary>
        /// Constructor.
        /// </summary>
        public DefaultLabelPropertiesEditor(DicomLabelLevelProperties[] labelLevelProperties)
        {
            // The incoming array is deep-copied into new objects so that edits made in the dialog
            // do not touch the caller's properties; Cancel leaves them unchanged and only
            // LabelLevelProperties returns the edited copies.
            _labelLevelProperties.AddRange(
                Array.ConvertAll<DicomLabelLevelProperties, DicomLabelLevelProperties>(labelLevelProperties,
                levelProperty =>
                    new DicomLabelLevelProperties()
                    {
                        Type = levelProperty.Type,
                        LevelProperties = new DicomLabelProperties(levelProperty.LevelProperties.DicomTag,
                                                                levelProperty.LevelProperties.Modality,
                                                                levelProperty.LevelProperties.FontSize, 
                                                                levelProperty.LevelProperties.LabelColor)
                    })
                );
            
            // The combo must exist before FillCombo adds its items.
            InitializeComponent();
            // Adding items does not select one, so SelectedIndexChanged does not fire here and the
            // display control is not touched before it is created below.
            FillCombo();
            
            // Since we don't want to add too many controls on the Form, gave up placing 
            // LabelDisplayPropertiesControl in the Designer
            _labelDisplayPropertiesControl = new LabelDisplayPropertiesControl();
            // The control starts disabled and is only enabled once a level has been selected and
            // its values loaded.
            _labelDisplayPropertiesControl.AllowReset = false;
            _labelDisplayPropertiesControl.Location = new Point(3, 40);
            _labelDisplayPropertiesControl.Enabled = false;
            this.Controls.Add(_labelDisplayPropertiesControl);
        }

        #region Public Properties

        public DicomLabelLevelProperties[] LabelLevelProperties
        {
            // Returns a new array on every call, but the elements are the dialog's own copies, so
            // changing them changes the dialog's state.
            get { return _labelLevelProperties.ToArray(); }
        }
        #endregion

        #region Private Methods

        private void FillCombo()
        {
            // Each combo item maps a display level to a label type; SaveSelectedLevel looks up
            // properties by that type, so a type with no matching entry in the constructor
            // argument leaves Find returning null.
            _labelLevelCombo.Items.Add(new LevelComboBoxItem(ImageLabel.LabelType.INFORMATION1, EnumRes.GetEnumLocaleName(Level.PATIENT)));
            _labelLevelCombo.Items.Add(new LevelComboBoxItem(ImageLabel.LabelType.INFORMATION2, EnumRes.GetEnumLocaleName(Level.STUDY)));
            _labelLevelCombo.Items.Add(new LevelComboBoxItem(ImageLabel.LabelType.INFORMATION3, EnumRes.GetEnumLocaleName(Level.SERIES)));
            _labelLevelCombo.Items.Add(new LevelComboBoxItem(ImageLabel.LabelType.INFORMATION4, EnumRes.GetEnumLocaleName(Level.IMAGE)));
            _labelLevelCombo.Items.Add(new LevelComboBoxItem(ImageLabel.LabelType.NOTIFICATION, EnumRes.GetEnumLocaleName(ImageLabel.LabelType.NOTIFICATION)));
        }

        /// <summary>
        /// Selecting a level first stores the edits for the previously shown level, then loads the
        /// new one.
        /// </summary>
        private void OnSelectedLevelChanged(object sender, EventArgs e)
        {
            SaveSelectedLevel();
        }

        /// <summary>
        /// When the user clicks OK, the settings are saved for whatever level the user is currently looking at, 
        /// and then the dialog is closed.
        /// </summary>
        private void OnOKClicked(object sender, EventArgs e)
        {
            // With no level ever chosen there is nothing to save, and SaveSelectedLevel would fail
            // on the null SelectedItem cast.
            if (_labelLevelCombo.SelectedItem != null)
            {
                SaveSelectedLevel();
            }

            // Setting DialogResult on a modal form closes it, so no explicit Close call is needed.
            this.DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// Gets the settings from the upper left corner of the dialog and saves it to the appropriate
        /// level property for whatever level is currently selected.
        /// </summary>
        private void SaveSelectedLevel()
        {
            // Null only before the first selection; afterwards it always holds the level currently
            // shown, whose edits are written back before switching.
            if (_selectedlevelProperties != null)
            {
                _selectedlevelProperties.LevelProperties.FontSize = _labelDisplayPropertiesControl.FontSize;
                _selectedlevelProperties.LevelProperties.LabelColor = _labelDisplayPropertiesControl.FontColor;
            }

            // Assumes a selected item exists; callers guarantee this through the
            // SelectedIndexChanged event or the OK-button check.
            ImageLabel.LabelType labelType = ((LevelComboBoxItem)_labelLevelCombo.SelectedItem).LabelType;
            // Find returns null when no entry has this type, and the next line would then throw.
            _selectedlevelProperties = _labelLevelProperties.Find(labelProperty => labelProperty.Type == labelType);
            _labelDisplayPropertiesControl.FontSize = _selectedlevelProperties.LevelProperties.FontSize;
            _labelDisplayPropertiesControl.FontColor = _selectedlevelProperties.LevelProperties.LabelColor;
            // Enabled on the first selection and never disabled again.
            _labelDisplayPropertiesControl.Enabled = true;
        }

        #endregion

        #region Generated Code 

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DefaultLabelPropertiesEditor));
            this._labelLevelLabel = new System.Windows.Forms.Label();
            this._labelLevelCombo = new System.Windows.Forms.ComboBox();
            this._okButton = new System.Windows.Forms.Button();
            this._cancelButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // _labelLevelLabel
            // 
            resources.ApplyResources(this._labelLevelLabel, "_labelLevelLabel");
            this._labelLevelLabel.Name = "_labelLevelLabel";
            // 
            // _labelLevelCombo
            // 
            this._labelLevelCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this._labelLevelCombo.FormattingEnabled = true;
            resources.ApplyResources(this._labelLevelCombo, "_labelLevelCombo");
            this._labelLevelCombo.Name = "_labelLevelCombo";
            this._labelLevelCombo.SelectedIndexChanged += new System.EventHandler(this.OnSelectedLevelChanged);
            // 
            // _okButton
            // 
            resources.ApplyResources(this._okButton, "_okButton");
            this._okButton.Name = "_okButton";
            this._okButton.UseVisualStyleBackColor = true;
            this._okButton.Click += new System.EventHandler(this.OnOKClicked);
            // 
            // _cancelButton
            // 
            this._cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            resources.ApplyResources(this._cancelButton, "_cancelButton");
            this._cancelButton.Name = "_cancelButton";
            this._cancelButton.UseVisualStyleBackColor = true;
            // 
            // DefaultLabelPropertiesEditor
            // 
            this.AcceptButton = this._okButton;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this._cancelButton;
            this.Controls.Add(this._cancelButton);
            this.Controls.Add(this._okButton);
            this.Controls.Add(this._labelLevelCombo);
            this.Controls.Add(this._labelLevelLabel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DefaultLabelPropertiesEditor";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
        #endregion
    }
}
