/*
 * Shows the saved filter sets in a drop-down and turns the chosen set into a list of Filter
 * objects for listeners, with an embedded FilterSetEditControl for creating, editing and deleting
 * sets. A selection change builds the filters through GetCurrentFilters and raises
 * OnFiltersChanged. The edit and new links lock the combo and links and show the editor. The
 * editor's EditCompleted event hides it again, reports a new set, reselects the saved set and
 * calls EditCompleted to unlock the controls. _filtersPanelVisible carries the editor's state into
 * DesiredHeight and into the selection handler.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Meltavex.Applications.PacsViewer.AppCore.Options;
using Meltavex.Pacs.PacsViewer;

namespace Meltavex.Applications.PacsViewer
{
    public partial class CustomWorklistControl : MultiFilterControlBase
    {
        /// <summary>
        /// True while the editor holds a set started from the new link; OnFiltersEditCompleted
        /// raises OnFilterSetCreated only then and resets it.
        /// </summary>
        private bool _newFilterSet;
        /// <summary>
        /// Tracks whether the editor is shown; DesiredHeight adds the editor's height only while it
        /// is true, and the selection handler keeps edit and delete disabled while it is true.
        /// </summary>
        private bool _filtersPanelVisible;

        public CustomWorklistControl()
        {
            InitializeComponent();
            // Adds 8 to the left and right padding and 4 to the bottom, on top of whatever the
            // designer resources set.
            this.Padding = new Padding(this.Padding.Left + 8, this.Padding.Top, this.Padding.Right + 8, this.Padding.Bottom + 4);
            this.Text = Strings.R_CustomWorklistControl0001;

            // Edit and delete start disabled because nothing is selected yet; the selection
            // handler enables them.
            _editLink.Enabled = false;
            _deleteLink.Enabled = false;

            // Fills the combo from the preferences; nothing is added in CD mode or when there are
            // no preferences.
            PopulateWorklistCombo(_filterControlPreferences);
        }

        public override int DesiredHeight
        {
            get
            {
                // Example: a panel preferred height of 60 and a vertical margin of 6 give 66 with
                // the editor hidden; a shown editor adds its own DesiredHeight.
                return _worklistPanel.PreferredSize.Height
                    + (_filtersPanelVisible ? this._filtersPanel.DesiredHeight : 0)
                    + this.Margin.Vertical;
            }
        }

        public override FilterSet SelectedFilter
        {
            get
            {
                // Null when nothing is selected or the selected item is not a FilterSet.
                return _customWorklistCombo.SelectedItem as FilterSet;
            }

            set
            {
                // FilterSet does not override Equals, so Contains matches only the same instance;
                // a different object with the same name is added as a second entry.
                if (!_customWorklistCombo.Items.Contains(value))
                {
                    _customWorklistCombo.Items.Add(value);
                }
                _customWorklistCombo.SelectedItem = value;
            }
        }

        public override string SelectedFilterSetName
        {
            get
            {
                return SelectedFilter != null ? SelectedFilter.Name : null;
            }

            set
            {
                // Returns early when the current selection already has this name, so no selection
                // change or filter event is raised.
                if (SelectedFilter != null)
                {
                    if (SelectedFilter.Name == value)
                    {
                        return;
                    }
                }
                // There is no break: if several items share the name, each is selected in turn and
                // the last match stays selected; an unknown name leaves the selection unchanged.
                foreach (object obj in _customWorklistCombo.Items)
                {
                    FilterSet fc = obj as FilterSet;
                    if (fc != null && fc.Name == value)
                    {
                        SelectedFilter = fc;
                    }
                }
            }
        }

        public override FilterSet[] FilterSets
        {
            set
            {
                // Kept before clearing so the selection survives a reload; the SelectedFilter
                // setter re-adds it when it is not in the new array.
                FilterSet originalSelection = SelectedFilter;

                _customWorklistCombo.Items.Clear();
                // A null array leaves the combo empty with no selection.
                if (value != null)
                {
                    _customWorklistCombo.Items.AddRange(value);
                    if (originalSelection != null)
                    {
                        SelectedFilter = originalSelection;
                    }
                }
            }
        }

        public override List<Filter> GetCurrentFilters()
        {
            // A disposed control has no combo to read, so callers get an empty list.
            if (IsDisposed)
            {
                return new List<Filter>();
            }

            // Called from a worker thread, the read is marshalled to the UI thread through Invoke
            // and the result is cast back.
            if (InvokeRequired)
            {
                return (List<Filter>)Invoke(new GetCurrentFiltersDelegate(GetCurrentFilters));
            }

            List<Filter> filters = new List<Filter>();

            // No selection yields an empty list; otherwise there is one Filter per SavedFilter in
            // the set, in the set's order.
            if (_customWorklistCombo.SelectedItem != null)
            {
                FilterSet fs = (_customWorklistCombo.SelectedItem as FilterSet);
                foreach (SavedFilter sf in fs.Filters)
                {
                    Filter filter = new Filter();
                    filter.SelectedDataSources = sf.filter.GetSelectedDataSources().ToArray();
                    // Copies every field index below Filter.Fields.NumFields: display value,
                    // context value and multiple-selection state.
                    for (int i = 0; i < (int)Filter.Fields.NumFields; i++)
                    {
                        filter[i].displayValue = sf.filter[i].displayValue;
                        // String context values get a trailing wildcard unless they already
                        // contain one: "Smi" becomes "Smi*", "Sm*th" stays as is, and an empty
                        // string becomes null so that field does not filter.
                        if (sf.filter[i].contextValue is string)
                        {
                            string txt = sf.filter[i].contextValue as string;
                            if (txt == null || txt.Length == 0)
                            {
                                filter[i].contextValue = null;
                            }
                            else if (txt.IndexOf('*') >= 0)
                            {
                                //manual wildcard placement
                                filter[i].contextValue = txt;
                            }
                            else
                            {
                                filter[i].contextValue = txt + "*";
                            }
                        }
                        else
                        {
                            // Non-string context values are passed through unchanged.
                            filter[i].contextValue = sf.filter[i].contextValue;
                        }
                        filter[i].MultipleSelections = sf.filter[i].MultipleSelections;
                    }
                    filters.Add(filter);
                }
            }

            return filters;
        }

        public override void ClearFilters()
        {
            _filtersPanel.ClearFilterSets();
        }

        public override void ResetFilters()
        {            
            _filtersPanel.ResetFilters();
        }

        /// <summary>
        /// Signature GetCurrentFilters uses to call itself again on the UI thread.
        /// </summary>
        delegate List<Filter> GetCurrentFiltersDelegate();

        override public void GiveFocus()
        {
            _customWorklistCombo.Focus();
        }

        /// <summary>
        /// Unlocks the controls locked by the edit and new links; edit and delete come back only
        /// when a set is selected, since both act on the selection.
        /// </summary>
        public void EditCompleted()
        {
            _newLinkLabel.Enabled = true;
            if (_customWorklistCombo.SelectedItem != null)
            {
                _editLink.Enabled = true;
                _deleteLink.Enabled = true;
            }
            _customWorklistCombo.Enabled = true;
        }

        #region FilterControlBase Overrides

        public override void SetPreferredFilterSet(FilterSet filterSet)
        {
            // Adds the set when this instance is not already listed, then selects it; when the
            // selection moves, this runs the selection handler and a filter change.
            if (!_customWorklistCombo.Items.Contains(filterSet))
            {
                _customWorklistCombo.Items.Add(filterSet);
            }
            _customWorklistCombo.SelectedItem = filterSet;
        }

        internal override void RemoveFilterSet(FilterSet filterSet)
        {
            // Clearing the selection runs the selection handler first, which re-enables edit and
            // delete and reports an empty filter list; the lines after it disable them again.
            if (SelectedFilter == filterSet)
            {
                this.Text = Strings.R_CustomWorklistControl0001;
                _customWorklistCombo.SelectedIndex = -1;
                _newLinkLabel.Enabled = true;
                _editLink.Enabled = false;
                _deleteLink.Enabled = false;
            }
            // Removed from the combo in every case, selected or not.
            _customWorklistCombo.Items.Remove(filterSet);
        }

        #endregion

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // Starts with the editor hidden whatever the designer layout says, keeping the flag
            // and the panel's visibility in step.
            _filtersPanelVisible = false;
            _filtersPanel.Visible = false;
        }

        #region Event Handlers

        void OnFilterControlResizeDesired(object sender, EventArgs e)
        {
            // Passes the editor's resize request on to this control's ResizeDesired listeners,
            // with the editor as sender.
            OnResizeDesired(sender, e);
        }

        void OnFiltersEditCompleted(object sender, EventArgs e)
        {
            // The editor is hidden and disabled whether the edit was saved or cancelled.
            _filtersPanel.Enabled = _filtersPanel.Visible = _filtersPanelVisible = false;
            if (_filtersPanel.FiltersSaved)
            {
                // Only a set begun from the new link is reported as created; an edited set is not.
                if (_newFilterSet)
                {
                    OnFilterSetCreated(_filtersPanel.FilterSet);
                }
                _newFilterSet = false;
                // Selecting a different set raises the filter change through the selection
                // handler; when the edited set is already selected no selection event fires, so
                // the change is raised directly.
                if (SelectedFilter != _filtersPanel.FilterSet)
                {
                    SelectedFilter = _filtersPanel.FilterSet;
                }
                else
                {
                    OnFiltersChanged(GetCurrentFilters());
                }
                this.Text = SelectedFilter.Name;
            }

            // Runs on save and on cancel alike, so the combo and links always come back, then asks
            // the host to resize for the hidden editor.
            this.EditCompleted();
            OnResizeDesired(sender, e);
        }

        private void PopulateWorklistCombo(FilterControlPreferences prefs)
        {
            // Returns before clearing, so in CD mode or without preferences the combo keeps
            // whatever it holds.
            if (prefs == null || App.Instance.IsCdMode)
                return;

            _customWorklistCombo.Items.Clear();
            
            for (int i = 0; i < prefs.FilterSetPreferencesList.Length; i++)
            {
                FilterSet fs = new FilterSet();
                fs.Name = prefs.FilterSetPreferencesList[i].Name;
                // Each preferences entry becomes a FilterSet whose saved filters are rebuilt from
                // that entry.
                fs.Preferences = prefs.FilterSetPreferencesList[i];
                _customWorklistCombo.Items.Add(fs);
            }
        }

        private void OnCustomWorklistSelectedIndexChanged(object sender, EventArgs e)
        {
            // While the editor is open, edit and delete stay disabled even when the selection
            // changes.
            _editLink.Enabled = !_filtersPanelVisible;
            _deleteLink.Enabled = !_filtersPanelVisible;
            if (_customWorklistCombo.SelectedItem != null)
            {
                // The caption follows the selected set's name through FilterSet.ToString.
                this.Text = _customWorklistCombo.SelectedItem.ToString();
            }
            // Raised on every selection change, including a cleared selection, which sends an
            // empty list.
            OnFiltersChanged(GetCurrentFilters());
        }

        void OnEditLinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // Clears the new flag so saving an existing set does not report it as created.
            _newFilterSet = false;
            _editLink.Enabled = false;
            _newLinkLabel.Enabled = false;
            _deleteLink.Enabled = false;
            // The combo is locked so the selection cannot move away from the set being edited.
            _customWorklistCombo.Enabled = false;
            OnResizeDesired(this, EventArgs.Empty);
            _filtersPanel.Enabled = _filtersPanelVisible = true;
            _filtersPanel.Width = this.Width;
            // The editor is loaded with the selected set; OnFiltersEditCompleted later compares
            // the editor's FilterSet with the selection to decide whether to reselect.
            _filtersPanel.FilterSet = SelectedFilter;
            _filtersPanel.Visible = true;
        }

        void OnNewLinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            _newFilterSet = true;
            _newLinkLabel.Enabled = false;
            _editLink.Enabled = false;
            _deleteLink.Enabled = false;
            _customWorklistCombo.Enabled = false;
            _filtersPanel.Enabled = _filtersPanelVisible = true;
            _filtersPanel.Width = this.Width;
            // A fresh empty FilterSet is edited; on save it differs from the selection, so
            // OnFiltersEditCompleted selects it, which adds it to the combo.
            _filtersPanel.FilterSet = new FilterSet();
            _filtersPanel.Visible = true;
        }

        void OnDeleteLinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            FilterSet fs = SelectedFilter;
            // Nothing changes unless the user confirms with OK.
            if (MessageBox.Show(String.Format("You are about to delete the advanced worklist: {0}" + Environment.NewLine + " Are you sure you wish to continue?", fs.Name),
                "Delete advanced worklist", MessageBoxButtons.OKCancel) == DialogResult.OK)
            {
                // Closes the editor in case it was open and resets the caption to the default
                // text.
                _filtersPanel.Enabled = _filtersPanel.Visible = _filtersPanelVisible = false;
                this.Text = Strings.R_CustomWorklistControl0001;
                _customWorklistCombo.Items.Remove(fs);
                // Edit and delete are disabled only when the removal leaves no selection.
                if (_customWorklistCombo.SelectedItem == null)
                {
                    _deleteLink.Enabled = false;
                    _editLink.Enabled = false;
                }
                // Listeners are told only after the set is gone from the combo.
                OnFilterSetDeleted(fs);
            }
        }

        void OnCloseButtonClicked(object sender, System.EventArgs e)
        {
            // Forwards the click to OnClose, with this control as sender.
            OnClose(this, e);
        }

        #endregion
    }
}
