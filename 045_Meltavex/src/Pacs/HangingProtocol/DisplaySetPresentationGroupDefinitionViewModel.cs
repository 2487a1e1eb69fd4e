#region Using_Directives

using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;

using Meltavex.Applications.PacsViewer;
using Meltavex.Common.ComponentModel;
using Meltavex.Pacs.HangingProtocol.ViewModels.Commands;


#endregion

namespace Meltavex.Pacs.HangingProtocol
{
    /// <summary>
    ///   Wraps the DisplaySetPresentationGroupDefinition in a ViewModel
    /// </summary>
    internal class DisplaySetPresentationGroupDefinitionViewModel : ViewModel<DisplaySetPresentationGroupDefinition>, ISelectable
    {
        #region Private Fields

        private IObservableList<DisplaySetDefinitionViewModel> _displaySetsSequence;

        private CommandViewModel _addDisplaySetCmd;
        private CommandViewModel _removeDisplaySetCmd;
        private CommandViewModel _removeAllDisplaySetsCmd;
        private CommandViewModel _updateCmd;

        private CommandViewModel _splitImageBoxHorizontallyCmd;
        private CommandViewModel _splitImageBoxVerticallyCmd;

        private bool _isSelected;
        private bool _ignorePropertyChangedEvents;

        private ImageBoxDefinitionViewModel _selectedImageBox;

        private IList<ImageBoxDefinitionViewModel> _privateImageBoxesCollection;

        #endregion

        #region Construction

        /// <summary>
        ///   Constructor that supports WPF binding
        /// </summary>
        /// <param name="model"> The model </param>
        public DisplaySetPresentationGroupDefinitionViewModel(DisplaySetPresentationGroupDefinition model)
            : base(model)
        {
            InitializeModel();
        }

        /// <summary>
        ///   Private disposer that does resource cleanup
        /// </summary>
        /// <param name="disposing"> true if it is safe to cleanup all members they may have circular references or non-GC'ed resources require external cleanup </param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Display sets are unregistered and disposed first, while the fields they use are
                // still set; the fields are cleared afterwards.
                DeinitalizeModel();

                _displaySetsSequence = null;
                _selectedImageBox = null;
                _privateImageBoxesCollection = null;

                if (_addDisplaySetCmd != null)
                {
                    _addDisplaySetCmd.Dispose();
                    _addDisplaySetCmd = null;
                }

                if (_removeDisplaySetCmd != null)
                {
                    _removeDisplaySetCmd.Dispose();
                    _removeDisplaySetCmd = null;
                }

                if (_removeAllDisplaySetsCmd != null)
                {
                    _removeAllDisplaySetsCmd.Dispose();
                    _removeAllDisplaySetsCmd = null;
                }

                if (_updateCmd != null)
                {
                    _updateCmd.Dispose();
                    _updateCmd = null;
                }

                if (_splitImageBoxHorizontallyCmd != null)
                {
                    _splitImageBoxHorizontallyCmd.Dispose();
                    _splitImageBoxHorizontallyCmd = null;
                }

                if (_splitImageBoxVerticallyCmd != null)
                {
                    _splitImageBoxVerticallyCmd.Dispose();
                    _splitImageBoxVerticallyCmd = null;
                }
            }

