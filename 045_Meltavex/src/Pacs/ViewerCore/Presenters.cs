namespace Meltavex.Pacs.ViewerCore
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Windows.Forms;

    using Meltavex.Applications.PacsViewer.DicomViewer;
    using Meltavex.Common.ComponentModel;
    using Meltavex.Libraries.DicomControls;
    using Meltavex.Pacs.ComponentModel;
    using Meltavex.Pacs.Documents;
    using Meltavex.Pacs.DicomViewer.Interfaces;
    using Meltavex.Pacs.HangingProtocol;
    using Meltavex.Pacs.PacsViewer;
    using Meltavex.Pacs.SeriesStudyPresenter.ViewModels;
    using Meltavex.Pacs.ViewerDependencies.Interfaces;


    /// <summary>
    /// Defines a lightweight component which represents <see cref="StudyDocumentViewModel"/> instances and provides contextual
    /// command facilities. This is a toned down version of <see cref="IStudyPresenterAdapter"/>.
    /// </summary>
    internal interface IStudyPresenter : IDisposable
    {
        #region Properties

        /// <summary>
        /// Gets the presentation display surface that represents the presenter.
        /// </summary>
        StudyPresenterDisplaySurface DisplaySurface { get; }

        /// <summary>
        /// Gets or sets the study document view model represented by the presenter.
        /// </summary>
        StudyDocumentViewModel Study { get; set; }

        /// <summary>
        /// Gets an observable collection of quick access commands.
        /// </summary>
        IObservableEnumerable<CommandViewModel> QuickAccessCommands { get; }

        #endregion

        #region Methods

        /// <summary>
        /// Registers context predicates and command triggers. These are necessary for hooking up
        /// various commands at the application level. For example, changing between viewer layouts.
        /// </summary>
        /// <param name="cmdAggregator">The command aggregator used to register commands.</param>
        void RegisterCommands(ICommandAggregator cmdAggregator);

        /// <summary>
        /// Removes registration of context predicates and command triggers.
        /// </summary>
        /// <param name="cmdAggregator">The command aggregator used to unregister commands.</param>

        void UnregisterCommands(ICommandAggregator cmdAggregator);

        #endregion
    }

    /// <summary>
    /// Defines a two way contract that allows interaction between layout and tiling engines and the components that
    /// represent studies in presentation surfaces.
    /// </summary>
    internal interface IStudyPresenterAdapter : IStudyPresenter, INotifyPropertyChanging, INotifyPropertyChanged
    {
        #region Properties

        /// <summary>
        /// Gets an enumerable list of Dicom files.
        /// </summary>
        IEnumerable<DicomFileDocument> DicomFiles { get; }

        /// <summary>
        /// Gets the description of why the workflow is not complete.
        /// </summary>
        string IncompleteWorkflowDescription { get; }

        /// <summary>
        /// Gets or sets the study document view models hanging protocol.
        /// </summary>
        HangingProtocolViewModel HangingProtocol { get; set; }

        /// <summary>
        /// Gets or sets the open studies manager.
        /// </summary>
        IOpenStudiesManager OpenStudiesManager { get; set; }

        /// <summary>
        /// Gets the observable enumerable list of document view models for all Dicom files.
        /// </summary>
        IObservableEnumerable<DisplaySetDocumentViewModel> DisplaySetDocumentViewModels { get; }

        /// <summary>
        /// Gets the control associated with the currently selected imate box.
        /// </summary>
        ImageBoxControl SelectedImageBoxControl { get; }

        /// <summary>
        /// Gets the currently selected display set document view model.
        /// </summary>
        DisplaySetDocumentViewModel SelectedDisplaySetDocument { get; }

        /// <summary>
        /// Gets or sets whether the cross localizer dots should be displayed on the other image boxes.
        /// </summary>
        bool CrossLocalize { get; set; }

        /// <summary>
        /// Gets or sets the magnify tool so that it only interacts with the control that it is positioned on.
        /// </summary>
        bool MagnifyMode { get; set; }

        /// <summary>
        /// Gets the Windows Control instance which represents the visual elements belonging to this presenter.
        /// </summary>
        Control PresenterViewControl { get; }

        #endregion

        #region Methods

        /// <summary>
        /// Sets up the Wpf hanging protocol preview feature. This allows users to quickly rearrange grids and change the number of imageboxes.
        /// </summary>
        void InitializeWpfHpPreviewControlInterface();

        /// <summary>
        /// Updates the hanging protocol preview (up to 9 boxes highlighted representing the number cells within the grid).
        /// Must be called periodically when values on the hanging protocol have changed. This is typically achived by calling
        /// an apply hanging protocol method with a flag to return immediately (don't attach to imageboxes).
        /// </summary>
        void RefreshWpfHpPreviewControl();

        /// <summary>
        /// This method looks at the list of <see cref="DisplaySetDocumentViewModel"/> and figures out which <see cref="ImageBoxControl"/> they are assigned to.
        /// It then brings those image boxes to the front and moves all the other image boxes to the back.
        /// It also analyzes the grid and scales the image boxes necessary to ensure that they are "finely" distributed in the grid using math.
        /// This guarantees that two image boxes don't share a border.
        /// </summary>
        /// <param name="series">
        /// A list of  <see cref="DisplaySetDocumentViewModel"/> representing the series we want to focus on and bring to the front.
        /// </param>
        void BringSeriesToFront(List<DisplaySetDocumentViewModel> series);

        /// <summary>
        /// Adds a vertical split to the current layout.  Since this is a fixed grid, it will simply split the columns in each row in half.
        /// </summary>
        void AddSeriesVerticalSplit();

        /// <summary>
        /// Adds a horizontal split to the current layout.  Since this is a fixed grid, it will simply split the rows in half.
        /// </summary>
        void AddSeriesHorizontalSplit();

        /// <summary>
        /// Removes a document from the loaded document list.
        /// </summary>
        /// <param name="document">The document to remove.</param>
        void CloseDocument(DisplaySetDocumentViewModel document);

        /// <summary>
        /// Sets the desired visibility series on the current image boxes.
        /// If the desired image box is already displaying the series, it will simply bring that image box to the front.
        /// Otherwise, it will replace the series with the desired series on the image box. When all image boxes are full
        /// and a series is needed, it will add an extra cell to the grid.
        /// </summary>
        /// <param name="series">
        /// The <see cref="DisplaySetDocumentViewModel"/> representing the series we want to become visible.
        /// </param>
        void MakeSeriesVisible(DisplaySetDocumentViewModel series);

        /// <summary>
        /// Inserts the document into the current layout.
        /// </summary>
        /// <param name="document">The document.</param>
        void InsertDocumentIntoCurrentLayout(DisplaySetDocumentViewModel document);

        /// <summary>
        /// This method navigates to the next window if the split screen tool is being used. if split screen tool is being used, single window
        /// navigation doesn't happen so this needs to be implemented separately.
        /// </summary>
        void NavigateToNextDocument();

        /// <summary>
        /// This method navigates to the previous window if split screen tool is being used. If split screen tool is being used, single window
        /// navigation doesn't happen so this needs to be implemented separately.
        /// </summary>
        void NavigateToPreviousDocument();

        /// <summary>
        /// Shows the series using grid.
        /// </summary>
        /// <param name="rows">The rows. 0 means go to default.</param>
        /// <param name="columns">The columns. 0 means go to default.</param>
        void ShowSeriesUsingGrid(int rows, int columns);

        /// <summary>
        /// Shows all series.
        /// </summary>
        void ShowAllSeries();

        #endregion

        #region Events

        /// <summary>
        /// Occurs after the group of that has this component was closed.
        /// </summary>
        event EventHandler StudyGroupClosed;

        /// <summary>
        /// Occurs after the user clicks an action button.
        /// </summary>
        event EventHandler<ActionButtonClickEventArgs> ActionButtonClicked;

        #endregion
    }
}
