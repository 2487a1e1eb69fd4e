using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Meltavex.Applications.PacsViewer.DicomViewer;
using Meltavex.Libraries;
using Meltavex.Libraries.WindowsControls;
using Meltavex.Pacs.DicomViewer.Interfaces;
using Meltavex.Pacs.Documents;
using Meltavex.Pacs.PacsViewer;

namespace Meltavex.Applications.PacsViewer.Dialogs
{
    /// <summary>
    /// Provides a simple dialog to choose a set of series.
    /// </summary>
    public class DisplaySetSelectorDialog : Form
    {
        /// <summary>
        /// Creates a new DisplaySetSelectorDialog.
        /// </summary>
        /// <param name="study">The study from which the display sets come.</param>
        /// <param name="openStudiesManager">The open study manager. This is used in determining whether or not
        /// series from other open studies should be shown as well.</param>
        internal DisplaySetSelectorDialog(StudyDocumentViewModel study, IOpenStudiesManager openStudiesManager)
        {
            _study = study;
            _openStudiesManager = openStudiesManager;
            // Zero means no limit for either bound; the caller sets the real limits after
            // construction.
            MaxSelections = 0;
            MinSelections = 0;
            InitializeComponent();

            // The saved preference is applied before the handler is attached, so restoring it does
            // not write it back or rebuild the list a second time.
            _chkShowAllOpenSeriesForPatient.Checked = App.Instance.Preferences.General.ShowAllOpenSeriesForPatientDuringImageFusionSeriesSelection;
            _chkShowAllOpenSeriesForPatient.CheckedChanged += OnShowAllOpenSeriesForPatientCheckedChanged;

            // The list is filled before the columns exist; the items' subitems still line up with
            // the columns added below.
            UpdateSeriesList();

            // add columns
            _displaySetListView.Columns.Add(Strings.R_SeriesListControl0003, 80, HorizontalAlignment.Left);
            // Column order must match the FieldName indices that DisplaySetDocumentItem uses for
            // its subitems.
            _displaySetListView.Columns.Add(Strings.R_SeriesListControl0004, 80, HorizontalAlignment.Left);
            _displaySetListView.Columns.Add(Strings.R_SeriesListControl0005, 80, HorizontalAlignment.Left);
            _displaySetListView.Columns.Add(Strings.R_SeriesListControl0006, 80, HorizontalAlignment.Left);
            _displaySetListView.Columns.Add(Strings.R_SeriesListControl0007, 80, HorizontalAlignment.Left);
            _displaySetListView.Columns.Add(Strings.R_SeriesListControl0009, 80, HorizontalAlignment.Left);
             
            // Items are sorted by parent study text plus series number, in ascending order.
            _displaySetListView.ListViewItemSorter = new DisplaySetDocumentItem.Comparer(DisplaySetDocumentItem.FieldName.SeriesID, true);
        }

