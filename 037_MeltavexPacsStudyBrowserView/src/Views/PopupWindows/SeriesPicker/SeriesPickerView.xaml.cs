/*
 * Lets the user pick series from a single study, opened as a child of the main browser window. The
 * constructor builds the XAML under the fixed SeriesPicker creation context and restores the
 * previous context. It then publishes the study on that context so the child series views can load
 * it. OK fills SelectedSeries from whichever view is in the selected pane and closes with
 * DialogResult true only if at least one series is chosen. Every close records the window size in
 * CloseSize for the caller.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Meltavex.Pacs.StudyBrowserView.Models.Series;
using Meltavex.Pacs.StudyBrowserView.Messages.MessageDataTypes.Studies;
using Meltavex.Pacs.StudyBrowserView.Messages.Mediators;
using Meltavex.Pacs.StudyBrowserView.Resources;
using Meltavex.Pacs.StudyBrowserView.ViewModels;
using Meltavex.Pacs.StudyBrowserView.ViewModels.PopupWindows.SeriesPicker;
using Meltavex.Pacs.StudyBrowserView.Views.MainWindow;
using SeriesView = Meltavex.Pacs.StudyBrowserView.Views.Series.SeriesView;
using SeriesImagesView = Meltavex.Pacs.StudyBrowserView.Views.Series.SeriesImagesView;
using Size = System.Drawing.Size;
using System.ComponentModel;

namespace Meltavex.Pacs.StudyBrowserView.Views.PopupWindows.SeriesPicker
{
    /// <summary>
    /// Interaction logic for SeriesPickerView.xaml
    /// </summary>
    public partial class SeriesPickerView : Window
    {
        /// <summary>
        /// A fixed key rather than a per-instance hash, so every series picker shares the same
        /// internal mediator channel.
        /// </summary>
        public const int Context = CreationContext.SeriesPickerView;

        /// <summary>
        /// Filled in Closing, whichever way the window closes, so the caller can read the last
        /// size.
        /// </summary>
        public Size CloseSize;

        public List<BrowserSeriesModel> SelectedSeries;

        public SeriesPickerView(Models.Studies.BrowserStudyModel study, Size size, string studyString)
        {
            int oldContext = CreationContext.Value;
            // The previous value is saved and restored, so creating this window does not change
            // the context of whatever window is being built around it.
            CreationContext.Value = CreationContext.SeriesPickerView;
           
            InitializeComponent();

            Width = size.Width;
            Height = size.Height;
            
            Owner = StudyBrowserViewWindow.Instance;
            DataContext = new SeriesPickerViewModel(studyString);

            CreationContext.Value = oldContext;

            // Sent after InitializeComponent, so the child views created from the XAML already
            // exist to receive the study.
            PatientHistoryInternalMediator.Instance.NotifyColleagues(PatientHistoryInternalMessages.StudySelected, CreationContext.SeriesPickerView, study);
        }

        private void InitiateClose()
        {
            GetSelectedSeries();
            // With no series selected, a message is shown and the window stays open.
            if (!SelectedSeries.Any())
            {
                MessageBox.Show(this, Strings.PleaseSelectSeriesForThePatientCD);
            }
            else
            {
                DialogResult = true;
                Close();
            }
        }
        /// <summary>
        /// Width and Height are truncated to int, so 640.6 is stored as 640.
        /// </summary>
        private void WindowClosing(object sender, CancelEventArgs e)
        {
            CloseSize.Height = (int) Height;
            CloseSize.Width = (int) Width;
        }

        private void OkButtonClick(object sender, RoutedEventArgs e)
        {
            InitiateClose();
        }

        private void CancelButtonClick(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }

        /// <summary>
        /// Reads the selection from either a SeriesView or a SeriesImagesView in the selected pane.
        /// Any other content leaves SelectedSeries as it was.
        /// </summary>
        private void GetSelectedSeries()
        {
            var content = ((ContentControl)MainGroup.SelectedPane);
            if(content.Content is SeriesView)
            {
                var seriesView = ((SeriesView) content.Content);
                SelectedSeries = seriesView.GetSelectedSeries();
            }
            if (content.Content is SeriesImagesView)
            {
                var seriesView = ((SeriesImagesView)content.Content);
                SelectedSeries = seriesView.GetSelectedSeries();
            }
        }
    }
}
