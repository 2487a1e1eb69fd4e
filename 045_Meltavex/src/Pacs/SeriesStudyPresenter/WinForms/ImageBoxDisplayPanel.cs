using System;
using System.Collections.Specialized;
using System.Drawing;
using System.Windows.Forms;
using Meltavex.Pacs.HangingProtocol;
using Meltavex.Pacs.HangingProtocol.Controllers;
using Meltavex.Pacs.HangingProtocol.Factories;
using Meltavex.Pacs.HangingProtocol.Managers;
using Meltavex.Pacs.SeriesStudyPresenter.ViewModels;
using Meltavex.Pacs.ViewerCore;

namespace Meltavex.Pacs.SeriesStudyPresenter.WinForms
{
    internal sealed class ImageBoxDisplayPanel : System.Windows.Forms.UserControl
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ImageBoxDisplayPanel"/> class to edit
        /// all properties in the specified <paramref name="editMode"/>
        /// </summary>
        /// <param name="editMode">The edit mode</param>
        public ImageBoxDisplayPanel(Applications.PacsViewer.DicomViewer.HangingProtocolEditorMode editMode)
        {
            // The controller owns the display surface, the image box controls and their layout.
            // This panel only decorates the image boxes it creates and forwards the button clicks.
            _displaySurfaceContentMediator = new DisplaySurfaceContentController(new StudyPresenterDisplaySurface(),
                new ImageBoxControlLifetimeManager(new EditingImageBoxControlFactory(editMode)),
                new ImageBoxControlLayoutManager());

            ((INotifyCollectionChanged)_displaySurfaceContentMediator.ImageBoxControls).CollectionChanged += new NotifyCollectionChangedEventHandler(OnImageBoxControlsCollectionChanged);

            // The panel is pinned to the top-left corner and does not stretch with its parent.
            this.Location = new Point(0, 0);
            this.Anchor = AnchorStyles.Left | AnchorStyles.Top;
            this.BackColor = System.Drawing.Color.Black;
            // The controller's surface is hosted as this panel's only child, so image boxes appear
            // as the controller adds them.
            this.Controls.Add((Control)this._displaySurfaceContentMediator.DisplaySurface);
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// Releases the unmanaged resources used by the <see cref="ImageBoxDisplayPanel"/>
        /// and optionally releases the managed resources.
        /// </summary>
        /// <param name="disposing"><c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only unmanaged resources.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Clearing the context detaches the view model from the controller before the
                // controller is disposed.
                this.DataContext = null;

                if (_displaySurfaceContentMediator != null)
                {
                    ((INotifyCollectionChanged)_displaySurfaceContentMediator.ImageBoxControls).CollectionChanged -= new NotifyCollectionChangedEventHandler(OnImageBoxControlsCollectionChanged);
                    // The handler is removed first, so disposing the controller cannot call back
                    // into this panel while it is being torn down.
                    _displaySurfaceContentMediator.Dispose();
                    _displaySurfaceContentMediator = null;
                }
            }

