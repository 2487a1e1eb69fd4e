/*
 * Chains three optional collaborators into a pipeline that runs from display set content
 * controllers to navigation. Content controllers added through the public methods are kept in a
 * plain list and forwarded to the document lifetime manager. The documents that manager reports
 * are mirrored into an observable list and forwarded to the assignment controller, and the
 * document maps the assignment controller reports are forwarded to the navigation controller. The
 * presentation group is passed on to the assignment controller. Any collaborator may be null, and
 * the forwarding steps check for that before calling it.
 */
using System;
using System.Collections.Generic;

using Meltavex.Common.ComponentModel;

using Meltavex.Applications.PacsViewer.DicomViewer;


namespace Meltavex.Pacs.HangingProtocol.Managers
{
    internal sealed class HangingProtocolPresentationManager : Model, IHangingProtocolPresentationManager
    {
        private DisplaySetPresentationGroupDefinitionViewModel _presentationGroup;

        /// <summary>
        /// A plain List, so adds and removes raise no notifications; DisplaySetContentControllers
        /// exposes it only as IEnumerable.
        /// </summary>
        private IList<IDisplaySetContentController> _displaySetContentControllers;

        /// <summary>
        /// Mirror of the lifetime manager's documents, exposed through DisplaySetDocuments and
        /// created on first access.
        /// </summary>
        private IObservableList<DisplaySetDocumentViewModel> _displaySetDocuments;

        private IDisplaySetDocumentLifetimeManager _displaySetDocumentLifetimeManager;
        
        private IDisplaySetDocumentAssignmentController _displaySetDocumentAssignmentController;
        
        /// <summary>
        /// Never subscribed to directly. It gets maps only through this class: from the assignment
        /// controller's collection events and from the seeding in
        /// InitializeDisplaySetDocumentPresentationController.
        /// </summary>
        private IDisplaySetDocumentNavigationController _displaySetDocumentPresentationController;


        /// <summary>
        /// Each argument may be null. Fields are assigned and initialized in this order, so each
        /// step sees only the collaborators set before it. Documents replayed from the lifetime
        /// manager reach the local list but not the assignment controller, whose field is still
        /// null. Maps replayed while initializing the assignment controller are not forwarded
        /// because the navigation controller is not set yet, so its own initialization seeds it
        /// from the current maps instead.
        /// </summary>
        public HangingProtocolPresentationManager(IDisplaySetDocumentLifetimeManager displaySetDocumentLifetimeManager,
                                                  IDisplaySetDocumentAssignmentController displaySetDocumentAssignmentController,
                                                  IDisplaySetDocumentNavigationController displaySetDocumentPresentationController)
        {
            if ((_displaySetDocumentLifetimeManager = displaySetDocumentLifetimeManager) != null)
            {
                InitializeDisplaySetDocumentLifetimeMananger(_displaySetDocumentLifetimeManager);
            }

            if ((_displaySetDocumentAssignmentController = displaySetDocumentAssignmentController) != null)
            {
                InitializeDisplaySetDocumentAssignmentController(_displaySetDocumentAssignmentController);
            }
            
            if ((_displaySetDocumentPresentationController = displaySetDocumentPresentationController) != null)
            {
                InitializeDisplaySetDocumentPresentationController(_displaySetDocumentPresentationController);
            }
        }

        /// <summary>
        /// Tear-down runs in pipeline order while the downstream collaborators are still assigned.
        /// Deinitializing the lifetime manager clears the assignment controller's documents, and
        /// deinitializing the assignment controller clears the navigation controller's maps, before
        /// each is disposed and nulled. The presentation group is reset after the assignment
        /// controller is gone, so that step only drops the local reference.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (_displaySetDocumentLifetimeManager != null)
                {
                    DeinitializeDisplaySetDocumentLifetimeManager(_displaySetDocumentLifetimeManager);

                    _displaySetDocumentLifetimeManager.Dispose();
                    _displaySetDocumentLifetimeManager = null;
                }

