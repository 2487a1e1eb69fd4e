/*
 * Connects five collaborators around a loaded study: an image set controller manager, two display
 * set controller managers (one general, one series-based) and two assignment controllers. The
 * constructor replays each manager's existing controllers and then subscribes to its collection
 * changes, so later additions, removals and resets reach the assignment controllers and the series
 * manager. Display set controllers from both managers are merged into one observable list, which
 * is exposed read-only. Setting Study registers it, plus up to NumberOfPriorsToReference earlier
 * related studies, with the study assignment controller. Disposal unhooks, clears and disposes
 * every collaborator.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using Meltavex.Applications.PacsViewer.DicomViewer;
using Meltavex.Common.ComponentModel;
using Meltavex.Pacs.Documents;
using Meltavex.Pacs.Documents.Models;
using Meltavex.Pacs.ViewerDicomImaging;
using Meltavex.Pacs.PacsViewer;
using Meltavex.PACS.Services;
using Meltavex.Libraries.Viewer.Extensions;

namespace Meltavex.Pacs.HangingProtocol.Managers
{
    /// <summary>
    /// Provides the container logic to manage and create <see cref="IDisplaySetContentController"/> based on the
    /// loaded objects.
    /// </summary>
    internal sealed class HangingProtocolContentControlManager : Model, IHangingProtocolContentControlManager
    {
        #region Private Fields

        /// <summary>
        /// Primary study. Related prior studies built for it are held only inside the study
        /// assignment controller.
        /// </summary>
        private StudyDocumentViewModel _study;
        /// <summary>
        /// Defaults to 0, which makes GetRelatedStudies return an empty list until a positive value
        /// is set.
        /// </summary>
        private uint _numberOfPriorsToReference;
        private DisplaySetPresentationGroupDefinitionViewModel _displaySetPresentationGroup;
        private IObservableEnumerable<ImageSetDefinitionViewModel> _imageSetsSequence;
        /// <summary>
        /// Merged list of display set controllers from both display set managers. It is created
        /// lazily by InternalDisplaySetContentControllers and is never read directly.
        /// </summary>
        private IObservableList<IDisplaySetContentController> _displaySetContentControllers;

        private IImageSetContentControllerLifetimeManager _imageSetContentControllerLifetimeManager;
        private IDisplaySetContentControllerLifetimeManager _displaySetContentControllerLifetimeManager;
        private ISeriesDisplaySetContentControllerLifetimeManager _seriesDisplaySetContentControllerLifetimeManager;
        private IImageSetAssignmentController _imageSetAssignmentController;
        private IStudyAssignmentController _studyAssignmentController;

        #endregion

        #region Public Constructors

        /// <summary>
        /// Creates a new instance of the <see cref="HangingProtocolContentControlManager"/>.
        /// </summary>
        /// <param name="imageSetContentControllerLifetimeManager">Controller that will manage the lifetimes of all
        /// the created <see cref="IImageSetContentController"/> objects.</param>
        /// <param name="displaySetContentControllerLifetimeManager">Controller that will manage the lifetimes of all
        /// the created <see cref="IDisplaySetContentController"/> objects.</param>
        /// <param name="seriesDisplaySetContentControllerLifetimeManager">Controller that will manage the lifetimes of
        /// all the created <see cref="IDisplaySetContentController"/> objects.</param>
        /// <param name="imageSetAssignmentController">Controller that will be notified about image set /
        /// display set pairings as they are determined.</param>
        /// <param name="studyAssignmentController">Controller that will be notified about study / image set pairings
        /// as they are determined.</param>
        public HangingProtocolContentControlManager(IImageSetContentControllerLifetimeManager imageSetContentControllerLifetimeManager,
                                                    IDisplaySetContentControllerLifetimeManager displaySetContentControllerLifetimeManager,
                                                    ISeriesDisplaySetContentControllerLifetimeManager seriesDisplaySetContentControllerLifetimeManager,
                                                    IImageSetAssignmentController imageSetAssignmentController,
                                                    IStudyAssignmentController studyAssignmentController)
        {
            // Initialize Managers
            if ((_imageSetContentControllerLifetimeManager = imageSetContentControllerLifetimeManager) != null)
            {
                // The image set manager is wired first. Both assignment fields are still null
                // here, so no controller is forwarded to them yet; their own initializers replay
                // the collected controllers below.
                InitializeImageSetContentControllerLifetimeManager(_imageSetContentControllerLifetimeManager);
            }
            if ((_displaySetContentControllerLifetimeManager = displaySetContentControllerLifetimeManager) != null)
            {
                // Its existing display set controllers go into the merged list, ready for the
                // image set assignment controller to pick up later.
                InitializeDisplaySetContentControllerLifetimeManager(_displaySetContentControllerLifetimeManager);
            }
            if ((_seriesDisplaySetContentControllerLifetimeManager = seriesDisplaySetContentControllerLifetimeManager) != null)
            {
                InitializeSeriesDisplaySetContentControllerLifetimeManager(_seriesDisplaySetContentControllerLifetimeManager);
            }
            if ((_imageSetAssignmentController = imageSetAssignmentController) != null)
            {
                // Assigned after all three managers, so it can be filled with every image set
                // controller and every merged display set controller gathered so far.
                InitializeImageSetAssignmentController(_imageSetAssignmentController);
            }
            if ((_studyAssignmentController = studyAssignmentController) != null)
            {
                // Receives the image set controllers gathered so far. Studies reach it only when
                // Study is set.
                InitializeStudyAssignmentController(_studyAssignmentController);
            }
        }

        #endregion // Public Constructors

        #region Model Overrides

        /// <summary>
        /// Releases any resources held by the <b>HangingProtocolContentControlManager</b> object.
        /// </summary>
        /// <remarks>
        /// This method is the implementation of a virtual method defined by <see cref="Meltavex.Common.ComponentModel.Model"/>,
        /// which defines the base class for all "model" classes in PACS 8.3.  This is where it is that any model should
        /// release any handles to resources or references to other objects such that their memory can be released.
        /// </remarks>
        /// <param name="disposing">A boolean indicating if the call was made from the <see cref="IDisposable"/> interface
        /// or the finalizer.</param>
        protected override void Dispose(bool disposing)
        {
            // Only the managed path touches collaborators. From a finalizer they may already be
            // gone.
            if (disposing)
            {
                // The image set manager goes first so that its final clear still reaches the
                // series manager and both assignment controllers, which are all non-null at this
                // point.
                if (_imageSetContentControllerLifetimeManager != null)
                {
                    DeinitializeImageSetContentControllerLifetimeManager(_imageSetContentControllerLifetimeManager);
                    _imageSetContentControllerLifetimeManager.Dispose();
                    _imageSetContentControllerLifetimeManager = null;
                }

                // The series manager still exists at this point, so only the controllers it does
                // not own are dropped from the merged list. For example, with A and B from this
                // manager and S from the series manager, A and B are removed and S stays.
                if (_displaySetContentControllerLifetimeManager != null)
                {
                    DeinitializeDisplaySetContentControllerLifetimeManager(_displaySetContentControllerLifetimeManager);
                    _displaySetContentControllerLifetimeManager.Dispose();
                    _displaySetContentControllerLifetimeManager = null;
                }

                // The general display set manager is already null here, so this deinitialization
                // clears the merged list completely, including S from the example above.
                if (_seriesDisplaySetContentControllerLifetimeManager != null)
                {
                    DeinitializeSeriesDisplaySetContentControllerLifetimeManager(_seriesDisplaySetContentControllerLifetimeManager);
                    _seriesDisplaySetContentControllerLifetimeManager.Dispose();
                    _seriesDisplaySetContentControllerLifetimeManager = null;
                }

                if (_imageSetAssignmentController != null)
                {
                    DeinitializeImageSetAssignmentController(_imageSetAssignmentController);
                    _imageSetAssignmentController.Dispose();
                    _imageSetAssignmentController = null;
                }

                if (_studyAssignmentController != null)
                {
                    DeinitializeStudyAssignmentController(_studyAssignmentController);
                    _studyAssignmentController.Dispose();
                    _studyAssignmentController = null;
                }

                // The study assignment controller is already null at this point, so
                // DeinitializeStudy makes no calls and only the field is cleared.
                Study = null;
                // The display set manager is already null, so only the field is cleared.
                DisplaySetPresentationGroup = null;
                ImageSetsSequence = null;
            }

            base.Dispose(disposing);
        }

        #endregion // Model Overrides

        #region IHangingProtocolContentModelManager Implementation

        /// <summary>
        /// Gets or sets the <see cref="StudyDocumentViewModel"/> to be used when managing this collection. 
        /// </summary>
        public StudyDocumentViewModel Study
        {
            get
            {
                return _study;
            }
            set
            {
                // Reassigning the same instance does nothing, so related studies are not reloaded.
                if (value != _study)
                {
                    if (_study != null)
                    {
                        // The old study is torn down first, disposing its related studies before
                        // any new priors are looked up.
                        DeinitializeStudy(_study);
                    }

                    // Assigning null only tears down the old study.
                    if ((_study = value) != null)
                    {
                        InitializeStudy(_study);
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets the number of prior studies to consider when forming display set pairings.  If 0, no prior
        /// studies will be used.
        /// </summary>
        public uint NumberOfPriorsToReference
        {
            get
            {
                return _numberOfPriorsToReference;
            }
            set
            {
                // Related studies are looked up again for the current study, and only those not
                // already held by the assignment controller are added. Lowering the value removes
                // nothing that was already added.
                if (value != _numberOfPriorsToReference)
                {
                    _numberOfPriorsToReference = value;

                    if (Study != null)
                    {
                        foreach (StudyDocumentViewModel relatedStudy in GetRelatedStudies(Study))
                        {
                            if (!_studyAssignmentController.Studies.Contains(relatedStudy))
                            {
                                _studyAssignmentController.AddStudy(relatedStudy);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Provides a read-only collection of all <see cref="IDisplaySetContentController"/> objects.
        /// </summary>
        public IObservableEnumerable<IDisplaySetContentController> DisplaySetContentControllers
        {
            // Returns the merged list itself, typed as the read-only interface.
            get { return InternalDisplaySetContentControllers; }
        }

        /// <summary>
        /// Gets or sets the <see cref="DisplaySetPresentationGroupDefinition"/> to be used when managing this collection.
        /// </summary>
        public DisplaySetPresentationGroupDefinitionViewModel DisplaySetPresentationGroup
        {
            get
            {
                return _displaySetPresentationGroup;
            }
            set
            {
                // The new group is pushed to the general display set manager. When that manager is
                // absent, the value is only stored.
                if (value != _displaySetPresentationGroup)
                {
                    _displaySetPresentationGroup = value;
                    
                    if (_displaySetContentControllerLifetimeManager != null)
                    {
                        _displaySetContentControllerLifetimeManager.DisplaySetPresentationGroup = _displaySetPresentationGroup;
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets the collection of <see cref="InstanceSetReferenceDefinition"/> objects to be used
        /// when managing this collection.
        /// </summary>
        public IObservableEnumerable<ImageSetDefinitionViewModel> ImageSetsSequence
        {
            get
            {
                return _imageSetsSequence;
            }
            set
            {
                // The new sequence is pushed to the image set manager. When that manager is
                // absent, the value is only stored.
                if (value != _imageSetsSequence)
                {
                    _imageSetsSequence = value;

                    if (_imageSetContentControllerLifetimeManager != null)
                    {
                        _imageSetContentControllerLifetimeManager.ImageSetsSequence = _imageSetsSequence;
                    }
                }
            }
        }

        /// <summary>
        /// Gets a list of documents that are in use for the current content model manager
        /// </summary>
        public IEnumerable<DicomFileDocument> DicomFiles
        {
            get
            {
                // Stays null when there is no image set manager, so the getter returns null
                // instead of an empty sequence.
                List<DicomFileDocument> objects = null;

                if (_imageSetContentControllerLifetimeManager != null)
                {
                    objects = new List<DicomFileDocument>();

                    foreach (IImageSetContentController controller in _imageSetContentControllerLifetimeManager.ImageSetContentControllers)
                    {
                        // Each controller's DicomFiles collection is copied with ToList while it
                        // is locked, so the snapshot is taken under the lock.
                        AcquireLock(controller.DicomFiles);
                        objects.AddRange(controller.DicomFiles.ToList());
                        ReleaseLock(controller.DicomFiles);
                    }
                }
                // Distinct removes documents that appear in more than one image set controller.
                return objects != null ? objects.Distinct() : null;
            }
        }

        #endregion // IHangingProtocolContentModelManager Implementation

        #region Private Properties

        /// <summary>
        /// Provides a read-only collection of all <see cref="IDisplaySetContentController"/> objects.
        /// </summary>
        private IObservableList<IDisplaySetContentController> InternalDisplaySetContentControllers
        {
            get
            {
                // Created on first use, because the constructor may add display set controllers
                // before anything else reads the list.
                if (_displaySetContentControllers == null)
                {
                    _displaySetContentControllers = new ThreadSafeObservableCollection<IDisplaySetContentController>();
                }
                return _displaySetContentControllers;
            }
        }

        #endregion // Private Properties

        #region Private Event Handling

        /// <summary>
        /// Old items are handled before new ones, so a Replace removes the outgoing controller
        /// before the incoming one is added.
        /// </summary>
        private void OnImageSetContentControllerLifetimeManagerImageSetContenControllersCollectionChanged(Object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems != null)
            {
                foreach (IImageSetContentController controller in e.OldItems)
                {
                    ImageSetContentControllerRemoved(controller);
                }
            }

            if (e.NewItems != null)
            {
                foreach (IImageSetContentController controller in e.NewItems)
                {
                    ImageSetContentControllerAdded(controller);
                }
            }

            // A Reset event normally carries neither old nor new items, so a full clear is sent to
            // every listener here.
            if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                AllImageSetContentControllersRemoved();
            }
        }
        
        private void OnDisplaySetContentControllerLifetimeManagerDisplaySetContentControllersCollectionChanged(Object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems != null)
            {
                foreach (IDisplaySetContentController controller in e.OldItems)
                {
                    DisplaySetContentControllerRemoved(controller);
                }
            }

            if (e.NewItems != null)
            {
                foreach (IDisplaySetContentController controller in e.NewItems)
                {
                    DisplaySetContentControllerAdded(controller);
                }
            }

            if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                AllDisplaySetContentControllersRemoved();
            }
        }

        /// <summary>
        /// Identical to the general handler except on Reset, which clears only the series-owned
        /// controllers and keeps those the general manager still lists.
        /// </summary>
        private void OnSeriesDisplaySetContentControllerLifetimeManagerDisplaySetContentControllersCollectionChanged(Object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems != null)
            {
                foreach (IDisplaySetContentController controller in e.OldItems)
                {
                    DisplaySetContentControllerRemoved(controller);
                }
            }

            if (e.NewItems != null)
            {
                foreach (IDisplaySetContentController controller in e.NewItems)
                {
                    DisplaySetContentControllerAdded(controller);
                }
            }

            if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                AllSeriesDisplaySetContentControllersRemoved();
            }
        }

        #endregion // Private Event Handling

        #region Private Methods

        /// <summary>
        /// With no study assignment controller, GetRelatedStudies is never called, so no related
        /// study is loaded.
        /// </summary>
        private void InitializeStudy(StudyDocumentViewModel study)
        {
            if (_studyAssignmentController != null)
            {
                // The primary study is added before its priors, which come newest first.
                _studyAssignmentController.AddStudy(study);

                foreach (StudyDocumentViewModel relatedStudy in GetRelatedStudies(study))
                {
                    _studyAssignmentController.AddStudy(relatedStudy);
                }
            }
        }

        private void DeinitializeStudy(StudyDocumentViewModel study)
        {
            if (_studyAssignmentController != null)
            {
                // The primary study is removed before the snapshot, so it is left out of disposal;
                // only the related studies built by GetRelatedStudies are disposed.
                _studyAssignmentController.RemoveStudy(study);

                // The snapshot is taken before ClearStudies, which would otherwise empty the
                // collection being enumerated.
                List<StudyDocumentViewModel> removedStudies = _studyAssignmentController.Studies.ToList();
                _studyAssignmentController.ClearStudies();

                foreach (StudyDocumentViewModel removedStudy in removedStudies)
                {
                    removedStudy.Dispose();
                }
            }
        }

        private void InitializeImageSetContentControllerLifetimeManager(IImageSetContentControllerLifetimeManager lifetimeManager)
        {
            // Existing controllers are replayed before subscribing, so controllers already present
            // are not missed.
            foreach(IImageSetContentController controller in lifetimeManager.ImageSetContentControllers)
            {
                ImageSetContentControllerAdded(controller);
            }
            lifetimeManager.ImageSetContentControllers.CollectionChanged += OnImageSetContentControllerLifetimeManagerImageSetContenControllersCollectionChanged;
        }

        private void DeinitializeImageSetContentControllerLifetimeManager(IImageSetContentControllerLifetimeManager lifetimeManager)
        {
            // Unsubscribing first keeps late events from arriving after the clear.
            lifetimeManager.ImageSetContentControllers.CollectionChanged -= OnImageSetContentControllerLifetimeManagerImageSetContenControllersCollectionChanged;
            // Propagates the clear to the series manager and both assignment controllers.
            AllImageSetContentControllersRemoved();
        }

        private void InitializeDisplaySetContentControllerLifetimeManager(IDisplaySetContentControllerLifetimeManager lifetimeManager)
        {
            foreach(IDisplaySetContentController controller in lifetimeManager.DisplaySetContentControllers)
            {
                DisplaySetContentControllerAdded(controller);
            }
            lifetimeManager.DisplaySetContentControllers.CollectionChanged += OnDisplaySetContentControllerLifetimeManagerDisplaySetContentControllersCollectionChanged;
        }

        private void DeinitializeDisplaySetContentControllerLifetimeManager(IDisplaySetContentControllerLifetimeManager lifetimeManager)
        {
            lifetimeManager.DisplaySetContentControllers.CollectionChanged -= OnDisplaySetContentControllerLifetimeManagerDisplaySetContentControllersCollectionChanged;
            // Drops only the controllers that the series manager does not own, or everything when
            // there is no series manager.
            AllDisplaySetContentControllersRemoved();
        }

        private void InitializeSeriesDisplaySetContentControllerLifetimeManager(ISeriesDisplaySetContentControllerLifetimeManager lifetimeManager)
        {
            foreach(IDisplaySetContentController controller in lifetimeManager.DisplaySetContentControllers)
            {
                DisplaySetContentControllerAdded(controller);
            }
            // Series display set controllers share the merged list with the general manager's
            // controllers.
            lifetimeManager.DisplaySetContentControllers.CollectionChanged += OnSeriesDisplaySetContentControllerLifetimeManagerDisplaySetContentControllersCollectionChanged;
        }

        private void DeinitializeSeriesDisplaySetContentControllerLifetimeManager(ISeriesDisplaySetContentControllerLifetimeManager lifetimeManager)
        {
            lifetimeManager.DisplaySetContentControllers.CollectionChanged -= OnSeriesDisplaySetContentControllerLifetimeManagerDisplaySetContentControllersCollectionChanged;
            // Drops only the controllers that the general manager does not list, or everything
            // when there is no general manager.
            AllSeriesDisplaySetContentControllersRemoved();
        }

        private void InitializeImageSetAssignmentController(IImageSetAssignmentController assignmentController)
        {
            if (_imageSetContentControllerLifetimeManager != null)
            {
                foreach(IImageSetContentController controller in _imageSetContentControllerLifetimeManager.ImageSetContentControllers)
                {
                    assignmentController.AddImageSetContentController(controller);
                }
            }

            // Reading the property creates the merged list if it is still empty.
            foreach(IDisplaySetContentController controller in InternalDisplaySetContentControllers)
            {
                assignmentController.AddDisplaySetContentController(controller);
            }
        }

        private void DeinitializeImageSetAssignmentController(IImageSetAssignmentController assignmentController)
        {
            // Both lists are cleared, leaving the controller empty before it is disposed.
            assignmentController.ClearDisplaySetContentControllers();
            assignmentController.ClearImageSetContentControllers();
        }
        
        private void InitializeStudyAssignmentController(IStudyAssignmentController assignmentController)
        {
            if (_imageSetContentControllerLifetimeManager != null)
            {
                foreach (IImageSetContentController controller in _imageSetContentControllerLifetimeManager.ImageSetContentControllers)
                {
                    assignmentController.AddImageSetContentController(controller);
                }
            }
        }

        private void DeinitializeStudyAssignmentController(IStudyAssignmentController assignmentController)
        {
            // Studies are cleared as well, so no study stays registered once the controller is
            // disposed.
            assignmentController.ClearImageSetContentControllers();
            assignmentController.ClearStudies();
        }

        private IEnumerable<StudyDocumentViewModel> GetRelatedStudies(StudyDocumentViewModel sdvm)
        {
            IList<StudyDocumentViewModel> relatedStudies = new List<StudyDocumentViewModel>();
            // A quota of 0 skips all loading and returns an empty list.
            if (NumberOfPriorsToReference > 0)
            {
                // A patient/study model is built from the current document. It needs a datasource
                // and the application's cache datasource before related studies can be loaded.
                StudyPatientModel thisStudy = sdvm.Model.DocumentData.ToPatientStudyInfo().ToStudyPatientModel();
                thisStudy.Datasource = sdvm.Model.DocumentData.Datasource;
                thisStudy.CacheDatasource = Meltavex.Pacs.PacsViewer.App.Instance.DataSources.CacheDataSource;
                
                try
                {
                    thisStudy.LoadExtendedStudyInfo();
                    thisStudy.LoadRelatedStudies();
                }
                catch
                {
                }
                // Newest first and never later than the current study, so the nearest earlier
                // studies fill the quota. A related study with the same date as the current study
                // also passes the filter.
                foreach (StudyPatientModel relatedStudy in thisStudy.RelatedStudies.OrderByDescending(o => o.StudyDate).Where(o => o.StudyDate <= sdvm.Model.DocumentData.StudyDate))
                {
                    relatedStudy.LoadExtendedStudyInfo();
                    // The primary study is linked before the relationship flags below are tested.
                    relatedStudy.PrimaryStudyRelationship.PrimaryStudy = thisStudy;
                    // A candidate is kept only if it shares the patient, the scheduled procedure
                    // step or the accession, as GetRelatedStudyCount counts priors. Other related
                    // studies are skipped and do not count toward the quota.
                    if ((relatedStudy.PrimaryStudyRelationship.Relationship & (StudyRelationship.OtherStudyForSPS | StudyRelationship.SamePatient)) != 0 ||
                        (relatedStudy.PrimaryStudyRelationship.Relationship & (StudyRelationship.SpsFromSameAccession | StudyRelationship.OtherStudyForSPS)) != 0)
                    {
                        // Each kept prior becomes a new StudyDocumentViewModel on the primary
                        // study's datasource. These are the instances that DeinitializeStudy
                        // disposes later.
                        relatedStudies.Add(new StudyDocumentViewModel(thisStudy.Datasource, relatedStudy.ToPatientStudyInfo()));
                    }


                    // Count only grows on an add, so skipped candidates never trigger the break.
                    // Example: with a quota of 2 and qualifying candidates dated 2019, 2017 and
                    // 2015, the loop stops after adding 2019 and 2017.
                    if (relatedStudies.Count == NumberOfPriorsToReference)
                    {
                        break;
                    }
                }
            }
            return relatedStudies;
        }

        /// <summary>
        /// Forwarded to every present listener in this order; ImageSetContentControllerRemoved
        /// unwinds in the reverse order.
        /// </summary>
        private void ImageSetContentControllerAdded(IImageSetContentController contentController)
        {
            if (_studyAssignmentController != null)
            {
                _studyAssignmentController.AddImageSetContentController(contentController);
            }

            if (_imageSetAssignmentController != null)
            {
                _imageSetAssignmentController.AddImageSetContentController(contentController);
            }

            if (_seriesDisplaySetContentControllerLifetimeManager != null)
            {
                // Lets the series manager build series display set controllers for this image set,
                // which then come back through its collection event.
                _seriesDisplaySetContentControllerLifetimeManager.AddImageSetContentController(contentController);
            }
        }

        private void ImageSetContentControllerRemoved(IImageSetContentController contentController)
        {
            // The series manager is told first, so its series display set controllers are gone
            // before the assignment controllers drop the image set.
            if (_seriesDisplaySetContentControllerLifetimeManager != null)
            {
                _seriesDisplaySetContentControllerLifetimeManager.RemoveImageSetContentController(contentController);
            }

            if (_imageSetAssignmentController != null)
            {
                _imageSetAssignmentController.RemoveImageSetContentController(contentController);
            }

            if (_studyAssignmentController != null)
            {
                _studyAssignmentController.RemoveImageSetContentController(contentController);
            }
        }

        private void AllImageSetContentControllersRemoved()
        {
            // Same reverse order as a single removal.
            if (_seriesDisplaySetContentControllerLifetimeManager != null)
            {
                _seriesDisplaySetContentControllerLifetimeManager.ClearImageSetContentControllers();
            }

            if (_imageSetAssignmentController != null)
            {
                _imageSetAssignmentController.ClearImageSetContentControllers();
            }

            if (_studyAssignmentController != null)
            {
                _studyAssignmentController.ClearImageSetContentControllers();
            }
        }

        private void DisplaySetContentControllerAdded(IDisplaySetContentController contentController)
        {
            if (_imageSetAssignmentController != null)
            {
                // The assignment controller sees the display set controller before it appears in
                // the public merged list.
                _imageSetAssignmentController.AddDisplaySetContentController(contentController);
            }

            InternalDisplaySetContentControllers.Add(contentController);
        }

        private void DisplaySetContentControllerRemoved(IDisplaySetContentController contentController)
        {
            if (_imageSetAssignmentController != null)
            {
                _imageSetAssignmentController.RemoveDisplaySetContentController(contentController);
            }

            // Removing a controller that is not in the list leaves the list unchanged.
            InternalDisplaySetContentControllers.Remove(contentController);
        }

        private void AllDisplaySetContentControllersRemoved()
        {
            // With no series manager, every merged controller came from the general manager, so a
            // full clear is correct.
            if (_seriesDisplaySetContentControllerLifetimeManager == null)
            {
                if (_imageSetAssignmentController != null)
                {
                    _imageSetAssignmentController.ClearDisplaySetContentControllers();
                }

                InternalDisplaySetContentControllers.Clear();
            }
            else
            {
                // ToList takes a snapshot of the Except result, because removals would otherwise
                // change the list while it is being enumerated.
                foreach (IDisplaySetContentController controller in InternalDisplaySetContentControllers.Except(_seriesDisplaySetContentControllerLifetimeManager.DisplaySetContentControllers).ToList())
                {
                    if (_imageSetAssignmentController != null)
                    {
                        _imageSetAssignmentController.RemoveDisplaySetContentController(controller);
                    }

                    InternalDisplaySetContentControllers.Remove(controller);
                }
            }
        }

        private void AllSeriesDisplaySetContentControllersRemoved()
        {
            // With no general manager, every merged controller came from the series manager, so a
            // full clear is correct.
            if (_displaySetContentControllerLifetimeManager == null)
            {
                if (_imageSetAssignmentController != null)
                {
                    _imageSetAssignmentController.ClearDisplaySetContentControllers();
                }

                InternalDisplaySetContentControllers.Clear();
            }
            else
            {
                // Controllers that the general manager still lists survive. Only the series-owned
                // ones are removed from the assignment controller and from the merged list.
                foreach (IDisplaySetContentController controller in InternalDisplaySetContentControllers.Except(_displaySetContentControllerLifetimeManager.DisplaySetContentControllers).ToList())
                {
                    if (_imageSetAssignmentController != null)
                    {
                        _imageSetAssignmentController.RemoveDisplaySetContentController(controller);
                    }

                    InternalDisplaySetContentControllers.Remove(controller);
                }
            }
        }

        #endregion // Private Methods
    }
}
