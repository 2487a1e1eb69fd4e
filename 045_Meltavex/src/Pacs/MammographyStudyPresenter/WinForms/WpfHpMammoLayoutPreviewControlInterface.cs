using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Windows.Input;
using System.Globalization;
using Meltavex.Common.ComponentModel;
using Meltavex.Common.DicomData;
using Meltavex.Pacs.HangingProtocol;
using Meltavex.Pacs.HangingProtocol.ViewModels.Commands;
using Meltavex.Pacs.MammographyStudyPresenter.Commands;
using Meltavex.Pacs.MammographyStudyPresenter.Models;
using Meltavex.Pacs.PacsViewer.Extensions;
using Meltavex.Pacs.StudyBrowserView.ViewModels;
using Meltavex.Pacs.StudyBrowserView.ViewModels.HPLayouts;
using Meltavex.Pacs.StudyBrowserView.Models.HPLayouts;
using Meltavex.Pacs.StudyBrowserView.Messages;
using Meltavex.Pacs.StudyBrowserView.Messages.MessageDataTypes.HangingProtocols;
using Meltavex.Pacs.StudyBrowserView.Messages.Mediators;
using Meltavex.Instrumentation;
using Meltavex.Applications.PacsViewer;
using Meltavex.Applications.PacsViewer.DicomViewer.Messages.Mediators;

namespace Meltavex.Pacs.MammographyStudyPresenter.WinForms
{
    /// <summary>
    /// Control to display preview and provide navigation and selection of mammo hanging protocol
    /// </summary>
    public sealed class WpfHpMammoLayoutPreviewControlInterface : UserControl
    {
        /// <summary>
        /// The data context displayed in the control
        /// </summary>
        private MammographyStudyPresenterAdapter _dataContext;

        /// <summary>
        /// The hanging protocol currently hooked by the control
        /// </summary>
        private HangingProtocolDefinitionViewModel _hangingProtocol;

        /// <summary>
        /// Command used to manage the mammo workflow settings
        /// </summary>
        private CommandViewModel _editSettingsCmd;

        /// <summary>
        /// Command used to apply the next presentation group
        /// </summary>
        private ICommand _applyNextPresentationGroupCmd;

        /// <summary>
        /// Command used to apply the previous presentation group
        /// </summary>
        private ICommand _applyPreviousPresentationGroupCmd;

        /// <summary>
        /// Separator placed between the names in the workflow sequence description
        /// </summary>
        private const string SequenceSeparator = " -> ";

        /// <summary>
        /// Components container
        /// </summary>
        private Container _components;

        /// <summary>
        /// Constructs a new instance
        /// </summary>
        internal WpfHpMammoLayoutPreviewControlInterface()
        {
            InitializeComponent();

            // Registrations are keyed by this control's type, so clearing first drops any handlers
            // left by another instance and prevents duplicate delivery.
            ClearRegisteredMessages();
            RegisterMessages();
        }

        /// <summary>
        /// Builds out the controls from the hp to display on the main view
        /// </summary>
        private readonly List<HpMammoLayoutItemViewModel> _hpMammoItemViewModels = new List<HpMammoLayoutItemViewModel>();

        /// <summary>
        /// Initializes the components of the control
        /// </summary>
        private void InitializeComponent()
        {
            _components = new Container();
        }

        /// <summary>
        /// Releases the resources used by the control
        /// </summary>
        /// <param name="disposing">True when called from Dispose</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && _components != null)
                _components.Dispose();

            // Mediator registrations are not cleared on dispose. They stay bound through the type
            // key.
            base.Dispose(disposing);
        }

        /// <summary>
        /// Registers the messages the control listens to
        /// </summary>
        private void RegisterMessages()
        {
            InternalViewerMediator.Instance.Register(InternalViewerMessages.SetMammographyHangingProtocol, OnSetMammographyHangingProtocol, typeof(WpfHpMammoLayoutPreviewControlInterface));
            InternalViewerMediator.Instance.Register(InternalViewerMessages.HpMammoSetPreviousPresentation, OnHpMammoSetPreviousPresentation, typeof(WpfHpMammoLayoutPreviewControlInterface));
            InternalViewerMediator.Instance.Register(InternalViewerMessages.HpMammoSetNextPresentation, OnHpMammoSetNextPresentation, typeof(WpfHpMammoLayoutPreviewControlInterface));
            InternalViewerMediator.Instance.Register(InternalViewerMessages.MammographyHangingProtocolRefresh, OnMammographyHangingProtocolRefresh, typeof(WpfHpMammoLayoutPreviewControlInterface));

            StudyBrowserOutgoingMediator.Instance.Register(StudyBrowserOutgoingMessages.HpMammoItemClicked, OnHpMammoItemClicked, typeof(WpfHpMammoLayoutPreviewControlInterface));
            StudyBrowserOutgoingMediator.Instance.Register(StudyBrowserOutgoingMessages.HpMammoManageWorkflow, OnManageHpMammoWorkflowRequested, typeof(WpfHpMammoLayoutPreviewControlInterface));
            StudyBrowserOutgoingMediator.Instance.Register(StudyBrowserOutgoingMessages.HpMammoApplyPrevious, OnApplyPreviousRequested, typeof(WpfHpMammoLayoutPreviewControlInterface));
            StudyBrowserOutgoingMediator.Instance.Register(StudyBrowserOutgoingMessages.HpMammoApplyNext, OnApplyNextRequested, typeof(WpfHpMammoLayoutPreviewControlInterface));
            StudyBrowserOutgoingMediator.Instance.Register(StudyBrowserOutgoingMessages.HpMammoDragDrop, OnHpMammoDragDrop, typeof(WpfHpMammoLayoutPreviewControlInterface));
            StudyBrowserOutgoingMediator.Instance.Register(StudyBrowserOutgoingMessages.HpMammoDetermineSelectedItem, OnHpMammoDetermineSelectedItem, typeof(WpfHpMammoLayoutPreviewControlInterface));
        }

