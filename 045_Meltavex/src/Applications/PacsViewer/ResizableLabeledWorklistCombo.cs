/*
 * Keeps a list of saved worklist filters plus one edit entry. Choosing that entry opens an editor
 * dialog that can delete filters and add or overwrite one using the current filter of the attached
 * FilterSearchControl. Ordinary selections are remembered so that a cancelled edit can restore
 * them, and the edit entry is never reported as a selection. FilterControl must be set before a
 * dialog that adds a name is confirmed, because its current filter is read at that point.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Meltavex.Libraries.WindowsControls;

namespace Meltavex.Applications.PacsViewer
{
    /// <summary>
    /// A resizable worklist combo
    /// </summary>
    public class ResizableLabeledWorklistCombo : ResizableLabeledMultiCombo<ControlItem>
    {
        /// <summary>
        /// Index of the edit entry, or -1 when it is absent; AddCustomItem adds an entry only while
        /// it is -1.
        /// </summary>
        private int customItemIndex = -1;
        private int lastSelectedIndex = -1;
        private FilterSearchControl filterControl;
        /// <summary>
        /// Re-entry guard for OnSelectionChangeCommitted, which is wired to both
        /// SelectionChangeCommitted and DropDownClosed and changes the selection itself.
        /// </summary>
        private bool _selectionChangeCommiting = false;
        private System.ComponentModel.IContainer components;

        public ResizableLabeledWorklistCombo()
        {
            InitializeComponent();
        }

        public void ClearItems()
        {
            // Reset first so that AddCustomItem adds the entry again, leaving a list that holds
            // only the edit entry.
            customItemIndex = -1;
            ComboBox.Items.Clear();
            AddCustomItem();
        }

        public FilterSearchControl FilterControl
        {
            set
            {
                this.filterControl = value;
            }
        }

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

        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ResizableLabeledWorklistCombo));
            this.SuspendLayout();
            // 
            // m_combo
            //             
            resources.ApplyResources(this.m_combo, "m_combo");
            // 
            // ResizableLabeledWorklistCombo
            // 
            this.Name = "ResizableLabeledWorklistCombo";
            this.ResumeLayout(false);
        }
        #endregion

        private void AddCustomItem()
        {
            if (customItemIndex == -1)
            {
                this.customItemIndex = this.ComboBox.Items.Add(new ControlItem(new EditSavedFiltersItem(), null));
            }
        }

        public ControlItem SelectedItem
        {
            get
            {
                // Returns null both when nothing is selected and when the edit entry is selected,
                // so callers only get saved filters.
                if (this.ComboBox.SelectedIndex == -1 || this.ComboBox.SelectedIndex == customItemIndex)
                {
                    return null;
                }
                else
                {
                    return this.ComboBox.SelectedItem;
                }
            }
        }

        protected override void OnSelectionChangeCommitted(object sender, EventArgs e)
        {
            if (_selectionChangeCommiting)
            {
                return;
            }
            _selectionChangeCommiting = true;
            if (this.ComboBox.SelectedIndex != -1)
            {
                // The edit entry is recognised by its display type, and its index is refreshed
                // from the current selection.
                if (ComboBox.SelectedItem.displayValue is EditSavedFiltersItem)
                {                    
                    WorkListEditorForm graphForm = new WorkListEditorForm();
                    string[] delete = null;
                    customItemIndex = ComboBox.SelectedIndex;
                    // The editor receives the names of all other entries. Example: items A, B and
                    // the edit entry at index 2 give {"A","B"}; with only the edit entry it gets
                    // null.
                    if (ComboBox.Items.Count > 1)
                    {
                        delete = new string[ComboBox.Items.Count - 1];
                        int index = 0;
                        for (int i = 0; i < ComboBox.Items.Count; ++i)
                        {
                            if (i != customItemIndex)
                            {
                                delete[index++] = ComboBox.Items[i].ToString();
                            }
                        }
                    }
                    graphForm.Delete = delete;
                                                            
                    if (graphForm.ShowDialog(this) == DialogResult.OK)
                    {
                        //remove the custom item, and re-add it to the end
                        ComboBox.Items.RemoveAt(customItemIndex);
                        
                        // After OK, Delete holds the names to drop, and each one is compared with
                        // the text of every remaining entry.
                        if (graphForm.Delete != null)
                        {
                            for (int i = 0; i < graphForm.Delete.Length; ++i)
                            {
                                for (int o = 0; o < ComboBox.Items.Count; ++o)
                                {
                                    if (graphForm.Delete[i] == ComboBox.Items[o].ToString())
                                    {
                                        ComboBox.Items.RemoveAt(o);
                                    }
                                }
                            }
                        }
                        int moveIndex = -1;
                        // Blank or whitespace-only names add nothing.
                        if (graphForm.Add != null
                            && graphForm.Add.Length > 0
                            && graphForm.Add.Trim().Length > 0)
                        {
                            for (int o = 0; o < ComboBox.Items.Count; ++o)
                            {
                                if (ComboBox.Items[o].ToString() == graphForm.Add)
                                {
                                    moveIndex = o;
                                    // An existing name is overwritten in place with the live
                                    // filter, with its data source selection cleared, and that
                                    // entry becomes the one to select.
                                    SavedFilter liveSavedFilter = filterControl.GetCurrentFilterSaved();
                                    liveSavedFilter.filter.SelectedDataSources = null;
                                    liveSavedFilter.filter.UsesDataSources = false;

                                    ((SavedFilter)((ControlItem)this.ComboBox.Items[o]).contextValue).filter = liveSavedFilter.filter;
                                    ((SavedFilter)((ControlItem)this.ComboBox.Items[o]).contextValue).filterVisible = liveSavedFilter.filterVisible;

                                    break;
                                }
                            }
                            if (moveIndex == -1)
                            {
                                // A new name gets the live filter with data sources turned off,
                                // and adding it raises WorklistItemAdded.
                                SavedFilter newFilter = filterControl.GetCurrentFilterSaved();
                                newFilter.filter.UsesDataSources = false;
                                moveIndex = ComboBox.Items.Add(new ControlItem(graphForm.Add, newFilter));
                                OnWorkListItemAdded(EventArgs.Empty);
                            }
                        }
                        if (moveIndex != -1)
                        {
                            ComboBox.SelectedIndex = moveIndex;
                        }
                        // Reset so that AddCustomItem adds a fresh edit entry after all the edits.
                        customItemIndex = -1;
                        AddCustomItem();
                    }
                    else
                    {
                        // Cancel returns to the last ordinary selection, defaulting to index 0,
                        // and does so only if that index still exists.
                        if (lastSelectedIndex == -1)
                        {
                            lastSelectedIndex = 0;
                        }
                        if (ComboBox.Items.Count > lastSelectedIndex)
                        {
                            this.ComboBox.SelectedIndex = lastSelectedIndex;
                        }
                    }
                }
                else
                {
                    // Only ordinary entries are remembered, so a cancel never returns to the edit
                    // entry.
                    lastSelectedIndex = this.ComboBox.SelectedIndex;
                }
            }
            
        	// The base handler then raises ValueChangedEvent if the combo reports a change.
        	base.OnSelectionChangeCommitted (sender, e);
            _selectionChangeCommiting = false;
        }

        public class EditSavedFiltersItem
        {
            /// <summary>
            /// This text is what the combo shows for the edit entry, because items display through
            /// ToString.
            /// </summary>
            private string editSavedFiltersString = Strings.R_ResizableLabeledWorklistCombo0001;

            public override string ToString()
            {
                return editSavedFiltersString;
            }
        }

        public event EventHandler WorklistItemAdded;
        private void OnWorkListItemAdded(EventArgs eventArgs)
        {
            if (WorklistItemAdded != null)
            {
                WorklistItemAdded(this, eventArgs);
            }
        }
    }
}