            base.Dispose(disposing);
        }

        #endregion

        public double GetFirstSpatialPositionWidth
        {
            get
            {
                // Returns 0 when no image boxes are tracked; otherwise the first registered box's
                // width is used.
                if (!InternalPrivateImageBoxesCollection.Any())
                {
                    return 0;
                }

                return InternalPrivateImageBoxesCollection[0].SpatialPosition.Width;
            }
        }

        /// <summary>
        ///   Determines whether the DisplaySetPresentationGroupDefinition is selected
        /// </summary>
        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                if (value != _isSelected)
                {
                    _isSelected = value;
                    OnPropertyChanged("IsSelected");
                }
            }
        }

        /// <summary>
        ///   The Enabled property of the DisplaySetPresentationGroupDefinition model
        /// </summary>
        public bool Enabled
        {
            get { return Model.Enabled; }
            set
            {
                if (value != Model.Enabled)
                {
                    Model.Enabled = value;
                    OnPropertyChanged("Enabled");
                }
            }
        }

        /// <summary>
        ///   The Number property of the DisplaySetPresentationGroupDefinition model
        /// </summary>
        public uint Number
        {
            get { return Model.Number; }
            set
            {
                if (value != Model.Number)
                {
                    Model.Number = value;
                    OnPropertyChanged("Number");
                }
            }
        }

        /// <summary>
        ///   The currently selected ImageBoxDefinition
        /// </summary>
        public ImageBoxDefinitionViewModel SelectedImageBox
        {
            get { return _selectedImageBox; }
            private set
            {
                if (value != _selectedImageBox)
                {
                    // Changing is raised before the field is written so listeners can still read
                    // the outgoing box.
                    OnPropertyChanging("SelectedImageBox");
                    _selectedImageBox = value;
                    OnPropertyChanged("SelectedImageBox");
                }
            }
        }


        /// <summary>
        ///   The collection of DisplaySetDefinitions contained within the DisplaySetPresentationGroupDefinition model
        /// </summary>
        public IObservableEnumerable<DisplaySetDefinitionViewModel> DisplaySetsSequence
        {
            get { return InternalDisplaySets; }
        }

        /// <summary>
        ///   The AddDisplaySetCommand definition
        /// </summary>
        public CommandViewModel AddDisplaySetCommand
        {
            get
            {
                if (_addDisplaySetCmd == null)
                {
                    // Commands are created on first access and kept for the life of this view
                    // model; Dispose releases only those that were created.
                    _addDisplaySetCmd = new CommandViewModel(new AddDisplaySetCommand(Model, DisplaySetAddedToPresentationGroup))
                                            {
                                                Name = Strings.AddDisplaySetCommandName,
                                                Description = Strings.AddDisplaySetCommandDescription
                                            };
                }
                return _addDisplaySetCmd;
            }
        }

        /// <summary>
        ///   The RemoveDisplaySetCommand definition
        /// </summary>
        public CommandViewModel RemoveDisplaySetCommand
        {
            get
            {
                if (_removeDisplaySetCmd == null)
                {
                    // This command receives the view model itself, while add, remove all and
                    // update receive the model.
                    _removeDisplaySetCmd = new CommandViewModel(new RemoveDisplaySetCommand(this, DisplaySetRemovedFromPresentationGroup))
                                              {
                                                  Name = Strings.RemoveDisplaySetCommandName,
                                                  Description = Strings.RemoveDisplaySetCommandDescription
                                              };
                }
                return _removeDisplaySetCmd;
            }
        }

        /// <summary>
        ///   The RemoveAllDisplaySetsCommand definition
        /// </summary>
        public CommandViewModel RemoveAllDisplaySetsCommand
        {
            get
            {
                if (_removeAllDisplaySetsCmd == null)
                {
                    _removeAllDisplaySetsCmd =
                        new CommandViewModel(new RemoveAllDisplaySetsCommand(Model, AllDisplaySetsRemovedFromPresentationGroup))
                            {
                                Name = Strings.RemoveAllDisplaySetsCommandName,
                                Description = Strings.RemoveAllDisplaySetsCommandDescription
                            };
                }
                return _removeAllDisplaySetsCmd;
            }
        }

        /// <summary>
        ///   The UpdateCommand definition
        /// </summary>
        public CommandViewModel UpdateCommand
        {
            get
            {
                if (_updateCmd == null)
                {
                    _updateCmd =
                        new CommandViewModel(new UpdateDisplaySetPresentationGroupCommand(Model, UpdateProperties))
                            {
                                Name = Strings.UpdateDisplaySetPresentationGroupCommandName,
                                Description = Strings.UpdateDisplaySetPresentationGroupCommandDescription
                            };
                }
                return _updateCmd;
            }
        }

        /// <summary>
        ///   The SplitImageBoxHorizontallyCommand definition
        /// </summary>
        public CommandViewModel SplitImageBoxHorizontallyCommand
        {
            get
            {
                if (_splitImageBoxHorizontallyCmd == null)
                {
                    // Splitting reports its new display set through the same delegate used by add,
                    // so split results are wrapped and registered the same way.
                    _splitImageBoxHorizontallyCmd =
                        new CommandViewModel(new SplitImageBoxHorizontallyCommand(this, DisplaySetAddedToPresentationGroup))
                            {
                                Name = Strings.SplitImageBoxHorizontallyCommandName,
                                Description = Strings.SplitImageBoxHorizontallyCommandDescription
                            };
                }
                return _splitImageBoxHorizontallyCmd;
            }
        }

        /// <summary>
        ///   The SplitImageBoxVerticallyCommand definition
        /// </summary>
        public CommandViewModel SplitImageBoxVerticallyCommand
        {
            get
            {
                if (_splitImageBoxVerticallyCmd == null)
                {
                    _splitImageBoxVerticallyCmd =
                        new CommandViewModel(new SplitImageBoxVerticallyCommand(this, DisplaySetAddedToPresentationGroup))
                            {
                                Name = Strings.SplitImageBoxVerticallyCommandName,
                                Description = Strings.SplitImageBoxVerticallyCommandDescription
                            };
                }
                return _splitImageBoxVerticallyCmd;
            }
        }

        #region Private Functions

        /// <summary>
        ///   The backing store for the DisplaySetsSequence collection
        /// </summary>
        private IObservableList<DisplaySetDefinitionViewModel> InternalDisplaySets
        {
            get
            {
                if (_displaySetsSequence == null)
                {
                    // Created on first access so the getter never returns null, including after
                    // Dispose has cleared the field.
                    _displaySetsSequence = new ThreadSafeObservableCollection<DisplaySetDefinitionViewModel>();
                }
                return _displaySetsSequence;
            }
            set
            {
                // Changes are raised under the public name DisplaySetsSequence, since that is the
                // property bound by views.
                OnPropertyChanging("DisplaySetsSequence");
                _displaySetsSequence = value;
                OnPropertyChanged("DisplaySetsSequence");
            }
        }

        private IList<ImageBoxDefinitionViewModel> InternalPrivateImageBoxesCollection
        {
            get
            {
                if (_privateImageBoxesCollection == null)
                {
                    // Flat list of every tracked image box across all display sets, in
                    // registration order; duplicates are possible when a box is shared.
                    _privateImageBoxesCollection = new List<ImageBoxDefinitionViewModel>();
                }
                return _privateImageBoxesCollection;
            }
        }

        /// <summary>
        ///   The PropertyChanging event for the DisplaySetDefinitionViewModel models
        /// </summary>
        private void OnDisplaySetPropertyChanging(object sender, PropertyChangingEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "ImageBoxesSequence":
                    DisplaySetImageBoxesSequencePropertyChanging(sender as DisplaySetDefinitionViewModel);
                    break;
            }
        }

        /// <summary>
        ///   The OnPropertyChanged event for the DisplaySetDefinitionViewModel models
        /// </summary>
        private void OnDisplaySetPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "ImageBoxesSequence":
                    DisplaySetImageBoxesSequencePropertyChanged(sender as DisplaySetDefinitionViewModel);
                    break;
            }
        }

        /// <summary>
        ///   The CollectionChanged event for the DisplaySetDefinitionViewModel models
        /// </summary>
        private void OnDisplaySetImageBoxesCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems != null)
            {
                foreach (ImageBoxDefinitionViewModel ibvm in e.OldItems)
                {
                    ImageBoxRemovedFromDisplaySet(ibvm);
                }
            }

            if (e.NewItems != null)
            {
                foreach (ImageBoxDefinitionViewModel ibvm in e.NewItems)
                {
                    ImageBoxAddedToDisplaySet(ibvm);
                }
            }

            if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                // A Reset carries no OldItems, so the owning display set is found by comparing
                // each ImageBoxesSequence to the sender by reference; Single throws if no display
                // set, or more than one, owns that collection.
                DisplaySetDefinitionViewModel dsvm =
                    DisplaySetsSequence.Single(o => o.ImageBoxesSequence == sender);
                AllImageBoxesRemovedFromDisplaySet(dsvm);
            }
        }


        private void OnImageBoxPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (_ignorePropertyChangedEvents)
            {
                return;
            }

            switch (e.PropertyName)
            {
                case "IsSelected":
                    ImageBoxIsSelectedPropertyChanged(sender as ImageBoxDefinitionViewModel);
                    break;
            }
        }

        #endregion

        #region InitializeModel/DeinitalizeModel

        /// <summary>
        ///   Initializes the ViewModel based on the model
        /// </summary>
        private void InitializeModel()
        {
            foreach (DisplaySetDefinition ds in Model.DisplaySetsSequence)
            {
                DisplaySetAddedToPresentationGroup(ds);
            }
        }

        /// <summary>
        ///   Deinitializes the ViewModel based on the model
        /// </summary>
        private void DeinitalizeModel()
        {
            AllDisplaySetsRemovedFromPresentationGroup();
        }

        #endregion

        #region Helper Functions

        /// <summary>
        ///   Initializes the DisplaySetDefinitionViewModel ViewModel
        /// </summary>
        /// <param name="dsvm"> The DisplaySetDefinitionViewModel </param>
        private void InitializeDisplaySetViewModel(DisplaySetDefinitionViewModel dsvm)
        {
            //Add event handlers for each ImageBoxDefinitionViewModel
            foreach (ImageBoxDefinitionViewModel ibvm in dsvm.ImageBoxesSequence)
            {
                ImageBoxAddedToDisplaySet(ibvm);
            }

            //Add event handler for CollectionChanged
            dsvm.ImageBoxesSequence.CollectionChanged += OnDisplaySetImageBoxesCollectionChanged;
        }

        /// <summary>
        ///   Deinitializes the DisplaySetDefinitionViewModel ViewModel
        /// </summary>
        /// <param name="dsvm"> The DisplaySetDefinitionViewModel </param>
        private void DeinitializeDisplaySetViewModel(DisplaySetDefinitionViewModel dsvm)
        {
            //Remove the CollectionChanged event handler
            dsvm.ImageBoxesSequence.CollectionChanged -= OnDisplaySetImageBoxesCollectionChanged;

            //Remove event handlers for each ImageBoxDefinitionViewModel
            foreach (ImageBoxDefinitionViewModel ibvm in dsvm.ImageBoxesSequence)
            {
                ImageBoxRemovedFromDisplaySet(ibvm);
            }
        }


        /// <summary>
        ///   Handles adding an ImageBoxDefinitionViewModel to display set
        /// </summary>
        /// <param name="ibvm"> The ImageBoxDefinitionViewModel </param>
        private void ImageBoxAddedToDisplaySet(ImageBoxDefinitionViewModel ibvm)
        {
            //Register for the PropertyChanged event
            ibvm.PropertyChanged += OnImageBoxPropertyChanged;

            // The same instance can be held by more than one display set; each add subscribes the
            // handler and appends to the list again.
            InternalPrivateImageBoxesCollection.Add(ibvm);

            //Verify that the selected state is properly handled
            if (ibvm.IsSelected)
            {
                ImageBoxIsSelectedPropertyChanged(ibvm);
            }
        }

        /// <summary>
        ///   Handles removing an ImageBoxDefinitionViewModel from display set
        /// </summary>
        /// <param name="ibvm"> The ImageBoxDefinitionViewModel </param>
        private void ImageBoxRemovedFromDisplaySet(ImageBoxDefinitionViewModel ibvm)
        {
            //Deregister for the PropertyChanged event
            ibvm.PropertyChanged -= OnImageBoxPropertyChanged;

            // The selection is cleared before the box leaves the list, so SelectedImageBox never
            // refers to a box that is no longer tracked.
            if (SelectedImageBox == ibvm)
            {
                SelectedImageBox = null;
            }

            // List.Remove drops only the first matching entry.
            InternalPrivateImageBoxesCollection.Remove(ibvm);
        }

        /// <summary>
        ///   Handles removing all ImageBoxDefinitionViewModels from display set
        /// </summary>
        /// <param name="dsvm"> The DisplaySetDefinitionViewModel </param>
        private void AllImageBoxesRemovedFromDisplaySet(DisplaySetDefinitionViewModel dsvm)
        {
            //Verifies that there isn't another DisplaySetDefintion within the viewport that is already using the same instance of 
            //this ImageBoxDefinitionViewModel
            IEnumerable<ImageBoxDefinitionViewModel> remainingDisplaySets =
                DisplaySetsSequence.Where(o => o != dsvm)
                    .SelectMany(x => x.ImageBoxesSequence);

            // Boxes that another display set still holds are excluded, so a box shared between
            // display sets keeps its handler and its place in the private list. ToList takes a
            // snapshot because ImageBoxRemovedFromDisplaySet removes from the collection being
            // enumerated.
            foreach (
                ImageBoxDefinitionViewModel ibvm in InternalPrivateImageBoxesCollection.Except(remainingDisplaySets).ToList())
            {
                ImageBoxRemovedFromDisplaySet(ibvm);
            }
        }

        /// <summary>
        ///   Handles pre-notification of ImageBoxDefinitionViewModels changing within DisplaySetDefinitionViewModel
        /// </summary>
        /// <param name="dsvm"> The DisplaySetDefinitionViewModel </param>
        private void DisplaySetImageBoxesSequencePropertyChanging(DisplaySetDefinitionViewModel dsvm)
        {
            // Raised before a display set replaces its ImageBoxesSequence, so the boxes of the
            // outgoing sequence are unregistered while they are still reachable.
            AllImageBoxesRemovedFromDisplaySet(dsvm);
        }

        /// <summary>
        ///   Handles post-notification of ImageBoxDefinitionViewModels changing within DisplaySetDefinitionViewModel
        /// </summary>
        /// <param name="dsvm"> The DisplaySetDefinitionViewModel </param>
        private void DisplaySetImageBoxesSequencePropertyChanged(DisplaySetDefinitionViewModel dsvm)
        {
            // Raised after the replacement; the boxes of the new sequence are registered, and a
            // selected one takes the selection.
            foreach (ImageBoxDefinitionViewModel ibvm in dsvm.ImageBoxesSequence)
            {
                ImageBoxAddedToDisplaySet(ibvm);
            }
        }

        /// <summary>
        ///   Function to handle a change to the ImageBoxDefinitionViewModel IsSelected property
        /// </summary>
        /// <param name="ibvm"> The ImageBoxDefinitionViewModel </param>
        private void ImageBoxIsSelectedPropertyChanged(ImageBoxDefinitionViewModel ibvm)
        {
            if (ibvm.IsSelected)
            {
                //Find all other ImageBoxDefinitionViewModels that are selected
                List<ImageBoxDefinitionViewModel> deselectList =
                    DisplaySetsSequence.SelectMany(o => o.ImageBoxesSequence.Where(p => p != ibvm && p.IsSelected))
                        .ToList();

                // Deselecting each other box raises PropertyChanged with IsSelected false, which
                // would otherwise route back here and clear SelectedImageBox; the flag keeps those
                // events out while the loop runs.
                _ignorePropertyChangedEvents = true;

                //Deselect all the ImageBoxDefinitionViewModels
                foreach (ImageBoxDefinitionViewModel i in deselectList)
                {
                    i.IsSelected = false;
                }

                _ignorePropertyChangedEvents = false;

                // SelectedImageBox is set only after the deselection loop, so it changes once,
                // from the old box straight to the new one.
                SelectedImageBox = ibvm;
            }
            else
            {
                // Any box reporting IsSelected false clears the selection here, including one that
                // was not the selected box.
                SelectedImageBox = null;
            }
        }

        #endregion

        #region Command Delegates

        /// <summary>
        ///   The delegate to add a DisplaySet to a display set presentation group
        /// </summary>
        /// <param name="ds"> The DisplaySetDefinition </param>
        private void DisplaySetAddedToPresentationGroup(DisplaySetDefinition ds)
        {
            DisplaySetDefinitionViewModel dsvm = new DisplaySetDefinitionViewModel(ds);

            // Image box handlers and selection are set up before the display set is added, so
            // listeners reacting to the add already see a consistent SelectedImageBox.
            InitializeDisplaySetViewModel(dsvm);

            InternalDisplaySets.Add(dsvm);
        }

        /// <summary>
        ///   The delegate to remove a DisplaySet from a display set presentation group
        /// </summary>
        /// <param name="ds"> The DisplaySetDefinition </param>
        private void DisplaySetRemovedFromPresentationGroup(DisplaySetDefinition ds)
        {
            // Single throws if the model has no view model here, or has more than one.
            DisplaySetDefinitionViewModel dsvm = InternalDisplaySets.Single(o => o.Model == ds);
            // Unregistered before removal and disposal so no handler fires on a disposed view
            // model.
            DeinitializeDisplaySetViewModel(dsvm);
            InternalDisplaySets.Remove(dsvm);
            dsvm.Dispose();
        }

        /// <summary>
        ///   The delegate to remove all DisplaySets from a display set presentation group
        /// </summary>
        private void AllDisplaySetsRemovedFromPresentationGroup()
        {
            // A snapshot is taken so the collection can be cleared in one step before each view
            // model is unregistered and disposed.
            List<DisplaySetDefinitionViewModel> dsvmlist = InternalDisplaySets.ToList();
            InternalDisplaySets.Clear();
            foreach (DisplaySetDefinitionViewModel dsvm in dsvmlist)
            {
                DeinitializeDisplaySetViewModel(dsvm);
                dsvm.Dispose();
            }
        }


        /// <summary>
        ///   The delegate to update properties of a display set presentation group
        /// </summary>
        private void UpdateProperties()
        {
            //Clear the Selected ImageBox Definition
            SelectedImageBox = null;

            // Raised without a setter because the model's Number may have been changed directly by
            // the update command.
            OnPropertyChanged("Number");

            // The old list is captured before the setter below replaces the backing field; after
            // the swap it is the only way to reach the old view models for cleanup.
            IEnumerable<DisplaySetDefinitionViewModel> lastDsList = InternalDisplaySets;
            IObservableList<DisplaySetDefinitionViewModel> newDsList =
                new ThreadSafeObservableCollection<DisplaySetDefinitionViewModel>();
            // The new list is filled and every view model initialized before it is published, so
            // listeners receive one DisplaySetsSequence change with a complete list.
            foreach (DisplaySetDefinition ds in Model.DisplaySetsSequence)
            {
                DisplaySetDefinitionViewModel dsvm = new DisplaySetDefinitionViewModel(ds);
                newDsList.Add(dsvm);
                InitializeDisplaySetViewModel(dsvm);
            }

            //Update the Display Set list which triggers the viewport to refresh its image boxes;
            InternalDisplaySets = newDsList;

            // The old view models are deinitialized and disposed only after the swap, so bound
            // views never hold a disposed item.
            foreach (DisplaySetDefinitionViewModel dsvm in lastDsList)
            {
                DeinitializeDisplaySetViewModel(dsvm);
                dsvm.Dispose();
            }
        }

        #endregion
    }
}