                if (_displaySetDocumentAssignmentController != null)
                {
                    DeinitializeDisplaySetDocumentAssignmentController(_displaySetDocumentAssignmentController);

                    _displaySetDocumentAssignmentController.Dispose();
                    _displaySetDocumentAssignmentController = null;
                }

                if (_displaySetDocumentPresentationController != null)
                {
                    DeinitializeDisplaySetDocumentPresentationController(_displaySetDocumentPresentationController);

                    _displaySetDocumentPresentationController.Dispose();
                    _displaySetDocumentPresentationController = null;
                }

                DisplaySetPresentationGroup = null;

                // Clears the local list directly, without telling the lifetime manager, which is
                // already disposed and set to null.
                if (_displaySetContentControllers != null)
                {
                    _displaySetContentControllers.Clear();
                    _displaySetContentControllers = null;
                }
            }

            base.Dispose(disposing);
        }


        /// <summary>
        /// Held here and passed to the assignment controller. A change first sets the assignment
        /// controller's group to null and then to the new value; assigning null leaves it null
        /// there.
        /// </summary>
        public DisplaySetPresentationGroupDefinitionViewModel DisplaySetPresentationGroup
        {
            get
            {
                return _presentationGroup;
            }

            set
            {
                if (value != _presentationGroup)
                {
                    if (_presentationGroup != null)
                    {
                        DeinitializeDisplaySetPresentationGroup(_presentationGroup);
                    }

                    // Assigns the field and tests it in one expression; only a non-null group is
                    // forwarded.
                    if ((_presentationGroup = value) != null)
                    {
                        InitializeDisplaySetPresentationGroup(_presentationGroup);
                    }
                }
            }
        }
        
        /// <summary>
        /// Returns the live list typed as IEnumerable; callers see later changes but receive no
        /// change events.
        /// </summary>
        public IEnumerable<IDisplaySetContentController> DisplaySetContentControllers
        {
            get
            {
                return InternalDisplaySetContentControllers;
            }
        }

        public IObservableEnumerable<DisplaySetDocumentViewModel> DisplaySetDocuments
        {
            get
            {
                return InternalDisplaySetDocuments;
            }
        }

        /// <summary>
        /// Created on first access; once Dispose sets the field to null, the next read creates an
        /// empty list.
        /// </summary>
        private IList<IDisplaySetContentController> InternalDisplaySetContentControllers
        {
            get
            {
                if (_displaySetContentControllers == null)
                {
                    _displaySetContentControllers = new List<IDisplaySetContentController>();
                }

                return _displaySetContentControllers;
            }
        }

        private IObservableList<DisplaySetDocumentViewModel> InternalDisplaySetDocuments
        {
            get
            {
                if (_displaySetDocuments == null)
                {
                    _displaySetDocuments = new ThreadSafeObservableCollection<DisplaySetDocumentViewModel>();
                }

                return _displaySetDocuments;
            }
        }


        /// <summary>
        /// Null is rejected here. The controller is appended to the local list and then, if a
        /// lifetime manager exists, handed to it as the next stage of the chain.
        /// </summary>
        public void AddDisplaySetContentController(IDisplaySetContentController contentController)
        {
            if (contentController == null)
            {
                throw new ArgumentNullException("contentController");
            }

            DisplaySetContentControllerAdded(contentController);
        }

        public void RemoveDisplaySetContentController(IDisplaySetContentController contentController)
        {
            if (contentController == null)
            {
                throw new ArgumentNullException("contentController");
            }

            DisplaySetContentControllerRemoved(contentController);
        }

        /// <summary>
        /// Unlike Add and Remove there is no argument to check; both the local list and the
        /// lifetime manager are cleared.
        /// </summary>
        public void ClearDisplaySetContentControllers()
        {
            AllDisplaySetContentControllersRemoved();
        }


        #region Event Handlers

        /// <summary>
        /// Removals are handled before additions, so a Replace event drops the old documents first.
        /// A Reset event carries no item lists, so only the clear-all path runs.
        /// </summary>
        private void OnDisplaySetDocumentLifetimeManagerDisplaySetsCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems != null)
            {
                foreach (DisplaySetDocumentViewModel displaySetDocument in e.OldItems)
                {
                    DisplaySetDocumentRemoved(displaySetDocument);
                }
            }

            if (e.NewItems != null)
            {
                foreach (DisplaySetDocumentViewModel displaySetDocument in e.NewItems)
                {
                    DisplaySetDocumentAdded(displaySetDocument);
                }
            }

            if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Reset)
            {
                AllDisplaySetDocumentsRemoved();
            }
        }

        /// <summary>
        /// Same order as the document handler; each map change goes straight to the navigation
        /// controller if one is set.
        /// </summary>
        private void OnDisplaySetDocumentAssignmentControllerDisplaySetDocumentMapsCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems != null)
            {
                foreach (DisplaySetDocumentMap displaySetDocumentMap in e.OldItems)
                {
                    DisplaySetDocumentMapRemoved(displaySetDocumentMap);
                }
            }

            if (e.NewItems != null)
            {
                foreach (DisplaySetDocumentMap displaySetDocumentMap in e.NewItems)
                {
                    DisplaySetDocumentMapAdded(displaySetDocumentMap);
                }
            }

            if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Reset)
            {
                AllDisplaySetDocumentMapsRemoved();
            }
        }

        #endregion


        #region Notification Methods

        /// <summary>
        /// The group reaches the assignment controller only if one exists; otherwise it stays only
        /// in the local field set by the property.
        /// </summary>
        private void InitializeDisplaySetPresentationGroup(DisplaySetPresentationGroupDefinitionViewModel dspgvm)
        {
            if (_displaySetDocumentAssignmentController != null)
            {
                _displaySetDocumentAssignmentController.DisplaySetPresentationGroup = dspgvm;
            }
        }

        private void DeinitializeDisplaySetPresentationGroup(DisplaySetPresentationGroupDefinitionViewModel dspgvm)
        {
            if (_displaySetDocumentAssignmentController != null)
            {
                _displaySetDocumentAssignmentController.DisplaySetPresentationGroup = null;
            }
        }

        /// <summary>
        /// Replays existing documents before subscribing, so each current document is added once
        /// and later ones arrive through the event.
        /// </summary>
        private void InitializeDisplaySetDocumentLifetimeMananger(IDisplaySetDocumentLifetimeManager lifetimeManager)
        {
            foreach (DisplaySetDocumentViewModel displaySetDocument in lifetimeManager.DisplaySetDocuments)
            {
                DisplaySetDocumentAdded(displaySetDocument);
            }

            lifetimeManager.DisplaySetDocuments.CollectionChanged += OnDisplaySetDocumentLifetimeManagerDisplaySetsCollectionChanged;
        }

        /// <summary>
        /// Clears the local document list and the assignment controller's documents as a whole, not
        /// item by item.
        /// </summary>
        private void DeinitializeDisplaySetDocumentLifetimeManager(IDisplaySetDocumentLifetimeManager lifetimeManager)
        {
            lifetimeManager.DisplaySetDocuments.CollectionChanged -= OnDisplaySetDocumentLifetimeManagerDisplaySetsCollectionChanged;

            AllDisplaySetDocumentsRemoved();
        }

        private void InitializeDisplaySetDocumentAssignmentController(IDisplaySetDocumentAssignmentController assignmentController)
        {
            foreach (DisplaySetDocumentMap displaySetDocumentMap in assignmentController.DisplaySetDocumentMaps)
            {
                DisplaySetDocumentMapAdded(displaySetDocumentMap);
            }

            assignmentController.DisplaySetDocumentMaps.CollectionChanged += OnDisplaySetDocumentAssignmentControllerDisplaySetDocumentMapsCollectionChanged;
        }

        private void DeinitializeDisplaySetDocumentAssignmentController(IDisplaySetDocumentAssignmentController assignmentController)
        {
            assignmentController.DisplaySetDocumentMaps.CollectionChanged -= OnDisplaySetDocumentAssignmentControllerDisplaySetDocumentMapsCollectionChanged;

            AllDisplaySetDocumentMapsRemoved();
        }

        /// <summary>
        /// The presentationController argument receives every map the assignment controller already
        /// holds, because maps replayed earlier in the constructor could not reach it.
        /// </summary>
        private void InitializeDisplaySetDocumentPresentationController(IDisplaySetDocumentNavigationController presentationController)
        {
            if (_displaySetDocumentAssignmentController != null)
            {
                foreach (DisplaySetDocumentMap displaySetDocumentMap in _displaySetDocumentAssignmentController.DisplaySetDocumentMaps)
                {
                    presentationController.AddDisplaySetDocumentMap(displaySetDocumentMap);
                }
            }
        }

        /// <summary>
        /// Empties the navigation controller's maps; Dispose calls this before calling that
        /// controller's Dispose.
        /// </summary>
        private void DeinitializeDisplaySetDocumentPresentationController(IDisplaySetDocumentNavigationController presentationController)
        {
            presentationController.ClearDisplaySetDocumentMaps();
        }

        /// <summary>
        /// Local list first, then the lifetime manager; removal and clearing below follow the same
        /// order.
        /// </summary>
        private void DisplaySetContentControllerAdded(IDisplaySetContentController contentController)
        {
            InternalDisplaySetContentControllers.Add(contentController);

            if (_displaySetDocumentLifetimeManager != null)
            {
                _displaySetDocumentLifetimeManager.AddDisplaySetContentController(contentController);
            }
        }

        private void DisplaySetContentControllerRemoved(IDisplaySetContentController contentController)
        {
            InternalDisplaySetContentControllers.Remove(contentController);

            if (_displaySetDocumentLifetimeManager != null)
            {
                _displaySetDocumentLifetimeManager.RemoveDisplaySetContentController(contentController);
            }
        }

        private void AllDisplaySetContentControllersRemoved()
        {
            InternalDisplaySetContentControllers.Clear();

            if (_displaySetDocumentLifetimeManager != null)
            {
                _displaySetDocumentLifetimeManager.ClearDisplaySetContentControllers();
            }            
        }

        /// <summary>
        /// Local observable list first, then the assignment controller; removal and clearing below
        /// follow the same order.
        /// </summary>
        private void DisplaySetDocumentAdded(DisplaySetDocumentViewModel dsdvm)
        {
            InternalDisplaySetDocuments.Add(dsdvm);
                    
            if (_displaySetDocumentAssignmentController != null)
            {
                _displaySetDocumentAssignmentController.AddDisplaySetDocument(dsdvm);
            }
        }

        private void DisplaySetDocumentRemoved(DisplaySetDocumentViewModel dsdvm)
        {
            InternalDisplaySetDocuments.Remove(dsdvm);
                    
            if (_displaySetDocumentAssignmentController != null)
            {
                _displaySetDocumentAssignmentController.RemoveDisplaySetDocument(dsdvm);
            }
        }

        private void AllDisplaySetDocumentsRemoved()
        {
            InternalDisplaySetDocuments.Clear();
                    
            if (_displaySetDocumentAssignmentController != null)
            {
                _displaySetDocumentAssignmentController.ClearDisplaySetDocuments();
            }
        }

        /// <summary>
        /// Maps move only one stage further, to the navigation controller; this manager does not
        /// store them.
        /// </summary>
        private void DisplaySetDocumentMapAdded(DisplaySetDocumentMap dsdm)
        {
            if (_displaySetDocumentPresentationController != null)
            {
                _displaySetDocumentPresentationController.AddDisplaySetDocumentMap(dsdm);
            }
        }

        private void DisplaySetDocumentMapRemoved(DisplaySetDocumentMap dsdm)
        {
            if (_displaySetDocumentPresentationController != null)
            {
                _displaySetDocumentPresentationController.RemoveDisplaySetDocumentMap(dsdm);
            }
        }

        private void AllDisplaySetDocumentMapsRemoved()
        {
            if (_displaySetDocumentPresentationController != null)
            {
                _displaySetDocumentPresentationController.ClearDisplaySetDocumentMaps();
            }
        }

        #endregion
    }
}
