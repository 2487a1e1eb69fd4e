/*
 * Edits the series filter of a display-set definition. The user picks series description or series
 * number, then checks, adds, renames or removes values. Each change is written straight into the
 * model's FilterOperationsSequence as a MemberOf filter operation. The value list combines values
 * already in the model, shown checked, with distinct values gathered from ReferenceFiles, shown
 * unchecked. The _initializing flag is raised whenever the control fills the combo or list itself,
 * so handlers that would otherwise write to or clear the model stay quiet.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Meltavex.Pacs.HangingProtocol;
using Meltavex.Common.DicomData;
using Meltavex.Pacs.Documents;
using Meltavex.Common.DicomData.Iod;

namespace Meltavex.Pacs.SeriesStudyPresenter.WinForms
{
    public partial class SeriesFilterControl : UserControl
    {
        DisplaySetDefinitionViewModel _dataContext;
        IEnumerable<DicomFileDocument> _referenceFiles;
        IList<string> _referenceSeriesDescriptions;
        IList<string> _referenceSeriesNumbers;
        /// <summary>
        /// True while the control changes the combo or list from code; while it is set, the
        /// selection and check handlers skip model updates.
        /// </summary>
        bool _initializing = false;

        public SeriesFilterControl()
        {
            InitializeComponent();
            _cboFilterBy.Items.Add(Meltavex.PACS.Common.CommonStrings.None);
            _cboFilterBy.Items.Add(Applications.PacsViewer.Strings.SeriesDescription);
            _cboFilterBy.Items.Add(Applications.PacsViewer.Strings.SeriesNumber);
            // Index 0 is the None entry. The flag keeps FilterBySelectionChanged from running
            // here, before any DataContext exists, where it would dereference a null model.
            _initializing = true;
            _cboFilterBy.SelectedIndex = 0;
            _initializing = false;
        }

        internal DisplaySetDefinitionViewModel DataContext
        {
            get { return _dataContext; }
            set
            {
                if (value != _dataContext)
                {
                    if (_dataContext != null)
                    {
                        DeinitializeDataContext(_dataContext);
                    }

                    // The field is assigned before InitializeDataContext runs, so handlers fired
                    // during initialization already see the new context.
                    if ((_dataContext = value) != null)
                    {
                        InitializeDataContext(_dataContext);
                    }
                }
            }
        }

        internal IEnumerable<DicomFileDocument> ReferenceFiles
        {
            get { return _referenceFiles; }
            set
            {
                if (value != _referenceFiles)
                {
                    if (_referenceFiles != null)
                    {
                        DeinitializeReferenceFiles(_referenceFiles);
                    }

                    // Only the reference value lists are rebuilt and the list view is not
                    // refreshed. The new values appear the next time the filter-by selection or
                    // DataContext changes.
                    if ((_referenceFiles = value) != null)
                    {
                        InitializeReferenceFiles(_referenceFiles);
                    }
                }
            }
        }

        IList<string> InternalReferenceSeriesDescriptions
        {
            get
            {
                // Created on first use, so the reference lists exist even before ReferenceFiles is
                // set.
                if (_referenceSeriesDescriptions == null)
                {
                    _referenceSeriesDescriptions = new List<string>();
                }

                return _referenceSeriesDescriptions;
            }
        }

        IList<string> InternalReferenceSeriesNumbers
        {
            get
            {
                if (_referenceSeriesNumbers == null)
                {
                    _referenceSeriesNumbers = new List<string>();
                }

                return _referenceSeriesNumbers;
            }
        }

        void OnFilterBySelectionChanged(object sender, EventArgs e)
        {
            var cboFilterBy = sender as ComboBox;
            // Add is enabled for either real criterion, even during initialization; index 0 (None)
            // has no attribute to filter on.
            _btnAdd.Enabled = (cboFilterBy.SelectedIndex > 0);
            if (!_initializing)
                FilterBySelectionChanged(cboFilterBy.SelectedIndex);
        }

        void OnFilterValuesItemChecked(object sender, ItemCheckedEventArgs e)
        {
            if (!_initializing)
            {
                // Checking a value puts it in the model's filter and unchecking takes it out. The
                // attribute comes from the current combo selection.
                if (e.Item.Checked)
                {
                    AddFilterValue(e.Item.Text, GetSelectedFilterByAttribute());
                }
                else
                {
                    RemoveFilterValue(e.Item.Text, GetSelectedFilterByAttribute());
                }
            }
        }

        void OnFilterValuesItemSelectionChanged(object sender, ListViewItemSelectionChangedEventArgs e)
        {
            // Edit and Remove need a selected row.
            bool rc = (_lvFilterValues.SelectedItems.Count > 0);
            _btnEdit.Enabled = rc;
            _btnRemove.Enabled = rc;
        }

        /// <summary>
        /// Handles the end of an inline edit. A null label means the edit was cancelled. A blank
        /// label on an empty item created by Add drops the item, while a blank label on an existing
        /// item cancels the edit so the old text stays.
        /// </summary>
        void OnFilterValuesAfterLabelEdit(object sender, LabelEditEventArgs e)
        {
            var item = _lvFilterValues.Items[e.Item];
            if (string.IsNullOrEmpty(e.Label) || string.IsNullOrEmpty(e.Label.Trim()))
            {
                if (string.IsNullOrEmpty(item.Text.Trim()))
                {
                    // Remove from list
                    _lvFilterValues.Items.RemoveAt(e.Item);
                }
                else
                {
                    // The name and value remain unchanged. Restore initial states
                    e.CancelEdit = true;
                }
            }
            else
            {
                UInt32 attribute = GetSelectedFilterByAttribute();

                // Updating an existing entry?
                if (!string.IsNullOrEmpty(item.Text))
                {
                    RemoveFilterValue(item.Text, attribute);
                }

                // Edit label/value
                AddFilterValue(e.Label.Trim(), attribute);
            }
        }

        void OnAddButtonClicked(object sender, EventArgs e)
        {
            // The empty item is checked, but AddFilterValue ignores blank text, so nothing reaches
            // the model until the edit commits a label.
            var item = new ListViewItem(string.Empty);
            item.Checked = true;
            _lvFilterValues.Items.Add(item);

            // Begin inline edit
            item.BeginEdit();
        }

        void OnEditButtonClicked(object sender, EventArgs e)
        {
            foreach (ListViewItem item in _lvFilterValues.SelectedItems)
            {
                item.BeginEdit();
            }
        }

        void OnRemoveButtonClicked(object sender, EventArgs e)
        {
            // The selection is copied first because removing items changes SelectedItems during
            // the loop.
            foreach (ListViewItem item in _lvFilterValues.SelectedItems.Cast<ListViewItem>().ToList())
            {
                _lvFilterValues.Items.Remove(item);
                RemoveFilterValue(item.Text, GetSelectedFilterByAttribute());
            }
        }

        void OnAllowNonFilteredContentCheckedChanged(object sender, EventArgs e)
        {
            // Writes straight to the data context with no _initializing guard, so setting Checked
            // during initialization writes the same value back.
            DataContext.AllowOtherDisplaySetsInImageBoxes = _chkAllowNonFilteredContent.Checked;
        }

        /// <summary>
        /// Chooses the filter-by mode from what the model already holds. Series description filters
        /// win over series number ones; with neither, the combo stays where it was. The selection
        /// change runs under _initializing, so FilterBySelectionChanged does not clear the model's
        /// existing filters.
        /// </summary>
        private void InitializeDataContext(DisplaySetDefinitionViewModel dataContext)
        {
            _btnEdit.Enabled = false;
            _btnRemove.Enabled = false;
            _cboFilterBy.Enabled = true;
            _lvFilterValues.Enabled = true;
            _chkAllowNonFilteredContent.Enabled = true;
            _chkAllowNonFilteredContent.Checked = dataContext.AllowOtherDisplaySetsInImageBoxes;
            _initializing = true;
            if (GetFilterValuesFromDisplaySet(VrDictionary.Tags.SeriesDescription, dataContext.Model).Count() > 0)
            {
                _cboFilterBy.SelectedIndex = 1;
                UpdateFilterValuesWithAvailableSeriesDescriptions();
            }
            else if (GetFilterValuesFromDisplaySet(VrDictionary.Tags.SeriesNumber, dataContext.Model).Count() > 0)
            {
                _cboFilterBy.SelectedIndex = 2;
                UpdateFilterValuesWithAvailableSeriesNumbers();
            }
            _initializing = false;
        }

        /// <summary>
        /// Resets the view without touching the old model, then disables every input until a new
        /// context arrives.
        /// </summary>
        private void DeinitializeDataContext(DisplaySetDefinitionViewModel dataContext)
        {
            _initializing = true;
            _cboFilterBy.SelectedIndex = 0;
            _lvFilterValues.Items.Clear();
            _initializing = false;

            _cboFilterBy.Enabled = false;
            _lvFilterValues.Enabled = false;
            _chkAllowNonFilteredContent.Enabled = false;
            _btnAdd.Enabled = false;
            _btnEdit.Enabled = false;
            _btnRemove.Enabled = false;
        }

        /// <summary>
        /// Collects distinct series descriptions (trimmed, non-empty) and series numbers as text,
        /// in the order first met. Files for which GetIOD returns null are skipped.
        /// </summary>
        private void InitializeReferenceFiles(IEnumerable<DicomFileDocument> files)
        {
            foreach (DicomFileDocument file in files)
            {
                GeneralSeriesModuleIOD mod = file.GetIOD<GeneralSeriesModuleIOD>();
                if (mod != null)
                {
                    // SeriesDescription
                    if (mod.HasSeriesDescription)
                    {
                        string s = mod.SeriesDescription.Trim();
                        if (!string.IsNullOrEmpty(s) && !InternalReferenceSeriesDescriptions.Contains(s))
                        {
                            InternalReferenceSeriesDescriptions.Add(s);
                        }
                    }
                    // SeriesNumber
                    if (mod.HasSeriesNumber)
                    {
                        string sn = mod.SeriesNumber.ToString();
                        if (!string.IsNullOrEmpty(sn) && !InternalReferenceSeriesNumbers.Contains(sn))
                        {
                            InternalReferenceSeriesNumbers.Add(sn);
                        }
                    }
                }
            }
        }

        private void DeinitializeReferenceFiles(IEnumerable<DicomFileDocument> files)
        {
            InternalReferenceSeriesDescriptions.Clear();
            InternalReferenceSeriesNumbers.Clear();
        }

        /// <summary>
        /// Switching criterion empties the whole FilterOperationsSequence, not just the previous
        /// attribute's operation. The list is then rebuilt from reference values alone, all
        /// unchecked. Example: with filters on series numbers 3 and 5, switching to description
        /// removes that operation and lists only reference descriptions. Choosing None leaves both
        /// list and filters empty.
        /// </summary>
        private void FilterBySelectionChanged(int selectedIndex)
        {
            // Clear all values
            _lvFilterValues.Items.Clear();
            DataContext.Model.FilterOperationsSequence.Clear();

            _initializing = true;
            switch (selectedIndex)
            {
                case 1: // Series description
                    UpdateFilterValuesWithAvailableSeriesDescriptions();
                    break;
                case 2: // Series number
                    UpdateFilterValuesWithAvailableSeriesNumbers();
                    break;
            }
            _initializing = false;
        }

        /// <summary>
        /// Maps the combo position to the DICOM tag as a number. 0 stands for None, which has no
        /// case in AddFilterValue's switch, so nothing is added for it.
        /// </summary>
        private UInt32 GetSelectedFilterByAttribute()
        {
            UInt32 attribute = 0u; // Filter by none
            if (_cboFilterBy.SelectedIndex == 1)
            {
                attribute = (UInt32)VrDictionary.Tags.SeriesDescription;
            }
            else if (_cboFilterBy.SelectedIndex == 2)
            {
                attribute = (UInt32)VrDictionary.Tags.SeriesNumber;
            }
            return attribute;
        }

        /// <summary>
        /// Returns the values of the first operation on the attribute as strings, or an empty list
        /// when there is none.
        /// </summary>
        private IEnumerable<string> GetFilterValuesFromDisplaySet(VrDictionary.Tags attribute, DisplaySetDefinition ds)
        {
            IList<string> rc = new List<string>();
            FilterOperation op = ds.FilterOperationsSequence.FirstOrDefault(o => o.SelectorAttribute.Attribute == (UInt32)attribute);
            if (op != null)
            {
                foreach (object val in op.SelectorAttribute.AttributeValues)
                {
                    rc.Add(val.ToString());
                }
            }
            return rc;
        }

        private void AddFilterValue(string value, UInt32 attribute)
        {
            // Blank text is ignored. The lookup uses SingleOrDefault, which throws if two
            // operations share the attribute, so the model must hold at most one operation per
            // attribute.
            if (!string.IsNullOrEmpty(value.Trim()))
            {
                FilterOperation op = DataContext.Model.FilterOperationsSequence.SingleOrDefault(o => o.SelectorAttribute.Attribute == attribute);
                // The first value creates a MemberOf operation, with VR LO for descriptions and IS
                // for numbers, and appends it to the sequence.
                if (op == null)
                {
                    switch ((VrDictionary.Tags)attribute)
                    {
                        case VrDictionary.Tags.SeriesDescription:
                            op = new FilterOperation()
                                {
                                    FilterByAttributePresence = FilterByAttributePresence.Ignore,
                                    FilterByImagePlane = false,
                                    Operator = FilterByOperator.MemberOf
                                };
                            op.SelectorAttribute.Attribute = attribute;
                            op.SelectorAttribute.AttributeVR = VR.LO;
                            DataContext.Model.FilterOperationsSequence.Add(op);
                            break;
                        case VrDictionary.Tags.SeriesNumber:
                            op = new FilterOperation()
                            {
                                FilterByAttributePresence = FilterByAttributePresence.Ignore,
                                FilterByImagePlane = false,
                                Operator = FilterByOperator.MemberOf
                            };
                            op.SelectorAttribute.Attribute = attribute;
                            op.SelectorAttribute.AttributeVR = VR.IS;
                            DataContext.Model.FilterOperationsSequence.Add(op);
                            break;
                    }
                }

                if (op != null)
                {
                    // The value is appended without checking whether it is already present.
                    op.SelectorAttribute.AttributeValues.Add(value);
                }
            }
        }

        private void RemoveFilterValue(string value, UInt32 attribute)
        {
            // Removes one occurrence of the value. Once the operation has no values left it is
            // dropped from the sequence, so unchecking the last value, for example series number 3
            // alone, removes the filter entirely.
            FilterOperation op = DataContext.Model.FilterOperationsSequence.SingleOrDefault(o => o.SelectorAttribute.Attribute == attribute);
            if (op != null)
            {
                op.SelectorAttribute.AttributeValues.Remove(value);
                if (op.SelectorAttribute.AttributeValues.Count == 0)
                {
                    DataContext.Model.FilterOperationsSequence.Remove(op);
                }
            }
        }

        /// <summary>
        /// Model values come first and checked, then reference values not already in the model,
        /// unchecked. Example: if the model holds AX T1 and the references are AX T1 and COR, the
        /// list shows AX T1 checked, then COR unchecked. Callers set _initializing around this, so
        /// adding checked items does not write back.
        /// </summary>
        void UpdateFilterValuesWithAvailableSeriesDescriptions()
        {
            // Add items from displayset definintin to beginning on view items order (filtering) and check items
            var dsSeriesDescription = GetFilterValuesFromDisplaySet(VrDictionary.Tags.SeriesDescription, DataContext.Model);
            var others = InternalReferenceSeriesDescriptions.Except(dsSeriesDescription);
            foreach (string desc in dsSeriesDescription)
            {
                var item = new ListViewItem(desc) { Checked = true };
                _lvFilterValues.Items.Add(item);
            }

            // Add the remaining items in the view w/o checking them
            foreach (string desc in others)
            {
                var item = new ListViewItem(desc) { Checked = false };
                _lvFilterValues.Items.Add(item);
            }
        }

        /// <summary>
        /// Same ordering as the description list, using series numbers kept as text.
        /// </summary>
        void UpdateFilterValuesWithAvailableSeriesNumbers()
        {
            var dsSeriesNumber = GetFilterValuesFromDisplaySet(VrDictionary.Tags.SeriesNumber, DataContext.Model);
            var others = InternalReferenceSeriesNumbers.Except(dsSeriesNumber);
            foreach (string desc in dsSeriesNumber)
            {
                var item = new ListViewItem(desc) { Checked = true };
                _lvFilterValues.Items.Add(item);
            }

            foreach (string desc in others)
            {
                var item = new ListViewItem(desc) { Checked = false };
                _lvFilterValues.Items.Add(item);
            }
        }
    }
}
