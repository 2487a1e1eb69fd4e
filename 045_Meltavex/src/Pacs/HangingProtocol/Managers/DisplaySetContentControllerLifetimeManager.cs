/*
 * Keeps one display-set content controller for each display set in the assigned presentation
 * group. Controllers are created through the injected factory and disposed when their display sets
 * leave. Assigning DisplaySetPresentationGroup hooks the group's PropertyChanging and
 * PropertyChanged events and the CollectionChanged event of its DisplaySetsSequence. Each hook is
 * undone when the group is replaced, set to null or the manager is disposed. When the whole
 * sequence is swapped, PropertyChanging tears down the controllers for the old sequence and
 * PropertyChanged builds controllers for the new one. The controllers are exposed read-only as an
 * observable enumerable.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;

using Meltavex.Common.ComponentModel;
using Meltavex.Pacs.HangingProtocol.ViewModels;

namespace Meltavex.Pacs.HangingProtocol.Managers
{
    /// <summary>
    /// DisplaySetContentControllerLifetimeManager class.
    /// </summary>
    internal sealed class DisplaySetContentControllerLifetimeManager : Model,
                                                                       IDisplaySetContentControllerLifetimeManager
    {
        private DisplaySetPresentationGroupDefinitionViewModel _displaySetPresentationGroup;
        private IContentControllerFactory _contentControllerFactory;
        /// <summary>
        /// Created lazily by InternalDisplaySetContentControllers, so it is null until first use
        /// and again after Dispose.
        /// </summary>
        private IObservableList<IDisplaySetContentController> _displaySetContentControllers;

        public DisplaySetContentControllerLifetimeManager(IContentControllerFactory contentControllerFactory)
        {
            if (contentControllerFactory == null)
            {
                throw new ArgumentNullException("contentControllerFactory");
            }
            _contentControllerFactory = contentControllerFactory;
        }

        protected override void Dispose(Boolean disposing)
        {
            if (disposing)
            {
                // Going through the setter rather than the field unhooks every event and disposes
                // all current controllers before the factory reference is dropped.
                DisplaySetPresentationGroup = null;
                _contentControllerFactory = null;
                _displaySetContentControllers = null;
            }
            base.Dispose(disposing);
        }

        public DisplaySetPresentationGroupDefinitionViewModel DisplaySetPresentationGroup
        {
            get
            {
                return _displaySetPresentationGroup;
            }

            set
            {
                // Assigning the group that is already held does nothing, so its controllers are
                // not rebuilt.
                if (value != _displaySetPresentationGroup)
                {
                    if (_displaySetPresentationGroup != null)
                    {
                        DeinitializeDisplaySetPresentationGroup(_displaySetPresentationGroup);
                    }
                    // The old group is fully torn down before the field changes. A non-null group
                    // must already have a non-null DisplaySetsSequence, because
                    // InitializeDisplaySets enumerates it.
                    if ((_displaySetPresentationGroup = value) != null)
                    {
                        InitializeDisplaySetPresentationGroup(_displaySetPresentationGroup);
                    }
                }
            }
        }

        public IObservableEnumerable<IDisplaySetContentController> DisplaySetContentControllers
        {
            get
            {
                return InternalDisplaySetContentControllers;
            }
        }

        private IObservableList<IDisplaySetContentController> InternalDisplaySetContentControllers
        {
            get
            {
                if (_displaySetContentControllers == null)
                {
                    // Because creation is lazy, reading after Dispose yields a fresh empty
                    // collection rather than null.
                    _displaySetContentControllers = new ThreadSafeObservableCollection<IDisplaySetContentController>();
                }
                return _displaySetContentControllers;
            }
        }

        private void OnDisplaySetPresentationGroupPropertyChanging(Object sender,
                                                                   PropertyChangingEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "DisplaySetsSequence":
                    // This runs while the old sequence is still in place, so the handler is
                    // removed from the same collection it was added to.
                    if (DisplaySetPresentationGroup.DisplaySetsSequence != null)
                    {
                        DeinitializeDisplaySets(DisplaySetPresentationGroup);
                    }
                    break;
            }
        }

        private void OnDisplaySetPresentationGroupPropertyChanged(Object sender,
                                                                  PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "DisplaySetsSequence":
                    // When the new sequence is null, controllers stay cleared until a later change
                    // brings a non-null sequence.
                    if (DisplaySetPresentationGroup.DisplaySetsSequence != null)
                    {
                        InitializeDisplaySets(DisplaySetPresentationGroup);
                    }
                    break;
            }
        }

        private void OnDisplaySetPresentationGroupDisplaySetsCollectionChanged(Object sender,
                                                                               NotifyCollectionChangedEventArgs e)
        {
            // Removals are handled before additions, so a Replace disposes the old controller
            // before creating the new one. A Move lists the item in both, so its controller is
            // disposed and a new one is created.
            if (e.OldItems != null)
            {
                foreach (DisplaySetDefinitionViewModel ds in e.OldItems)
                {
                    DisplaySetRemovedFromPresentationGroup(ds);
                }
            }
            if (e.NewItems != null)
            {
                foreach (DisplaySetDefinitionViewModel ds in e.NewItems)
                {
                    DisplaySetAddedToPresentationGroup(ds);
                }
            }
            // A Reset carries no item lists, so every controller is disposed, and none are
            // recreated here for items still in the sequence.
            if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                AllDisplaySetsRemovedFromPresentationGroup();
            }
        }

        private void InitializeDisplaySetPresentationGroup(DisplaySetPresentationGroupDefinitionViewModel pgvm)
        {
            // Existing display sets get controllers before the group's events are hooked.
            // Deinitialization undoes these steps in reverse order.
            InitializeDisplaySets(pgvm);
            pgvm.PropertyChanged += OnDisplaySetPresentationGroupPropertyChanged;
            pgvm.PropertyChanging += OnDisplaySetPresentationGroupPropertyChanging;
        }

        private void DeinitializeDisplaySetPresentationGroup(DisplaySetPresentationGroupDefinitionViewModel pgvm)
        {
            pgvm.PropertyChanged -= OnDisplaySetPresentationGroupPropertyChanged;
            pgvm.PropertyChanging -= OnDisplaySetPresentationGroupPropertyChanging;
            DeinitializeDisplaySets(pgvm);
        }

        private void InitializeDisplaySets(DisplaySetPresentationGroupDefinitionViewModel pgvm)
        {
            foreach (DisplaySetDefinitionViewModel ds in pgvm.DisplaySetsSequence)
            {
                DisplaySetAddedToPresentationGroup(ds);
            }
            pgvm.DisplaySetsSequence.CollectionChanged += OnDisplaySetPresentationGroupDisplaySetsCollectionChanged;
        }

        private void DeinitializeDisplaySets(DisplaySetPresentationGroupDefinitionViewModel pgvm)
        {
            pgvm.DisplaySetsSequence.CollectionChanged -= OnDisplaySetPresentationGroupDisplaySetsCollectionChanged;
            // Controllers are cleared wholesale rather than item by item, so teardown does not
            // depend on the sequence's current contents.
            AllDisplaySetsRemovedFromPresentationGroup();
        }

        private void DisplaySetAddedToPresentationGroup(DisplaySetDefinitionViewModel dsvm)
        {
            // A new controller is made for each addition. Adding the same display set twice yields
            // two controllers, and then the Single lookup on removal throws.
            IDisplaySetContentController controller = _contentControllerFactory.CreateDisplaySetContentController(dsvm);
            InternalDisplaySetContentControllers.Add(controller);
        }

        private void DisplaySetRemovedFromPresentationGroup(DisplaySetDefinitionViewModel dsvm)
        {
            // Matches with == on each controller's DisplaySet. Single throws
            // InvalidOperationException unless exactly one controller matches.
            IDisplaySetContentController controller =
                InternalDisplaySetContentControllers.Single(o => o.DisplaySet == dsvm);
            // The controller is removed from the observable list before disposal, so observers see
            // the removal while the controller is still undisposed.
            InternalDisplaySetContentControllers.Remove(controller);
            controller.Dispose();
        }

        private void AllDisplaySetsRemovedFromPresentationGroup()
        {
            // The list is copied first so that it can be cleared in one step and each controller
            // is disposed afterwards, without iterating a collection that is being modified.
            var controllers = InternalDisplaySetContentControllers.ToList();
            InternalDisplaySetContentControllers.Clear();
            foreach (var controller in controllers)
            {
                controller.Dispose();
            }
        }
    }
}
