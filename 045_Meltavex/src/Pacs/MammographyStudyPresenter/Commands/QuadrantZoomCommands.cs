using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Input;
using Meltavex.Common.ComponentModel;
using Meltavex.Common.DicomData.Iod;
using Meltavex.Pacs.Documents;
using Meltavex.Pacs.HangingProtocol;
using Meltavex.Pacs.MammographyStudyPresenter.ViewModels;
using Meltavex.Pacs.ViewerDicomImaging;
using Meltavex.Applications.PacsViewer.DicomViewer;
using Meltavex.Applications.PacsViewer;

namespace Meltavex.Pacs.MammographyStudyPresenter.Commands {
    /// <summary>
    /// Represents a collection of commands used for quadrant zooming DisplaySet images. A quadrant zoom 
    /// is a zoom (or magnification) that shows the user a quarter of the image with the highest resolution possible,
    /// and allows the user to view all quarters (hence 'quadrant') of the image.
    /// </summary>
    internal class QuadrantZoomCommands : Model {
        #region Fields
        /// <summary>
        /// The study presenter.
        /// </summary>
        private MammographyStudyPresenterAdapter _studyPresenter;

        /// <summary>
        /// The move next zoom quadrant command.
        /// </summary>
        private ICommand _moveNextQuadrantCommand;

        /// <summary>
        /// The move previous zoom quadrant command.
        /// </summary>
        private ICommand _movePreviousQuadrantCommand;

        /// <summary>
        /// The image box controls that apply to the mammography full size presentation group.
        /// </summary>
        private IEnumerable<ImageBoxControl> _imageBoxControls;

        /// <summary>
        /// Dictionary that is used to store the quadrant states for all DisplaySet view models in the 
        /// mammography study view. Used by the <see cref="MoveNextZoomQuadrantCommand"/> and 
        /// <see cref="MovePreviousZoomQuadrantCommand"/>.
        /// </summary>
        private IDictionary<DisplaySetDocumentViewModel, DisplaySetState> _displaySetStates;
        
        /// <summary>
        /// Dictionary of the DisplaySetDocumentViewModel keys and the quadrant display areas that have been viewed by the user 
        /// for the study.
        /// </summary>
        private IDictionary<string, StudySessionDisplaySetState> _viewedQuadrantsForFullStudySession;
        #endregion

        /// <summary>
        /// Determines whether the current DisplaySet has had all its quadrants viewed.
        /// </summary>
        /// <returns>True if all quadrants for the current DisplaySet have been viewed; otherwise false.</returns>
        internal bool AllQuadrantsViewedForCurrentDisplaySet() {
            var imageBoxControl = _imageBoxControls.FirstOrDefault(o => o.DataContext.IsSelected);
            if(imageBoxControl == null) {
                return false;
            }
            var document = imageBoxControl.DataContext.Document;
            if(document == null) {
                return false;
            }
            // A document with no state entry counts as not fully viewed.
            return _displaySetStates.ContainsKey(document) && _displaySetStates[document].AllQuadrantsViewed();
        }

        /// <summary>
        /// Determines whether all the quadrants for the study have been viewed.
        /// </summary>
        /// <returns>True if all quadrants have been viewed for the study; otherwise false.</returns>
        internal bool AllQuadrantsViewedForStudySession {
            get {
                // This is true when the session cache is empty.
                return _viewedQuadrantsForFullStudySession.All(kp => kp.Value.ViewedZoomQuadrants.Count >= kp.Value.TotalZoomQuadrants);
            }
        }

        /// <summary>
        /// Retrieves the next DisplaySetDocumentViewModel that has not had all its quadrants displayed.
        /// </summary>
        /// <returns>The next DisplaySetDocumentViewModel if there is one that has not had all its quadrants displayed; 
        /// otherwise null.</returns>
        internal DisplaySetDocumentViewModel NextUnviewedDisplaySet() {
            // Dictionary order decides which unviewed set comes first. The reverse lookup matches
            // by reference equality on the state object.
            var nextUnviewed = _displaySetStates.Values.FirstOrDefault(st => st.AllQuadrantsViewed() == false);
            if(nextUnviewed != null) {
                return (from displaySetState in _displaySetStates
                        where nextUnviewed == displaySetState.Value
                        select displaySetState.Key).FirstOrDefault();
            }
            return null;
        }

