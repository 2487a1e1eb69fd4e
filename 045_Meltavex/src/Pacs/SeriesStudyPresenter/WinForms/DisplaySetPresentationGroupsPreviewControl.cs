/*
 * Shows the display-set presentation groups of the current hanging protocol as a row of preview
 * controls, with links to create, duplicate, edit or remove a group and drag-and-drop to reorder
 * them. Setting DataContext hooks the adapter's property-change events. When its HangingProtocol
 * changes, the old protocol's command and collection subscriptions are torn down and the new one's
 * are built. Collection-change events keep one preview control per group in the flow panel. Each
 * link click or drop runs the matching view-model command and then, if the hanging protocol
 * manager service already knows the protocol, sends it the updated model.
 */
namespace Meltavex.Pacs.SeriesStudyPresenter.WinForms
{
    using System;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.Linq;
    using System.Windows.Input;
    using System.Windows.Forms;
    using System.Drawing;

    using Microsoft.Practices.Unity;

    using Meltavex.Common.ComponentModel;
    using Meltavex.Pacs.ViewerCore;
    using Meltavex.Pacs.SeriesStudyPresenter.Interfaces;
    using Meltavex.Pacs.SeriesStudyPresenter.Models;
    using Meltavex.Pacs.SeriesStudyPresenter.ViewModels;
    using Meltavex.Pacs.SeriesStudyPresenter.ViewModels.Commands;

    public sealed partial class DisplaySetPresentationGroupsPreviewControl
        : UserControl
    {
        /// <summary>
        /// Adapter whose HangingProtocol drives everything shown; every command handler reads
        /// through it, so those handlers assume it and its HangingProtocol are non-null.
        /// </summary>
        private IStudyPresenterAdapter _dataContext;
        /// <summary>
        /// The protocol currently rendered, kept so InitializeHangingProtocol can skip a protocol
        /// that is already wired and avoid double subscriptions and duplicate preview controls.
        /// </summary>
        private HangingProtocolViewModel _hangingProtocol;

        /// <summary>
        /// Internal constructor; the designer enables AllowDrop on the groups panel, and the drag
        /// handlers attached here do the reordering.
        /// </summary>
        internal DisplaySetPresentationGroupsPreviewControl()
        {
            InitializeComponent();

            _presentationGroupsPanel.DragOver += OnLayoutsPanelDragOver;
            _presentationGroupsPanel.DragDrop += OnLayoutsPanelDragDrop;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Clearing DataContext goes through the setter, which unhooks the adapter and
                // protocol events so the view models no longer reference this control.
                DataContext = null;

                _presentationGroupsPanel.DragOver -= OnLayoutsPanelDragOver;
                _presentationGroupsPanel.DragDrop -= OnLayoutsPanelDragDrop;

                if (components != null)
                    components.Dispose();
            }

            base.Dispose(disposing);
        }

        internal IStudyPresenterAdapter DataContext
        {
            get { return _dataContext; }
            // The old context is fully deinitialized while _dataContext still points to it,
            // because DeinitializeCommands reads the protocol back through DataContext.
            set
            {
                // Assigning the same adapter again is a no-op, which avoids tearing down and
                // rebuilding every preview control.
                if (value == _dataContext)
                    return;

                if (_dataContext != null)
                    DeinitializeDataContext(_dataContext);

                _dataContext = value;

                if (_dataContext != null)
                    InitializeDataContext(_dataContext);
            }
        }