        /// <summary>
        /// Clears the messages registered by the control
        /// </summary>
        private void ClearRegisteredMessages()
        {
            InternalViewerMediator.Instance.ClearType(InternalViewerMessages.SetMammographyHangingProtocol, typeof(WpfHpMammoLayoutPreviewControlInterface));
            InternalViewerMediator.Instance.ClearType(InternalViewerMessages.HpMammoSetPreviousPresentation, typeof(WpfHpMammoLayoutPreviewControlInterface));
            InternalViewerMediator.Instance.ClearType(InternalViewerMessages.HpMammoSetNextPresentation, typeof(WpfHpMammoLayoutPreviewControlInterface));
            InternalViewerMediator.Instance.ClearType(InternalViewerMessages.MammographyHangingProtocolRefresh, typeof(WpfHpMammoLayoutPreviewControlInterface));

            StudyBrowserOutgoingMediator.Instance.ClearType(StudyBrowserOutgoingMessages.HpMammoItemClicked, typeof(WpfHpMammoLayoutPreviewControlInterface));
            StudyBrowserOutgoingMediator.Instance.ClearType(StudyBrowserOutgoingMessages.HpMammoManageWorkflow, typeof(WpfHpMammoLayoutPreviewControlInterface));
            StudyBrowserOutgoingMediator.Instance.ClearType(StudyBrowserOutgoingMessages.HpMammoApplyPrevious, typeof(WpfHpMammoLayoutPreviewControlInterface));
            StudyBrowserOutgoingMediator.Instance.ClearType(StudyBrowserOutgoingMessages.HpMammoApplyNext, typeof(WpfHpMammoLayoutPreviewControlInterface));
            StudyBrowserOutgoingMediator.Instance.ClearType(StudyBrowserOutgoingMessages.HpMammoDragDrop, typeof(WpfHpMammoLayoutPreviewControlInterface));
            StudyBrowserOutgoingMediator.Instance.ClearType(StudyBrowserOutgoingMessages.HpMammoDetermineSelectedItem, typeof(WpfHpMammoLayoutPreviewControlInterface));
        }
      
        /// <summary>
        /// Gets or sets the data context to display in the control
        /// </summary>
        internal MammographyStudyPresenterAdapter DataContext
        {
            get
            {
                return (_dataContext);
            }

            set
            {
                // Re-assigning the same instance is a no-op. This keeps events and mediator
                // registrations from being hooked twice.
                if (value != _dataContext)
                {
                    if (_dataContext != null)
                        DeinitializeDataContext(_dataContext);


                    // Assignment and test happen in one expression: the new value is stored first,
                    // and initialization only runs for a non-null value. Setting null just
                    // detaches the old context.
                    if ((_dataContext = value) != null)
                        InitializeDataContext(_dataContext);
                }
            }
        }

        /// <summary>
        /// Communicates with the mammo hanging protocol to display it on the configuration screen
        /// </summary>
        /// <param name="obj"></param>
        private void OnHpMammoDetermineSelectedItem(object obj)
        {
            // This re-sends the current selection so the configuration screen matches the data
            // context. DataContext must already be set, or this throws.
            HangingProtocolViewIncomingContextMediator.Instance.NotifyColleagues(HangingProtocolViewContextIncomingMessages.HpMammoItemSelected, GetHashCode(), DataContext.HangingProtocol.SelectedPresentationGroup, true);
        }


        /// <summary>
        /// The mammo hanging protocol selected item has changed
        /// </summary>
        /// <param name="obj"></param>
        private void OnHpMammoItemClicked(object obj)
        {
            if (obj is DisplaySetPresentationGroupDefinitionViewModel selectedDisplaySetPresentationGroup)
            {
                // The group is marked selected first, so the notice reports the data context's
                // SelectedPresentationGroup rather than the clicked object directly.
                selectedDisplaySetPresentationGroup.IsSelected = true;
                HangingProtocolViewIncomingContextMediator.Instance.NotifyColleagues(HangingProtocolViewContextIncomingMessages.HpMammoItemSelected, GetHashCode(), DataContext.HangingProtocol.SelectedPresentationGroup, true);
            }
        }
        #region Data Context Event Handlers

