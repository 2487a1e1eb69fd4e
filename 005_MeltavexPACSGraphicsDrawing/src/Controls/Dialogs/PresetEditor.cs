/*
 * A modal dialog that shows a LayoutProperties object in a property grid, with OK and Cancel
 * buttons. The grid stays empty until SavedPreset is set.
 */
using System;
using System.Windows.Forms;

namespace Meltavex.PACS.Graphics.Drawing.Controls.Dialogs
{
    /// <summary>
    /// Edits one saved layout preset in place in a property grid; OK keeps the changes the grid
    /// has already written into SavedPreset.
    /// </summary>
    public class PresetEditor : Form
    {
        public PresetEditor()
        {
            InitializeComponent();
        }

        private LayoutProperties _savedPreset;

        public LayoutProperties SavedPreset
        {
            get { return _savedPreset; }
            set
            {
                _savedPreset = value;
                // The grid edits this very object, so each change lands in it as soon as it is
                // made, before OK is pressed.
                gridPreset.SelectedObject = value;
            }
        }

        /// <summary>
        /// Both buttons set DialogResult, which closes the modal form. AcceptButton and
        /// CancelButton map Enter and Esc to them.
        /// </summary>
        private void InitializeComponent()
        {
            this.gridPreset = new System.Windows.Forms.PropertyGrid();
            this.buttonOK = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // gridPreset
            // 
            this.gridPreset.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.gridPreset.Location = new System.Drawing.Point(12, 12);
            this.gridPreset.Name = "gridPreset";
            this.gridPreset.Size = new System.Drawing.Size(360, 400);
            // 
            // buttonOK
            // 
            this.buttonOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonOK.Location = new System.Drawing.Point(216, 422);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Text = "OK";
            this.buttonOK.UseVisualStyleBackColor = true;
            // 
            // buttonCancel
            // 
            this.buttonCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Location = new System.Drawing.Point(297, 422);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            // 
            // PresetEditor
            // 
            this.AcceptButton = this.buttonOK;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new System.Drawing.Size(384, 457);
            this.Controls.Add(this.gridPreset);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.buttonCancel);
            this.Name = "PresetEditor";
            this.Text = "Preset";
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.PropertyGrid gridPreset;
        private System.Windows.Forms.Button buttonOK;
        private System.Windows.Forms.Button buttonCancel;
    }
}
