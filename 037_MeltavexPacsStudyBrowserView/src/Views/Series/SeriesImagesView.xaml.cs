/*
 * Shows a wait indicator on a series thumbnail panel while thumbnails are requested and hides it
 * when a new thumbnail arrives, and exposes the view model's selected series. The constructor
 * reads CreationContext.Value to choose which mediators to listen to. A value of 1 wires the study
 * browser messages. Any other value wires the patient history messages, keyed by that value, and
 * they stay registered until an UnRegisterMessages message removes them.
 */
namespace Meltavex.Pacs.StudyBrowserView.Views.Series
{
    using Messages.Mediators;

    using Models.Series;

    using ViewModels;
    using ViewModels.Series;

    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;

    /// <summary>
    ///     Interaction logic for SeriesImagesView.xaml
    /// </summary>
    public partial class SeriesImagesView : UserControl
    {
        /// <summary>
        /// A direct cast, so any DataContext that is not a SeriesImagesViewModel throws here.
        /// </summary>
        private SeriesImagesViewModel ViewModel
        {
            get { return (SeriesImagesViewModel) DataContext; }
        }

        public SeriesImagesView()
        {
            InitializeComponent();
            WaitAdorner.SetControlInfo("Series Images View");

            // Not using ViewModelLocator as we don't have any 
            // InternalServices to tap into
            DataContext = new SeriesImagesViewModel();
            // Read once at construction, so the mediator wiring cannot change later in the
            // control's life.
            var context = CreationContext.Value;
            
            if (context == 1)
            {
                StudyBrowserOutgoingMediator.Instance.Register(StudyBrowserOutgoingMessages.SeriesThumbnailsRequested, OnSeriesThumbNailsRequested);

                StudyBrowserIncomingMediator.Instance.Register(StudyBrowserIncomingMessages.NewThumbnailAvailable, OnNewThumbnailAvailable);
            }
            else
            {
                // These registrations carry the context key so OnUnregisterMessages can remove
                // exactly these three by the same key.
                PatientHistoryInternalMediator.Instance.Register(PatientHistoryInternalMessages.StudySelected, context, OnSeriesThumbNailsRequested);
                PatientHistoryInternalMediator.Instance.Register(PatientHistoryInternalMessages.UnRegisterMessages, context, OnUnregisterMessages);
                PatientHistoryIncomingMediator.Instance.Register(PatientHistoryIncomingMessages.NewThumbnailAvailable, context, OnNewThumbnailAvailable);
            }
        }

        private void OnUnregisterMessages(object obj)
        {
            // The message payload must be a boxed int, because unboxing any other type throws.
            var context = (int) obj;
            PatientHistoryInternalMediator.Instance.Unregister(PatientHistoryInternalMessages.StudySelected, context);
            PatientHistoryInternalMediator.Instance.Unregister(PatientHistoryInternalMessages.UnRegisterMessages, context);
            PatientHistoryIncomingMediator.Instance.Unregister(PatientHistoryIncomingMessages.NewThumbnailAvailable, context);
        }

        private void OnNewThumbnailAvailable(object obj)
        {
            // Runs on every new thumbnail, so the first arrival ends the wait started by
            // OnSeriesThumbNailsRequested.
            WaitAdorner.Hide();
        }

        private void OnSeriesThumbNailsRequested(object obj)
        {
            // 30 second wait just to catch someone if things don't 
            // come back in a timely fashion.
            WaitAdorner.Show(30000);
        }

        private void ThumbnailsControlMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Only a left-button press clears the selection. Other buttons leave it intact.
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                ViewModel.ClearAllSelected();
            }
        }

        /// <summary>
        /// Return selected BrowserSeriesModels
        /// </summary>
        /// <returns></returns>
        public List<BrowserSeriesModel> GetSelectedSeries()
        {
            return ViewModel.GetSelectedSeries();
        }
    }
}
