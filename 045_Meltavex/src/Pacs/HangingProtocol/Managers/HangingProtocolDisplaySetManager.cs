/*
 * Merges display set content controllers from two lifetime managers into one observable list, and
 * routes image set content controllers to an assignment controller and to the series lifetime
 * manager. The constructor subscribes to both lifetime managers' collections. Changes from the
 * display set lifetime manager go to the assignment controller and to the merged list, while
 * changes from the series lifetime manager go only to the merged list. Assigning
 * ImageSetContentControllers replays its current items and then tracks its changes, passing each
 * add, remove and reset to both the assignment controller and the series lifetime manager. The
 * presentation group is held by the display set lifetime manager, and this class only forwards it.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using Meltavex.Common.ComponentModel;


namespace Meltavex.Pacs.HangingProtocol.Managers
{
    internal sealed class HangingProtocolDisplaySetManager : Model, IHangingProtocolDisplaySetManager
    {
        /// <summary>
        /// Merged list behind DisplaySetContentControllers. InternalDisplaySetContentControllers
        /// creates it on first use and Dispose sets it back to null, so code should read it through
        /// that property rather than this field.
        /// </summary>
        private IObservableList<IDisplaySetContentController> _displaySetContentControllers;

        /// <summary>
        /// Source last assigned through ImageSetContentControllers; while it is non-null, this
        /// manager is subscribed to its CollectionChanged event.
        /// </summary>
        private IObservableEnumerable<IImageSetContentController> _imageSetContentControllers;

        /// <summary>
        /// Receives every image set content controller, but of the display set content controllers
        /// only those from the display set lifetime manager, not the series ones.
        /// </summary>
        private IImageSetAssignmentController _displaySetImageSetAssignmentController;

        private IDisplaySetContentControllerLifetimeManager _displaySetContentControllerLifetimeController;

        private ISeriesDisplaySetContentControllerLifetimeManager _seriesDisplaySetContentControllerLifetimeController;


        /// <summary>
        /// All three collaborators are required. Only collection changes raised after the two
        /// subscriptions below are mirrored; controllers already present in either lifetime
        /// collection are not copied into the merged list here.
        /// </summary>
        public HangingProtocolDisplaySetManager(IDisplaySetContentControllerLifetimeManager displaySetContentControllerLifetimeController, ISeriesDisplaySetContentControllerLifetimeManager seriesDisplaySetContentControllerLifetimeController,
                                         IImageSetAssignmentController displaySetImageSetAssignmentController)
        {
            if (displaySetContentControllerLifetimeController == null)
            {
                throw new ArgumentNullException("displaySetContentControllerLifetimeController");
            }

            if (seriesDisplaySetContentControllerLifetimeController == null)
            {
                throw new ArgumentNullException("seriesDisplaySetContentControllerLifetimeController");
            }

            if (displaySetImageSetAssignmentController == null)
            {
                throw new ArgumentNullException("displaySetImageSetAssignmenController");
            }

            _displaySetContentControllerLifetimeController = displaySetContentControllerLifetimeController;
            _seriesDisplaySetContentControllerLifetimeController = seriesDisplaySetContentControllerLifetimeController;
            _displaySetImageSetAssignmentController = displaySetImageSetAssignmentController;

            _displaySetContentControllerLifetimeController.DisplaySetContentControllers.CollectionChanged += OnDisplaySetContentControllerLifetimeControllerDisplaySetsCollectionChanged;
            _seriesDisplaySetContentControllerLifetimeController.DisplaySetContentControllers.CollectionChanged += OnSeriesDisplaySetContentControllerLifetimeControllerDisplaySetsCollectionChanged;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Both setters call into the collaborators, so they must run before those fields
                // are set to null further down. Clearing the image set source calls the Clear
                // methods of the assignment controller and the series lifetime manager, and
                // clearing the group writes through the display set lifetime manager.
                DisplaySetPresentationGroup = null;
                ImageSetContentControllers = null;

                if (_displaySetContentControllers != null)
                {
                    // Empties the merged list before dropping the reference; a later read through
                    // InternalDisplaySetContentControllers would create a new empty list.
                    _displaySetContentControllers.Clear();
                    _displaySetContentControllers = null;
                }

                if (_displaySetImageSetAssignmentController != null)
                {
                    _displaySetImageSetAssignmentController.Dispose();
                    _displaySetImageSetAssignmentController = null;
                }

                if (_displaySetContentControllerLifetimeController != null)
                {
                    // Unsubscribes before Dispose, so collection events raised while the lifetime
                    // manager tears down no longer reach this instance. The series lifetime
                    // manager below follows the same order.
                    _displaySetContentControllerLifetimeController.DisplaySetContentControllers.CollectionChanged -= OnDisplaySetContentControllerLifetimeControllerDisplaySetsCollectionChanged;
                    _displaySetContentControllerLifetimeController.Dispose();
                    _displaySetContentControllerLifetimeController = null;
                }

                if (_seriesDisplaySetContentControllerLifetimeController != null)
                {
                    _seriesDisplaySetContentControllerLifetimeController.DisplaySetContentControllers.CollectionChanged -= OnSeriesDisplaySetContentControllerLifetimeControllerDisplaySetsCollectionChanged;
                    _seriesDisplaySetContentControllerLifetimeController.Dispose();
                    _seriesDisplaySetContentControllerLifetimeController = null;
                }
            }

            base.Dispose(disposing);
        }


        /// <summary>
        /// Stored only in the display set lifetime manager; this property reads and writes through
        /// it and keeps no copy, so it depends on that manager still being assigned.
        /// </summary>
        public DisplaySetPresentationGroupDefinitionViewModel DisplaySetPresentationGroup
        {
            get
            {
                return _displaySetContentControllerLifetimeController.DisplaySetPresentationGroup;
            }

            set
            {
                // Writes only when the new value differs by !=, so assigning the current group
                // again sends nothing to the lifetime manager.
                if (value != _displaySetContentControllerLifetimeController.DisplaySetPresentationGroup)
                {
                    _displaySetContentControllerLifetimeController.DisplaySetPresentationGroup = value;
                }
            }
        }

        /// <summary>
        /// A new source first detaches the old one, which clears all image set content controllers
        /// from both the assignment controller and the series lifetime manager, and then every item
        /// of the new source is replayed. Assigning null leaves both cleared, and assigning the
        /// same instance again does nothing.
        /// </summary>
        public IObservableEnumerable<IImageSetContentController> ImageSetContentControllers
        {
            get
            {
                return _imageSetContentControllers;
            }

            set
            {
                if (value != _imageSetContentControllers)
                {
                    if (_imageSetContentControllers != null)
                    {
                        DeinitializeImageSetContentControllers(_imageSetContentControllers);
                    }

                    // Assigns the field and tests the new value in one expression;
                    // InitializeImageSetContentControllers runs only for a non-null source.
                    if ((_imageSetContentControllers = value) != null)
                    {
                        InitializeImageSetContentControllers(_imageSetContentControllers);
                    }
                }
            }
        }
        
        /// <summary>
        /// Read-only view combining the controllers reported by both lifetime managers; callers
        /// follow changes through its CollectionChanged event.
        /// </summary>
        public IObservableEnumerable<IDisplaySetContentController> DisplaySetContentControllers
        {
            get
            {
                return InternalDisplaySetContentControllers;
            }
        }

        /// <summary>
        /// Creates the ThreadSafeObservableCollection on first access, so reads never see null;
        /// after Dispose nulls the field, the next access creates a fresh empty list.
        /// </summary>
        private IObservableList<IDisplaySetContentController> InternalDisplaySetContentControllers
        {
            get
            {
                if (_displaySetContentControllers == null)
                {
                    _displaySetContentControllers = new ThreadSafeObservableCollection<IDisplaySetContentController>();
                }

                return _displaySetContentControllers;
            }
        }

        
        
        #region Event Handlers

        /// <summary>
        /// Removals are processed before additions, so a Replace event first drops the old
        /// controllers and then adds the new ones. A Reset event carries no old or new items, so
        /// only the clear-all path runs.
        /// </summary>
        private void OnImageSetContentControllersCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems != null)
            {
                foreach (IImageSetContentController imageSetContentController in e.OldItems)
                {
                    ImageSetContentControllerRemoved(imageSetContentController);
                }
            }

            if (e.NewItems != null)
            {
                foreach (IImageSetContentController imageSetContentController in e.NewItems)
                {
                    ImageSetContentControllerAdded(imageSetContentController);
                }
            }

            if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Reset)
            {
                AllImageSetContentControllersRemoved();
            }
        }

        /// <summary>
        /// Same removal-then-addition order as the image set handler; each change goes to the
        /// assignment controller and is mirrored in the merged list.
        /// </summary>
        private void OnDisplaySetContentControllerLifetimeControllerDisplaySetsCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems != null)
            {
                foreach (IDisplaySetContentController contentController in e.OldItems)
                {
                    DisplaySetContentControllerRemovedFromDisplaySetContentControllerLifetimeController(contentController);
                }
            }

            if (e.NewItems != null)
            {
                foreach (IDisplaySetContentController contentController in e.NewItems)
                {
                    DisplaySetContentControllerAddedToDisplaySetContentControllerLifetimeController(contentController);
                }
            }

            if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Reset)
            {
                AllDisplaySetContentControllersRemovedFromDisplaySetContentControllerLifetimeController();
            }
        }

        /// <summary>
        /// Updates only the merged list; series controllers are never passed to the assignment
        /// controller.
        /// </summary>
        private void OnSeriesDisplaySetContentControllerLifetimeControllerDisplaySetsCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems != null)
            {
                foreach (IDisplaySetContentController contentController in e.OldItems)
                {
                    DisplaySetContentControllerRemovedFromSeriesDisplaySetContentControllerLifetimeController(contentController);
                }
            }

            if (e.NewItems != null)
            {
                foreach (IDisplaySetContentController contentController in e.NewItems)
                {
                    DisplaySetContentControllerAddedSeriesDisplaySetContentControllerToLifetimeController(contentController);
                }
            }

            if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Reset)
            {
                AllDisplaySetContentControllersRemovedFromSeriesDisplaySetContentControllerLifetimeController();
            }
        }

        #endregion


        #region Notification Methods

        /// <summary>
        /// Existing items are replayed before subscribing, so each controller present now is added
        /// once through the loop and later ones arrive through the event.
        /// </summary>
        private void InitializeImageSetContentControllers(IObservableEnumerable<IImageSetContentController> controllers)
        {
            foreach (IImageSetContentController controller in controllers)
            {
                ImageSetContentControllerAdded(controller);
            }

            controllers.CollectionChanged += OnImageSetContentControllersCollectionChanged;
        }

        /// <summary>
        /// Unsubscribes first, then clears both targets as a whole rather than removing the
        /// source's items one by one.
        /// </summary>
        private void DeinitializeImageSetContentControllers(IObservableEnumerable<IImageSetContentController> controllers)
        {
            controllers.CollectionChanged -= OnImageSetContentControllersCollectionChanged;

            AllImageSetContentControllersRemoved();
        }

        /// <summary>
        /// The assignment controller is updated before the series lifetime manager; removal and
        /// clearing below use the same order.
        /// </summary>
        private void ImageSetContentControllerAdded(IImageSetContentController controller)
        {
            _displaySetImageSetAssignmentController.AddImageSetContentController(controller);
            _seriesDisplaySetContentControllerLifetimeController.AddImageSetContentController(controller);
        }

        private void ImageSetContentControllerRemoved(IImageSetContentController controller)
        {
            _displaySetImageSetAssignmentController.RemoveImageSetContentController(controller);
            _seriesDisplaySetContentControllerLifetimeController.RemoveImageSetContentController(controller);
        }

        private void AllImageSetContentControllersRemoved()
        {
            _displaySetImageSetAssignmentController.ClearImageSetContentControllers();
            _seriesDisplaySetContentControllerLifetimeController.ClearImageSetContentControllers();
        }

        private void DisplaySetContentControllerAddedToDisplaySetContentControllerLifetimeController(IDisplaySetContentController controller)
        {
            _displaySetImageSetAssignmentController.AddDisplaySetContentController(controller);

            InternalDisplaySetContentControllers.Add(controller);
        }

        private void DisplaySetContentControllerRemovedFromDisplaySetContentControllerLifetimeController(IDisplaySetContentController controller)
        {
            _displaySetImageSetAssignmentController.RemoveDisplaySetContentController(controller);

            InternalDisplaySetContentControllers.Remove(controller);
        }

        /// <summary>
        /// The assignment controller is cleared completely, but the merged list keeps the entries
        /// the series lifetime manager still reports.
        /// </summary>
        private void AllDisplaySetContentControllersRemovedFromDisplaySetContentControllerLifetimeController()
        {
            _displaySetImageSetAssignmentController.ClearDisplaySetContentControllers();

            AllDisplaySetContentControllersRemovedFromLifetimeController();
        }

        private void DisplaySetContentControllerAddedSeriesDisplaySetContentControllerToLifetimeController(IDisplaySetContentController controller)
        {
            InternalDisplaySetContentControllers.Add(controller);
        }

        private void DisplaySetContentControllerRemovedFromSeriesDisplaySetContentControllerLifetimeController(IDisplaySetContentController controller)
        {
            InternalDisplaySetContentControllers.Remove(controller);
        }

        private void AllDisplaySetContentControllersRemovedFromSeriesDisplaySetContentControllerLifetimeController()
        {
            AllDisplaySetContentControllersRemovedFromLifetimeController();
        }

        /// <summary>
        /// Rebuilds the merged list after a lifetime collection was reset, keeping entries still
        /// reported by a lifetime collection. The snapshot comes from the display set lifetime
        /// collection if it has items, but is replaced by the series collection if that one has
        /// items; with no snapshot the merged list is cleared. Example: merged list {A, B, S1},
        /// display set collection reset to empty, series collection {S1}: the snapshot is {S1}, so
        /// A and B are removed and S1 stays.
        /// </summary>
        private void AllDisplaySetContentControllersRemovedFromLifetimeController()
        {
            IEnumerable<IDisplaySetContentController> displaySetSet = null;

            if (_displaySetContentControllerLifetimeController.DisplaySetContentControllers.Count() > 0)
            {
                displaySetSet = _displaySetContentControllerLifetimeController.DisplaySetContentControllers.ToList();
            }

            if (_seriesDisplaySetContentControllerLifetimeController.DisplaySetContentControllers.Count() > 0)
            {
                displaySetSet = _seriesDisplaySetContentControllerLifetimeController.DisplaySetContentControllers.ToList();
            }

            if (displaySetSet == null)
            {
                InternalDisplaySetContentControllers.Clear();
            }
            else
            {
                // The merged list is copied with ToList before Except, and the result is
                // materialized again, so the Remove calls in the loop never modify the sequence
                // being enumerated.
                foreach (IDisplaySetContentController displaySetController in InternalDisplaySetContentControllers.ToList().Except(displaySetSet).ToList())
                {
                    InternalDisplaySetContentControllers.Remove(displaySetController);
                }
            }
        }

        #endregion
    }
}