            base.Dispose(disposing);
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets or sets the <see cref="PresentationGroupViewModel"/>
        /// </summary>
        public PresentationGroupViewModel DataContext
        {
            get { return _dataContext; }
            set
            {
                // Setting the same view model again is ignored, which avoids a needless reset of
                // the controller's presentation group.
                if (value != _dataContext)
                {
                    if (_dataContext != null)
                    {
                        this.DeinitializeDataContext(_dataContext);
                    }

                    if ((_dataContext = value) != null)
                    {
                        this.InitializeDataContext(_dataContext);
                    }
                }
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Invoked when the internal collection of <see cref="ImageBoxControl"/> items has been modified.
        /// </summary>
        /// <param name="sender">The sender</param>
        /// <param name="e">The <see cref="NotifyCollectionChangedEventArgs"/></param>
        private void OnImageBoxControlsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Only additions are handled. Removed boxes need no cleanup here because their caption
            // buttons go away with them.
            if (e.NewItems != null)
            {
                foreach (ImageBoxControl imageBoxControl in e.NewItems)
                {
                    this.ImageBoxControlAddedToDisplaySurface(imageBoxControl);
                }
            }
        }

        /// <summary>
        /// Invoked when the add horizontal split button has been clicked
        /// </summary>
        /// <param name="sender">The sender</param>
        /// <param name="e">The <see cref="EventArgs"/></param>
        private void OnAddHorizontalSplitClicked(object sender, EventArgs e)
        {
            // The command decides which image box to split. The clicked button itself is not used.
            if(this.DataContext.SplitImageBoxHorizontallyCommand.CanExecute(null))
            {
                this.DataContext.SplitImageBoxHorizontallyCommand.Execute(null);
            }
        }

        /// <summary>
        /// Invoked when the add vertical split button has been clicked
        /// </summary>
        /// <param name="sender">The sender</param>
        /// <param name="e">The <see cref="EventArgs"/></param>
        private void OnAddVerticalSplitClicked(object sender, EventArgs e)
        {
            if (this.DataContext.SplitImageBoxVerticallyCommand.CanExecute(null))
            {
                this.DataContext.SplitImageBoxVerticallyCommand.Execute(null);
            }
        }

        /// <summary>
        /// Invoked when the select layout button has been clicked
        /// </summary>
        /// <param name="sender">The sender</param>
        /// <param name="e">The <see cref="EventArgs"/></param>
        private void OnSelectLayoutClicked(object sender, EventArgs e)
        {
            // The clicked button's grandparent is taken to be the owning image box. Changing how
            // caption buttons are nested would make this null and throw on the next call.
            ImageBoxControl imageBoxControl = (sender as Control).Parent.Parent as ImageBoxControl;

            Applications.PacsViewer.DicomViewer.ImageBoxCommand imageBoxCommand =
                new Applications.PacsViewer.DicomViewer.ImageBoxCommand(1u, null);
            // Command code 1 with no argument is passed by reference, so the image box may replace
            // it.
            imageBoxControl.PerformOperation(ref imageBoxCommand);
        }

        /// <summary>
        /// Initializes the <see cref="PresentationGroupViewModel"/> data context
        /// </summary>
        /// <remarks>
        /// Provided an interface for initializing the specific controller associated
        /// with the data context during assignment of the data context.
        /// </remarks>
        /// <param name="dataContext">The <see cref="PresentationGroupViewModel"/></param>
        private void InitializeDataContext(PresentationGroupViewModel dataContext)
        {
            // Handing the group to the controller causes it to build image boxes, which raises the
            // CollectionChanged handled above.
            _displaySurfaceContentMediator.DisplaySetPresentationGroup = dataContext;
        }

        /// <summary>
        /// Deinitializes the <see cref="PresentationGroupViewModel"/> data context
        /// </summary>
        /// <remarks>
        /// Provides an interface for deinitializing the specific controller associated
        /// with the data context during removal/deassignment of the data context.
        /// </remarks>
        /// <param name="dataContext">The <see cref="PresentationGroupViewModel"/></param>
        private void DeinitializeDataContext(PresentationGroupViewModel dataContext)
        {
            _displaySurfaceContentMediator.DisplaySetPresentationGroup = null;
        }

        /// <summary>
        /// Invoked when a new <see cref="ImageBoxControl"/> has been added to the <see cref="StudyPresenterDisplaySurface"/>
        /// </summary>
        /// <param name="ibc">The <see cref="ImageBoxControl"/></param>
        private void ImageBoxControlAddedToDisplaySurface(ImageBoxControl ibc)
        {
            // Want to hide the MAXIMIZE button since we don't maximize these like we
            // do normally in the study presenter
            ibc.ShowMaximizeButton = false;


            // Set up the buttons on the top of each IBC that we care about.
            ibc.CaptionBarAddUserButton(Applications.PacsViewer.Strings.R_StudyDisplayPanel0007,
                ControlButtonImage.GetImage(ControlButtonImage.VerticalSplitEnabled),
                ControlButtonImage.GetImage(ControlButtonImage.VerticalSplitDisabled),
                ControlButtonImage.GetTooltip(ControlButtonImage.VerticalSplitTooltip),
                new EventHandler(this.OnAddVerticalSplitClicked));

            // Each new image box always gets both split buttons. Only the layout button depends on
            // the box's type.
            ibc.CaptionBarAddUserButton(Applications.PacsViewer.Strings.R_StudyDisplayPanel0008,
                ControlButtonImage.GetImage(ControlButtonImage.HorizontalSplitEnabled),
                ControlButtonImage.GetImage(ControlButtonImage.HorizontalSplitDisabled),
                ControlButtonImage.GetTooltip(ControlButtonImage.HorizontalSplitTooltip),
                new EventHandler(this.OnAddHorizontalSplitClicked));

            // A MIP 3D box always gets the layout button.
            if (ibc.DataContext.LayoutType == Common.DicomData.ImageBoxLayoutType.Single)
            {
                ibc.CaptionBarAddUserButton(Applications.PacsViewer.Strings.R_StudyDisplayPanel0012,
                    ControlButtonImage.GetImage(ControlButtonImage.ImageLayoutEnabled),
                    ControlButtonImage.GetImage(ControlButtonImage.ImageLayoutDisabled),
                    ControlButtonImage.GetTooltip(ControlButtonImage.ImageLayoutTooltip),
                    new EventHandler(this.OnSelectLayoutClicked));
            }
            else if(ibc.DataContext.LayoutType == Common.DicomData.ImageBoxLayoutType.Reformat
                && ibc.DataContext.ReformattingOperation != ImageBoxReformattingOperation.Slab)
            {
                // A 3D reformat box gets the same layout button unless its reformatting operation
                // is MipAverage.
                ibc.CaptionBarAddUserButton(Applications.PacsViewer.Strings.R_StudyDisplayPanel0012,
                    ControlButtonImage.GetImage(ControlButtonImage.ImageLayoutEnabled),
                    ControlButtonImage.GetImage(ControlButtonImage.ImageLayoutDisabled),
                    ControlButtonImage.GetTooltip(ControlButtonImage.ImageLayoutTooltip),
                    new EventHandler(this.OnSelectLayoutClicked));
            }
        }

        #endregion

        #region Private Classes

        /// <summary>
        /// Defines some constants to index the image and tooltip arrays.
        /// </summary>
        private class ControlButtonImage
        {
            // ENABLED, DISABLED
            public const uint CloseSeriesEnabled = 0;
            /// <summary>
            /// Each button has an enabled image at an even index, with the disabled image at the
            /// next index.
            /// </summary>
            public const uint CloseSeriesDisabled = 1;

            public const uint EditPropertiesEnabled = 2;
            public const uint EditPropertiesDisabled = 3;

            public const uint VerticalSplitEnabled = 4;
            public const uint VerticalSplitDisabled = 5;

            public const uint HorizontalSplitEnabled = 6;
            public const uint HorizontalSplitDisabled = 7;

            public const uint ImageLayoutEnabled = 8;
            public const uint ImageLayoutDisabled = 9;

            public const uint NextAnnotationEnabled = 10;
            public const uint NextAnnotationDisabled = 11;

            public const uint PrevAnnotationEnabled = 12;
            public const uint PrevAnnotationDisabled = 13;

            // TOOLTIP
            public const uint CloseSeriesTooltip = 0;
            /// <summary>
            /// Tooltip indices are numbered per button, so a button's tooltip index is its
            /// enabled-image index divided by two. For example, the horizontal split image 6 pairs
            /// with tooltip 3.
            /// </summary>
            public const uint EditPropertiesTooltip = 1;
            public const uint VerticalSplitTooltip = 2;
            public const uint HorizontalSplitTooltip = 3;
            public const uint ImageLayoutTooltip = 4;
            public const uint NextAnnotationTooltip = 5;
            public const uint PrevAnnotationTooltip = 6;

            // NUM IMAGES is the number of buttons that we could have
            private const int NUM_IMAGES = 14;
            // # buttons
            private const int NUM_BUTTONS = 7;

            // These arrays store all of the images/tooltips for the buttons above.  We 
            // Reduce the number of files we need to store for all of the images because
            // they can be enabled/disabled visually.
            private static Image[] _images;
            private static string[] _toolTips;

            /// <summary>
            /// The images are loaded once per application and shared by every panel. A resource
            /// that fails to load surfaces as a TypeInitializationException on first use.
            /// </summary>
            static ControlButtonImage()
            {
                _images = new Image[NUM_IMAGES];
                _toolTips = new string[NUM_BUTTONS];
                // The tooltip strings are read from another control's resources, so the keys below
                // must exist there.
                System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Applications.PacsViewer.DicomViewer.TiledImageBox));

                // Read all of the images/tooltips
                _images[CloseSeriesEnabled] = Applications.PacsViewer.Resources.Bitmaps.GetBitmap("SeriesCloseButton14.png");
                _images[CloseSeriesDisabled] = Applications.PacsViewer.Resources.Bitmaps.GetBitmap("SeriesCloseButtonDisabled14.png");
                _toolTips[CloseSeriesTooltip] = resources.GetString("closeSeriesButton.ToolTip");

                _images[EditPropertiesEnabled] = Applications.PacsViewer.Resources.Bitmaps.GetBitmap("PropertiesButton14.png");
                _images[EditPropertiesDisabled] = Applications.PacsViewer.Resources.Bitmaps.GetBitmap("PropertiesButtonDisabled14.png");
                _toolTips[EditPropertiesTooltip] = resources.GetString("editPropertiesButton.ToolTip");

                _images[VerticalSplitEnabled] = Applications.PacsViewer.Resources.Bitmaps.GetBitmap("SeriesSplitVerticalButton14.png");
                _images[VerticalSplitDisabled] = Applications.PacsViewer.Resources.Bitmaps.GetBitmap("SeriesSplitVerticalButtonDisabled14.png");
                _toolTips[VerticalSplitTooltip] = resources.GetString("vertSplitButton.ToolTip");

                _images[HorizontalSplitEnabled] = Applications.PacsViewer.Resources.Bitmaps.GetBitmap("SeriesSplitHorizontalButton14.png");
                _images[HorizontalSplitDisabled] = Applications.PacsViewer.Resources.Bitmaps.GetBitmap("SeriesSplitHorizontalButtonDisabled14.png");
                _toolTips[HorizontalSplitTooltip] = resources.GetString("horzSplitButton.ToolTip");

                _images[ImageLayoutEnabled] = Applications.PacsViewer.Resources.Bitmaps.GetBitmap("ChooseImageLayoutButton14.png");
                _images[ImageLayoutDisabled] = Applications.PacsViewer.Resources.Bitmaps.GetBitmap("ChooseImageLayoutButtonDisabled14.png");
                _toolTips[ImageLayoutTooltip] = resources.GetString("seriesChooserButton.ToolTip");

                _images[NextAnnotationEnabled] = Applications.PacsViewer.Resources.Bitmaps.GetBitmap("next_14x14-white.png");
                // The annotation buttons use the same bitmap for both the enabled and disabled
                // states.
                _images[NextAnnotationDisabled] = Applications.PacsViewer.Resources.Bitmaps.GetBitmap("next_14x14-white.png");
                _toolTips[NextAnnotationTooltip] = resources.GetString("nextAnnotationButton.ToolTip");

                _images[PrevAnnotationEnabled] = Applications.PacsViewer.Resources.Bitmaps.GetBitmap("previous_14x14-white.png");
                _images[PrevAnnotationDisabled] = Applications.PacsViewer.Resources.Bitmaps.GetBitmap("previous_14x14-white.png");
                _toolTips[PrevAnnotationTooltip] = resources.GetString("prevAnnotationButton.ToolTip");
            }

