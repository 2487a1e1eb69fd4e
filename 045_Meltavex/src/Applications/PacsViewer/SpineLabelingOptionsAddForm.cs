/*
 * A dialog that either creates a new spine labeling option (when given null) or edits the one
 * passed in, showing its study descriptions, spine part, start label, direction and modality in
 * controls. The constructor builds the controls, fills the start-label lists and the combo boxes,
 * then selects entries that match the option. Changing the spine part refills the start-label
 * combo from the disc or vertebral-body list. Study descriptions are edited in place in the list
 * view. Only OnOk copies the UI back into the option, so in edit mode the caller's own object
 * changes on OK and is left as it was on Cancel.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using Meltavex.Dicom;
using System.Linq;

namespace Meltavex.Applications.PacsViewer
{
    public class SpineLabelingOptionsAddForm : Form
    {
        private Button _okButton;
        private Button _cancelButton;
        private Label _nameLabel;
        private Label _spinePartLabel;
        private Label _startLabelLabel;
        private ComboBox _spinePartComboBox;
        private ComboBox _startLabelComboBox;
        private ComboBox _directionComboBox;
        private System.Windows.Forms.Label _directionLabel;
        private System.ComponentModel.Container components = null;
        private SpineLabelingOption _option;
        private System.Windows.Forms.Label label1;
        private ComboBox _modalityComboBox;
        private Button _btnAdd;
        private Button _btnRemove;
        private ListView _studyDescriptionsList;
        private Button _btnEdit;

        public SpineLabelingOptionsAddForm()
            : this(null)
        {
        }

        /// <summary>
        /// Start labels offered when the spine part is anything other than Disc; its order is the
        /// combo order, so C2 is the default first entry.
        /// </summary>
        List<SpineLabelOptionStartLabelType> _startLabelVertebralBodyList = new List<SpineLabelOptionStartLabelType>();
        /// <summary>
        /// Start labels offered when the spine part is Disc; C2_3 is its first entry and so the
        /// default.
        /// </summary>
        List<SpineLabelOptionStartLabelType> _startLabelDiscList = new List<SpineLabelOptionStartLabelType>();

        /// <summary>
        /// A null option means add mode with a fresh SpineLabelingOption; otherwise the given
        /// object is edited directly.
        /// </summary>
        public SpineLabelingOptionsAddForm(SpineLabelingOption option)
        {
            InitializeComponent();

            _option = option;
            if (_option == null)
            {
                // No option provided, so create a new one
                Text = Strings.SpineLabelingOptions_AddTitle;
                _option = new SpineLabelingOption();
            }
            else
            {
                // An option was provided, so put up an edit dialog
                Text = Strings.SpineLabelingOptions_EditTitle;
            }

            // The lists must be filled before InitFields: selecting a spine part there fires
            // SelectedIndexChanged, and UpdateStartLabelComboBox then reads these lists.
            InitStartLabelLists();

            InitComboBoxes();

            // Must run after InitComboBoxes, because it finds matching entries by searching items
            // that are already in the combos.
            InitFields();
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
        }

        // Returns the option the user selected.
        public SpineLabelingOption Option
        {
            get
            {
                // Lazily replaces a null field, so callers always get an option object.
                if (_option != null)
                {
                    return _option;
                }
                else
                {
                    // If somehow we get here, be safe and return a non-null value
                    _option = new SpineLabelingOption();
                    return _option;
                }
            }
        }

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

        /// <summary>
        /// Only appends, so a second call would duplicate every entry; the constructor is its only
        /// caller.
        /// </summary>
        private void InitStartLabelLists()
        {
            // C spine
            _startLabelVertebralBodyList.Add(SpineLabelOptionStartLabelType.C2);
            _startLabelVertebralBodyList.Add(SpineLabelOptionStartLabelType.C3);
            _startLabelVertebralBodyList.Add(SpineLabelOptionStartLabelType.C4);
            _startLabelVertebralBodyList.Add(SpineLabelOptionStartLabelType.C5);
            _startLabelVertebralBodyList.Add(SpineLabelOptionStartLabelType.C6);
            _startLabelVertebralBodyList.Add(SpineLabelOptionStartLabelType.C7);

            // T spine
            _startLabelVertebralBodyList.Add(SpineLabelOptionStartLabelType.T1);
            _startLabelVertebralBodyList.Add(SpineLabelOptionStartLabelType.T2);
            _startLabelVertebralBodyList.Add(SpineLabelOptionStartLabelType.T3);
            _startLabelVertebralBodyList.Add(SpineLabelOptionStartLabelType.T4);
            _startLabelVertebralBodyList.Add(SpineLabelOptionStartLabelType.T5);
            _startLabelVertebralBodyList.Add(SpineLabelOptionStartLabelType.T6);
            _startLabelVertebralBodyList.Add(SpineLabelOptionStartLabelType.T7);
            _startLabelVertebralBodyList.Add(SpineLabelOptionStartLabelType.T8);
            _startLabelVertebralBodyList.Add(SpineLabelOptionStartLabelType.T9);
            _startLabelVertebralBodyList.Add(SpineLabelOptionStartLabelType.T10);
            _startLabelVertebralBodyList.Add(SpineLabelOptionStartLabelType.T11);
            _startLabelVertebralBodyList.Add(SpineLabelOptionStartLabelType.T12);

            // L spine
            _startLabelVertebralBodyList.Add(SpineLabelOptionStartLabelType.L1);
            _startLabelVertebralBodyList.Add(SpineLabelOptionStartLabelType.L2);
            _startLabelVertebralBodyList.Add(SpineLabelOptionStartLabelType.L3);
            _startLabelVertebralBodyList.Add(SpineLabelOptionStartLabelType.L4);
            _startLabelVertebralBodyList.Add(SpineLabelOptionStartLabelType.L5);

            // S spine
            _startLabelVertebralBodyList.Add(SpineLabelOptionStartLabelType.S1);

            // C spine
            _startLabelDiscList.Add(SpineLabelOptionStartLabelType.C2_3);
            _startLabelDiscList.Add(SpineLabelOptionStartLabelType.C3_4);
            _startLabelDiscList.Add(SpineLabelOptionStartLabelType.C4_5);
            _startLabelDiscList.Add(SpineLabelOptionStartLabelType.C5_6);
            _startLabelDiscList.Add(SpineLabelOptionStartLabelType.C6_7);
            _startLabelDiscList.Add(SpineLabelOptionStartLabelType.C7_1);

            // T spine
            _startLabelDiscList.Add(SpineLabelOptionStartLabelType.T1_2);
            _startLabelDiscList.Add(SpineLabelOptionStartLabelType.T2_3);
            _startLabelDiscList.Add(SpineLabelOptionStartLabelType.T3_4);
            _startLabelDiscList.Add(SpineLabelOptionStartLabelType.T4_5);
            _startLabelDiscList.Add(SpineLabelOptionStartLabelType.T5_6);
            _startLabelDiscList.Add(SpineLabelOptionStartLabelType.T6_7);
            _startLabelDiscList.Add(SpineLabelOptionStartLabelType.T7_8);
            _startLabelDiscList.Add(SpineLabelOptionStartLabelType.T8_9);
            _startLabelDiscList.Add(SpineLabelOptionStartLabelType.T9_10);
            _startLabelDiscList.Add(SpineLabelOptionStartLabelType.T10_11);
            _startLabelDiscList.Add(SpineLabelOptionStartLabelType.T11_12);
            _startLabelDiscList.Add(SpineLabelOptionStartLabelType.T12_1);

            // L spine
            _startLabelDiscList.Add(SpineLabelOptionStartLabelType.L1_2);
            _startLabelDiscList.Add(SpineLabelOptionStartLabelType.L2_3);
            _startLabelDiscList.Add(SpineLabelOptionStartLabelType.L3_4);
            _startLabelDiscList.Add(SpineLabelOptionStartLabelType.L4_5);
            _startLabelDiscList.Add(SpineLabelOptionStartLabelType.L5_1);
        }

        // Fill the combo boxes with their choices
        private void InitComboBoxes()
        {
            // Spine Part combobox
            foreach (SpineLabelOptionSpinePartType i in Enum.GetValues(typeof(SpineLabelOptionSpinePartType)))
            {
                // Items are wrapped, and InitFields finds the stored value by matching this
                // wrapper's ToString text with FindStringExact.
                _spinePartComboBox.Items.Add(new EnumComboBoxItem<SpineLabelOptionSpinePartType>(i));
            }

            // Direction combobox
            foreach (SpineLabelOptionDirectionType i in Enum.GetValues(typeof(SpineLabelOptionDirectionType)))
            {
                _directionComboBox.Items.Add(new EnumComboBoxItem<SpineLabelOptionDirectionType>(i));
            }

            // Modality combobox
            foreach (Modality i in Enum.GetValues(typeof(Modality)))
            {
                // We skip None because we use that has "Don't care about modality"
                if (i != Modality.All)
                {
                    // Modality values are added unwrapped, so InitFields can use IndexOf on the
                    // enum value and OnOk can cast SelectedItem straight back to Modality.
                    _modalityComboBox.Items.Add(i);
                }
            }
        }

        private void UpdateStartLabelComboBox()
        {
            // Clearing first makes a change of spine part replace the choices instead of adding to
            // them.
            _startLabelComboBox.Items.Clear();

            List<SpineLabelOptionStartLabelType> startLabelList;

            // Disc selects the disc list; every other spine part uses the vertebral-body list.
            var spinePartType = (_spinePartComboBox.SelectedItem as EnumComboBoxItem<SpineLabelOptionSpinePartType>).EnumItem;

            if (spinePartType == SpineLabelOptionSpinePartType.Disc)
            {
                startLabelList = _startLabelDiscList;
            }
            else
            {
                startLabelList = _startLabelVertebralBodyList;
            }

            foreach (var i in startLabelList)
            {
                _startLabelComboBox.Items.Add(new EnumComboBoxItem<SpineLabelOptionStartLabelType>(i));
            }

            // Always just set the start label as the first item in the combo box
            _startLabelComboBox.SelectedIndex = 0;
        }

        /// <summary>
        /// Copies the option's study descriptions into the list view, then selects combo entries
        /// that match its settings.
        /// </summary>
        private void InitFields()
        {
            foreach (var i in Option.StudyDescriptions)
            {
                _studyDescriptionsList.Items.Add(i);
            }

            // Set the combo boxes to match current settings
            _spinePartComboBox.SelectedIndex = Math.Max(0, _spinePartComboBox.FindStringExact(new EnumComboBoxItem<SpineLabelOptionSpinePartType>(Option.SpinePart).ToString()));
            // Setting the spine part just above fills this combo through SelectedIndexChanged. If
            // the stored start label is not in that list, for example a disc label with a
            // vertebral-body part, FindStringExact returns -1 and Math.Max turns it into index 0.
            _startLabelComboBox.SelectedIndex = Math.Max(0, _startLabelComboBox.FindStringExact(new EnumComboBoxItem<SpineLabelOptionStartLabelType>(Option.StartLabel).ToString()));
            _directionComboBox.SelectedIndex = Math.Max(0, _directionComboBox.FindStringExact(new EnumComboBoxItem<SpineLabelOptionDirectionType>(Option.Direction).ToString()));

            // Modality.All is never added to the combo, so it is shown as the first remaining
            // entry; pressing OK then stores that entry.
            if (Option.Modality == Modality.All)
            {
                _modalityComboBox.SelectedIndex = 0;
            }
            else
            {
                int index = _modalityComboBox.Items.IndexOf(Option.Modality);
                // IndexOf returns -1 for a value not in the combo, and that falls back to index 0.
                index = index > 0 ? index : 0;

                _modalityComboBox.SelectedIndex = index;
            }
        }


        /// <summary>
        /// Layout and text come from the form's resources. Enter and Escape are bound to OK and
        /// Cancel through AcceptButton and CancelButton. The event handlers for the buttons, the
        /// spine-part combo and the list view are attached here.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SpineLabelingOptionsAddForm));
            this._okButton = new System.Windows.Forms.Button();
            this._cancelButton = new System.Windows.Forms.Button();
            this._nameLabel = new System.Windows.Forms.Label();
            this._spinePartLabel = new System.Windows.Forms.Label();
            this._startLabelLabel = new System.Windows.Forms.Label();
            this._spinePartComboBox = new System.Windows.Forms.ComboBox();
            this._startLabelComboBox = new System.Windows.Forms.ComboBox();
            this._directionComboBox = new System.Windows.Forms.ComboBox();
            this._directionLabel = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this._modalityComboBox = new System.Windows.Forms.ComboBox();
            this._btnAdd = new System.Windows.Forms.Button();
            this._btnRemove = new System.Windows.Forms.Button();
            this._studyDescriptionsList = new System.Windows.Forms.ListView();
            this._btnEdit = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // _okButton
            // 
            resources.ApplyResources(this._okButton, "_okButton");
            this._okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this._okButton.Name = "_okButton";
            this._okButton.Click += new System.EventHandler(this.OnOk);
            // 
            // _cancelButton
            // 
            resources.ApplyResources(this._cancelButton, "_cancelButton");
            this._cancelButton.CausesValidation = false;
            this._cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this._cancelButton.Name = "_cancelButton";
            // 
            // _nameLabel
            // 
            resources.ApplyResources(this._nameLabel, "_nameLabel");
            this._nameLabel.Name = "_nameLabel";
            // 
            // _spinePartLabel
            // 
            resources.ApplyResources(this._spinePartLabel, "_spinePartLabel");
            this._spinePartLabel.Name = "_spinePartLabel";
            // 
            // _startLabelLabel
            // 
            resources.ApplyResources(this._startLabelLabel, "_startLabelLabel");
            this._startLabelLabel.Name = "_startLabelLabel";
            // 
            // _spinePartComboBox
            // 
            this._spinePartComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this._spinePartComboBox.FormattingEnabled = true;
            resources.ApplyResources(this._spinePartComboBox, "_spinePartComboBox");
            this._spinePartComboBox.Name = "_spinePartComboBox";
            this._spinePartComboBox.SelectedIndexChanged += new System.EventHandler(this._spinePartComboBox_SelectedIndexChanged);
            // 
            // _startLabelComboBox
            // 
            this._startLabelComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this._startLabelComboBox.FormattingEnabled = true;
            resources.ApplyResources(this._startLabelComboBox, "_startLabelComboBox");
            this._startLabelComboBox.Name = "_startLabelComboBox";
            // 
            // _directionComboBox
            // 
            this._directionComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this._directionComboBox.FormattingEnabled = true;
            resources.ApplyResources(this._directionComboBox, "_directionComboBox");
            this._directionComboBox.Name = "_directionComboBox";
            // 
            // _directionLabel
            // 
            resources.ApplyResources(this._directionLabel, "_directionLabel");
            this._directionLabel.Name = "_directionLabel";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // _modalityComboBox
            // 
            this._modalityComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this._modalityComboBox.FormattingEnabled = true;
            resources.ApplyResources(this._modalityComboBox, "_modalityComboBox");
            this._modalityComboBox.Name = "_modalityComboBox";
            // 
            // _btnAdd
            // 
            resources.ApplyResources(this._btnAdd, "_btnAdd");
            this._btnAdd.Name = "_btnAdd";
            this._btnAdd.UseVisualStyleBackColor = true;
            this._btnAdd.Click += new System.EventHandler(this.OnAddClick);
            // 
            // _btnRemove
            // 
            resources.ApplyResources(this._btnRemove, "_btnRemove");
            this._btnRemove.Name = "_btnRemove";
            this._btnRemove.UseVisualStyleBackColor = true;
            this._btnRemove.Click += new System.EventHandler(this.OnRemoveClick);
            // 
            // _studyDescriptionsList
            // 
            this._studyDescriptionsList.LabelEdit = true;
            resources.ApplyResources(this._studyDescriptionsList, "_studyDescriptionsList");
            this._studyDescriptionsList.MultiSelect = false;
            this._studyDescriptionsList.Name = "_studyDescriptionsList";
            this._studyDescriptionsList.UseCompatibleStateImageBehavior = false;
            this._studyDescriptionsList.View = System.Windows.Forms.View.List;
            this._studyDescriptionsList.AfterLabelEdit += new System.Windows.Forms.LabelEditEventHandler(this.OnStudyDescriptionEdited);
            this._studyDescriptionsList.ItemSelectionChanged += new System.Windows.Forms.ListViewItemSelectionChangedEventHandler(this.OnStudyDescriptionSelectionChanged);
            // 
            // _btnEdit
            // 
            resources.ApplyResources(this._btnEdit, "_btnEdit");
            this._btnEdit.Name = "_btnEdit";
            this._btnEdit.UseVisualStyleBackColor = true;
            this._btnEdit.Click += new System.EventHandler(this.OnEditClick);
            // 
            // SpineLabelingOptionsAddForm
            // 
            this.AcceptButton = this._okButton;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.CancelButton = this._cancelButton;
            this.Controls.Add(this._btnEdit);
            this.Controls.Add(this._studyDescriptionsList);
            this.Controls.Add(this._btnRemove);
            this.Controls.Add(this._btnAdd);
            this.Controls.Add(this._modalityComboBox);
            this.Controls.Add(this.label1);
            this.Controls.Add(this._directionLabel);
            this.Controls.Add(this._directionComboBox);
            this.Controls.Add(this._startLabelComboBox);
            this.Controls.Add(this._spinePartComboBox);
            this.Controls.Add(this._startLabelLabel);
            this.Controls.Add(this._spinePartLabel);
            this.Controls.Add(this._nameLabel);
            this.Controls.Add(this._cancelButton);
            this.Controls.Add(this._okButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SpineLabelingOptionsAddForm";
            this.ShowInTaskbar = false;
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// Runs on the OK click. Because the button's DialogResult is OK, the dialog closes after
        /// this handler returns.
        /// </summary>
        private void OnOk(object sender, EventArgs e)
        {
            DialogResult = DialogResult.OK;

            // Update _option with from the UI selections
            Option.StudyDescriptions.Clear();
            // Replaces the stored descriptions with the current item texts, so removals and edits
            // made in the list view take effect only here.
            foreach(var i in _studyDescriptionsList.Items.OfType<ListViewItem>())
            {
                Option.StudyDescriptions.Add(i.Text);
            }

            Option.SpinePart = (_spinePartComboBox.SelectedItem as EnumComboBoxItem<SpineLabelOptionSpinePartType>).EnumItem;
            Option.StartLabel = (_startLabelComboBox.SelectedItem as EnumComboBoxItem<SpineLabelOptionStartLabelType>).EnumItem;
            Option.Direction = (_directionComboBox.SelectedItem as EnumComboBoxItem<SpineLabelOptionDirectionType>).EnumItem;
            // A direct unboxing cast works because the modality combo holds raw enum values, not
            // wrappers.
            Option.Modality = (Modality)_modalityComboBox.SelectedItem;
        }

        private void _spinePartComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            UpdateStartLabelComboBox();
        }

        private void OnAddClick(object sender, EventArgs e)
        {
            // Adds a blank item and opens it for in-place editing; if it is left blank,
            // OnStudyDescriptionEdited removes it again.
            _studyDescriptionsList.Items.Add("").BeginEdit();
        }

        private void OnStudyDescriptionSelectionChanged(object sender, ListViewItemSelectionChangedEventArgs e)
        {
            // The event is raised for both selection and deselection, so Edit and Remove are
            // enabled only while an item is selected.
            _btnEdit.Enabled = e.IsSelected;
            _btnRemove.Enabled = e.IsSelected;
        }

        private void OnEditClick(object sender, EventArgs e)
        {
            // MultiSelect is off, so at most one item is selected; the count check makes the click
            // do nothing when none is.
            if (_studyDescriptionsList.SelectedItems.Count > 0)
            {
                _studyDescriptionsList.SelectedItems[0].BeginEdit();
            }
        }

        private void OnRemoveClick(object sender, EventArgs e)
        {
            // Same guard as Edit: with nothing selected the click has no effect.
            if (_studyDescriptionsList.SelectedItems.Count > 0)
            {
                _studyDescriptionsList.SelectedItems[0].Remove();
            }
        }

        private void OnStudyDescriptionEdited(object sender, LabelEditEventArgs e)
        {
            // Blank or whitespace-only text counts as empty.
            if(string.IsNullOrWhiteSpace(e.Label))
            {
                // Empty string... delete the item
                _studyDescriptionsList.SelectedIndices.Clear(); // otherwise we would crash
                // e.Item is the index of the item being edited, so that item is removed and not
                // whatever happens to be selected.
                _studyDescriptionsList.Items.RemoveAt(e.Item);
                // Cancelling the edit stops the list view from applying the blank label to the
                // item that was just removed.
                e.CancelEdit = true;
            }
        }
    }
}
