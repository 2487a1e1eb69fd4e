/*
 * Edits, stores and looks up per-modality spine-labeling presets, and hosts a browser-based study
 * documents window. SpineLabelingOptionsForm reads
 * App.Instance.Preferences.General.SpineLabelingPrefs in OnLoad and shows each SpineLabelingOption
 * as a SpineLabelingOptionItem row. The form writes the list, check boxes, color and font back
 * only when it closes with OK. Two options count as duplicates when they have the same modality
 * and the same set of study descriptions; this test governs adding, editing and item equality.
 * SpineLabelingPreferences.GetSpineLabelingOption picks the stored option for a study by exact or
 * nearest description, or builds a default. StudyDocumentsForm is a child window whose URL setter
 * drives an embedded WebBrowser.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using Meltavex.Utilities;

using Meltavex.Dicom;
using Meltavex.Pacs.ComponentModel;
using Meltavex.Pacs.PacsViewer;

namespace Meltavex.Applications.PacsViewer
{
	public class SpineLabelingOptionsForm : Form
	{
	// Attributes
		private Form _parent;

		/// <summary>
		/// Working copies of the reference label color and font. The Color and Font buttons change
		/// them, and OnClosed persists them only on OK.
		/// </summary>
		private Color _spineLabelReferenceColor;
		private Font _spineLabelReferenceFont;

	// Components
		private IContainer components = null;
		/// <summary>
		/// Columns run modality, study descriptions, spine part, start label, direction, which
		/// matches the SubItems order built in SpineLabelingOptionItem.
		/// </summary>
		private ListView _spineLabelOptionsListView;
		private ColumnHeader studyDescriptionsColumnHeader;
		private ColumnHeader spinePartColumnHeader;
		private ColumnHeader startLabelColumnHeader;
		private ColumnHeader directionColumnHeader;
		private Button _cancelButton;
		private Button _okButton;
		private Button _editButton;
		private Button _addButton;
		private Button _removeButton;
		private Label _toolDefaultsLabel;
		private GroupBox _referencesGroupBox;
		private CheckBox _displayCoplanarMatchingCheckBox;
		private CheckBox _displayCoplanarMonMatchingSameSeriesCheckBox;
		private CheckBox _displayCoplanarNonMatchingDiffSeriesCheckBox;
		private Button _fontColorButton;
		private Button _fontButton;
		private ColumnHeader modalityHeader;
		private CheckBox _displaySpineLabelCrossReferencesCheckBox;

	// Constructors
		public SpineLabelingOptionsForm(Form parent)
		{
			InitializeComponent();
			_parent = parent;
		}

	// Methods
		#region Events

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			// Skipping this in the designer keeps App.Instance preferences from being read at
			// design time.
			if (DesignMode == false)
			{
				SpineLabelingPreferences spineLabelingPrefs = App.Instance.Preferences.General.SpineLabelingPrefs;

				// Add the spine options to the list view
				if (spineLabelingPrefs.SpineLabelingOptions != null)
				{
					foreach (SpineLabelingOption opt in spineLabelingPrefs.SpineLabelingOptions)
					{
						// Options whose modality is NumFields are never listed. Because OnClosed
						// rebuilds the stored array from the list, pressing OK drops them from the
						// preferences.
						if (opt.Modality != Modality.NumFields)
						{
							// Index -1 appends. Passing false means a stored duplicate is silently
							// folded into the first matching row.
							AddOption(opt, -1, false);
						}
					}
				}

				// Nothing is selected yet, so this disables both Remove and Edit.
				UpdateButtons();

				_displayCoplanarMatchingCheckBox.Checked = App.Instance.Preferences.General.SpineLabelingPrefs.DisplaySpineLabelReferencesCoplanarMatching;
				_displayCoplanarMonMatchingSameSeriesCheckBox.Checked = App.Instance.Preferences.General.SpineLabelingPrefs.DisplaySpineLabelReferencesCoplanarNonMatchingSameSeries;
				_displayCoplanarNonMatchingDiffSeriesCheckBox.Checked = App.Instance.Preferences.General.SpineLabelingPrefs.DisplaySpineLabelReferencesCoplanarNonMatchingDiffSeries;
				_displaySpineLabelCrossReferencesCheckBox.Checked = App.Instance.Preferences.General.DisplaySpineLabelCrossReferences;
				
				// The color is stored as a packed ARGB int and is turned back into one with ToArgb
				// in OnClosed.
				_spineLabelReferenceColor = Color.FromArgb(App.Instance.Preferences.General.SpineLabelingPrefs.SpineLabelReferenceColorARGB);

				// The font is rebuilt from six stored parts, and OnClosed writes back the same six
				// parts.
				_spineLabelReferenceFont = 
					new Font(
						App.Instance.Preferences.General.SpineLabelingPrefs.SpineLabelReferenceFontName,
						App.Instance.Preferences.General.SpineLabelingPrefs.SpineLabelReferenceFontSize,
						App.Instance.Preferences.General.SpineLabelingPrefs.SpineLabelReferenceFontStyle,
						App.Instance.Preferences.General.SpineLabelingPrefs.SpineLabelReferenceFontGraphicsUnit,
						App.Instance.Preferences.General.SpineLabelingPrefs.SpineLabelReferenceFontGdiCharSet,
						App.Instance.Preferences.General.SpineLabelingPrefs.SpineLabelReferenceFontGdiVerticalFont);
			}
		}
		protected override void OnClosed(EventArgs e)
		{
			base.OnClosed(e);

			// Any other result, such as Cancel or closing the window, discards every list and
			// control change.
			if (DialogResult == DialogResult.OK)
			{
				List<SpineLabelingOption> options = new List<SpineLabelingOption>(4);
				
				// List order becomes the stored order. This matters because GetSpineLabelingOption
				// keeps the earlier option when two options tie.
				foreach (SpineLabelingOptionItem item in _spineLabelOptionsListView.Items)
				{
					options.Add(item.Data);
				}

				App.Instance.Preferences.General.SpineLabelingPrefs.SpineLabelingOptions = options.ToArray();

				App.Instance.Preferences.General.SpineLabelingPrefs.DisplaySpineLabelReferencesCoplanarMatching = _displayCoplanarMatchingCheckBox.Checked;
				App.Instance.Preferences.General.SpineLabelingPrefs.DisplaySpineLabelReferencesCoplanarNonMatchingSameSeries = _displayCoplanarMonMatchingSameSeriesCheckBox.Checked;
				App.Instance.Preferences.General.SpineLabelingPrefs.DisplaySpineLabelReferencesCoplanarNonMatchingDiffSeries = _displayCoplanarNonMatchingDiffSeriesCheckBox.Checked;
				App.Instance.Preferences.General.DisplaySpineLabelCrossReferences = _displaySpineLabelCrossReferencesCheckBox.Checked;

				App.Instance.Preferences.General.SpineLabelingPrefs.SpineLabelReferenceColorARGB = _spineLabelReferenceColor.ToArgb();
				App.Instance.Preferences.General.SpineLabelingPrefs.SpineLabelReferenceFontName = _spineLabelReferenceFont.Name;
				App.Instance.Preferences.General.SpineLabelingPrefs.SpineLabelReferenceFontSize = _spineLabelReferenceFont.Size;
				App.Instance.Preferences.General.SpineLabelingPrefs.SpineLabelReferenceFontStyle = _spineLabelReferenceFont.Style;
				App.Instance.Preferences.General.SpineLabelingPrefs.SpineLabelReferenceFontGraphicsUnit = _spineLabelReferenceFont.Unit;
				App.Instance.Preferences.General.SpineLabelingPrefs.SpineLabelReferenceFontGdiCharSet = _spineLabelReferenceFont.GdiCharSet;
				App.Instance.Preferences.General.SpineLabelingPrefs.SpineLabelReferenceFontGdiVerticalFont = _spineLabelReferenceFont.GdiVerticalFont;
			}
		}

		#endregion

		protected void UpdateButtons()
		{
			// Remove works on a multi-selection, but Edit needs exactly one selected row.
			_removeButton.Enabled = _spineLabelOptionsListView.SelectedItems.Count > 0;
			_editButton.Enabled = _spineLabelOptionsListView.SelectedItems.Count == 1;

		}

		/// <summary>
		/// Returns the new row, or the existing row that already has the same modality and
		/// descriptions. In the second case nothing is inserted, and a warning is shown if
		/// showDuplicateMessage is set.
		/// </summary>
		private SpineLabelingOptionItem AddOption(SpineLabelingOption option, int insertAtIdx, bool showDuplicateMessage)
		{
			SpineLabelingOptionItem newItem = FindMatchingOptionFromList(option);

			if (newItem == null)
			{
				if (insertAtIdx < 0)
				{
					newItem = _spineLabelOptionsListView.Items.Add(new SpineLabelingOptionItem(option)) as SpineLabelingOptionItem;
				}
				else
				{
					// Clamping to Count lets an index past the end append. For example, with 3
					// rows and insertAtIdx 5, the row is inserted at 3.
					newItem = _spineLabelOptionsListView.Items.Insert(Math.Min(insertAtIdx, _spineLabelOptionsListView.Items.Count), new SpineLabelingOptionItem(option)) as SpineLabelingOptionItem;
				}
			}
			else if (showDuplicateMessage == true)
			{
				MessageBox.Show(Strings.R_SpineLabelingOptionsForm0002, Strings.R_SpineLabelingOptionsForm0003, MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}

			return newItem;
		}

		/// <summary>
		/// Linear scan that returns the first row whose option has the same modality and
		/// description set, regardless of description order.
		/// </summary>
		private SpineLabelingOptionItem FindMatchingOptionFromList(SpineLabelingOption option)
		{
			foreach (SpineLabelingOptionItem item in _spineLabelOptionsListView.Items)
			{
				if (SpineLabelingOption.HasSameModalityAndDescriptions(item.Data, option))
					return item;
			}

			return null;
		}

		#region Events

		private void _spineLabelOptionsListView_SelectedIndexChanged(object sender, EventArgs e)
		{
			UpdateButtons();
		}

		private void _addButton_Click(object sender, EventArgs e)
		{
			SpineLabelingOptionsAddForm form = new SpineLabelingOptionsAddForm();
			if (form.ShowDialog(this) == DialogResult.OK)
			{
				// If the option is a duplicate, the existing matching row is returned, so that row
				// gets selected and scrolled into view.
				SpineLabelingOptionItem item = AddOption(form.Option, -1, true);

				if (item != null)
				{
					_spineLabelOptionsListView.SelectedIndices.Clear();
					_spineLabelOptionsListView.SelectedIndices.Add(_spineLabelOptionsListView.Items.IndexOf(item));

					// TopItem scrolls the list so the chosen row is visible.
					_spineLabelOptionsListView.TopItem = item;
					_spineLabelOptionsListView.Select();
				}
			}
		}

		private void _editButton_Click(object sender, EventArgs e)
		{
			if (_spineLabelOptionsListView.SelectedItems.Count == 1)
			{
				// The edited option is put back at this position so the row keeps its place.
				int insertIndex = _spineLabelOptionsListView.SelectedIndices[0];

				SpineLabelingOptionItem itemToEdit = _spineLabelOptionsListView.SelectedItems[0] as SpineLabelingOptionItem;
				// The dialog works on a clone with its own description list, so cancelling the
				// dialog leaves the row's data unchanged.
				SpineLabelingOptionsAddForm form = new SpineLabelingOptionsAddForm(itemToEdit.Data.Clone() as SpineLabelingOption);
				if (form.ShowDialog(this) == DialogResult.OK)
				{
					// The old row is removed first so the duplicate check does not match the
					// edited option against its own unchanged row.
					_spineLabelOptionsListView.Items.Remove(itemToEdit);
					SpineLabelingOptionItem item = AddOption(form.Option, insertIndex, true);
					if (item == null)
						item = AddOption(itemToEdit.Data, insertIndex, false);

					if (item != null)
					{
						_spineLabelOptionsListView.SelectedIndices.Clear();
						_spineLabelOptionsListView.SelectedIndices.Add(_spineLabelOptionsListView.Items.IndexOf(item));
						_spineLabelOptionsListView.Select();
					}
				}
			}
		}

		private void _removeButton_Click(object sender, EventArgs e)
		{
			if (_spineLabelOptionsListView.SelectedItems.Count > 0)
			{
				// The first selected index is used to reselect a row afterwards. For example, with
				// 5 rows and rows 3 and 4 removed, 3 rows remain and Math.Min(3, 2) selects row 2.
				int insertIndex = _spineLabelOptionsListView.SelectedIndices[0];

				SpineLabelingOptionItem[] itemsToRemove = new SpineLabelingOptionItem[_spineLabelOptionsListView.SelectedItems.Count];
				// The selection is copied to an array first, because removing items changes
				// SelectedItems while it is being enumerated.
				_spineLabelOptionsListView.SelectedItems.CopyTo(itemsToRemove, 0);
				foreach (SpineLabelingOptionItem item in itemsToRemove)
				{
					_spineLabelOptionsListView.Items.Remove(item);
				}

				insertIndex = Math.Min(insertIndex, _spineLabelOptionsListView.Items.Count - 1);

				// An emptied list gives -1, so nothing is reselected.
				if (insertIndex > -1)
				{
					_spineLabelOptionsListView.SelectedIndices.Clear();
					_spineLabelOptionsListView.SelectedIndices.Add(insertIndex);
					_spineLabelOptionsListView.Select();
				}
			}
		}

		private void _fontButton_Click(object sender, EventArgs e)
		{
			FontDialog dlg = new FontDialog();
			dlg.Font = _spineLabelReferenceFont;
			dlg.ShowDialog(this);
			// The font is read back from the dialog. Only OnClosed with OK persists it.
			_spineLabelReferenceFont = dlg.Font;
		}

		private void _fontColorButton_Click(object sender, EventArgs e)
		{
			ColorDialog dlg = new ColorDialog();
			dlg.Color = _spineLabelReferenceColor;
			dlg.ShowDialog(this);
			// As with the font, the chosen color lasts only until the form closes unless OK is
			// pressed.
			_spineLabelReferenceColor = dlg.Color;
		}

		#endregion

		#region Dispose and InitializeComponent

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}
		/// <summary>
		/// Layout and text come from the form's resources. ItemActivate is also wired to
		/// _editButton_Click, so activating a row opens the edit dialog. The OK and Cancel buttons
		/// set DialogResult, which OnClosed checks.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SpineLabelingOptionsForm));
			this._spineLabelOptionsListView = new System.Windows.Forms.ListView();
			this.modalityHeader = ((System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader()));
			this.studyDescriptionsColumnHeader = ((System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader()));
			this.spinePartColumnHeader = ((System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader()));
			this.startLabelColumnHeader = ((System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader()));
			this.directionColumnHeader = ((System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader()));
			this._cancelButton = new System.Windows.Forms.Button();
			this._okButton = new System.Windows.Forms.Button();
			this._editButton = new System.Windows.Forms.Button();
			this._addButton = new System.Windows.Forms.Button();
			this._removeButton = new System.Windows.Forms.Button();
			this._toolDefaultsLabel = new System.Windows.Forms.Label();
			this._referencesGroupBox = new System.Windows.Forms.GroupBox();
			this._fontColorButton = new System.Windows.Forms.Button();
			this._fontButton = new System.Windows.Forms.Button();
			this._displayCoplanarNonMatchingDiffSeriesCheckBox = new System.Windows.Forms.CheckBox();
			this._displayCoplanarMonMatchingSameSeriesCheckBox = new System.Windows.Forms.CheckBox();
			this._displayCoplanarMatchingCheckBox = new System.Windows.Forms.CheckBox();
			this._displaySpineLabelCrossReferencesCheckBox = new System.Windows.Forms.CheckBox();
			this._referencesGroupBox.SuspendLayout();
			this.SuspendLayout();
			// 
			// _spineLabelOptionsListView
			// 
			this._spineLabelOptionsListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.modalityHeader,
            this.studyDescriptionsColumnHeader,
            this.spinePartColumnHeader,
            this.startLabelColumnHeader,
            this.directionColumnHeader});
			this._spineLabelOptionsListView.FullRowSelect = true;
			this._spineLabelOptionsListView.HideSelection = false;
			resources.ApplyResources(this._spineLabelOptionsListView, "_spineLabelOptionsListView");
			this._spineLabelOptionsListView.Name = "_spineLabelOptionsListView";
			this._spineLabelOptionsListView.UseCompatibleStateImageBehavior = false;
			this._spineLabelOptionsListView.View = System.Windows.Forms.View.Details;
			this._spineLabelOptionsListView.ItemActivate += new System.EventHandler(this._editButton_Click);
			this._spineLabelOptionsListView.SelectedIndexChanged += new System.EventHandler(this._spineLabelOptionsListView_SelectedIndexChanged);
			// 
			// modalityHeader
			// 
			resources.ApplyResources(this.modalityHeader, "modalityHeader");
			// 
			// studyDescriptionsColumnHeader
			// 
			resources.ApplyResources(this.studyDescriptionsColumnHeader, "studyDescriptionsColumnHeader");
			// 
			// spinePartColumnHeader
			// 
			resources.ApplyResources(this.spinePartColumnHeader, "spinePartColumnHeader");
			// 
			// startLabelColumnHeader
			// 
			resources.ApplyResources(this.startLabelColumnHeader, "startLabelColumnHeader");
			// 
			// directionColumnHeader
			// 
			resources.ApplyResources(this.directionColumnHeader, "directionColumnHeader");
			// 
			// _cancelButton
			// 
			resources.ApplyResources(this._cancelButton, "_cancelButton");
			this._cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this._cancelButton.Name = "_cancelButton";
			this._cancelButton.UseVisualStyleBackColor = true;
			// 
			// _okButton
			// 
			resources.ApplyResources(this._okButton, "_okButton");
			this._okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this._okButton.Name = "_okButton";
			this._okButton.UseVisualStyleBackColor = true;
			// 
			// _editButton
			// 
			resources.ApplyResources(this._editButton, "_editButton");
			this._editButton.Name = "_editButton";
			this._editButton.UseVisualStyleBackColor = true;
			this._editButton.Click += new System.EventHandler(this._editButton_Click);
			// 
			// _addButton
			// 
			resources.ApplyResources(this._addButton, "_addButton");
			this._addButton.Name = "_addButton";
			this._addButton.UseVisualStyleBackColor = true;
			this._addButton.Click += new System.EventHandler(this._addButton_Click);
			// 
			// _removeButton
			// 
			resources.ApplyResources(this._removeButton, "_removeButton");
			this._removeButton.Name = "_removeButton";
			this._removeButton.UseVisualStyleBackColor = true;
			this._removeButton.Click += new System.EventHandler(this._removeButton_Click);
			// 
			// _toolDefaultsLabel
			// 
			resources.ApplyResources(this._toolDefaultsLabel, "_toolDefaultsLabel");
			this._toolDefaultsLabel.Name = "_toolDefaultsLabel";
			// 
			// _referencesGroupBox
			// 
			this._referencesGroupBox.Controls.Add(this._displaySpineLabelCrossReferencesCheckBox);
			this._referencesGroupBox.Controls.Add(this._fontColorButton);
			this._referencesGroupBox.Controls.Add(this._fontButton);
			this._referencesGroupBox.Controls.Add(this._displayCoplanarNonMatchingDiffSeriesCheckBox);
			this._referencesGroupBox.Controls.Add(this._displayCoplanarMonMatchingSameSeriesCheckBox);
			this._referencesGroupBox.Controls.Add(this._displayCoplanarMatchingCheckBox);
			resources.ApplyResources(this._referencesGroupBox, "_referencesGroupBox");
			this._referencesGroupBox.Name = "_referencesGroupBox";
			this._referencesGroupBox.TabStop = false;
			// 
			// _fontColorButton
			// 
			resources.ApplyResources(this._fontColorButton, "_fontColorButton");
			this._fontColorButton.Name = "_fontColorButton";
			this._fontColorButton.UseVisualStyleBackColor = true;
			this._fontColorButton.Click += new System.EventHandler(this._fontColorButton_Click);
			// 
			// _fontButton
			// 
			resources.ApplyResources(this._fontButton, "_fontButton");
			this._fontButton.Name = "_fontButton";
			this._fontButton.UseVisualStyleBackColor = true;
			this._fontButton.Click += new System.EventHandler(this._fontButton_Click);
			// 
			// _displayCoplanarNonMatchingDiffSeriesCheckBox
			// 
			resources.ApplyResources(this._displayCoplanarNonMatchingDiffSeriesCheckBox, "_displayCoplanarNonMatchingDiffSeriesCheckBox");
			this._displayCoplanarNonMatchingDiffSeriesCheckBox.Name = "_displayCoplanarNonMatchingDiffSeriesCheckBox";
			this._displayCoplanarNonMatchingDiffSeriesCheckBox.UseVisualStyleBackColor = true;
			// 
			// _displayCoplanarMonMatchingSameSeriesCheckBox
			// 
			resources.ApplyResources(this._displayCoplanarMonMatchingSameSeriesCheckBox, "_displayCoplanarMonMatchingSameSeriesCheckBox");
			this._displayCoplanarMonMatchingSameSeriesCheckBox.Name = "_displayCoplanarMonMatchingSameSeriesCheckBox";
			this._displayCoplanarMonMatchingSameSeriesCheckBox.UseVisualStyleBackColor = true;
			// 
			// _displayCoplanarMatchingCheckBox
			// 
			resources.ApplyResources(this._displayCoplanarMatchingCheckBox, "_displayCoplanarMatchingCheckBox");
			this._displayCoplanarMatchingCheckBox.Name = "_displayCoplanarMatchingCheckBox";
			this._displayCoplanarMatchingCheckBox.UseVisualStyleBackColor = true;
			// 
			// _displaySpineLabelCrossReferencesCheckBox
			// 
			resources.ApplyResources(this._displaySpineLabelCrossReferencesCheckBox, "_displaySpineLabelCrossReferencesCheckBox");
			this._displaySpineLabelCrossReferencesCheckBox.Name = "_displaySpineLabelCrossReferencesCheckBox";
			this._displaySpineLabelCrossReferencesCheckBox.UseVisualStyleBackColor = true;
			// 
			// SpineLabelingOptionsForm
			// 
			this.AcceptButton = this._okButton;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.CancelButton = this._cancelButton;
			this.Controls.Add(this._referencesGroupBox);
			this.Controls.Add(this._toolDefaultsLabel);
			this.Controls.Add(this._removeButton);
			this.Controls.Add(this._addButton);
			this.Controls.Add(this._editButton);
			this.Controls.Add(this._okButton);
			this.Controls.Add(this._cancelButton);
			this.Controls.Add(this._spineLabelOptionsListView);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "SpineLabelingOptionsForm";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this._referencesGroupBox.ResumeLayout(false);
			this._referencesGroupBox.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion
	}

	/// <summary>
	/// List row that carries its SpineLabelingOption in Data and shows its fields as five
	/// sub-items.
	/// </summary>
	public class SpineLabelingOptionItem : ListViewItem
	{
        #region Cons
        
		/// <summary>
		/// A null option is replaced by a default one, so the sub-item text and Data are never
		/// built from null.
		/// </summary>
		public SpineLabelingOptionItem(SpineLabelingOption spineLabelingOption)
		{
			_spineLabelingOption = spineLabelingOption;

			if (_spineLabelingOption == null)
				_spineLabelingOption = new SpineLabelingOption();

			// The sub-items are cleared and rebuilt at indices 0 to 4 so they line up with the
			// form's five columns.
			SubItems.Clear();

			SubItems.Insert(0, new ListViewItem.ListViewSubItem(this, _spineLabelingOption.Modality.ToString()));
			SubItems.Insert(1, new ListViewItem.ListViewSubItem(this, _spineLabelingOption.CommaSeparatedStudyDescriptions));
			SubItems.Insert(2, new ListViewItem.ListViewSubItem(this, EnumRes.GetEnumLocaleName<SpineLabelOptionSpinePartType>(_spineLabelingOption.SpinePart)));
			SubItems.Insert(3, new ListViewItem.ListViewSubItem(this, EnumRes.GetEnumLocaleName<SpineLabelOptionStartLabelType>(_spineLabelingOption.StartLabel)));
			SubItems.Insert(4, new ListViewItem.ListViewSubItem(this, EnumRes.GetEnumLocaleName<SpineLabelOptionDirectionType>(_spineLabelingOption.Direction)));
		}

		#endregion

		#region Properties

		public SpineLabelingOption Data
		{
			get { return _spineLabelingOption; }
			set { _spineLabelingOption = value; }
		}

		#endregion

		#region Methods

		/// <summary>
		/// Two rows are equal when their options have the same modality and description set.
		/// Comparison with any other object falls back to ListViewItem equality.
		/// </summary>
		public override bool Equals(object obj)
		{
			SpineLabelingOptionItem other = obj as SpineLabelingOptionItem;

			if (other != null)
				return SpineLabelingOption.HasSameModalityAndDescriptions(other.Data, this.Data);
			else
				return base.Equals(obj);
		}

		/// <summary>
		/// The hash uses only the joined description text and ignores modality.
		/// </summary>
		public override int GetHashCode()
		{
			if (Data.CommaSeparatedStudyDescriptions == null)
				return "".GetHashCode();

			return Data.CommaSeparatedStudyDescriptions.GetHashCode();
		}

		#endregion

		#region Attributes

		private SpineLabelingOption _spineLabelingOption;

		#endregion
	}

    public class SpineLabelingOption : ICloneable
    {
        #region Cons

        /// <summary>
        /// An empty description list lets CommaSeparatedStudyDescriptions and the matching code
        /// iterate without a null check.
        /// </summary>
        public SpineLabelingOption()
        {
            StudyDescriptions = new List<string>();
        }

		public SpineLabelingOption(List<string> studyDescriptions, SpineLabelOptionSpinePartType spinePart, SpineLabelOptionStartLabelType startLabel, SpineLabelOptionDirectionType direction, Modality modality)
		{
			// The caller's list is copied, so later changes to it do not affect this option.
			StudyDescriptions = new List<string>(studyDescriptions);
			SpinePart = spinePart;
			StartLabel = startLabel;
			Direction = direction;
			Modality = modality;
		}

        #endregion

        #region Properties

        public List<string> StudyDescriptions { get; set; }

        public SpineLabelOptionSpinePartType SpinePart { get; set; }

        public SpineLabelOptionStartLabelType StartLabel { get; set; }
		
		public SpineLabelOptionDirectionType Direction { get; set; }

		public Modality Modality { get; set; }

		/// <summary>
		/// Joins the descriptions in list order. For example, ["Lumbar", "L-Spine"] becomes
		/// "Lumbar,L-Spine", and an empty list becomes "".
		/// </summary>
		public string CommaSeparatedStudyDescriptions
		{
			get
			{
				System.Text.StringBuilder descriptions = new System.Text.StringBuilder();

				foreach (string description in StudyDescriptions)
				{
					if (descriptions.Length > 0)
					{
						descriptions.Append(",");
					}
					descriptions.Append(description);
				}

				return descriptions.ToString();
			}
		}

        #endregion

        #region Methods

		public SpineLabelingOption Clone()
		{
			// The constructor copies the description list, so changes to the clone's descriptions
			// do not reach the original.
			return new SpineLabelingOption(StudyDescriptions, SpinePart, StartLabel, Direction, Modality);
		}

		object ICloneable.Clone()
		{
			return Clone();
		}

		/// <summary>
		/// Order-insensitive comparison. Modality and description count must be equal, and every
		/// description in option1 must appear in option2 using case-sensitive List.Contains. For
		/// example, ["A","B"] and ["B","A"] match.
		/// </summary>
		internal static bool HasSameModalityAndDescriptions(SpineLabelingOption option1, SpineLabelingOption option2)
		{
			if (option1.Modality != option2.Modality ||
				option1.StudyDescriptions.Count != option2.StudyDescriptions.Count)
			{
				return false;
			}

			foreach (string description in option1.StudyDescriptions)
			{
				if (!option2.StudyDescriptions.Contains(description))
				{
					return false;
				}
			}

			return true;
		}

        #endregion
    }

	public class SpineLabelingPreferences : Meltavex.Applications.PacsViewer.AppCore.Options.PreferencesBase
    {
		/// <summary>
		/// By default only coplanar matching references are shown.
		/// </summary>
		public bool DisplaySpineLabelReferencesCoplanarMatching = true;
        public bool DisplaySpineLabelReferencesCoplanarNonMatchingSameSeries;
        public bool DisplaySpineLabelReferencesCoplanarNonMatchingDiffSeries;

        /// <summary>
        /// The default reference color is cyan, packed as ARGB.
        /// </summary>
        public int SpineLabelReferenceColorARGB = Color.Cyan.ToArgb();

        public string SpineLabelReferenceFontName = "Arial";
        public float SpineLabelReferenceFontSize = 8f;
        public FontStyle SpineLabelReferenceFontStyle = FontStyle.Regular;
        public GraphicsUnit SpineLabelReferenceFontGraphicsUnit = GraphicsUnit.Point;
        public byte SpineLabelReferenceFontGdiCharSet = 1;
        public bool SpineLabelReferenceFontGdiVerticalFont;


        /// <summary>
        /// Null when no options are stored. Both the form and GetSpineLabelingOption check for null
        /// before reading it.
        /// </summary>
        public SpineLabelingOption[] SpineLabelingOptions;

        /// <summary>
        /// Keeps only options whose Modality.ToString() equals the modality string exactly. A
        /// case-insensitive exact description match returns at once. Otherwise the option with the
        /// smallest StringHelper.StringDifference wins.
        /// </summary>
        public static SpineLabelingOption GetSpineLabelingOption(string studyDescription, string modality)
        {
            SpineLabelingOption option = null;

			List<SpineLabelingOption> options = new List<SpineLabelingOption>();
			if (App.Instance.Preferences.General.SpineLabelingPrefs.SpineLabelingOptions != null)
			{
				options.AddRange(App.Instance.Preferences.General.SpineLabelingPrefs.SpineLabelingOptions);
			}

			options = options.FindAll(delegate(SpineLabelingOption o) { return o.Modality.ToString() == modality; });

			// The strict less-than test below means that when two options tie, the earlier one in
			// the stored order wins.
			int minDiffValue = Int32.MaxValue;
            foreach (SpineLabelingOption opt in options)
            {
				// Go through each study description entry

                if (opt.StudyDescriptions.Count == 0)
                {
					// If there are no entries, then match

                    int diff = StringHelper.StringDifference("", studyDescription);
                    // An option with no descriptions is scored against the empty string, so it can
                    // still win as a catch-all.
                    if (diff < minDiffValue)
                    {
                        option = opt;
                        minDiffValue = diff;
                    }
                }
                else
                {
                    foreach (string descr in opt.StudyDescriptions)
                    {
						// Otherwise, go through each description and match

                        if (String.Equals(descr, studyDescription, StringComparison.CurrentCultureIgnoreCase))
						{
							// return on an exact match
                            return opt;
						}

						int diff = StringHelper.StringDifference(descr, studyDescription);
						if (diff < minDiffValue)
						{
							option = opt;
							minDiffValue = diff;
						}
                    }
                }
            }

			// Reached when no stored option has this modality. A default option is built with a
			// single default description, VertebralBody, C2 and SuperiorToInferior.
			if (option == null)
			{
				Modality modalityEnum;

				// An unparseable modality becomes NumFields, and OnLoad hides options with that
				// modality from the list.
				if (!Enum.TryParse<Modality>(modality, true, out modalityEnum))
				{
					// If this didn't parse the modality, it was set manually
					modalityEnum = Modality.NumFields;
				}

				return new SpineLabelingOption(
					new List<string>() { Strings.R_SpineLabelingOptionsForm0001 },
					SpineLabelOptionSpinePartType.VertebralBody,
					SpineLabelOptionStartLabelType.C2,
					SpineLabelOptionDirectionType.SuperiorToInferior,
					modalityEnum);
			}

            // A clone is returned, so callers can change the result without altering the stored
            // preferences.
            return option.Clone();
        }
	}

	/// <summary>
	/// Child viewer window that shows study documents in an embedded WebBrowser.
	/// </summary>
	public class StudyDocumentsForm : ViewerChildWindow
	{
		// Attributes
		private WebBrowser webBrowser;

	// Components
		#region Components

		private System.ComponentModel.Container components = null;

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(StudyDocumentsForm));
            this.webBrowser = new System.Windows.Forms.WebBrowser();
            this.SuspendLayout();
            // 
            // webBrowser
            // 
            resources.ApplyResources(this.webBrowser, "webBrowser");
            this.webBrowser.MinimumSize = new System.Drawing.Size(20, 20);
            this.webBrowser.Name = "webBrowser";
            // 
            // StudyDocumentsForm
            // 
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.webBrowser);
            this.Name = "StudyDocumentsForm";
            this.ResumeLayout(false);

        }

        #endregion

        #region Constructors

		public StudyDocumentsForm(Form parent, Meltavex.Applications.PacsViewer.AppCore.Options.IDialogPreferenceProvider prefProvider) : base(parent, prefProvider)
		{
			InitializeComponent();

			this.SaveSize = true;
			this.SaveLocation = true;

			// NOTE: The following code is required to support dynamic resizing
			//       and font scaling for this form.  Use the same DPI when
			//       designing the form for proper results.
			if (!DesignMode)
			{
				// Adjust for different fonts or DPI setting
				SizeF newDimensions         = this.AutoScaleDimensions;
				// Scales the form when the current auto-scale dimensions differ from the stored
				// base size. For example, a base width of 5 and a current width of 6 scale by 1.2,
				// and the current size becomes the new base.
				if (newDimensions.Width     != this.AutoScaleBaseSize.Width) 
				{
					// Calculate the relative scalings
					SizeF newSizeRelation = new SizeF( newDimensions.Width / this.AutoScaleBaseSize.Width, 
						newDimensions.Height / this.AutoScaleBaseSize.Height);
					this.Scale(newSizeRelation);
					// Save new dimensions as new base size.
					this.AutoScaleBaseSize = newDimensions.ToSize();
				}
			}

			// Script errors in loaded pages are suppressed instead of being shown as dialogs.
			webBrowser.ScriptErrorsSuppressed = true;
		}

		public string URL
		{
			set
			{
				// Write-only property. Each assignment starts a new navigation.
				webBrowser.Navigate(value);
			}
		}

		#endregion
	}
}