            /// <summary>
            /// Get the image given the index
            /// </summary>
            /// <param name="index">The index</param>
            /// <returns>The image at the given index</returns>
            public static Image GetImage(uint index)
            {
                // The index is unsigned, so a single upper-bound check covers every invalid value.
                if (index >= NUM_IMAGES)
                {
                    throw new IndexOutOfRangeException(Applications.PacsViewer.Strings.R_StudyDisplayPanel0010);
                }

                return _images[index];
            }

            /// <summary>
            /// Get the tooltip given the index
            /// </summary>
            /// <param name="index">The index</param>
            /// <returns>The tooltip at the given index</returns>
            public static string GetTooltip(uint index)
            {
                // Tooltips have their own smaller range. Passing an image index such as 8 here
                // throws even though it is a valid image.
                if (index >= NUM_BUTTONS)
                {
                    throw new IndexOutOfRangeException(Applications.PacsViewer.Strings.R_StudyDisplayPanel0010);
                }

                return _toolTips[index];
            }
        }
        #endregion

        #region Private Variables

        /// <summary>
        /// The <see cref="PresentationGroupViewModel"/>
        /// </summary>
        private PresentationGroupViewModel _dataContext;

        /// <summary>
        /// A <see cref="IDisplaySurfaceContentController"/> for this control.
        /// </summary>
        private IDisplaySurfaceContentController _displaySurfaceContentMediator;

        #endregion
    }
}
