/*
 * Coordinates how a mammography study is shown. The constructor builds a chain of controllers and
 * managers and hooks their collection-changed events, so content controllers reach the
 * presentation manager, display-set documents reach the assignment controller, and image box
 * controls on the surface are tracked here. Setting Study and then HangingProtocol drives that
 * chain. Selection flows from the selected presentation group to its selected image box, then to
 * the matching ImageBoxControl, then to the selected display-set document. Commands for stepping
 * through presentation groups, quadrant zoom, navigation and a filter toggle are built lazily and
 * handed to a command aggregator. The adapter also records which presentation groups of each
 * enabled hanging protocol were viewed, which IncompleteWorkflowDescription uses to report
 * unfinished reading.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.ComponentModel;
using System.Collections.Specialized;
using System.Windows.Forms;
using System.Windows.Input;

using System.Resources;
using Microsoft.Practices.Unity;

using System.Drawing;

using Meltavex.Common.ComponentModel;

using Meltavex.Pacs.ViewerCore;
using Meltavex.Pacs.ComponentModel;
using Meltavex.Pacs.DicomViewer.Interfaces;
using Meltavex.Pacs.ViewerDependencies.Interfaces;

using Meltavex.Pacs.ViewerDicomImaging;
using Meltavex.Pacs.HangingProtocol;
using Meltavex.Pacs.HangingProtocol.Controllers;
using Meltavex.Pacs.HangingProtocol.Managers;
using Meltavex.Pacs.HangingProtocol.Factories;

using Meltavex.Common.DicomData;
using Meltavex.Pacs.Documents;
using System.Drawing.Printing;
using Meltavex.Libraries.DicomControls;
using Meltavex.Pacs.Documents.Models;

using Meltavex.Pacs.ViewerDependencies;

using Meltavex.Applications.PacsViewer;
using Meltavex.Applications.PacsViewer.AdvancedImaging;
using Meltavex.Pacs.MammographyStudyPresenter.Commands;
using Meltavex.Pacs.MammographyStudyPresenter.Models;
using Meltavex.Pacs.MammographyStudyPresenter.ViewModels;
using Meltavex.Pacs.MammographyStudyPresenter.WinForms;
using Meltavex.Pacs.PacsViewer.Extensions;
using Meltavex.Applications.PacsViewer.DicomViewer;
using Meltavex.Applications.PacsViewer.DicomViewer.Interfaces;
using Meltavex.Applications.PacsViewer.DicomViewer.Messages.Mediators;
using Meltavex.Pacs.ViewerStatistics;
using Meltavex.PACS.Services;

using Meltavex.Pacs.PacsViewer;
using Meltavex.Pacs.PacsViewer.Services;
using Strings = Meltavex.Applications.PacsViewer.Strings;
using Resources = Meltavex.Applications.PacsViewer.Resources;




namespace Meltavex.Pacs.MammographyStudyPresenter
{
    /// <summary>
    /// Derives from Model, whose OnPropertyChanging and OnPropertyChanged pair wraps every change
    /// made by the Study, HangingProtocol and selection setters below.
    /// </summary>
    internal class MammographyStudyPresenterAdapter : Model, IStudyPresenterAdapter
    {

        #region Class Variables

        /// <summary>
        /// Owns the display surface and its ImageBoxControls; changes to that collection drive
        /// ImageBoxControlAddedToDisplaySurface and ImageBoxControlRemovedFromDisplaySurface.
        /// </summary>
        IDisplaySurfaceContentController _displaySurfaceContentMediator = null;
        /// <summary>
        /// Receives the study, image sets and presentation group; its DisplaySetContentControllers
        /// collection is forwarded, item by item, into the presentation manager.
        /// </summary>
        IHangingProtocolContentControlManager _hangingProtocolContentControlMediator = null;
        /// <summary>
        /// Built over the document lifetime manager and the assignment and navigation controllers;
        /// its DisplaySetDocuments is what DisplaySetDocumentViewModels exposes and what
        /// BringSeriesToFront searches.
        /// </summary>
        IHangingProtocolPresentationManager _hangingProtocolPresentationMediator = null;

        /// <summary>
        /// The assignment, navigation and lifetime instances below are created once in the
        /// constructor and shared by the presentation manager and the drag-drop controller, so both
        /// work on the same document maps.
        /// </summary>
        IDisplaySetDocumentAssignmentController _displaySetDocumentAssignmentController = null;
        IDisplaySetDocumentNavigationController _displaySetDocumentNavigationController = null;
        IDisplaySetDocumentDragDropController _displaySetDocumentDragDropController = null;
        IDisplaySetDocumentLifetimeManager _displaySetDocumentLifetimeManager = null;
        /// <summary>
        /// Set only through the OpenStudiesManager property, which also passes the same instance to
        /// the drag-drop controller.
        /// </summary>
        IOpenStudiesManager _openStudiesManager;


        /// <summary>
        /// Current study view model; its patient model below is built in InitializeStudy and
        /// disposed in DeinitializeStudy.
        /// </summary>
        StudyDocumentViewModel _study = null;
        StudyPatientModel _studyModel = null;
        /// <summary>
        /// Mammography hanging protocol in use; the adapter disposes it in
        /// DeinitializeHangingProtocol when it is replaced.
        /// </summary>
        MammographyStudyPresenter.ViewModels.HangingProtocolViewModel _hangingProtocol = null;
        /// <summary>
        /// Selection state kept in step by the selection handlers: the control here always matches
        /// the selected image box of the selected presentation group, and the document is that
        /// box's document.
        /// </summary>
        ImageBoxControl _selectedImageBoxControl = null;
        DisplaySetDocumentViewModel _selectedDisplaySetDocument = null;
        /// <summary>
        /// Created lazily by PresenterViewControl and disposed in Dispose.
        /// </summary>
        WpfHpMammoLayoutPreviewControlInterface _presenterViewControl = null;

        /// <summary>
        /// Null until InitializeCommands runs; the navigation commands built there combine the
        /// first two of these objects.
        /// </summary>
        ApplyPresentationGroupCommands _applyPresentationGroupCommands = null;
        QuadrantZoomCommands _quadrantZoomCommands = null;
        ToggleTabarFilterCommand _toggleTabarFilterCommand = null;

        /// <summary>
        /// Exposes the quadrant zoom commands, which stay null until commands have been
        /// initialized.
        /// </summary>
        internal QuadrantZoomCommands ZoomCommands { get { return _quadrantZoomCommands; } }

        /// <summary>
        /// Seeded in the constructor from the tool manager; toggled through CrossLocalize.
        /// </summary>
        bool _isCrossLocalizeEnabled = false;
        /// <summary>
        /// Applied to every magnifiable control by MagnifyMode and to each control as it is added.
        /// </summary>
        bool _isMagnifyModeEnabled = false;

        /// <summary>
        /// Returns null when there is nothing left to read, otherwise a localized message naming
        /// the patient and the unfinished hanging protocols. It reads the dictionaries created by
        /// InitializeCommands, so commands must have been initialized first.
        /// </summary>
        public string IncompleteWorkflowDescription 
        {
            get 
            {
                // A verified study never reports an incomplete workflow, and no settings are read
                // in that case.
                if (_studyModel.StudyStatus == StudyStatus.Verified)
                    return null;

                // Only enabled hanging protocols count; the Where calls below compose lazily and
                // are evaluated when the loop enumerates them.
                var hangingprotocols = this.Settings.HangingProtocolSequence.Where(hp => hp.Enabled).AsQueryable();
                
                // check for possible presence of cad marker hangingprotocol and if available and supposed to skipped, remove from hps.
                if (this.Settings.SkipHangingProtocolsWithMissingContent)
                {
                    // Each of the three checks drops a protocol by name when the study cannot fill
                    // it: CAD markers when the study has none, tomosynthesis when no such files
                    // exist, compare when there are no related studies.
                    var cadHp = hangingprotocols.FirstOrDefault(hp => hp.Name == Strings.MammographyCADMarkersHangingProtocolName);
                    if (cadHp != null && !_study.StudyHasCadMarkers())
                        hangingprotocols = hangingprotocols.Where(hp => hp.Name != cadHp.Name);
                    var tomoHp = hangingprotocols.FirstOrDefault(hp => hp.Name == Strings.MammographyTomosynthesisHangingProtocolName);
                    if(tomoHp != null && !_study.StudyHasMammographyTomosynthesisFiles())
                        hangingprotocols = hangingprotocols.Where(hp => hp.Name != tomoHp.Name);
                    var compareHp = hangingprotocols.FirstOrDefault(hp => hp.Name == Strings.MammographyCompareHangingProtocolName);
                    if (compareHp != null && _studyModel.GetRelatedStudyCount() == 0)
                        hangingprotocols = hangingprotocols.Where(hp => hp.Name != compareHp.Name);
                }

                // Collects each unfinished protocol name followed by ", ".
                StringBuilder hpnotviewed = new StringBuilder();

                // Expected count comes from the adjusted map when the protocol was loaded with a
                // different number of enabled groups, else from the settings. A protocol is listed
                // only if it has an entry in the viewed map and fewer groups were viewed: for
                // example 3 enabled groups with 2 registered as viewed lists it, while a protocol
                // missing from the map is never listed.
                foreach (var hpItem in hangingprotocols.OrderBy(h => h.Number))
                {
                    var num = _adjustedPresentationGroupSequenceCount.ContainsKey(hpItem.Name) ?
                        _adjustedPresentationGroupSequenceCount[hpItem.Name] :
                        hpItem.PresentationGroupsSequence.Count(pg => pg.Enabled);
                    if (_viewedPresentationGroups.ContainsKey(hpItem.Name) && _viewedPresentationGroups[hpItem.Name].Count < num)
                    {
                        hpnotviewed.Append(hpItem.Name + ", ");
                    }
                }

                // With every protocol complete, the full-size protocol is still unfinished until
                // all zoom quadrants have been viewed in this session.
                if (hpnotviewed.ToString().Length == 0)
                {                    
                    // AND MOST IMPORTANTLY (SINCE THIS WORKFLOW IS MAMMOGRAPHY) see if sequence even has full size, and if it does, whether all zoom views have been seen.
                    if (hangingprotocols.FirstOrDefault(hp => hp.Name == Strings.MammographyFullSizeHangingProtocolName) != null && !_quadrantZoomCommands.AllQuadrantsViewedForStudySession)
                        return string.Format(Strings.MammoPresenter_SequenceIncomplete, _studyModel.Patient, Strings.MammographyFullSizeHangingProtocolName);

                    return null;
                }

                // Drops the trailing separator: "CC, MLO, " has length 9, trims to "CC, MLO," and
                // Substring(0, 7) gives "CC, MLO".
                return string.Format(Strings.MammoPresenter_SequenceIncomplete, _studyModel.Patient, hpnotviewed.ToString().Trim().Substring(0, hpnotviewed.Length - 2));
            }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Builds each controller and manager here, passing shared instances wherever two consumers
        /// must see the same state.
        /// </summary>
        internal MammographyStudyPresenterAdapter(IUnityContainer serviceProvider)
            : base()
        {
            IsDisposeValidationEnabled = true;

          
            // Combines the display surface with a lifetime manager that creates image box controls
            // through the factory and a layout manager that positions them.
            _displaySurfaceContentMediator = new DisplaySurfaceContentController(
                new StudyPresenterDisplaySurface(),
                new ImageBoxControlLifetimeManager(new ImageBoxControlFactory()),
                new ImageBoxControlLayoutManager());

            // Subscribed before any content is assigned so every control that ever appears on the
            // surface is tracked.
            _displaySurfaceContentMediator.ImageBoxControls.CollectionChanged += OnDisplaySurfaceContentMediatorImageBoxControlsCollectionChanged;

            // One factory serves both content-controller lifetime managers.
            ContentControllerFactory cf = new ContentControllerFactory();
            // The study assignment controller is shared by the content manager and the drag-drop
            // controller.
            IStudyAssignmentController sac = new StudyAssignmentController();
            IImageSetAssignmentController isac = new ImageSetAssignmentController();
            
            IImageSetContentControllerLifetimeManager cclm = new ImageSetContentControllerLifetimeManager(cf);
            IDisplaySetContentControllerLifetimeManager cclm2 = new DisplaySetContentControllerLifetimeManager(cf);
            _hangingProtocolContentControlMediator = new HangingProtocolContentControlManager(cclm, cclm2, null, isac, sac);
            
            // The handler forwards to _hangingProtocolPresentationMediator, so this event must not
            // fire before that field is assigned below.
            _hangingProtocolContentControlMediator.DisplaySetContentControllers.CollectionChanged += OnHangingProtocolContentControlDisplaySetContentControllersCollectionChanged;


            _displaySetDocumentAssignmentController = new DisplaySetDocumentAssignmentController();
            
            _displaySetDocumentNavigationController = new DisplaySetDocumentNavigationController();
            _displaySetDocumentLifetimeManager = new DisplaySetDocumentLifetimeManager();
            // Documents created or removed by the lifetime manager are added to or removed from
            // the assignment controller by the handler.
            _displaySetDocumentLifetimeManager.DisplaySetDocuments.CollectionChanged += OnDisplaySetDocumentLifetimeControllerDisplaySetsCollectionChanged;


            // Uses the same lifetime, assignment and navigation instances, so documents it
            // produces are both mapped to display sets and reachable by navigation.
            _hangingProtocolPresentationMediator = new HangingProtocolPresentationManager(_displaySetDocumentLifetimeManager, _displaySetDocumentAssignmentController, _displaySetDocumentNavigationController);
            
            // Drag-drop works against the surface and the shared assignment, navigation and study
            // assignment controllers.
            _displaySetDocumentDragDropController = new DisplaySetDocumentDragDropController(_displaySurfaceContentMediator, _displaySetDocumentAssignmentController, _displaySetDocumentNavigationController, sac);
            
            // False when there is no tool manager; otherwise mirrors whether the cross-localize
            // tool is checked.
            _isCrossLocalizeEnabled = (App.Instance.MainForm.ToolManager != null && App.Instance.MainForm.ToolManager.ToolIsChecked("StudyForm_CrossLocalize"));
        }

        /// <summary>
        /// Releases the view control first, then each controller with its handlers removed before
        /// disposal, then the command objects, and finally the base model.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (_presenterViewControl != null)
                {
                    // Clearing DataContext first detaches the view's bindings from this adapter
                    // before the view is disposed.
                    _presenterViewControl.DataContext = null;

                    _presenterViewControl.Dispose();
                    _presenterViewControl = null;
                }

                if (_displaySetDocumentDragDropController != null)
                {
                    _displaySetDocumentDragDropController.Dispose();
                    _displaySetDocumentDragDropController = null;
                }
                if (_displaySetDocumentNavigationController != null)
                {
                    _displaySetDocumentNavigationController.Dispose();
                    _displaySetDocumentNavigationController = null;
                }


                if (_displaySurfaceContentMediator != null)
                {
                    // Unsubscribing before disposal keeps collection changes raised during
                    // disposal from reaching this adapter's handlers.
                    _displaySurfaceContentMediator.ImageBoxControls.CollectionChanged -= OnDisplaySurfaceContentMediatorImageBoxControlsCollectionChanged;
                   
                    _displaySurfaceContentMediator.Dispose();
                    _displaySurfaceContentMediator = null;
                }
                if (_displaySetDocumentAssignmentController != null)
                {
                    _displaySetDocumentAssignmentController.DisplaySetDocumentMaps.CollectionChanged -= OnDisplaySetDocumentAssignmentControllerDisplaySetDocumentMapsCollectionChanged;
                    _displaySetDocumentAssignmentController.Dispose();
                    _displaySetDocumentAssignmentController = null;
                }

                if (_displaySetDocumentLifetimeManager != null)
                {
                    _displaySetDocumentLifetimeManager.DisplaySetDocuments.CollectionChanged -= OnDisplaySetDocumentLifetimeControllerDisplaySetsCollectionChanged;
                    
                    _displaySetDocumentLifetimeManager.Dispose();
                    _displaySetDocumentLifetimeManager = null;
                }
                if (_hangingProtocolContentControlMediator != null)
                {
                    _hangingProtocolContentControlMediator.Dispose();
                    _hangingProtocolContentControlMediator = null;
                }
                if (_hangingProtocolPresentationMediator != null)
                {
                    _hangingProtocolPresentationMediator.Dispose();
                    _hangingProtocolPresentationMediator = null;
                }

                // The command objects are created by InitializeCommands and are released after all
                // controllers.
                _applyPresentationGroupCommands.Dispose();
                _applyPresentationGroupCommands = null;
                _quadrantZoomCommands.Dispose();
                _quadrantZoomCommands = null;
                _toggleTabarFilterCommand.Dispose();
                _toggleTabarFilterCommand = null;

            }
            base.Dispose(disposing);
        }
        /// <summary>
        /// Both hold the MammoPresenterNavigationCommand instances that InitializeCommands also
        /// registers with the aggregator.
        /// </summary>
        internal ICommand MammoNavigationtionNext { get; private set; }
        internal ICommand MammoNavigationtionPrevious { get; private set; }


        #endregion

        #region Properties

        #region IStudyPresenterAdapter

        /// <summary>
        /// Assigning a different instance updates both this field and the drag-drop controller in
        /// one step; assigning the same instance does nothing.
        /// </summary>
        public IOpenStudiesManager OpenStudiesManager
        {
            get { return _openStudiesManager; }
            set
            {
                if (value != _openStudiesManager)
                    _displaySetDocumentDragDropController.OpenStudiesManager = _openStudiesManager = value;
            }
        }


        /// <summary>
        /// Holds one command per enabled hanging protocol, rebuilt whenever the hanging protocol
        /// changes.
        /// </summary>
        public IObservableEnumerable<CommandViewModel> QuickAccessCommands { get { return InternalQuickAccesCommands; } }

        /// <summary>
        /// Supplies HangingProtocolSequence to InitializeCommands, IncompleteWorkflowDescription
        /// and the HangingProtocol setter, so it should be set before commands are registered; the
        /// setter raises no change notification.
        /// </summary>
        public Settings Settings
        {
            get { return _settings; }
            set
            {
                if (value != _settings)
                    _settings = value;
            }
        }

        public StudyPresenterDisplaySurface DisplaySurface { get { return _displaySurfaceContentMediator.DisplaySurface; } }
        /// <summary>
        /// The old study is deinitialized before the new one is initialized; assigning null only
        /// tears down, and DeinitializeStudy also clears HangingProtocol.
        /// </summary>
        public StudyDocumentViewModel Study
        {
            get { return _study; }
            set
            {
                if (value != _study)
                {
                    OnPropertyChanging("Study");

                    if (_study != null)
                        DeinitializeStudy(_study);

                    // Stores the new value and initializes it only when it is not null.
                    if ((_study = value) != null)
                        InitializeStudy(_study);

                    OnPropertyChanged("Study");
                }
            }
        }
        public StudyPatientModel StudyModel { get { return _studyModel; } }
        /// <summary>
        /// Files currently known to the content manager for the assigned study.
        /// </summary>
        public IEnumerable<DicomFileDocument> DicomFiles { get { return _hangingProtocolContentControlMediator.DicomFiles; } }

        /// <summary>
        /// Replacing the protocol deinitializes and disposes the old one, initializes the new one,
        /// then records whether its enabled group count differs from the settings.
        /// </summary>
        public MammographyStudyPresenter.ViewModels.HangingProtocolViewModel HangingProtocol
        { 
            get { return _hangingProtocol; } 
            set
            {
                if (value != _hangingProtocol)
                {
                    OnPropertyChanging("HangingProtocol");

                    if (_hangingProtocol != null)
                        DeinitializeHangingProtocol(_hangingProtocol);

                    if ((_hangingProtocol = value) != null)
                    {
                        InitializeHangingProtocol(_hangingProtocol);
                        
                        // Example: settings list 4 enabled groups for the protocol but this view
                        // model has 3, so 3 is stored and IncompleteWorkflowDescription expects 3.
                        // Single throws when no protocol or more than one matches the name; any
                        // exception is logged as a warning and the map is left unchanged.
                        try
                        {
                            // Check to see if presetation group count has been adjusted.
                            if (
                                Settings != null && 
                                Settings.HangingProtocolSequence != null && 
                                Settings.HangingProtocolSequence.Single(hp => hp.Name == value.Name).PresentationGroupsSequence.Count(pg => pg.Enabled) != _hangingProtocol.PresentationGroupsSequence.Count(pg => pg.Enabled))
                            {
                                _adjustedPresentationGroupSequenceCount[_hangingProtocol.Name] = _hangingProtocol.PresentationGroupsSequence.Count(pg => pg.Enabled);
                            }

                        }
                        catch (Exception ex)
                        {
                            Instrumentation.Logging.Default.Warning("Issue encountered checking for adjusted Presentation Group Sequence Count.", ex);
                        }
                    }

                    OnPropertyChanged("HangingProtocol");
                }
            }
        }


        #endregion

        /// <summary>
        /// A separate auto-property for the interface's series-presenter type; it stores what is
        /// assigned and is not linked to _hangingProtocol.
        /// </summary>
        SeriesStudyPresenter.ViewModels.HangingProtocolViewModel IStudyPresenterAdapter.HangingProtocol { get; set; }

        /// <summary>
        /// The presentation manager's documents, exposed directly rather than copied.
        /// </summary>
        public IObservableEnumerable<DisplaySetDocumentViewModel> DisplaySetDocumentViewModels { get { return _hangingProtocolPresentationMediator.DisplaySetDocuments; } }

        /// <summary>
        /// Set from SelectedImageBoxChanged; initializing subscribes to the control's DataContext
        /// and copies its document into SelectedDisplaySetDocument.
        /// </summary>
        public ImageBoxControl SelectedImageBoxControl
        {
            get { return _selectedImageBoxControl; }
            internal set
            {
                if (value != _selectedImageBoxControl)
                {
                    OnPropertyChanging("SelectedImageBoxControl");

                    if (_selectedImageBoxControl != null)
                        DeinitializeSelectedImageBoxControl(_selectedImageBoxControl);

                    if ((_selectedImageBoxControl = value) != null)
                        InitializeSelectedImageBoxControl(_selectedImageBoxControl);

                    OnPropertyChanged("SelectedImageBoxControl");
                }
            }
        }
        /// <summary>
        /// Keeps the IsSelected flag on only the current document: the previous one is cleared
        /// before the new one is set.
        /// </summary>
        public DisplaySetDocumentViewModel SelectedDisplaySetDocument
        {
            get { return _selectedDisplaySetDocument; }
            private set
            {
                if (value != _selectedDisplaySetDocument)
                {
                    OnPropertyChanging("SelectedDisplaySetDocument");

                    if (_selectedDisplaySetDocument != null)
                        _selectedDisplaySetDocument.IsSelected = false;

                    if ((_selectedDisplaySetDocument = value) != null)
                        _selectedDisplaySetDocument.IsSelected = true;

                    OnPropertyChanged("SelectedDisplaySetDocument");
                }
            }
        }
        /// <summary>
        /// Turning on issues image box command 5 to the selected control, then runs the selection
        /// handler so other tiled boxes follow it; turning off sends command 3 with a one-element
        /// argument array to every control on the surface.
        /// </summary>
        public bool CrossLocalize
        {
            get { return _isCrossLocalizeEnabled; }
            set
            {
                if (value != _isCrossLocalizeEnabled)
                {
                    // Syncronize all open, non-single image viewers.
                    if ((_isCrossLocalizeEnabled = value) == true)
                    {
                        if (SelectedImageBoxControl != null)
                        {
                            ImageBoxCommand cmd = new ImageBoxCommand(5u, null);
                            SelectedImageBoxControl.PerformOperation(ref cmd);
                            
                            // The field is already true here, so the handler's CrossLocalize check
                            // passes.
                            OnTiledImageBoxImageSelectionChanged(SelectedImageBoxControl, EventArgs.Empty);
                        }
                    }
                    else // return all to regular single display 
                    {
                        // Enumerated with an ImageBoxControl cast, so every control on the surface
                        // must be an ImageBoxControl.
                        foreach (ImageBoxControl ibc in DisplaySurface.Controls)
                        {
                            ImageBoxCommand cmd = new ImageBoxCommand(3u, new object[1]);
                            ibc.PerformOperation(ref cmd);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Always reapplies, even when the value is unchanged; controls added later receive it in
        /// ImageBoxControlAddedToDisplaySurface.
        /// </summary>
        public bool MagnifyMode
        {
            get { return _isMagnifyModeEnabled; }
            set 
            {
                _isMagnifyModeEnabled = value;
                foreach (ImageBoxControl ibc in DisplaySurface.Controls)
                {
                    if (ibc is IMagnifiable)
                        ((IMagnifiable)ibc).MagnifyMode = _isMagnifyModeEnabled;
                }
            }
        }

        /// <summary>
        /// Created on first read with this adapter as DataContext and filling its parent; later
        /// reads return the same instance until Dispose.
        /// </summary>
        public Control PresenterViewControl
        {
            get
            {
                if (_presenterViewControl == null)
                {
                    _presenterViewControl = new WpfHpMammoLayoutPreviewControlInterface
                    {
                        DataContext = this,
                        Dock = DockStyle.Fill
                    };
                }

                return _presenterViewControl;
            }
        }
        /// <summary>
        /// Never creates the control, so it is null until PresenterViewControl has been read.
        /// </summary>
        private WpfHpMammoLayoutPreviewControlInterface WpfHpMammoPreviewControl
        {
            get
            {
                return _presenterViewControl;
            }
        }

        /// <summary>
        /// Mirrors controls added to the surface in arrival order; the quadrant zoom commands
        /// receive this same list, and ShowSeriesUsingGrid finds controls by model in it.
        /// </summary>
        private List<ImageBoxControl> InternalPrivateControlCollection
        {
            get
            {
                if (_privateControlCollection == null)
                {
                    _privateControlCollection = new List<ImageBoxControl>();
                }
                return _privateControlCollection;
            }
        }

        /// <summary>
        /// An empty list means commands have not been built; RegisterCommands and InitializeStudy
        /// rely on that to build them once.
        /// </summary>
        private IObservableList<CommandAggregatorCommand> InternalCommands
        {
            get
            {
                if (_commands == null)
                {
                    _commands = new ThreadSafeObservableCollection<CommandAggregatorCommand>();
                }
                return _commands;
            }
        }

        private IObservableList<CommandViewModel> InternalQuickAccesCommands
        {
            get
            {
                if (_quickAccessCommands == null)
                {
                    _quickAccessCommands = new ThreadSafeObservableCollection<CommandViewModel>();
                }
                return _quickAccessCommands;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Register commands with thge various parts of the application.
        /// </summary>
        public void RegisterCommands(ICommandAggregator cmdAggregator)
        {
            // Builds commands on first registration; later calls register the existing list again.
            if (InternalCommands.Count == 0)
            {
                InitializeCommands();
            }
            cmdAggregator.RegisterCommandRange(InternalCommands);
        }

        /// <summary>
        /// Unregister the commands with all the parts of the application.
        /// </summary>
        public void UnregisterCommands(ICommandAggregator cmdAggregator)
        {
            // Leaves the list intact, so a later registration reuses the same command objects.
            cmdAggregator.UnregisterCommandRange(InternalCommands);
        }
        

		/// <summary>
		///    Requests the mammography hanging protocol preview to be set up.
		/// </summary>
        public void InitializeWpfHpPreviewControlInterface()
		{
            // Broadcasts the mammography hanging-protocol message with this adapter as its
            // argument.
            InternalViewerMediator.Instance.NotifyColleagues(InternalViewerMessages.SetMammographyHangingProtocol, this);
		}

        public void RefreshWpfHpPreviewControl()
        {
            // Requires PresenterViewControl to have been created first.
            WpfHpMammoPreviewControl.OnMammographyHangingProtocolRefresh(null);
        }

        /// <summary>
        /// Finds the element(s) to bring to front and does so.
        /// </summary>
        internal void BringSeriesToFront(List<DisplaySetDocumentViewModel> series)
        {
            // Finds this presenter's documents by SeriesInstanceUID; SingleOrDefault throws if two
            // documents share a UID, and series with no match are skipped.
            IList<DisplaySetDocumentViewModel> docsToShow = new List<DisplaySetDocumentViewModel>();

            foreach (DisplaySetDocumentViewModel document in series)
            {
                DisplaySetDocumentViewModel doc = _hangingProtocolPresentationMediator.DisplaySetDocuments.SingleOrDefault(o => o.DocumentData.SeriesInstanceUID == document.DocumentData.SeriesInstanceUID);
                if (doc != null)
                    docsToShow.Add(doc);
            }

            // Each found document tries the selected group's display sets in order; the first that
            // accepts it is removed from the scan list, so no display set takes two documents.
            // Example: two documents and three display sets, the first lands in set 1, the second
            // then tries sets 2 and 3.
            if (this.HangingProtocol != null && this.HangingProtocol.SelectedPresentationGroup != null)
            {
                // A copy of the sequence, so removing entries does not change the presentation
                // group.
                IList<DisplaySetDefinitionViewModel> displaySetsToScan = this.HangingProtocol.SelectedPresentationGroup.DisplaySetsSequence.ToList();

                foreach (var docToShow in docsToShow)
                {
                    foreach(var displaySetToScan in displaySetsToScan)
                    {
                        if(_displaySetDocumentNavigationController.BringDisplaySetToFront(docToShow, displaySetToScan))
                        {
                            // Removing from the list being enumerated is only tolerated because
                            // the loop exits immediately after.
                            displaySetsToScan.Remove(displaySetToScan);
                            break;
                        }
                    }
                }
            }
        }

        void IStudyPresenterAdapter.BringSeriesToFront(List<DisplaySetDocumentViewModel> series)
        {
            BringSeriesToFront(series);
        }

        /// <summary>
        /// Adds another element to the currently selected element horizontally.
        /// </summary>
        public void AddSeriesVerticalSplit()
        {
            // Needs a study, a protocol and a selected group, and runs the split only when the
            // command allows it.
            if (Study != null && HangingProtocol != null && this.HangingProtocol.SelectedPresentationGroup != null)
            {
                if (this.HangingProtocol.SelectedPresentationGroup.SplitImageBoxVerticallyCommand.CanExecute(null))
                    this.HangingProtocol.SelectedPresentationGroup.SplitImageBoxVerticallyCommand.Execute(null);
            }
        }

        /// <summary>
        /// Adds another element to the currently selected element vertically.
        /// </summary>
        public void AddSeriesHorizontalSplit()
        {
            // Same guards as the vertical split, using the horizontal split command.
            if (Study != null && HangingProtocol != null && this.HangingProtocol.SelectedPresentationGroup != null)
            {
                if (this.HangingProtocol.SelectedPresentationGroup.SplitImageBoxHorizontallyCommand.CanExecute(null))

                    this.HangingProtocol.SelectedPresentationGroup.SplitImageBoxHorizontallyCommand.Execute(null);
            }
        }

        /// <summary>
        /// Marks the document as excluded from the current layout.
        /// </summary>
        public void CloseDocument(DisplaySetDocumentViewModel document)
        {
            // Null documents are rejected, with a localized resource string as the parameter name.
            if (document == null)
                throw new ArgumentNullException(Strings.R_StudyDisplayPanel0001);

            // The document is only flagged to be left out of the layout; it is not removed from
            // any collection here.
            document.ExcludeFromLayout = true;
        }

        /// <summary>
        /// Finds the element to bring to front and does so.
        /// </summary>
        public void MakeSeriesVisible(DisplaySetDocumentViewModel series)
        {
            if (series == null)
                throw new ArgumentNullException(Strings.R_StudyDisplayPanel0001);

            // Throws on null, then asks the navigation controller to show the series.
            _displaySetDocumentNavigationController.BringDisplaySetToFront(series);
        }

        /// <summary>
        /// Maps the document to every display set whose image set number equals the document's, so
        /// one document can be mapped to several display sets.
        /// </summary>
        public void InsertDocumentIntoCurrentLayout(DisplaySetDocumentViewModel document)
        {
            foreach (DisplaySetDocumentMap displaySetMap in _displaySetDocumentAssignmentController.DisplaySetDocumentMaps)
            {
                if (displaySetMap.DisplaySet.ImageSetNumber == document.Model.DisplaySet.ImageSetNumber)
                    _displaySetDocumentAssignmentController.MapDisplaySetDocumentToDisplaySet(displaySetMap.DisplaySet, document);
            }
        }

        /// <summary>
        /// Both navigation methods delegate to the shared navigation controller, which holds the
        /// document maps.
        /// </summary>
        public void NavigateToNextDocument()
        {
            _displaySetDocumentNavigationController.NavigateToNextDisplaySet();
        }


        public void NavigateToPreviousDocument()
        {
            _displaySetDocumentNavigationController.NavigateToPreviousDisplaySet();
        }

        /// <summary>
        /// Requires a study, a hanging protocol and a selected presentation group. Cells are filled
        /// row by row; each cell takes the next existing image box, walking display sets and their
        /// boxes in order, and once those run out a new tiled box in a new display set is added.
        /// </summary>
        public void ShowSeriesUsingGrid(int rows, int columns)
        {
            if (Study != null)
            {
                DisplaySetPresentationGroupDefinitionViewModel dsPresGrp = this.HangingProtocol.SelectedPresentationGroup;

                dsPresGrp.RemoveAllDisplaySetsCommand.Execute(null);
                
                int num_series = dsPresGrp.DisplaySetsSequence.Count();

                int series_index = 0;
                int image_box_index = 0;

                int num_images_in_series = 0;

                ImageBoxDefinition currentImageBox;

                float xStart = 0.0f;
                // Positions are fractions of the surface. Example: rows 2 and columns 3 give
                // deltas 1/3 and 1/2, so cell (1, 2) is at (0.667, 0.5) with size (0.333, 0.5).
                // With zero rows or columns the loops do not run.
                float xDelta = 1.0f / (float)columns;
                float yStart = 0.0f;
                float yDelta = 1.0f / (float)rows;

                for (int r = 0; r < rows; ++r)
                {
                    float xpos = 0.0f;
                    for (int c = 0; c < columns; ++c)
                    {
                        currentImageBox = null;
                        if (series_index < num_series)
                        {
                            num_images_in_series = dsPresGrp.DisplaySetsSequence.ElementAt(series_index).ImageBoxesSequence.Count();

                            // A display set with no boxes leaves the cell empty: the index moves
                            // to 1, which is at least 0, so the walk moves to the next display set
                            // and this cell gets a new box.
                            if (image_box_index < num_images_in_series)
                                currentImageBox = dsPresGrp.DisplaySetsSequence.ElementAt(series_index).ImageBoxesSequence.ElementAt(image_box_index).Model;

                            if (++image_box_index >= num_images_in_series)
                            {
                                image_box_index = 0;
                                ++series_index;
                            }
                        }

                        if (currentImageBox == null)
                        {
                            currentImageBox = new ImageBoxDefinition();
                            currentImageBox.LayoutType = ImageBoxLayoutType.Tiled;
                            currentImageBox.SpatialPosition = new RectangleF(xpos, yStart, xDelta, yDelta);

                            DisplaySetDefinition displaySet = new DisplaySetDefinition { ImageSetNumber = 1 };
                            displaySet.ImageBoxesSequence.Add(currentImageBox);
                            dsPresGrp.AddDisplaySetCommand.Execute(displaySet);
                        }
                        else
                        {
                            // Repositions an existing box through its control's view model; Single
                            // throws unless exactly one tracked control has that model.
                            InternalPrivateControlCollection.Single(o => o.DataContext.Model == currentImageBox).DataContext.SpatialPosition = new RectangleF(xpos, yStart, xDelta, yDelta);
                        }

                        xpos += xDelta;
                    }
                    yStart += yDelta;
                }
            }
        }

        /// <summary>
        /// Shows all images in a grid. 
        /// </summary>
        public void ShowAllSeries()
        {
            // Sizes a grid at least as large as Study.Series.Count, then adds one tiled box per
            // series in a display set with image set number 1. Requires a hanging protocol with a
            // selected presentation group.
            if (Study != null)
            {
                DisplaySetPresentationGroupDefinitionViewModel dsPresGrp = this.HangingProtocol.SelectedPresentationGroup;

                dsPresGrp.RemoveAllDisplaySetsCommand.Execute(null);

                int num_series = Study.Series.Count;

                // Starts from the floor of the square root. A non-square count grows one dimension
                // first by surface shape: a taller surface adds to num_columns, otherwise
                // num_rows. After that the smaller dimension grows until the product covers the
                // count. Example: 5 series on a wide surface, 2 by 2 becomes num_rows 3,
                // num_columns 2, product 6.
                int num_rows = (int)Math.Sqrt(num_series);
                int num_columns = num_rows;

                // If the square root is not complete, change the initial values
                if (num_rows * num_rows < num_series)
                {
                    bool add_column = false;
                    while (num_columns * num_rows < num_series)
                    {
                        if (add_column)
                        {
                            if (num_columns > num_rows)
                            {
                                num_rows++;
                            }
                            else
                            {
                                num_columns++;
                            }
                        }
                        else
                        {
                            add_column = true;
                            if (DisplaySurface.Height > DisplaySurface.Width)
                            {
                                num_columns++;
                            }
                            else
                            {
                                num_rows++;
                            }
                        }

                    }
                }

                ImageBoxDefinition currentImageBox;

                // The number of series will always be equal to or greater than the number of elements needed to display
                int num_series_in_study = Study.Series.Count;
                float yStart = 0.0f;
                // num_columns counts lines from top to bottom and num_rows counts cells across a
                // line, so with num_rows 3 and num_columns 2 each box is 1/3 wide and 1/2 high.
                float xDelta = 1.0f / (float)num_rows;
                float yDelta = 1.0f / (float)num_columns;

                for (int r = 0; r < num_columns; ++r)
                {
                    float xpos = 0.0f;
                    for (int c = 0; c < num_rows; ++c)
                    {
                        currentImageBox = null;

                        // Each cell gets a new tiled box at its grid position, in its own display
                        // set.
                        if (currentImageBox == null)
                        {
                            currentImageBox = new ImageBoxDefinition();
                            currentImageBox.LayoutType = ImageBoxLayoutType.Tiled;
                            currentImageBox.SpatialPosition = new RectangleF(xpos, yStart, xDelta, yDelta);

                            DisplaySetDefinition displaySet = new DisplaySetDefinition { ImageSetNumber = 1 };
                            displaySet.ImageBoxesSequence.Add(currentImageBox);
                            dsPresGrp.AddDisplaySetCommand.Execute(displaySet);
                        }

                        // We have filled the window up to the number of series in the study. No need to move further up the grid
                        if ((r * num_rows + c + 1) == num_series_in_study)
                            break;

                        xpos += xDelta;
                    }
                    yStart += yDelta;
                }

                // Take care of any remainder series
                if (num_series_in_study != (num_rows * num_columns))
                {
                    // Empty cells in the grid; with 5 series in a 6-cell grid this is 1.
                    int series_to_fill = (num_rows * num_columns) - num_series_in_study;
                    
                    // To create the bounds of the last few series, take the final series created and adjust the size to fit the window
                    if (dsPresGrp.DisplaySetsSequence.Count() > 0 && dsPresGrp.DisplaySetsSequence.ElementAt(dsPresGrp.DisplaySetsSequence.Count()-1).ImageBoxesSequence.Count() > 0)
                    {
                        // The last box created grows by one cell width per empty cell, so 1/3
                        // becomes 2/3 and the last line is filled. With zero series nothing is
                        // created and the counts match, so this step is skipped.
                        RectangleF defWindow = dsPresGrp.DisplaySetsSequence.ElementAt(dsPresGrp.DisplaySetsSequence.Count() - 1).ImageBoxesSequence.ElementAt(dsPresGrp.DisplaySetsSequence.ElementAt(dsPresGrp.DisplaySetsSequence.Count() - 1).ImageBoxesSequence.Count() - 1).SpatialPosition;

                        for(int i = 0; i < series_to_fill; i++)
                            defWindow.Width += xDelta;

                        (dsPresGrp.DisplaySetsSequence.ElementAt(dsPresGrp.DisplaySetsSequence.Count() - 1).ImageBoxesSequence.ElementAt(dsPresGrp.DisplaySetsSequence.ElementAt(dsPresGrp.DisplaySetsSequence.Count() - 1).ImageBoxesSequence.Count() - 1).SpatialPosition) = defWindow;
                    }
                }
            }
        }

        #endregion

        #region Events

        /// <summary>
        /// Both events are relayed with the original sender; nothing is raised when there are no
        /// subscribers.
        /// </summary>
        public event EventHandler StudyGroupClosed;
        public event EventHandler<ActionButtonClickEventArgs> ActionButtonClicked;


        /// <summary>
        /// Old items are handled before new ones, so a replace detaches the old control before the
        /// new one is wired; a reset is handled by the bulk-removal method instead.
        /// </summary>
        private void OnDisplaySurfaceContentMediatorImageBoxControlsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Remove from Maps
            if (e.OldItems != null)
            {
                foreach (ImageBoxControl ibc in e.OldItems)
                {
                    ImageBoxControlRemovedFromDisplaySurface(ibc);
                }
            }

            // Add to Maps
            if (e.NewItems != null)
            {
                foreach (ImageBoxControl ibc in e.NewItems)
                {
                    ImageBoxControlAddedToDisplaySurface(ibc);
                }
            }

            if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                AllImageBoxControlsRemovedFromDisplaySurface();
            }

        }
        /// <summary>
        /// Forwards content-controller changes one by one, so the presentation manager holds the
        /// same set of controllers as the content manager.
        /// </summary>
        private void OnHangingProtocolContentControlDisplaySetContentControllersCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Remove from Maps
            if (e.OldItems != null)
            {
                foreach (IDisplaySetContentController dsController in e.OldItems)
                {
                    _hangingProtocolPresentationMediator.RemoveDisplaySetContentController(dsController);
                }
            }

            // Add to Maps
            if (e.NewItems != null)
            {
                foreach (IDisplaySetContentController dsController in e.NewItems)
                {
                    _hangingProtocolPresentationMediator.AddDisplaySetContentController(dsController);
                }
            }

            if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                _hangingProtocolPresentationMediator.ClearDisplaySetContentControllers();
            }
        }

        /// <summary>
        /// The three caption buttons are enabled only while the control is not maximized.
        /// </summary>
        private void OnImageBoxControlResize(object sender, EventArgs e)
        {
            ImageBoxControl ibc = (ImageBoxControl)sender;
            ibc.CaptionBarEnableUserButton(Strings.R_StudyDisplayPanel0007, !ibc.Maximized);
            ibc.CaptionBarEnableUserButton(Strings.R_StudyDisplayPanel0008, !ibc.Maximized);
            ibc.CaptionBarEnableUserButton(Strings.R_StudyDisplayPanel0009, !ibc.Maximized);
        }

        /// <summary>
        /// Keeps the assignment controller's documents identical to the lifetime manager's,
        /// including clearing on reset.
        /// </summary>
        private void OnDisplaySetDocumentLifetimeControllerDisplaySetsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Remove from Maps
            if (e.OldItems != null)
            {
                foreach (DisplaySetDocumentViewModel document in e.OldItems)
                {
                    _displaySetDocumentAssignmentController.RemoveDisplaySetDocument(document);
                }
            }

            // Add to Maps
            if (e.NewItems != null)
            {
                foreach (DisplaySetDocumentViewModel document in e.NewItems)
                {
                    _displaySetDocumentAssignmentController.AddDisplaySetDocument(document);
                }
            }

            if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                _displaySetDocumentAssignmentController.ClearDisplaySetDocuments();
            }
        }
        /// <summary>
        /// Keeps the navigation controller's maps in step with the assignment controller's maps, in
        /// the same remove, add, reset order.
        /// </summary>
        private void OnDisplaySetDocumentAssignmentControllerDisplaySetDocumentMapsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Remove from Maps
            if (e.OldItems != null)
            {
                foreach (DisplaySetDocumentMap map in e.OldItems)
                {
                    _displaySetDocumentNavigationController.RemoveDisplaySetDocumentMap(map);
                }
            }

            // Add to Maps
            if (e.NewItems != null)
            {

                foreach (DisplaySetDocumentMap map in e.NewItems)
                {
                    _displaySetDocumentNavigationController.AddDisplaySetDocumentMap(map);
                }
            }

            if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                _displaySetDocumentNavigationController.ClearDisplaySetDocumentMaps();
            }
        }




        #region MammographyStudyPresenter Events

        /// <summary>
        /// Tears the old group down while it is still the selected group;
        /// OnHangingProtocolPropertyChanged then wires the new one, so stale handlers never stay
        /// attached.
        /// </summary>
        private void OnHangingProtocolPropertyChanging(object sender, PropertyChangingEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "SelectedPresentationGroup":
                    if (this.HangingProtocol.SelectedPresentationGroup != null)
                        DeinitializeSelectedDisplaySetPresentationGroup(this.HangingProtocol.SelectedPresentationGroup);
                    break;
            }
        }

        private void OnHangingProtocolPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "SelectedPresentationGroup":
                    if (this.HangingProtocol.SelectedPresentationGroup != null)
                        InitializeSelectedDisplaySetPresentationGroup(this.HangingProtocol.SelectedPresentationGroup);
                    break;
            }
        }

        /// <summary>
        /// Resolves the newly selected image box to its control on the surface.
        /// </summary>
        private void OnSelectedDisplaySetPresentationGroupPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "SelectedImageBox":
                    SelectedImageBoxChanged(this.HangingProtocol.SelectedPresentationGroup.SelectedImageBox); 
                    break;
            }
        }

        /// <summary>
        /// Keeps the selected document in step when the selected box is given a different document.
        /// </summary>
        private void OnSelectedImageBoxPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "Document":
                    SelectedDisplaySetDocument = this.HangingProtocol.SelectedPresentationGroup.SelectedImageBox.Document;
                    break;
            }
        }

        /// <summary>
        /// Only tiled boxes take part. The active box receives null, and every other tiled box
        /// receives the distinct DICOM images behind the selected frame-0 image views; IndexOf
        /// keeps an image from being listed twice when several selected views share it.
        /// </summary>
        private void OnTiledImageBoxImageSelectionChanged(object sender, EventArgs e)
        {
            if (CrossLocalize)
            {
                TiledImageBox activeTiledImageBox = sender as TiledImageBox;
                if (activeTiledImageBox != null && activeTiledImageBox.DisplaySetDocument != null)
                {
                    List<ImageDocumentViewModel> selectedImages = activeTiledImageBox.DisplaySetDocument.SelectedImageDocuments;



                    List<ImageDicomFileDocumentViewModel> frameOneImages = new List<ImageDicomFileDocumentViewModel>(selectedImages.Count);
                    foreach (ImageDocumentViewModel image in selectedImages)
                    {
                        if (image.FrameNumber == 0 && 
                            frameOneImages.IndexOf(image.ImageView.DicomImage) < 0)
                            frameOneImages.Add(image.ImageView.DicomImage);
                    }

                    foreach (ImageBoxControl control in DisplaySurface.Controls)
                    {
                        TiledImageBox otherTiledImageBox = control as TiledImageBox;
                        if (otherTiledImageBox != null)
                        {
                            if (activeTiledImageBox == otherTiledImageBox)
                            {
                                otherTiledImageBox.CrossLocalize(null);
                            }
                            else
                            {
                                otherTiledImageBox.CrossLocalize(frameOneImages);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sends the single image shown by the active child of the scrolled box to every other
        /// tiled box, and null to the scrolled box itself; nothing happens unless that image chain
        /// is complete.
        /// </summary>
        private void OnTiledImageBoxImagesScrolled(object sender, EventArgs e)
        {
            if (CrossLocalize)
            {
                TiledImageBox activeTiledImageBox = sender as TiledImageBox;
                if (activeTiledImageBox != null && activeTiledImageBox.DisplaySetDocument != null)
                {
                    ImageDisplayControl sidc = activeTiledImageBox.ActiveChild as ImageDisplayControl;
                    if (sidc != null && sidc.ImageControl != null && sidc.ImageControl.ImageView != null && sidc.ImageControl.ImageView.DicomImage != null)
                    {
                        List<ImageDicomFileDocumentViewModel> activeImageComparisonList = new List<ImageDicomFileDocumentViewModel>(1);
                        activeImageComparisonList.Add(sidc.ImageControl.ImageView.DicomImage);

                        foreach (ImageBoxControl control in DisplaySurface.Controls)
                        {
                            TiledImageBox otherTiledImageBox = control as TiledImageBox;
                            if (otherTiledImageBox != null)
                            {
                                if (activeTiledImageBox == otherTiledImageBox)
                                {
                                    otherTiledImageBox.CrossLocalize(null);
                                }
                                else
                                {
                                    otherTiledImageBox.CrossLocalize(activeImageComparisonList);
                                }
                            }
                        }
                    }
                }
            }
        }






        /// <summary>
        /// Caches the captured image under the current study's patient group and ID, inserts it
        /// into the viewer, then marks the matching series document so its images are saved and it
        /// is treated as an aggregate.
        /// </summary>
        private void OnMprImageCaptured(object sender, ImageCapturedEventArgs e)
        {
            StudyDocumentViewModel studyDocumentViewModel = Study;
            String patientGroup = studyDocumentViewModel.Model.DocumentData.Patient.PatientGroup;
            String patientId = studyDocumentViewModel.Model.DocumentData.Patient.ID;
            String studyInstanceUID = e.Image.GetString(ImageDicomFileDocumentViewModel.Tag.STUDY_INSTANCE_UID);
            String seriesInstanceUID = e.Image.GetString(ImageDicomFileDocumentViewModel.Tag.SERIES_INSTANCE_UID);
            String sopInstanceUID = e.Image.GetString(ImageDicomFileDocumentViewModel.Tag.MODALITY);
            int frameNumber = e.Image.GetInteger(ImageDicomFileDocumentViewModel.Tag.INSTANCE_NUMBER);

            // Cache the image.
            Meltavex.PACS.Data.ClientPatientData.CacheImage(e.Image.Model.DicomFile, patientGroup, patientId, studyInstanceUID, sopInstanceUID, seriesInstanceUID, frameNumber, true);

            // Add to the viewer.
            App.Instance.MainForm.InsertImage(studyDocumentViewModel.Model.InstanceUID, e.Image, true);

            // Set after caching and insertion so the captured image stays alive for the viewer.
            e.DisposeImage = false;

            // Mark current Study as "aggregate" 
            foreach (DisplaySetDocumentViewModel doc in studyDocumentViewModel)
            {
                if (doc.InstanceUID == seriesInstanceUID)
                {
                    doc.ForceSaveImages = true;
                    doc.IsAggregate = true;
                    break;
                }
            }
        }

        private void OnStudyDisplayPanelStudyGroupClosed(object sender, EventArgs e)
        {
            if (StudyGroupClosed != null)
                StudyGroupClosed(sender, e);
        }

        private void OnActionButtonClicked(object sender, ActionButtonClickEventArgs args)
        {
            if (ActionButtonClicked != null)
                ActionButtonClicked(sender, args);
        }

        private void OnCloseSeriesClicked(object sender, EventArgs e)
        {
            // The sender's grandparent must be an ImageBoxControl; the direct cast throws
            // otherwise.
            ImageBoxControl imageBoxControl = (ImageBoxControl)((Control)sender).Parent.Parent;
            if (imageBoxControl.DisplaySetDocument != null)
            {
                CloseDocument(imageBoxControl.DisplaySetDocument);
            }            
        }

        private void OnImageBoxControlEditMenuItemClicked(object sender, EventArgs e)
        {
        }
        private void OnAddHorizontalSplitClicked(object sender, EventArgs e)
        {
            AddSeriesHorizontalSplit();
        }

        private void OnAddVerticalSplitClicked(object sender, EventArgs e)
        {
            AddSeriesVerticalSplit();
        }

        private void OnSelectLayoutClicked(object sender, EventArgs e)
        {
            // Issues image box command 1 to the control two levels above the clicked caption
            // button.
            ImageBoxControl imageBoxControl = ((Control)sender).Parent.Parent as ImageBoxControl;
            ImageBoxCommand cmd = new ImageBoxCommand(1u, null);
            imageBoxControl.PerformOperation(ref cmd);

        }

        /// <summary>
        /// Keyed by hanging-protocol name; InitializeCommands recreates it with one empty list per
        /// enabled protocol, so earlier viewing progress is discarded.
        /// </summary>
        Dictionary<string, List<DisplaySetPresentationGroupDefinitionViewModel>> _viewedPresentationGroups;
        /// <summary>
        /// Holds, per protocol name, the enabled group count of a loaded protocol whose count
        /// differed from the settings.
        /// </summary>
        Dictionary<string, int> _adjustedPresentationGroupSequenceCount = null;

        /// <summary>
        /// The name must be a key created by InitializeCommands, or the indexer throws; a group
        /// already registered is not added twice.
        /// </summary>
        public void RegisterPresentationGroupAsViewed(string hpName, DisplaySetPresentationGroupDefinitionViewModel presentationGroup)
        {
            if (!_viewedPresentationGroups[hpName].Contains(presentationGroup))
            {
                _viewedPresentationGroups[hpName].Add(presentationGroup);
            }
        }

        #region Class Specific UI Details
        private IObservableList<CommandAggregatorCommand> _commands = null;
        private IObservableList<CommandViewModel> _quickAccessCommands = null;
        private Settings _settings = null;
        private List<ImageBoxControl> _privateControlCollection;

        /// <summary>
        /// Resets viewing state, creates the three command objects, then adds seven aggregator
        /// commands: previous and next group, next and previous zoom quadrant, previous and next
        /// mammography step, and the filter toggle.
        /// </summary>
        private void InitializeCommands()
        {
            _viewedPresentationGroups = new Dictionary<string, List<DisplaySetPresentationGroupDefinitionViewModel>>();
            _adjustedPresentationGroupSequenceCount = new Dictionary<string, int>();
            // Only protocols enabled at this moment get a list; protocols enabled later cannot be
            // registered as viewed.
            foreach(var item in this.Settings.HangingProtocolSequence.Where(hp => hp.Enabled))
            {
                    _viewedPresentationGroups[item.Name] = new List<DisplaySetPresentationGroupDefinitionViewModel>();
            }

            // Must come before the navigation commands below, which combine the group and quadrant
            // command objects.
            _applyPresentationGroupCommands = new ApplyPresentationGroupCommands(this);
            _quadrantZoomCommands = new QuadrantZoomCommands(this, InternalPrivateControlCollection);
            _toggleTabarFilterCommand =  new ToggleTabarFilterCommand(this);


            // Previous and Next Group
            CommandAggregatorCommand cmd = null;
            CommandViewModel cvm = new CommandViewModel(_applyPresentationGroupCommands.MovePreviousPresentationGroup);
            cvm.Name = Strings.ApplyPreviousHangingProtocolLayoutCommandName;
            cvm.Description = Strings.ApplyPreviousHangingProtocolLayoutCommandDescription;
            // Menu paths join a fixed study-menu prefix with a localized submenu name.
            cmd = new CommandAggregatorCommand(
                cvm,
                String.Format("{0}{1}{2}", "\\\\StudyForm_Menu\\StudyForm_Study", "\\", Strings.StudyPresentationMenuItemName));
            cmd.CommandName = "StudyForm_ApplyPreviousLayout";
            InternalCommands.Add(cmd);


            cvm = new CommandViewModel(_applyPresentationGroupCommands.MoveNextPresentationGroup);
            cvm.Name = Strings.ApplyNextHangingProtocolLayoutCommandName;
            cvm.Description = Strings.ApplyNextHangingProtocolLayoutCommandDescription;
            cmd = new CommandAggregatorCommand(
                cvm,
                String.Format("{0}{1}{2}", "\\\\StudyForm_Menu\\StudyForm_Study", "\\", Strings.StudyPresentationMenuItemName));
            cmd.CommandName = "StudyForm_ApplyNextLayout";
            InternalCommands.Add(cmd);

            //Zoom Display Window
            cvm = new CommandViewModel(_quadrantZoomCommands.MoveNextQuadrantCommand);
            cvm.Name = Strings.MoveNextZoomQuadrantCommandName;
            cvm.Description = Strings.MoveNextZoomQuadrantCommandDescription;
            cmd = new CommandAggregatorCommand(
            cvm,
                String.Format("{0}", "\\\\StudyForm_Menu\\StudyForm_Series"));
            cmd.CommandName = "StudyForm_MoveNextZoomQuadrant";
            InternalCommands.Add(cmd);

            cvm = new CommandViewModel(_quadrantZoomCommands.MovePreviousQuadrantCommand);
            cvm.Name = Strings.MovePreviousZoomQuadrantCommandName;
            cvm.Description = Strings.MovePreviousZoomQuadrantCommandDescription;
            cmd = new CommandAggregatorCommand(
            cvm,
                String.Format("{0}", "\\\\StudyForm_Menu\\StudyForm_Series"));
            cmd.CommandName = "StudyForm_MovePreviousZoomQuadrant";
            InternalCommands.Add(cmd);


            // Combines group stepping and quadrant zoom in Next mode; the same instance is kept in
            // MammoNavigationtionNext.
            var nextHPCommand = new MammoPresenterNavigationCommand(this._applyPresentationGroupCommands, this._quadrantZoomCommands, MammoPresenterNavigationMode.Next);
            cvm = new CommandViewModel(nextHPCommand);
            cvm.Name = Strings.StudyForm_MammoPresenterNextStep;
            cvm.Description = Strings.StudyForm_MammoPresenterNextStepDescription;
            cmd = new CommandAggregatorCommand(
            cvm,
                String.Format("{0}", "\\\\StudyForm_Menu\\StudyForm_Navigation"));
            cmd.CommandName = "StudyForm_MammoPresenterNextStep";
            InternalCommands.Add(cmd);
            MammoNavigationtionNext = nextHPCommand;


            // The Previous-mode counterpart, kept in MammoNavigationtionPrevious.
            var prevHPCommand = new MammoPresenterNavigationCommand(this._applyPresentationGroupCommands, this._quadrantZoomCommands, MammoPresenterNavigationMode.Previous);
            cvm = new CommandViewModel(prevHPCommand);
            cvm.Name = Strings.StudyForm_MammoPresenterPreviousStep;
            cvm.Description = Strings.StudyForm_MammoPresenterPreviousStepDescription;
            cmd = new CommandAggregatorCommand(
            cvm,
                String.Format("{0}", "\\\\StudyForm_Menu\\StudyForm_Navigation"));
            cmd.CommandName = "StudyForm_MammoPresenterPreviousStep";
            InternalCommands.Add(cmd);
            MammoNavigationtionPrevious = prevHPCommand;


            cvm = new CommandViewModel(_toggleTabarFilterCommand);
            cvm.Name = Strings.TabarFilterCommandName;
            cvm.Description = Strings.TabarFilterCommandDescription;
            // Its menu path uses the localized next-step name as the submenu.
            cmd = new CommandAggregatorCommand(
                cvm,
                String.Format("{0}{1}{2}", "\\\\StudyForm_Menu\\StudyForm_Study", "\\", 
                Strings.StudyForm_MammoPresenterNextStep));
            cmd.CommandName = "StudyForm_TabarFilter";
            InternalCommands.Add(cmd);

        }

        /// <summary>
        /// Builds the patient study model from the document data and sets its live and cache data
        /// sources. Related studies each get extended info and a link back to this study as
        /// primary.
        /// </summary>
        private void InitializeStudy(StudyDocumentViewModel study)
        {
            _studyModel = study.Model.DocumentData.ToPatientStudyInfo().ToStudyPatientModel();
            _studyModel.Datasource = study.Model.DocumentData.Datasource;
            _studyModel.CacheDatasource = App.Instance.DataSources.CacheDataSource;

            try
            {
                _studyModel.LoadExtendedStudyInfo();
                _studyModel.LoadRelatedStudies();
            }
            catch
            {

            }

            foreach (var subject in _studyModel.RelatedStudies)
            {
                subject.LoadExtendedStudyInfo();
                subject.PrimaryStudyRelationship.PrimaryStudy = _studyModel;
            }

            // Commands are built here too if nothing has registered them yet, since the next step
            // needs them.
            if (InternalCommands.Count == 0)
            {
                InitializeCommands();
            }
            
            // Steps to the next presentation group, when the command allows it, before the study
            // reaches the content manager.
            if (_applyPresentationGroupCommands.MoveNextPresentationGroup.CanExecute(null))
            {
                _applyPresentationGroupCommands.MoveNextPresentationGroup.Execute(null);
            }

            _hangingProtocolContentControlMediator.Study = study;

            // If we're showing a CAD HP, enable CAD markers.
            if (HangingProtocol != null && HangingProtocol.Name == Strings.MammographyCADMarkersHangingProtocolName)
            {
                // A CAD markers protocol shows findings: the tool preference is used unless it is
                // NoFinding, in which case Description is shown. Any other protocol shows
                // NoFinding.
                _hangingProtocolContentControlMediator.Study.ShowFindingPart = App.Instance.Preferences.Tool.SRFindingType == FindingPartType.NoFinding ? FindingPartType.Description : App.Instance.Preferences.Tool.SRFindingType; 
            }
            else
            {
                _hangingProtocolContentControlMediator.Study.ShowFindingPart = FindingPartType.NoFinding; 
            }
        }
        /// <summary>
        /// Disposes the patient model, hides the study, detaches it from the content manager, then
        /// clears HangingProtocol, which runs DeinitializeHangingProtocol through the setter.
        /// </summary>
        private void DeinitializeStudy(StudyDocumentViewModel study)
        {
            _studyModel.Dispose();
            _studyModel = null;

            study.Visible = false;
            _hangingProtocolContentControlMediator.Study = null;
            HangingProtocol = null;
        }

        /// <summary>
        /// Passes the number of referenced priors and the image sets to the content manager,
        /// subscribes to selection changes, wires the current group, switches CAD findings on when
        /// applicable, and rebuilds quick-access commands.
        /// </summary>
        private void InitializeHangingProtocol(MammographyStudyPresenter.ViewModels.HangingProtocolViewModel hpvm)
        {
            _hangingProtocolContentControlMediator.NumberOfPriorsToReference = hpvm.Model.NumberOfPriorsReferenced;
            _hangingProtocolContentControlMediator.ImageSetsSequence = hpvm.ImageSetsSequence;

            hpvm.PropertyChanged += OnHangingProtocolPropertyChanged;
            hpvm.PropertyChanging += OnHangingProtocolPropertyChanging;

            if (hpvm.SelectedPresentationGroup != null)
                InitializeSelectedDisplaySetPresentationGroup(hpvm.SelectedPresentationGroup);

            if (_hangingProtocolContentControlMediator.Study != null && hpvm.Name == Strings.MammographyCADMarkersHangingProtocolName)
                _hangingProtocolContentControlMediator.Study.ShowFindingPart = App.Instance.Preferences.Tool.SRFindingType == FindingPartType.NoFinding ? FindingPartType.Description : App.Instance.Preferences.Tool.SRFindingType; 

            InitializeHangingProtocolCommands(hpvm);         
        }
        /// <summary>
        /// Reverses InitializeHangingProtocol and also disposes the view model. Because it is
        /// disposed here, a protocol once assigned must not be reused after being replaced.
        /// </summary>
        private void DeinitializeHangingProtocol(HangingProtocolDefinitionViewModel hpvm)
        {
            hpvm.PropertyChanged -= OnHangingProtocolPropertyChanged;
            hpvm.PropertyChanging -= OnHangingProtocolPropertyChanging;

            DeinitializeHangingProtocolCommands();

            if (hpvm.SelectedPresentationGroup != null)
                DeinitializeSelectedDisplaySetPresentationGroup(hpvm.SelectedPresentationGroup);

            hpvm.Dispose();

            // All three managers lose their presentation group, so none keeps pointing at the
            // disposed protocol.
            _hangingProtocolContentControlMediator.DisplaySetPresentationGroup = null;
            _hangingProtocolContentControlMediator.ImageSetsSequence = null;

            _displaySurfaceContentMediator.DisplaySetPresentationGroup = null;
            _hangingProtocolPresentationMediator.DisplaySetPresentationGroup = null;
        }
        private void InitializeSelectedDisplaySetPresentationGroup(DisplaySetPresentationGroupDefinitionViewModel pgvm)
        {
            // The same group goes to all three managers before the selection is synchronized; the
            // subscription comes last.
            _displaySurfaceContentMediator.DisplaySetPresentationGroup = pgvm;
            _hangingProtocolContentControlMediator.DisplaySetPresentationGroup = pgvm;
            _hangingProtocolPresentationMediator.DisplaySetPresentationGroup = pgvm;

            SelectedImageBoxChanged(pgvm.SelectedImageBox);

            pgvm.PropertyChanged += OnSelectedDisplaySetPresentationGroupPropertyChanged;
        }

        /// <summary>
        /// Leaves the content manager's group set; it is replaced by the next group or cleared in
        /// DeinitializeHangingProtocol.
        /// </summary>
        private void DeinitializeSelectedDisplaySetPresentationGroup(DisplaySetPresentationGroupDefinitionViewModel pgvm)
        {
            pgvm.PropertyChanged -= OnSelectedDisplaySetPresentationGroupPropertyChanged;
            SelectedImageBoxControl = null;
            _displaySurfaceContentMediator.DisplaySetPresentationGroup = null;

            _hangingProtocolPresentationMediator.DisplaySetPresentationGroup = null;
        }

        /// <summary>
        /// Subscribes to the control's view model so later document changes reach
        /// OnSelectedImageBoxPropertyChanged.
        /// </summary>
        private void InitializeSelectedImageBoxControl(ImageBoxControl ibc)
        {
            ibc.DataContext.PropertyChanged += OnSelectedImageBoxPropertyChanged;
            SelectedDisplaySetDocument = ibc.DataContext.Document;
        }

        private void DeinitializeSelectedImageBoxControl(ImageBoxControl ibc)
        {
            ibc.DataContext.PropertyChanged -= OnSelectedImageBoxPropertyChanged;

            SelectedDisplaySetDocument = null;
        }

        /// <summary>
        /// Adds one quick-access command per enabled protocol in Number order, each with a new view
        /// model. Active marks the entry whose model is the current protocol's; with no settings,
        /// no entries are added.
        /// </summary>
        private void InitializeHangingProtocolCommands(MammographyStudyPresenter.ViewModels.HangingProtocolViewModel hpvm)
        {
            if(this.Settings != null)
            {
                foreach(var item in this.Settings.HangingProtocolSequence.Where(o => o.Enabled).OrderBy(o => o.Number))
                {
                    MammographyStudyPresenter.ViewModels.HangingProtocolViewModel vm = new MammographyStudyPresenter.ViewModels.HangingProtocolViewModel(item, this);
                    CommandViewModel cvm = new CommandViewModel(new ApplyHangingProtocolCommand(this, vm)) 
                    {
                            Name = vm.Name,
                            Active = vm.Model == hpvm.Model
                    };

                    InternalQuickAccesCommands.Add(cvm);
                }
            }            
        }

        private void DeinitializeHangingProtocolCommands()
        {
            InternalQuickAccesCommands.Clear();
        }

        /// <summary>
        /// Adds the layout button only when the control's display set has no filter operations,
        /// applies the current magnify mode, hooks tiled and MPR events, and adds the control to
        /// the tracked list. Requires a selected presentation group.
        /// </summary>
        private void ImageBoxControlAddedToDisplaySurface(ImageBoxControl ibc)
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(TiledImageBox));
            ibc.Resize += OnImageBoxControlResize;

            // SingleOrDefault throws if the control's view model belongs to more than one display
            // set.
            DisplaySetDefinitionViewModel dsVm = this.HangingProtocol.SelectedPresentationGroup.DisplaySetsSequence.SingleOrDefault(o => o.ImageBoxesSequence.Contains(ibc.DataContext));
            if (dsVm != null && dsVm.Model.FilterOperationsSequence.Count == 0)
            {
                ibc.CaptionBarAddUserButton(Strings.R_StudyDisplayPanel0012, ControlButtonImage.GetImage(ControlButtonImage.ImageLayoutEnabled), ControlButtonImage.GetImage(ControlButtonImage.ImageLayoutDisabled),
                    ControlButtonImage.GetTooltip(ControlButtonImage.ImageLayoutTooltip), OnSelectLayoutClicked);
            }

            IMagnifiable mIbc = ibc as IMagnifiable;
            if (mIbc != null)
            {
                mIbc.MagnifyMode = this.MagnifyMode;
            }

            TiledImageBox tiledImageBox = ibc as TiledImageBox;
            if (tiledImageBox != null)
            {
                tiledImageBox.ImageSelectionChanged += OnTiledImageBoxImageSelectionChanged;
                tiledImageBox.ImagesScrolled += OnTiledImageBoxImagesScrolled;
                tiledImageBox.ActionButtonClicked += OnActionButtonClicked;
            }

            MipMprImageBox mipMprImageBox = ibc as MipMprImageBox;
            if (mipMprImageBox != null)
            {
                mipMprImageBox.ImageCaptured += OnMprImageCaptured;
            }

            InternalPrivateControlCollection.Add(ibc);
        }

        /// <summary>
        /// Reverses the wiring of ImageBoxControlAddedToDisplaySurface. If the removed control was
        /// selected, the selection is cleared and the first remaining control's view model is
        /// flagged as selected.
        /// </summary>
        private void ImageBoxControlRemovedFromDisplaySurface(ImageBoxControl ibc)
        {
            InternalPrivateControlCollection.Remove(ibc);

            ibc.Resize -= OnImageBoxControlResize;

            TiledImageBox tiledImageBox = ibc as TiledImageBox;
            if (tiledImageBox != null)
            {
                tiledImageBox.ImageSelectionChanged -= OnTiledImageBoxImageSelectionChanged;
                tiledImageBox.ImagesScrolled -= OnTiledImageBoxImagesScrolled;
                tiledImageBox.ActionButtonClicked -= OnActionButtonClicked;
            }

            MipMprImageBox mipMprImageBox = ibc as MipMprImageBox;
            if (mipMprImageBox != null)
            {
                mipMprImageBox.ImageCaptured -= OnMprImageCaptured;
            }

            if (SelectedImageBoxControl == ibc)
            {
                SelectedImageBoxControl = null;

                if (_displaySurfaceContentMediator.ImageBoxControls.Count() > 0)
                {
                    if (_displaySurfaceContentMediator.ImageBoxControls.ElementAt(0).DataContext != null)
                        _displaySurfaceContentMediator.ImageBoxControls.ElementAt(0).DataContext.IsSelected = true;
                }
            }
        }

        /// <summary>
        /// A reset reports no old items, so the tracked list supplies the controls whose tiled and
        /// MPR handlers must be removed before it is cleared.
        /// </summary>
        private void AllImageBoxControlsRemovedFromDisplaySurface()
        {
            SelectedImageBoxControl = null;
            foreach (var ibc in InternalPrivateControlCollection)
            {
                TiledImageBox tiledImageBox = ibc as TiledImageBox;
                if (tiledImageBox != null)
                {
                    tiledImageBox.ImageSelectionChanged -= OnTiledImageBoxImageSelectionChanged;
                    tiledImageBox.ImagesScrolled -= OnTiledImageBoxImagesScrolled;
                    tiledImageBox.ActionButtonClicked -= OnActionButtonClicked;
                }

                MipMprImageBox mipMprImageBox = ibc as MipMprImageBox;
                if (mipMprImageBox != null)
                {
                    mipMprImageBox.ImageCaptured -= OnMprImageCaptured;
                }
            }
            InternalPrivateControlCollection.Clear();
        }

        private void SelectedImageBoxChanged(ImageBoxDefinitionViewModel ibvm)
        {
            // Casts every surface control, so non-ImageBoxControl children would throw;
            // SingleOrDefault gives null when no control matches and throws when two do.
            ImageBoxControl sibc = DisplaySurface.Controls.Cast<ImageBoxControl>().SingleOrDefault(o => o.DataContext == ibvm);
            SelectedImageBoxControl = sibc;
        }

        private void SetStudyComparisonState(StudyDocumentViewModel study)
        {
            // True when the open-studies manager reports any other study for the same patient.
            study.IsSecondStudy = _openStudiesManager.GetStudiesForPatient(study.Model.DocumentData.Patient).Where(o => o != study).Count() > 0;
        }

 
        #endregion

        #endregion

        #endregion

        #region Nested Types
        
        /// <summary>
        /// Static lookup tables of caption-button images and tooltips, indexed by the uint
        /// constants below and loaded once by the static constructor.
        /// </summary>
        private class ControlButtonImage
        {
            public const uint CloseSeriesEnabled = 0;                       //The image displayed when the Close Series button is enabled.
            public const uint CloseSeriesDisabled = 1;                      //The image displayed when the Close Series button is disabled.
            public const uint EditPropertiesEnabled = 2;                    //The image displayed when the Edit menu is enabled.
            public const uint EditPropertiesDisabled = 3;                   //The image displayed when the Edit menu is disabled.
            public const uint VerticalSplitEnabled = 4;                     //The image displayed when the Vertical Split button is enabled.
            public const uint VerticalSplitDisabled = 5;                    //The image displayed when the Vertical Split button is disabled.
            public const uint HorizontalSplitEnabled = 6;                   //The image displayed when the Horizontal Split button is enabled.
            public const uint HorizontalSplitDisabled = 7;                  //The image displayed when the Horizontal Split button is disabled.
            public const uint ImageLayoutEnabled = 8;                      //The image displayed when the Series Chooser button is enabled.
            public const uint ImageLayoutDisabled = 9;                     //The image displayed when the Series Chooser button is disabled.
            public const uint NextAnnotationEnabled = 10;                    //The image displayed when the Next Annotation button is enabled.
            public const uint NextAnnotationDisabled = 11;                   //The image displayed when the Next Annotation button is disabled.
            public const uint PrevAnnotationEnabled = 12;                   //The image displayed when the Previous Annotation button is enabled.
            public const uint PrevAnnotationDisabled = 13;                  //The image displayed when the Previous Annotation button is disabled.

            public const uint CloseSeriesTooltip = 0;                       //The text displayed for the tooltip of a Close Series button.
            public const uint EditPropertiesTooltip = 1;                    //The text displayed for the tooltip of a Edit menu.
            public const uint VerticalSplitTooltip = 2;                     //The text displayed for the tooltip of a Vertical Split button.
            public const uint HorizontalSplitTooltip = 3;                   //The text displayed for the tooltip of a Horizontal Split button.
            public const uint ImageLayoutTooltip = 4;                      //The text displayed for the tooltip of a Series Chooser button.
            public const uint NextAnnnotationTooltip = 5;                    //The text displayed for the tooltip of a Next Annotation button.
            public const uint PrevAnnnotationTooltip = 6;                   //The text displayed for the tooltip of a Previous Annotation button.

            /// <summary>
            /// Each size is one more than the highest matching index: images 0 to 13, tooltips 0 to
            /// 6.
            /// </summary>
            private const int NUM_IMAGES = 14;                              //The number of images in the image array.
            private const int NUM_BUTTONS = 7;                              //The number of tooltips in the tooltip array.

            private static Image[] _images = new Image[NUM_IMAGES];         //The array of images for the buttons.
            private static String[] _toolTips = new String[NUM_BUTTONS];    //The array of tooltips for the buttons.

            /// <summary>
            /// Bitmaps are loaded by file name; tooltip texts come from the TiledImageBox
            /// resources.
            /// </summary>
            static ControlButtonImage()
            {
                ComponentResourceManager resources = new ComponentResourceManager(typeof(TiledImageBox));

                _images[CloseSeriesEnabled] = Resources.Bitmaps.GetBitmap("SeriesCloseButton14.png");
                _images[CloseSeriesDisabled] = Resources.Bitmaps.GetBitmap("SeriesCloseButtonDisabled14.png");
                _toolTips[CloseSeriesTooltip] = resources.GetString("closeSeriesButton.ToolTip");

                _images[EditPropertiesEnabled] = Resources.Bitmaps.GetBitmap("PropertiesButton14.png");
                _images[EditPropertiesDisabled] = Resources.Bitmaps.GetBitmap("PropertiesButtonDisabled14.png");
                _toolTips[EditPropertiesTooltip] = resources.GetString("editPropertiesButton.ToolTip");

                _images[VerticalSplitEnabled] = Resources.Bitmaps.GetBitmap("SeriesSplitVerticalButton14.png");
                _images[VerticalSplitDisabled] = Resources.Bitmaps.GetBitmap("SeriesSplitVerticalButtonDisabled14.png");
                _toolTips[VerticalSplitTooltip] = resources.GetString("vertSplitButton.ToolTip");

                _images[HorizontalSplitEnabled] = Resources.Bitmaps.GetBitmap("SeriesSplitHorizontalButton14.png");
                _images[HorizontalSplitDisabled] = Resources.Bitmaps.GetBitmap("SeriesSplitHorizontalButtonDisabled14.png");
                _toolTips[HorizontalSplitTooltip] = resources.GetString("horzSplitButton.ToolTip");

                _images[ImageLayoutEnabled] = Resources.Bitmaps.GetBitmap("ChooseImageLayoutButton14.png");
                _images[ImageLayoutDisabled] = Resources.Bitmaps.GetBitmap("ChooseImageLayoutButtonDisabled14.png");
                _toolTips[ImageLayoutTooltip] = resources.GetString("seriesChooserButton.ToolTip");

                // The annotation buttons use the same bitmap for enabled and disabled states.
                _images[NextAnnotationEnabled] = Resources.Bitmaps.GetBitmap("next_14x14-white.png");
                _images[NextAnnotationDisabled] = Resources.Bitmaps.GetBitmap("next_14x14-white.png");
                _toolTips[NextAnnnotationTooltip] = resources.GetString("nextAnnotationButton.ToolTip");

                _images[PrevAnnotationEnabled] = Resources.Bitmaps.GetBitmap("previous_14x14-white.png");
                _images[PrevAnnotationDisabled] = Resources.Bitmaps.GetBitmap("previous_14x14-white.png");
                _toolTips[PrevAnnnotationTooltip] = resources.GetString("prevAnnotationButton.ToolTip");
            }

            /// <summary>
            /// Returns an image for the given index.
            /// </summary>
            /// <param name="index">The index of the image.</param>
            public static Image GetImage(uint index)
            {
                // The index is unsigned, so only the upper bound needs checking; for example 8
                // returns the enabled layout image and 14 throws.
                if (index >= NUM_IMAGES)
                    throw new IndexOutOfRangeException(Strings.R_StudyDisplayPanel0010);

                return _images[index];
            }

            /// <summary>
            /// Returns a tooltip for the given index.
            /// </summary>
            /// <param name="index">The index of the tooltip.</param>
            public static String GetTooltip(uint index)
            {
                // Valid tooltip indexes run from 0 to 6; anything higher throws.
                if (index >= NUM_BUTTONS)
                    throw new IndexOutOfRangeException(Strings.R_StudyDisplayPanel0010);

                return _toolTips[index];
            }
        }


        #endregion
    }
}
