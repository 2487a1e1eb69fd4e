/*
 * Adapts a hanging-protocol layout to the study presenter. Given a study, it looks up a hanging
 * protocol by modality and study description. It then wires that protocol's selected presentation
 * group into three managers that build display-set content controllers, display-set documents and
 * the WinForms image box controls on a display surface. Study, HangingProtocol, the selected
 * presentation group and the selected image box all follow one pattern: the old object's event
 * wiring is torn down before the new one is wired, so changes cascade from the study down to the
 * selected document. Image box controls added to the surface get caption-bar buttons and handlers,
 * and are tracked in a private list shared with the annotation navigation command. The adapter
 * also builds quick-access layout commands, decides multi-lightbox mode from the open studies,
 * lays out grids of image boxes and passes cross-localization between tiled image boxes.
 */
#region Namespaces

using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Forms;

using Microsoft.Practices.Unity;

using Meltavex.Applications.PacsViewer.AdvancedImaging;
using Meltavex.Applications.PacsViewer.DicomViewer;
using Meltavex.Applications.PacsViewer.DicomViewer.Interfaces;
using Meltavex.Applications.PacsViewer.DicomViewer.Messages.Mediators;
using static Meltavex.Applications.PacsViewer.Strings;
using Meltavex.Common;
using Meltavex.Common.ComponentModel;
using Meltavex.Common.DicomData;
using Meltavex.Dicom;
using Meltavex.Instrumentation;
using Meltavex.Libraries.DicomControls;
using Meltavex.Pacs.DicomViewer.Interfaces;
using Meltavex.Pacs.HangingProtocol;
using Meltavex.Pacs.HangingProtocol.Controllers;
using Meltavex.Pacs.HangingProtocol.Factories;
using Meltavex.Pacs.HangingProtocol.Managers;
using Meltavex.Pacs.PacsViewer;
using Meltavex.Pacs.PacsViewer.Extensions;
using Meltavex.Pacs.PacsViewer.Interfaces;
using Meltavex.Pacs.ViewerCore;
using Meltavex.Pacs.ViewerDependencies;
using Meltavex.Pacs.ViewerDependencies.Interfaces;
using Meltavex.Pacs.ViewerDicomImaging;
using Meltavex.PACS.Data;
using Meltavex.PACS.Services;
using Meltavex.Pacs.SeriesStudyPresenter.Commands;
using Meltavex.Pacs.SeriesStudyPresenter.Controllers;
using Meltavex.Pacs.SeriesStudyPresenter.Interfaces;
using Meltavex.Pacs.SeriesStudyPresenter.Managers;
using Meltavex.Pacs.SeriesStudyPresenter.Models;
using Meltavex.Pacs.SeriesStudyPresenter.ViewModels;
using Meltavex.Pacs.SeriesStudyPresenter.WinForms;

using WpfComp = System.Windows.Input;
using WinForms = System.Windows.Forms;
#endregion

namespace  Meltavex.Pacs.SeriesStudyPresenter
{
    using IHangingProtocolManagerService = Meltavex.Pacs.SeriesStudyPresenter.Interfaces.IHangingProtocolManagerService;
    using StudyAssignmentController = Meltavex.Pacs.SeriesStudyPresenter.Controllers.StudyAssignmentController;
    using ImageSetAssignmentController = Meltavex.Pacs.SeriesStudyPresenter.Controllers.ImageSetAssignmentController;
    using ImageSetContentControllerLifetimeManager = Meltavex.Pacs.SeriesStudyPresenter.Managers.ImageSetContentControllerLifetimeManager;
    using DisplaySetDocumentAssignmentController = Meltavex.Pacs.SeriesStudyPresenter.Controllers.DisplaySetDocumentAssignmentController;
    using DisplaySetDocumentNavigationController = Meltavex.Pacs.SeriesStudyPresenter.Controllers.DisplaySetDocumentNavigationController;
    /// <summary>
    /// An <see cref="IStudyPresenterAdapter"/> that uses a user-defined <see cref="HangingProtocol"/> to
    /// control the presentation layout.
    /// </summary>
    internal sealed class SeriesStudyPresenterAdapter : Model, IStudyPresenterAdapter
    {
        #region Private Members

        /// <summary>
        /// The three managers below are built in the constructor and receive the selected
        /// presentation group together. The surface controller owns the image box controls. The
        /// content-control manager produces display-set content controllers from the protocol's
        /// image sets. The presentation manager receives those controllers and exposes the
        /// display-set documents. All three are disposed and nulled in Dispose.
        /// </summary>
        private IDisplaySurfaceContentController _displaySurfaceContentMediator;
        private IHangingProtocolContentControlManager _hangingProtocolContentControlMediator;
        private IHangingProtocolPresentationManager _hangingProtocolPresentationMediator;
        /// <summary>
        /// The assignment and navigation controller instances are shared by the presentation
        /// manager, the drag-and-drop controller and this adapter, so mapping and bring-to-front
        /// calls made here act on the same objects they use.
        /// </summary>
        private IDisplaySetDocumentAssignmentController _displaySetDocumentAssignmentController;
        private IDisplaySetDocumentNavigationController _displaySetDocumentNavigationController;
        private IDisplaySetDocumentDragDropController _displaySetDocumentDragDropController;

        /// <summary>
        /// Set through OpenStudiesManager; InitializeStudy and SetStudyComparisonState read it, and
        /// ShouldApplyMultiLightboxMode counts its studies.
        /// </summary>
        private IOpenStudiesManager _openStudiesManager;
        /// <summary>
        /// Both hanging protocol services come from the container passed to the constructor and
        /// stay null when that container is null, in which case InitializeStudy skips the protocol
        /// lookup.
        /// </summary>
        private IHangingProtocolLookupService _hpLookupService;
        private IHangingProtocolManagerService _hpManagerService;

        /// <summary>
        /// Current study, protocol view model, selected image box control and selected document;
        /// each changes only through its property setter, which unhooks the old value before
        /// hooking the new one.
        /// </summary>
        private StudyDocumentViewModel _study;
        private HangingProtocolViewModel _hangingProtocol;
        private ImageBoxControl _selectedImageBoxControl;
        private DisplaySetDocumentViewModel _selectedDisplaySetDocument;
        
        /// <summary>
        /// Created on first read of PresenterViewControl and disposed in Dispose.
        /// </summary>
        private WpfHpLayoutPreviewControlInterface _presenterViewControl;

        /// <summary>
        /// Starts from the checked state of the cross-localize tool at construction time and
        /// afterwards changes only through CrossLocalize.
        /// </summary>
        private bool _isCrossLocalizeEnabled;
        /// <summary>
        /// Remembered so image boxes added later receive the same magnify setting in
        /// ImageBoxControlAddedToDisplaySurface.
        /// </summary>
        private bool _isMagnifyModeEnabled;

        /// <summary>
        /// Built once in the constructor over the private image box list and reused by the next and
        /// previous annotation buttons of every image box.
        /// </summary>
        private GotoNextAnnotationCommand _gotoNextAnnotationCmd;

        /// <summary>
        /// Layout navigation commands handed to a command aggregator; filled once by
        /// InitializeCommands and kept across unregistrations.
        /// </summary>
        private IObservableList<CommandAggregatorCommand> _commands;
        /// <summary>
        /// Quick-access commands, rebuilt whenever a hanging protocol is initialized and emptied
        /// when it is deinitialized.
        /// </summary>
        private IObservableList<CommandViewModel> _quickAccessCommands;

        // Private collection of every image box control that has been added to the display surface.
        // It is shared with the GotoNextAnnotationCommand, which searches these image boxes for the
        // next or previous annotation.
        private IList<ImageBoxControl> _privateControlCollection;

        /// <summary>
        /// Gets the private collection of image box controls, creating it on first use.
        /// </summary>
        private IList<ImageBoxControl> InternalPrivateControlCollection
        {
            get
            {
                // Created on first read; the constructor reads it, so the list exists from then on
                // and the same instance is shared with the annotation command.
                if (_privateControlCollection == null)
                {
                    _privateControlCollection = new List<ImageBoxControl>();
                }
                return _privateControlCollection;
            }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Wires the manager graph. One content controller factory serves both content controller
        /// lifetime managers. The study assignment controller is shared by the content-control
        /// manager and the drag-and-drop controller. The display-set document assignment and
        /// navigation controllers are shared by the presentation manager and drag-and-drop. Two
        /// collection-changed subscriptions connect the managers to this adapter's handlers.
        /// </summary>
        public SeriesStudyPresenterAdapter(IUnityContainer serviceProvider)
        {
            IsDisposeValidationEnabled = true;
            // Without a container no hanging protocol services exist, so no lookups run and no
            // definition-change notifications arrive.
            if (serviceProvider != null)
            {
                _hpLookupService = serviceProvider.Resolve<IHangingProtocolLookupService>();

                _hpManagerService = serviceProvider.Resolve<IHangingProtocolManagerService>();
                _hpManagerService.HangingProtocolDefinitionChanged += OnHangingProtocolDefinitionChanged;
            }

            _displaySurfaceContentMediator = new DisplaySurfaceContentController(new StudyPresenterDisplaySurface(),
                                                                                 new ImageBoxControlLifetimeManager(new ImageBoxControlFactory()),
                                                                                 new ImageBoxControlLayoutManager());
            // Every add, remove or reset of image box controls on the surface goes through this
            // handler, which hooks buttons and events on new controls and unhooks removed ones.
            _displaySurfaceContentMediator.ImageBoxControls.CollectionChanged += OnDisplaySurfaceContentMediatorImageBoxControlsCollectionChanged;

            IContentControllerFactory contentControllerFactory = new ContentControllerFactory();
            IStudyAssignmentController studyAssignmentController = new StudyAssignmentController();
            IImageSetAssignmentController imageSetAssignmentController = new ImageSetAssignmentController();

            IImageSetContentControllerLifetimeManager imageSetContentControllerLifetimeManager = new ImageSetContentControllerLifetimeManager(contentControllerFactory);
            _hangingProtocolContentControlMediator = new HangingProtocolContentControlManager(imageSetContentControllerLifetimeManager, null,
                                                                                              new SeriesDisplaySetContentControllerLifetimeManager(contentControllerFactory),
                                                                                              imageSetAssignmentController, studyAssignmentController);
            // Keeps the presentation manager's set of content controllers in step with the
            // content-control manager's.
            _hangingProtocolContentControlMediator.DisplaySetContentControllers.CollectionChanged += OnHangingProtocolContentControlDisplaySetContentControllersCollectionChanged;

            _displaySetDocumentAssignmentController = new DisplaySetDocumentAssignmentController();
            _displaySetDocumentNavigationController = new DisplaySetDocumentNavigationController();
            _hangingProtocolPresentationMediator = new HangingProtocolPresentationManager(new DisplaySetDocumentLifetimeManager(),
                                                                                          _displaySetDocumentAssignmentController, 
                                                                                          _displaySetDocumentNavigationController);
            _displaySetDocumentDragDropController = new DisplaySetDocumentDragDropController(_displaySurfaceContentMediator, _displaySetDocumentAssignmentController, 
                                                                                             _displaySetDocumentNavigationController, studyAssignmentController);

            // Reads the tool state once, and only when the main form has a tool manager; later
            // toggles arrive through the CrossLocalize setter.
            _isCrossLocalizeEnabled = PacsViewer.App.Instance.MainForm.ToolManager != null && PacsViewer.App.Instance.MainForm.ToolManager.ToolIsChecked("StudyForm_CrossLocalize");

            // The command receives the same list instance that the add, remove and reset handlers
            // update, so it searches the controls currently tracked on the surface.
            _gotoNextAnnotationCmd = new GotoNextAnnotationCommand(this, InternalPrivateControlCollection);
        }

        #endregion

        #region IDisposable

        /// <summary>
        /// Order matters here. The Study, HangingProtocol and OpenStudiesManager setters call
        /// deinitializers that use the managers and the drag-and-drop controller, so those
        /// properties are cleared before the managers are disposed and nulled. Clearing Study first
        /// also removes the study from the open-studies manager while that manager is still
        /// attached.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _hpManagerService.HangingProtocolDefinitionChanged -= OnHangingProtocolDefinitionChanged;

                Study = null;
                HangingProtocol = null;
                OpenStudiesManager = null;

                if (_presenterViewControl != null)
                {
                    _presenterViewControl.Dispose();
                    _presenterViewControl = null;
                }

                if (_hangingProtocolPresentationMediator != null)
                {
                    _hangingProtocolPresentationMediator.Dispose();
                    _hangingProtocolPresentationMediator = null;
                }
                if (_hangingProtocolContentControlMediator != null)
                {
                    // The handler is removed before Dispose because the presentation manager it
                    // forwards to has already been disposed and nulled above.
                    _hangingProtocolContentControlMediator.DisplaySetContentControllers.CollectionChanged -= OnHangingProtocolContentControlDisplaySetContentControllersCollectionChanged;
                    _hangingProtocolContentControlMediator.Dispose();
                    _hangingProtocolContentControlMediator = null;
                }

                if (_displaySetDocumentDragDropController != null)
                {
                    _displaySetDocumentDragDropController.Dispose();
                    _displaySetDocumentDragDropController = null;
                }

                if (_displaySurfaceContentMediator != null)
                {
                    // Unsubscribed before disposal so removals raised while the controller tears
                    // down do not reach the per-control handlers.
                    _displaySurfaceContentMediator.ImageBoxControls.CollectionChanged -= OnDisplaySurfaceContentMediatorImageBoxControlsCollectionChanged;
                    _displaySurfaceContentMediator.Dispose();
                    _displaySurfaceContentMediator = null;
                }
                
                // These two controllers are only released here, not disposed.
                _displaySetDocumentAssignmentController = null;
                _displaySetDocumentNavigationController = null;
            }