        /// <summary>
        /// A selector of the chosen DisplaySetDocuments to display.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public DisplaySetDocumentViewModel[] SelectedDisplaySetDocuments
        {
            get
            {
                // Items are returned in ListView order, so the result reflects the current sort
                // rather than the order in which items were checked.
                DisplaySetDocumentViewModel[] checkedDisplaySetDocuments = new DisplaySetDocumentViewModel[_displaySetListView.CheckedItems.Count];
                
                int count = 0;

                foreach (DisplaySetDocumentItem item in _displaySetListView.CheckedItems)
                {
                    checkedDisplaySetDocuments[count++] = item.Data;
                }

                return checkedDisplaySetDocuments;
            }
            set
            {
                // A null or empty value leaves every check state unchanged, so it cannot be used
                // to clear the selection.
                if (value != null && value.Length > 0)
                {
                    for (int i = 0; i < _displaySetListView.Items.Count; i++)
                    {
                        DisplaySetDocumentItem item = _displaySetListView.Items[i] as DisplaySetDocumentItem;
                        if (item != null)
                        {
                            // Matching is by InstanceUID, so a document from another list that
                            // represents the same series is still found.
                            if (Array.Exists(value, doc => doc.InstanceUID == item.Data.InstanceUID))
                            {
                                // Each change raises ItemChecked, so MaxSelections is enforced
                                // here too, and items later in the list are dropped once the limit
                                // is reached.
                                item.Checked = true;
                            }
                            else
                            {
                                item.Checked = false;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// A collection of DisplaySetDocuments which should be shown in the dialog
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        IEnumerable<DisplaySetDocumentViewModel> DisplaySetDocuments
        {
            get
            {
                return _displaySetDocuments;
            }
            set
            {
                _displaySetDocuments = value;
                // Replacing the source rebuilds every item, which discards any existing check
                // state; callers reapply the selection afterwards.
                PopulateListView();
            }
        }

        /// <summary>
        /// The maximum number of selections that the user may make. This value is ignored if negative or zero.
        /// </summary>
        public int MaxSelections { get; set; }

        /// <summary>
        /// The minimum number of selections that the user must make. This value is ignored if negative or zero.
        /// </summary>
        public int MinSelections { get; set; }

        /// <summary>
        /// Text that is shown to the user explaining what should be done with the selections that are made.
        /// </summary>
        public string SelectionLabel
        {
            get
            {
                return _selectionLabel.Text;
            }
            set
            {
                _selectionLabel.Text = value;
            }
        }

        /// <summary>
        /// Sets the location of this control to be the center of a control specified.  Places it entirely within
        /// one of the available screens so that it cannot cross more than one
        /// </summary>
        /// <param name="parent">The control on which this dialog is centered.</param>
        public void SetLocationFromParent(Control parent)
        {
            // Centers the dialog over the parent. For example, a parent at (100,100) sized 800x600
            // and a dialog sized 400x300 give (300,250).
            Location = new Point(parent.Location.X + parent.Width / 2 - this.Width / 2,
                                    parent.Location.Y + parent.Height / 2 - this.Height / 2);

            Screen screenFound = null;
            bool fitsOnScreen = false;
            foreach (Screen screen in Screen.AllScreens)
            {
                // A screen whose working area contains both the top-left and bottom-right corners
                // holds the whole dialog, so the centered position is kept.
                if (screen.WorkingArea.Contains(Location) &&
                        screen.WorkingArea.Contains(new Point(Location.X + Width, Location.Y + Height)))
                {
                    fitsOnScreen = true;
                    break;
                }
                else if (screenFound == null ||
                         screen.WorkingArea.Contains(new Point(Location.X + Width / 2, Location.Y + Height / 2)))
                {
                    screenFound = screen;
                }
            }

            if (!fitsOnScreen && screenFound != null)
            {
                Point newLocation = new Point(Location.X, Location.Y);
                // Shifts the dialog inward on each axis only as far as needed; a dialog larger
                // than the working area is aligned to the left or top edge.
                if (newLocation.X < screenFound.WorkingArea.Left)
                {
                    newLocation.X += screenFound.WorkingArea.Left - newLocation.X;
                }
                else if (newLocation.X + Width > screenFound.WorkingArea.Right)
                {
                    newLocation.X -= (newLocation.X + Width) - screenFound.WorkingArea.Right;
                }

                if (newLocation.Y < screenFound.WorkingArea.Top)
                {
                    newLocation.Y += screenFound.WorkingArea.Top - newLocation.Y;
                }
                else if (newLocation.Y + Height > screenFound.WorkingArea.Bottom)
                {
                    newLocation.Y -= (newLocation.Y + Height) - screenFound.WorkingArea.Bottom;
                }

                Location = newLocation;
            }
        }

        /// <summary>
        /// Populates the list of series in the ListView.
        /// </summary>
        private void PopulateListView()
        {
            // BeginUpdate suppresses repainting while the items are rebuilt.
            _displaySetListView.BeginUpdate();
            _displaySetListView.Items.Clear();

            if (_displaySetDocuments != null)
            {
                foreach (DisplaySetDocumentViewModel displaySetDocument in _displaySetDocuments)
                {
                    _displaySetListView.Items.Add(new DisplaySetDocumentItem(displaySetDocument));
                }
            }
            _displaySetListView.EndUpdate();
        }

        /// <summary>
        /// Updates the list of possible series to be shown and updates the display of the series.
        /// </summary>
        private void UpdateSeriesList()
        {
            #region Update _displaySetDocuments

            IList<DisplaySetDocumentViewModel> displayableDisplaySetDocuments = new List<DisplaySetDocumentViewModel>();
            IList<DisplaySetDocumentViewModel> originalSelectedDisplaySetDocuments = null;
            // The getter never returns null, so this branch always runs; an empty selection
            // becomes an empty list.
            if (SelectedDisplaySetDocuments != null)
            {
                originalSelectedDisplaySetDocuments = new List<DisplaySetDocumentViewModel>(SelectedDisplaySetDocuments);
            }

            foreach (DisplaySetDocumentViewModel displaySetDocument in _study.Series)
            {
                displayableDisplaySetDocuments.Add(displaySetDocument);
            }

            // If the option is set, add each series from the patient's other open studies.
            if (_openStudiesManager != null && _chkShowAllOpenSeriesForPatient.Checked)
            {
                foreach (StudyDocumentViewModel studyDocumentModel in _openStudiesManager.Studies)
                {
                    // Other open studies are included only for the same patient, compared with ==;
                    // the current study is skipped by reference so its series are not added twice.
                    if (!ReferenceEquals(studyDocumentModel, _study) &&
                            studyDocumentModel.Model.DocumentData.Patient == _study.Model.DocumentData.Patient)
                    {
                        foreach (DisplaySetDocumentViewModel displaySetDocument in studyDocumentModel.Series)
                        {
                            displayableDisplaySetDocuments.Add(displaySetDocument);
                        }
                    }
                }
            }

            // Scrub the list of selected series against the list of displayable series,
            // keeping only the selected series that are still displayable.

            if (originalSelectedDisplaySetDocuments != null)
            {
                IList<DisplaySetDocumentViewModel> selectedDisplaySetDocuments = new List<DisplaySetDocumentViewModel>();

                foreach (DisplaySetDocumentViewModel selectedDisplaySetDocument in originalSelectedDisplaySetDocuments)
                {
                    // Survival is decided by SeriesInstanceUID, while the setter below rechecks
                    // items by InstanceUID.
                    if (displayableDisplaySetDocuments.Where(
                            o => o.DocumentData.SeriesInstanceUID == selectedDisplaySetDocument.DocumentData.SeriesInstanceUID).Count() > 0)
                    {
                        selectedDisplaySetDocuments.Add(selectedDisplaySetDocument);
                    }
                }

                originalSelectedDisplaySetDocuments = selectedDisplaySetDocuments;
            }

            // The selection was captured before this assignment because rebuilding the list clears
            // all check marks.
            DisplaySetDocuments = displayableDisplaySetDocuments;
            // An empty list restores nothing, because the setter ignores empty arrays.
            SelectedDisplaySetDocuments = originalSelectedDisplaySetDocuments == null ? null : originalSelectedDisplaySetDocuments.ToArray();
            #endregion
        }

        /// <summary>
        /// Handles when the SelectedIndexChanged event of the ListView is fired.
        /// </summary>
        private void OnSelectedIndexChanged(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Handles when the _chkShowAllOpenSeriesForPatient checkbox is checked and updates the list to include
        /// series from the patient's other open studies.
        /// </summary>
        private void OnShowAllOpenSeriesForPatientCheckedChanged(object sender, EventArgs e)
        {
            // Persist the setting so that each user really can see which one is most important for them.
            App.Instance.Preferences.General.ShowAllOpenSeriesForPatientDuringImageFusionSeriesSelection = _chkShowAllOpenSeriesForPatient.Checked;

            UpdateSeriesList();
        }

        /// <summary>
        /// Handles when the user tries to select items on the ListView.  Does not allow for more than
        /// MaxSelections to be made.
        /// </summary>
        private void OnItemSelectionChanged(object sender, ListViewItemSelectionChangedEventArgs e)
        {
            if (MaxSelections <= 0)
            {
                return;
            }

            ListView myListView = sender as ListView;
            if (myListView != null)
            {
                // With MultiSelect off, this limits row highlighting, not the checked set;
                // OnItemChecked enforces the limit on checks.
                if (myListView.SelectedIndices.Count > MaxSelections && e.IsSelected)
                {
                    e.Item.Selected = false;
                }
            }
        }

        /// <summary>
        /// When the OK button is clicked, ensure that the minimum and maximum number of selections are
        /// matched.
        /// </summary>
        private void OnOKClick(object sender, EventArgs e)
        {
            // Only the minimum is checked here; the maximum is already enforced as items are
            // checked.
            if (_displaySetListView.CheckedItems.Count < MinSelections)
            {
                // DialogResult.None keeps the form open, since OK is also the AcceptButton.
                DialogResult = DialogResult.None;
                string text = null;
                // With equal positive bounds the message asks for an exact count; with a range it
                // shows both limits. Otherwise no message is set and the dialog simply stays open.
                if (MaxSelections == MinSelections &&
                    MaxSelections > 0)
                {
                    text = String.Format(Strings.R_DisplaySetSelectorDialog0001, MaxSelections);
                }
                else if (MinSelections < MaxSelections)
                {
                    text = String.Format(Strings.R_DisplaySetSelectorDialog0002, MinSelections, MaxSelections);
                }

                if (!string.IsNullOrEmpty(text))
                {
                    MessageBox.Show(this, text, Strings.R_DisplaySetSelectorDialog0003);
                }
            }
            else
            {
                DialogResult = DialogResult.OK;
                Close();
            }
        }

        /// <summary>
        /// Handles the ListView actually checking the item.  Any time the item is checked and more than 
        /// MaxSelections series have been checked, it is unchecked.
        /// </summary>
        private void OnItemChecked(object sender, ItemCheckedEventArgs e)
        {
            if (MaxSelections <= 0)
            {
                return;
            }

            ListView myListView = sender as ListView;
            if (myListView != null)
            {
                // The item has already been checked when this fires, so a count above the maximum
                // means this item went over the limit and is unchecked again.
                if (myListView.CheckedItems.Count > MaxSelections && e.Item.Checked)
                {
                    e.Item.Checked = false;
                }
            }
        }

        private void OnCancelClick(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }

        #region member variables
        /// <summary>
        /// The set of DisplaySetDocuments which may possibly be shown.  Not the set of selected 
        /// DisplaySetDocuments.
        /// </summary>
        private IEnumerable<DisplaySetDocumentViewModel> _displaySetDocuments;

        /// <summary>
        /// An instance of the current StudyDocumentViewModel
        /// </summary>
        private StudyDocumentViewModel _study;

        /// <summary>
        /// A pointer to the open study manager.
        /// </summary>
        private IOpenStudiesManager _openStudiesManager;

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.ListView _displaySetListView;
        private System.Windows.Forms.Label _selectionLabel;
        private System.Windows.Forms.Button _okButton;
        private System.Windows.Forms.Button _cancelBtn;
        private System.Windows.Forms.CheckBox _chkShowAllOpenSeriesForPatient;
        #endregion

        #region generated code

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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DisplaySetSelectorDialog));
            this._displaySetListView = new System.Windows.Forms.ListView();
            this._selectionLabel = new System.Windows.Forms.Label();
            this._okButton = new System.Windows.Forms.Button();
            this._cancelBtn = new System.Windows.Forms.Button();
            this._chkShowAllOpenSeriesForPatient = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // _displaySetListView
            // 
            resources.ApplyResources(this._displaySetListView, "_displaySetListView");
            this._displaySetListView.CheckBoxes = true;
            this._displaySetListView.FullRowSelect = true;
            this._displaySetListView.HideSelection = false;
            this._displaySetListView.MultiSelect = false;
            this._displaySetListView.Name = "_displaySetListView";
            this._displaySetListView.UseCompatibleStateImageBehavior = false;
            this._displaySetListView.View = System.Windows.Forms.View.Details;
            this._displaySetListView.ItemChecked += new System.Windows.Forms.ItemCheckedEventHandler(this.OnItemChecked);
            this._displaySetListView.ItemSelectionChanged += new System.Windows.Forms.ListViewItemSelectionChangedEventHandler(this.OnItemSelectionChanged);
            this._displaySetListView.SelectedIndexChanged += new System.EventHandler(this.OnSelectedIndexChanged);
            // 
            // _selectionLabel
            // 
            resources.ApplyResources(this._selectionLabel, "_selectionLabel");
            this._selectionLabel.Name = "_selectionLabel";
            // 
            // _okButton
            // 
            resources.ApplyResources(this._okButton, "_okButton");
            this._okButton.Name = "_okButton";
            this._okButton.UseVisualStyleBackColor = true;
            this._okButton.Click += new System.EventHandler(this.OnOKClick);
            // 
            // _cancelBtn
            // 
            resources.ApplyResources(this._cancelBtn, "_cancelBtn");
            this._cancelBtn.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this._cancelBtn.Name = "_cancelBtn";
            this._cancelBtn.UseVisualStyleBackColor = true;
            this._cancelBtn.Click += new System.EventHandler(this.OnCancelClick);
            // 
            // _chkShowAllOpenSeriesForPatient
            // 
            resources.ApplyResources(this._chkShowAllOpenSeriesForPatient, "_chkShowAllOpenSeriesForPatient");
            this._chkShowAllOpenSeriesForPatient.Name = "_chkShowAllOpenSeriesForPatient";
            this._chkShowAllOpenSeriesForPatient.UseVisualStyleBackColor = true;
            // 
            // DisplaySetSelectorDialog
            // 
            this.AcceptButton = this._okButton;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this._cancelBtn;
            this.Controls.Add(this._chkShowAllOpenSeriesForPatient);
            this.Controls.Add(this._cancelBtn);
            this.Controls.Add(this._okButton);
            this.Controls.Add(this._selectionLabel);
            this.Controls.Add(this._displaySetListView);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
            this.Name = "DisplaySetSelectorDialog";
            this.ShowInTaskbar = false;
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
        #endregion
    }
}
