/*
 * Coordinates a viewer made of several Workspace objects, of which ActiveWorkspace is the one
 * shown. OpenStudies sends studies to workspaces. When the user lacks the multistudy permission or
 * prefers a single workspace, all of them go into the active workspace. Otherwise each patient
 * gets its own workspace. Handlers attached to each workspace relay study and lightbox events to
 * this class's public events, and they discard a workspace once its last lightbox is removed.
 * _workspaces is shared by these paths and locked in many of them. _suspendWorkspaceClose and
 * _closingAllWorkSpaces change how the closing and removal handlers behave while bulk operations
 * run. The constructor sets up the shared request processors and display surface factories before
 * it creates the first workspace.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using PLW = Meltavex.Pacs.WPFCommon;
using Meltavex.PACS.Services;
using Meltavex.Pacs.ViewerCore;
using Orientation = System.Windows.Controls.Orientation;
using System.Management;
using System.Collections;
using System.Linq;
using Microsoft.Practices.Unity;
using Meltavex.Applications.PacsViewer.AppCore.Mediators;
using static Meltavex.Applications.PacsViewer.DicomViewer.Lightbox.StudyTab;
using Meltavex.Pacs.Documents.Models;
using Meltavex.Pacs.Documents;
using Meltavex.Pacs.PacsViewer;
using Meltavex.Pacs.PacsViewer.Interfaces;
using Meltavex.Pacs.PacsViewer.Services.Application;
using Meltavex.Pacs.PacsViewer.StudyBrowser;
using Meltavex.Applications.PacsViewer.Interfaces;
using Meltavex.Pacs.RequestProcessor;
using Meltavex.Pacs.StudyBrowser.Controls;
using Meltavex.Pacs.StudyBrowserView.Messages.Mediators;
using Meltavex.Pacs.StudyBrowserView.Messages.MessageDataTypes.Studies;
using Meltavex.Pacs.StudyBrowserView.Models.Studies;
using Meltavex.Pacs.ViewerDicomImaging;
using Meltavex.Pacs.ViewerStatistics.Mediators;
using Meltavex.Pacs.Plugins.Interfaces;
using Meltavex.Instrumentation;
using static Meltavex.Instrumentation.Logging;
using Meltavex.Security;

using Meltavex.Pacs.WPFCommon.Interfaces;
using Meltavex.Pacs.HangingProtocol;
using System.Windows.Controls;
using Meltavex.Pacs.HangingProtocolStudyPresenter.Obsolete;
using Meltavex.Libraries.Viewer.Extensions;
using Meltavex.Applications.PacsViewer.DicomViewer.ImageBoxControls;
using Meltavex.PACS.Data;
using Meltavex.Pacs.SeriesStudyPresenter;
using Meltavex.Pacs.SeriesStudyPresenter.Interfaces;

namespace Meltavex.Applications.PacsViewer.DicomViewer
{
    using IHangingProtocolManagerService = Meltavex.Pacs.SeriesStudyPresenter.Interfaces.IHangingProtocolManagerService;
	/// <summary>
	/// Owns the workspace list and the process-wide wiring set up in the constructor. Dispose
	/// detaches from the monitors and disposes every workspace.
	/// </summary>
	internal sealed class DicomViewer : IDisposable
	{
        #region Private Members

	    /// <summary>
	    /// Source of the monitor set that every workspace is given through EnabledMonitors, both at
	    /// creation and on display region changes.
	    /// </summary>
	    private DisplayMonitors _displayMonitors;
		private List<Workspace> _workspaces = new List<Workspace>();
		/// <summary>
		/// Backing field of ActiveWorkspace. Change it only through the setter, which moves the
		/// ActiveLightBoxStudyChanged and AssociatedWorklistChanged subscriptions from the old
		/// workspace to the new one.
		/// </summary>
		private Workspace _currentWorkspace;
		/// <summary>
		/// True only while OpenStudies is placing studies. During that time
		/// OnWorkspaceLightboxClosing refuses to close the last lightbox of a workspace.
		/// </summary>
		private bool _suspendWorkspaceClose;
		/// <summary>
		/// Single menu instance that GetWorkspaceMenu clears and refills every time a lightbox asks
		/// for it.
		/// </summary>
		private AvailableWorkspacesMenu _availableWorkspacesMenu;
	    private PresenterViewControl _presenterViewControl;
        private FavoriteViewsForm _favoriteViewsForm;
	    /// <summary>
	    /// True only while CloseAllStudies runs. It stops OnWorkspaceLightboxRemoved from
	    /// activating another workspace while workspaces are discarded one after another.
	    /// </summary>
	    private bool _closingAllWorkSpaces;

        #endregion

        #region Private Methods

		/// <summary>
		/// Pushes the monitors' current enabled set to every workspace, under the list lock.
		/// </summary>
		private void OnDisplayRegionChanged(object sender, EventArgs e)
		{
            lock (_workspaces)
            {
                foreach (Workspace workspace in _workspaces)
                {
                    workspace.EnabledMonitors = _displayMonitors.EnabledMonitors;
                }
            }
		}

		private void OnPreferencesChanged(object sender, EventArgs e)
		{
		}

		/// <summary>
		/// Runs when a workspace removes a lightbox. It detaches the menu callback set in
		/// OnWorkspaceLightboxOpened. If that was the last lightbox, it discards the workspace and
		/// activates the one that took its index. For example, with [A,B,C], emptying B at index 1
		/// leaves [A,C] and activates C. Emptying C at index 2 leaves [A,B]; index 2 is out of
		/// range, so A is activated.
		/// </summary>
		private void OnWorkspaceLightboxRemoved(object sender, object obj)
		{
		    Workspace workspace = sender as Workspace;
            (obj as LightBox).SetGetWorkspaceMenuCallback(null);

			if(workspace.Lightboxes.Count == 0)
			{
				// The index is read before DiscardWorkspace removes the workspace, so afterwards
				// it names the next workspace in the list.
				int index = _workspaces.IndexOf(workspace);
				DiscardWorkspace(workspace);

				// Make another workspace visible
				if (!_closingAllWorkSpaces && _workspaces.Count > 0)
				{
					if (index >= _workspaces.Count || index < 0)
					{
						index = 0;
					}
					ActiveWorkspace = _workspaces[index];
				}
			}
		}

		/// <summary>
		/// Cancels the close of a workspace's only lightbox when that workspace is the only one, or
		/// while OpenStudies has suspended closes. In every other case the close goes ahead and
		/// later reaches OnWorkspaceLightboxRemoved.
		/// </summary>
		private void OnWorkspaceLightboxClosing(object sender, FormClosingEventArgs e)
		{
			if ((sender as Workspace).Lightboxes.Count == 1)
			{
				// If only one lightbox, don't allow it to close
				if (_workspaces.Count == 1 || _suspendWorkspaceClose)
				{
					e.Cancel = true;
				}
			}
		}

		/// <summary>
		/// Gives each new lightbox a way to fetch the shared workspace menu. The callback is
		/// cleared again in OnWorkspaceLightboxRemoved.
		/// </summary>
		private void OnWorkspaceLightboxOpened(object sender, object obj)
		{
		    (obj as LightBox).SetGetWorkspaceMenuCallback(GetWorkspaceMenu);
		}

		private void OnWorkspaceSelected(object sender, Workspace workspace)
		{
			if (workspace != this.ActiveWorkspace)
			{
				this.ActiveWorkspace = workspace;
			}
		}

		/// <summary>
		/// Subscribed only on the current workspace by the ActiveWorkspace setter, so study changes
		/// in hidden workspaces never reach listeners. The event's sender is the new active study,
		/// or null when the lightbox has none.
		/// </summary>
		private void OnActiveLightBoxStudyChanged(object sender, EventArgs e)
		{
			LightBox lightbox = sender as LightBox;
			if (lightbox != null && ActiveStudyChanged != null)
			{
				if (lightbox.ActiveStudy != null)
				{
					ActiveStudyChanged(lightbox.ActiveStudy, EventArgs.Empty);
				}
				else
				{
					ActiveStudyChanged(null, EventArgs.Empty);
				}

			}
		}

		/// <summary>
		/// Menus are refreshed only when the worklist change comes from the workspace now being
		/// shown.
		/// </summary>
		private void OnWorklistChanged(object sender, EventArgs e)
		{
			Workspace workspace = sender as Workspace;
			if (workspace != null && this.ActiveWorkspace == workspace)
			{
				workspace.UpdateMenus();
			}
		}

		/// <summary>
		/// Re-raises the workspace's StudyClosing through this viewer's StudyClosing event, using a
		/// fresh args object. A Cancel set by any subscriber is copied back, which vetoes the close
		/// inside the workspace.
		/// </summary>
		private void OnWorkspaceStudyGroupClosing(object sender, CancelEventArgs<StudyDocumentViewModel> e)
		{
			if (StudyClosing != null)
			{
				var studyDoc = e.TargetObject;
				var args = new CancelEventArgs<StudyDocumentViewModel>(studyDoc);
				StudyClosing(studyDoc, args);
				if (args.Cancel)
				{
					e.Cancel = args.Cancel;
					return;
				}
			}
		}

		/// <summary>
		/// Relays the closed study with the document as sender. If obj is not a
		/// StudyDocumentViewModel, the sender is null.
		/// </summary>
		private void OnWorkspaceStudyGroupClosed(object sender, object obj)
		{
			if (StudyClosed != null)
			{
				StudyDocumentViewModel doc = obj as StudyDocumentViewModel;
				StudyClosed(doc, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Relays the opened study with the document as sender, the same way
		/// OnWorkspaceStudyGroupClosed does.
		/// </summary>
		private void OnWorkspaceStudyGroupOpened(object sender, object obj)
		{
			if (StudyOpened != null)
			{
				StudyDocumentViewModel doc = obj as StudyDocumentViewModel;
				StudyOpened(doc, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Each inner list holds one lightbox's studies, in lightbox order. Each list is sorted in
		/// place, the lists are joined, and the joined list is sorted again. The result is true
		/// only if both sequences match at every position. For example, with ascending order, [[day
		/// 1],[day 5, day 3]] joins to day 1, day 3, day 5, which matches its sorted form, so the
		/// result is true. [[day 5],[day 1]] joins to 5, 1 against the sorted 1, 5, so the result
		/// is false.
		/// </summary>
		private bool CheckStudyDates(ArrayList docLists)
		{
			IComparer comparer;
			// The NewStudiesOnLeft preference decides whether earlier lightboxes must hold newer
			// studies (descending) or older ones (ascending).
			if (!App.Instance.Preferences.General.NewStudiesOnLeft)
			{
				comparer = new StudyDocumentViewModel.StudyDateAscComparer();
			}
			else
			{
				comparer = new StudyDocumentViewModel.StudyDateDescComparer();
			}

			ArrayList orderedList = new ArrayList();

			// sort each studygroup

			foreach (ArrayList subList in docLists)
			{
                // Sorting changes the caller's inner lists, not only the copies that are compared.
                subList.Sort(comparer);
                orderedList.AddRange(subList);
			}

			// sort list of studies
            ArrayList sortedList = new ArrayList(orderedList);
			sortedList.Sort(comparer);

			// if the layouts are not identical then studies are out of order
			for (int i = 0; i < orderedList.Count; i++)
			{
                if (((StudyDocumentViewModel)sortedList[i]) != ((StudyDocumentViewModel) orderedList[i]))
				{
					return false;
				}
			}


			return true;
		}
        
		/// <summary>
		/// Creates a workspace for the current monitors and attaches the six handlers that
		/// DiscardWorkspace later removes. The new workspace is added to the list but is neither
		/// activated nor given a lightbox; callers do that.
		/// </summary>
		private Workspace CreateWorkspace()
		{
			Workspace workspace = new Workspace(_displayMonitors.EnabledMonitors);

		    workspace.FavoriteViewsControl = FavoriteViewsControl;
            workspace.FavoriteViewsForm = _favoriteViewsForm;
			workspace.LightboxOpened += OnWorkspaceLightboxOpened;
			workspace.LightBoxRemoved += OnWorkspaceLightboxRemoved;
			workspace.LightboxClosing += OnWorkspaceLightboxClosing;
			workspace.StudyGroupClosed += OnWorkspaceStudyGroupClosed;
			workspace.StudyGroupClosing += OnWorkspaceStudyGroupClosing;
			workspace.StudyGroupOpened += OnWorkspaceStudyGroupOpened;

			lock (_workspaces)
			{
				_workspaces.Add(workspace);
			}

			return workspace;
		}

		/// <summary>
		/// Takes the workspace out of the list and detaches what CreateWorkspace attached. It does
		/// not dispose the workspace or change ActiveWorkspace. Throws on null.
		/// </summary>
		private void DiscardWorkspace(Workspace workspace)
		{
			if (workspace == null)
			{
				throw new ArgumentNullException(Strings.R_DicomViewer0006);
			}

            lock (_workspaces)
		    {
                _workspaces.Remove(workspace);
            }

            workspace.FavoriteViewsControl = null;
            workspace.FavoriteViewsForm = null;
			workspace.StudyGroupOpened -= OnWorkspaceStudyGroupOpened;
			workspace.StudyGroupClosed -= OnWorkspaceStudyGroupClosed;
			workspace.LightboxClosing -= OnWorkspaceLightboxClosing;
			workspace.LightBoxRemoved -= OnWorkspaceLightboxRemoved;
			workspace.LightboxOpened -= OnWorkspaceLightboxOpened;
		}

		/// <summary>
		/// Returns the first workspace that holds no studies, or null. Both LookupWorkspace
		/// overloads try this before a patient match.
		/// </summary>
		private Workspace FindEmptyWorkspace()
		{
			Workspace newWorkspace = null;
			lock (_workspaces)
			{
				foreach (Workspace workspace in _workspaces)
				{
					if (workspace.Studies.Count == 0)
					{
						newWorkspace = workspace;
						break;
					}
				}
			}
			return newWorkspace;
		}

		/// <summary>
		/// Returns the first workspace that holds a study whose patient ID equals patientID, or
		/// null. Null studies and studies without a model are skipped.
		/// </summary>
		private Workspace FindWorkspaceByPatient(string patientID)
		{
			Workspace workspace = null;

			// quick exit if either the workspaces or patientID is null
			if (_workspaces == null || patientID == null)
				return null;

			lock (_workspaces)
			{
				foreach (Workspace w in _workspaces)
				{
					bool foundstudy = false;

					// could be that a new workspace has been created and has no studies. 
					if (w != null)
					{
						foreach (StudyDocumentViewModel study in w.Studies)
						{
							if ( study != null && study.Model != null && study.Model.DocumentData.Patient.ID == patientID)
							{
								workspace = w;
								foundstudy = true;
								break;
							}
						}
						if (foundstudy)
							break;
					}
				}
			}
			return workspace;
		}

		/// <summary>
		/// Rebuilds the menu from the current list on every call and marks the active workspace as
		/// selected.
		/// </summary>
		private ContextMenuStrip GetWorkspaceMenu()
		{
			_availableWorkspacesMenu.Items.Clear();
			lock (_workspaces)
			{
				foreach (Workspace w in _workspaces)
				{
					_availableWorkspacesMenu.AddWorkspace(w);
				}
			}
			_availableWorkspacesMenu.SelectedWorkspace = ActiveWorkspace;

			return _availableWorkspacesMenu;
		}

		/// <summary>
		/// Returns true as soon as one study's patient ID differs from the first recorded one.
		/// Throws on a null list; an empty list gives false.
		/// </summary>
		private bool ListContainsMultiplePatients(List<OpenStudyInfo> studies)
		{
			if (studies == null) 
			{
				throw new ArgumentNullException(Strings.R_DicomViewer0003);
			}

			bool multiplePatients = false;
			string firstPatientID = string.Empty;
			foreach (OpenStudyInfo studyInfo in studies)
			{
				if (firstPatientID == string.Empty)
				{
					firstPatientID = studyInfo.Study.Model.DocumentData.Patient.ID;
				}
				else if (studyInfo.Study.Model.DocumentData.Patient.ID != firstPatientID)
				{
					multiplePatients = true;
					break;
				}
			}
			return multiplePatients;
		}

		/// <summary>
		/// Resolves in this order: an empty workspace, then a workspace holding any listed patient,
		/// checked in list order, then a new workspace with a default lightbox. The result is not
		/// activated.
		/// </summary>
		private Workspace LookupWorkspace(List<OpenStudyInfo> studies)
		{

			Workspace workspace = null;
			if ((workspace = FindEmptyWorkspace()) == null)
			{
				foreach (OpenStudyInfo openStudyInfo in studies)
				{
				    StudyDocumentViewModel study = openStudyInfo.Study;
					if ((workspace = FindWorkspaceByPatient(study.Model.DocumentData.Patient.ID)) != null)
					{
						break;
					}
				}
			}

			if (workspace == null)
			{
				workspace = CreateWorkspace();
				workspace.CreateDefaultLightBox();
			}
			return workspace;
		}

		/// <summary>
		/// Same resolution order as the list overload, for one study.
		/// </summary>
		private Workspace LookupWorkspace(OpenStudyInfo study)
		{
			Workspace workspace = FindEmptyWorkspace();
			if (workspace == null)
			{
				workspace = FindWorkspaceByPatient(study.Study.Model.DocumentData.Patient.ID);
			}
			if (workspace == null)
			{
				workspace = CreateWorkspace();
				workspace.CreateDefaultLightBox();
			}
			return workspace;
		}
        
		// Set up the request processors that load data. Also register some request types.
		private void InitializeRequestProcessors()
		{
			// Creates three named processors. Their static assignments at the end share them
			// across every study, series and file model, so this must run before any study loads.
			RequestProcessorManager processorManager = App.Instance.ServiceProvider.Resolve<RequestProcessorManager>();
			IRequestProcessor networkIoProcessor = processorManager.CreateRequestProcessor("Network I/O",
										"Processes network requests such as database queries.");
			IRequestProcessor imageLoaderProcessor = processorManager.CreateRequestProcessor("DICOM file from datasource",
										"Retrieves DICOM files from a datasource.");
			IRequestProcessor cacheDicomFileProcessor = processorManager.CreateRequestProcessor("Cache DICOM file",
										"Writes DICOM files to the local cache.");

			// 4 concurrent network I/O threads
			networkIoProcessor.MaximumConcurrentRequests = 4;

			// the number of processing threads should equal
			// the sum of the number of image loader threads
			// and the number of network I/O threads
			imageLoaderProcessor.MaximumConcurrentRequests = 
                (uint)(App.Instance.AppSettings.NumIOThreads + App.Instance.AppSettings.NumNetworkIOThreads);
			imageLoaderProcessor.RequestScheduler = App.Instance.ServiceProvider.Resolve<ILoadDicomFileFromDataSourceRequestScheduler>();
			// A sum of zero would allow no loads, so 2 is used instead.
			if (imageLoaderProcessor.MaximumConcurrentRequests == 0)
			{
				imageLoaderProcessor.MaximumConcurrentRequests = 2;
			}

			// Copy request processors to parts of the application that need them.
			StudyPatientModel.NetworkIORequestProcessor = networkIoProcessor;
			SeriesModel.NetworkIORequestProcessor = networkIoProcessor;
			StudyDocumentViewModel.NetworkIORequestProcessor = networkIoProcessor;
			DisplaySetDocumentViewModel.NetworkIORequestProcessor = networkIoProcessor;
			DatasetSeriesDocumentViewModel.NetworkIORequestProcessor = networkIoProcessor;
			DicomFileDocument.LoadDicomFileFromDataSourceRequestProcessor = imageLoaderProcessor;
			DicomFileDocument.CacheDicomFileRequestProcessor = cacheDicomFileProcessor;
		}
		#endregion

		#region Constructors

	    /// <summary>
	    /// The order matters. The monitors must exist before CreateWorkspace reads EnabledMonitors,
	    /// and the menu must exist before any lightbox can ask GetWorkspaceMenu for it. The first
	    /// workspace is activated without a lightbox; one is created later by GetCorrectWorkspace
	    /// or CreateDefaultLightBox.
	    /// </summary>
	    public DicomViewer(UInt32 displayCountOverride)
		{
		    _displayMonitors = new DisplayMonitors(displayCountOverride);
			_displayMonitors.DisplayRegionChanged += OnDisplayRegionChanged;

			InitializeRequestProcessors();

			// The display surface factory using extensibility to extend the image box with different capabilities
			var factoryService = App.Instance.ServiceProvider.Resolve<IImageBoxDisplaySurfaceFactoryService>();
			factoryService.RegisterPlugInFactory(new CineDisplaySurfaceFactory());
            factoryService.RegisterPlugInFactory(new MipMprDisplaySurfaceFactory());
            factoryService.RegisterPlugInFactory(new TiledDisplaySurfaceFactory());

			ImageBoxControl.DisplaySurfaceFactoryService = factoryService;

			var presenterFactory = App.Instance.ServiceProvider.Resolve<IStudyPresenterFactoryService>();
			presenterFactory.Settings = new StudyPresenterSettings();
			Lightbox.StudyTab.StudyPresenterFactoryService = presenterFactory;

            // Both services hold this viewer and are registered as shared instances in the
            // container, so other components resolve these same objects.
            IStudyOpener studyService = new StudyOpenerService(this);
            IClassicPresenterRelatedStudyLoader examRelatedStudyService = new ClassicPresenterRelatedStudyLoaderService(studyService, this);
            
            App.Instance.ServiceProvider.RegisterInstance<IStudyOpener>(studyService);
            App.Instance.ServiceProvider.RegisterInstance<IClassicPresenterRelatedStudyLoader>(examRelatedStudyService); 

		    _availableWorkspacesMenu = new AvailableWorkspacesMenu();
			_availableWorkspacesMenu.WorkspaceSelected +=OnWorkspaceSelected;

			// With no previous workspace, the setter's wasVisible stays false, so no study-switch
			// notification is sent for this first activation.
			Workspace workspace = CreateWorkspace();
			ActiveWorkspace = workspace;

			// Filter mouse wheel scrolling so it goes to the proper window
            Application.AddMessageFilter(new MouseWheelMessageFilter(this));
        }
		#endregion

		#region Public Properties
	    /// <summary>
	    /// The setter does nothing when the value is unchanged and throws on null. It deactivates
	    /// the old lightbox and detaches the old workspace's handlers, shows the new workspace,
	    /// then activates its lightbox. Next it hides the old workspace, attaches the handlers,
	    /// raises ActiveStudyChanged, and refreshes the menus. Finally it moves the new lightbox's
	    /// presenter view into FavoriteViewsControl.
	    /// </summary>
	    public Workspace ActiveWorkspace
	    {
	        get { return _currentWorkspace; }
	        private set
	        {
	            if (value != _currentWorkspace)
	            {
	                if (value == null)
	                {
	                    throw new ArgumentNullException(Strings.R_DicomViewer0001);
	                }

	                Workspace oldWorkspace = _currentWorkspace;

	                bool wasVisible = false;
	                if (oldWorkspace != null)
	                {
	                    if (oldWorkspace.ActiveLightbox != null)
	                    {
	                        oldWorkspace.ActiveLightbox.DeactivateMe();
	                    }
	                    oldWorkspace.ActiveLightBoxStudyChanged -= OnActiveLightBoxStudyChanged;
	                    oldWorkspace.AssociatedWorklistChanged -= OnWorklistChanged;

	                    wasVisible = true;
	                }

	                _currentWorkspace = value;
	                _currentWorkspace.Visible = true;
	                // Pending UI messages are processed while both workspaces are visible, because
	                // the old one is hidden only further down.
	                App.Instance.DoEvents();

	                if (_currentWorkspace.ActiveLightbox != null)
	                {
	                    _currentWorkspace.ActiveLightbox.ActivateMe();

	                    // The third-party study-switch message goes out only when switching away
	                    // from an existing workspace and the new lightbox has a study.
	                    if (wasVisible && value.ActiveLightbox != null && value.ActiveLightbox.ActiveStudy != null)
	                        ThirdPartyMediator.Instance.NotifyColleagues(ThirdParyMediatorMessages.OnPacsStudySwitch,
	                            value.ActiveLightbox.ActiveStudy);
	                }

	                // Hide old workspace
	                if (oldWorkspace != null && _workspaces.Contains(oldWorkspace))
	                {
	                    oldWorkspace.Visible = false;
	                    oldWorkspace.RefreshMenus(false);
	                }

	                if (_currentWorkspace != null)
	                {
	                    _currentWorkspace.ActiveLightBoxStudyChanged += OnActiveLightBoxStudyChanged;
	                    _currentWorkspace.AssociatedWorklistChanged += OnWorklistChanged;

	                    if (ActiveStudyChanged != null)
	                    {
	                        if (_currentWorkspace.ActiveLightbox != null &&
	                            _currentWorkspace.ActiveLightbox.ActiveStudy != null)
	                        {
	                            ActiveStudyChanged(_currentWorkspace.ActiveLightbox.ActiveStudy, EventArgs.Empty);
	                        }
	                        else
	                        {
	                            ActiveStudyChanged(null, EventArgs.Empty);
	                        }
	                    }
	                    _currentWorkspace.UpdateMenus();

	                }

	                if (_currentWorkspace != null && _currentWorkspace.ActiveLightbox != null)
	                {
	                    _currentWorkspace.RefreshMenus(true);
	                    _currentWorkspace.ActiveLightbox.Focus();
	                    if (_currentWorkspace.ActiveLightbox.StudyPresenterAdapter != null)
	                    {
	                        // A WinForms control has one parent, so clearing and re-adding moves
	                        // the presenter view from the previous workspace into the shared
	                        // panel.
	                        FavoriteViewsControl.Controls.Clear();
	                        FavoriteViewsControl.Controls.Add(_currentWorkspace.ActiveLightbox.StudyPresenterAdapter.PresenterViewControl);
	                        _currentWorkspace.ActiveLightbox.StudyPresenterAdapter.InitializeWpfHpPreviewControlInterface();
	                    }
	                }
	            }
	        }
	    }

	    /// <summary>
	    /// Replaces the monitor set and pushes its enabled monitors to every workspace. Throws on
	    /// null.
	    /// </summary>
	    public DisplayMonitors DisplayMonitors
	    {
	        get { return _displayMonitors; }
	        set
	        {
	            if (value == null)
	            {
	                throw new ArgumentNullException(Strings.R_DicomViewer0001);
	            }

	            _displayMonitors = value;
	            lock (_workspaces)
	            {
	                foreach (Workspace workspace in _workspaces)
	                {
	                    workspace.EnabledMonitors = _displayMonitors.EnabledMonitors;
	                }

	            }
	        }
	    }

        /// <summary>
        /// Created on first use and shared: every workspace gets it in CreateWorkspace, and the
        /// ActiveWorkspace setter and OpenStudies fill it with the current presenter view.
        /// </summary>
        public PresenterViewControl FavoriteViewsControl
        {
            get
            {
                if (_presenterViewControl == null)
                {
                    _presenterViewControl = new PresenterViewControl
                    {
                      Dock = DockStyle.Fill,
                      BackColor =System.Drawing.Color.DarkGray
                    };
                }
                return _presenterViewControl;
            }
        }

	    /// <summary>
	    /// Builds a new list on each call, with studies in workspace order. The workspace list is
	    /// read without taking its lock.
	    /// </summary>
	    public StudyList Studies
	    {
	        get
	        {
	            StudyList list = new StudyList();
	            foreach (Workspace wkspace in _workspaces)
	            {
	                list.AddRange(wkspace.Studies);
	            }
	            return list;
	        }
	    }


        #endregion

        #region Public Methods

		/// <summary>
		/// Hides every lightbox of every workspace; workspaces and studies stay as they are.
		/// </summary>
		public void HideViewer()
		{
		    foreach (var lightBox in _workspaces.SelectMany(workSpace => workSpace.Lightboxes))
		    {
		        lightBox.Hide();
		    }
		}

		public void ShowViewer()
		{
            foreach (var lightBox in _workspaces.SelectMany(workSpace => workSpace.Lightboxes))
            {
                lightBox.Show();
            }
		}

        /// <summary>
        /// Workspaces are visited in ascending lightbox count, over a snapshot, because discarding
        /// and removal handlers change _workspaces during the loop. A workspace with no lightboxes
        /// asks the user first. Yes discards it and reports each of its studies as read and closed.
        /// No activates it and stops. Any other workspace closes its own studies, and a refusal
        /// stops the loop. The result is true when nothing refused.
        /// </summary>
        public bool CloseAllStudies(bool forceClose = false, bool exiting = false)
        {
            bool closingWasDenied = false;
            _closingAllWorkSpaces = true;
            using (new Activity(Strings.R_DicomViewer0007))
            {
                foreach (Workspace workspace in
                    _workspaces.OrderBy(o => o.Lightboxes.Count).ToArray())
                {
                    if (workspace.Lightboxes.Count == 0)
                    {
                        if (MessageBox.Show(string.Format(Strings.WorkspaceNotViewedPrompt, workspace.ToString()),
                                            Strings.WorkspaceNotViewed, MessageBoxButtons.YesNo,
                                            MessageBoxIcon.Warning) == DialogResult.Yes)
                        {
                            DiscardWorkspace(workspace);
                            // The discarded workspace still holds its studies, so they can be
                            // reported after removal.
                            foreach (StudyDocumentViewModel sdv in workspace.Studies)
                            {
                                UniqueStudyIdentifier uid = new UniqueStudyIdentifier
                                {
                                    StudyUID = (string)sdv.Model.DocumentData.StudyInstanceUID,
                                    PatientGroup = sdv.Model.DocumentData.Patient.PatientGroup
                                };
                                StudyBrowserIncomingMediator.Instance.NotifyColleagues(
                                    StudyBrowserIncomingMessages.StudyBrowserUpdateStudyReadStatus, uid, true);
                                if (sdv.Model != null && sdv.Model.DocumentData != null)
                                {
                                    StudyEventsMediator.Instance.NotifyColleagues(StudyEventsMessages.StudyClosed,
                                        new BrowserStudyModel
                                        {
                                            Accession = sdv.Model.DocumentData.AccessionNumber,
                                            StudyUID = (string)sdv.Model.DocumentData.StudyInstanceUID,
                                            Modality = sdv.Model.DocumentData.Modality
                                        });
                                }
                            }
                        }
                        else
                        {
                            ActiveWorkspace = workspace;
                            closingWasDenied = true;
                            break;
                        }
                    }
                    else
                    {
                        if (workspace.CloseAllStudies() == false)
                        {
                            closingWasDenied = true;
                            break;
                        }
                    }
                }
            }

            _closingAllWorkSpaces = false;
            // Afterwards the first workspace is shown again only if nothing refused, the viewer is
            // not exiting, and its first lightbox still exists undisposed.
            if (!closingWasDenied && _workspaces.Count > 0 
                && _workspaces[0].Lightboxes.Count > 0 
                && !_workspaces[0].Lightboxes[0].IsDisposed
                && !exiting)
            {
                _workspaces[0].Visible = true;
                ActiveWorkspace = _workspaces[0];
            }
                
            return !closingWasDenied;
        }

        /// <summary>
        /// Asks the first workspace that contains the study to close it. Nothing happens if no
        /// workspace holds it.
        /// </summary>
        public void CloseStudy(StudyDocumentViewModel studyToClose)
        {
            if (_workspaces != null)
            {
                var workspace =
                    _workspaces.FirstOrDefault(workspace1 => workspace1.Studies.Contains(studyToClose));
                if (workspace != null)
                    workspace.CloseStudy(studyToClose);
            }
        }
        
        public void CreateDefaultLightBox()
		{
			ActiveWorkspace.CreateDefaultLightBox();
		}

		/// <summary>
		/// Returns the first lightbox of the active workspace whose Bounds contain the point, or
		/// null.
		/// </summary>
		public LightBox GetLightBoxAtPoint(System.Drawing.Point point)
		{
			LightBox lb = null;
			foreach (LightBox lighbox in ActiveWorkspace.Lightboxes)
			{
				if (lighbox.Bounds.Contains(point))
				{
					lb = lighbox;
					break;
				}
			}
			return lb;
		}

        /// <summary>
        /// Throws if the list is null or empty. The StudyOpening event can veto any study, which
        /// aborts the whole call. Then one of two branches places the studies. The single-workspace
        /// branch opens all of them in ActiveWorkspace. The per-patient branch opens each study in
        /// its patient's workspace. Afterwards the studies are marked read, every workspace resumes
        /// layout, and the active presenter view is moved into FavoriteViewsControl. The caller's
        /// list may be shortened along the way.
        /// </summary>
        public void OpenStudies(List<OpenStudyInfo> studies, bool addToCurrentWorkspace)
		{

            lock (_workspaces)
			{
				if (studies == null)
				{
					throw new ArgumentNullException(Strings.R_DicomViewer0003);
				}
				if (studies.Count == 0)
				{
					throw new InvalidOperationException(Strings.R_DicomViewer0004);
				}

				// check to see if any one before adding this study 
                if (StudyOpening != null)
				{
					foreach (OpenStudyInfo study in studies)
					{
						StudyDocumentViewModel studyToOpen = study.Study;
                        var studyObjectArg = new CancelEventArgs<StudyDocumentViewModel>(studyToOpen);
                        StudyOpening(this, studyObjectArg);
						if (studyObjectArg.Cancel)
						{
							return;
						}
					}
				}

				HighResourceOperationsMediator.Instance.NotifyColleagues(
					HighResourceMessages.HighResourceOperationStarted, null);
				// Reset on every call; only the single-workspace branch below sets it back to
				// true.
				ActiveWorkspace.CloseNonrelatedStudiesOnOpen = false;

				// The single-workspace branch is taken when the user lacks the multistudy
				// permission or the preference asks for one workspace.
				if (App.Instance.IsAuthorized(NovaPacsPermission.ViewMultistudySetterHangingProtocols) == false || App.Instance.Preferences.General.UseSingleWorkspace)
				{
					if (App.Instance.IsAuthorized(NovaPacsPermission.ViewMultistudySetterHangingProtocols) == false || (App.Instance.Preferences.General.UseSingleWorkspace && !addToCurrentWorkspace))
					{
						// Validation - close other studies on opening this study or only accept one study
						ActiveWorkspace.CloseNonrelatedStudiesOnOpen = true;
						if(App.Instance.IsAuthorized(NovaPacsPermission.ViewMultistudySetterHangingProtocols) == false && studies.Count > 1)
						{
						    App.Instance.ShowMessage(Strings.R_DicomViewer0005);
							// Loops backwards so RemoveAt never shifts an index still to be
							// visited. Only studies[0] survives.
							for(int i = studies.Count - 1; i > 0; i--)
							{
								studies.RemoveAt(i);
							}
						}
					}

					// For example, patients P, Q, P keep indexes 0 and 2. Only the first study's
					// patient is opened unless the studies are added to the current workspace.
					if (addToCurrentWorkspace == false && ListContainsMultiplePatients(studies))
					{
						string patientID = studies[0].Study.Model.DocumentData.Patient.ID;
						for (int i = studies.Count - 1; i > 0; i--)
						{
							if (studies[i].Study.Model.DocumentData.Patient.ID != patientID)
							{
								studies.RemoveAt(i);
							}
						}
					}

					// Keeps the last lightbox of any workspace open until all studies are placed.
					_suspendWorkspaceClose = true;
					ActiveWorkspace.IsOpeningMultipleStudies = studies.Count > 1;
					ActiveWorkspace.SuspendLayout();
					foreach (OpenStudyInfo openStudyInfo in studies)
					{
						StudyDocumentViewModel studyDoc = openStudyInfo.Study;
					    using (var studyOpenTimer = new Activity(Strings.R_DicomViewer0008,
					        new Meltavex.PACS.Services.StudyContext
					        {
					            PatientGroup = studyDoc.Model.DocumentData.Patient.PatientGroup,
					            PatientID = studyDoc.Model.DocumentData.Patient.ID,
					            Accession = studyDoc.Model.DocumentData.AccessionNumber,
					            StudyDate = studyDoc.Model.DocumentData.StudyDate,
					            Modality = studyDoc.Model.DocumentData.Modality
					        }))
					        ActiveWorkspace.OpenStudy(openStudyInfo);
					}
				    ActiveWorkspace.IsOpeningMultipleStudies = false;

                    _suspendWorkspaceClose = false;
				}
				else
				{
					_suspendWorkspaceClose = true;
					List<Workspace> lastModifiedWorkspaces = new List<Workspace>(studies.Count);
					Dictionary<string, Workspace> allWorkspaces = new Dictionary<string, Workspace>();
					foreach (Workspace ws in _workspaces)
					{
						// Each workspace is keyed by the patient of its first study. If two
						// workspaces share that patient, the later one wins.
						if (ws.Studies.Any())
							allWorkspaces[ws.Studies[0].Model.DocumentData.Patient.ID] = ws;
					}
					for (int i = 0; i < studies.Count; i++)
					{
						// Verify destination workspace for each patient in the hanging protocol.
						string thisPatientId = studies[i].Study.Model.DocumentData.Patient.ID;
						// Destination: the active workspace when adding to it, else the patient's
						// mapped workspace, else GetCorrectWorkspace. The flag passed to
						// GetCorrectWorkspace tells it the active workspace is already taken by
						// another patient in this batch, so an empty one is not reused.
						Workspace destinationWorkspace =
							addToCurrentWorkspace ? ActiveWorkspace : allWorkspaces.ContainsKey(thisPatientId) ? allWorkspaces[thisPatientId] : GetCorrectWorkspace(thisPatientId, allWorkspaces.Values.Contains(ActiveWorkspace));
						// Recording the choice makes later studies of the same patient land in the
						// same workspace, and the second loop looks up the workspace from this
						// map.
						allWorkspaces[thisPatientId] = destinationWorkspace;
						lastModifiedWorkspaces.Add(destinationWorkspace);
					}
					if (addToCurrentWorkspace == false)
						ActiveWorkspace = lastModifiedWorkspaces[0];
					// True only when more than one study of this batch goes to the active
					// workspace.
					ActiveWorkspace.IsOpeningMultipleStudies = lastModifiedWorkspaces.Count(ws => ws == ActiveWorkspace) > 1;
					for (int i = 0; i < studies.Count; i++)
					{
						Workspace curWorkspace = allWorkspaces[studies[i].Study.Model.DocumentData.Patient.ID];
                        // A workspace receiving several studies is suspended once; the loop at the
                        // end resumes each workspace once.
                        if (!curWorkspace.LayoutSuspended)
                            curWorkspace.SuspendLayout();
                        StudyDocumentViewModel studyDoc = studies[i].Study;
                        using (var studyOpenTimer = new Activity(Strings.R_DicomViewer0008,
                            new Meltavex.PACS.Services.StudyContext
                            {
                                PatientGroup = studyDoc.Model.DocumentData.Patient.PatientGroup,
                                PatientID = studyDoc.Model.DocumentData.Patient.ID,
                                Accession = studyDoc.Model.DocumentData.AccessionNumber,
                                StudyDate = studyDoc.Model.DocumentData.StudyDate,
                                Modality = studyDoc.Model.DocumentData.Modality
                            }))
                            curWorkspace.OpenStudy(studies[i]);
					}
				    ActiveWorkspace.IsOpeningMultipleStudies = false;
					_suspendWorkspaceClose = false;				
				}
				List<UniqueStudyIdentifier> openedStudies = studies
					.Select(openStudyInfo => new UniqueStudyIdentifier
					{
						StudyUID = (string)openStudyInfo.Study.Model.DocumentData.StudyInstanceUID,
						PatientGroup = openStudyInfo.Study.Model.DocumentData.Patient.PatientGroup
					}).ToList();
				StudyBrowserIncomingMediator.Instance.NotifyColleagues(
					StudyBrowserIncomingMessages.StudyBrowserUpdateStudiesReadStatus, openedStudies, true);

				// Each workspace resumes layout, with its visibility deciding whether layout runs
				// at once.
				foreach (Workspace ws in _workspaces)
                    ws.ResumeLayout(ws.Visible);   
			}

			// Runs after the lock is released, as in the ActiveWorkspace setter.
			if (ActiveWorkspace != null && ActiveWorkspace.ActiveLightbox != null && ActiveWorkspace.ActiveLightbox.StudyPresenterAdapter != null)
			{
				FavoriteViewsControl.Controls.Clear();
				FavoriteViewsControl.Controls.Add(ActiveWorkspace.ActiveLightbox.StudyPresenterAdapter.PresenterViewControl);
				ActiveWorkspace.ActiveLightbox.StudyPresenterAdapter.InitializeWpfHpPreviewControlInterface();
			}
		}

		/// <summary>
		/// Returns the workspace already holding the patient. Failing that, a sole empty workspace
		/// is reused unless the active one is reserved; it is activated if it isn't active or has
		/// no active lightbox, and a default lightbox is created when needed. In every other case a
		/// new workspace with a default lightbox is created, and it is not activated here.
		/// </summary>
		Workspace GetCorrectWorkspace(string patientID, bool activeWorkspaceReservedToLoadStudy)
		{
			Workspace curWorkspace = FindWorkspaceByPatient(patientID);

			if (curWorkspace == null)
			{
				if (_workspaces.Count == 1 && _workspaces[0].Studies.Count == 0 && !activeWorkspaceReservedToLoadStudy)
				{
					if (ActiveWorkspace.ActiveLightbox == null || ActiveWorkspace != _workspaces[0])
					{
						curWorkspace = _workspaces[0];
						ActiveWorkspace = curWorkspace;
						if (curWorkspace.ActiveLightbox == null)
						{
							curWorkspace.CreateDefaultLightBox();
						}
					}
					else
					{
						curWorkspace = ActiveWorkspace;
					}

				}
				else
				{
					curWorkspace = CreateWorkspace();
					curWorkspace.CreateDefaultLightBox();
				}
			}
			return curWorkspace;
		}

	/// <summary>
	/// Cycles forward with wrap-around: with 3 workspaces, index 2 goes to 0.
	/// </summary>
	public void ShowNextWorkspace()
	{
		if(_workspaces.Count > 1)
		{
			int index = _workspaces.IndexOf(ActiveWorkspace);
			index++;
			if(index == _workspaces.Count)
			{
				index = 0;
			}
			ActiveWorkspace = _workspaces[index];
		}
	}

	/// <summary>
	/// Cycles backward: index 0 goes to the last workspace.
	/// </summary>
	public void ShowPreviousWorkspace()
	{
		if(_workspaces.Count > 1)
		{
			int index = _workspaces.IndexOf(ActiveWorkspace);
			index--;
			if(index < 0)
			{
				index = _workspaces.Count - 1;
			}
			ActiveWorkspace = _workspaces[index];
		}
	}

	/// <summary>
	/// Only acts when more than one workspace exists. In that case GetCorrectWorkspace creates and
	/// shows a new workspace if no workspace holds this patient.
	/// </summary>
	public void SwitchWorkSpaceForStudy(StudyDocumentViewModel study)
	{
		if (_workspaces.Count > 1)
		{
			// Get the destination workspace from the study
			Workspace workspace = GetCorrectWorkspace(study.Model.DocumentData.Patient.ID, false);
			if (workspace != null)
			{
				ActiveWorkspace = workspace;
			}
		}
	}

	/// <summary>
	/// Requires the sync permission. With AutoSync off, calls that carry a document but no point
	/// are dropped, while point-based syncs still go through. Only the active workspace is synced.
	/// </summary>
	public void SyncWithImage(ImageDocumentViewModel refDoc, int refSlot, bool onlyCorrespondingSlot, Vector3D refPoint, ImageSlotManager imageLayout)
	{
		if (App.Instance.IsAuthorized(NovaPacsPermission.SyncToRelatedImagesAndPoint) == false)
		{
			return;
		}

		if (App.Instance.Preferences.General.AutoSync == false && refPoint == null && refDoc != null)
		{
			return;
		}

		ActiveWorkspace.SyncWithImage(refDoc, refSlot, onlyCorrespondingSlot, refPoint, imageLayout);
	}

	/// <summary>
	/// Returns true when the active lightbox has no study. Otherwise it collects, per lightbox of
	/// the active workspace, the studies of the active study's patient (same group and ID), and
	/// appends docToAdd to targetForm's list. CheckStudyDates then judges whether lightbox order
	/// still follows date order.
	/// </summary>
	public bool ValidateStudyDates(StudyDocumentViewModel docToAdd, LightBox targetForm)
	{
		StudyDocumentViewModel activeDoc = ActiveWorkspace.ActiveLightbox.ActiveStudy;
		if (activeDoc == null)
		{
			return true;
		}


		ArrayList docLists = new ArrayList();
		// Get the documents that would be shown in this workspace
		foreach (LightBox lightbox in ActiveWorkspace.Lightboxes)
		{
			ArrayList docList = new ArrayList();
			StudyList studies = new StudyList();
			foreach (StudyDocumentViewModel doc in lightbox.Studies)
			{
				studies.Add(doc);
			}
			foreach (StudyDocumentViewModel doc in studies)
			{
				if (doc.Model.DocumentData.Patient.PatientGroup == activeDoc.Model.DocumentData.Patient.PatientGroup
					&& doc.Model.DocumentData.Patient.ID == activeDoc.Model.DocumentData.Patient.ID)
				{
					docList.Add(doc);
				}
			}
			if (lightbox == targetForm)
			{
				docList.Add(docToAdd);
			}
			docLists.Add(docList);
		}
		// Check the studies are in the correct order
		return CheckStudyDates(docLists);
	}

	/// <summary>
	/// Uses LookupWorkspace, which can return an empty workspace or create a new one. The front
	/// request is only passed on when the found workspace actually holds the study. The Activity
	/// wraps the lookup result check for timing.
	/// </summary>
	internal void BringToFront(OpenStudyInfo openStudyInfo)
    {
        Workspace workspace = LookupWorkspace(openStudyInfo);
        StudyDocumentViewModel studyDocument = openStudyInfo.Study;
        using (var bringToFrontTimer = new Activity(Strings.R_DicomViewer0009,
            new Meltavex.PACS.Services.StudyContext
            {
                PatientGroup = studyDocument.Model.DocumentData.Patient.PatientGroup,
                PatientID = studyDocument.Model.DocumentData.Patient.ID,
                Accession = studyDocument.Model.DocumentData.AccessionNumber,
                StudyDate = studyDocument.Model.DocumentData.StudyDate,
                Modality = studyDocument.Model.DocumentData.Modality
            }))
        {
            if (workspace != null && workspace.Studies.Contains(studyDocument))
            {
                workspace.BringToFront(openStudyInfo);
            }
        }
    }

    /// <summary>
    /// Adds the provider to the hanging protocol service's shared list, skipping null and providers
    /// already present.
    /// </summary>
    internal void AddExternalDisplayProvider(IExternalDisplayProvider externalDisplayProvider)
    {
        var service =
            SeriesStudyPresenterModule.ModuleServiceProvider.Resolve<IHangingProtocolManagerService>();

        if (externalDisplayProvider != null && !service.ExternalDisplayProviders.Contains(externalDisplayProvider))
        {
            service.ExternalDisplayProviders.Add(externalDisplayProvider);
        }
    }

    /// <summary>
    /// Empties the hanging protocol service's provider list, which every user of that service
    /// shares.
    /// </summary>
    internal void ClearExternalDisplayProviders()
    {
        var service =
            SeriesStudyPresenterModule.ModuleServiceProvider.Resolve<IHangingProtocolManagerService>();

        service.ExternalDisplayProviders.Clear();
    }

	/// <summary>
	/// Attaches the receiver to the opened, closed and active-study events only. StudyOpening and
	/// StudyClosing are not covered.
	/// </summary>
	public void SubscribeStudyNotifications(IActiveStudyNotification reciever)
	{
		StudyOpened += reciever.OnStudyOpened;
		StudyClosed += reciever.OnStudyClosed;
		ActiveStudyChanged += reciever.OnActiveStudyChanged;
	}

	/// <summary>
	/// Detaches the same three handlers; pass the same receiver that was subscribed.
	/// </summary>
	public void UnSubscribeStudyNotifications(IActiveStudyNotification reciever)
	{
		StudyOpened -= reciever.OnStudyOpened;
		StudyClosed -= reciever.OnStudyClosed;
		ActiveStudyChanged -= reciever.OnActiveStudyChanged;
	}

	/// <summary>
	/// Builds the key/value set for a study. SITECODE and PATIENTGROUP hold the same value. Dates
	/// use months, days and hours without leading zeros; for example, a time of 9:05:07 renders as
	/// "9:05:07". TICKET and USERID are added only when requested and the data source has an auth
	/// token.
	/// </summary>
	internal static Dictionary<string /*key*/ , string /*value*/> CreateStudyParameterDict(
		StudyDocumentViewModel studyDoc, bool requiresAuthTicket)
	{
		Dictionary<string, string> studyParams = new Dictionary<string, string>();
		studyParams["SITECODE"] = studyDoc.Model.DocumentData.Patient.PatientGroup;
		studyParams["PATIENTID"] = studyDoc.Model.DocumentData.Patient.ID;
		studyParams["LASTNAME"] = ((PersonName)studyDoc.Model.DocumentData.Patient).LastName;
		studyParams["FIRSTNAME"] = ((PersonName)studyDoc.Model.DocumentData.Patient).FirstName;

		studyParams["GENDER"] = studyDoc.Model.DocumentData.Patient.Gender.ToString();
		studyParams["DOB"] = studyDoc.Model.DocumentData.Patient.DateOfBirth.ToString("yyyy/M/d");

		studyParams["ACCESSIONNUMBER"] = studyDoc.Model.DocumentData.AccessionNumber;
		studyParams["STUDYUID"] = (string)studyDoc.Model.InstanceUID;
		studyParams["STUDYDATETIME"] = studyDoc.Model.DocumentData.StudyDate.ToString("yyyy/M/d H:mm:ss");
		studyParams["MODALITY"] = studyDoc.Model.DocumentData.Modality;
		studyParams["PATIENTGROUP"] = studyDoc.Model.DocumentData.Patient.PatientGroup;
		studyParams["FACILITY"] = studyDoc.Model.DocumentData.FacilityName;
		studyParams["REMOTEADDRESS"] = studyDoc.Model.DocumentData.Datasource.IPAddress;
		studyParams["REMOTEPORT"] = studyDoc.Model.DocumentData.Datasource.Port.ToString();

		if (requiresAuthTicket && studyDoc.Model.DocumentData.Datasource.AuthToken != null)
		{
			studyParams["TICKET"] =
				AuthenticationHelper.GetAuthenticationTicket(studyDoc.Model.DocumentData.Datasource.AuthToken).ToString(); 
			studyParams["USERID"] =
				studyDoc.Model.DocumentData.Datasource.AuthToken.UserInformation.UserID.ToString();
		}
		return studyParams;
	}

	/// <summary>
	/// Same keys, built from a study browser item. A null gender or birth time gives an empty
	/// string, while a null accession leaves ACCESSIONNUMBER out entirely. TICKET and USERID are
	/// always added here, read from the data source's auth token.
	/// </summary>
	internal static Dictionary<string /*key*/ , string /*value*/> CreateStudyParameterDict(
		PatientStudyItem patientStudyData)
	{
		Dictionary<string, string> studyParams = new Dictionary<string, string>();

		PatientStudyInfo data = patientStudyData.Data;

		studyParams["SITECODE"] = data.PatientGroup;
		studyParams["PATIENTID"] = data.PatientID;
		studyParams["LASTNAME"] = data.LastName;
		studyParams["FIRSTNAME"] = data.FirstName;

		// The following can be null!!
		if (data.Gender != null)
		{
			studyParams["GENDER"] = data.Gender;
		}
		else
		{
			studyParams["GENDER"] = "";
		}

		// The following can be null!!
		if (data.BirthTime != null)
		{
			studyParams["DOB"] = ((DateTime)(data.BirthTime)).ToString("yyyy/M/d");
		}
		else
		{
			studyParams["DOB"] = "";
		}

		// The following can be null!!
		if (data.Accession != null)
		{
			studyParams["ACCESSIONNUMBER"] = data.Accession;
		}

		studyParams["STUDYUID"] = data.StudyUID;
		studyParams["STUDYDATETIME"] = data.StudyDate.ToString("yyyy/M/d H:mm:ss");
		studyParams["MODALITY"] = data.Modality;
		studyParams["PATIENTGROUP"] = data.PatientGroup;
		studyParams["FACILITY"] = data.FacilityName;
		studyParams["REMOTEADDRESS"] = patientStudyData.DataSource.IPAddress;
		studyParams["REMOTEPORT"] = patientStudyData.DataSource.Port.ToString();

		studyParams["TICKET"] =
			AuthenticationHelper.GetAuthenticationTicket(patientStudyData.DataSource.AuthToken).ToString();
		studyParams["USERID"] = patientStudyData.DataSource.AuthToken.UserInformation.UserID.ToString();

		return studyParams;
	}
	#endregion

		#region IDispose

        /// <summary>
        /// StudyOpening and StudyClosing are cancelable. OpenStudies and
        /// OnWorkspaceStudyGroupClosing honor a Cancel set by any subscriber.
        /// </summary>
        public event ObjectCancelEventHandler<CancelEventArgs<StudyDocumentViewModel>> StudyClosing;
		public event EventHandler StudyClosed;
		public event EventHandler ActiveStudyChanged;
		public event ObjectCancelEventHandler<CancelEventArgs<StudyDocumentViewModel>> StudyOpening;
		public event EventHandler StudyOpened;

		/// <summary>
		/// Detaches from and disposes the monitors, disposes every workspace, then sets both fields
		/// to null, so the viewer can't be used after this call.
		/// </summary>
		public void Dispose()
		{
		    _displayMonitors.DisplayRegionChanged -= OnDisplayRegionChanged;
			_displayMonitors.Dispose();
			_displayMonitors = null;

			foreach (Workspace workspace in _workspaces)
			{
				workspace.StudyGroupClosed -= OnWorkspaceStudyGroupClosed;
				workspace.LightboxClosing -= OnWorkspaceLightboxClosing;
				
				workspace.Dispose();
			}
			_workspaces.Clear();
			_workspaces = null;
		}

		#endregion
    }
}
