using System;
using System.Windows.Forms;
using System.Drawing;
using System.Linq;
using System.Collections.Generic;
using System.Collections.Specialized;

using Meltavex.Pacs.SeriesStudyPresenter.ViewModels;
using Meltavex.Pacs.HangingProtocol.ViewModels.Commands;

namespace Meltavex.Pacs.SeriesStudyPresenter.WinForms
{
    /// <summary>
    /// A user interface for involing commands to modify a set of display set presentation groups.
    /// </summary>
    public partial class PreviewDisplaySetPresentationGroupsControl : UserControl
    {
        private HangingProtocolViewModel _dataContext = null;

        /// <summary>
        /// Creates a new instance of the <see cref="PreviewDisplaySetPresentationGroupsControl"/> class.
        /// </summary>
        public PreviewDisplaySetPresentationGroupsControl()
        {
            InitializeComponent();

            // The drag handlers are attached in code and detached in Dispose, next to the other
            // cleanup.
            _pnlPresentationGroups.DragOver += OnLayoutsPanelDragOver;
            _pnlPresentationGroups.DragDrop += OnLayoutsPanelDragDrop;
        }

        /// <summary>
        /// Disposes of all resources used by this instance.
        /// </summary>
        /// <param name="disposing">
        /// A value of <c>true</c> indicates the instance is being disposed; otherwise <c>false</c> to indicate the instance is being finalized.
        /// </param>
        protected override void Dispose(bool disposing)
        {
            if (disposing == true)
            {
                // Clearing the context detaches the command and collection handlers; without it
                // the view model would keep this disposed control alive through those events.
                DataContext = null;

                _pnlPresentationGroups.DragOver -= OnLayoutsPanelDragOver;
                _pnlPresentationGroups.DragDrop -= OnLayoutsPanelDragDrop;

                if (components != null)
                    components.Dispose();
            }

            base.Dispose(disposing);
        }
        /// <summary>
        /// The collection of display set presentation group view models to present.
        /// </summary>
        internal HangingProtocolViewModel DataContext
        {
            get
            {
                return (_dataContext);
            }
            set
            {
                // Setting the same context again does nothing, so event handlers are never
                // attached twice and the previews are not rebuilt.
                if (value != _dataContext)
                {
                    if (_dataContext != null)
                    {
                        DeInitializeDataContext(_dataContext);
                    }

                    // The field is assigned before InitializeDataContext runs because
                    // InitializeCommands reads the DataContext property instead of taking the new
                    // context as a parameter.
                    if ((_dataContext = value) != null)
                    {
                        InitializeDataContext(_dataContext);
                    }
                }
            }
        }
        /// <summary>
        /// A display set presentation group was added or removed to the data context presentation groups collection.
        /// </summary>
        /// <param name="sender">
        /// The collection object sending this event.
        /// </param>
        /// <param name="e">
        /// Any NotifyCollectionEventArg event data.
        /// </param>
        private void OnDataContextDisplaySetPresentationGroupsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Removals are handled before additions, so a Replace event first drops the old
            // preview and then appends the new one.
            if (e.OldItems != null)
            {
                foreach (PresentationGroupViewModel o in e.OldItems)
                {
                    DisplaySetPresentationGroupRemovedFromDataContext(o);
                }
            }

            if (e.NewItems != null)
            {
                foreach (PresentationGroupViewModel o in e.NewItems)
                {
                    DisplaySetPresentationGroupAddedToDataContext(o);
                }
            }