        /// <summary>
        /// Determines whether any image box controls in the study have not had all their quadrants displayed.
        /// </summary>
        /// <returns>True is there are still image box controls that have not been quandrant zoomed; otherwise false.</returns>
        internal bool AnyMoreImageBoxControlsToView() {
            return _displaySetStates.Values.Any(ds => ds.AllQuadrantsViewed() == false);
        }

        /// <summary>
        /// Toggles the image box control for the full size presentation group. This toggle occurs when:
        /// 1. The 'previous' or the 'next' buttons are used to make the other ImageBoxControls visible system wide.
        /// 2. A user clicks at the edge of the image.
        /// </summary>
        internal void ToggleImageBoxControl() {
            // Clearing the selection first, then activating an unselected control, switches the
            // selection to the other image box.
            _studyPresenter.SelectedImageBoxControl = null;
            var notSelectedImageBoxControl = _imageBoxControls.FirstOrDefault(im => !im.DataContext.IsSelected);
            if(notSelectedImageBoxControl != null) {
                notSelectedImageBoxControl.SendWmMouseActivateMessage();
            }
        }

        /// <summary>
        /// Determines whether the DisplaySet is at the first zoom quadrant.
        /// </summary>
        /// <returns>True if the DisplaySet is at its first zoom quadrant; otherwise false.</returns>
        internal bool IsAtFirstZoomQuadrant() {
            // These are all-display-set checks. Every image must be at index 0, or at its own last
            // index, for the result to be true.
            return _displaySetStates.Values.All(dss => dss.CurrentQuadrant == 0);
        }

        /// <summary>
        /// Determines whether the DisplaySet is at its last zoom quadrant.
        /// </summary>
        /// <returns>True if the DisplaySet is at the last zoom quadrant; otherwise false.</returns>
        internal bool IsAtLastZoomQuadrant() {
            return _displaySetStates.Values.All(dss => dss.CurrentQuadrant == (dss.DisplaySetQuadrants.Count() - 1));
        }

        #region Constructor
        /// <summary>
        /// Creates a new instance of the <see cref="QuadrantZoomCommands"/> class.
        /// </summary>
        /// <param name="studyPresenter">The study presenter.</param>
        /// <param name="imageBoxControls">Collection of ImageBoxControl objects in the presentation group.</param>
        /// <exception cref="ArgumentNullException">Thrown if the studyPresenter parameter is null.</exception>
        internal QuadrantZoomCommands(MammographyStudyPresenterAdapter studyPresenter, IEnumerable<ImageBoxControl> imageBoxControls) {
            if(studyPresenter == null) {
                throw new ArgumentNullException("studyPresenter");
            }
            if(imageBoxControls == null) {
                throw new ArgumentNullException("imageBoxControls");
            }
            _studyPresenter = studyPresenter;
            // Only PropertyChanged is subscribed here. The PropertyChanging handler is never
            // attached in this class.
            _studyPresenter.PropertyChanged += OnStudyPresenterPropertyChanged;
            _imageBoxControls = imageBoxControls;
            _displaySetStates = new Dictionary<DisplaySetDocumentViewModel, DisplaySetState>();
            _viewedQuadrantsForFullStudySession = new Dictionary<string, StudySessionDisplaySetState>();
        }
        #endregion

        #region Model

