/*
 * Shows one preview tile per enabled presentation group of the adapter's current hanging protocol,
 * lets the user reorder tiles by drag and drop, and offers previous, next and manage-workflow
 * commands. Setting DataContext hooks the adapter's PropertyChanging and PropertyChanged events,
 * so switching hanging protocol tears down the old tiles and builds new ones. The protocol's
 * collection events add and remove single tiles. A drop moves the tile in the panel, runs the
 * reposition command, then writes a clone of the edited protocol model back into the settings
 * sequence. Buttons follow their commands' CanExecute through CanExecuteChanged.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Collections.Specialized;
using Meltavex.Applications.PacsViewer;
using Meltavex.Pacs.MammographyStudyPresenter.Commands;
using Meltavex.Pacs.MammographyStudyPresenter.Models;
using Meltavex.Pacs.HangingProtocol;
using Meltavex.Common.ComponentModel;

namespace Meltavex.Pacs.MammographyStudyPresenter.WinForms
{
	/// <summary>
	/// Control for previewing and arranging the Display Set presentation group settings.
	/// </summary>
	sealed class DisplaySetPresentationGroupsPreviewControl : UserControl
	{
		/// <summary>
		/// Creates a new instance of the <see cref="DisplaySetPresentationGroupsPreviewControl"/> class.
		/// </summary>
		internal DisplaySetPresentationGroupsPreviewControl()
		{
			InitializeComponent();

			// Events
			_presentationGroupsPanel.DragOver += OnLayoutsPanelDragOver;
			// The drag handlers are attached after InitializeComponent because the panel is
			// created there; Dispose detaches them.
			_presentationGroupsPanel.DragDrop += OnLayoutsPanelDragDrop;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing == true)
			{
				// Setting DataContext to null runs DeinitializeDataContext, which unhooks events
				// and clears the tiles before the command holder is disposed.
				DataContext = null;

				if (_applyPresentationGroupCommands != null)
				{
					_applyPresentationGroupCommands.Dispose();
				}
				_applyPresentationGroupCommands = null;

				// Events
				_presentationGroupsPanel.DragOver -= OnLayoutsPanelDragOver;
				_presentationGroupsPanel.DragDrop -= OnLayoutsPanelDragDrop;

				if (components != null)
				{
					components.Dispose();
				}
			}

			base.Dispose(disposing);
		}

		#region Properties

		/// <summary>
		/// Gets or sets the ViewModel.
		/// </summary>
		internal MammographyStudyPresenterAdapter DataContext
		{
			get
			{
				return _dataContext;
			}

			set
			{
				// Assigning the same adapter again does nothing; otherwise the old adapter is torn
				// down before the new one is stored, so at most one adapter is subscribed.
				if (value != _dataContext)
				{
					if (_dataContext != null)
					{
						DeinitializeDataContext(_dataContext);
					}

					// The field is assigned inside the condition, so a null value is still stored
					// and leaves the control detached.
					if ((_dataContext = value) != null)
					{
						InitializeDataContext(_dataContext);
					}
				}
			}
		}

		#endregion // Properties

		#region Event handlers

		/// <summary>
		/// PropertyChanging fires while the outgoing hanging protocol can still be read, so its
		/// tiles and subscription are removed here; PropertyChanged then builds the incoming one.
		/// </summary>
		private void OnDataContextPropertyChanging(object sender, PropertyChangingEventArgs e)
		{
			switch (e.PropertyName)
			{
				case "HangingProtocol":
					if (DataContext.HangingProtocol != null)
					{
						DeinitializeHangingProtocol(DataContext.HangingProtocol);
					}

					break;
			}
		}

		private void OnDataContextPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			switch (e.PropertyName)
			{
				case "HangingProtocol":
					if (DataContext.HangingProtocol != null)
					{
						InitializeHangingProtocol(DataContext.HangingProtocol);
					}

					break;
			}
		}

		/// <summary>
		/// Old items are handled before new ones, so a Replace swaps the tile. New tiles are
		/// appended at the end of the panel, and their Enabled flag is not checked.
		/// </summary>
		private void OnHangingProtocolDisplaySetPresentationGroupsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			if (e.OldItems != null)
			{
				foreach (var presentationGroupDefnVm in e.OldItems.Cast<DisplaySetPresentationGroupDefinitionViewModel>())
				{
					DisplaySetPresentationGroupRemovedFromHangingProtocol(presentationGroupDefnVm);
				}
			}

			if (e.NewItems != null)
			{
				foreach (var presentationGroupDefnVm in e.NewItems.Cast<DisplaySetPresentationGroupDefinitionViewModel>())
				{
					DisplaySetPresentationGroupAddedToHangingProtocol(presentationGroupDefnVm);
				}
			}

			// A Reset carries no item lists, so every tile is removed.
			if (e.Action == NotifyCollectionChangedAction.Reset)
			{
				AllDisplaSetPresentationGroupsRemovedFromHangingProtcol();
			}
		}

		private void OnApplyNextCommandActivated(object sender, EventArgs e)
		{
			_applyNextPresentationGroupCmd.Execute(null);
		}

		private void OnApplyNextCommandCanExecuteChanged(object sender, EventArgs e)
		{
			_btnApplyNext.Enabled = _applyNextPresentationGroupCmd.CanExecute(null);
		}

		private void OnApplyPreviousCommandActivated(object sender, EventArgs e)
		{
			_applyPreviousPresentationGroupCmd.Execute(null);
		}

		private void OnApplyPreviousCommandCanExecuteChanged(object sender, EventArgs e)
		{
			_btnApplyPrevious.Enabled = _applyPreviousPresentationGroupCmd.CanExecute(null);
		}

		private void OnManageWorkflowCommandActivated(object sender, EventArgs e)
		{
			_editSettingsCmd.Execute(null);
		}

		private void OnManageWorkflowCommandCanExecuteChanged(object sender, EventArgs e)
		{
			_lnkManageWorkflow.Enabled = _editSettingsCmd.CanExecute(null);
		}

		private void OnLayoutsPanelDragOver(object sender, DragEventArgs e)
		{
			// The effect starts as None, so a drop is refused unless a tile is dragged over
			// another tile; e.X and e.Y are screen coordinates and are converted to panel
			// coordinates.
			e.Effect = DragDropEffects.None;
			if (e.Data.GetDataPresent(typeof(DisplaySetPresentationGroupPreviewControl)))
			{
				Point p = _presentationGroupsPanel.PointToClient(new Point(e.X, e.Y));
				if (_presentationGroupsPanel.GetChildAtPoint(p) is DisplaySetPresentationGroupPreviewControl)
				{
					e.Effect = DragDropEffects.Move;
				}
			}
		}

		private void OnLayoutsPanelDragDrop(object sender, DragEventArgs e)
		{
			if (e.Data.GetDataPresent(typeof(DisplaySetPresentationGroupPreviewControl)))
			{
				Point p = _presentationGroupsPanel.PointToClient(new Point(e.X, e.Y));
				var dragged = (DisplaySetPresentationGroupPreviewControl)e.Data.GetData(typeof(DisplaySetPresentationGroupPreviewControl));
				var target = (DisplaySetPresentationGroupPreviewControl)_presentationGroupsPanel.GetChildAtPoint(p);

				var srcIdx = 0;
				var trgIdx = 0;
				srcIdx = _presentationGroupsPanel.Controls.IndexOf(dragged);
				trgIdx = _presentationGroupsPanel.Controls.IndexOf(target);

				// Panel positions are zero-based and the command takes one-based indices; dragging
				// the first tile onto the third gives SourceIndex 1 and TargetIndex 3.
				var repositionParams = new Meltavex.Pacs.HangingProtocol.ViewModels.Commands.RepositionDisplaySetPresentationGroupCommandParams()
				{
					SourceIndex = (uint)(srcIdx + 1),
					TargetIndex = (uint)(trgIdx + 1),
				};

				if (DataContext.HangingProtocol.RepositionDisplaySetPresentationGroupCommand.CanExecute(repositionParams) == true)
				{
					// The panel is reordered only when the command accepts the move; SetChildIndex
					// puts the dragged tile at the target position and shifts the tiles in
					// between.
					_presentationGroupsPanel.Controls.SetChildIndex(_presentationGroupsPanel.Controls[srcIdx], trgIdx);

					DataContext.HangingProtocol.RepositionDisplaySetPresentationGroupCommand.Execute(repositionParams);

					// Single throws unless exactly one settings entry has the protocol's
					// InstanceUid; that entry is replaced with the result of Clone on the edited
					// model.
					var hp = DataContext.Settings.HangingProtocolSequence.Single(o => { return o.InstanceUid == DataContext.HangingProtocol.InstanceUid; });
					var hpIdx = DataContext.Settings.HangingProtocolSequence.IndexOf(hp);
					DataContext.Settings.HangingProtocolSequence[hpIdx] = DataContext.HangingProtocol.Model.Clone() as Models.HangingProtocol;
				}
			}
		}
		#endregion // Event handlers

		#region Private methods

		/// <summary>
		/// Any current hanging protocol is shown before the adapter's events are hooked, and the
		/// commands are created last because they read DataContext.
		/// </summary>
		private void InitializeDataContext(MammographyStudyPresenterAdapter dataContext)
		{
			if (dataContext.HangingProtocol != null)
			{
				InitializeHangingProtocol(dataContext.HangingProtocol);
			}

			dataContext.PropertyChanging += OnDataContextPropertyChanging;
			dataContext.PropertyChanged += OnDataContextPropertyChanged;

			InitializeCommands();
		}

		/// <summary>
		/// Runs in the reverse order of InitializeDataContext: events first, then commands, then
		/// the protocol's tiles.
		/// </summary>
		private void DeinitializeDataContext(MammographyStudyPresenterAdapter dataContext)
		{
			dataContext.PropertyChanging -= OnDataContextPropertyChanging;
			dataContext.PropertyChanged -= OnDataContextPropertyChanged;

			DeinitializeCommands();

			if (dataContext.HangingProtocol != null)
			{
				DeinitializeHangingProtocol(dataContext.HangingProtocol);
			}
		}

		private void InitializeHangingProtocol(HangingProtocolDefinitionViewModel hpvm)
		{
			// Stops a repeat call for the same view model from adding duplicate tiles or a second
			// subscription. Tiles are added in ascending Number order, and disabled groups are
			// skipped.
			if (_hangingProtocol != hpvm)
			{
				_hangingProtocol = hpvm;
				_descriptionTextBox.Text = hpvm.Name;

				foreach (var pg in hpvm.PresentationGroupsSequence.OrderBy(o => { return o.Number; }))
				{
					if (pg.Enabled == true)
						DisplaySetPresentationGroupAddedToHangingProtocol(pg);
				}

				((INotifyCollectionChanged)hpvm.PresentationGroupsSequence).CollectionChanged += OnHangingProtocolDisplaySetPresentationGroupsCollectionChanged;
			}
		}

		/// <summary>
		/// Clears the tracked protocol, the name label and all tiles, so a later
		/// InitializeHangingProtocol starts from an empty panel.
		/// </summary>
		private void DeinitializeHangingProtocol(HangingProtocolDefinitionViewModel hpvm)
		{
			((INotifyCollectionChanged)hpvm.PresentationGroupsSequence).CollectionChanged -= OnHangingProtocolDisplaySetPresentationGroupsCollectionChanged;
			_hangingProtocol = null;
			_descriptionTextBox.Text = string.Empty;
			AllDisplaSetPresentationGroupsRemovedFromHangingProtcol();
		}

		/// <summary>
		/// Each button's Enabled is set once from CanExecute; after that only the CanExecuteChanged
		/// handlers update it.
		/// </summary>
		private void InitializeCommands()
		{
			_applyPresentationGroupCommands = new ApplyPresentationGroupCommands(DataContext);

			_editSettingsCmd = new CommandViewModel(new EditSettingsCommand(DataContext.Settings))
			{
				Name = Strings.MammographyManageWorkflowCommandName,
				Description = Strings.MammographyManageWorkflowCommandDescription,
			};

			_editSettingsCmd.CanExecuteChanged += OnManageWorkflowCommandCanExecuteChanged;
			_lnkManageWorkflow.Text = _editSettingsCmd.Name;
			_lnkManageWorkflow.Enabled = _editSettingsCmd.CanExecute(null);

			_applyNextPresentationGroupCmd = new CommandViewModel(_applyPresentationGroupCommands.MoveNextPresentationGroup)
			{
				Name = Strings.ApplyNextHangingProtocolLayoutCommandName,
				Description = Strings.ApplyNextHangingProtocolLayoutCommandDescription,
			};

			_applyNextPresentationGroupCmd.CanExecuteChanged += OnApplyNextCommandCanExecuteChanged;
			_btnApplyNext.Enabled = _applyNextPresentationGroupCmd.CanExecute(null);

			_applyPreviousPresentationGroupCmd = new CommandViewModel(_applyPresentationGroupCommands.MovePreviousPresentationGroup)
			{
				Name = Strings.ApplyPreviousHangingProtocolLayoutCommandName,
				Description = Strings.ApplyPreviousHangingProtocolLayoutCommandDescription,
			};

			_applyPreviousPresentationGroupCmd.CanExecuteChanged += OnApplyPreviousCommandCanExecuteChanged;
			_btnApplyPrevious.Enabled = _applyPreviousPresentationGroupCmd.CanExecute(null);
		}

		/// <summary>
		/// Only the edit-settings command is cleared and its link blanked. The next and previous
		/// commands lose their handlers but stay assigned, and the command holder is disposed in
		/// Dispose.
		/// </summary>
		private void DeinitializeCommands()
		{
			_editSettingsCmd.CanExecuteChanged -= OnManageWorkflowCommandCanExecuteChanged;
			_editSettingsCmd = null;
			_lnkManageWorkflow.Text = string.Empty;
			_lnkManageWorkflow.Enabled = false;

			_applyNextPresentationGroupCmd.CanExecuteChanged -= OnApplyNextCommandCanExecuteChanged;

			_applyPreviousPresentationGroupCmd.CanExecuteChanged -= OnApplyPreviousCommandCanExecuteChanged;
		}

		private void DisplaySetPresentationGroupAddedToHangingProtocol(DisplaySetPresentationGroupDefinitionViewModel presentationGroup)
		{
			// Each tile is bound to its group view model; removal later finds the tile by
			// comparing this DataContext.
			var pgControl = new DisplaySetPresentationGroupPreviewControl
			{
				DataContext = presentationGroup,
				Cursor = Cursors.Hand,
			};

			_presentationGroupsPanel.Controls.Add(pgControl);
		}

		/// <summary>
		/// Searches the panel for the tile bound to the given group and removes and disposes only
		/// the first match; if none matches, nothing happens.
		/// </summary>
		private void DisplaySetPresentationGroupRemovedFromHangingProtocol(DisplaySetPresentationGroupDefinitionViewModel presentationGroup)
		{
			foreach (DisplaySetPresentationGroupPreviewControl pgControl in _presentationGroupsPanel.Controls)
			{
				if (pgControl.DataContext == presentationGroup)
				{
					_presentationGroupsPanel.Controls.Remove(pgControl);
					pgControl.Dispose();
					return;
				}
			}
		}

		private void AllDisplaSetPresentationGroupsRemovedFromHangingProtcol()
		{
			// The tiles are copied before Clear because Clear removes children without disposing
			// them; the copy lets each one be disposed afterwards.
			var localList = _presentationGroupsPanel.Controls.Cast<DisplaySetPresentationGroupPreviewControl>().ToList();
			_presentationGroupsPanel.Controls.Clear();
			foreach (var pgControl in localList)
			{
				pgControl.Dispose();
			}
		}

		#endregion // Private methods

		#region Generated code

		private void InitializeComponent()
		{
			var resources = new System.ComponentModel.ComponentResourceManager(typeof(DisplaySetPresentationGroupsPreviewControl));
			_infoPanel = new System.Windows.Forms.Panel();
			_cmdPanel = new System.Windows.Forms.FlowLayoutPanel();
			_btnApplyPrevious = new System.Windows.Forms.Button();
			_btnApplyNext = new System.Windows.Forms.Button();
			_lnkManageWorkflow = new System.Windows.Forms.LinkLabel();
			_descriptionTextBox = new System.Windows.Forms.Label();
			_presentationGroupsPanel = new System.Windows.Forms.FlowLayoutPanel();
			_infoPanel.SuspendLayout();
			_cmdPanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// _infoPanel
			// 
			_infoPanel.Controls.Add(_cmdPanel);
			_infoPanel.Controls.Add(_descriptionTextBox);
			resources.ApplyResources(_infoPanel, "_infoPanel");
			_infoPanel.Name = "_infoPanel";
			// 
			// _cmdPanel
			// 
			resources.ApplyResources(_cmdPanel, "_cmdPanel");
			_cmdPanel.Controls.Add(_btnApplyPrevious);
			_cmdPanel.Controls.Add(_btnApplyNext);
			_cmdPanel.Controls.Add(_lnkManageWorkflow);
			_cmdPanel.Name = "_cmdPanel";
			// 
			// _btnApplyPrevious
			// 
			resources.ApplyResources(_btnApplyPrevious, "_btnApplyPrevious");
			_btnApplyPrevious.Name = "_btnApplyPrevious";
			_btnApplyPrevious.UseVisualStyleBackColor = true;
			_btnApplyPrevious.Click += OnApplyPreviousCommandActivated;
			// 
			// _btnApplyNext
			// 
			resources.ApplyResources(_btnApplyNext, "_btnApplyNext");
			_btnApplyNext.Name = "_btnApplyNext";
			_btnApplyNext.UseVisualStyleBackColor = true;
			_btnApplyNext.Click += OnApplyNextCommandActivated;
			// 
			// _lnkManageWorkflow
			// 
			resources.ApplyResources(_lnkManageWorkflow, "_lnkManageWorkflow");
			_lnkManageWorkflow.Name = "_lnkManageWorkflow";
			_lnkManageWorkflow.TabStop = true;
			_lnkManageWorkflow.Click += OnManageWorkflowCommandActivated;
			// 
			// _descriptionTextBox
			// 
			resources.ApplyResources(_descriptionTextBox, "_descriptionTextBox");
			_descriptionTextBox.BackColor = System.Drawing.SystemColors.Control;
			_descriptionTextBox.CausesValidation = false;
			_descriptionTextBox.Name = "_descriptionTextBox";
			// 
			// _presentationGroupsPanel
			// 
			_presentationGroupsPanel.AllowDrop = true;
			resources.ApplyResources(_presentationGroupsPanel, "_presentationGroupsPanel");
			_presentationGroupsPanel.BackColor = System.Drawing.SystemColors.ControlDarkDark;
			_presentationGroupsPanel.Name = "_presentationGroupsPanel";
			// 
			// DisplaySetPresentationGroupsPreviewControl
			// 
			this.Controls.Add(_presentationGroupsPanel);
			this.Controls.Add(_infoPanel);
			this.Name = "DisplaySetPresentationGroupsPreviewControl";
			resources.ApplyResources(this, "$this");
			_infoPanel.ResumeLayout(false);
			_infoPanel.PerformLayout();
			_cmdPanel.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion // Generated code

		#region Fields

		private MammographyStudyPresenterAdapter _dataContext;
		/// <summary>
		/// Holds the protocol whose tiles are shown, so InitializeHangingProtocol can skip a
		/// protocol that is already displayed.
		/// </summary>
		private HangingProtocolDefinitionViewModel _hangingProtocol;
		/// <summary>
		/// Created in InitializeCommands from DataContext; it supplies the next and previous
		/// commands and is disposed in Dispose.
		/// </summary>
		private ApplyPresentationGroupCommands _applyPresentationGroupCommands;
		private CommandViewModel _editSettingsCmd;
		private CommandViewModel _applyNextPresentationGroupCmd;
		private CommandViewModel _applyPreviousPresentationGroupCmd;
		private Panel _infoPanel;
		private Label _descriptionTextBox;
		/// <summary>
		/// Holds only preview tiles, which the removal and drop code cast to
		/// DisplaySetPresentationGroupPreviewControl.
		/// </summary>
		private FlowLayoutPanel _presentationGroupsPanel;
		private FlowLayoutPanel _cmdPanel;
		private Button _btnApplyPrevious;
		private Button _btnApplyNext;
		private LinkLabel _lnkManageWorkflow;
		private Container components;
		#endregion // Fields
	}
}
