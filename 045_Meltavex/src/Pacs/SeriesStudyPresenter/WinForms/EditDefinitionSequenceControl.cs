/*
 * Edits a DefinitionSequence bound through DataContext. A drop-down of modalities applies one
 * modality to every definition in the sequence, and a list view mirrors the definitions' non-blank
 * study descriptions. Assigning DataContext first clears the UI for the old sequence, then fills
 * it from the new one. Add, edit and remove write back to the sequence by list position and raise
 * DefinitionSequenceChanged. IsDirty records user changes since the last load.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Meltavex.Dicom;
using Meltavex.Pacs.HangingProtocol;

namespace Meltavex.Pacs.SeriesStudyPresenter.WinForms
{
    public partial class EditDefinitionSequenceControl : UserControl
    {
        private DefinitionSequence _dataContext      = null;
        /// <summary>
        /// Set only around code-driven SelectedItem assignments, so loading or clearing does not
        /// mark the control dirty or rewrite the modalities.
        /// </summary>
        private bool               _ignoreEvents     = false;
        /// <summary>
        /// Text an item had when its label edit began; empty means the item was just created by
        /// Add.
        /// </summary>
        private string             _preEditText      = string.Empty;


        public EditDefinitionSequenceControl()
        {
            InitializeComponent();
            InitializeComboBoxes();
        }

        public event EventHandler DefinitionSequenceChanged;


        public DefinitionSequence DataContext
        {
            get 
            { 
                return _dataContext; 
            }
            set
            {
                // Reassigning the same instance does nothing, so the list is not filled a second
                // time.
                if (value != _dataContext) 
                {
                    if (_dataContext != null)
                        DeinitializeDataContext(_dataContext);
                    if ((_dataContext = value) != null)
                        InitializeDataContext(_dataContext);
                }
            }
        }

        public bool IsValid
        {
            get
            {
                // A null SelectedItem makes the cast yield null, so IsValid is false until a
                // modality is chosen.
                return !string.IsNullOrEmpty(_cboModalities.SelectedItem as string);
            }
        }

        public bool IsDirty { get; private set; }
            

        private void OnSelectedIndexChanged(object sender, EventArgs e)
        {
            if (!_ignoreEvents)
            {
                IsDirty = true;
                UpdateModality();
            }
        }

        private void OnAddClicked(object sender, EventArgs e)
        {
            // Nothing is written to DataContext here; the definition is created only when
            // OnLabelEditEnd accepts non-blank text.
            var item = new ListViewItem(string.Empty);
            item.Checked = true;
            _lvStudyDescriptions.Items.Add(item);
            item.BeginEdit();
        }

        private void OnRemoveClicked(object sender, EventArgs e)
        {
            if (_lvStudyDescriptions.SelectedIndices.Count > 0)
            {
                IsDirty = true;
                // With one definition left, it is kept with its modality and only its description
                // is blanked. The list is emptied, so a sequence of 1 ends as one definition with
                // an empty description.
                if (DataContext.Count == 1)
                {
                    _lvStudyDescriptions.Items.Clear();
                    DataContext[0].StudyDescription = string.Empty;
                }
                else
                {
                    // Removes the same position from both the list and DataContext, relying on
                    // list order matching sequence order.
                    foreach (int index in _lvStudyDescriptions.SelectedIndices)
                    {
                        _lvStudyDescriptions.Items.RemoveAt(index);
                        DataContext.RemoveAt(index);
                    }
                }
                FireHPDefChangedEvent();
            }
        }

        private void OnEditBtnClicked(object sender, EventArgs e)
        {
            if (_lvStudyDescriptions.SelectedItems.Count > 0)
            {
                _lvStudyDescriptions.SelectedItems[0].BeginEdit();
            }
        }

        private void OnLabelEditBegin(object sender, LabelEditEventArgs e)
        {
            _preEditText = _lvStudyDescriptions.Items[e.Item].Text;
        }

        private void OnLabelEditEnd(object sender, LabelEditEventArgs e)
        {
            // A blank result cancels the edit. If the item started empty, it came from Add and is
            // dropped, so no empty row remains.
            if (string.IsNullOrWhiteSpace(e.Label))
            {
                if (string.IsNullOrEmpty(_preEditText))
                    _lvStudyDescriptions.Items.RemoveAt(e.Item);
                e.CancelEdit = true;
            }
            else
            {
                IsDirty = true;

                _lvStudyDescriptions.Items[e.Item].Text = e.Label;
                // Positions inside the sequence update in place. A new row, for example index 2 in
                // a sequence of 2, appends a definition using the current modality, or an empty
                // one if none is selected.
                if (e.Item < DataContext.Count)
                    DataContext[e.Item].StudyDescription = e.Label;
                else
                {
                    string modality = _cboModalities.SelectedIndex >= 0 ? _cboModalities.SelectedItem.ToString() : string.Empty;
                    var studyTypeDefinition = new StudyTypeDefinition { Modality = modality, StudyDescription = e.Label };
                    DataContext.Add(studyTypeDefinition);
                }

                FireHPDefChangedEvent();
            }
        }


        private void InitializeComboBoxes()
        {
            // Sorted makes the order alphabetical rather than enum order.
            _cboModalities.Sorted = true;
            foreach(Meltavex.Dicom.Modality modality in Enum.GetValues(typeof(Modality)))
            {
                switch(modality)
                {
                    case Modality.Unknown:
                    case Modality.OT:
                        break;
                    default:
                        _cboModalities.Items.Add(modality.ToString());
                        break;
                }
            }
        }

        private void InitializeDataContext(DefinitionSequence dataContext)
        {
            if (dataContext.Count == 0)
            {
                // An empty sequence is seeded with one definition using the first sorted modality,
                // so the drop-down always has a value. This needs at least one combo item.
                var studyTypeDefinition = new StudyTypeDefinition { Modality = _cboModalities.Items[0] as string };
                dataContext.Add(studyTypeDefinition);
            }

            // Takes the first non-blank modality. If there is none, the selection is null and
            // IsValid stays false.
            var modality = (from o in dataContext select o.Modality).FirstOrDefault(o => !string.IsNullOrWhiteSpace(o));

            _ignoreEvents = true;
            _cboModalities.SelectedItem = modality;
            _ignoreEvents = false;

            foreach (var definition in dataContext)
            {
                // Blank descriptions, such as the seeded definition's, get no row.
                if(!string.IsNullOrWhiteSpace(definition.StudyDescription))
                    _lvStudyDescriptions.Items.Add(new ListViewItem(definition.StudyDescription));
            }

            // Reset after filling so the initial load does not count as a user edit.
            IsDirty = false;

            _addBtn.Enabled    = true;
            _removeBtn.Enabled = true;
            _editBtn.Enabled   = true;
        }

        /// <summary>
        /// Clears only the UI and disables the buttons; the old sequence itself is left unchanged.
        /// </summary>
        private void DeinitializeDataContext(DefinitionSequence dataContext)
        {
            _ignoreEvents = true;
            _cboModalities.SelectedItem = null;
            _ignoreEvents = false;

            _addBtn.Enabled = false;
            _removeBtn.Enabled = false;
            _editBtn.Enabled = false;

            _lvStudyDescriptions.Items.Clear();

            IsDirty = false;
        }

        private void UpdateModality()
        {
            if (DataContext != null)
            {
                // The chosen modality overwrites every definition's modality. The change event
                // fires even when nothing is bound.
                if (_cboModalities.SelectedIndex >= 0)
                {
                    foreach (var definition in DataContext)
                        definition.Modality = _cboModalities.SelectedItem as string;
                }
            }

            FireHPDefChangedEvent();
        }
        
        private void FireHPDefChangedEvent()
        {
            if (DefinitionSequenceChanged != null)
                DefinitionSequenceChanged(this, null);
        }
    }
}