        /// <summary>
        /// Disposes of any unmanaged and any disposable resources.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if(disposing) {
                _moveNextQuadrantCommand = null;
                _movePreviousQuadrantCommand = null;
                _studyPresenter.PropertyChanged -= OnStudyPresenterPropertyChanged;
                _studyPresenter = null;
                _displaySetStates.Clear();
                _displaySetStates = null;
                _viewedQuadrantsForFullStudySession.Clear();
                _viewedQuadrantsForFullStudySession = null;
                _imageBoxControls = null;
            }
            base.Dispose(disposing);
        }

        #endregion

        #region Commands
        /// <summary>
        /// Command used to send a message to the ImageBoxControl for the full size presentation group to view
        /// the next quadrant of the display set image.
        /// </summary>
        public ICommand MoveNextQuadrantCommand {
            get {
                if(_moveNextQuadrantCommand == null) {
                    _moveNextQuadrantCommand = new MoveNextZoomQuadrantCommand(this);
                }
                return _moveNextQuadrantCommand;
            }
        }

        /// <summary>
        /// Command used to send a message to the ImageBoxControl for the full size presentation group to view
        /// the prior quadrant of the display set image.
        /// </summary>
        public ICommand MovePreviousQuadrantCommand {
            get {
                if(_movePreviousQuadrantCommand == null) {
                    _movePreviousQuadrantCommand = new MovePreviousZoomQuadrantCommand(this);
                }
                return _movePreviousQuadrantCommand;
            }
        }
        #endregion

        #region Event Handlers
        /// <summary>
        /// Handles the PropertyChanging event of the StudyPresenter instance.
        /// </summary>
        /// <param name="sender">Event sender.</param>
        /// <param name="e">Event data.</param>
        private void OnStudyPresenterPropertyChanging(object sender, PropertyChangingEventArgs e) {
            switch(e.PropertyName) {
            case "HangingProtocol":
                HangingProtocolChanging(_studyPresenter.HangingProtocol);
                break;
            }
        }

        /// <summary>
        /// Handles the PropertyChanged event of the StudyPresenter instance.
        /// </summary>
        /// <param name="sender">Event sender.</param>
        /// <param name="e">Event data.</param>
        private void OnStudyPresenterPropertyChanged(object sender, PropertyChangedEventArgs e) {
            switch(e.PropertyName) {
            case "HangingProtocol":
                HangingProtocolChanged(_studyPresenter.HangingProtocol);
                break;
            }
        }

        /// <summary>
        /// Handles the PropertyChanging event of the hangingProtocol property.
        /// </summary>
        /// <param name="sender">Event sender.</param>
        /// <param name="e">Event data.</param>
        private void OnHangingProtocolPropertyChanging(object sender, PropertyChangingEventArgs e) {
            switch(e.PropertyName) {
            case "SelectedPresentationGroup":
                DeinitializeDisplaySetPresentationGroup();
                break;
            }
        }

        /// <summary>
        /// Handles the PropertyChanged event of the hangingProtocol property.
        /// </summary>
        /// <param name="sender">Event sender.</param>
        /// <param name="e">Event data.</param>
        private void OnHangingProtocolPropertyChanged(object sender, PropertyChangedEventArgs e) {
            switch(e.PropertyName) {
            case "SelectedPresentationGroup":
                InitializeDisplaySetPresentationGroup();
                break;
            }
        }

        /// <summary>
        /// Occurs when the DisplaySetDocumentViewModel's collection has changed. This event is used to 
        /// initialize the DisplaySetQuadrant state after items are added, and to move the DisplaySet
        /// to its first quadrant.
        /// </summary>
        /// <param name="sender">Object that fired the event.</param>
        /// <param name="e">Event arguments.</param>
        private void OnDisplaySetDocumentViewModelCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) {
            var dsdvm = sender as DisplaySetDocumentViewModel;
            // A display set whose quadrants were empty when the group was set up (no DICOM file
            // loaded yet) gets its quadrants calculated once images are added. The indexer throws
            // if the sender was never registered in the state dictionary.
            if(e.Action == NotifyCollectionChangedAction.Add) {
                var displaySetState = _displaySetStates[dsdvm];
                if(displaySetState.DisplaySetQuadrants == null || displaySetState.DisplaySetQuadrants.Any() == false) {
                    _displaySetStates[dsdvm] = CalculateDisplaySetQuadrants(dsdvm);
                    MoveToNextQuadrant(dsdvm);
                }
            }
        }
        #endregion

        #region Helper methods

        #region Governing HangingProtocol Methods
        /// <summary>
        /// Stops listening to the full size hanging protocol when the hanging protocol is changing.
        /// </summary>
        private void HangingProtocolChanging(HangingProtocolViewModel hpvm) {
            // Only the current name is checked when unsubscribing, while the legacy name is also
            // accepted when subscribing.
            if(hpvm != null && hpvm.Name == Meltavex.Applications.PacsViewer.Strings.MammographyFullSizeHangingProtocolName) {
                DeinitializeHangingProtocol(hpvm);
            }
        }

        /// <summary>
        /// Starts listening to the full size hanging protocol when the hanging protocol has changed.
        /// </summary>
        private void HangingProtocolChanged(HangingProtocolViewModel hpvm) {
            if(hpvm != null) {
                if(hpvm.Name == Meltavex.Applications.PacsViewer.Strings.MammographyFullSizeHangingProtocolName ||
                    hpvm.Name == Meltavex.Applications.PacsViewer.Strings.MammographyFullSizeHangingProtocolName_Legacy) {
                    InitializeHangingProtocol(hpvm);
                }
            }
        }

        /// <summary>
        /// Initializes the quadrant states for the hanging protocol and subscribes to its property change events.
        /// </summary>
        private void InitializeHangingProtocol(HangingProtocolViewModel hpvm) {
            if(hpvm.SelectedPresentationGroup != null) {
                InitializeDisplaySetPresentationGroup();
            }
            hpvm.PropertyChanging += OnHangingProtocolPropertyChanging;
            hpvm.PropertyChanged += OnHangingProtocolPropertyChanged;
        }

        /// <summary>
        /// Unsubscribes from the property change events of the hanging protocol.
        /// </summary>
        private void DeinitializeHangingProtocol(HangingProtocolViewModel hpvm) {
            hpvm.PropertyChanging -= OnHangingProtocolPropertyChanging;
            hpvm.PropertyChanged -= OnHangingProtocolPropertyChanged;
        }

        /// <summary>
        /// Calculates the quadrant states for the DisplaySets of the selected presentation group.
        /// </summary>
        private void InitializeDisplaySetPresentationGroup() {
            _displaySetStates.Clear();
            foreach(var dvm in _studyPresenter.DisplaySetDocumentViewModels) {
                _displaySetStates[dvm] = CalculateDisplaySetQuadrants(dvm);
            }
            // Max throws on an empty sequence, so this needs at least one display set document
            // view model in the presenter.
            int maxRows = _displaySetStates.Values.Max(dss => dss.RowCount);
            int maxCols = _displaySetStates.Values.Max(dss => dss.ColCount);

            // When the display sets come out with different grids, each smaller one is
            // recalculated on the largest row and column counts. This keeps the quadrant indices
            // lined up, so stepping all images together shows the same region of each.
            if(_displaySetStates.Values.All(dss => dss.RowCount == maxRows && dss.ColCount == maxCols) == false) {
                foreach(var dset in _displaySetStates.Keys.ToArray()) {
                    if(_displaySetStates[dset].RowCount != maxRows ||
                       _displaySetStates[dset].ColCount != maxCols) {
                        _displaySetStates[dset] = CalculateDisplaySetQuadrants(dset, maxRows, maxCols);
                    }
                }
            }
            // Each display set is moved to its first quadrant, since CurrentQuadrant starts at -1.
            // It then subscribes so that images added later can recalculate their quadrants.
            foreach(var dvm in _displaySetStates.Keys) {
                MoveToNextQuadrant(dvm);
                dvm.CollectionChanged += OnDisplaySetDocumentViewModelCollectionChanged;
            }
        }

        /// <summary>
        /// Clears the quadrant states for the DisplaySets of the presentation group and unsubscribes from their events.
        /// </summary>
        private void DeinitializeDisplaySetPresentationGroup() {
            _displaySetStates.Clear();
            foreach(var dvm in _studyPresenter.DisplaySetDocumentViewModels) {
                dvm.CollectionChanged -= OnDisplaySetDocumentViewModelCollectionChanged;
            }
        }
        #endregion

        #region Support Data Model(s)

        /// <summary>
        /// Private nexted class used to store state of a specific DisplaySet.
        /// </summary>
        private class DisplaySetState {
            /// <summary>
            /// The currently viewed quadrant.
            /// </summary>
            public int CurrentQuadrant = -1;

            /// <summary>
            /// The list of quadrants viewed for this particular DisplaySet.
            /// </summary>
            private IList<Rectangle> _viewedDisplaySetQuadrants;

            /// <summary>
            /// Collection containing the quadrants in the DisplaySet.
            /// </summary>
            public IEnumerable<Rectangle> DisplaySetQuadrants;

            public int RowCount;
            public int ColCount;

            /// <summary>
            /// Collection containing the viewed quadrants for this particular DisplaySet.
            /// </summary>
            public IList<Rectangle> ViewedDisplaySetQuadrants {
                get {
                    return _viewedDisplaySetQuadrants ?? (_viewedDisplaySetQuadrants = new List<Rectangle>());
                }
            }

            /// <summary>
            /// Determines whether all the quadrants for this particular DisplaySet have been viewed.
            /// </summary>
            /// <returns>True if all quadrants for this DisplaySet has been viewed; otherwise false.</returns>
            public bool AllQuadrantsViewed() {
                // Viewed quadrants are compared with the current quadrant list. Recalculating the
                // quadrants replaces the whole state, which also resets the viewed list.
                return ViewedDisplaySetQuadrants.Count == DisplaySetQuadrants.Count();
            }
        }

        /// <summary>
        /// Command that moves the selected DisplaySet to its next zoom quadrant.
        /// </summary>
        private class MoveNextZoomQuadrantCommand : Command {
            /// <summary>
            /// The owning commands collection.
            /// </summary>
            private QuadrantZoomCommands _parent;

            public MoveNextZoomQuadrantCommand(QuadrantZoomCommands parent) {
                _parent = parent;
            }

            protected override bool OnCanExecute(object state) {
                var imageBoxControl = _parent._imageBoxControls.FirstOrDefault(o => o.DataContext.IsSelected);
                // Both commands are enabled only under the current full-size protocol name, not
                // the legacy name.
                return imageBoxControl != null &&
                       imageBoxControl.DataContext.Document != null &&
                       _parent._studyPresenter.HangingProtocol != null &&
                       _parent._studyPresenter.HangingProtocol.Name == Meltavex.Applications.PacsViewer.Strings.MammographyFullSizeHangingProtocolName;
            }

            protected override void OnExecute(object state) {
                var imageBoxControl = _parent._imageBoxControls.FirstOrDefault(o => o.DataContext.IsSelected);
                // State is looked up by the selected document. The lookup throws if that document
                // has no entry in the state dictionary.
                _parent.MoveToNextQuadrant(imageBoxControl.DataContext.Document);
            }
        }

        /// <summary>
        /// Command that moves the selected DisplaySet to its previous zoom quadrant.
        /// </summary>
        private class MovePreviousZoomQuadrantCommand : Command {
            /// <summary>
            /// The owning commands collection.
            /// </summary>
            private QuadrantZoomCommands _parent;

            public MovePreviousZoomQuadrantCommand(QuadrantZoomCommands parent) {
                _parent = parent;
            }

            protected override bool OnCanExecute(object state) {
                var imageBoxControl = _parent._imageBoxControls.FirstOrDefault(o => o.DataContext.IsSelected);
                return imageBoxControl != null &&
                       imageBoxControl.DataContext.Document != null &&
                       _parent._studyPresenter.HangingProtocol != null &&
                       _parent._studyPresenter.HangingProtocol.Name == Meltavex.Applications.PacsViewer.Strings.MammographyFullSizeHangingProtocolName;
            }

            protected override void OnExecute(object state) {
                var imageBoxControl = _parent._imageBoxControls.FirstOrDefault(o => o.DataContext.IsSelected);
                _parent.MoveToPreviousQuadrant(imageBoxControl.DataContext.Document);
            }
        }

        #endregion

        #region Calculate Quadrant Methods
        /// <summary>
        /// Helper method to calculate information about the given DisplaySetDocumentViewModel.
        /// </summary>
        /// <param name="dsdvm">The DisplaySetDocumentViewModel instance.</param>
        /// <returns>The calculated DisplaySetState.</returns>
        private DisplaySetState CalculateDisplaySetQuadrants(DisplaySetDocumentViewModel dsdvm, int specifiedRowCount = 0, int specifiedColCount = 0) {
            // The same list instance is referenced by the state object, so tiles added below are
            // visible through DisplaySetQuadrants.
            IList<Rectangle> quadrants = new List<Rectangle>();
            DisplaySetState dss = new DisplaySetState {
                CurrentQuadrant = -1,
                DisplaySetQuadrants = quadrants
            };

            var imageBoxControl = _imageBoxControls.FirstOrDefault(o => o.DisplaySetDocument == dsdvm);
            if(imageBoxControl != null) {
                var displaySet = dsdvm.Model;
                // 0x00200062 is the Image Laterality tag. The filter operation that selects on it
                // decides the direction in which the columns are laid out below.
                var action = displaySet.DisplaySet.Model.FilterOperationsSequence.FirstOrDefault(o => o.SelectorAttribute.Attribute == 0x00200062u);  // (0020,0062) Image Laterality
                var controlClientSize = imageBoxControl.ClientSize;
                var dicomDoc = displaySet.DicomFiles.FirstOrDefault() as DicomFileDocument;
                if(dicomDoc == null) {
                    // With no DICOM file, the state is returned with an empty quadrant list and
                    // zero rows and columns.
                    return dss;
                }
                var imageDoc = dicomDoc as ImageDocumentViewModel;
                ImagePixelModuleIOD imagePixelIOD = dicomDoc.GetIOD<ImagePixelModuleIOD>();
                if(imagePixelIOD != null) {
                    var tissueBoundingBox = GetTissueBoundingBox(imageDoc);

                    // Calculate, in # of rows/columns, size of the number of quadrants based on the size of the control.
                    if(tissueBoundingBox.Width < 0) {
                        tissueBoundingBox.Width = Math.Abs(tissueBoundingBox.Width);
                    }
                    if(specifiedRowCount == 0 || specifiedColCount == 0) {
                        // Ceiling division: the number of control-sized tiles needed to cover the
                        // tissue width. For example, a tissue width of 2500 in a control 1000 wide
                        // gives (2500 + 999) / 1000 = 3 columns. A control width of zero would
                        // throw here.
                        dss.ColCount = (tissueBoundingBox.Width + (controlClientSize.Width - 1)) / controlClientSize.Width;
                        dss.RowCount = (tissueBoundingBox.Height + (controlClientSize.Height - 1)) / controlClientSize.Height;
                    } else {
                        dss.ColCount = specifiedColCount;
                        dss.RowCount = specifiedRowCount;
                    }
                    for(int rowIndex = 0; rowIndex < dss.RowCount; rowIndex++) {
                        for(int colIndex = 0; colIndex < dss.ColCount; colIndex++) {
                            int left = 0;
                            // Right-laterality images are tiled from the right edge of the tissue
                            // box inward, so column 0 is the rightmost tile. The left coordinate
                            // can go negative when the tiles together are wider than the tissue
                            // box. For example, right = 2500 and width 1000 give column 2 a left
                            // of -500.
                            if(action != null && action.SelectorAttribute.AttributeCSValues().Contains("R")) {
                                left = tissueBoundingBox.Right - ((colIndex + 1) * controlClientSize.Width);
                            } else {
                                left = colIndex * controlClientSize.Width;
                            }
                            Rectangle quadrant = new Rectangle {
                                X = left,
                                Y = rowIndex * controlClientSize.Height,
                                Width = controlClientSize.Width,
                                Height = controlClientSize.Height
                            };

                            quadrants.Add(quadrant);
                        }
                    }
                }
            }
            dss.DisplaySetQuadrants = quadrants;
            return dss;
        }

        /// <summary>
        /// Calculates the tissue bounding box. This box is a rectangle which encloses the image 
        /// padding black area at the top and bottom of the image, as well as the left/write black padded background 
        /// of the image; however, it may not enclose the tissue/contrast/noise area (depending on how a
        /// patient's positioning moved during the mammogram).
        /// </summary>
        /// <param name="idvm">The image document view model used in this calculation.</param>
        /// <returns>The Rectangle of the tissue bounding box.</returns>
        private Rectangle GetTissueBoundingBox(ImageDocumentViewModel idvm) {
            var imagePixelIOD = idvm.GetIOD<ImagePixelModuleIOD>();
            uint left = 0U;
            uint top = 0U;
            uint right = (uint)imagePixelIOD.Columns;
            uint bottom = (uint)imagePixelIOD.Rows;
            bool canSetTop = false;
            bool canSetBottom = false;
            if(idvm.ImageView != null) {
                PixelPadding pixelPadding = idvm.ImageView.PixelPadding;
                if(pixelPadding.HasPixelPadding && pixelPadding.Mask != null) {
                    // Left starts at the image width and right starts at zero, so the first valid
                    // row sets both. If no row has mask bits, the box ends up with a negative
                    // width (0 - Columns, computed in uint and then cast back to int). The caller
                    // turns that into a positive width with Math.Abs.
                    left = (uint)imagePixelIOD.Columns;
                    right = 0U;
                    for(int y = 0; y < imagePixelIOD.Rows; ++y) {
                        bool isRowValid = true;
                        if(pixelPadding.Mask.AnyInRow(y, 0)) {
                            if(!canSetTop) {
                                canSetTop = true;
                                top = (uint)y;
                            }
                            // A row with mask bits after a gap undoes the earlier bottom. The
                            // bottom then goes back to the full image height, so gaps inside the
                            // tissue do not cut the box short.
                            if(canSetBottom) {
                                canSetBottom = false;
                                bottom = (uint)imagePixelIOD.Rows;
                            }
                        } else {
                            isRowValid = false;
                            // Bottom is set at the first empty row after the first row with mask
                            // bits, but only while no bottom is pending.
                            if(canSetTop && !canSetBottom) {
                                canSetBottom = true;
                                bottom = (uint)y;
                            }
                        }
                        if(isRowValid) {
                            int begin = pixelPadding.Mask.GetFirstSetBitPositionInRow(y, 0);
                            int end = pixelPadding.Mask.GetLastSetBitPositionInRow(y, 0);
                            if(begin < (long)left) {
                                left = (uint)begin;
                            }
                            if(end > (long)right) {
                                right = (uint)end;
                            }
                        }
                    }
                }
            }
            return new Rectangle {
                X = (int)left,
                Y = (int)top,
                Width = (int)(right - left),
                Height = (int)(bottom - top)
            };
        }
        #endregion

        #region Move Quadrant Next/Prev Methods
        /// <summary>
        /// Move the displaying of the image to the next quadrant from the current one within the ImageBoxControl.
        /// </summary>
        /// <param name="dsdvm">The DisplaySetDocumentViewModel instance being used.</param>
        private void MoveToNextQuadrant(DisplaySetDocumentViewModel dsdvm) {
            var displaySetState = _displaySetStates[dsdvm];
            if(displaySetState.DisplaySetQuadrants.Count() > 0) {
                displaySetState.CurrentQuadrant++;
                // Stepping past the last quadrant wraps around to the first, so navigation loops
                // forever.
                if(displaySetState.CurrentQuadrant >= displaySetState.DisplaySetQuadrants.Count()) {
                    displaySetState.CurrentQuadrant = 0;
                }
                var selectedQuadrant = displaySetState.DisplaySetQuadrants.ElementAt(displaySetState.CurrentQuadrant);
                SetQuadrant(dsdvm, selectedQuadrant);
                // A quadrant is recorded as viewed at most once, so the count of viewed quadrants
                // can be compared with the total quadrant count.
                if(!displaySetState.ViewedDisplaySetQuadrants.Contains(selectedQuadrant)) {
                    displaySetState.ViewedDisplaySetQuadrants.Add(selectedQuadrant);
                }
                CacheStudyQuadrantViewedState(dsdvm, selectedQuadrant);
            }
        }

        /// <summary>
        /// Caches the study quadrant viewed state. This is used to allow the full study to have quadrant view points calculated, so that navigating 
        /// from the study selector view to the full size mammography view is a seamless experience and the number of quadrants per displayset in a study do not have to be recalculated. 
        /// </summary>
        /// <param name="dsdvm">The DisplaySetDocumentViewModel instance being used.</param>
        /// <param name="selectedQuadrant">The selected zoom quadrant.</param>
        private void CacheStudyQuadrantViewedState(DisplaySetDocumentViewModel dsdvm, Rectangle selectedQuadrant) {
            // The session cache is keyed by ToString, so it survives when the state dictionary is
            // cleared on a presentation group change. Display sets with equal strings share one
            // entry.
            string dsdvmKey = dsdvm.ToString();
            // The total is captured the first time a display set is seen. Later recalculations of
            // its quadrants do not update this total.
            if(!_viewedQuadrantsForFullStudySession.ContainsKey(dsdvmKey)) {
                var displaySetState = _displaySetStates[dsdvm];
                _viewedQuadrantsForFullStudySession.Add(dsdvmKey, new StudySessionDisplaySetState {
                    TotalZoomQuadrants = displaySetState.DisplaySetQuadrants.Count()
                });
            }
            if(!_viewedQuadrantsForFullStudySession[dsdvmKey].ViewedZoomQuadrants.Contains(selectedQuadrant)) {
                _viewedQuadrantsForFullStudySession[dsdvmKey].ViewedZoomQuadrants.Add(selectedQuadrant);
            }
        }

        /// <summary>
        /// Move the displaying of the image to the prior quadrant from the current one within the ImageBoxControl.
        /// </summary>
        /// <param name="dsdvm">The DisplaySetDocumentViewModel instance being used.</param>
        private void MoveToPreviousQuadrant(DisplaySetDocumentViewModel dsdvm) {
            var displaySetState = _displaySetStates[dsdvm];
            // The index is decremented before the empty check, so an empty display set is left at
            // -2 or lower. MoveToNextQuadrant does not reset it, because that method skips empty
            // sets.
            displaySetState.CurrentQuadrant--;
            if (!displaySetState.DisplaySetQuadrants.Any())
            {
                return;
            }

            // Stepping back from the first quadrant wraps around to the last one.
            if(displaySetState.CurrentQuadrant < 0) {
                displaySetState.CurrentQuadrant = displaySetState.DisplaySetQuadrants.Count() - 1;
            }
            var selectedQuadrant = displaySetState.DisplaySetQuadrants.ElementAt(displaySetState.CurrentQuadrant);
            SetQuadrant(dsdvm, selectedQuadrant);
            if(!displaySetState.ViewedDisplaySetQuadrants.Contains(selectedQuadrant)) {
                displaySetState.ViewedDisplaySetQuadrants.Add(selectedQuadrant);
            }
            CacheStudyQuadrantViewedState(dsdvm, selectedQuadrant);
        }

        /// <summary>
        /// Sets the quadrant of the image to be viewed, based on selected zoom quadrant.
        /// </summary>
        /// <param name="dsdvm">The DisplaySetDocumentViewModel instance being used.</param>
        /// <param name="quadrant">The quadrant instance being used.</param>
        private void SetQuadrant(DisplaySetDocumentViewModel dsdvm, Rectangle quadrant) {
            foreach(var dicomDoc in dsdvm.Model.DicomFiles) {
                var imageDoc = dicomDoc as ImageDocumentViewModel;
                if(imageDoc != null && imageDoc.ImageView != null) {
                    // The zoom ratio is 1.0, which shows pixels at native resolution, centred on
                    // the quadrant.
                    var zoomProperties = new ZoomProperties {
                        Level = 1.0f,
                        Type = Meltavex.Dicom.ZoomType.Custom,
                        Center = GetZoomCenterPoint(quadrant)
                    };                    
                    imageDoc.ImageView.SetZoom(zoomProperties.Type, zoomProperties.Level, zoomProperties.Center);
                }
            }
        }

        /// <summary>
        /// Converts a quadrant rectangle to a zoom point.
        /// </summary>
        /// <param name="quadrant">The quadrant rectangle.</param>
        /// <returns>The converted Point based on the quadrant's rectangle coordinates.</returns>
        private Point GetZoomCenterPoint(Rectangle quadrant) {
            return new Point {
                X = quadrant.X + (quadrant.Width / 2),
                Y = quadrant.Y + (quadrant.Height / 2)
            };
        }
        #endregion

        #endregion
    }
}