            // A Reset event carries no OldItems, so every preview is removed here instead of in
            // the loop above.
            if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                // The entire collection has been removed so remove all UI controls that depict its elements.
                AllDisplaSetPresentationGroupsRemovedFromDataContext();
            }
        }
        /// <summary>
        /// The create new presentation group link was activated by the user.
        /// </summary>
        /// <param name="sender">
        /// The control sending this event.
        /// </param>
        /// <param name="e">
        /// Any event data.
        /// </param>
        private void OnCreateNewPresentationGroupActivated(object sender, EventArgs e)
        {
            // These handlers assume a DataContext is set; the links stay disabled while there is
            // none, so in normal use they cannot fire without one.
            DataContext.CreateDisplaySetPresentationGroupCommand.Execute(null);
        }
        /// <summary>
        /// The can execute status of the create new presentation group command has changed.
        /// </summary>
        /// <param name="sender">
        /// The command sending this event.
        /// </param>
        /// <param name="e">
        /// Any event data.
        /// </param>
        private void OnCreateNewPresentationGroupCommandCanExecuteChanged(object sender, EventArgs e)
        {
            // The link's Enabled state follows the command, so a disabled link cannot start a
            // command that would refuse to run.
            _lnkCreatePresentationGroup.Enabled = DataContext.CreateDisplaySetPresentationGroupCommand.CanExecute(null);
        }
        /// <summary>
        /// The remove presentation group link was activated by the user.
        /// </summary>
        /// <param name="sender">
        /// The control sending this event.
        /// </param>
        /// <param name="e">
        /// Any event data.
        /// </param>
        private void OnRemovePresentationGroupActivated(object sender, EventArgs e)
        {
            DataContext.RemoveDisplaySetPresentationGroupCommand.Execute(null);
        }
        /// <summary>
        /// The can execute status of the remove presentation group command has changed.
        /// </summary>
        /// <param name="sender">
        /// The command sending this event.
        /// </param>
        /// <param name="e">
        /// Any event data.
        /// </param>
        private void OnRemovePresentationGroupCommandCanExecuteChanged(object send, EventArgs e)
        {
            _lnkRemovePresentationGroup.Enabled = DataContext.RemoveDisplaySetPresentationGroupCommand.CanExecute(null);
        }
        /// <summary>
        /// The duplicate presentation group link was activated by the user.
        /// </summary>
        /// <param name="sender">
        /// The control sending this event.
        /// </param>
        /// <param name="e">
        /// Any event data.
        /// </param>
        private void OnDuplicatePresentationGroupActivated(object sender, EventArgs e)
        {
            DataContext.DuplicateDisplaySetPresentationGroupCommand.Execute(null);
        }
        /// <summary>
        /// The can execute status of the duplicate presentation group command has changed.
        /// </summary>
        /// <param name="sender">
        /// The command sending this event.
        /// </param>
        /// <param name="e">
        /// Any event data.
        /// </param>
        private void OnDuplicatePresentationGroupCommandCanExecuteChanged(object sender, EventArgs e)
        {
            _lnkDuplicatePresentationGroup.Enabled = DataContext.DuplicateDisplaySetPresentationGroupCommand.CanExecute(null);
        }
        /// <summary>
        /// The edit presentation group link was activated by the user.
        /// </summary>
        /// <param name="sender">
        /// The control sending this event.
        /// </param>
        /// <param name="e">
        /// Any event data.
        /// </param>
        private void OnEditPresentationGroupActivated(object sender, EventArgs e)
        {
        }
        /// <summary>
        /// The can execute status of the edit presentation group command has changed.
        /// </summary>
        /// <param name="sender">
        /// The command sending this event.
        /// </param>
        /// <param name="e">
        /// Any event data.
        /// </param>
        private void OnEditPresentationGroupCommandCanExecuteChanged(object sender, EventArgs e)
        {
        }
        /// <summary>
        /// A presentation group preview control was double clicked by the user.
        /// </summary>
        /// <param name="sender">
        /// The preview control.
        /// </param>
        /// <param name="e">
        /// Any event data.
        /// </param>
        private void OnPreviewControlDoubleClicked(object sender, EventArgs e)
        {
        }
        /// <summary>
        /// Providing support for real-time changes with Drag/drop with Escape key press.
        /// if the escape key was pressed while dragging the the item then we need to tell the drag and 
        /// drop operation to stop
        /// </summary>
        /// <param name="sender">
        /// The control sending this event.
        /// </param>
        /// <param name="e">
        /// Any query continue drag event data.
        /// </param>
        private void OnLayoutPreviewPanelQueryContinueDrag(object sender, QueryContinueDragEventArgs e)
        {
            // Pressing Escape during a drag cancels it, so no DragDrop is raised and the order
            // stays as it was.
            if (e.EscapePressed == true)
                e.Action = DragAction.Cancel;
        }
        /// <summary>
        /// Called when something is dragged and dropped over the panel showing the preview layouts in this dialog.
        /// </summary>
        /// <param name="sender">
        /// The preview panel sending this event.
        /// </param>
        /// <param name="e">
        /// Any event data.
        /// </param>
        private void OnLayoutsPanelDragOver(object sender, DragEventArgs e)
        {
            e.Effect = DragDropEffects.None;

            // Only a dragged preview control is accepted; any other data leaves the effect at
            // None, so the cursor shows that a drop is not allowed.
            if (e.Data.GetDataPresent(typeof(DisplaySetPresentationGroupPreviewControl)))
            {
                // Drag event coordinates are in screen pixels, while GetChildAtPoint expects
                // coordinates relative to the panel.
                Point coord = _pnlPresentationGroups.PointToClient(new Point(e.X, e.Y));
                // A move is offered only while the pointer is over another preview, which keeps
                // the later drop handler from getting an empty spot as its target.
                DisplaySetPresentationGroupPreviewControl source = _pnlPresentationGroups.GetChildAtPoint(coord) as DisplaySetPresentationGroupPreviewControl;
                if (source != null)
                    e.Effect = DragDropEffects.Move;
            }
        }
        /// <summary>
        /// Called when something is dragged and dropped onto the panel showing the preview layouts in this dialog.
        /// </summary>
        /// <param name="sender">
        /// The preview panel sending this event.
        /// </param>
        /// <param name="e">
        /// Any event data.
        /// </param>
        private void OnLayoutsPanelDragDrop(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(typeof(DisplaySetPresentationGroupPreviewControl)))
            {
                DisplaySetPresentationGroupPreviewControl source = (DisplaySetPresentationGroupPreviewControl)e.Data.GetData(typeof(DisplaySetPresentationGroupPreviewControl));

                Point coord = _pnlPresentationGroups.PointToClient(new Point(e.X, e.Y));
                // GetChildAtPoint can return null or a non-preview child when the drop lands on
                // empty panel space; the cast then gives null or throws, and IndexOf(null) yields
                // -1, so TargetIndex becomes 0 after the +1 shift.
                DisplaySetPresentationGroupPreviewControl target = (DisplaySetPresentationGroupPreviewControl)_pnlPresentationGroups.GetChildAtPoint(coord);

                int oldIndex = 0;
                int newIndex=0;
                
                oldIndex =  _pnlPresentationGroups.Controls.IndexOf(source);                
                newIndex =  _pnlPresentationGroups.Controls.IndexOf(target);
                
                // The command takes one-based positions while the panel's child collection is
                // zero-based, so a preview at panel index 2 is sent as position 3. The uint cast
                // turns an index of -1 into 0, never into a negative value.
                RepositionDisplaySetPresentationGroupCommandParams paramsForCommand = new RepositionDisplaySetPresentationGroupCommandParams() 
                                                                                        { SourceIndex =  (uint)(oldIndex+1) , 
                                                                                          TargetIndex= (uint)(newIndex+1)};

                if (DataContext.RepositionDisplaySetPresentationGroupCommand.CanExecute(paramsForCommand))
                {
                    // The panel order is changed before the command runs, so the previews already
                    // show the new order when the view model reacts; the move is only made when
                    // CanExecute accepts these same parameters.
                    _pnlPresentationGroups.Controls.SetChildIndex(_pnlPresentationGroups.Controls[oldIndex], newIndex);
                    DataContext.RepositionDisplaySetPresentationGroupCommand.Execute(paramsForCommand);
                }

            }
        }
        /// <summary>
        /// Initializes the data context for this user control.
        /// </summary>
        /// <param name="dataContext">
        /// The data context to initialize.
        /// </param>
        private void InitializeDataContext(HangingProtocolViewModel dataContext)
        {
            InitializeCommands();

            // Previews are added in order of their Number, so the panel order matches the layout
            // numbering from the start. Later additions are appended at the end, whatever their
            // number.
            foreach (PresentationGroupViewModel presentationGroup in dataContext.Layouts.OrderBy(o => o.Number))
            {
                DisplaySetPresentationGroupAddedToDataContext(presentationGroup);
            }

            ((INotifyCollectionChanged)dataContext.Layouts).CollectionChanged += OnDataContextDisplaySetPresentationGroupsCollectionChanged;
        }
        /// <summary>
        /// De-initializes the specified data context.
        /// </summary>
        /// <param name="dataContext">
        /// The data context to de-initialize.
        /// </param>
        private void DeInitializeDataContext(HangingProtocolViewModel dataContext)
        {
            ((INotifyCollectionChanged)dataContext.Layouts).CollectionChanged -= OnDataContextDisplaySetPresentationGroupsCollectionChanged;

            // DeinitializeCommands reads the DataContext property, not the parameter. The setter
            // calls this method before it assigns the new value, so the property still holds the
            // old context at this point.
            DeinitializeCommands();

            AllDisplaSetPresentationGroupsRemovedFromDataContext();
        }
        /// <summary>
        /// Initializes all commands used by this control.
        /// </summary>
        private void InitializeCommands()
        {
            // Each link gets its label text from the command's Name and starts with the command's
            // current CanExecute result. Handlers are attached first, so a later CanExecute change
            // also reaches the link.
            bool canExecute = false;
            HangingProtocolViewModel hangingProtocol = DataContext;

            hangingProtocol.CreateDisplaySetPresentationGroupCommand.CanExecuteChanged += OnCreateNewPresentationGroupCommandCanExecuteChanged;
            canExecute = hangingProtocol.CreateDisplaySetPresentationGroupCommand.CanExecute(null);
            _lnkCreatePresentationGroup.Text = hangingProtocol.CreateDisplaySetPresentationGroupCommand.Name;
            _lnkCreatePresentationGroup.Enabled = canExecute;

            hangingProtocol.RemoveDisplaySetPresentationGroupCommand.CanExecuteChanged += OnRemovePresentationGroupCommandCanExecuteChanged;
            canExecute = hangingProtocol.RemoveDisplaySetPresentationGroupCommand.CanExecute(null);
            _lnkRemovePresentationGroup.Text = hangingProtocol.RemoveDisplaySetPresentationGroupCommand.Name;
            _lnkRemovePresentationGroup.Enabled = canExecute;

            hangingProtocol.DuplicateDisplaySetPresentationGroupCommand.CanExecuteChanged += OnDuplicatePresentationGroupCommandCanExecuteChanged;
            canExecute = hangingProtocol.DuplicateDisplaySetPresentationGroupCommand.CanExecute(null);
            _lnkDuplicatePresentationGroup.Text = hangingProtocol.DuplicateDisplaySetPresentationGroupCommand.Name;
            _lnkDuplicatePresentationGroup.Enabled = canExecute;

            hangingProtocol.EditDisplaySetPresentationGroupCommand.CanExecuteChanged += OnEditPresentationGroupCommandCanExecuteChanged;
            canExecute = hangingProtocol.EditDisplaySetPresentationGroupCommand.CanExecute(null);
            _lnkEditPresentationGroup.Text = hangingProtocol.EditDisplaySetPresentationGroupCommand.Name;
            _lnkEditPresentationGroup.Enabled = canExecute;
        }
        /// <summary>
        /// De-initializes all commands used by this control.
        /// </summary>
        private void DeinitializeCommands()
        {
            HangingProtocolViewModel hangingProtocol = DataContext;

            hangingProtocol.CreateDisplaySetPresentationGroupCommand.CanExecuteChanged -= OnCreateNewPresentationGroupCommandCanExecuteChanged;
            // With no context, each link is emptied and disabled, so no command can be started
            // without a view model behind it.
            _lnkCreatePresentationGroup.Text = String.Empty;
            _lnkCreatePresentationGroup.Enabled = false;

            hangingProtocol.RemoveDisplaySetPresentationGroupCommand.CanExecuteChanged -= OnRemovePresentationGroupCommandCanExecuteChanged;
            _lnkRemovePresentationGroup.Text = String.Empty;
            _lnkRemovePresentationGroup.Enabled = false;

            hangingProtocol.DuplicateDisplaySetPresentationGroupCommand.CanExecuteChanged -= OnDuplicatePresentationGroupCommandCanExecuteChanged;
            _lnkDuplicatePresentationGroup.Text = String.Empty;
            _lnkDuplicatePresentationGroup.Enabled = false;

            hangingProtocol.EditDisplaySetPresentationGroupCommand.CanExecuteChanged -= OnEditPresentationGroupCommandCanExecuteChanged;
            _lnkEditPresentationGroup.Text = String.Empty;
            _lnkEditPresentationGroup.Enabled = false;
        }
        /// <summary>
        /// A new display set presentation group has been added to the collection of presentation groups
        /// in the data context of this user control.
        /// </summary>
        /// <param name="presentationGroup">
        /// The display set presentation group view model that was added to the collection and that must
        /// be represented in the UI with an additional display set presentation group preview control.
        /// </param>
        private void DisplaySetPresentationGroupAddedToDataContext(PresentationGroupViewModel presentationGroup)
        {
            // A new preview is appended at the end of the panel, and its double click is hooked so
            // that it can be unhooked again when the preview is removed.
            DisplaySetPresentationGroupPreviewControl previewControl = new DisplaySetPresentationGroupPreviewControl()
            {
                DataContext = presentationGroup,
                Cursor = Cursors.Hand
            };

            previewControl.DoubleClick += OnPreviewControlDoubleClicked;

            _pnlPresentationGroups.Controls.Add(previewControl);
        }
        /// <summary>
        /// A display set presentation group has been removed from the display set presentation group collection
        /// in the data context of this control.
        /// </summary>
        /// <param name="presentationGroup">
        /// The display set presentation group view model that was removed; this is the represented display set presentation
        /// group of a user control which is confirmed through the Equals operator.
        /// </param>
        private void DisplaySetPresentationGroupRemovedFromDataContext(PresentationGroupViewModel presentationGroup)
        {
            // This loop casts every panel child to a preview control, so the panel must hold only
            // previews. It stops after the first match, so a layout is expected to have only one
            // preview.
            foreach (DisplaySetPresentationGroupPreviewControl previewControl in _pnlPresentationGroups.Controls)
            {
                if (previewControl.DataContext == presentationGroup)
                {
                    // The preview is removed from the panel before it is disposed, and the loop
                    // exits right after, because changing Controls during the foreach would break
                    // the enumeration on the next step.
                    _pnlPresentationGroups.Controls.Remove(previewControl);
                    previewControl.DoubleClick -= OnPreviewControlDoubleClicked;
                    previewControl.Dispose();
                    break;
                }
            }
        }
        /// <summary>
        /// The display set presentation group collection has been removed in its entirety from
        /// the data context of this control.
        /// </summary>
        private void AllDisplaSetPresentationGroupsRemovedFromDataContext()
        {
            // The previews are copied into a list before Clear, so they can still be unhooked and
            // disposed afterwards. Controls.Clear removes them from the panel but does not dispose
            // them.
            List<DisplaySetPresentationGroupPreviewControl> previewControls = _pnlPresentationGroups.Controls.Cast<DisplaySetPresentationGroupPreviewControl>().ToList();
            _pnlPresentationGroups.Controls.Clear();
            foreach (DisplaySetPresentationGroupPreviewControl previewControl in previewControls)
            {
                previewControl.DoubleClick -= OnPreviewControlDoubleClicked;
                previewControl.Dispose();
            }
        }
    }
}