        /// <summary>
        /// Fires before the adapter swaps its protocol, while DataContext.HangingProtocol is still
        /// the old instance, so the old subscriptions and preview controls can be removed here.
        /// </summary>
        private void OnDataContextPropertyChanging(object sender, System.ComponentModel.PropertyChangingEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "HangingProtocol":
                    if (DataContext.HangingProtocol != null)
                        DeinitializeHangingProtocol(DataContext.HangingProtocol);
                    break;
            }
        }

        /// <summary>
        /// Pairs with the changing handler: by now HangingProtocol holds the new instance, which is
        /// wired up if it is not null.
        /// </summary>
        private void OnDataContextPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "HangingProtocol":
                    if (DataContext.HangingProtocol != null)
                        InitializeHangingProtocol(DataContext.HangingProtocol);
                    break;
            }
        }

        /// <summary>
        /// Old items are handled before new ones, so a Replace removes the outgoing control first.
        /// New controls are appended to the end of the panel, whatever index the event reports.
        /// </summary>
        private void OnHangingProtocolDisplaySetPresentationGroupsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems != null)
            {
                foreach (PresentationGroupViewModel item in e.OldItems)
                {
                    DisplaySetPresentationGroupRemovedFromHangingProtocol(item);
                }
            }

            if (e.NewItems != null)
            {
                foreach (PresentationGroupViewModel item in e.NewItems)
                {
                    DisplaySetPresentationGroupAddedToHangingProtocol(item);
                }
            }

            // A Reset has no item lists, so every preview control is cleared instead.
            if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                AllDisplaSetPresentationGroupsRemovedFromHangingProtcol();
            }
        }

        /// <summary>
        /// Only Create passes a parameter, the adapter's DICOM files; the other commands execute
        /// with null.
        /// </summary>
        private void OnCreatePresentationGroupActivated(object sender, EventArgs e)
        {
            DataContext.HangingProtocol.CreateDisplaySetPresentationGroupCommand.Execute(
                DataContext.DicomFiles);

            // The service is resolved on each click rather than stored in a field.
            var hangingProtocolManagerService = 
                SeriesStudyPresenterModule.ModuleServiceProvider
                    .Resolve<IHangingProtocolManagerService>();

            // Changes are pushed to the manager only for a protocol it already holds; otherwise
            // they remain only in the view model.
            if (hangingProtocolManagerService.Exists(DataContext.HangingProtocol.InstanceUid))
                hangingProtocolManagerService.UpdateHangingProtocol((Meltavex.Pacs.HangingProtocol.HangingProtocolDefinition)DataContext.HangingProtocol.Model);
        }

        /// <summary>
        /// Re-queries CanExecute(null) whenever the command signals a change, so the link's enabled
        /// state follows the view model.
        /// </summary>
        private void OnCreatePresentationGroupCommandCanExecuteChanged(object sender, EventArgs e)
        {
            _lnkCreatePresentationGroup.Enabled = DataContext.HangingProtocol.CreateDisplaySetPresentationGroupCommand.CanExecute(null);
        }

        /// <summary>
        /// Same pattern as create: run the command, then persist the model if the protocol exists
        /// in the manager.
        /// </summary>
        private void OnRemovePresentationGroupActivated(object sender, EventArgs e)
        {
            DataContext.HangingProtocol.RemoveDisplaySetPresentationGroupCommand.Execute(null);

            var hangingProtocolManagerService =
                SeriesStudyPresenterModule.ModuleServiceProvider
                    .Resolve<IHangingProtocolManagerService>();

            if (hangingProtocolManagerService.Exists(DataContext.HangingProtocol.InstanceUid))
                hangingProtocolManagerService.UpdateHangingProtocol((Meltavex.Pacs.HangingProtocol.HangingProtocolDefinition)DataContext.HangingProtocol.Model);
        }

        private void OnRemovePresentationGroupCommandCanExecuteChanged(object send, EventArgs e)
        {
            _lnkRemovePresentationGroup.Enabled = DataContext.HangingProtocol.RemoveDisplaySetPresentationGroupCommand.CanExecute(null);
        }
        
        /// <summary>
        /// Duplicates the group through the view-model command, then persists the same way as the
        /// other link handlers.
        /// </summary>
        private void OnDuplicatePresentationGroupActivated(object sender, EventArgs e)
        {
            DataContext.HangingProtocol.DuplicateDisplaySetPresentationGroupCommand.Execute(null);

            var hangingProtocolManagerService =
                SeriesStudyPresenterModule.ModuleServiceProvider
                    .Resolve<IHangingProtocolManagerService>();

            if (hangingProtocolManagerService.Exists(DataContext.HangingProtocol.InstanceUid))
                hangingProtocolManagerService.UpdateHangingProtocol((Meltavex.Pacs.HangingProtocol.HangingProtocolDefinition)DataContext.HangingProtocol.Model);
        }

        private void OnDuplicatePresentationGroupCommandCanExecuteChanged(object sender, EventArgs e)
        {
            _lnkDuplicatePresentationGroup.Enabled = DataContext.HangingProtocol.DuplicateDisplaySetPresentationGroupCommand.CanExecute(null);
        }

        /// <summary>
        /// Same pattern as the other link handlers, using the edit command.
        /// </summary>
        private void OnEditPresentationGroupActivated(object sender, EventArgs e)
        {
            DataContext.HangingProtocol.EditDisplaySetPresentationGroupCommand.Execute(null);

            var hangingProtocolManagerService =
                SeriesStudyPresenterModule.ModuleServiceProvider
                    .Resolve<IHangingProtocolManagerService>();

            if (hangingProtocolManagerService.Exists(DataContext.HangingProtocol.InstanceUid))
                hangingProtocolManagerService.UpdateHangingProtocol((Meltavex.Pacs.HangingProtocol.HangingProtocolDefinition)DataContext.HangingProtocol.Model);
        }

        private void OnEditPresentationGroupCommandCanExecuteChanged(object sender, EventArgs e)
        {
            _lnkEditPresentationGroup.Enabled = DataContext.HangingProtocol.EditDisplaySetPresentationGroupCommand.CanExecute(null);
        }

        /// <summary>
        /// Move is offered only when the payload is a group preview control and the pointer is over
        /// a preview control in the panel; elsewhere the effect stays None.
        /// </summary>
        private void OnLayoutsPanelDragOver(object sender, DragEventArgs e)
        {
            e.Effect = DragDropEffects.None;

            if (e.Data.GetDataPresent(typeof(DisplaySetPresentationGroupPreviewControl)))
            {
                // Drag coordinates arrive in screen space and must be converted to client
                // coordinates before hit-testing the panel's children.
                Point pt = _presentationGroupsPanel.PointToClient(new Point(e.X, e.Y));

                if (_presentationGroupsPanel.GetChildAtPoint(pt) is DisplaySetPresentationGroupPreviewControl)
                    e.Effect = DragDropEffects.Move;
            }
        }

        private void OnLayoutsPanelDragDrop(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(typeof(DisplaySetPresentationGroupPreviewControl)))
            {
                DisplaySetPresentationGroupPreviewControl data = (DisplaySetPresentationGroupPreviewControl)e.Data.GetData(typeof(DisplaySetPresentationGroupPreviewControl)); //source control
                Point pt = _presentationGroupsPanel.PointToClient(new Point(e.X, e.Y));
                DisplaySetPresentationGroupPreviewControl c = (DisplaySetPresentationGroupPreviewControl)_presentationGroupsPanel.GetChildAtPoint(pt); //destination control

                // Panel child order is taken to match group order: the source and target positions
                // are the indexes of the dragged and hovered controls.
                int sourceIndex = 0, targetIndex = 0;

                sourceIndex = _presentationGroupsPanel.Controls.IndexOf(data);
                targetIndex = _presentationGroupsPanel.Controls.IndexOf(c);

                // The command takes 1-based positions. For example, dropping the first preview
                // onto the third gives panel indexes 0 and 2, which are sent as SourceIndex 1 and
                // TargetIndex 3.
                RepositionDisplaySetPresentationGroupCommandParams param = new RepositionDisplaySetPresentationGroupCommandParams()
                {
                    SourceIndex = (uint)(sourceIndex + 1),
                    TargetIndex = (uint)(targetIndex + 1)
                };

                // If the command refuses the move, neither the panel nor the model changes.
                if (DataContext.HangingProtocol.RepositionDisplaySetPresentationGroupCommand.CanExecute(param))
                {
                    // The panel is reordered before the command runs, so the visible order already
                    // reflects the move when the model is updated.
                    _presentationGroupsPanel.Controls.SetChildIndex(_presentationGroupsPanel.Controls[sourceIndex], targetIndex);
                    DataContext.HangingProtocol.RepositionDisplaySetPresentationGroupCommand.Execute(param);

                    var hangingProtocolManagerService =
                        SeriesStudyPresenterModule.ModuleServiceProvider
                            .Resolve<IHangingProtocolManagerService>();

                    if (hangingProtocolManagerService.Exists(DataContext.HangingProtocol.InstanceUid))
                        hangingProtocolManagerService.UpdateHangingProtocol((Meltavex.Pacs.HangingProtocol.HangingProtocolDefinition)DataContext.HangingProtocol.Model);
                }
            }
        }

        /// <summary>
        /// An existing protocol is rendered before the change events are hooked, so a later
        /// protocol swap finds it already initialized.
        /// </summary>
        private void InitializeDataContext(IStudyPresenterAdapter dataContext)
        {
            if (dataContext.HangingProtocol != null)
                InitializeHangingProtocol(dataContext.HangingProtocol);

            dataContext.PropertyChanging += OnDataContextPropertyChanging;
            dataContext.PropertyChanged += OnDataContextPropertyChanged;
        }

        /// <summary>
        /// Unsubscribes before tearing down, so no property notification arrives while the protocol
        /// is being cleared.
        /// </summary>
        private void DeinitializeDataContext(IStudyPresenterAdapter dataContext)
        {
            dataContext.PropertyChanging -= OnDataContextPropertyChanging;
            dataContext.PropertyChanged -= OnDataContextPropertyChanged;

            if (dataContext.HangingProtocol != null)
                DeinitializeHangingProtocol(dataContext.HangingProtocol);
        }

        /// <summary>
        /// InitializeCommands reads the protocol through DataContext rather than this parameter, so
        /// it relies on both referring to the same instance.
        /// </summary>
        private void InitializeHangingProtocol(HangingProtocolViewModel hpvm)
        {
            if (_hangingProtocol != hpvm)
            {
                _hangingProtocol = hpvm;

                InitializeCommands();
                UpdateDescriptionText(hpvm.Model);

                // Controls are added in ascending group Number, so panel position and group number
                // line up when the protocol is first shown.
                foreach (PresentationGroupViewModel pg in hpvm.Layouts.OrderBy(o => o.Number))
                {
                    DisplaySetPresentationGroupAddedToHangingProtocol(pg);
                }

                ((INotifyCollectionChanged)hpvm.Layouts).CollectionChanged +=
                    OnHangingProtocolDisplaySetPresentationGroupsCollectionChanged;
            }
        }

        /// <summary>
        /// Resetting _hangingProtocol to null lets the same protocol be initialized again later.
        /// Preview controls are disposed last, after the links have been cleared.
        /// </summary>
        private void DeinitializeHangingProtocol(HangingProtocolViewModel hpvm)
        {
            ((INotifyCollectionChanged)hpvm.Layouts).CollectionChanged -=
                OnHangingProtocolDisplaySetPresentationGroupsCollectionChanged;

            _hangingProtocol = null;

            UpdateDescriptionText(null);

            DeinitializeCommands();
            AllDisplaSetPresentationGroupsRemovedFromHangingProtcol();
        }

        /// <summary>
        /// For each command this subscribes to CanExecuteChanged, then sets the link's caption from
        /// the command view model's Name and its enabled state from CanExecute(null).
        /// </summary>
        private void InitializeCommands()
        {
            bool enabled = false;
            HangingProtocolViewModel hangingProtocol = DataContext.HangingProtocol;

            hangingProtocol.CreateDisplaySetPresentationGroupCommand.CanExecuteChanged +=
                OnCreatePresentationGroupCommandCanExecuteChanged;
            enabled = hangingProtocol.CreateDisplaySetPresentationGroupCommand.CanExecute(null);
            // Each command is cast to ViewModel<ICommand> to reach its Name, so a command of any
            // other type would throw here.
            _lnkCreatePresentationGroup.Text = ((ViewModel<ICommand>)hangingProtocol.CreateDisplaySetPresentationGroupCommand).Name;
            _lnkCreatePresentationGroup.Enabled = enabled;

            hangingProtocol.RemoveDisplaySetPresentationGroupCommand.CanExecuteChanged +=
                OnRemovePresentationGroupCommandCanExecuteChanged;
            enabled = hangingProtocol.RemoveDisplaySetPresentationGroupCommand.CanExecute(null);
            _lnkRemovePresentationGroup.Text = ((ViewModel<ICommand>)hangingProtocol.RemoveDisplaySetPresentationGroupCommand).Name;
            _lnkRemovePresentationGroup.Enabled = enabled;

            hangingProtocol.DuplicateDisplaySetPresentationGroupCommand.CanExecuteChanged +=
                OnDuplicatePresentationGroupCommandCanExecuteChanged;
            enabled = hangingProtocol.DuplicateDisplaySetPresentationGroupCommand.CanExecute(null);
            _lnkDuplicatePresentationGroup.Text = ((ViewModel<ICommand>)hangingProtocol.DuplicateDisplaySetPresentationGroupCommand).Name;
            _lnkDuplicatePresentationGroup.Enabled = enabled;

            hangingProtocol.EditDisplaySetPresentationGroupCommand.CanExecuteChanged +=
               OnEditPresentationGroupCommandCanExecuteChanged;
            enabled = hangingProtocol.EditDisplaySetPresentationGroupCommand.CanExecute(null);
            _lnkEditPresentationGroup.Text = ((ViewModel<ICommand>)hangingProtocol.EditDisplaySetPresentationGroupCommand).Name;
            _lnkEditPresentationGroup.Enabled = enabled;

        }

        /// <summary>
        /// Reverses InitializeCommands: unsubscribes, blanks the captions and disables the links,
        /// leaving none active while no protocol is shown.
        /// </summary>
        private void DeinitializeCommands()
        {
            HangingProtocolViewModel hangingProtocol = DataContext.HangingProtocol;

            hangingProtocol.CreateDisplaySetPresentationGroupCommand.CanExecuteChanged -=
                OnCreatePresentationGroupCommandCanExecuteChanged;
            _lnkCreatePresentationGroup.Text = string.Empty;
            _lnkCreatePresentationGroup.Enabled = false;

            hangingProtocol.RemoveDisplaySetPresentationGroupCommand.CanExecuteChanged -=
                OnRemovePresentationGroupCommandCanExecuteChanged;
            _lnkRemovePresentationGroup.Text = string.Empty;
            _lnkRemovePresentationGroup.Enabled = false;

            hangingProtocol.DuplicateDisplaySetPresentationGroupCommand.CanExecuteChanged -=
                OnDuplicatePresentationGroupCommandCanExecuteChanged;
            _lnkDuplicatePresentationGroup.Text = string.Empty;
            _lnkDuplicatePresentationGroup.Enabled = false;

            hangingProtocol.EditDisplaySetPresentationGroupCommand.CanExecuteChanged -=
               OnEditPresentationGroupCommandCanExecuteChanged;
            _lnkEditPresentationGroup.Text = string.Empty;
            _lnkEditPresentationGroup.Enabled = false;
        }

        /// <summary>
        /// Each group gets its own preview control bound to it. The hand cursor marks it as
        /// draggable and clickable.
        /// </summary>
        private void DisplaySetPresentationGroupAddedToHangingProtocol(PresentationGroupViewModel presentationGroup)
        {
            DisplaySetPresentationGroupPreviewControl layout = new DisplaySetPresentationGroupPreviewControl()
            {
                DataContext = presentationGroup,
                Cursor = System.Windows.Forms.Cursors.Hand
            };

            _presentationGroupsPanel.Controls.Add(layout);
        }

        /// <summary>
        /// Finds the control bound to the group by reference, removes and disposes it, and stops at
        /// the first match.
        /// </summary>
        private void DisplaySetPresentationGroupRemovedFromHangingProtocol(PresentationGroupViewModel presentationGroup)
        {
            foreach (DisplaySetPresentationGroupPreviewControl c in _presentationGroupsPanel.Controls)
            {
                if (c.DataContext == presentationGroup)
                {
                    _presentationGroupsPanel.Controls.Remove(c);
                    c.Dispose();
                    break;
                }
            }
        }

        /// <summary>
        /// The children are copied to a list before Clear so each can still be disposed after it
        /// has left the panel.
        /// </summary>
        private void AllDisplaSetPresentationGroupsRemovedFromHangingProtcol()
        {
            List<DisplaySetPresentationGroupPreviewControl> layoutControls =
                _presentationGroupsPanel.Controls.Cast<DisplaySetPresentationGroupPreviewControl>().ToList();
            _presentationGroupsPanel.Controls.Clear();
            foreach (DisplaySetPresentationGroupPreviewControl c in layoutControls)
            {
                c.Dispose();
            }
        }

        /// <summary>
        /// A null protocol produces an empty description, which is how DeinitializeHangingProtocol
        /// blanks the header.
        /// </summary>
        private void UpdateDescriptionText(HangingProtocol hp)
        {
            string hpDescription = string.Empty;
            if (hp != null)
            {
                hpDescription = string.Format("Layouts for: {0}", hp.ToString());
            }

            _hangingProtocolDescriptionTextBox.Text = hpDescription;
            // Refresh forces an immediate repaint, so the new text shows even if the UI thread
            // stays busy afterwards.
            _hangingProtocolDescriptionTextBox.Refresh();
        }
    }
}
