/*
 * Dialog for managing hanging protocols: it lists the protocols supplied by a view model and lets
 * the user create, pick, edit, remove, save or cancel one at a time. Load builds the view model
 * and the definition control, fills the list and restores the saved size and splitter position.
 * Selecting a list item locks the list, unlocks the edit pane and loads a clone of that protocol
 * into the editors. Save, Cancel and Remove unlock the list and lock the edit pane again. Close
 * asks about unsaved edits first. While the editors are being filled, the combo change handler is
 * muted.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Meltavex.Applications.PacsViewer;
using Meltavex.Applications.PacsViewer.AppCore.Options;
using Meltavex.Applications.PacsViewer.StudyPresenters.SeriesStudyPresenter.ViewModels;
using Meltavex.Pacs.HangingProtocol;
using Meltavex.Libraries.WindowsControls;
using Meltavex.Pacs.SeriesStudyPresenter.Models;
using Meltavex.Pacs.SeriesStudyPresenter.ViewModels;
using Meltavex.Libraries.Viewer.Extensions;
using Meltavex.Pacs.SeriesStudyPresenter.Interfaces;
using Meltavex.Pacs.PacsViewer;
using Strings = Meltavex.Applications.PacsViewer.Strings;

namespace Meltavex.Pacs.SeriesStudyPresenter.WinForms
{
    using IHangingProtocolManagerService = Meltavex.Pacs.SeriesStudyPresenter.Interfaces.IHangingProtocolManagerService;
	public class EditSettingsForm : Form
	{
	    /// <summary>
	    /// Created in Load, not in the constructor, so it is null until the form has loaded.
	    /// </summary>
	    private EditSettingsFormViewModel _viewModel;
		/// <summary>
		/// Built in code during Load and placed in the definition panel, unlike the
		/// designer-created layouts control.
		/// </summary>
		private EditDefinitionSequenceControl _editDefinitionSequenceControl;
        private DialogPreferences _prefs;
	    /// <summary>
	    /// Set while EditItem fills the display combo, so OnSelectedDisplayChanged does not write
	    /// those programmatic selections back to the view model.
	    /// </summary>
	    private bool _suppressChangedEvents;
        private IHangingProtocolGeneratorService _hpGenerator;
	    private IHangingProtocolManagerService _hpManager;


		/// <summary>
		/// Both services are required and are only stored here; the view model that uses them is
		/// built in Load.
		/// </summary>
		internal EditSettingsForm(IHangingProtocolGeneratorService hpGenerator, IHangingProtocolManagerService hpManager)
		{
			if (hpGenerator == null)
			{
				throw new ArgumentNullException("hpGenerator");
			}
			if (hpManager == null)
			{
				throw new ArgumentNullException("hpManager");
			}
			_hpGenerator = hpGenerator;
		    _hpManager = hpManager;
			//
			// This call is required by the Windows Form Designer.
			//
			InitializeComponent();
		}

		/// <summary>
		/// The definition control's validity is checked before the view model's; both must pass for
		/// a save.
		/// </summary>
		private bool IsHPValid
		{
			get
			{
			    if (!_editDefinitionSequenceControl.IsValid)
			    {
                    return false;
			    }

			    if (!_viewModel.CurrentHPIsValid)
			    {
			        return false;
			    }
                
                return true;
			}
		}

		/// <summary>
		/// Any one of the view model, definition control or layouts control reporting changes is
		/// enough, but only while a protocol is being edited.
		/// </summary>
		private bool CurrentHangingProtocolNeedsSave
		{
			get
			{
                return _viewModel.HangingProtocolBeingEdited != null && (_viewModel.NeedsSave || _editDefinitionSequenceControl.IsDirty || _editHangingProtocolLayoutsControl.IsDirty);
			}
		}		
		
		private void EditSettingsForm_Load(object sender, EventArgs e)
		{
		    // This must come before SetEditPaneEnabled(false) below, as must the definition
		    // control, because disabling the pane clears that control's DataContext and the list
		    // is filled from this view model.
		    _viewModel = new EditSettingsFormViewModel(_hpGenerator, _hpManager);

			_hpEditSplitContainer.Panel1MinSize = 250;
			_hpEditSplitContainer.Panel2MinSize = 350;

			_displayToolCombo.Items.Clear();
		    
			_editDefinitionSequenceControl = new EditDefinitionSequenceControl();
		    _editDefinitionSequenceControl.Dock = DockStyle.Fill;
			_hpDefinitionPanel.Controls.Add(_editDefinitionSequenceControl);

			SetSelectionPaneEnabled(true);
			SetEditPaneEnabled(false);
			PopulateHangingProtocolsList();

			ApplyPreferences();
		}

		/// <summary>
		/// If the view model returns null, nothing is added. Selecting the new item fires the
		/// selection handler, which opens it for editing. IsNew lets Cancel drop it from the list
		/// again.
		/// </summary>
		private void OnNewBtnClick(object sender, EventArgs e)
		{
            var hp = _viewModel.CreateNewHangingProtocol();
            if (hp != null)
            {
                var  newListItem = new HangingProtocolListViewItem
                    {
                        DataContext = hp,
                        IsNew = true
                    };

                _hpListView.Items.Add(newListItem);
                newListItem.Selected = true;
            }
		}

		/// <summary>
		/// Only selection events are handled; deselections, such as those raised by
		/// SelectedIndices.Clear, are ignored.
		/// </summary>
		private void OnHangingProtocolListSelectionChanged(object sender, ListViewItemSelectionChangedEventArgs e)
		{
			if (e.IsSelected)
			{
				SetSelectionPaneEnabled(false);
				SetEditPaneEnabled(true);
				EditItem(e.Item as HangingProtocolListViewItem);
			}
		}

		/// <summary>
		/// The window layout is stored before the prompt, so it is kept even when the user cancels.
		/// No closes without saving, Cancel keeps the form open, and Yes closes only if DoSave
		/// succeeds. Any exception is shown in an error box and the form stays open.
		/// </summary>
		private void OnCloseButtonClick(object sender, EventArgs e)
		{
			try
			{
				SaveFormProperties();
				if (CurrentHangingProtocolNeedsSave)
				{
					var result = MessageBox.Show(Strings.HangingProtocolEditedSavePrompt,
						Strings.PendingChanges, MessageBoxButtons.YesNoCancel);
					switch (result)
					{
						case DialogResult.No:
							break;
						case DialogResult.Cancel:
							return;
						case DialogResult.Yes:
							if (!DoSave())
							{
								return;
							}
							break;
					}
				}
				Close();
			}
			catch (System.Exception ex)
			{
				ErrorBox.Show(Strings.R_HPEditForm0002, ex, Text);
			}
		}

		private void OnRemoveBtnClicked(object sender, EventArgs e)
		{
			if (_hpListView.SelectedItems.Count > 0)
			{
                // The list does not allow multi-select, so the first selected item is the only
                // one.
                HangingProtocolListViewItem item = (HangingProtocolListViewItem)_hpListView.SelectedItems[0];
				if (MessageBox.Show(String.Format(Strings.R_HPEditForm0003, item.ToString()),
									 Strings.R_HPEditForm0004,
									 MessageBoxButtons.YesNo) == DialogResult.Yes)
				{
                    _viewModel.RemoveHangingProtocol(item.DataContext);
					_hpListView.Items.Remove(item);
					SetSelectionPaneEnabled(true);
					SetEditPaneEnabled(false);
					_hpListView.SelectedIndices.Clear();
				}
			}
		}

		private void OnCancelClicked(object sender, EventArgs e)
		{
            // Clearing the edited protocol discards the clone, so the original in the list item is
            // left unchanged.
            _viewModel.HangingProtocolBeingEdited = null;
			SetEditPaneEnabled(false);
			SetSelectionPaneEnabled(true);
			if (_hpListView.SelectedItems.Count > 0)
			{
				var listItem = _hpListView.SelectedItems[0] as HangingProtocolListViewItem;
				// A new protocol that was never saved is removed from the list; existing ones
				// stay.
				if (listItem != null && listItem.IsNew)
				{
					_hpListView.Items.Remove(listItem);
				}
			}
			_hpListView.SelectedIndices.Clear();
		}

		private void OnSaveClicked(object sender, EventArgs e)
		{
			// If validation fails, the edit pane stays open so the user can correct the protocol.
			if (!DoSave())
			{
				return;
			}

			SetEditPaneEnabled(false);
			SetSelectionPaneEnabled(true);

			if (_hpListView.SelectedItems.Count > 0)
			{
				var listItem = _hpListView.SelectedItems[0] as HangingProtocolListViewItem;
				if (listItem != null)
				{
					// The edits were made on a clone, so the saved clone replaces the list item's
					// data. IsNew is cleared so a later Cancel will not remove the item.
					listItem.DataContext = _viewModel.HangingProtocolBeingEdited;
					listItem.UpdateText();
					listItem.IsNew = false;
				}
			}

            _viewModel.HangingProtocolBeingEdited = null;
            _hpListView.SelectedIndices.Clear();
		}

		private void OnSelectedDisplayChanged(object sender, EventArgs e)
		{
			if (_suppressChangedEvents)
			{
				return;
			}

			if (_displayToolCombo.SelectedItem != null)
			{
                // The combo holds either provider objects or plain strings; both are passed as
                // their ToString text.
                _viewModel.DisplayOption = _displayToolCombo.SelectedItem.ToString();
			}
		}

		private void SetSelectionPaneEnabled(bool isEnabled)
		{
			_hpListView.Enabled = isEnabled;
			_newBtn.Enabled = isEnabled;
		}

		private void SetEditPaneEnabled(bool isEnabled)
		{
			_btnSave.Enabled = isEnabled;
			_btnCancel.Enabled = isEnabled;
			_removeBtn.Enabled = isEnabled;
			_hpDefinitionPanel.Enabled = isEnabled;
			_displayToolPanel.Enabled = isEnabled;
			_editHangingProtocolLayoutsControl.Enabled = isEnabled;
			// Disabling also detaches both editors and empties the combo, so no stale protocol
			// remains visible.
			if (!isEnabled)
			{
				_editDefinitionSequenceControl.DataContext = null;
				_editHangingProtocolLayoutsControl.DataContext = null;
				_displayToolCombo.Items.Clear();
			}
		}

		private void ApplyPreferences()
		{
			_prefs = App.Instance.Preferences.General.HPEditFormPrefs;

			if (_prefs != null)
			{
				// The saved splitter position and location are used as stored; the size is only
				// allowed to grow.
				_hpEditSplitContainer.SplitterDistance = _prefs.SplitterLocation;

				// Override the form properties with the saved values
				Size size = new Size();
				// Each dimension is the larger of the saved and current value. For example, a
				// saved 600x400 on an 800x500 form gives 800x500.
				size.Width = (_prefs.Size.Width < Size.Width) ? Size.Width : _prefs.Size.Width;
				size.Height = (_prefs.Size.Height < Size.Height) ? Size.Height : _prefs.Size.Height;
				Size = size;
				Location = _prefs.GetLocation(Size, null);
			}
		}

		private void PopulateHangingProtocolsList()
		{
			foreach (var hp in _viewModel.AllHangingProtocols)
			{
				var newListItem = new HangingProtocolListViewItem
				{
					DataContext = hp,
					IsNew = false
				};
				_hpListView.Items.Add(newListItem);
			}
		}

		private void EditItem(HangingProtocolListViewItem listItem)
		{
			if (listItem == null)
			{
				return;
			}

		    var selectedHP = listItem.DataContext;
            if (selectedHP != null)
			{
				_suppressChangedEvents = true;
                // The editors work on a clone, so Cancel can drop every change without touching
                // the list item's protocol.
                _viewModel.HangingProtocolBeingEdited = selectedHP.Clone() as Models.HangingProtocol;

                _editDefinitionSequenceControl.DataContext = _viewModel.CurrentHPDefinitionSequence;

				_displayMessage.Text = "";
				_displayToolCombo.Items.Clear();
				// The first entry is a fixed choice that stands for no external display; index 0
				// selects it below.
				_displayToolCombo.Items.Add(Strings.R_HPEditForm0009);

				foreach (var displayProvider in _viewModel.ExternalDisplayProviders)
				{
					_displayToolCombo.Items.Add(displayProvider);
				}

                var externalDisplayName = _viewModel.HangingProtocolBeingEdited.ExternalDisplayName;
				if (!string.IsNullOrEmpty(externalDisplayName))
				{
                    // When the named provider is available, its object is selected. Otherwise the
                    // bare name is added once and shown with a red warning message.
                    var externalDisplayProvider = _viewModel.CurrentHPExternalDisplayProvider;
					if (externalDisplayProvider != null)
					{
						_displayToolCombo.SelectedItem = externalDisplayProvider;
					}
					else
					{
                        if (!_displayToolCombo.Items.Contains(externalDisplayName))
						{
                            _displayToolCombo.Items.Add(externalDisplayName);
						}
                        _displayToolCombo.SelectedItem = externalDisplayName;
						_displayMessage.Text = Strings.R_HPEditForm0010;
					}
				}
				else
				{
					_displayToolCombo.SelectedIndex = 0;
				}

				// The layouts control gets a new view model that wraps the same clone the
				// definition control edits.
				_editHangingProtocolLayoutsControl.DataContext = new HangingProtocolViewModel(_viewModel.HangingProtocolBeingEdited);
				_suppressChangedEvents = false;
			}
		}

		/// <summary>
		/// A missing preferences object is created and registered with the application's general
		/// preferences. Coordinates are stored as absolute.
		/// </summary>
		private void SaveFormProperties()
		{
			if (_prefs == null)
			{
				_prefs = new DialogPreferences();
				App.Instance.Preferences.General.HPEditFormPrefs = _prefs;
			}
			_prefs.RelativeCoordinates = false;
			_prefs.SplitterLocation = _hpEditSplitContainer.SplitterDistance;
			_prefs.Size = Size;
			_prefs.Location = Location;
		}

		/// <summary>
		/// With nothing being edited there is nothing to save, so this counts as success. An
		/// invalid protocol shows a message and fails. A valid one is saved only when it is dirty.
		/// </summary>
		private bool DoSave()
		{
            if (_viewModel.HangingProtocolBeingEdited == null)
                return true;

			if (!IsHPValid)
			{
				MessageBox.Show(Strings.R_HPEditForm0006, Strings.R_HPEditForm0007, MessageBoxButtons.OK);
				return false;
			}

			if (CurrentHangingProtocolNeedsSave)
			{
                _viewModel.Save();
			}
		    return true;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EditSettingsForm));
			_hpEditSplitContainer = new SplitContainer();
			label1 = new Label();
			_hpListView = new ListViewEx();
			columnHeader1 = new ColumnHeader();
			columnHeader2 = new ColumnHeader();
			_removeBtn = new Button();
			_newBtn = new Button();
			_closeBtn = new Button();
			_hpPropertiesGroupBox = new GroupBox();
			_editHangingProtocolLayoutsControl = new EditHangingProtocolLayoutsControl();
			_displayToolPanel = new Panel();
			_displayMessage = new Label();
			label2 = new Label();
			_displayToolCombo = new ComboBox();
			_hpDefinitionPanel = new Panel();
			_btnCancel = new Button();
			_btnSave = new Button();
			((System.ComponentModel.ISupportInitialize)_hpEditSplitContainer).BeginInit();
			_hpEditSplitContainer.Panel1.SuspendLayout();
			_hpEditSplitContainer.Panel2.SuspendLayout();
			_hpEditSplitContainer.SuspendLayout();
			_hpPropertiesGroupBox.SuspendLayout();
			_displayToolPanel.SuspendLayout();
			SuspendLayout();
			//
			//	_hpEditSplitContainer
			//
			_hpEditSplitContainer.CausesValidation = false;
			resources.ApplyResources(_hpEditSplitContainer, "_hpEditSplitContainer");
			_hpEditSplitContainer.FixedPanel = FixedPanel.Panel1;
			_hpEditSplitContainer.Name = "_hpEditSplitContainer";
			//
			//	_hpEditSplitContainer.Panel1
			//
			_hpEditSplitContainer.Panel1.CausesValidation = false;
			_hpEditSplitContainer.Panel1.Controls.Add(label1);
			_hpEditSplitContainer.Panel1.Controls.Add(_hpListView);
			_hpEditSplitContainer.Panel1.Controls.Add(_removeBtn);
			_hpEditSplitContainer.Panel1.Controls.Add(_newBtn);
			//
			//	_hpEditSplitContainer.Panel2
			//
			_hpEditSplitContainer.Panel2.Controls.Add(_closeBtn);
			_hpEditSplitContainer.Panel2.Controls.Add(_hpPropertiesGroupBox);
			_hpEditSplitContainer.Panel2.Controls.Add(_btnCancel);
			_hpEditSplitContainer.Panel2.Controls.Add(_btnSave);
			resources.ApplyResources(_hpEditSplitContainer.Panel2, "_hpEditSplitContainer.Panel2");
			//
			//	label1
			//
			resources.ApplyResources(label1, "label1");
			label1.Name = "label1";
			//
			//	_hpListView
			//
			_hpListView.Activation = ItemActivation.OneClick;
			resources.ApplyResources(_hpListView, "_hpListView");
			_hpListView.Columns.AddRange(new ColumnHeader[] {
			columnHeader1,
			columnHeader2});
			_hpListView.ContextMenuGrouping = null;
			_hpListView.FullRowSelect = true;
			_hpListView.GroupByAlignment = HorizontalAlignment.Left;
			_hpListView.GroupByColumn = -1;
			_hpListView.GroupByColumnsExcludeList = (System.Collections.Generic.IEnumerable<int>)resources.GetObject("_hpListView.GroupByColumnsExcludeList");
			_hpListView.HideSelection = false;
			_hpListView.MultiSelect = false;
			_hpListView.Name = "_hpListView";
			_hpListView.ShowGroupByItem = true;
			_hpListView.ShowGroups = false;
			_hpListView.Sortable = true;
			_hpListView.Sorting = SortOrder.Ascending;
			_hpListView.UseCompatibleStateImageBehavior = false;
			_hpListView.View = View.Details;
			_hpListView.ItemSelectionChanged += OnHangingProtocolListSelectionChanged;
			//
			//	columnHeader1
			//
			resources.ApplyResources(columnHeader1, "columnHeader1");
			//
			//	columnHeader2
			//
			resources.ApplyResources(columnHeader2, "columnHeader2");
			//
			//	_removeBtn
			//
			resources.ApplyResources(_removeBtn, "_removeBtn");
			_removeBtn.CausesValidation = false;
			_removeBtn.Name = "_removeBtn";
			_removeBtn.UseVisualStyleBackColor = true;
			_removeBtn.Click += OnRemoveBtnClicked;
			//
			//	_newBtn
			//
            resources.ApplyResources(_newBtn, "_newBtn");
			_newBtn.CausesValidation = false;
			_newBtn.Name = "_newBtn";
			_newBtn.UseVisualStyleBackColor = true;
			_newBtn.Click += OnNewBtnClick;
			//
			//	_closeBtn
			//
            resources.ApplyResources(_closeBtn, "_closeBtn");
			_closeBtn.CausesValidation = false;
			_closeBtn.Name = "_closeBtn";
			_closeBtn.UseVisualStyleBackColor = true;
			_closeBtn.Click += OnCloseButtonClick;
			//
			//	_hpPropertiesGroupBox
			//
			resources.ApplyResources(_hpPropertiesGroupBox, "_hpPropertiesGroupBox");
			_hpPropertiesGroupBox.Controls.Add(_editHangingProtocolLayoutsControl);
			_hpPropertiesGroupBox.Controls.Add(_displayToolPanel);
			_hpPropertiesGroupBox.Controls.Add(_hpDefinitionPanel);
			_hpPropertiesGroupBox.Name = "_hpPropertiesGroupBox";
			_hpPropertiesGroupBox.TabStop = false;
			//
			//	_editHangingProtocolLayoutsControl
			//
			resources.ApplyResources(_editHangingProtocolLayoutsControl, "_editHangingProtocolLayoutsControl");
			_editHangingProtocolLayoutsControl.Name = "_editHangingProtocolLayoutsControl";
			//
			//	_displayToolPanel
			//
            resources.ApplyResources(_displayToolPanel, "_displayToolPanel");
			_displayToolPanel.Controls.Add(_displayMessage);
			_displayToolPanel.Controls.Add(label2);
			_displayToolPanel.Controls.Add(_displayToolCombo);
			_displayToolPanel.Name = "_displayToolPanel";
			//
			//	_displayMessage
			//
            resources.ApplyResources(_displayMessage, "_displayMessage");
			_displayMessage.ForeColor = System.Drawing.Color.Red;
			_displayMessage.Name = "_displayMessage";
			//
			//	label2
			//
            resources.ApplyResources(label2, "label2");
			label2.Name = "label2";
			//
			//	_displayToolCombo
			//
			_displayToolCombo.DropDownStyle = ComboBoxStyle.DropDownList;
			_displayToolCombo.FormattingEnabled = true;
			resources.ApplyResources(_displayToolCombo, "_displayToolCombo");
			_displayToolCombo.Name = "_displayToolCombo";
			_displayToolCombo.SelectedIndexChanged += OnSelectedDisplayChanged;
			//
			//	_hpDefinitionPanel
			//
			resources.ApplyResources(_hpDefinitionPanel, "_hpDefinitionPanel");
			_hpDefinitionPanel.Name = "_hpDefinitionPanel";
			//
			//	_btnCancel
			//
			resources.ApplyResources(_btnCancel, "_btnCancel");
			_btnCancel.CausesValidation = false;
			_btnCancel.Name = "_btnCancel";
			_btnCancel.UseVisualStyleBackColor = true;
			_btnCancel.Click += OnCancelClicked;
			//
			//	_btnSave
			//
			resources.ApplyResources(_btnSave, "_btnSave");
			_btnSave.CausesValidation = false;
			_btnSave.Name = "_btnSave";
			_btnSave.UseVisualStyleBackColor = true;
			_btnSave.Click += OnSaveClicked;
			//
			//	EditSettingsForm
			//
			AutoScaleMode = AutoScaleMode.None;
			resources.ApplyResources(this, "$this");
			ControlBox = false;
			Controls.Add(_hpEditSplitContainer);
			DoubleBuffered = true;
			MaximizeBox = false;
			MinimizeBox = false;
			Name = "EditSettingsForm";
			ShowInTaskbar = false;
			SizeGripStyle = SizeGripStyle.Show;
			Load += new EventHandler(EditSettingsForm_Load);
			_hpEditSplitContainer.Panel1.ResumeLayout(false);
			_hpEditSplitContainer.Panel1.PerformLayout();
			_hpEditSplitContainer.Panel2.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)_hpEditSplitContainer).EndInit();
			_hpEditSplitContainer.ResumeLayout(false);
			_hpPropertiesGroupBox.ResumeLayout(false);
			_displayToolPanel.ResumeLayout(false);
			_displayToolPanel.PerformLayout();
			ResumeLayout(false);

		}

		/// <summary>
		/// Container for designer components; it is disposed in Dispose only when not null.
		/// </summary>
		private System.ComponentModel.IContainer components;
		private Label label1;
		private Button _newBtn;
		private ListViewEx _hpListView;
		private ColumnHeader columnHeader2;
		private Button _closeBtn;
		private Button _removeBtn;
		private ColumnHeader columnHeader1;
		private SplitContainer _hpEditSplitContainer;
		private GroupBox _hpPropertiesGroupBox;
		private Panel _hpDefinitionPanel;
		private Panel _displayToolPanel;
		private Label label2;
		private ComboBox _displayToolCombo;
		private Label _displayMessage;
		/// <summary>
		/// Created by the designer and enabled or disabled together with the other edit-pane
		/// controls in SetEditPaneEnabled.
		/// </summary>
		private EditHangingProtocolLayoutsControl _editHangingProtocolLayoutsControl;
		private Button _btnCancel;
		private Button _btnSave;
		#endregion
	}
}