            base.Dispose(disposing);
        }

        #endregion

        #region Public Members

        public IOpenStudiesManager OpenStudiesManager
        {
            get { return _openStudiesManager; }
            // Swapping managers first detaches the old one: it unsubscribes, removes the current
            // study and clears the drag-and-drop controller's reference. Then it attaches the new
            // one and adds the current study to it. Setting the same instance again does nothing.
            set
            {
                if (value != _openStudiesManager)
                {
                    if (_openStudiesManager != null)
                    {
                        DeinitializeOpenStudiesManager(_openStudiesManager);
                    }

                    if ((_openStudiesManager = value) != null)
                    {
                        InitializeOpenStudiesManager(_openStudiesManager);
                    }
                }
            }
        }
  
        public IObservableEnumerable<CommandViewModel>  QuickAccessCommands
        {
            // Filled by InitializeHangingProtocolCommands for the current protocol; empty when no
            // protocol is set.
            get { return InternalQuickAccesCommands; }
        }

        public StudyPresenterDisplaySurface DisplaySurface
        {
            get { return _displaySurfaceContentMediator.DisplaySurface; }
        }

        #endregion

        #region IStudyPresenterAdapter Members

        /// <summary>
        /// Gets or sets a reference to the model <see cref="StudyDocumentViewModel"/> object that
        /// represents the study being displayed.
        /// </summary>
        public StudyDocumentViewModel Study
        {
            get { return _study; }
            // Replacing the study first deinitializes the old one, which also sets HangingProtocol
            // to null. It then initializes the new one, which looks up and assigns a fresh hanging
            // protocol. The changing and changed notifications bracket the whole swap, so
            // listeners see the old value in Changing and the fully initialized new value in
            // Changed.
            set
            {
                if (value != _study)
                {
                    OnPropertyChanging("Study");

                    if (_study != null)
                    {
                        DeinitializeStudy(_study);
                    }

                    if ((_study = value) != null)
                    {
                        InitializeStudy(_study);
                    }

                    OnPropertyChanged("Study");
                }
            }
        }

        public IEnumerable<Meltavex.Pacs.Documents.DicomFileDocument> DicomFiles
        {
            // Forwards the files gathered by the content-control manager;
            // OnImageBoxControlEditMenuItemClicked passes them to the edit command.
            get { return _hangingProtocolContentControlMediator.DicomFiles; }
        }

        public string IncompleteWorkflowDescription
        {
            // Always null; this presenter reports no incomplete workflow.
            get { return null; }
        }

        [SuppressMessage("Microsoft.Design", "CA1044:PropertiesShouldNotBeWriteOnly", Justification = "Type is internal")]
        public HangingProtocolViewModel HangingProtocol
        {
            get { return _hangingProtocol; }
            // The outgoing view model is disposed by DeinitializeHangingProtocol, so a view model
            // handed to this setter belongs to the adapter and must not be used after it is
            // replaced. Assigning null clears the group and image sets from all three managers and
            // empties the quick-access commands.
            set
            {
                if (value != _hangingProtocol)
                {
                    OnPropertyChanging("HangingProtocol");

                    if (_hangingProtocol != null)
                    {
                        DeinitializeHangingProtocol(_hangingProtocol);
                    }
                    if ((_hangingProtocol = value) != null)
                    {
                        InitializeHangingProtocol(_hangingProtocol);
                    }

                    OnPropertyChanged("HangingProtocol");
                }
            }
        }

        public IObservableEnumerable<DisplaySetDocumentViewModel> DisplaySetDocumentViewModels
        {
            // Exposed by the presentation manager, whose content controllers are kept in step by
            // OnHangingProtocolContentControlDisplaySetContentControllersCollectionChanged.
            get { return _hangingProtocolPresentationMediator.DisplaySetDocuments; }
        }

        public ImageBoxControl SelectedImageBoxControl
        {
            get { return _selectedImageBoxControl; }
            // Driven by SelectedImageBoxChanged. Selecting a control subscribes to its view
            // model's Document changes and copies its document into SelectedDisplaySetDocument;
            // deselecting unsubscribes and clears that document.
            private set
            {
                if (value != _selectedImageBoxControl)
                {
                    OnPropertyChanging("SelectedImageBoxControl");

                    if (_selectedImageBoxControl != null)
                    {
                        DeinitializeSelectedImageBoxControl(_selectedImageBoxControl);
                    }

                    if ((_selectedImageBoxControl = value) != null)
                    {
                        InitializeSelectedImageBoxControl(_selectedImageBoxControl);
                    }

                    OnPropertyChanged("SelectedImageBoxControl");
                }
            }
        }

        /// <summary>
        /// Gets or sets the view model that represents the selected model <see cref="DisplaySetDocumentViewModel"/>
        /// object.
        /// </summary>
        /// <value>Either a <see cref="DisplaySetDocumentViewModel"/> object or null.</value>
        public DisplaySetDocumentViewModel SelectedDisplaySetDocument
        {
            get { return _selectedDisplaySetDocument; }
            // Keeps the IsSelected flags in step: the previous document is unflagged before the
            // new one is flagged, so at most one document is flagged through this property.
            private set
            {
                if (value != _selectedDisplaySetDocument)
                {
                    OnPropertyChanging("SelectedDisplaySetDocument");
                    if (_selectedDisplaySetDocument != null)
                    {
                        _selectedDisplaySetDocument.IsSelected = false;
                    }
                    _selectedDisplaySetDocument = value;
                    if (_selectedDisplaySetDocument != null)
                    {
                        _selectedDisplaySetDocument.IsSelected = true;
                    }

                    OnPropertyChanged("SelectedDisplaySetDocument");
                }
            }
        }

