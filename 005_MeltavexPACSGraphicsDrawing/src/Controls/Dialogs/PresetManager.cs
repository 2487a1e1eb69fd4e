/*
 * Modal Windows Forms dialog for reordering, editing, copying and deleting saved layout presets.
 * The list box shows preset names and is kept in step with SavedPresets index for index, so each
 * handler applies the same change to both. The list object assigned to SavedPresets is modified in
 * place rather than copied. UpdateUI runs after every change of selection or contents and enables
 * only the buttons that suit the current selection.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Media;
using System.Windows.Forms;
using Meltavex.PACS.Graphics.Drawing.Properties;

namespace Meltavex.PACS.Graphics.Drawing.Controls.Dialogs
{
    public class PresetManager : Form
    {
        public PresetManager()
        {
            InitializeComponent();
            // No list is loaded at this point, so nothing is selected and every
            // selection-dependent button starts disabled.
            UpdateUI();
        }

        private List<LayoutProperties> _savedPresets;

        /// <summary>
        /// Assigning rebuilds the list box from the presets' names in list order; a null list
        /// leaves it empty.
        /// </summary>
        public List<LayoutProperties> SavedPresets
        {
            get { return _savedPresets; }
            set
            {
                _savedPresets = value;
                UpdateListPresets();
            }
        }

        private void UpdateListPresets()
        {
            listPresets.Items.Clear();
            if (_savedPresets != null)
            {
                foreach (LayoutProperties lp in _savedPresets)
                {
                    listPresets.Items.Add(lp.Name);
                }
            }
        }

        bool IsSelected
        {
            get
            {
                return (listPresets.SelectedIndex >= 0);
            }
        }

        private void UpdateUI()
        {
            // With three items, index 0 enables only Down, index 2 enables only Up, and index 1
            // enables both.
            buttonUp.Enabled = (IsSelected && (listPresets.SelectedIndex > 0));
            buttonDown.Enabled = (IsSelected && ((listPresets.SelectedIndex < listPresets.Items.Count - 1)));
            buttonCopy.Enabled = IsSelected;
            buttonDelete.Enabled = IsSelected;
            buttonEdit.Enabled = IsSelected;
        }

        /// <summary>
        /// Returns false and leaves the list unchanged when i is 0 or below. Otherwise it removes
        /// item i and reinserts it one slot higher.
        /// </summary>
        private static bool MoveUp(IList list, int i)
        {
            if (i > 0)
            {
                object oi = list[i];
                list.RemoveAt(i);
                list.Insert(i - 1, oi);
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Removes item i and reinserts it one slot lower. It rejects a negative index and the last
        /// item, returning false in both cases.
        /// </summary>
        private static bool MoveDown(IList list, int i)
        {
            int nb = list.Count;
            if ((i >= 0) && (i < nb - 1))
            {
                object oi = list[i];
                list.RemoveAt(i);
                list.Insert(i + 1, oi);
                return true;
            }
            else
            {
                return false;
            }
        }

        private void buttonUp_Click(object sender, EventArgs e)
        {
            int i = listPresets.SelectedIndex;
            if (IsSelected && (i > 0))
            {
                MoveUp(listPresets.Items, i);
                // The backing list gets the identical move so names and presets stay aligned by
                // index, and the selection follows the moved item.
                MoveUp(_savedPresets, i);
                listPresets.SelectedIndex = i - 1;
                UpdateUI();
            }
        }

        private void buttonDown_Click(object sender, EventArgs e)
        {
            int i = listPresets.SelectedIndex;
            int nb = listPresets.Items.Count;
            if (IsSelected && (i < nb - 1))
            {
                MoveDown(listPresets.Items, i);
                MoveDown(_savedPresets, i);
                listPresets.SelectedIndex = i + 1;
                UpdateUI();
            }
        }

        private void buttonEdit_Click(object sender, EventArgs e)
        {
            if (IsSelected)
            {
                PresetEditor _presetEditor = new PresetEditor();
                // The editor receives the stored preset object itself, so on OK only the displayed
                // name needs refreshing at the same index.
                _presetEditor.SavedPreset = _savedPresets[listPresets.SelectedIndex];
                if (_presetEditor.ShowDialog() == DialogResult.OK)
                {
                    listPresets.Items[listPresets.SelectedIndex] = _presetEditor.SavedPreset.Name;
                }
            }
        }

        private void buttonCopy_Click(object sender, EventArgs e)
        {
            if (IsSelected)
            {
                var preset = _savedPresets[listPresets.SelectedIndex].Clone(true);
                // A suffix marks the copy, so 'Chest' becomes 'Chest-Copy'. It is appended to both
                // lists only when the editor returns OK.
                preset.Name = preset.Name + "-Copy";

                PresetEditor _presetEditor = new PresetEditor();
                _presetEditor.SavedPreset = preset;
                if (_presetEditor.ShowDialog() == DialogResult.OK)
                {
                    _savedPresets.Add(preset);
                    listPresets.Items.Add(preset.Name);
                    UpdateUI();
                }

            }
        }

        private void buttonDelete_Click(object sender, EventArgs e)
        {
            if (IsSelected)
            {
                int i = listPresets.SelectedIndex;
                int nb = listPresets.Items.Count;

                // Both lists drop the same index so they stay aligned. The count was read
                // beforehand because the selection choice below depends on it.
                _savedPresets.RemoveAt(i);
                listPresets.Items.RemoveAt(i);

                // Selection moves to the item above. If the first of three items was deleted, i =
                // 0 < nb - 1 = 2, so the item that slid into index 0 is selected. Deleting the
                // only item leaves nothing selected.
                if (i > 0)
                {
                    listPresets.SelectedIndex = i - 1;
                }
                else if (i < nb - 1)
                {
                    listPresets.SelectedIndex = i;
                }
                UpdateUI();
            }
        }

        private void listPresets_SelectedIndexChanged(object sender, EventArgs e)
        {
            UpdateUI();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Texts, positions and sizes come from the form's resources. Save is the accept button and
        /// returns OK, Cancel is the cancel button and returns Cancel, and neither has a click
        /// handler.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PresetManager));
            this.buttonSave = new System.Windows.Forms.Button();
            this.listPresets = new System.Windows.Forms.ListBox();
            this.buttonEdit = new System.Windows.Forms.Button();
            this.buttonCopy = new System.Windows.Forms.Button();
            this.buttonDelete = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.buttonDown = new System.Windows.Forms.Button();
            this.buttonUp = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // buttonSave
            // 
            resources.ApplyResources(this.buttonSave, "buttonSave");
            this.buttonSave.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonSave.Name = "buttonSave";
            this.buttonSave.UseVisualStyleBackColor = true;
            // 
            // listPresets
            // 
            this.listPresets.FormattingEnabled = true;
            resources.ApplyResources(this.listPresets, "listPresets");
            this.listPresets.Name = "listPresets";
            this.listPresets.SelectedIndexChanged += new System.EventHandler(this.listPresets_SelectedIndexChanged);
            // 
            // buttonEdit
            // 
            resources.ApplyResources(this.buttonEdit, "buttonEdit");
            this.buttonEdit.Name = "buttonEdit";
            this.buttonEdit.UseVisualStyleBackColor = true;
            this.buttonEdit.Click += new System.EventHandler(this.buttonEdit_Click);
            // 
            // buttonCopy
            // 
            resources.ApplyResources(this.buttonCopy, "buttonCopy");
            this.buttonCopy.Name = "buttonCopy";
            this.buttonCopy.UseVisualStyleBackColor = true;
            this.buttonCopy.Click += new System.EventHandler(this.buttonCopy_Click);
            // 
            // buttonDelete
            // 
            resources.ApplyResources(this.buttonDelete, "buttonDelete");
            this.buttonDelete.Name = "buttonDelete";
            this.buttonDelete.UseVisualStyleBackColor = true;
            this.buttonDelete.Click += new System.EventHandler(this.buttonDelete_Click);
            // 
            // buttonCancel
            // 
            resources.ApplyResources(this.buttonCancel, "buttonCancel");
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            // 
            // buttonDown
            // 
            this.buttonDown.Image = global::Meltavex.PACS.Graphics.Drawing.Properties.Resources._112_DownArrowShort_Blue_16x16_72;
            resources.ApplyResources(this.buttonDown, "buttonDown");
            this.buttonDown.Name = "buttonDown";
            this.buttonDown.UseVisualStyleBackColor = true;
            this.buttonDown.Click += new System.EventHandler(this.buttonDown_Click);
            // 
            // buttonUp
            // 
            this.buttonUp.Image = global::Meltavex.PACS.Graphics.Drawing.Properties.Resources._112_UpArrowShort_Blue_16x16_72;
            resources.ApplyResources(this.buttonUp, "buttonUp");
            this.buttonUp.Name = "buttonUp";
            this.buttonUp.UseVisualStyleBackColor = true;
            this.buttonUp.Click += new System.EventHandler(this.buttonUp_Click);
            // 
            // PresetManager
            // 
            this.AcceptButton = this.buttonSave;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.buttonCancel;
            this.Controls.Add(this.buttonDelete);
            this.Controls.Add(this.buttonCopy);
            this.Controls.Add(this.buttonEdit);
            this.Controls.Add(this.buttonDown);
            this.Controls.Add(this.buttonUp);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonSave);
            this.Controls.Add(this.listPresets);
            this.Name = "PresetManager";
            this.ResumeLayout(false);

        }
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Button buttonSave;
        private System.Windows.Forms.ListBox listPresets;
        private System.Windows.Forms.Button buttonUp;
        private System.Windows.Forms.Button buttonDown;
        private System.Windows.Forms.Button buttonEdit;
        private System.Windows.Forms.Button buttonCopy;
        private System.Windows.Forms.Button buttonDelete;
        private System.Windows.Forms.Button buttonCancel;
    }
}
