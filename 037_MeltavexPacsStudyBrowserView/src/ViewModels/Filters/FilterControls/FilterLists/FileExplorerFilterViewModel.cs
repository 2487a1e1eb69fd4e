/*
 * Defines the filter list for the file-explorer tab. The constructor records itself as the latest
 * instance, sets the tab type, resets controls, visibility and default values, gives the filter an
 * empty FilterData, and then updates the dictionary from the filters. A static accessor returns
 * that latest instance and builds one only if none exists yet.
 */
using System.Windows;
using Meltavex.Pacs.StudyBrowserView.Messages.MessageDataTypes.Filters;
using Meltavex.Pacs.StudyBrowserView.Models.Filters;

namespace Meltavex.Pacs.StudyBrowserView.ViewModels.Filters.FilterControls.FilterLists
{
    public class FileExplorerFilterViewModel : FilterListViewModel
    {
        #region Constructors

        /// <summary>
        /// Every constructor call overwrites this field, so it holds whichever instance was built
        /// most recently rather than a single shared one.
        /// </summary>
        private static FileExplorerFilterViewModel _lastInstance;

        public FileExplorerFilterViewModel()
        {
            _lastInstance = this;
            TabType = FilterTabType.FileExplorer;

            ResetControls();
            ResetVisibility();
            ResetDefaultValues();

            FilterValues = new FilterData();

            // This comes last, after FilterValues has been replaced with a new FilterData.
            UpdateDictionaryFromFilters();
        }

        /// <summary>
        /// Returns the most recent instance. It creates one only when none has been constructed,
        /// and that constructor already stores itself in the field.
        /// </summary>
        public static FileExplorerFilterViewModel GetLastInstance()
        {
            if (_lastInstance == null)
            {
                _lastInstance = new FileExplorerFilterViewModel();
            }
            return _lastInstance;
        }

        #endregion

        /// <summary>
        /// Shows exactly seven filters: time frames, modalities, statuses, patient ID, first and
        /// last name, and accession number. Every other control listed here is collapsed. Because
        /// the method is sealed, a subclass cannot change this while the constructor runs.
        /// </summary>
        public sealed override void ResetVisibility()
        {
            TimeFrames.Visibility = Visibility.Visible;
            Modalities.Visibility = Visibility.Visible;
            Statuses.Visibility = Visibility.Visible;
            PatientId.Visibility = Visibility.Visible;
            FirstName.Visibility = Visibility.Visible;
            LastName.Visibility = Visibility.Visible;
            AccessionNumber.Visibility = Visibility.Visible;

            AnatomicalArea.Visibility = Visibility.Collapsed;
            BirthDate.Visibility = Visibility.Collapsed;
            AssignedTo.Visibility = Visibility.Collapsed;
            PatientGroup.Visibility = Visibility.Collapsed;
            Priority.Visibility = Visibility.Collapsed;
            ProcedureStatus.Visibility = Visibility.Collapsed;
            PreliminaryReadResult.Visibility = Visibility.Collapsed;
            Facilities.Visibility = Visibility.Collapsed;
            Physician.Visibility = Visibility.Collapsed;
            OrganSystem.Visibility = Visibility.Collapsed;
            AnatomicLocation.Visibility = Visibility.Collapsed;
            PathologicCategory.Visibility = Visibility.Collapsed;
            Difficulty.Visibility = Visibility.Collapsed;
            Quality.Visibility = Visibility.Collapsed;
            HasKeyImages.Visibility = Visibility.Collapsed;
            IsTeachingFile.Visibility = Visibility.Collapsed;
            HasReport.Visibility = Visibility.Collapsed;
            HasNotes.Visibility = Visibility.Collapsed;
            IsStudyOfInterest.Visibility = Visibility.Collapsed;
            Institution.Visibility = Visibility.Collapsed;
            StudyID.Visibility = Visibility.Collapsed;
            Radiologist.Visibility = Visibility.Collapsed;
            ReferringPhysician.Visibility = Visibility.Collapsed;
            Custom1.Visibility = Visibility.Collapsed;
            Custom2.Visibility = Visibility.Collapsed;
            Custom3.Visibility = Visibility.Collapsed;
            PathologicEntity.Visibility = Visibility.Collapsed;
            CurrentUser.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// This tab sets no default values. Sealed, so the empty reset cannot be overridden.
        /// </summary>
        public sealed override void ResetDefaultValues()
        {
        }
    }
}