        /// <summary>
        /// Gets or sets whether cross-localization of tile images is enabled.
        /// </summary>
        public bool CrossLocalize
        {
            get
            {
                return _isCrossLocalizeEnabled;
            }
            // Nothing happens when the value is unchanged. Turning it on sends a command to the
            // selected image box, if any, and replays the selection handler so the other tiled
            // boxes pick up its selected images at once. Turning it off sends a command with a
            // single null argument to every control on the surface.
            set
            {
                if (value != _isCrossLocalizeEnabled)
                {
                    // Assignment inside the condition updates the field before either branch runs,
                    // which OnTiledImageBoxImageSelectionChanged needs because it checks
                    // CrossLocalize first.
                    if (_isCrossLocalizeEnabled = value)
                    {
                        if (SelectedImageBoxControl != null)
                        {
                            ImageBoxCommand cmd = new ImageBoxCommand(5u, null);
                            SelectedImageBoxControl.PerformOperation(ref cmd);
                            OnTiledImageBoxImageSelectionChanged(SelectedImageBoxControl, EventArgs.Empty);
                        }
                    }
                    else
                    {
                        // The foreach casts every surface control to ImageBoxControl, so the
                        // surface is expected to hold only image box controls.
                        foreach (ImageBoxControl ibc in this.DisplaySurface.Controls)
                        {
                            ImageBoxCommand cmd = new ImageBoxCommand(3u, new object[] { null });
                            ibc.PerformOperation(ref cmd);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets whether current image view display is in "magnify" mode.  The setting is
        /// propagated to every image box that supports magnification.
        /// </summary>
        public bool MagnifyMode
        {
            get
            {
                return _isMagnifyModeEnabled;
            }
            // No change check: every set pushes the value to all magnifiable controls again, and
            // controls that do not implement IMagnifiable are skipped.
            set
            {
                _isMagnifyModeEnabled = value;

                foreach (ImageBoxControl ibc in this.DisplaySurface.Controls)
                {
                    if (ibc is IMagnifiable)
                    {
                        ((IMagnifiable)ibc).MagnifyMode = _isMagnifyModeEnabled;
                    }
                }
            }
        }

        public System.Windows.Forms.Control PresenterViewControl
        {
            get
            {
                // Created lazily with this adapter as its data context and docked to fill its
                // parent; the same instance is returned until Dispose.
                if (_presenterViewControl == null)
                {
                    _presenterViewControl = new WpfHpLayoutPreviewControlInterface() { DataContext = this, Dock = DockStyle.Fill };
                }
                return _presenterViewControl;
            }
        }

        private WpfHpLayoutPreviewControlInterface WpfHpLayoutPreviewControl
        {
            // Unlike PresenterViewControl this never creates the control, so
            // RefreshWpfHpPreviewControl expects PresenterViewControl to have been read first.
            get
            {
                return _presenterViewControl;
            }
        }


        private IObservableList<CommandAggregatorCommand> InternalCommands
        {
            get
            {
                // Thread-safe observable list, created on first use.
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
                // Thread-safe observable list, created on first use; QuickAccessCommands exposes
                // it read-only.
                if (_quickAccessCommands == null)
                {
                    _quickAccessCommands = new ThreadSafeObservableCollection<CommandViewModel>();
                }
                return _quickAccessCommands;
            }
        }

        /// <summary>
        /// Registers the layout navigation commands, creating them on first use.
        /// </summary>
        /// <param name="cmdAggregator">The container to place the commands in </param>
        public void RegisterCommands(ICommandAggregator cmdAggregator)
        {
            // The two navigation commands are created only while the list is empty.
            // UnregisterCommands does not empty the list, so a later RegisterCommands registers
            // those same instances again.
            if (InternalCommands.Count == 0)
            {
                InitializeCommands();
            }
            cmdAggregator.RegisterCommandRange(InternalCommands);
        }

        /// <summary>
        /// Unregisters the layout navigation commands.
        /// </summary>
        /// <param name="cmdAggregator">The container that holds the commands </param>
        public void UnregisterCommands(ICommandAggregator cmdAggregator)
        {
            cmdAggregator.UnregisterCommandRange(InternalCommands);
        }

        public void InitializeWpfHpPreviewControlInterface()
        {
            // Sends this adapter through the viewer mediator as the payload of the series-study
            // hanging protocol message, so colleagues handling that message receive the adapter.
            InternalViewerMediator.Instance.NotifyColleagues(InternalViewerMessages.SetSeriesStudyHangingProtocol, this);
        }

        public void RefreshWpfHpPreviewControl()
        {
            // Passes null as the argument to the preview control's refresh handler.
            WpfHpLayoutPreviewControl.OnSeriesStudyHangingProtocolRefresh(null);
        }

        /// <summary>
        /// First maps each passed view model to the presentation manager's document with the same
        /// series instance UID, dropping those with no match; SingleOrDefault throws if two
        /// documents share a UID. Each matched document is then offered to the selected group's
        /// display sets in order, and the first one that accepts it is removed from the candidates.
        /// So every display set takes at most one of the passed series. Example: with documents A,
        /// B and display sets D1, D2, if D1 accepts A, B is tried only on D2.
        /// </summary>
        internal void BringSeriesToFront(List<DisplaySetDocumentViewModel> series) // Methodname is possibly misleading because multiple series are passed
        {
            IList<DisplaySetDocumentViewModel> models = new List<DisplaySetDocumentViewModel>();
            foreach (var vm in series)
            {
                DisplaySetDocumentViewModel model = _hangingProtocolPresentationMediator.DisplaySetDocuments.SingleOrDefault(o => o.DocumentData.SeriesInstanceUID == vm.DocumentData.SeriesInstanceUID);
                if (model != null)
                {
                    models.Add(model);
                }
            }

            if (HangingProtocol != null && HangingProtocol.SelectedPresentationGroup != null)
            {
                // ToList copies the sequence, so removing accepted display sets does not alter the
                // presentation group itself.
                IList<DisplaySetDefinitionViewModel> displaySets = HangingProtocol.SelectedPresentationGroup.DisplaySetsSequence.ToList();
                foreach (var m in models)
                {
                    foreach (DisplaySetDefinitionViewModel imageSet in displaySets)
                    {
                        if (_displaySetDocumentNavigationController.BringDisplaySetToFront(m, imageSet))
                        {
                            // The break right after Remove stops enumerating the list that was
                            // just changed; continuing would make the List enumerator throw.
                            displaySets.Remove(imageSet);
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Explicit interface member forwarding to the internal method.
        /// </summary>
        void IStudyPresenterAdapter.BringSeriesToFront(List<DisplaySetDocumentViewModel> series)
        {
            BringSeriesToFront(series);
        }

        public void AddSeriesVerticalSplit()
        {
            // Runs the split command on the selected presentation group only when a study and
            // protocol are set, a group is selected and the command can execute; otherwise nothing
            // happens.
            if (Study != null && HangingProtocol != null && HangingProtocol.SelectedPresentationGroup != null &&
                HangingProtocol.SelectedPresentationGroup.SplitImageBoxVerticallyCommand.CanExecute(null))
            {
                HangingProtocol.SelectedPresentationGroup.SplitImageBoxVerticallyCommand.Execute(null);
            }
        }

        public void AddSeriesHorizontalSplit()
        {
            // Horizontal counterpart of AddSeriesVerticalSplit, with the same guards.
            if (Study != null && HangingProtocol != null && HangingProtocol.SelectedPresentationGroup != null &&
                HangingProtocol.SelectedPresentationGroup.SplitImageBoxHorizontallyCommand.CanExecute(null))
            {
                HangingProtocol.SelectedPresentationGroup.SplitImageBoxHorizontallyCommand.Execute(null);
            }
        }

        public void CloseDocument(DisplaySetDocumentViewModel document)
        {
            // The resource string is passed as the exception's parameter name.
            if (document == null)
            {
                throw new ArgumentNullException(R_StudyDisplayPanel0001);
            }
            // Closing does not remove the document; it only flags it to be left out of the layout.
            document.ExcludeFromLayout = true;
        }

        public void MakeSeriesVisible(DisplaySetDocumentViewModel series)
        {
            if (series == null)
            {
                throw new ArgumentNullException(R_StudyDisplayPanel0001);
            }

            // Uses the single-argument overload of BringDisplaySetToFront, without naming a target
            // display set as BringSeriesToFront does.
            _displaySetDocumentNavigationController.BringDisplaySetToFront(series);
        }

        public void InsertDocumentIntoCurrentLayout(DisplaySetDocumentViewModel document)
        {
            // Maps the document to every display set in the current maps whose image set number
            // equals that of the document's display set, so one document can land in several
            // display sets. With no matching map nothing is assigned.
            foreach (var map in _displaySetDocumentAssignmentController.DisplaySetDocumentMaps)
            {
                if (map.DisplaySet.ImageSetNumber == document.Model.DisplaySet.ImageSetNumber)
                {
                    _displaySetDocumentAssignmentController.MapDisplaySetDocumentToDisplaySet(map.DisplaySet, document);
                }
            }
        }

        public void NavigateToNextDocument()
        {
            // Both navigation methods forward to the shared navigation controller.
            _displaySetDocumentNavigationController.NavigateToNextDisplaySet();
        }

        public void NavigateToPreviousDocument()
        {
            _displaySetDocumentNavigationController.NavigateToPreviousDisplaySet();
        }

        /// <summary>
        /// Rebuilds the selected presentation group as a rows-by-columns grid of equal cells in
        /// unit coordinates, filled row by row. Cells first reuse the image boxes of the group's
        /// display sets in order, moving each box's control into the cell. Once those run out, each
        /// remaining cell gets a new display set with image set number 1 holding one single-layout
        /// box. Example: rows 2, columns 3 gives cells 1/3 wide and 1/2 high, and the cell in row
        /// 1, column 2 sits at (2/3, 1/2).
        /// </summary>
        public void ShowSeriesUsingGrid(int rows, int columns)
        {
            // Expects HangingProtocol to be set whenever Study is.
            if (Study != null)
            {
                PresentationGroupViewModel pgvm = this.HangingProtocol.SelectedPresentationGroup;
                if (pgvm == null)
                {
                    // With no selected group one is created and read again; if the protocol still
                    // has none, no grid is built.
                    this.HangingProtocol.CreateDisplaySetPresentationGroupCommand.Execute(null);
                    pgvm = this.HangingProtocol.SelectedPresentationGroup;
                    if (pgvm == null)
                    {// this means we're in DOC or ECG
                        return;
                    }
                }

                // clear current layout
                pgvm.RemoveAllDisplaySetsCommand.Execute(null);

                // Counted after the clear above, from whatever display sets the group still
                // reports.
                int numSeries = pgvm.DisplaySetsSequence.Count();
                int imageBoxCount = 0;
                int displaySetIndex = 0;
                int imageBoxIndex = 0;
                float y, cellWidth, cellHeight;
                y = 0f;
                cellWidth = 1.0f / (float)columns;
                cellHeight = 1.0f / (float)rows;
                ImageBoxDefinition currentImageBox;

                for (int row = 0; row < rows; row++)
                {
                    float cellAcross = 0f;
                    for (int col = 0; col < columns; col++)
                    {
                        currentImageBox = null;

                        if (displaySetIndex < numSeries)
                        {
                            // imageBoxIndex walks the boxes of the current display set, then wraps
                            // to 0 and advances displaySetIndex after its last box. Example: if
                            // set 0 has two boxes and set 1 has one, the first three cells take
                            // set 0 box 0, set 0 box 1 and set 1 box 0. A display set with no
                            // boxes is passed over, and that cell gets a new box.
                            imageBoxCount = pgvm.DisplaySetsSequence.ElementAt(displaySetIndex).ImageBoxesSequence.Count();
                            if (imageBoxIndex < imageBoxCount)
                            {
                                currentImageBox = pgvm.DisplaySetsSequence.ElementAt(displaySetIndex).ImageBoxesSequence.ElementAt(imageBoxIndex).Model;
                            }
                            if (++imageBoxIndex >= imageBoxCount)
                            {
                                imageBoxIndex = 0;
                                ++displaySetIndex;
                            }
                        }

                        // Cell rectangle in fractions of the surface: x from cellAcross and y from
                        // the running row offset.
                        RectangleF r = new RectangleF(cellAcross, y, cellWidth, cellHeight);

                        if (currentImageBox == null)
                        {
                            currentImageBox = new ImageBoxDefinition();
                            currentImageBox.LayoutType = ImageBoxLayoutType.Single;
                            currentImageBox.SpatialPosition = r;

                            // Each new cell becomes its own display set holding one image box,
                            // added through the group's AddDisplaySetCommand.
                            DisplaySetDefinition imageSet = new DisplaySetDefinition { ImageSetNumber = 1 };
                            imageSet.ImageBoxesSequence.Add(currentImageBox);
                            pgvm.AddDisplaySetCommand.Execute(imageSet);
                        }
                        else
                        {
                            // Single throws unless exactly one tracked control has this definition
                            // as its model, so every reused box must already have a control on the
                            // surface.
                            ImageBoxControl ctl = InternalPrivateControlCollection.Single(o => o.DataContext.Model == currentImageBox);
                            ctl.DataContext.SpatialPosition = r;
                        }

                        cellAcross += cellWidth;
                    }
                    y += cellHeight;
                }
            }
        }

        /// <summary>
        /// Replaces the selected group's layout with one single-box display set per series in the
        /// study, on the smallest near-square grid, and widens the last box to fill the empty cells
        /// of its row. Example: 5 series on a wide surface gives 2 rows by 3 columns. Five boxes
        /// 1/3 wide are added, and the fifth, at (1/3, 1/2), is widened to 2/3 so it covers the
        /// last two cells.
        /// </summary>
        public void ShowAllSeries()
        {
            if (Study != null)
            {
                PresentationGroupViewModel pgvm = this.HangingProtocol.SelectedPresentationGroup;
                if (pgvm == null)
                {
                    this.HangingProtocol.CreateDisplaySetPresentationGroupCommand.Execute(null);
                    pgvm = this.HangingProtocol.SelectedPresentationGroup;
                    if (pgvm == null)
                    {// this means we're in DOC or ECG
                        return;
                    }
                }

                // clear current layout
                pgvm.RemoveAllDisplaySetsCommand.Execute(null);

                int seriesCount = Study.Series.Count;
                // Starts from the floor of the square root; with zero series the grid stays 0 by 0
                // and no box is added.
                int r = (int)Math.Sqrt(seriesCount);
                int rows = r;
                int cols = r;

                if (r * r < seriesCount)
                {
                    // The first extra row or column follows the orientation of the display surface
                    bool orientationApplied = false;
                    // The first added line follows the surface shape: a taller surface gets a row,
                    // otherwise a column. After that columns grow when there are more rows than
                    // columns, otherwise rows grow. Example: 7 series on a wide surface goes 2x2,
                    // then 2x3, then 3x3.
                    while (rows * cols < seriesCount)
                    {
                        if (orientationApplied)
                        {
                            if (rows > cols)
                            {
                                cols++;
                            }
                            else
                            {
                                rows++;
                            }
                        }
                        else
                        {
                            orientationApplied = true;
                            if (DisplaySurface.Height > DisplaySurface.Width)
                            {
                                rows++;
                            }
                            else
                            {
                                cols++;
                            }
                        }
                    }
                }

                float y = 0f;
                float cellWidth = 1.0f / ((float)cols);
                float cellHeight = 1.0f / ((float)rows);

                for (int j = 0; j < rows; j++)
                {
                    float cellAcross = 0f;
                    for (int i = 0; i < cols; i++)
                    {
                        // Null at this point, so every visited cell receives a new display set.
                        ImageBoxDefinition currentImageBox = null;

                        RectangleF ibPosition = new RectangleF(cellAcross, y, cellWidth, cellHeight);

                        if (currentImageBox == null)
                        {
                            currentImageBox = new ImageBoxDefinition();
                            currentImageBox.LayoutType = ImageBoxLayoutType.Single;
                            currentImageBox.SpatialPosition = ibPosition;

                            DisplaySetDefinition imageSet = new DisplaySetDefinition { ImageSetNumber = 1 };
                            imageSet.ImageBoxesSequence.Add(currentImageBox);
                            pgvm.AddDisplaySetCommand.Execute(imageSet);
                        }

                        // Stops the row once the box for the last series is placed. The cell index
                        // is j*cols+i, so with 5 series in 2x3 the break comes at j=1, i=1.
                        if ((j * cols) + i + 1 == seriesCount)
                        {
                            break;
                        }
                        cellAcross += cellWidth;
                    }
                    y += cellHeight;
                }

                // Widen the last image box so that it fills the cells left empty in the last row
                if (seriesCount != (cols * rows))
                {
                    // Number of empty cells after the last box; the last box grows by one cell
                    // width for each. Example: 2x3 with 5 series leaves one empty cell, so the
                    // last box grows from 1/3 to 2/3 wide.
                    int numOfResidualIB = (cols * rows) - seriesCount;
                    int index = (pgvm.DisplaySetsSequence.Count() - 1);
                    // The last display set's last image box is the box added last by the loop
                    // above.
                    if (index >= 0 && pgvm.DisplaySetsSequence.ElementAt(index).ImageBoxesSequence.Count() > 0)
                    {
                        ImageBoxDefinitionViewModel lastImageBox = pgvm.DisplaySetsSequence.ElementAt(index).ImageBoxesSequence.ElementAt(pgvm.DisplaySetsSequence.ElementAt(index).ImageBoxesSequence.Count() - 1);

                        RectangleF imageBoxPosition = lastImageBox.SpatialPosition;
                        for (int i = 0; i < numOfResidualIB; i++)
                        {
                            imageBoxPosition.Width += cellWidth;
                        }
                        lastImageBox.SpatialPosition = imageBoxPosition;
                    }
                }
            }
        }

        #endregion

        #region Events

        /// <summary>
        /// Raised from OnStudyDisplayPanelStudyGroupClosed with the original sender and arguments.
        /// </summary>
        public event EventHandler StudyGroupClosed;

        /// <summary>
        /// Raised when a tiled image box reports an action button click, with that box's sender and
        /// arguments passed through.
        /// </summary>
        public event EventHandler<ActionButtonClickEventArgs> ActionButtonClicked;
        
        #endregion

        #region Event Handlers

        private void OnOpenStudiesManagerStudiesCollectionChanged(Object sender, NotifyCollectionChangedEventArgs e)
        {
            // Recomputes multi-lightbox mode on each change to the open studies. While all studies
            // are being closed it waits until the list is empty, so the mode is set once rather
            // than for each intermediate count.
            if (HangingProtocol != null)
            {
                if (!Workspace.ClosingAllStudies || _openStudiesManager.Studies.Count() == 0)
                {
                    HangingProtocol.InMultiLightboxMode = ShouldApplyMultiLightboxMode();
                }
            }
        }

        private void OnDisplaySurfaceContentMediatorImageBoxControlsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Removals are handled before additions, so a replace unhooks the old control before
            // the new one is hooked.
            if (e.OldItems != null)
            {
                foreach (ImageBoxControl o in e.OldItems)
                {
                    ImageBoxControlRemovedFromDisplaySurface(o);
                }
            }
            if (e.NewItems != null)
            {
                foreach (ImageBoxControl o in e.NewItems)
                {
                    ImageBoxControlAddedToDisplaySurface(o);
                }
            }

            // A reset carries no old items, so the controls tracked in the private list are
            // unhooked instead.
            if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                AllImageBoxControlsRemovedFromDisplaySurface();
            }
        }

        private void OnHangingProtocolContentControlDisplaySetContentControllersCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Mirrors each removed and added content controller into the presentation manager, and
            // clears it on reset, with removals first as in the image box handler.
            if (e.OldItems != null)
            {
                foreach (IDisplaySetContentController o in e.OldItems)
                {
                    _hangingProtocolPresentationMediator.RemoveDisplaySetContentController(o);
                }
            }
            if (e.NewItems != null)
            {
                foreach (IDisplaySetContentController o in e.NewItems)
                {
                    _hangingProtocolPresentationMediator.AddDisplaySetContentController(o);
                }
            }

            if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                _hangingProtocolPresentationMediator.ClearDisplaySetContentControllers();
            }
        }

        private void OnImageBoxControlResize(object sender, EventArgs e)
        {
            // Runs on every resize; the edit, vertical split and horizontal split buttons are
            // disabled while the control is maximized and enabled otherwise.
            ImageBoxControl ibc = sender as ImageBoxControl;
            
            ibc.CaptionBarEnableUserButton(R_StudyDisplayPanel0007, !ibc.Maximized);
            ibc.CaptionBarEnableUserButton(R_StudyDisplayPanel0008, !ibc.Maximized);
            ibc.CaptionBarEnableUserButton(R_StudyDisplayPanel0009, !ibc.Maximized);
        }

        private void OnHangingProtocolDefinitionChanged(object sender, GenericValueEventArgs<Uid> e)
        {
            // When the changed definition is the one on screen, a new view model is built from a
            // clone of the stored model and assigned; the HangingProtocol setter then rebuilds the
            // layout and the quick-access commands. Otherwise only the matching apply command in
            // the quick-access list is replaced by an inactive one wrapping a fresh clone. Single
            // throws unless the service holds exactly one protocol with that UID.
            if (this.HangingProtocol != null && this.HangingProtocol.InstanceUid == e.Value)
            {
                // We are currently displaying the hanging protocol that is about to change. Since we
                // don't have a way to transition a hanging protocols display set definition instances 
                // when the display set definition is removed (not only changed), we will just create a
                // new HPVM instance for display set removal.

                var hp = new HangingProtocolViewModel((_hpManagerService.HangingProtocols.Single(o => o.InstanceUid == e.Value) as Models.HangingProtocol).Clone() as Models.HangingProtocol);
                // If the new view model equals the current one, only the active quick-access
                // command's name is refreshed.
                if (this.HangingProtocol == hp)
                {
                    InternalQuickAccesCommands.Single(o => o.Active).Name = hp.Name;
                }
                else
                {
                    this.HangingProtocol = hp;
                }
            }
            else
            {
                // ToList takes a snapshot so the command can be removed from the live list inside
                // the loop; the break stops after the first match.
                foreach (CommandViewModel cmd in InternalQuickAccesCommands.Where(o => o.Model is ApplyHangingProtocolCommand).ToList())
                {
                    if (((ApplyHangingProtocolCommand)cmd.Model).HangingProtocol.InstanceUid == e.Value)
                    {
                        var hpvm = new HangingProtocolViewModel((_hpManagerService.HangingProtocols.Single(o => o.InstanceUid == e.Value) as Models.HangingProtocol).Clone() as Models.HangingProtocol);
                        InternalQuickAccesCommands.Remove(cmd);
                        AddNewHangingProtocolCommand(hpvm, false);
                        break;
                    }
                }
            }
        }

        private void OnHangingProtocolPropertyChanging(object sender, PropertyChangingEventArgs e)
        {
            // Changing fires while SelectedPresentationGroup still returns the old group, so this
            // is where that group is unhooked; OnHangingProtocolPropertyChanged hooks the new one.
            switch (e.PropertyName)
            {
                case "SelectedPresentationGroup":
                    if (HangingProtocol.SelectedPresentationGroup != null)
                    {
                        DeinitializeSelectedDisplaySetPresentationGroup(HangingProtocol.SelectedPresentationGroup);
                    }
                    break;
                default:
                    break;
            }
        }

        private void OnHangingProtocolPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Runs after the protocol's selected group has changed, so the group read here is the
            // new one.
            switch (e.PropertyName)
            {
                case "SelectedPresentationGroup":
                    if (HangingProtocol.SelectedPresentationGroup != null)
                    {
                        InitializeSelectedDisplaySetPresentationGroup(HangingProtocol.SelectedPresentationGroup);
                    }
                    break;
                default:
                    break;
            }
        }

        private void OnSelectedDisplaySetPresentationGroupPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Reads the selected box from the protocol rather than from the sender, which is the
            // selected group hooked in InitializeSelectedDisplaySetPresentationGroup.
            switch (e.PropertyName)
            {
                case "SelectedImageBox":
                    SelectedImageBoxChanged(HangingProtocol.SelectedPresentationGroup.SelectedImageBox);
                    break;
                default:
                    break;
            }
        }

        private void OnSelectedImageBoxPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Hooked only on the selected control's view model, so a Document change there updates
            // SelectedDisplaySetDocument.
            switch (e.PropertyName)
            {
                case "Document":
                    SelectedDisplaySetDocument = HangingProtocol.SelectedPresentationGroup.SelectedImageBox.Document;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Collects each distinct DICOM image behind the sender's selected images, looking only at
        /// entries with frame number 0. It then clears cross-localization on the sender and sends
        /// the list to every other tiled box. Example: selecting frame 0 of two images gives a
        /// two-item list, while selecting other frames of those images adds nothing.
        /// </summary>
        private void OnTiledImageBoxImageSelectionChanged(object sender, EventArgs e)
        {
            if (CrossLocalize)
            {
                TiledImageBox ibSender = sender as TiledImageBox;
                if (ibSender != null && ibSender.DisplaySetDocument != null)
                {
                    List<ImageDocumentViewModel> selectedImages = ibSender.DisplaySetDocument.SelectedImageDocuments;
                    List<ImageDicomFileDocumentViewModel> imagesToCrossLocalize = new List<ImageDicomFileDocumentViewModel>(selectedImages.Count);
                    foreach (ImageDocumentViewModel img in selectedImages)
                    {
                        // IndexOf keeps one entry per DICOM image even when several selected
                        // entries share it.
                        if (img.FrameNumber == 0 && imagesToCrossLocalize.IndexOf(img.ImageView.DicomImage) < 0)
                        {
                            imagesToCrossLocalize.Add(img.ImageView.DicomImage);
                        }
                    }

                    foreach (var obj in DisplaySurface.Controls)
                    {
                        TiledImageBox ib = obj as TiledImageBox;
                        if (ib != null)
                        {
                            // The source box gets null, and every other tiled box receives the
                            // collected images.
                            if (ibSender == ib)
                            {
                                ib.CrossLocalize(null);
                            }
                            else
                            {
                                ib.CrossLocalize(imagesToCrossLocalize);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Scrolling sends only the image in the sender's active child display control; if any link
        /// from that child down to the DICOM image is missing, nothing is sent.
        /// </summary>
        private void OnTiledImageBoxImagesScrolled(object sender, EventArgs e)
        {
            if (CrossLocalize)
            {
                TiledImageBox ibSender = sender as TiledImageBox;
                if (ibSender != null && ibSender.DisplaySetDocument != null)
                {
                    ImageDisplayControl idc = ibSender.ActiveChild as ImageDisplayControl;
                    if (idc != null && idc.ImageControl != null && idc.ImageControl.ImageView != null && idc.ImageControl.ImageView.DicomImage != null)
                    {
                        var imagesToCrossLocalize = new List<ImageDicomFileDocumentViewModel>(1);
                        imagesToCrossLocalize.Add(idc.ImageControl.ImageView.DicomImage);
                        foreach (var obj in DisplaySurface.Controls)
                        {
                            TiledImageBox ib = obj as TiledImageBox;
                            if (ib != null)
                            {
                                if (ibSender == ib)
                                {
                                    ib.CrossLocalize(null);
                                }
                                else
                                {
                                    ib.CrossLocalize(imagesToCrossLocalize);
                                }
                            }
                        }

                        // Cross localize any image boxes displayed in other hanging protocols. 
                        if (DisplaySetDocumentViewModels != null)
                        {
                            // Only documents that have remote references are told to
                            // cross-localize.
                            foreach (DisplaySetDocumentViewModel ds in DisplaySetDocumentViewModels.Where(ds => ds.RemoteReferences.Any()))
                            {
                                ds.DoCrossLocalize(imagesToCrossLocalize);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Stores an image captured in an MPR image box. It caches the image under the current
        /// study's patient group and ID with the image's own study, series, modality and instance
        /// number tags, then inserts it into the main form under the current study. Finally it
        /// marks the matching series document to force saving and be treated as an aggregate.
        /// </summary>
        private void OnMprImageCaptured(object sender, ImageCapturedEventArgs e)
        {
            StudyDocumentViewModel svm = Study;
            string pg = svm.Model.DocumentData.Patient.PatientGroup;
            string pid = svm.Model.DocumentData.Patient.ID;
            string stiid = e.Image.GetString(ImageDicomFileDocumentViewModel.Tag.STUDY_INSTANCE_UID);
            string siid = e.Image.GetString(ImageDicomFileDocumentViewModel.Tag.SERIES_INSTANCE_UID);
            string modality = e.Image.GetString(ImageDicomFileDocumentViewModel.Tag.MODALITY);
            int imageNumber = e.Image.GetInteger(ImageDicomFileDocumentViewModel.Tag.INSTANCE_NUMBER);
            ClientPatientData.CacheImage(new Libraries.Dicom.DicomFile(e.Image.Model.DicomFile, RequiredTags.None, false, false), pg, pid, stiid, modality, siid, imageNumber, true);
            PacsViewer.App.Instance.MainForm.InsertImage((string)svm.Model.InstanceUID, e.Image, true);
            // Tells the event raiser not to dispose the image, which has just been handed to
            // InsertImage.
            e.DisposeImage = false;

            // Enumerates the study's series documents and marks only the first whose instance UID
            // equals the captured image's series UID; with no match none is marked.
            foreach (DisplaySetDocumentViewModel vm in svm)
            {
                if ((string)vm.InstanceUID == siid)
                {
                    vm.ForceSaveImages = true;
                    vm.IsAggregate = true;
                    break;
                }
            }
        }

        private void OnStudyDisplayPanelStudyGroupClosed(object sender, EventArgs e)
        {
            // Raised only when a handler is attached; sender and arguments pass through unchanged.
            if (this.StudyGroupClosed != null)
            {
                this.StudyGroupClosed(sender, e);
            }
        }

        private void OnActionButtonClicked(Object sender, ActionButtonClickEventArgs args)
        {
            // Forwards the tiled box's click with its own sender and arguments when a handler is
            // attached.
            if (this.ActionButtonClicked != null)
            {
                this.ActionButtonClicked(sender, args);
            }
        }

        private void OnCloseSeriesClicked(object sender, EventArgs e)
        {
            // The sender is a caption-bar button, and its parent's parent is the image box
            // control; a box without a document is ignored.
            ImageBoxControl ibc = ((System.Windows.Forms.Control)sender).Parent.Parent as ImageBoxControl;

            if (ibc.DisplaySetDocument != null)
            {
                this.CloseDocument(ibc.DisplaySetDocument);
            }
        }

        private void OnImageBoxControlEditMenuItemClicked(object sender, EventArgs e)
        {
            ImageBoxControl ibc = null;

            // Same two-level parent walk as the other button handlers, but guarded so a button
            // without that chain of parents does nothing.
            if (sender != null && ((System.Windows.Forms.Control)sender).Parent != null && ((System.Windows.Forms.Control)sender).Parent.Parent != null)
            {
                ibc = ((System.Windows.Forms.Control)sender).Parent.Parent as ImageBoxControl;
            }

            if (ibc != null)
            {
                // Any exception from editing or saving is turned into an exception report and
                // logged, not rethrown, so the click handler returns normally.
                try
                {
                    if (HangingProtocol.EditDisplaySetPresentationGroupCommand.CanExecute(null))
                    {
                        // This call triggers a refresh via an event handler
                        HangingProtocol.EditDisplaySetPresentationGroupCommand.Execute(this.DicomFiles);

                        // Now save the changes to the current hanging protocol, if one exists
                        if (_hpManagerService.Exists(HangingProtocol.InstanceUid))
                        {
                            // Only protocols the manager service already holds are saved; any
                            // other protocol keeps its edits in memory only.
                            _hpManagerService.UpdateHangingProtocol(HangingProtocol.Model);
                        }

                        RefreshWpfHpPreviewControl();
                    }
                }
                catch (Exception ex)
                {
                    ex.CreateMeltavexExceptionReport(sender, e, _hpManagerService, HangingProtocol);
                    Logging.LogExceptionReport("SeriesStudyPresenterAdapter.OnImageBoxControlEditMenuItemClicked", ex);
                }
            }
        }

        private void OnAddHorizontalSplitClicked(object sender, EventArgs e)
        {
            // Each split click is followed by a preview refresh so the preview shows the new
            // layout.
            AddSeriesHorizontalSplit();
            RefreshWpfHpPreviewControl();
        }

        private void OnAddVerticalSplitClicked(object sender, EventArgs e)
        {
            AddSeriesVerticalSplit();
            RefreshWpfHpPreviewControl();
        }

        private void OnSelectLayoutClicked(object sender, EventArgs e)
        {
            // Sends a command with no arguments to the box whose layout button was clicked.
            ImageBoxControl ibc = ((System.Windows.Forms.Control)sender).Parent.Parent as ImageBoxControl;
            ImageBoxCommand cmd = new ImageBoxCommand(1u, null);
            ibc.PerformOperation(ref cmd);
        }

        private void OnNextAnnotationClicked(object sender, EventArgs e)
        {
            // Both annotation handlers cast directly, so they expect the button's parent's parent
            // to be an image box control; they differ only in search direction.
            var button = (Libraries.WindowsControls.CaptionBarButton) sender;
            var ibc = (ImageBoxControl) button.Parent.Parent;
            _gotoNextAnnotationCmd.Execute(new GotoNextAnnotationCommand.SearchArgs(ibc,searchForward:true));
        }

        private void OnPrevAnnotationClicked(object sender, EventArgs e)
        {
            var button = (Libraries.WindowsControls.CaptionBarButton)sender;
            var ibc = (ImageBoxControl)button.Parent.Parent;
            _gotoNextAnnotationCmd.Execute(new GotoNextAnnotationCommand.SearchArgs(ibc, searchForward:false));
        }

        #endregion

        #region Private Members

        /// <summary>
        /// Builds the previous and next layout commands. Both sit under one menu path formed by
        /// joining the study menu path, a backslash and the study presentation menu item name.
        /// RegisterCommands calls it only while the command list is empty.
        /// </summary>
        private void InitializeCommands()
        {
            // Create and register a commands to move to the previous available hanging protocols
            CommandViewModel cmdViewModel = new CommandViewModel(new Commands.ApplyPreviousPresentationGroupCommand(this));
            cmdViewModel.Name = ApplyPreviousHangingProtocolLayoutCommandName;
            cmdViewModel.Description = ApplyPreviousHangingProtocolLayoutCommandDescription;
            CommandAggregatorCommand cmd = new CommandAggregatorCommand(cmdViewModel,
                                                                        string.Format("{0}{1}{2}", @"\\StudyForm_Menu\StudyForm_Study",
                                                                                      @"\", StudyPresentationMenuItemName));
            cmd.CommandName = "StudyForm_ApplyPreviousLayout";
            InternalCommands.Add(cmd);

            // Create and register a commands to move to the next available hanging protocols
            cmdViewModel = new CommandViewModel(new Commands.ApplyNextPresentationGroupCommand(this));
            cmdViewModel.Name = ApplyNextHangingProtocolLayoutCommandName;
            cmdViewModel.Description = ApplyNextHangingProtocolLayoutCommandDescription;
            cmd = new CommandAggregatorCommand(cmdViewModel,
                                               string.Format("{0}{1}{2}" , @"\\StudyForm_Menu\StudyForm_Study",
                                                             @"\", StudyPresentationMenuItemName));
            cmd.CommandName = "StudyForm_ApplyNextLayout";
            InternalCommands.Add(cmd);
        }

        /// <summary>
        /// Order of steps: register with the open-studies manager, set the comparison flags, look
        /// up and assign the protocol, then give the study to the content-control manager after
        /// InitializeHangingProtocol has set its image sets. Last comes loading of related studies.
        /// SetStudyComparisonState reads the open-studies manager, so OpenStudiesManager is
        /// expected to be set before Study.
        /// </summary>
        private void InitializeStudy(StudyDocumentViewModel study)
        {
            if (_openStudiesManager != null && !_openStudiesManager.Studies.Contains(study))
            {
                _openStudiesManager.AddStudy(study);
            }

            SetStudyComparisonState(study);

            if (_hpLookupService != null)
            {
                var modality = study.Model.DocumentData.Modality;
                // An ECG study is looked up with modality UN when ECG support is off and the app
                // is not in CD mode.
                if (modality == "ECG" && !PacsViewer.App.Instance.IsECGEnabled && !PacsViewer.App.Instance.IsCdMode)
                {
                    // It should be perfectly safe to pass "UN" when creating a new document. We could invent a new token to
                    // feed the default hanging protocol with, but whatever.
                    modality = "UN";
                }

                // The lookup result is cast to the model type. Multi-lightbox mode is set in the
                // initializer here and set again by InitializeHangingProtocol.
                HangingProtocolViewModel hangingProtocol = new HangingProtocolViewModel((Models.HangingProtocol)_hpLookupService.LookupHangingProtocol(modality, study.Model.DocumentData.StudyDescription))
                {
                    InMultiLightboxMode = ShouldApplyMultiLightboxMode()
                };
                this.HangingProtocol = hangingProtocol;
            }

            _hangingProtocolContentControlMediator.Study = study;

             // Resolved from the application's container on each call rather than held in a field.
             PacsViewer.App.Instance.ServiceProvider.Resolve<IClassicPresenterRelatedStudyLoader>().LoadRelatedStudies(study);
        }

        /// <summary>
        /// Reverse of InitializeStudy: removes the study from the manager, hides it, detaches it
        /// from the content-control manager and drops the protocol, which disposes its view model.
        /// </summary>
        private void DeinitializeStudy(StudyDocumentViewModel study)
        {
            if (_openStudiesManager != null)
            {
                _openStudiesManager.RemoveStudy(study);
            }

            study.Visible = false;

            if (_hangingProtocolContentControlMediator != null)
            {
                _hangingProtocolContentControlMediator.Study = null;
            }
            this.HangingProtocol = null;
        }

        /// <summary>
        /// Called from the setter after the field is assigned, which
        /// InitializeHangingProtocolCommands relies on because it checks the field's name.
        /// Multi-lightbox mode is recomputed here, so every assigned protocol gets it, not only the
        /// one created in InitializeStudy.
        /// </summary>
        private void InitializeHangingProtocol(HangingProtocolViewModel hpvm)
        {
            _hangingProtocolContentControlMediator.ImageSetsSequence = hpvm.ImageSetsSequence;
            hpvm.InMultiLightboxMode = ShouldApplyMultiLightboxMode();
            hpvm.PropertyChanged += OnHangingProtocolPropertyChanged;
            hpvm.PropertyChanging += OnHangingProtocolPropertyChanging;

            if (hpvm.SelectedPresentationGroup != null)
            {
                InitializeSelectedDisplaySetPresentationGroup(hpvm.SelectedPresentationGroup);
            }

            InitializeHangingProtocolCommands(hpvm);
        }

        /// <summary>
        /// Events are removed before Dispose, so notifications raised while disposing reach no
        /// handler here. The managers then lose the group and image sets, and the quick-access list
        /// is emptied.
        /// </summary>
        private void DeinitializeHangingProtocol(HangingProtocolViewModel hpvm)
        {
            hpvm.PropertyChanged -= OnHangingProtocolPropertyChanged;
            hpvm.PropertyChanging -= OnHangingProtocolPropertyChanging;
            if (hpvm.SelectedPresentationGroup != null)
            {
                DeinitializeSelectedDisplaySetPresentationGroup(hpvm.SelectedPresentationGroup);
            }

            hpvm.Dispose();
            _hangingProtocolContentControlMediator.DisplaySetPresentationGroup = null;
            _hangingProtocolContentControlMediator.ImageSetsSequence = null;
            _displaySurfaceContentMediator.DisplaySetPresentationGroup = null;
            _hangingProtocolPresentationMediator.DisplaySetPresentationGroup = null;

            DeinitializeHangingProtocolCommands();
        }

        private void InitializeHangingProtocolCommands(HangingProtocolViewModel hpvm)
        {
            // Protocols named DOC or ECG get no quick-access commands at all.
            if (_hangingProtocol != null && (_hangingProtocol.Name == "DOC" || _hangingProtocol.Name == "ECG"))
            {
                return;
            }

            // Users with the specialized-layout permission first get the editing and saving
            // commands; every user then gets the active apply command for this protocol, followed
            // by inactive apply commands for similar protocols.
            if (PacsViewer.App.Instance.IsAuthorized(NovaPacsPermission.SaveSpecializedLayout))
            {
                AddCommandToAddStudyDescriptionToHangingProtocol(hpvm);
                AddCommandToCreateNewHangingProtocolFromCurrentHangingProtocol(hpvm);
                AddLayoutCommands(hpvm);
            }

            AddNewHangingProtocolCommand(hpvm, true);
            AddSimilarHangingProtocolCommands(hpvm.Model);
        }

        private void DeinitializeHangingProtocolCommands()
        {
            // Empties the whole list, including the editing and saving commands, not only the
            // apply commands.
            InternalQuickAccesCommands.Clear();
        }

        /// <summary>
        /// The group goes to all three managers first, and SelectedImageBoxChanged then searches
        /// the surface's controls for the group's selected box; the property handler is hooked
        /// last.
        /// </summary>
        private void InitializeSelectedDisplaySetPresentationGroup(PresentationGroupViewModel pgvm)
        {
            _displaySurfaceContentMediator.DisplaySetPresentationGroup = pgvm;
            _hangingProtocolContentControlMediator.DisplaySetPresentationGroup = pgvm;
            _hangingProtocolPresentationMediator.DisplaySetPresentationGroup = pgvm;

            SelectedImageBoxChanged(pgvm.SelectedImageBox);

            pgvm.PropertyChanged += OnSelectedDisplaySetPresentationGroupPropertyChanged;
        }

        /// <summary>
        /// Clears the selection before the managers lose the group; the content-control manager
        /// keeps its group until DeinitializeHangingProtocol clears it.
        /// </summary>
        private void DeinitializeSelectedDisplaySetPresentationGroup(PresentationGroupViewModel pgvm)
        {
            pgvm.PropertyChanged -= OnSelectedDisplaySetPresentationGroupPropertyChanged;
            SelectedImageBoxControl = null;

            _displaySurfaceContentMediator.DisplaySetPresentationGroup = null;
            _hangingProtocolPresentationMediator.DisplaySetPresentationGroup = null;
        }

        private void InitializeSelectedImageBoxControl(ImageBoxControl ibc)
        {
            // Copies the control's current document at once, so SelectedDisplaySetDocument is
            // correct before any Document change arrives.
            ibc.DataContext.PropertyChanged += OnSelectedImageBoxPropertyChanged;
            SelectedDisplaySetDocument = ibc.DataContext.Document;
        }

        private void DeinitializeSelectedImageBoxControl(ImageBoxControl ibc)
        {
            // Unsubscribes from the control's view model and clears the selected document, which
            // also unflags it.
            ibc.DataContext.PropertyChanged -= OnSelectedImageBoxPropertyChanged;
            SelectedDisplaySetDocument = null;
        }

        private void InitializeOpenStudiesManager(IOpenStudiesManager osm)
        {
            // The current study, if any, is added before subscribing, so that addition does not
            // trigger OnOpenStudiesManagerStudiesCollectionChanged.
            _displaySetDocumentDragDropController.OpenStudiesManager = osm;
            if (Study != null)
            {
                osm.AddStudy(Study);
            }
            osm.Studies.CollectionChanged += OnOpenStudiesManagerStudiesCollectionChanged;
        }

        private void DeinitializeOpenStudiesManager(IOpenStudiesManager osm)
        {
            // Unsubscribes first, so removing the current study does not recompute multi-lightbox
            // mode.
            osm.Studies.CollectionChanged -= OnOpenStudiesManagerStudiesCollectionChanged;
            if (Study != null)
            {
                osm.RemoveStudy(Study);
            }
            _displaySetDocumentDragDropController.OpenStudiesManager = null;
        }

        /// <summary>
        /// Returns false whenever the preference to add a study split when opening a second study
        /// is off. Otherwise it returns true when more than one study is open, when the single open
        /// study is not this one, or when the manager is opening several studies. Example: only
        /// this study open and no batch open gives false; opening a second study gives true.
        /// </summary>
        private bool ShouldApplyMultiLightboxMode()
        {
            bool multiLightbox = false;

            if (!PacsViewer.App.Instance.Preferences.General.AddStudySplitWhenOpeningSecondStudy)
            {
                return false;
            }

            if (_openStudiesManager != null)
            {
                int numStudiesOpen = _openStudiesManager.Studies.Count();
                StudyDocumentViewModel svm = null;
                if (numStudiesOpen > 0)
                {
                    svm = _openStudiesManager.Studies.ElementAt(0);
                }
                if (numStudiesOpen > 1)
                {
                    multiLightbox = true;
                }
                else if (numStudiesOpen == 1 && svm != this.Study)
                {
                    multiLightbox = true;
                }
                else if (_openStudiesManager.IsOpeningMultipleStudies)
                {
                    multiLightbox = true;
                }
            }

            return multiLightbox;
        }

        private void AddCommandToAddStudyDescriptionToHangingProtocol(HangingProtocolViewModel hpvm)
        {
            bool addCommand = true;

            // Offered only when no definition of the protocol already has the current study's
            // description; modality is not compared here.
            if (hpvm.Model.DefinitionSequence.Select(o => o.StudyDescription).Contains(_study.Model.DocumentData.StudyDescription))
            {
                addCommand = false;
            }

            if (addCommand)
            {
                CommandViewModel cmd = new CommandViewModel(new AddStudyDescriptionToHangingProtocolCommand(this, _hpManagerService))
                {
                    Name = AddStudyDescriptionToHangingProtocolCommandName,
                    Description = AddStudyDescriptionToHangingProtocolCommandDescription
                };
                InternalQuickAccesCommands.Add(cmd);
            }
        }

        private void AddCommandToCreateNewHangingProtocolFromCurrentHangingProtocol(HangingProtocolViewModel hpvm)
        {
            bool addCommand = true;

            // Unlike the description command, this one is suppressed only by a definition matching
            // both the study's modality and its description.
            foreach (StudyTypeDefinition std in hpvm.Model.DefinitionSequence)
            {
                // Do not add command if study description exists for this hanging protocol
                if (std.Modality == _study.Model.DocumentData.Modality && std.StudyDescription == _study.Model.DocumentData.StudyDescription)
                {
                    addCommand = false;
                }
            }

            if (addCommand)
            {
                CommandViewModel cmd = new CommandViewModel(new CreateNewHangingProtocolFromCurrentHangingProtocolCommand(this, _hpManagerService))
                {
                    Name = CreateNewHangingProtocolFromCurrentHangingProtocolCommandName,
                    Description = CreateNewHangingProtocolFromCurrentHangingProtocolCommandDescription
                };
                InternalQuickAccesCommands.Add(cmd);
            }
        }

        private void AddLayoutCommands(HangingProtocolViewModel hpvm)
        {
            // Both layout commands are added without further checks whenever this is called.
            CommandViewModel cmd = new CommandViewModel(new SaveCurrentLayoutCommand(this, _hpManagerService))
            {
                Name = SaveCurrentLayoutCommandName,
                Description = SaveCurrentLayoutCommandDescription
            };
            InternalQuickAccesCommands.Add(cmd);

            cmd = new CommandViewModel(new CreateNewLayoutFromCurrentLayoutCommand(this, _hpManagerService))
            {
                Name = CreateNewLayoutFromCurrentLayoutCommandName,
                Description = CreateNewLayoutFromCurrentLayoutCommandDescription
            };
            InternalQuickAccesCommands.Add(cmd);
        }

        private void AddSimilarHangingProtocolCommands(Models.HangingProtocol origHp)
        {
            // Each similar protocol from the lookup service gets its own view model and an
            // inactive apply command.
            foreach (Models.HangingProtocol hp in _hpLookupService.GetSimilarHangingProtocols(origHp))
            {
                AddNewHangingProtocolCommand(new HangingProtocolViewModel(hp), false);
            }
        }

        private void AddNewHangingProtocolCommand(HangingProtocolViewModel hp, bool active=false)
        {
            // A protocol with no name is given the default resource name, which changes the view
            // model itself; the description fills the apply-layout format with that name.
            if (hp.Name == null)
            {
                hp.Name = R_HangingProtocolManager0001;
            }
            CommandViewModel cmd = new CommandViewModel(new ApplyHangingProtocolCommand(this, hp))
            {
                Name = hp.Name,
                Description = string.Format(ApplyHangingProtocolLayoutCommandDescription, hp.Name),
                Active = active
            };
            InternalQuickAccesCommands.Add(cmd);
        }

        /// <summary>
        /// Hooks a newly added control. It passes on the open-studies manager, adds the caption
        /// buttons in a fixed order and copies magnify mode. It then hooks the tiled and MPR
        /// events, and last adds the control to the private list.
        /// </summary>
        private void ImageBoxControlAddedToDisplaySurface(ImageBoxControl ibc)
        {
            ibc.OpenStudiesManager = OpenStudiesManager;
            ibc.Resize += OnImageBoxControlResize;
            
            // Reformat boxes get no close button; every other layout type gets one first.
            if (ibc.DataContext.LayoutType != ImageBoxLayoutType.Reformat)
            {
                ibc.CaptionBarAddUserButton(R_StudyDisplayPanel0011, SeriesStudyPresenterAdapter.ControlButtonImage.GetImage(SeriesStudyPresenterAdapter.ControlButtonImage.CloseSeriesEnabled), SeriesStudyPresenterAdapter.ControlButtonImage.GetImage(SeriesStudyPresenterAdapter.ControlButtonImage.CloseSeriesDisabled), SeriesStudyPresenterAdapter.ControlButtonImage.GetTooltip(SeriesStudyPresenterAdapter.ControlButtonImage.CloseSeriesTooltip), OnCloseSeriesClicked);
            }

            ibc.CaptionBarAddUserButton(R_StudyDisplayPanel0009, SeriesStudyPresenterAdapter.ControlButtonImage.GetImage(SeriesStudyPresenterAdapter.ControlButtonImage.EditPropertiesEnabled), SeriesStudyPresenterAdapter.ControlButtonImage.GetImage(SeriesStudyPresenterAdapter.ControlButtonImage.EditPropertiesDisabled), SeriesStudyPresenterAdapter.ControlButtonImage.GetTooltip(SeriesStudyPresenterAdapter.ControlButtonImage.EditPropertiesTooltip), OnImageBoxControlEditMenuItemClicked);
            ibc.CaptionBarAddUserButton(R_StudyDisplayPanel0007, SeriesStudyPresenterAdapter.ControlButtonImage.GetImage(SeriesStudyPresenterAdapter.ControlButtonImage.VerticalSplitEnabled), SeriesStudyPresenterAdapter.ControlButtonImage.GetImage(SeriesStudyPresenterAdapter.ControlButtonImage.VerticalSplitDisabled), SeriesStudyPresenterAdapter.ControlButtonImage.GetTooltip(SeriesStudyPresenterAdapter.ControlButtonImage.VerticalSplitTooltip), OnAddVerticalSplitClicked);
            ibc.CaptionBarAddUserButton(R_StudyDisplayPanel0008, SeriesStudyPresenterAdapter.ControlButtonImage.GetImage(SeriesStudyPresenterAdapter.ControlButtonImage.HorizontalSplitEnabled), SeriesStudyPresenterAdapter.ControlButtonImage.GetImage(SeriesStudyPresenterAdapter.ControlButtonImage.HorizontalSplitDisabled), SeriesStudyPresenterAdapter.ControlButtonImage.GetTooltip(SeriesStudyPresenterAdapter.ControlButtonImage.HorizontalSplitTooltip), OnAddHorizontalSplitClicked);
            
            // The layout button goes on single boxes and on reformat boxes that are not slabs;
            // other layout types get none.
            if (ibc.DataContext.LayoutType == ImageBoxLayoutType.Single)
            {
                ibc.CaptionBarAddUserButton(R_StudyDisplayPanel0012, SeriesStudyPresenterAdapter.ControlButtonImage.GetImage(SeriesStudyPresenterAdapter.ControlButtonImage.ImageLayoutEnabled), SeriesStudyPresenterAdapter.ControlButtonImage.GetImage(SeriesStudyPresenterAdapter.ControlButtonImage.ImageLayoutDisabled), SeriesStudyPresenterAdapter.ControlButtonImage.GetTooltip(SeriesStudyPresenterAdapter.ControlButtonImage.ImageLayoutTooltip), OnSelectLayoutClicked);
            }
            else if (ibc.DataContext.LayoutType == ImageBoxLayoutType.Reformat && ibc.DataContext.ReformattingOperation != Meltavex.Pacs.HangingProtocol.ImageBoxReformattingOperation.Slab)
            {
                ibc.CaptionBarAddUserButton(R_StudyDisplayPanel0012, SeriesStudyPresenterAdapter.ControlButtonImage.GetImage(SeriesStudyPresenterAdapter.ControlButtonImage.ImageLayoutEnabled), SeriesStudyPresenterAdapter.ControlButtonImage.GetImage(SeriesStudyPresenterAdapter.ControlButtonImage.ImageLayoutDisabled), SeriesStudyPresenterAdapter.ControlButtonImage.GetTooltip(SeriesStudyPresenterAdapter.ControlButtonImage.ImageLayoutTooltip), OnSelectLayoutClicked);
            }
            ibc.CaptionBarAddUserButton(R_StudyDisplayPanel0016, SeriesStudyPresenterAdapter.ControlButtonImage.GetImage(SeriesStudyPresenterAdapter.ControlButtonImage.NextAnnotationEnabled), SeriesStudyPresenterAdapter.ControlButtonImage.GetImage(SeriesStudyPresenterAdapter.ControlButtonImage.NextAnnotationDisabled), SeriesStudyPresenterAdapter.ControlButtonImage.GetTooltip(SeriesStudyPresenterAdapter.ControlButtonImage.NextAnnotationTooltip), OnNextAnnotationClicked);
            // A label button between next and previous: same image for both states, empty tooltip
            // and no click handler, with hover and pressed back colors set to black.
            var annotationLabelButton = ibc.CaptionBarAddUserButton("Annotation Label", SeriesStudyPresenterAdapter.ControlButtonImage.GetImage(SeriesStudyPresenterAdapter.ControlButtonImage.AnnotationLabel), SeriesStudyPresenterAdapter.ControlButtonImage.GetImage(SeriesStudyPresenterAdapter.ControlButtonImage.AnnotationLabel), "", null);
            annotationLabelButton.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Black;
            annotationLabelButton.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Black;
            ibc.CaptionBarAddUserButton(R_StudyDisplayPanel0017, SeriesStudyPresenterAdapter.ControlButtonImage.GetImage(SeriesStudyPresenterAdapter.ControlButtonImage.PrevAnnotationEnabled), SeriesStudyPresenterAdapter.ControlButtonImage.GetImage(SeriesStudyPresenterAdapter.ControlButtonImage.PrevAnnotationDisabled), SeriesStudyPresenterAdapter.ControlButtonImage.GetTooltip(SeriesStudyPresenterAdapter.ControlButtonImage.PrevAnnotationTooltip), OnPrevAnnotationClicked);
            
            IMagnifiable magIbc = ibc as IMagnifiable;
            if (magIbc != null)
            {
                magIbc.MagnifyMode = this.MagnifyMode;  // if magnify mode was set prior to creating an image box, we need to propagate that setting to this new image box
            }

            TiledImageBox tiledIbc = ibc as TiledImageBox;
            if (tiledIbc != null)
            {
                tiledIbc.ImageSelectionChanged += OnTiledImageBoxImageSelectionChanged;
                tiledIbc.ImagesScrolled += OnTiledImageBoxImagesScrolled;
                tiledIbc.ActionButtonClicked += OnActionButtonClicked;
            }
            MipMprImageBox mprIbc = ibc as MipMprImageBox;
            if (mprIbc != null)
            {
                mprIbc.ImageCaptured += OnMprImageCaptured;
            }
            InternalPrivateControlCollection.Add(ibc);
        }

        private void ImageBoxControlRemovedFromDisplaySurface(ImageBoxControl ibc)
        {
            // Drops the control from the private list first, then removes the resize, tiled and
            // MPR handlers hooked when it was added.
            InternalPrivateControlCollection.Remove(ibc);
            ibc.Resize -= OnImageBoxControlResize;
            TiledImageBox tiledIbc = ibc as TiledImageBox;
            if (tiledIbc != null)
            {
                tiledIbc.ImageSelectionChanged -= OnTiledImageBoxImageSelectionChanged;
                tiledIbc.ImagesScrolled -= OnTiledImageBoxImagesScrolled;
                tiledIbc.ActionButtonClicked -= OnActionButtonClicked;
            }
            MipMprImageBox mprIbc = ibc as MipMprImageBox;
            if (mprIbc != null)
            {
                mprIbc.ImageCaptured -= OnMprImageCaptured;
            }
            // If the removed control was selected, the selection is cleared and the first control
            // still listed by the surface controller has its view model marked selected.
            if (SelectedImageBoxControl == ibc)
            {
                SelectedImageBoxControl = null;
                if (_displaySurfaceContentMediator.ImageBoxControls.Count() > 0 && _displaySurfaceContentMediator.ImageBoxControls.ElementAt(0).DataContext != null)
                {
                    _displaySurfaceContentMediator.ImageBoxControls.ElementAt(0).DataContext.IsSelected = true;
                }
            }
        }

        private void AllImageBoxControlsRemovedFromDisplaySurface()
        {
            // For a reset: clears the selection, unhooks tiled and MPR events from every tracked
            // control, then empties the list.
            SelectedImageBoxControl = null;
            
            foreach (ImageBoxControl ibc in InternalPrivateControlCollection)
            {
                TiledImageBox tiledIbc = ibc as TiledImageBox;
                if (tiledIbc != null)
                {
                    tiledIbc.ImageSelectionChanged -= OnTiledImageBoxImageSelectionChanged;
                    tiledIbc.ImagesScrolled -= OnTiledImageBoxImagesScrolled;
                    tiledIbc.ActionButtonClicked -= OnActionButtonClicked;
                }
                MipMprImageBox mprIbc = ibc as MipMprImageBox;
                if (mprIbc != null)
                {
                    mprIbc.ImageCaptured -= OnMprImageCaptured;
                }
            }

            // Remove all image boxes from the private collection of image boxes
            InternalPrivateControlCollection.Clear();
        }


        /// <summary>
        /// Identifies the ImageBoxControl from the DisplaySurface that represents the ImageBoxDefinitionViewModel object (the ibvm).  Sets
        /// this ImageBoxControl to be the SelectedImageBoxControl if one exists.
        /// </summary>
        /// <param name="ibvm"></param>
        private void SelectedImageBoxChanged(ImageBoxDefinitionViewModel ibvm)
        {
            // Cast throws if the surface holds a control that is not an image box control, and
            // SingleOrDefault throws if two controls share the view model; with no match no
            // control is selected.
            ImageBoxControl ibc = DisplaySurface.Controls.Cast<ImageBoxControl>().SingleOrDefault(o => o.DataContext == ibvm);
            SelectedImageBoxControl = ibc;
        }

        private void SetStudyComparisonState(StudyDocumentViewModel study)
        {
            // Example: with study A flagged current and B opening for the same patient, B becomes
            // the second study and not current. With no study flagged current, or when B itself is
            // the current one, B is marked current. The list comes from the open-studies manager,
            // to which InitializeStudy has already added the study.
            var studies = _openStudiesManager.GetStudiesForPatient(study.Model.DocumentData.Patient);
            var currentStudy = studies.Where(st => st.IsCurrentStudy).FirstOrDefault();
            study.IsSecondStudy = currentStudy != null && currentStudy != study && studies.Where(o => o != study).Count() > 0;
            study.IsCurrentStudy = !study.IsSecondStudy;
        }

        #endregion

        /// <summary>
        /// Holds the caption button bitmaps and tooltips, loaded once by the static constructor.
        /// Image and tooltip constants index separate arrays: images run from 0 to 14 and tooltips
        /// from 0 to 6.
        /// </summary>
        private class ControlButtonImage
        {
            #region Public Consts

            public const uint CloseSeriesEnabled = 0;
            public const uint CloseSeriesDisabled = 1;
            public const uint EditPropertiesEnabled = 2;
            public const uint EditPropertiesDisabled = 3;
            public const uint VerticalSplitEnabled = 4;
            public const uint VerticalSplitDisabled = 5;
            public const uint HorizontalSplitEnabled = 6;
            public const uint HorizontalSplitDisabled = 7;
            public const uint ImageLayoutEnabled = 8;
            public const uint ImageLayoutDisabled = 9;
            public const uint NextAnnotationEnabled = 10;
            public const uint NextAnnotationDisabled = 11;
            public const uint PrevAnnotationEnabled = 12;
            public const uint PrevAnnotationDisabled = 13;
            public const uint AnnotationLabel = 14;
            public const uint CloseSeriesTooltip = 0;
            public const uint EditPropertiesTooltip = 1;
            public const uint VerticalSplitTooltip = 2;
            public const uint HorizontalSplitTooltip = 3;
            public const uint ImageLayoutTooltip = 4;
            public const uint NextAnnotationTooltip = 5;
            public const uint PrevAnnotationTooltip = 6;

            #endregion Public Consts

            #region Private Consts

            /// <summary>
            /// Array sizes; a new image or tooltip constant must stay below these, or the static
            /// constructor throws when assigning it.
            /// </summary>
            private const int NUM_IMAGES = 15;
            private const int NUM_BUTTONS = 7;

            #endregion Private Consts

            #region Private Member Variables

            private static System.Drawing.Image[] _images;
            private static string[] _toolTips;

            #endregion Private Member Variables

            #region Static Constructor

            static ControlButtonImage()
            {
                _images = new System.Drawing.Image[NUM_IMAGES];
                _toolTips = new string[NUM_BUTTONS];
                // Tooltips come from the TiledImageBox resources and bitmaps from the viewer's
                // bitmap resources.
                System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Meltavex.Applications.PacsViewer.DicomViewer.TiledImageBox));

                // close button images
                _images[CloseSeriesEnabled] = Meltavex.Applications.PacsViewer.Resources.Bitmaps.GetBitmap("SeriesCloseButton14.png");
                _images[CloseSeriesDisabled] = Meltavex.Applications.PacsViewer.Resources.Bitmaps.GetBitmap("SeriesCloseButtonDisabled14.png");
                _toolTips[CloseSeriesTooltip] = resources.GetString("closeSeriesButton.ToolTip");
                // edit properties button images
                _images[EditPropertiesEnabled] = Meltavex.Applications.PacsViewer.Resources.Bitmaps.GetBitmap("PropertiesButton14.png");
                _images[EditPropertiesDisabled] = Meltavex.Applications.PacsViewer.Resources.Bitmaps.GetBitmap("PropertiesButtonDisabled14.png");
                _toolTips[EditPropertiesTooltip] = resources.GetString("editPropertiesButton.ToolTip");
                // vertical split button images
                _images[VerticalSplitEnabled] = Meltavex.Applications.PacsViewer.Resources.Bitmaps.GetBitmap("SeriesSplitVerticalButton14.png");
                _images[VerticalSplitDisabled] = Meltavex.Applications.PacsViewer.Resources.Bitmaps.GetBitmap("SeriesSplitVerticalButtonDisabled14.png");
                _toolTips[VerticalSplitTooltip] = resources.GetString("vertSplitButton.ToolTip");
                // horizontal split button images
                _images[HorizontalSplitEnabled] = Meltavex.Applications.PacsViewer.Resources.Bitmaps.GetBitmap("SeriesSplitHorizontalButton14.png");
                _images[HorizontalSplitDisabled] = Meltavex.Applications.PacsViewer.Resources.Bitmaps.GetBitmap("SeriesSplitHorizontalButtonDisabled14.png");
                _toolTips[HorizontalSplitTooltip] = resources.GetString("horzSplitButton.ToolTip");
                // layout button images
                _images[ImageLayoutEnabled] = Meltavex.Applications.PacsViewer.Resources.Bitmaps.GetBitmap("ChooseImageLayoutButton14.png");
                _images[ImageLayoutDisabled] = Meltavex.Applications.PacsViewer.Resources.Bitmaps.GetBitmap("ChooseImageLayoutButtonDisabled14.png");
                _toolTips[ImageLayoutTooltip] = resources.GetString("seriesChooserButton.ToolTip");
                
                // The next and previous annotation buttons use one bitmap for both the enabled and
                // disabled states.
                _images[NextAnnotationEnabled] = Meltavex.Applications.PacsViewer.Resources.Bitmaps.GetBitmap("next_14x14-white.png");
                _images[NextAnnotationDisabled] = Meltavex.Applications.PacsViewer.Resources.Bitmaps.GetBitmap("next_14x14-white.png");
                _toolTips[NextAnnotationTooltip] = resources.GetString("nextAnnotationButton.ToolTip");
                
                _images[PrevAnnotationEnabled] = Meltavex.Applications.PacsViewer.Resources.Bitmaps.GetBitmap("previous_14x14-white.png");
                _images[PrevAnnotationDisabled] = Meltavex.Applications.PacsViewer.Resources.Bitmaps.GetBitmap("previous_14x14-white.png");
                _toolTips[PrevAnnotationTooltip] = resources.GetString("prevAnnotationButton.ToolTip");

                _images[AnnotationLabel] = Meltavex.Applications.PacsViewer.Resources.Bitmaps.GetBitmap("annotation_14x14-white.png");
            }

            #endregion

            #region Public Static Methods

            /// <summary>
            /// The index is unsigned, so only the upper bound is checked; past it an
            /// IndexOutOfRangeException carries a resource message instead of the array's own.
            /// </summary>
            public static System.Drawing.Image GetImage(uint index)
            {
                if (index >= NUM_IMAGES)
                {
                    throw new IndexOutOfRangeException(R_StudyDisplayPanel0010);
                }
                return _images[index];
            }

            public static string GetTooltip(uint index)
            {
                // Same bound check against the tooltip array size.
                if (index >= NUM_BUTTONS)
                {
                    throw new IndexOutOfRangeException(R_StudyDisplayPanel0010);
                }
                return _toolTips[index];
            }

            #endregion
        }
    }
}
