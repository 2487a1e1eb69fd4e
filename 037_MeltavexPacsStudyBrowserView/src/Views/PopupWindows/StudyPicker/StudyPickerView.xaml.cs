/*
 * Lets the user choose exactly one study from a given list. The constructor builds the XAML under
 * creation context 3 and then restores the old value. It applies size and location from the
 * preferences, takes the browser window as owner unless that window is hidden, and copies the
 * studies. On Loaded the grid's view model is filled, sorted and laid out from the preferences.
 * Open closes with DialogResult true only when exactly one study is selected. Closing by any route
 * writes size, location, columns and sort priorities back into Preferences.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Meltavex.Pacs.StudyBrowserView.Models.Studies;
using Meltavex.Pacs.StudyBrowserView.Messages.MessageDataTypes.Studies;
using Meltavex.Pacs.StudyBrowserView.Resources;
using Meltavex.Pacs.StudyBrowserView.ViewModels;
using Meltavex.Pacs.StudyBrowserView.ViewModels.PopupWindows.SeriesPicker;
using Meltavex.Pacs.StudyBrowserView.Views.MainWindow;

namespace Meltavex.Pacs.StudyBrowserView.Views.PopupWindows.StudyPicker
{
    /// <summary>
    /// Interaction logic for StudyPickerView.xaml
    /// </summary>
    public partial class StudyPickerView : Window
    {
        /// <summary>
        /// A snapshot of the studies passed in, copied into the grid's view model on Loaded.
        /// </summary>
        private readonly List<BrowserStudyModel> _initialStudies;
        public StudyPickerPreferences Preferences;
        public List<BrowserStudyModel> SelectedStudies;

        public StudyPickerView(IEnumerable<BrowserStudyModel> studies, StudyPickerPreferences preferences)
        {
            int oldContext = CreationContext.Value;
            // The old context is saved and restored once InitializeComponent has run.
            CreationContext.Value = 3;

            InitializeComponent();

            Preferences = preferences;
            SetSizeAndLocation(preferences);
            
            // if there's an open study browser, use it as our owner...otherwise, use the active window
            if (StudyBrowserViewWindow.Instance.Visibility != Visibility.Hidden)
            {
                Owner = StudyBrowserViewWindow.Instance;
            }

            _initialStudies = studies.ToList();
            DataContext = new StudyPickerViewModel();

            CreationContext.Value = oldContext;
        }

        private void SetSizeAndLocation(StudyPickerPreferences preferences)
        {
            Width = preferences.Size.Width;
            Height = preferences.Size.Height;
            Left = preferences.Location.X;
            Top = preferences.Location.Y;
        }

        /// <summary>
        /// Values are truncated to int, so a Left of 100.9 is saved as 100.
        /// </summary>
        private void GetSizeAndLocation()
        {
            Preferences.Size.Height = (int)Height;
            Preferences.Size.Width = (int)Width;
            Preferences.Location.X = (int)Left;
            Preferences.Location.Y = (int)Top;
        }

        /// <summary>
        /// The grid's sort priorities are saved only when its DataContext is a
        /// PatientStudyGridViewModel.
        /// </summary>
        private void WindowClosing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            GetSizeAndLocation();
            Preferences.GridLayout = StudiesList.GetColumnInfo().ToArray();
            var vm = StudiesList.DataContext as ViewModels.Studies.PatientStudyGridViewModel;
            if(vm != null)
            {
                Preferences.FirstPriority = vm.FirstSortPriority;
                Preferences.SecondPriority = vm.SecondSortPriority;
            }
        }

        private void OpenButtonClick(object sender, RoutedEventArgs e)
        {
            GetSelectedStudies();
            // Selecting zero studies, or more than one, shows a message and leaves the window
            // open.
            if (SelectedStudies.Count() != 1)
            {
                MessageBox.Show(this, Strings.PleaseSelectSingleStudyToOpen);
            }
            else
            {
                DialogResult = true;
                Close();
            }
        }

        private void CancelButtonClick(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }

        /// <summary>
        /// OfType skips any selected item that is not a BrowserStudyModel.
        /// </summary>
        private void GetSelectedStudies()
        {
            SelectedStudies = StudiesList.StudiesGrid.SelectedItems.OfType<BrowserStudyModel>().Select(
                selectedItem => selectedItem).ToList();
        }

        private void StudyPickerViewOnLoaded(object sender, RoutedEventArgs e)
        {
            var vm = StudiesList.DataContext as ViewModels.Studies.PatientStudyGridViewModel;
            if (vm != null)
            {
                // The collection is cleared before the snapshot is added, so the grid holds only
                // the studies given to this window.
                vm.Studies.Clear();
                foreach (var study in _initialStudies)
                {
                    vm.Studies.Add(study);
                }
                // The second priority is applied before the first, so the first-priority call is
                // the last one made.
                vm.UpdateSortPriority(Preferences.SecondPriority);
                vm.UpdateSortPriority(Preferences.FirstPriority);
            }
            
            StudiesList.GenerateContextMenu();
            // The context menu is generated, then the saved column layout is applied after the
            // data and sort are in place.
            StudiesList.UpdateGridLayout(Preferences.GridLayout.ToList());
        }
    }
}
