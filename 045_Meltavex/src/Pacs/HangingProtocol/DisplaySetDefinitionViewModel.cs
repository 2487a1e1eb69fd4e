/*
 * Wraps a DisplaySetDefinition for data binding. Its scalar properties read and write straight
 * through to the model and raise a change notification only when the new value differs. Alongside
 * the model it keeps a list of ImageBoxDefinitionViewModel objects, one per model image box, built
 * at construction and kept in step by callbacks that the add, remove, remove-all and update
 * commands receive. Each child is subscribed to, so that its IsSelected state rolls up into this
 * set's IsSelected. Dispose unsubscribes and disposes every child and every command that was
 * created.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Meltavex.Applications.PacsViewer;
using Meltavex.Common.ComponentModel;
using Meltavex.Pacs.HangingProtocol.ViewModels.Commands;

namespace Meltavex.Pacs.HangingProtocol
{
    internal class DisplaySetDefinitionViewModel : ViewModel<DisplaySetDefinition>, ISelectable
    {
        #region Fields

        /// <summary>
        /// Kept only on the view model, not in the model; it is set by the view or by
        /// ImageBoxIsSelectedPropertyChanged.
        /// </summary>
        private bool _isSelected;

        /// <summary>
        /// Created lazily by InternalImageBoxes and replaced whole by UpdateProperties, so read it
        /// through that property rather than this field.
        /// </summary>
        private IObservableList<ImageBoxDefinitionViewModel> _imageBoxesSequence = null;

        /// <summary>
        /// Each command wrapper is created on first access to its property; any that was never read
        /// stays null and is skipped on dispose.
        /// </summary>
        private CommandViewModel _addImageBoxCmd = null;
        private CommandViewModel _removeImageBoxCmd = null;
        private CommandViewModel _removeAllImageBoxesCmd = null;
        private CommandViewModel _updateCmd = null;
        #endregion

        #region Construction/Destruction

        public DisplaySetDefinitionViewModel(DisplaySetDefinition model) : base(model)
        {
            InitializeModel();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Children are unsubscribed and disposed while the list still exists; after the
                // field is cleared, a later read of InternalImageBoxes would build a fresh empty
                // list.
                DeinitializeModel();

                _imageBoxesSequence = null;

                if (_addImageBoxCmd != null) { _addImageBoxCmd.Dispose(); _addImageBoxCmd = null; }
                if (_removeImageBoxCmd != null) { _removeImageBoxCmd.Dispose(); _removeImageBoxCmd = null; }
                if (_removeAllImageBoxesCmd != null) { _removeAllImageBoxesCmd.Dispose(); _removeAllImageBoxesCmd = null; }
                if (_updateCmd != null) { _updateCmd.Dispose(); _updateCmd = null; }
            }

            base.Dispose(disposing);
        }

        #endregion

        #region Attributes

        /// <summary>
        /// Exposes the model's AllowNonFilteredContent under a view-facing name; the notification
        /// carries this property's name, not the model's.
        /// </summary>
        public bool AllowOtherDisplaySetsInImageBoxes
        {
            get { return this.Model.AllowNonFilteredContent; }
            set
            {
                if (value != this.Model.AllowNonFilteredContent)
                {
                    this.Model.AllowNonFilteredContent = value;
                    OnPropertyChanged("AllowOtherDisplaySetsInImageBoxes");
                }
            }
        }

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

        public uint Number
        {
            get { return this.Model.Number; }
            set
            {
                if (value != this.Model.Number)
                {
                    this.Model.Number = value;
                    OnPropertyChanged("Number");
                }
            }
        }

        public uint ImageSetNumber
        {
            get { return this.Model.ImageSetNumber; }
            set
            {
                if (value != this.Model.ImageSetNumber)
                {
                    this.Model.ImageSetNumber = value;
                    OnPropertyChanged("ImageSetNumber");
                }
            }
        }

        public string Label
        {
            get { return this.Model.Label; }
            set
            {
                // The culture-sensitive String.Equals treats two nulls as equal, so setting null
                // over null raises nothing.
                if (String.Equals(value, this.Model.Label, StringComparison.CurrentCulture) != true)
                {
                    this.Model.Label = value;
                    OnPropertyChanged("Label");
                }
            }
        }

        public DisplaySetPatientOrientation DisplaySetPatientOrientation
        {
            get { return this.Model.DisplaySetPatientOrientation; }
            set
            {
                // object.Equals handles null on either side and then defers to the type's Equals,
                // so a value that compares equal raises no notification.
                if (object.Equals(value, this.Model.DisplaySetPatientOrientation) != true)
                {
                    this.Model.DisplaySetPatientOrientation = value;
                    OnPropertyChanged("DisplaySetPatientOrientation");
                }
            }
        }

        /// <summary>
        /// UpdateProperties can swap in a whole new collection, so bindings should follow the
        /// ImageBoxesSequence change notification rather than keep one collection instance.
        /// </summary>
        public IObservableEnumerable<ImageBoxDefinitionViewModel> ImageBoxesSequence
        {
            get { return InternalImageBoxes; }
        }

        #endregion

        #region Commands

        public CommandViewModel AddImageBoxCommand
        {
            get
            {
                if (_addImageBoxCmd == null)
                {
                    // ImageBoxAddedToDisplaySet is passed as the callback, which is how a model
                    // box added by the command gets its child view model.
                    _addImageBoxCmd = new CommandViewModel(new AddImageBoxCommand(Model, ImageBoxAddedToDisplaySet))
                    {
                        Name = Strings.AddImageBoxCommandName,
                        Description = Strings.AddImageBoxCommandDescription,
                    };
                }
                return _addImageBoxCmd;
            }
        }

        public CommandViewModel RemoveImageBoxCommand
        {
            get
            {
                if (_removeImageBoxCmd == null)
                {
                    // This command, unlike the others, receives the view model itself rather than
                    // the model; its callback finds the child by its model instance.
                    _removeImageBoxCmd = new CommandViewModel(new RemoveImageBoxCommand(this, ImageBoxRemovedFromDisplaySet))
                    {
                        Name = Strings.RemoveDisplaySetCommandName,
                        Description = Strings.RemoveDisplaySetCommandDescription,
                    };
                }
                return _removeImageBoxCmd;
            }
        }

        public CommandViewModel RemoveAllImageBoxesCommand
        {
            get
            {
                if (_removeAllImageBoxesCmd == null)
                {
                    _removeAllImageBoxesCmd = new CommandViewModel(new RemoveAllImageBoxesCommand(Model, AllImageBoxesRemovedFromDisplaySet))
                    {
                        Name = Strings.RemoveAllImageBoxesCommandName,
                        Description = Strings.RemoveAllImageBoxesCommandDescription,
                    };
                }
                return _removeAllImageBoxesCmd;
            }
        }

        public CommandViewModel UpdateCommand
        {
            get
            {
                if (_updateCmd == null)
                {
                    // UpdateProperties is the callback that re-announces the numbers and rebuilds
                    // the children.
                    _updateCmd = new CommandViewModel(new UpdateDisplaySetCommand(Model, UpdateProperties))
                    {
                        Name = Strings.UpdateDisplaySetCommandName,
                        Description = Strings.UpdateDisplaySetCommandDescription,
                    };
                }
                return _updateCmd;
            }
        }

        #endregion

        #region Helpers

        private IObservableList<ImageBoxDefinitionViewModel> InternalImageBoxes
        {
            get
            {
                if (_imageBoxesSequence == null)
                {
                    _imageBoxesSequence = new ThreadSafeObservableCollection<ImageBoxDefinitionViewModel>();
                }
                return _imageBoxesSequence;
            }
            set
            {
                // The swap is bracketed by changing and changed notifications under the public
                // ImageBoxesSequence name, so bindings re-read the new collection.
                OnPropertyChanging("ImageBoxesSequence");
                _imageBoxesSequence = value;
                OnPropertyChanged("ImageBoxesSequence");
            }
        }

        private void OnImageBoxPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only IsSelected changes from a child are acted on; every other property name falls
            // through.
            switch (e.PropertyName)
            {
                case "IsSelected":
                    ImageBoxIsSelectedPropertyChanged(sender as ImageBoxDefinitionViewModel);
                    break;
            }
        }

        private void InitializeModel()
        {
            // Called from the constructor, so at creation the child list mirrors the model's boxes
            // in the same order.
            foreach (var ib in this.Model.ImageBoxesSequence)
            {
                ImageBoxAddedToDisplaySet(ib);
            }
        }

        private void DeinitializeModel()
        {
            AllImageBoxesRemovedFromDisplaySet();
        }

        private void ImageBoxAddedToDisplaySet(ImageBoxDefinition ib)
        {
            var ibvm = new ImageBoxDefinitionViewModel(ib);

            // New children are always appended at the end of the list.
            InternalImageBoxes.Add(ibvm);
            ibvm.PropertyChanged += OnImageBoxPropertyChanged;
        }

        private void ImageBoxRemovedFromDisplaySet(ImageBoxDefinition ib)
        {
            // Single throws if no child matches this model instance, or if more than one does.
            var ibvm = InternalImageBoxes.Single(o => o.Model == ib);

            InternalImageBoxes.Remove(ibvm);
            ibvm.PropertyChanged -= OnImageBoxPropertyChanged;

            ((Model)ibvm).Dispose();
        }

        private void AllImageBoxesRemovedFromDisplaySet()
        {
            // A snapshot is needed because the list is cleared before the children are torn down;
            // iterating the live list after Clear would visit nothing.
            var ibvmList = InternalImageBoxes.ToList();

            InternalImageBoxes.Clear();

            foreach (var ibvm in ibvmList)
            {
                Model ibvm_Model = (Model)ibvm;
                ibvm_Model.PropertyChanged -= OnImageBoxPropertyChanged;
                ibvm_Model.Dispose();
            }
        }

        /// <summary>
        /// Only Number and ImageSetNumber are re-announced. The child list is rebuilt from the
        /// model rather than diffed, so every old child is replaced even when its box is unchanged.
        /// </summary>
        private void UpdateProperties()
        {
            this.OnPropertyChanged("Number");
            this.OnPropertyChanged("ImageSetNumber");

            // The old list is kept so that its children are unsubscribed and disposed only after
            // the new list is published.
            var existingImageBoxes = InternalImageBoxes;

            // The new list is filled and subscribed completely before it is assigned, so bindings
            // never see a half-built list.
            var newImageBoxesList = new ThreadSafeObservableCollection<ImageBoxDefinitionViewModel>();
            foreach (var ib in this.Model.ImageBoxesSequence)
            {
                var ibvm = new ImageBoxDefinitionViewModel(ib);
                ibvm.PropertyChanged += OnImageBoxPropertyChanged;
                newImageBoxesList.Add(ibvm);
            }
            InternalImageBoxes = newImageBoxesList;

            foreach (var ibvm in existingImageBoxes)
            {
                Model ibvm_Model = (Model)ibvm;
                ibvm_Model.PropertyChanged -= OnImageBoxPropertyChanged;
                ibvm_Model.Dispose();
            }
        }

        /// <summary>
        /// Selecting any child selects the set, while deselecting one clears the set only when no
        /// child is still selected. For example, with boxes A and B selected, deselecting A leaves
        /// the set selected, and then deselecting B clears it.
        /// </summary>
        private void ImageBoxIsSelectedPropertyChanged(ImageBoxDefinitionViewModel ibvm)
        {
            if (ibvm.IsSelected == true)
            {
                this.IsSelected = true;
            }
            else
            {
                if (InternalImageBoxes.Where(o => o.IsSelected).Count() == 0)
                {
                    this.IsSelected = false;
                }
            }
        }

        #endregion
    }
}
