using System;
using System.Collections.Generic;
using System.Linq;
using Meltavex.Applications.PacsViewer;
using Meltavex.Common.ComponentModel;
using Meltavex.Common.DicomData;
using Meltavex.Pacs.HangingProtocol.ViewModels.Commands;

namespace Meltavex.Pacs.HangingProtocol
{
    internal class HangingProtocolDefinitionViewModel : ViewModel<HangingProtocolDefinition>
    {
        public HangingProtocolDefinitionViewModel(HangingProtocolDefinition model) : base(model)
        {
            // InitializeModel is virtual and is called from the constructor, so an override runs
            // before the derived class's constructor body.
            InitializeModel();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Child view-models are torn down and handlers detached only when disposing
                // explicitly, not from a finalizer.
                DeinitializeModel();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Gets the unique identifier for the hanging protocol.
        /// </summary>
        public Uid InstanceUid { get { return Model.InstanceUid; } }

        /// <summary>
        /// Gets or sets the number of prior studies referenced.
        /// </summary>
        public uint NumberOfPriorsReferenced
        {
            get { return Model.NumberOfPriorsReferenced; }
            set
            {
                // Assigning an equal value does nothing, so no change notification is raised.
                if (value != Model.NumberOfPriorsReferenced)
                {
                    Model.NumberOfPriorsReferenced = value;
                    OnPropertyChanged("NumberOfPriorsReferenced");
                }
            }
        }

        /// <summary>
        /// Gets the selected display set presentation group.  It is also possible for no 
        /// presentation group to be selected, in which case this property will be null.
        /// </summary>
        public DisplaySetPresentationGroupDefinitionViewModel SelectedPresentationGroup
        {
            get { return _selectedPresentationGroup; }
            private set
            {
                // The check compares references, so assigning the same group again raises no
                // events.
                if (!ReferenceEquals(value, _selectedPresentationGroup))
                {
                    // Changing is raised before the field is updated and Changed after it, so
                    // listeners can see the old value and then the new one.
                    OnPropertyChanging("SelectedPresentationGroup");
                    _selectedPresentationGroup = value;
                    OnPropertyChanged("SelectedPresentationGroup");
                }
            }
        }

        /// <summary>
        /// Gets the sequence of image sets.
        /// </summary>
        public IObservableEnumerable<ImageSetDefinitionViewModel> ImageSetsSequence
        {
            get { return InternalImageSets; }
        }

        /// <summary>
        /// Gets the sequence of display set presentation groups.
        /// </summary>
        public IObservableEnumerable<DisplaySetPresentationGroupDefinitionViewModel> PresentationGroupsSequence
        {
            get { return InternalPresentationGroups; }
        }

        /// <summary>
        /// Gets the command that adds an existing presentation group to the hanging protocol.
        /// </summary>
        public CommandViewModel AddDisplaySetPresentationGroupCommand
        {
            get
            {
                if (_addDisplaySetPresentationGroupCmd == null)
                {
                    // Each command is created once, on first access, and then cached, so bindings
                    // always get the same instance.
                    _addDisplaySetPresentationGroupCmd = new CommandViewModel(
                        new AddDisplaySetPresentationGroupCommand(
                            this, PresentationGroupAddedToHangingProtocol))
                    {
                        Name = Strings.AddDisplaySetPresentationGroupCommandName,
                        Description = Strings.AddDisplaySetPresentationGroupCommandDescription
                    };
                }

                return _addDisplaySetPresentationGroupCmd;
            }
        }

        /// <summary>
        /// Gets the command that creates a new presentation group and adds it to the hanging protocol.
        /// </summary>
        public CommandViewModel CreateDisplaySetPresentationGroupCommand
        {
            get
            {
                if (_createDisplaySetPresentationGroupCmd == null)
                {
                    _createDisplaySetPresentationGroupCmd = new CommandViewModel(
                        new CreateDisplaySetPresentationGroupCommand(
                            this, PresentationGroupAddedToHangingProtocol))
                    {
                        Name = Strings.CreateDisplaySetPresentationGroupCommandName,
                        Description = Strings.CreateDisplaySetPresentationGroupCommandDescription
                    };
                }

                return _createDisplaySetPresentationGroupCmd;
            }
        }

        /// <summary>
        /// Gets the command that removes a display set presentation group from the hanging protocol.
        /// </summary>
        public CommandViewModel RemoveDisplaySetPresentationGroupCommand
        {
            get
            {
                if (_removeDisplaySetPresentationGroupCmd == null)
                {
                    _removeDisplaySetPresentationGroupCmd = new CommandViewModel(
                        new RemoveDisplaySetPresentationGroupCommand(
                            this, PresentationGroupRemovedFromHangingProtocol))
                    {
                        Name = Strings.RemoveDisplaySetPresentationGroupCommandName,
                        Description = Strings.RemoveDisplaySetPresentationGroupCommandDescription
                    };
                }

                return _removeDisplaySetPresentationGroupCmd;
            }
        }

        /// <summary>
        /// Gets the command that removes all display set presentation groups from the hanging protocol.
        /// </summary>
        public CommandViewModel RemoveAllDisplaySetPresentationGroupsCommand
        {
            get
            {
                if (_removeAllDisplaySetPresentationGroupsCmd == null)
                {
                    _removeAllDisplaySetPresentationGroupsCmd = new CommandViewModel(
                        new RemoveAllDisplaySetPresentationGroupsCommand(
                            this, AllPresentationGroupsRemovedFromHangingProtocol))
                    {
                        Name = Strings.RemoveAllDisplaySetPresentationGroupsCommandName,
                        Description = Strings.RemoveAllDisplaySetPresentationGroupsCommandDescription
                    };
                }

                return _removeAllDisplaySetPresentationGroupsCmd;
            }
        }

        /// <summary>
        /// Gets the command that duplicates a selected display set presentation group and 
        /// adds it to the hanging protocol.
        /// </summary>
        public CommandViewModel DuplicateDisplaySetPresentationGroupCommand
        {
            get
            {
                if (_duplicateDisplaySetPresentationGroupCmd == null)
                {
                    _duplicateDisplaySetPresentationGroupCmd = new CommandViewModel(
                        new DuplicateDisplaySetPresentationGroupCommand(
                            this, PresentationGroupAddedToHangingProtocol))
                    {
                        Name = Strings.DuplicateDisplaySetPresentationGroupCommandName,
                        Description = Strings.DuplicateDisplaySetPresentationGroupCommandDescription
                    };
                }

                return _duplicateDisplaySetPresentationGroupCmd;
            }
        }

        /// <summary>
        /// Gets the command that moves a display set presentation group to another index
        /// within the presentation group sequence.
        /// </summary>
        public CommandViewModel RepositionDisplaySetPresentationGroupCommand
        {
            get
            {
                if (_repositionDisplaySetPresentationGroupCmd == null)
                {
                    // Repositioning receives no callback, so the order of the list must be handled
                    // by the command through this view-model.
                    _repositionDisplaySetPresentationGroupCmd = new CommandViewModel(
                        new RepositionDisplaySetPresentationGroupCommand(this))
                    {
                        Name = Strings.RepositionDisplaySetPresentationGroupCommandName,
                        Description = Strings.RepositionDisplaySetPresentationGroupCommandDescription
                    };
                }

                return _repositionDisplaySetPresentationGroupCmd;
            }
        }

        /// <summary>
        /// Gets the command that will open up the viewer for editing display set presentation
        /// groups attributes, namely display set layout, image source(s) and more.
        /// </summary>
        public CommandViewModel EditDisplaySetPresentationGroupCommand
        {
            get
            {
                if (_editDisplaySetPresentationGroupCmd == null)
                {
                    _editDisplaySetPresentationGroupCmd = new CommandViewModel(
                        new EditDisplaySetPresentationGroupCommand(this))
                    {
                        Name = Strings.EditDisplaySetPresentationGroupCommandName,
                        Description = Strings.EditDisplaySetPresentationGroupCommandDescription
                    };
                }

                return _editDisplaySetPresentationGroupCmd;
            }
        }

        /// <summary>
        /// Gets the command that selects a display set presentation group by its number.
        /// </summary>
        public CommandViewModel SelectDisplaySetPresentationGroupByNumberCommand
        {
            get
            {
                if (_selectDisplaySetPresentationGroupByIndexCmd == null)
                {
                    _selectDisplaySetPresentationGroupByIndexCmd = new CommandViewModel(
                        new SelectDisplaySetPresentationGroupByNumberCommand(this))
                    {
                        Name = Strings.SelectDisplaySetPresentationGroupByNumberCommandName,
                        Description = Strings.SelectDisplaySetPresentationGroupByNumberCommandDescription
                    };
                }

                return _selectDisplaySetPresentationGroupByIndexCmd;
            }
        }

        /// <summary>
        /// Gets the command that selects the next display set presentation group.
        /// </summary>
        public CommandViewModel SelectNextDisplaySetPresentationGroup
        {
            get
            {
                if (_selectNextDisplaySetPresentationGroupCmd == null)
                {
                    _selectNextDisplaySetPresentationGroupCmd = new CommandViewModel(
                        new SelectNextDisplaySetPresentationGroupCommand(this))
                    {
                        Name = Strings.SelectNextDisplaySetPresentationGroupCommandName,
                        Description = Strings.SelectNextDisplaySetPresentationGroupCommandDescription
                    };
                }

                return _selectNextDisplaySetPresentationGroupCmd;
            }
        }

        /// <summary>
        /// Gets the command that selects the previous display set presentation group.
        /// </summary>
        public CommandViewModel SelectPreviousDisplaySetPresentationGroup
        {
            get
            {
                if (_selectPreviousDisplaySetPresentationGroupCmd == null)
                {
                    _selectPreviousDisplaySetPresentationGroupCmd = new CommandViewModel(
                        new SelectPreviousDisplaySetPresentationGroupCommand(this))
                    {
                        Name = Strings.SelectPreviousDisplaySetPresentationGroupCommandName,
                        Description = Strings.SelectPreviousDisplaySetPresentationGroupCommandDescription
                    };
                }

                return _selectPreviousDisplaySetPresentationGroupCmd;
            }
        }

        /// <summary>
        /// The list is created lazily on first use, so it is never null. It is also what
        /// ImageSetsSequence exposes to callers.
        /// </summary>
        private IObservableList<ImageSetDefinitionViewModel> InternalImageSets
        {
            get
            {
                if (_imageSets == null)
                {
                    _imageSets = new ThreadSafeObservableCollection<ImageSetDefinitionViewModel>();
                }

                return _imageSets;
            }
        }

        /// <summary>
        /// The list is created lazily, so it is never null. It is also what
        /// PresentationGroupsSequence exposes to callers.
        /// </summary>
        private IObservableList<DisplaySetPresentationGroupDefinitionViewModel> InternalPresentationGroups
        {
            get
            {
                if (_presentationGroups == null)
                {
                    _presentationGroups = new ThreadSafeObservableCollection<DisplaySetPresentationGroupDefinitionViewModel>();
                }

                return _presentationGroups;
            }
        }

        /// <summary>
        /// Determines whether one <see cref="HangingProtocolDefinitionViewModel"/> object 
        /// is equal to another object.
        /// </summary>
        /// <param name="obj">Another object to which to compared.</param>
        /// <returns>true if the objects are equal; otherwise, false.</returns>
        public override bool Equals(object obj)
        {
            return Equals(obj as HangingProtocolDefinitionViewModel);
        }

        /// <summary>
        /// Determines whether one <see cref="HangingProtocolDefinitionViewModel"/> object 
        /// is equal to another instance this view-model object.
        /// </summary>
        /// <param name="obj">Another instance of the view-model object to which to compared.</param>
        /// <returns>true if the objects are equal; otherwise, false.</returns>
        public bool Equals(HangingProtocolDefinitionViewModel obj)
        {
            // Two view-models are equal when the base class says so, or when they wrap the same
            // model instance. The same model means equality by reference unless the model
            // overloads ==.
            var isEqual = base.Equals(obj);
            if (!isEqual && obj != null)
            {
                // Equality may come from the model, yet GetHashCode uses only the base hash. Two
                // equal view-models over one model may therefore hash differently.
                isEqual = Model == obj.Model;
            }

            return isEqual;
        }

        /// <summary>
        /// Determines whether one <see cref="HangingProtocolDefinitionViewModel"/> object 
        /// is equal to another instance this view-model object.
        /// </summary>
        /// <param name="lhs">One instance of the view-model object to which to compared.</param>
        /// <param name="rhs">Another instance of the view-model object to which to compared.</param>
        /// <returns>true if the objects are equal; otherwise, false.</returns>
        public static bool operator ==(
            HangingProtocolDefinitionViewModel lhs, HangingProtocolDefinitionViewModel rhs)
        {
            var isEqual = false;
            // Two null operands compare equal. When only the left operand is null, the result is
            // false.
            if (ReferenceEquals(lhs, null))
            {
                isEqual = ReferenceEquals(rhs, null);
            }
            else
            {
                isEqual = lhs.Equals(rhs);
            }

            return isEqual;
        }

        /// <summary>
        /// Determines whether one <see cref="HangingProtocolDefinitionViewModel"/> object 
        /// is not equal to another instance this view-model object.
        /// </summary>
        /// <param name="lhs">One instance of the view-model object to which to compared.</param>
        /// <param name="rhs">Another instance of the view-model object to which to compared.</param>
        /// <returns>true if the objects are not equal; otherwise, false.</returns>
        public static bool operator !=(
            HangingProtocolDefinitionViewModel lhs, HangingProtocolDefinitionViewModel rhs)
        {
            var isEqual = false;
            // This mirrors operator ==, so != always returns the opposite of ==.
            if (ReferenceEquals(lhs, null))
            {
                isEqual = !ReferenceEquals(rhs, null);
            }
            else
            {
                isEqual = !lhs.Equals(rhs);
            }

            return isEqual;
        }

        /// <summary>
        /// Gets a hash code for this object.
        /// </summary>
        /// <returns>The hash code of the view-model.</returns>
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// Occurs when a property of a presentation group view-model changes.
        /// </summary>
        /// <param name="sender">
        /// The <see cref="DisplaySetPresentationGroupDefinitionViewModel"/> object that raised 
        /// the property changed event.
        /// </param>
        /// <param name="e">
        /// The <see cref="System.ComponentModel.PropertyChangedEventArgs"/> that contains the property changed data.
        /// </param>
        private void OnDisplaySetPresentationGroupViewModelPropertyChanged(
            object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only IsSelected is handled. Changes to any other property of a presentation group
            // are ignored here.
            switch (e.PropertyName)
            {
                case "IsSelected":
                    // The sender is cast with as. A sender that is not a presentation group
                    // view-model becomes null, and reading its IsSelected then fails.
                    DisplaySetPresentationGroupViewModelIsSelectedChanged(
                        sender as DisplaySetPresentationGroupDefinitionViewModel);
                    break;
            }
        }

        /// <summary>
        /// Performs any initialization necessary for the view-model.
        /// </summary>
        protected virtual void InitializeModel()
        {
            // Image sets are loaded before presentation groups. The groups are then loaded in
            // model order, which is the order kept in PresentationGroupsSequence.
            Name = Model.Name;
            // Each model entry gets its own view-model, and the matching remove methods rely on
            // this one-to-one pairing.
            foreach (ImageSetDefinition imageSet in Model.ImageSetsSequence)
            {
                ImageSetAddedToHangingProtocol(imageSet);
            }

            foreach (DisplaySetPresentationGroupDefinition presentationGroup in Model.PresentationGroupsSequence)
            {
                PresentationGroupAddedToHangingProtocol(presentationGroup);
            }
        }

        /// <summary>
        /// Performs any deinitialization necessary for the view-model.
        /// </summary>
        protected virtual void DeinitializeModel()
        {
            // SelectedPresentationGroup is cleared before the groups are removed and disposed.
            // Image sets are removed before presentation groups.
            Name = string.Empty;
            SelectedPresentationGroup = null;
            AllImageSetsRemovedFromHangingProtocol();
            AllPresentationGroupsRemovedFromHangingProtocol();
        }

        /// <summary>
        /// Creates and adds an image set view-model to the internal list.
        /// </summary>
        /// <param name="imageSet">The image set model.</param>
        private void ImageSetAddedToHangingProtocol(ImageSetDefinition imageSet)
        {
            var ivm = new ImageSetDefinitionViewModel(imageSet);
            InternalImageSets.Add(ivm);
        }

        /// <summary>
        /// Removes the image set view-model from the internal list.
        /// </summary>
        /// <param name="imageSet">The image set model.</param>
        private void ImageSetRemovedFromHangingProtocol(ImageSetDefinition imageSet)
        {
            // Single throws unless exactly one image set view-model wraps the given model.
            var ivm = InternalImageSets.Single(o => o.Model == imageSet);
            InternalImageSets.Remove(ivm);
            // Each image set view-model is owned by this view-model, so it is disposed once it
            // leaves the list.
            ivm.Dispose();
        }

        /// <summary>
        /// Removes all image set view-models from the internal list
        /// </summary>
        private void AllImageSetsRemovedFromHangingProtocol()
        {
            // The list is copied before Clear so that the removed view-models can still be
            // disposed afterwards.
            var ivmList = InternalImageSets.ToList();
            InternalImageSets.Clear();
            foreach (ImageSetDefinitionViewModel ivm in ivmList)
            {
                ivm.Dispose();
            }
        }
        
        /// <summary>
        /// Creates and adds a presentation group view-model to the internal list.
        /// </summary>
        /// <param name="presentationGroup">The presentation group model.</param>
        private void PresentationGroupAddedToHangingProtocol(DisplaySetPresentationGroupDefinition presentationGroup)
        {
            // Only a group numbered 1 is selected automatically, and only while nothing is
            // selected yet. A group added with any other number stays unselected.
            var pg = new DisplaySetPresentationGroupDefinitionViewModel(presentationGroup);
            // The group is added to the list and the handler is attached before IsSelected is set,
            // so the selection change goes through
            // DisplaySetPresentationGroupViewModelIsSelectedChanged.
            InitializeDisplaySetPresenationGroup(pg);
            if (SelectedPresentationGroup == null && pg.Number == 1)
            {
                pg.IsSelected = true;
            }
        }

        private void PresentationGroupRemovedFromHangingProtocol(DisplaySetPresentationGroupDefinition presentationGroup)
        {
            // Single throws if no view-model, or more than one, wraps this model, so the group
            // must have been added through PresentationGroupAddedToHangingProtocol exactly once
            // before it is removed here.
            var pg = InternalPresentationGroups.Single(o => o.Model == presentationGroup);
            int nextSelectedIndex = -1;
            if (pg.IsSelected)
            {
                // The removed group's index is recorded before it leaves the list, so a neighbour
                // can be selected in its place afterwards.
                nextSelectedIndex = InternalPresentationGroups.IndexOf(pg);
                // The selection is cleared before the group is removed, so
                // SelectedPresentationGroup never points at a disposed view-model.
                SelectedPresentationGroup = null;
            }
            // The handler is detached before Dispose, so any IsSelected change raised while the
            // group is torn down does not reach this view-model.
            DeinitializeDisplaySetPresentationGroup(pg);
            pg.Dispose();

            // A new selection is made only when the removed group was the selected one and at
            // least one group is left; with an empty list nothing is selected.
            if (nextSelectedIndex >= 0 && InternalPresentationGroups.Count > 0)
            {
                // The group just before the removed one is selected. For example, removing the
                // selected group at index 2 of 4 selects index 1. Removing index 0 selects the
                // group that moved into index 0.
                if (nextSelectedIndex > 0)
                {
                    nextSelectedIndex--;
                }

                // Setting IsSelected raises PropertyChanged, and
                // OnDisplaySetPresentationGroupViewModelPropertyChanged then sets
                // SelectedPresentationGroup, so it is not assigned here.
                InternalPresentationGroups[nextSelectedIndex].IsSelected = true;
            }
        }

        /// <summary>
        /// Removes all presentation group view-models from the internal list.
        /// </summary>
        private void AllPresentationGroupsRemovedFromHangingProtocol()
        {
            // The selection is cleared first, so the selected property never refers to a group
            // that has been disposed.
            SelectedPresentationGroup = null;
            // The list is copied before Clear so that each group can still be reached and disposed
            // afterwards.
            var pgList = InternalPresentationGroups.ToList();
            InternalPresentationGroups.Clear();
            foreach (DisplaySetPresentationGroupDefinitionViewModel pg in pgList)
            {
                // The handler is detached before Dispose, so a disposed group no longer calls back
                // into this view-model.
                pg.PropertyChanged -= OnDisplaySetPresentationGroupViewModelPropertyChanged;
                pg.Dispose();
            }
        }

        /// <summary>
        /// Adds the view-model to the internal collection of view models and 
        /// listens for property changed events.
        /// </summary>
        /// <param name="pg">The view-model to initialize.</param>
        private void InitializeDisplaySetPresenationGroup(DisplaySetPresentationGroupDefinitionViewModel pg)
        {
            InternalPresentationGroups.Add(pg);
            pg.PropertyChanged += OnDisplaySetPresentationGroupViewModelPropertyChanged;
        }

        /// <summary>
        /// Removes the specified presentation group from the internal collection of view models
        /// and stops listening for property changes.
        /// </summary>
        /// <param name="pg">The view-model to deinitialize.</param>
        private void DeinitializeDisplaySetPresentationGroup(DisplaySetPresentationGroupDefinitionViewModel pg)
        {
            pg.PropertyChanged -= OnDisplaySetPresentationGroupViewModelPropertyChanged;
            InternalPresentationGroups.Remove(pg);
        }

        /// <summary>
        /// This keeps at most one group selected. Whenever a group's IsSelected changes, the
        /// selected property is cleared first and is then set again only if that group is now
        /// selected.
        /// </summary>
        private void DisplaySetPresentationGroupViewModelIsSelectedChanged(
            DisplaySetPresentationGroupDefinitionViewModel hpdvm)
        {
            // Clearing first means a group that has just been deselected leaves no selected group.
            // It also makes the final assignment raise its events even if it sets the same
            // reference.
            SelectedPresentationGroup = null;
            if (hpdvm.IsSelected)
            {
                // Setting IsSelected false on the other groups calls back into this method for
                // each of them. Those calls clear SelectedPresentationGroup, and the assignment
                // after the loop restores it.
                foreach (var pg in InternalPresentationGroups.Where(o => o.IsSelected && !ReferenceEquals(o, hpdvm)))
                {
                    pg.IsSelected = false;
                }

                // This is set after the loop, so the nested callbacks for the other groups cannot
                // overwrite it.
                SelectedPresentationGroup = hpdvm;
            }
        }

        /// <summary>
        /// Contains the selected presentation group.
        /// </summary>
        private DisplaySetPresentationGroupDefinitionViewModel _selectedPresentationGroup;
        /// <summary>
        /// Contains the collection of image sets.
        /// </summary>
        private IObservableList<ImageSetDefinitionViewModel> _imageSets;
        /// <summary>
        /// Contains the collection of display set presentation groups.
        /// </summary>
        private IObservableList<DisplaySetPresentationGroupDefinitionViewModel> _presentationGroups;
        /// <summary>
        /// Contains the command that selects a display set presentation group by its number.
        /// </summary>
        private CommandViewModel _selectDisplaySetPresentationGroupByIndexCmd;
        /// <summary>
        /// Contains the command that selects the next display set presentation group.
        /// </summary>
        private CommandViewModel _selectNextDisplaySetPresentationGroupCmd;
        /// <summary>
        /// Contains the command that selects the previous display set presentation group.
        /// </summary>
        private CommandViewModel _selectPreviousDisplaySetPresentationGroupCmd;
        /// <summary>
        /// Contains the command that adds an existing presentation group to the hanging protocol.
        /// </summary>
        private CommandViewModel _addDisplaySetPresentationGroupCmd;
        /// <summary>
        /// Contains the command that creates a new presentation group and adds it to the hanging protocol.
        /// </summary>
        private CommandViewModel _createDisplaySetPresentationGroupCmd;
        /// <summary>
        /// Contains the command that removes a display set presentation group from the hanging protocol.
        /// </summary>
        private CommandViewModel _removeDisplaySetPresentationGroupCmd;
        /// <summary>
        /// Contains the command that removes all display set presentation groups from the hanging protocol.
        /// </summary>
        private CommandViewModel _removeAllDisplaySetPresentationGroupsCmd;
        /// <summary>
        /// Contains the command that duplicates a selected display set presentation group and 
        /// adds it to the hanging protocol.
        /// </summary>
        private CommandViewModel _duplicateDisplaySetPresentationGroupCmd;
        /// <summary>
        /// Contains the command that moves a display set presentation group to another index
        /// within the presentation group sequence.
        /// </summary>
        private CommandViewModel _repositionDisplaySetPresentationGroupCmd;
        /// <summary>
        /// Contains the command that will open up the viewer for editing display set presentation
        /// groups attributes, namely display set layout, image source(s) and more.
        /// </summary>
        private CommandViewModel _editDisplaySetPresentationGroupCmd;
    }
}
