/*
 * Wraps a hanging protocol model as a view model and mirrors its image set definitions and display
 * set presentation group pairs as observable child view-model lists. The constructor builds these
 * children from the model, and disposal clears and disposes them. Each pair holds a
 * single-lightbox and a multi-lightbox presentation group. Only the group that matches
 * InMultiLightboxMode is put in Layouts and listened to, and changing the mode rebuilds Layouts
 * from the other group of every pair. Selection comes up from the children's IsSelected changes,
 * and the lazily built commands get this view model and, for some, one of the add or remove
 * methods here as a callback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Meltavex.Applications.PacsViewer;
using Meltavex.Common.ComponentModel;
using Meltavex.Common.DicomData;
using Meltavex.Pacs.HangingProtocol;
using Meltavex.Pacs.SeriesStudyPresenter.Models;
using Meltavex.Pacs.SeriesStudyPresenter.ViewModels.Commands;

namespace Meltavex.Pacs.SeriesStudyPresenter.ViewModels
{
    internal sealed class HangingProtocolViewModel : ViewModel<Models.HangingProtocol>
    {
        /// <summary>
        /// True while Layouts holds each pair's multi-lightbox group, and false while it holds each
        /// pair's single-lightbox group.
        /// </summary>
        private bool _inMultiLightboxMode;
        /// <summary>
        /// Set only through the private setter, from the IsSelected handler, layout rebuilds and
        /// teardown. It is null while nothing in Layouts is selected.
        /// </summary>
        private PresentationGroupViewModel _selectedPresentationGroup;
        /// <summary>
        /// This field and the two below are created on first use by the Internal* properties, so
        /// they are never read directly elsewhere.
        /// </summary>
        private IObservableList<ImageSetDefinitionViewModel> _imageSets;
        private IObservableList<PresentationGroupViewModel> _layouts;
        private IObservableList<PresentationGroupPairViewModel> _presentationGroups;
        /// <summary>
        /// This command field and the nine after it are built on the first read of their public
        /// property and then cached for the life of the view model.
        /// </summary>
        private CommandViewModel _selectDisplaySetPresentationGroupByIndexCmd;
        private CommandViewModel _selectNextDisplaySetPresentationGroupCmd;
        private CommandViewModel _selectPreviousDisplaySetPresentationGroupCmd;
        private CommandViewModel _addDisplaySetPresentationGroupCmd;
        private CommandViewModel _createDisplaySetPresentationGroupCmd;
        private CommandViewModel _removeDisplaySetPresentationGroupCmd;
        private CommandViewModel _removeAllDisplaySetPresentationGroupsCmd;
        private CommandViewModel _duplicateDisplaySetPresentationGroupCmd;
        private CommandViewModel _repositionDisplaySetPresentationGroupCmd;
        private CommandViewModel _editDisplaySetPresentationGroupCmd;

        public HangingProtocolViewModel(Models.HangingProtocol model)
            : base(model)
        {
            // Runs in the constructor, so the image set, pair and layout lists are already filled
            // when the object is handed out.
            InitializeModel();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Child view models are managed objects, so they are cleared and disposed only on
                // the disposing path, before the base class cleans up.
                DeinitializeModel();
            }

            base.Dispose(disposing);
        }

        public bool InMultiLightboxMode
        {
            get { return _inMultiLightboxMode; }
            set
            {
                // Returns early for an unchanged value, so setting the same mode again neither
                // rebuilds Layouts nor raises a notification.
                if (value != _inMultiLightboxMode)
                {
                    // Exactly one rebuild runs per change. Going from true to false runs only
                    // DeinitializeMultiLightboxMode, which loads the single-lightbox groups. Going
                    // from false to true runs only InitializeMultiLightboxMode, which loads the
                    // multi-lightbox groups.
                    if (_inMultiLightboxMode)
                    {
                        DeinitializeMultiLightboxMode();
                    }
                    _inMultiLightboxMode = value;
                    if (_inMultiLightboxMode)
                    {
                        InitializeMultiLightboxMode();
                    }
                    // Raised after Layouts and SelectedPresentationGroup are rebuilt, so listeners
                    // reading them on this notification see the new mode's groups.
                    OnPropertyChanged("InMultiLightboxMode");
                }
            }
        }

        public Uid InstanceUid
        {
            get
            {
                return Model.InstanceUid;
            }
        }

        public PresentationGroupViewModel SelectedPresentationGroup
        {
            get
            {
                return _selectedPresentationGroup;
            }

            // Raises PropertyChanging before and PropertyChanged after the store, and only when
            // the value differs, so repeated null assignments during rebuilds stay silent.
            private set
            {
                if (value != _selectedPresentationGroup)
                {
                    OnPropertyChanging("SelectedPresentationGroup");
                    _selectedPresentationGroup = value;
                    OnPropertyChanged("SelectedPresentationGroup");
                }
            }
        }

        /// <summary>
        /// Read-only view of the lazily created image set list; callers cannot add or remove
        /// through it.
        /// </summary>
        public IObservableEnumerable<ImageSetDefinitionViewModel> ImageSetsSequence
        {
            get
            {
                return InternalImageSets;
            }
        }

        /// <summary>
        /// Holds only the groups of the current lightbox mode, in the order they were added, and is
        /// sorted by Number after a mode rebuild.
        /// </summary>
        public IObservableEnumerable<PresentationGroupViewModel> Layouts
        {
            get
            {
                return InternalLayouts;
            }
        }

        /// <summary>
        /// Holds one entry per model pair, whatever the mode, and is the list that removal
        /// reselection indexes into.
        /// </summary>
        public IObservableEnumerable<PresentationGroupPairViewModel> PresentationGroups
        {
            get
            {
                return InternalPresentationGroups;
            }
        }

        public CommandViewModel AddDisplaySetPresentationGroupPairCommand
        {
            get
            {
                if (_addDisplaySetPresentationGroupCmd == null)
                {
                    // The add, create and duplicate commands share the pair-added callback, so
                    // every new pair goes through the same layout and auto-selection path.
                    _addDisplaySetPresentationGroupCmd = new CommandViewModel(new AddDisplaySetPresentationGroupCommand(this, DisplaySetPresentationGroupPairAddedToHangingProtocol))
                                                         {
                                                            Name = Strings.AddDisplaySetPresentationGroupCommandName, 
                                                            Description = Strings.AddDisplaySetPresentationGroupCommandDescription
                                                         };
                }

                return _addDisplaySetPresentationGroupCmd;
            }
        }

        public CommandViewModel CreateDisplaySetPresentationGroupCommand
        {
            get
            {
                if (_createDisplaySetPresentationGroupCmd == null)
                {
                    // Create and edit also take the module's service provider, which the other
                    // commands here do not get.
                    _createDisplaySetPresentationGroupCmd = new CommandViewModel(new CreateDisplaySetPresentationGroupCommand(SeriesStudyPresenterModule.ModuleServiceProvider, this, DisplaySetPresentationGroupPairAddedToHangingProtocol))
                                                            {
                                                               Name = Strings.CreateDisplaySetPresentationGroupCommandName, 
                                                               Description = Strings.CreateDisplaySetPresentationGroupCommandDescription
                                                            };
                }

                return _createDisplaySetPresentationGroupCmd;
            }
        }
        
        public CommandViewModel RemoveDisplaySetPresentationGroupCommand
        {
            get
            {
                if (_removeDisplaySetPresentationGroupCmd == null)
                {
                    // The callback refuses to remove the last remaining pair and moves the
                    // selection to a neighbour when the selected pair goes.
                    _removeDisplaySetPresentationGroupCmd = new CommandViewModel(new RemoveDisplaySetPresentationGroupCommand(this, DisplaySetPresentationGroupRemovedFromHangingProtocol))
                                                            {
                                                               Name = Strings.RemoveDisplaySetPresentationGroupCommandName, 
                                                               Description = Strings.RemoveDisplaySetPresentationGroupCommandDescription
                                                            };
                }

                return _removeDisplaySetPresentationGroupCmd;
            }
        }

        public CommandViewModel RemoveAllDisplaySetPresentationGroupsCommand
        {
            get
            {
                if (_removeAllDisplaySetPresentationGroupsCmd == null)
                {
                    // The callback clears Layouts and then disposes every pair view model.
                    _removeAllDisplaySetPresentationGroupsCmd = new CommandViewModel(new RemoveAllDisplaySetPresentationGroupsCommand(this, AllDisplaySetPresentationGroupsRemovedFromHangingProtocol))
                                                                {
                                                                   Name = Strings.RemoveAllDisplaySetPresentationGroupsCommandName, 
                                                                   Description = Strings.RemoveAllDisplaySetPresentationGroupsCommandDescription
                                                                };
                }

                return _removeAllDisplaySetPresentationGroupsCmd;
            }
        }

        public CommandViewModel DuplicateDisplaySetPresentationGroupCommand
        {
            get
            {
                if (_duplicateDisplaySetPresentationGroupCmd == null)
                {
                    _duplicateDisplaySetPresentationGroupCmd = new CommandViewModel(new DuplicateDisplaySetPresentationGroupCommand(this, DisplaySetPresentationGroupPairAddedToHangingProtocol))
                                                              {
                                                                 Name = Strings.DuplicateDisplaySetPresentationGroupCommandName, 
                                                                 Description = Strings.DuplicateDisplaySetPresentationGroupCommandDescription
                                                              };
                }

                return _duplicateDisplaySetPresentationGroupCmd;
            }
        }

        public CommandViewModel RepositionDisplaySetPresentationGroupCommand
        {
            get
            {
                if (_repositionDisplaySetPresentationGroupCmd == null)
                {
                    // Reposition, edit and the three select commands get only this view model and
                    // no callback, so any list change after them comes through child property
                    // changes.
                    _repositionDisplaySetPresentationGroupCmd = new CommandViewModel(new RepositionDisplaySetPresentationGroupCommand(this))
                                                                {
                                                                   Name = Strings.RepositionDisplaySetPresentationGroupCommandName, 
                                                                   Description = Strings.RepositionDisplaySetPresentationGroupCommandDescription
                                                                };
                }

                return _repositionDisplaySetPresentationGroupCmd;
            }
        }

        public CommandViewModel EditDisplaySetPresentationGroupCommand
        {
            get
            {
                if (_editDisplaySetPresentationGroupCmd == null)
                {
                    _editDisplaySetPresentationGroupCmd = new CommandViewModel(new EditDisplaySetPresentationGroupCommand(SeriesStudyPresenterModule.ModuleServiceProvider, this))
                                                          {
                                                             Name = Strings.EditDisplaySetPresentationGroupCommandName, 
                                                             Description = Strings.EditDisplaySetPresentationGroupCommandDescription
                                                          };
                }

                return _editDisplaySetPresentationGroupCmd;
            }
        }

        public CommandViewModel SelectDisplaySetPresentationGroupByNumberCommand
        {
            get
            {
                if (_selectDisplaySetPresentationGroupByIndexCmd == null)
                {
                    // The backing field is named by index, but the command class and the property
                    // select by number.
                    _selectDisplaySetPresentationGroupByIndexCmd = new CommandViewModel(new SelectDisplaySetPresentationGroupByNumberCommand(this))
                                                                   {
                                                                      Name = Strings.SelectDisplaySetPresentationGroupByNumberCommandName, 
                                                                      Description = Strings.SelectDisplaySetPresentationGroupByNumberCommandDescription
                                                                   };
                }

                return _selectDisplaySetPresentationGroupByIndexCmd;
            }
        }

        public CommandViewModel SelectNextDisplaySetPresentationGroup
        {
            get
            {
                if (_selectNextDisplaySetPresentationGroupCmd == null)
                {
                    _selectNextDisplaySetPresentationGroupCmd = new CommandViewModel(new SelectNextDisplaySetPresentationGroupCommand(this))
                                                                {
                                                                   Name = Strings.SelectNextDisplaySetPresentationGroupCommandName, 
                                                                   Description = Strings.SelectNextDisplaySetPresentationGroupCommandDescription
                                                                };
                }

                return _selectNextDisplaySetPresentationGroupCmd;
            }
        }

        public CommandViewModel SelectPreviousDisplaySetPresentationGroup
        {
            get
            {
                if (_selectPreviousDisplaySetPresentationGroupCmd == null)
                {
                    _selectPreviousDisplaySetPresentationGroupCmd = new CommandViewModel(new SelectPreviousDisplaySetPresentationGroupCommand(this))
                                                                    {
                                                                       Name = Strings.SelectPreviousDisplaySetPresentationGroupCommandName, 
                                                                       Description = Strings.SelectPreviousDisplaySetPresentationGroupCommandDescription
                                                                    };
                }

                return _selectPreviousDisplaySetPresentationGroupCmd;
            }
        }

        private IObservableList<ImageSetDefinitionViewModel> InternalImageSets
        {
            get
            {
                if (_imageSets == null)
                {
                    // All three lists use ThreadSafeObservableCollection, so observers get change
                    // notifications as children are added, removed or cleared.
                    _imageSets = new ThreadSafeObservableCollection<ImageSetDefinitionViewModel>();
                }

                return _imageSets;
            }
        }

        private IObservableList<PresentationGroupViewModel> InternalLayouts
        {
            get
            {
                if (_layouts == null)
                {
                    _layouts = new ThreadSafeObservableCollection<PresentationGroupViewModel>();
                }

                return _layouts;
            }
        }

        private IObservableList<PresentationGroupPairViewModel> InternalPresentationGroups
        {
            get
            {
                if (_presentationGroups == null)
                {
                    _presentationGroups = new ThreadSafeObservableCollection<PresentationGroupPairViewModel>();
                }

                return _presentationGroups;
            }
        }

        public override bool Equals(object obj)
        {
            // A non-null object of another type becomes null through the as cast and is handled by
            // the typed overload.
            return Equals(obj as HangingProtocolViewModel);
        }

        public bool Equals(HangingProtocolViewModel obj)
        {
            // Base equality is checked first. When it fails and obj is not null, the two models
            // are compared after casting both to HangingProtocolDefinition, using the == defined
            // for that type.
            bool rslt = base.Equals(obj);
            if (!rslt && obj != null)
            {
                rslt = (HangingProtocolDefinition)Model == (HangingProtocolDefinition)obj.Model;
            }

            return rslt;
        }

        public static bool operator ==(HangingProtocolViewModel lhs, HangingProtocolViewModel rhs)
        {
            bool rslt = false;
            // A null left operand is handled here without calling Equals, so two nulls are equal
            // and a null and a non-null are not.
            if (ReferenceEquals(lhs, null))
            {
                rslt = ReferenceEquals(rhs, null);
            }
            else
            {
                rslt = lhs.Equals(rhs);
            }
            return rslt;
        }

        public static bool operator !=(HangingProtocolViewModel lhs, HangingProtocolViewModel rhs)
        {
            bool rslt = false;
            // Mirrors the == operator, so the two operators always give opposite results.
            if (ReferenceEquals(lhs, null))
            {
                rslt = !ReferenceEquals(rhs, null);
            }
            else
            {
                rslt = !lhs.Equals(rhs);
            }
            return rslt;
        }

        public override int GetHashCode()
        {
            // The hash comes from the base class only and does not use the model.
            return base.GetHashCode();
        }

        private void OnPresentationGroupViewModelPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only IsSelected changes from subscribed layout groups matter here, and every other
            // property name is ignored.
            switch (e.PropertyName)
            {
                case "IsSelected":
                {
                    PresentationGroupViewModelIsSelectedChanged(sender as PresentationGroupViewModel);
                    break;
                }
            }
        }

        private void InitializeModel()
        {
            // The name is copied once. Image sets are then wrapped before pairs, each in the
            // model's sequence order.
            Name = Model.Name;

            foreach (ImageSetDefinition imageset in Model.ImageSetsSequence)
            {
                ImageSetAddedToHangingProtocol(imageset);
            }

            foreach (DisplaySetPresentationGroupPair pair in Model.LayoutsSequence)
            {
                // Each pair goes through the same callback the add commands use, so the pair
                // numbered 1 is selected during construction if nothing else is.
                DisplaySetPresentationGroupPairAddedToHangingProtocol(pair);
            }
        }

        private void DeinitializeModel()
        {
            Name = string.Empty;
            // Selection is cleared first, so no SelectedPresentationGroup is left pointing at a
            // group that is about to be disposed.
            SelectedPresentationGroup = null;

            AllImageSetsRemovedFromHangingProtocol();
            AllDisplaySetPresentationGroupsRemovedFromHangingProtocol();
        }

        private void InitializeMultiLightboxMode()
        {
            // Both mode methods clear Layouts and then refill it from the full pair list,
            // differing only in which group of each pair they take.
            DeinitializeCurrentLayouts();

            InitializeCurrentLayouts(InternalPresentationGroups.Select(o => o.MultiLightboxPresentationGroup));
        }

        private void DeinitializeMultiLightboxMode()
        {
            DeinitializeCurrentLayouts();

            InitializeCurrentLayouts(InternalPresentationGroups.Select(o => o.SingleLightboxPresentationGroup));
        }

        /// <summary>
        /// Groups are appended in ascending Number order whatever the order of the pair list. Any
        /// group already marked selected becomes SelectedPresentationGroup, and if several are
        /// marked, the last in Number order wins. For groups numbered 3, 1, 2 with 2 selected,
        /// Layouts becomes [1, 2, 3] and the selection is 2.
        /// </summary>
        private void InitializeCurrentLayouts(IEnumerable<PresentationGroupViewModel> layouts)
        {
            foreach (PresentationGroupViewModel pair in layouts.OrderBy(o => o.Number))
            {
                InitializeDisplaySetPresenationGroup(pair);
                if (pair.IsSelected)
                {
                    SelectedPresentationGroup = pair;
                }
            }
        }

        private void DeinitializeCurrentLayouts()
        {
            // Selection is dropped before the groups are detached, so it never refers to a group
            // outside Layouts.
            SelectedPresentationGroup = null;

            // A snapshot is taken before Clear so the loop can unsubscribe every group. The Remove
            // inside DeinitializeDisplaySetPresentationGroup then finds nothing and does nothing.
            List<PresentationGroupViewModel> layoutArray = InternalLayouts.ToList();
            InternalLayouts.Clear();
            foreach (PresentationGroupViewModel pair in layoutArray)
            {
                DeinitializeDisplaySetPresentationGroup(pair);
            }
        }

        private void ImageSetAddedToHangingProtocol(ImageSetDefinition imageSet)
        {
            // Every model definition gets its own view model, appended at the end of the list.
            ImageSetDefinitionViewModel imHPDef = new ImageSetDefinitionViewModel(imageSet);
            InternalImageSets.Add(imHPDef);
        }

        private void ImageSetRemovedFromHangingProtocol(ImageSetDefinition imageSet)
        {
            // Single throws if no view model, or more than one, wraps this definition. The view
            // model is removed from the list before it is disposed.
            ImageSetDefinitionViewModel vm = InternalImageSets.Single(o => o.Model == imageSet);
            InternalImageSets.Remove(vm);
            vm.Dispose();
        }

        private void AllImageSetsRemovedFromHangingProtocol()
        {
            // The list is snapshotted and cleared first, so observers see the removal before the
            // children are disposed.
            List<ImageSetDefinitionViewModel> imagesetArray = InternalImageSets.ToList();
            InternalImageSets.Clear();
            foreach (ImageSetDefinitionViewModel imHPDef in imagesetArray)
            {
                imHPDef.Dispose();
            }
        }

        private void DisplaySetPresentationGroupPairAddedToHangingProtocol(DisplaySetPresentationGroupPair presentationGroup)
        {
            // Only the group that matches the current mode is added to Layouts and subscribed. The
            // other group stays inside the pair until the mode changes.
            PresentationGroupPairViewModel vm = new PresentationGroupPairViewModel(presentationGroup);

            if (InMultiLightboxMode)
            {
                InitializeDisplaySetPresenationGroup(vm.MultiLightboxPresentationGroup);
            }
            else
            {
                InitializeDisplaySetPresenationGroup(vm.SingleLightboxPresentationGroup);
            }

            InternalPresentationGroups.Add(vm);

            // Selects the new pair only when nothing is selected yet and its Number is 1. When
            // pairs 1 and 2 are added with no selection, pair 1 is selected and pair 2 is not.
            // SelectedPresentationGroup itself is updated only by the IsSelected handler.
            if (SelectedPresentationGroup == null && vm.Number == 1)
            {
                vm.IsSelected = true;
            }
        }

        private void DisplaySetPresentationGroupRemovedFromHangingProtocol(DisplaySetPresentationGroupPair presentationGroup)
        {
            // A count of zero also returns here, so the method does nothing at all when the list
            // is empty.
            if (InternalPresentationGroups.Count <= 1)
            {
                //prevent the last pair from bein removed
                return;
            }

            // A pair this view model does not wrap is ignored, but SingleOrDefault throws if two
            // view models wrap the same pair.
            PresentationGroupPairViewModel vm = InternalPresentationGroups.SingleOrDefault(o => o.Model == presentationGroup);
            if (vm != null)
            {
                if (InMultiLightboxMode)
                {
                    DeinitializeDisplaySetPresentationGroup(vm.MultiLightboxPresentationGroup);
                }
                else
                {
                    DeinitializeDisplaySetPresentationGroup(vm.SingleLightboxPresentationGroup);
                }

                // The index is recorded only for the selected pair, before removal, so it can pick
                // the neighbour that will take over.
                int index = -1;
                if (vm.IsSelected)
                {
                    index = InternalPresentationGroups.IndexOf(vm);
                    SelectedPresentationGroup = null;
                }

                InternalPresentationGroups.Remove(vm);
                vm.Dispose();

                //see if we need to find a new display group to be selected.
                if (index >= 0 && InternalPresentationGroups.Count > 0)
                {
                    // The selection moves to the previous pair, or stays at index 0 when the first
                    // pair was removed. For [A, B, C] with B selected, removing B leaves [A, C]
                    // and selects A. With A selected, removing A leaves [B, C] and selects B.
                    if (index > 0)
                    {
                        index--;
                    }
                    InternalPresentationGroups[index].IsSelected = true;
                }
            }
        }

        private void AllDisplaySetPresentationGroupsRemovedFromHangingProtocol()
        {
            // Layouts are detached first, so no handler fires while the pair view models are being
            // disposed.
            DeinitializeCurrentLayouts();

            List<PresentationGroupPairViewModel> displayPairArray = InternalPresentationGroups.ToList();
            InternalPresentationGroups.Clear();
            foreach (PresentationGroupPairViewModel disPairVM in displayPairArray)
            {
                disPairVM.Dispose();
            }
        }

        private void InitializeDisplaySetPresenationGroup(PresentationGroupViewModel pgvm)
        {
            // Adding and subscribing always happen together here and are undone together in
            // DeinitializeDisplaySetPresentationGroup, which keeps every group in Layouts
            // subscribed exactly once.
            InternalLayouts.Add(pgvm);
            pgvm.PropertyChanged += OnPresentationGroupViewModelPropertyChanged;
        }

        private void DeinitializeDisplaySetPresentationGroup(PresentationGroupViewModel pgvm)
        {
            // Unsubscribes before removing, so a disposed or inactive group can no longer drive
            // the selection.
            pgvm.PropertyChanged -= OnPresentationGroupViewModelPropertyChanged;
            InternalLayouts.Remove(pgvm);
        }

        private void PresentationGroupViewModelIsSelectedChanged(PresentationGroupViewModel hpdvm)
        {
            // Cleared first, so a group that has just been deselected leaves no selection behind.
            SelectedPresentationGroup = null;

            if (hpdvm.IsSelected)
            {
                //insure only one item in the collection can be selected.
                foreach (PresentationGroupViewModel item in InternalLayouts.Where(o => o.IsSelected && o != hpdvm))
                {
                    item.IsSelected = false;
                }

                SelectedPresentationGroup = hpdvm;
            }
        }
    }
}
