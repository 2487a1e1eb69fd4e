/*
 * Sets up the filter panel for the search tab. ResetVisibility shows saved filters, time frames,
 * data sources, modalities, statuses, patient ID, names, accession number and anatomical area, and
 * collapses the rest. ResetDefaultValues narrows the time frame to the last three hours. The
 * constructor only records the tab type.
 */
using System.Windows;
using Meltavex.Pacs.StudyBrowserView.Messages.MessageDataTypes.Filters;
using Meltavex.Pacs.StudyBrowserView.Resources;

namespace Meltavex.Pacs.StudyBrowserView.ViewModels.Filters.FilterControls.FilterLists
{
    public class SearchFilterViewModel : FilterListViewModel
    {
        public SearchFilterViewModel()
        {
            TabType = FilterTabType.SearchTab;
        }

        public override void ResetVisibility()
        {
            // Among the five tab view models here, only this one shows SavedFilters and PatientId;
            // the others collapse both.
            SavedFilters.Visibility = Visibility.Visible;
            TimeFrames.Visibility = Visibility.Visible;
            DataSources.Visibility = Visibility.Visible;
            Modalities.Visibility = Visibility.Visible;
            Statuses.Visibility = Visibility.Visible;
            PatientId.Visibility = Visibility.Visible;
            FirstName.Visibility = Visibility.Visible;
            LastName.Visibility = Visibility.Visible;
            AccessionNumber.Visibility = Visibility.Visible;
            AnatomicalArea.Visibility = Visibility.Visible;

            // Every filter not listed above is collapsed explicitly, so switching layouts leaves
            // none of them visible from earlier.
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
        public override void ResetDefaultValues()
        {
            // The default is a single SelectedItem on TimeFrames, the localized "last 3 hours"
            // string; this method leaves every other filter value unchanged.
            TimeFrames.SelectedItem = Strings.Last3Hours;
        }

    }
}
