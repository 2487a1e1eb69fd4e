/*
 * Sets up the filter panel for the preliminary results tab. The constructor records the tab type.
 * ResetVisibility shows data sources, time frames, the preliminary read result, last and first
 * name, accession number and radiologist, and collapses the rest. ResetDefaultValues preselects
 * the "new" read result. As on the other tabs, both reset methods are overrides called from
 * outside this class.
 */
using System.Windows;
using Meltavex.Pacs.StudyBrowserView.Messages.MessageDataTypes.Filters;
using Meltavex.Pacs.StudyBrowserView.Resources;

namespace Meltavex.Pacs.StudyBrowserView.ViewModels.Filters.FilterControls.FilterLists
{
    public class PreliminaryReportsFilterViewModel : FilterListViewModel
    {
        public PreliminaryReportsFilterViewModel()
        {
            // Only the tab type is set here; unlike the custom query view model, this constructor
            // does not call ResetVisibility.
            TabType = FilterTabType.PreliminaryResultsTab;
        }
        /// <summary>
        /// Seven controls are shown, and every remaining filter is collapsed explicitly, so no
        /// visibility from earlier values survives a reset.
        /// </summary>
        public override void ResetVisibility()
        {
            DataSources.Visibility = Visibility.Visible;
            TimeFrames.Visibility = Visibility.Visible;
            // Among the five tab view models here, only this one shows the preliminary read result
            // filter.
            PreliminaryReadResult.Visibility = Visibility.Visible;
            LastName.Visibility = Visibility.Visible;
            FirstName.Visibility = Visibility.Visible;
            AccessionNumber.Visibility = Visibility.Visible;
            Radiologist.Visibility = Visibility.Visible;

            SavedFilters.Visibility = Visibility.Collapsed;
            AnatomicalArea.Visibility = Visibility.Collapsed;
            IsTeachingFile.Visibility = Visibility.Collapsed;
            OrganSystem.Visibility = Visibility.Collapsed;
            AnatomicLocation.Visibility = Visibility.Collapsed;
            PathologicCategory.Visibility = Visibility.Collapsed;
            PathologicEntity.Visibility = Visibility.Collapsed;
            Difficulty.Visibility = Visibility.Collapsed;
            SavedFilters.Visibility = Visibility.Collapsed;
            Modalities.Visibility = Visibility.Collapsed;
            Statuses.Visibility = Visibility.Collapsed;
            PatientId.Visibility = Visibility.Collapsed;
            BirthDate.Visibility = Visibility.Collapsed;
            AssignedTo.Visibility = Visibility.Collapsed;
            PatientGroup.Visibility = Visibility.Collapsed;
            Priority.Visibility = Visibility.Collapsed;
            ProcedureStatus.Visibility = Visibility.Collapsed;
            Facilities.Visibility = Visibility.Collapsed;
            Physician.Visibility = Visibility.Collapsed;
            Quality.Visibility = Visibility.Collapsed;
            HasKeyImages.Visibility = Visibility.Collapsed;
            HasReport.Visibility = Visibility.Collapsed;
            HasNotes.Visibility = Visibility.Collapsed;
            IsStudyOfInterest.Visibility = Visibility.Collapsed;
            Institution.Visibility = Visibility.Collapsed;
            StudyID.Visibility = Visibility.Collapsed;
            ReferringPhysician.Visibility = Visibility.Collapsed;
            Custom1.Visibility = Visibility.Collapsed;
            Custom2.Visibility = Visibility.Collapsed;
            Custom3.Visibility = Visibility.Collapsed;
            CurrentUser.Visibility = Visibility.Collapsed;
        }
        public override void ResetDefaultValues()
        {
            // The default goes through SetSelectedItems with the localized "new" string, not
            // through a SelectedItem assignment as on the search and worklist tabs.
            PreliminaryReadResult.SetSelectedItems(Strings.New);
        }
    }
}