        /// <summary>
        /// Handles changes to data context properties (which disconnects portions)
        /// </summary>
        /// <param name="sender">Object initiating the event</param>
        /// <param name="e">Event data</param>
        private void OnDataContextPropertyChanging(
            object sender,
            PropertyChangingEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "HangingProtocol":
                    {
                        // The old protocol is still available during PropertyChanging, so it is
                        // unhooked here before it gets replaced.
                        if (DataContext.HangingProtocol != null)
                            DeinitializeHangingProtocol(DataContext.HangingProtocol);
                        break;
                    }

            }
        }

        /// <summary>
        /// Handles changes to data context properties (which connects portions)
        /// </summary>
        /// <param name="sender">Object initiating the event</param>
        /// <param name="e">Event data</param>
        private void OnDataContextPropertyChanged(
            object sender,
            PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "HangingProtocol":
                    {
                        // The new protocol is hooked after the change. A null protocol leaves the
                        // control detached until one is set.
                        if (DataContext.HangingProtocol != null)
                            InitializeHangingProtocol(DataContext.HangingProtocol);
                        break;
                    }
            }
        }

        /// <summary>
        /// Handles inner imaging display set group updates
        /// </summary>
        /// <param name="sender">Object initiating the event</param>
        /// <param name="e">Event data</param>
        private void OnHangingProtocolDisplaySetPresentationGroupsCollectionChanged(
            object sender,
            System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // Handle removed image sets
            if (e.OldItems != null)
            {
                // Removals are handled before additions, so a Replace action first drops the old
                // item and then appends the new one at the end of the list.
                foreach (DisplaySetPresentationGroupDefinitionViewModel removedPresentationGroup in e.OldItems)
                {
                    DisplaySetPresentationGroupRemovedFromHangingProtocol(removedPresentationGroup);
                }
            }

            // Handle added image sets
            if (e.NewItems != null)
            {
                foreach (DisplaySetPresentationGroupDefinitionViewModel addedPresentationGroup in e.NewItems)
                {
                    DisplaySetPresentationGroupAddedToHangingProtocol(addedPresentationGroup);
                }
            }

            // Handle the removal of all imaging display sets
            if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Reset)
            {
                // Reset carries no old items, so the whole list is cleared here instead.
                AllDisplaySetPresentationGroupsRemovedFromHangingProtcol();
            }
        }

        #endregion


        /// <summary>
        /// Apply the next step in the mammo hanging protocol workflow
        /// </summary>
        /// <param name="obj"></param>
        private void OnHpMammoSetNextPresentation(object obj)
        {
            // Update
            if (obj is DisplaySetPresentationGroupDefinitionViewModel hpMammoPresentation)
            {
                HangingProtocolViewIncomingContextMediator.Instance.NotifyColleagues(HangingProtocolViewContextIncomingMessages.HpMammoItemSelected, GetHashCode(), hpMammoPresentation, true);
            }
        }

        private void OnApplyNextRequested(object obj)
        {
            try
            {
                // Failures of the step command are logged as warnings and swallowed, so the
                // selection notice below is still sent with whatever group is now selected.
                CommandProcessor.StudyForm_MammoPresenterNextStep();
            }
            catch (Exception ex)
            {
                Logging.Default.Warning("Exception occurred when executing Apply Next operation", ex);
            }

            // The step command runs even without a hooked hanging protocol. Only the selection
            // notice is skipped, since there is no selected group to report.
            if (_hangingProtocol == null)
                return;

            HangingProtocolViewIncomingContextMediator.Instance.NotifyColleagues(HangingProtocolViewContextIncomingMessages.HpMammoItemSelected, GetHashCode(), _hangingProtocol.SelectedPresentationGroup, true);
        }

        private void OnApplyNextCommandCanExecuteChanged(
            object sender,
            EventArgs e)
        {
            // Get command state
            var isEnabled = _applyNextPresentationGroupCmd.CanExecute(null);

            // Notify observers the command
            // has changed state
            HangingProtocolViewIncomingMediator.Instance.NotifyColleagues(HangingProtocolViewIncomingMessages.NavigateNextCommand, isEnabled);
        }


        /// <summary>
        /// Performs the logic needed to update the control when the HP Mammo Set Previous Presentation
        /// message is received.
        /// </summary>
        /// <param name="obj"></param>
        private void OnHpMammoSetPreviousPresentation(object obj)
        {
            // Update
            if (obj is DisplaySetPresentationGroupDefinitionViewModel hpMammoPresentation)
            {
                HangingProtocolViewIncomingContextMediator.Instance.NotifyColleagues(HangingProtocolViewContextIncomingMessages.HpMammoItemSelected, GetHashCode(), hpMammoPresentation, true);
            }
        }

        private void OnApplyPreviousRequested(object obj)
        {
            try
            {
                CommandProcessor.StudyForm_MammoPresenterPreviousStep();
            }
            catch (Exception ex)
            {
                Logging.Default.Warning("Exception occurred when executing Apply Previous" +
            " operation. Layout changed during navigation of the work flow.", ex);
            }

            if (_hangingProtocol == null)
                return;

            HangingProtocolViewIncomingContextMediator.Instance.NotifyColleagues(HangingProtocolViewContextIncomingMessages.HpMammoItemSelected, GetHashCode(), _hangingProtocol.SelectedPresentationGroup, true);
        }

        private void OnApplyPreviousCommandCanExecuteChanged(
            object sender,
            EventArgs e)
        {

            // Get command state
            var isEnabled = _applyPreviousPresentationGroupCmd.CanExecute(null);

            // Notify observers the command
            // has changed state
            HangingProtocolViewIncomingMediator.Instance.NotifyColleagues(HangingProtocolViewIncomingMessages.NavigatePreviousCommand, isEnabled);
        }

        private void OnManageHpMammoWorkflowRequested(object obj)
        {
            try
            {
                _editSettingsCmd.Execute(null);
            }
            catch (Exception ex)
            {
                Logging.Default.Warning("Exception occurred when executing Manage Work flow operation. Layout changed during navigation of the work flow.", ex);
            }
        }


        private void OnManageWorkflowCommandCanExecuteChanged(
            object sender,
            EventArgs e)
        {

            // Get command state
            var isEnabled = _editSettingsCmd.CanExecute(null);

            // Notify observers the command
            // has changed state
            HangingProtocolViewIncomingMediator.Instance.NotifyColleagues(HangingProtocolViewIncomingMessages.IsManageCommandAvailable, isEnabled);
        }

        /// <summary>
        /// Performs the logic needed to reorder the mammo presentation groups when a
        /// drag and drop message is received.
        /// </summary>
        /// <param name="obj"></param>
        private void OnHpMammoDragDrop(object obj)
        {
            // Exactly two indices are required, source then target. Any other payload type or
            // count is ignored without logging.
            if (!(obj is List<uint> dragDropSequence) || dragDropSequence.Count != 2)
                return;

            // The first item is the source and the second is the destination
            var sourceIndex = dragDropSequence[0];
            var destinationIndex = dragDropSequence[1];
            DoDrapDropMammoCommon(sourceIndex, destinationIndex);
        }

        private void DoDrapDropMammoCommon(uint sourceIndex, uint destinationIndex)
        {
            try
            {
                var commandParams = new RepositionDisplaySetPresentationGroupCommandParams
                {
                    SourceIndex = sourceIndex,
                    TargetIndex = destinationIndex
                };

                // The CanExecute check is made with the same parameters that are executed next, so
                // an invalid source or target index returns quietly instead of reaching Execute.
                if (DataContext == null || DataContext.HangingProtocol == null ||
                    !DataContext.HangingProtocol.RepositionDisplaySetPresentationGroupCommand.CanExecute(
                        commandParams))
                    return;

                DataContext.HangingProtocol.RepositionDisplaySetPresentationGroupCommand.Execute(commandParams);


                // Find and update the hanging protocol to the settings so we are not doing this logic here
                // Save changed
                var found =
                    DataContext.Settings.HangingProtocolSequence.Single(o => o.InstanceUid == DataContext.HangingProtocol.InstanceUid);

                var index =
                    DataContext.Settings.HangingProtocolSequence.IndexOf(found);

                // Update the hanging protocol
                DataContext.Settings.HangingProtocolSequence[index] = DataContext.HangingProtocol.Model.Clone() as Models.HangingProtocol;


                UpdateHpMammoToBrowser(DataContext.HangingProtocol);
            }
            catch (Exception ex)
            {
                Logging.Default.Error("Drap and Drop for Mammo hanging protocol in study browser reported an exception.", ex);
            }
        }

        /// <summary>
        /// Initializes the data context
        /// </summary>
        /// <param name="dataContext"></param>
        private void InitializeDataContext(MammographyStudyPresenterAdapter dataContext)
        {
            // Initialize the hanging protocol portion of things
            if (dataContext.HangingProtocol != null)
                InitializeHangingProtocol(dataContext.HangingProtocol);

            // Hook up data context events we care about
            dataContext.PropertyChanging += OnDataContextPropertyChanging;
            dataContext.PropertyChanged += OnDataContextPropertyChanged;

            // Initialize commands
            InitializeCommands();

            // Setup messaging
            RegisterMessages();
        }

        /// <summary>
        /// De-initializes the data context
        /// </summary>
        /// <param name="dataContext"></param>
        private void DeinitializeDataContext(MammographyStudyPresenterAdapter dataContext)
        {
            // Unhook outer data context events (both should be disconnected)
            dataContext.PropertyChanging -= OnDataContextPropertyChanging;
            dataContext.PropertyChanged -= OnDataContextPropertyChanged;

            // Clear the commands
            DeinitializeCommands();

            // Clear the nested hanging protocol
            if (dataContext.HangingProtocol != null)
                DeinitializeHangingProtocol(dataContext.HangingProtocol);

            // Disconnect messaging
            ClearRegisteredMessages();
        }

        /// <summary>
        /// Initializes the items in the hanging protocol interface
        /// </summary>
        /// <param name="hpvm"></param>
        private void InitializeHangingProtocol(HangingProtocolDefinitionViewModel hpvm)
        {
            // Re-initializing the same hanging protocol would subscribe CollectionChanged a second
            // time and rebuild the browser twice.
            if (ReferenceEquals(_hangingProtocol, hpvm))
                return;

            // Store the reference to the hanging protocol
            _hangingProtocol = hpvm;

            // Hook to any events needed on the hanging protocol
            hpvm.PresentationGroupsSequence.CollectionChanged += OnHangingProtocolDisplaySetPresentationGroupsCollectionChanged;

            // Update the hp mammo panel control to enable the controls
            HangingProtocolViewIncomingMediator.Instance.NotifyColleagues(HangingProtocolViewIncomingMessages.EnableHPLayoutControls, GetHashCode());
            UpdateHpMammoToBrowser(hpvm);
        }



        /// <summary>
        /// De-initializes the items in the hanging protocol interface
        /// </summary>
        /// <param name="hpvm"></param>
        private void DeinitializeHangingProtocol(HangingProtocolDefinitionViewModel hpvm)
        {
            // Unhook any necessary events on the hanging protocol
            hpvm.PresentationGroupsSequence.CollectionChanged -= OnHangingProtocolDisplaySetPresentationGroupsCollectionChanged;

            // Forget the reference
            _hangingProtocol = null;

            UpdateDescriptionText(String.Empty);
            AllDisplaySetPresentationGroupsRemovedFromHangingProtcol();
            // The browser is refreshed with no items after the list is cleared, so stale
            // thumbnails of the old protocol are not left on screen.
            HangingProtocolViewIncomingContextMediator.Instance.NotifyColleagues(HangingProtocolViewContextIncomingMessages.HpClearAndHideAllPanels, GetHashCode(), null, true);
        }

        /// <summary>
        /// Initializes the commands used by the control (including hooking the property
        /// change monitors)
        /// </summary>
        /// <remarks>
        /// Should only be called from the data context setter
        /// </remarks>
        private void InitializeCommands()
        {
            _editSettingsCmd = new CommandViewModel(
                new EditSettingsCommand(DataContext.Settings))
            {
                Name = Strings.MammographyManageWorkflowCommandName,
                Description = Strings.MammographyManageWorkflowCommandDescription
            };
            _editSettingsCmd.CanExecuteChanged += OnManageWorkflowCommandCanExecuteChanged;
            // The handler is called once by hand so observers get the current enabled state now,
            // not only on the next CanExecuteChanged. Passing null for sender and args is fine
            // because the handler ignores both.
            OnManageWorkflowCommandCanExecuteChanged(null, null);


            _applyNextPresentationGroupCmd =  DataContext.MammoNavigationtionNext;
            _applyNextPresentationGroupCmd.CanExecuteChanged += OnApplyNextCommandCanExecuteChanged;
            // Same immediate state push for Next. This assumes the data context supplies a
            // non-null navigation command.
            OnApplyNextCommandCanExecuteChanged(null, null);

            _applyPreviousPresentationGroupCmd = DataContext.MammoNavigationtionPrevious;
            _applyPreviousPresentationGroupCmd.CanExecuteChanged += OnApplyPreviousCommandCanExecuteChanged;
            OnApplyPreviousCommandCanExecuteChanged(null, null);
        }

        /// <summary>
        /// De-initializes the commands used by the control (including dehooking the property
        /// change monitors)
        /// </summary>
        /// <remarks>
        /// Should only be called from the data context setter
        /// </remarks>
        private void DeinitializeCommands()
        {
            // This assumes InitializeCommands has run. Called with a context that was never
            // initialized, the dereference here throws.
            _editSettingsCmd.CanExecuteChanged -= OnManageWorkflowCommandCanExecuteChanged;
            _editSettingsCmd = null;

            // The navigation commands belong to the data context and are only unhooked, not
            // nulled. Their handlers can still read the previous context's commands until the next
            // initialization.
            _applyNextPresentationGroupCmd.CanExecuteChanged -= OnApplyNextCommandCanExecuteChanged;
            _applyPreviousPresentationGroupCmd.CanExecuteChanged -= OnApplyPreviousCommandCanExecuteChanged;
        }

        /// <summary>
        /// Performs the logic required to set the mammography hanging protocol.
        /// </summary>
        /// <param name="message"></param>
        private void OnSetMammographyHangingProtocol(object message)
        {
            if (message is MammographyStudyPresenterAdapter dataContext)
            {
                // Setting the data context already hooks the protocol. The explicit update below
                // also refreshes the browser when the same context is sent again and the setter
                // does nothing.
                DataContext = dataContext;
                HangingProtocolViewIncomingMediator.Instance.NotifyColleagues(HangingProtocolViewIncomingMessages.EnableHPLayoutControls, GetHashCode());
                UpdateHpMammoToBrowser(DataContext.HangingProtocol);
            }
        }

        /// <summary>
        /// Load mammo hanging protocols into hangingStudyPanel
        /// </summary>
        /// <param name="hpvm">The hanging protocol to load</param>
        private void UpdateHpMammoToBrowser(HangingProtocolDefinitionViewModel hpvm)
        {
            // Do some resetting
            if (hpvm == null || hpvm.PresentationGroupsSequence == null)
            {
                Logging.Default.Warning($"Update Hp Mammo To Browser method returned because hpvm = {(hpvm == null ? "null" : "not null")} or hpvm.PresentationGroupsSequence = {((hpvm != null && hpvm.PresentationGroupsSequence == null) ? "null" : "not null")}");
                return;
            }

            // The item list is rebuilt from scratch each time, and the browser is told to refresh
            // before the new items are sent.
            _hpMammoItemViewModels.Clear();
            HangingProtocolViewIncomingContextMediator.Instance.NotifyColleagues(HangingProtocolViewContextIncomingMessages.HpClearAndHideAllPanels, GetHashCode(), null, true);


            // Loop through all of the presentation groups and add nicely to the view
            foreach (DisplaySetPresentationGroupDefinitionViewModel presentationGroup in hpvm.PresentationGroupsSequence.OrderBy(o => o.Number))
            {
                // Only add if enabled
                if (presentationGroup.Enabled)
                    DisplaySetPresentationGroupAddedToHangingProtocol(presentationGroup);
            }

            // Update
            HangingProtocolViewIncomingContextMediator.Instance.NotifyColleagues(HangingProtocolViewContextIncomingMessages.HpMammoDrawCollection, GetHashCode(), new HPMammoItemsMessage { HpMammoLayoutItemViewModels = _hpMammoItemViewModels }, true);

            // Update selection
            HangingProtocolViewIncomingContextMediator.Instance.NotifyColleagues(HangingProtocolViewContextIncomingMessages.HpMammoItemSelected, GetHashCode(), hpvm.SelectedPresentationGroup, true);

            // Update the description location
            UpdateDescriptionText(hpvm.Name);
        }

        public void OnMammographyHangingProtocolRefresh(object obj)
        {
            // Refresh requests arriving before a context or protocol exists are ignored.
            if (DataContext == null || DataContext.HangingProtocol == null)
                return;
            UpdateHpMammoToBrowser(DataContext.HangingProtocol);
        }

        /// <summary>
        /// Performs the actions required when a display set presentation group
        /// has been added to the hanging protocol from the temporary layout
        /// </summary>
        /// <param name="presentationGroup">Display set presentation group added</param>
        private void DisplaySetPresentationGroupAddedToHangingProtocol(DisplaySetPresentationGroupDefinitionViewModel presentationGroup)
        {
            // Hook into the image boxes for the presentation group
            foreach (var displaySetDefinitionViewModel in presentationGroup.DisplaySetsSequence)
            {
                foreach (var imageBoxesSequence in displaySetDefinitionViewModel.ImageBoxesSequence)
                {
                    // Removing before adding keeps exactly one subscription per box and display
                    // set when the browser is rebuilt for the same groups.
                    imageBoxesSequence.PropertyChanged -= OnImageBoxPropertyChanged;
                    imageBoxesSequence.PropertyChanged += OnImageBoxPropertyChanged;
                }
                displaySetDefinitionViewModel.PropertyChanged -= OnDisplaySetPropertyChanged;
                displaySetDefinitionViewModel.PropertyChanged += OnDisplaySetPropertyChanged;
            }

            var hpMammoLayoutItemViewModel = new HpMammoLayoutItemViewModel
            {
                Selected = presentationGroup.IsSelected,
                MammoPanelImage = new HpMammoLayoutPanelImage { DisplaySetPresentationGroupDefinitionViewModel = presentationGroup, HpPanelImage = TranslateHpMammoPanelImageToModel(presentationGroup) }
            };
            _hpMammoItemViewModels.Add(hpMammoLayoutItemViewModel);
        }

        /// <summary>
        /// Performs the actions required when a property on a display set changes.
        /// Specifically, we're looking for the image boxes sequence property and refresh
        /// the browser when that occurs.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnDisplaySetPropertyChanged(
            object sender,
            PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "ImageBoxesSequence")
            {
                // Any change to the image boxes sequence rebuilds the whole browser from the data
                // context's current hanging protocol, not from the sender.
                UpdateHpMammoToBrowser(DataContext.HangingProtocol);
            }

        }

        /// <summary>
        /// Handles property changes on an image box sequence; no action is taken.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnImageBoxPropertyChanged(
            object sender,
            PropertyChangedEventArgs e)
        {

        }

        /// <summary>
        /// Performs the actions required when a display set presentation group
        /// has been removed from the hanging protocol
        /// </summary>
        /// <param name="presentationGroup">Display set presentation group removed</param>
        private void DisplaySetPresentationGroupRemovedFromHangingProtocol(DisplaySetPresentationGroupDefinitionViewModel presentationGroup)
        {
            // Find and remove the existing definition, if there is one
            var hpMammoLayoutItemViewModel = _hpMammoItemViewModels.SingleOrDefault(
                x => x.MammoPanelImage.DisplaySetPresentationGroupDefinitionViewModel == presentationGroup);

            // When no item matches, SingleOrDefault returns null and Remove(null) just returns
            // false. More than one match throws.
            _hpMammoItemViewModels.Remove(hpMammoLayoutItemViewModel);
        }


        /// <summary>
        /// Performs the actions required when all display set presentation groups
        /// are removed from the hanging protocol at once
        /// </summary>
        private void AllDisplaySetPresentationGroupsRemovedFromHangingProtcol()
        {
            // Just clear out the collection
            _hpMammoItemViewModels.Clear();
        }

        /// <summary>
        /// Updates the description text location, which shows the work flow currently being visualized in it's complete sequence
        /// when hovering over this thumbnail update
        /// </summary>
        /// <param name="hpName">The hp name to created it's seq for</param>
        private void UpdateDescriptionText(string hpName)
        {
            // Empty unless a hanging protocol name is given
            var description = String.Empty;

            if (hpName != null)
            {
                // Update with the current description
                description = CreateWorkflowSequenceDescription(hpName);
            }
            HangingProtocolViewIncomingContextMediator.Instance.NotifyColleagues(HangingProtocolViewContextIncomingMessages.HpMammoUpdateDescription, GetHashCode(), description, true);
        }

        private string CreateWorkflowSequenceDescription(string currentSeq)
        {
            // A null or empty name is returned as given, so an empty string yields no "Workflow"
            // label at all. UpdateDescriptionText turns null into String.Empty before this point.
            if (string.IsNullOrEmpty(currentSeq))
                return currentSeq;

            var res = new StringBuilder();

            // Build the workflow sequence by iterating over the settings
            // workflow sequence with current selection indicated in the
            // result
            res.Append(Strings.WpfHpMammoLayoutPreviewControlInterfaceWorkflowLabel);

            // Sort by the order
            foreach (var sequence in DataContext.Settings.HangingProtocolSequence.Where(x => x.Enabled)
                .OrderBy(s => s.Number))
            {
                // Leave out sequences whose content is missing
                if (IsSequenceSkipped(sequence.Name))
                    continue;

                // The current step is marked by wrapping its name in brackets. With steps "CC",
                // "MLO" and current "MLO" this appends "CC -> " and then "[MLO] -> ", and the
                // trailing separator is removed afterwards.
                res.AppendFormat(currentSeq == sequence.Name
                    ? "[{0}]{1}"
                    : "{0}{1}", sequence.Name, SequenceSeparator);
            }

            // TrimEnd treats the separator as a set of characters (' ', '-', '>'), not as one
            // string, so it strips any trailing run of those characters. For "A -> B -> " the
            // result is "A -> B", but a last name that itself ends in '-', '>' or a space also
            // loses those characters.
            return res.ToString().TrimEnd(SequenceSeparator.ToCharArray());
        }

        /// <summary>
        /// Checks to see if the preview should show or not based on the hp sequence name
        /// and some other parameters
        /// </summary>
        /// <param name="seqName">The sequence name to check</param>
        /// <returns>True only if the sequence should be skipped</returns>
        private bool IsSequenceSkipped(string seqName)
        {

            // Skipping only applies when the setting is on. Otherwise every enabled step is
            // listed.
            if (!DataContext.Settings.SkipHangingProtocolsWithMissingContent) return false;

            if (seqName == Strings.MammographyCADMarkersHangingProtocolName && !DataContext.Study.StudyHasCadMarkers())
            {
                return true;
            }

            if (seqName == Strings.MammographyTomosynthesisHangingProtocolName && !DataContext.Study.StudyHasMammographyTomosynthesisFiles())
            {
                return true;
            }

            // The compare step is skipped when the study has no related studies.
            if (seqName == Strings.MammographyCompareHangingProtocolName && DataContext.StudyModel.GetRelatedStudyCount() == 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Translates a hanging protocol image to it's model needed in the study browser view to
        /// visualize and interact with the mammo hanging protocol
        /// </summary>
        /// <param name="presentationGroup">The display set presenation group to translate</param>
        /// <returns>HPLayoutPanelImage</returns>
        private HPLayoutPanelImage TranslateHpMammoPanelImageToModel(DisplaySetPresentationGroupDefinitionViewModel presentationGroup)
        {
            var translatedItem = new HPLayoutPanelImage(presentationGroup.Number, presentationGroup);

            foreach (var ds in presentationGroup.DisplaySetsSequence)
            {
                var ibsequences = new List<HPLayoutImageBoxesSequence>();
                foreach (var imageBox in ds.ImageBoxesSequence)
                {
                    var ibSeq = new HPLayoutImageBoxesSequence
                    {
                        // Set properties
                        SpatialPosition = imageBox.SpatialPosition,
                        TiledDimensions = imageBox.TileDimensions,
                        LayoutType = imageBox.LayoutType.ToString(),

                        ZoomType = imageBox.ZoomType.ToString(),
                        ZoomTypeLocale = EnumRes.GetEnumLocaleName(imageBox.ZoomType),

                        ZoomLevel = string.Format(
                            Strings.HPFormatDescription_ZoomX, imageBox.ZoomLevel.ToString(Strings.HPFormatDescription_Zero)),

                        RecommendedDisplayFrameRate =
                            imageBox.RecommendedDisplayFrameRate.ToString(CultureInfo.InvariantCulture),

                        AutoStartCine = imageBox.AutoStartCine
                    };

                    ibsequences.Add(ibSeq);
                }


                string filterOperationSequenceDescription = string.Empty;
                HpLayoutFilterOperationSeq hpLayoutFilterOperationSeq = null;


                // The description starts with a newline and a "Filters" heading, and each shown
                // filter adds a tab-indented "tag : value" line. With no filter operations the
                // description stays empty and no filter sequence is passed on.
                if (ds.Model.FilterOperationsSequence.Any())
                {
                    filterOperationSequenceDescription = string.Format("\n{0}", Strings.HPFormatDescription_Filters);


                    foreach (var filterOperation in ds.Model.FilterOperationsSequence)
                    {
                        // Filters by attribute presence or by image plane have no selector value
                        // to show. They are left out of the text, though they still count toward
                        // the two-filter "all images" test.
                        if (
                            filterOperation.FilterByAttributePresence != FilterByAttributePresence.Ignore ||
                            filterOperation.FilterByImagePlane)
                            continue;

                        // Only the first attribute value is listed, and the attribute number is
                        // cast to the tag enum to get a readable name. A filter with an empty
                        // value list would throw here.
                        filterOperationSequenceDescription += string.Format("\n\t{0} : {1}",
                            ((VrDictionary.Tags)filterOperation.SelectorAttribute.Attribute).ToString(),
                            (filterOperation.SelectorAttribute.AttributeValues)[0]);
                    }

                    hpLayoutFilterOperationSeq = TranslateToFilterOperationSeq(ds.Model.FilterOperationsSequence);
                }
                translatedItem.AddDisplaySetSequence(ibsequences, filterOperationSequenceDescription,
                    ds.ImageSetNumber, hpLayoutFilterOperationSeq);
            }


            return translatedItem;
        }


        /// <summary>
        /// Checks the hanging protocol filter operation sequence for needed information (such all images details)
        /// </summary>
        /// <param name="filter">The filter in question</param>
        /// <returns>HpLayoutFilterOperationSeq object with needed details</returns>
        private HpLayoutFilterOperationSeq TranslateToFilterOperationSeq(FilterOperationsSequence filter)
        {
            var res = new HpLayoutFilterOperationSeq();


            // Exactly two filter operations are taken to mean the group shows all images. In that
            // case only the special string is set, and laterality and view position are left
            // unset.
            var isAllFilters = filter.Count() == 2;

            res.ShowAllImagesStringOnly = isAllFilters;
            if (isAllFilters)
            {
                // Set the special string
                res.ShowAllImagesString = Strings.AllImages;
                return res;
            }

            // Not all images so we show attributes (most likely for LCC, LMLO, R.. etc.. filtering)
            // Locate our laterality and view position
            var lat = filter.FirstOrDefault(o => (uint)o.SelectorAttribute.Attribute == 0x00200062) ??
                      filter.FirstOrDefault(o => (uint)o.SelectorAttribute.Attribute == 0x00209072);


            // View position follows the same fallback. The second attribute is only consulted when
            // the first is absent.
            var view = filter.FirstOrDefault(o => (uint)o.SelectorAttribute.Attribute == 0x00185101) ??
                       filter.FirstOrDefault(o => (uint)o.SelectorAttribute.Attribute == 0x00080100);

            // Both laterality and view must have at least one CS value, because ElementAt(0)
            // throws on an empty sequence. If either is missing, both fields stay unset rather
            // than half filled.
            if (lat != null && lat.SelectorAttribute.AttributeCSValues().Any() && view != null && view.SelectorAttribute.AttributeCSValues().Any())
            {
                // Capture the first value in both properties
                res.Laterality = lat.SelectorAttribute.AttributeCSValues().ElementAt(0);
                res.ViewPosition = view.SelectorAttribute.AttributeCSValues().ElementAt(0);
            }
            return res;
        }
    }
}
