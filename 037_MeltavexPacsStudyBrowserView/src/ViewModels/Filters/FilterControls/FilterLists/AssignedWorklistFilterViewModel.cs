/*
 * Sets up the filter panel for the assigned-worklist tab. The constructor records the tab type.
 * ResetVisibility shows only data sources, time frames, statuses and the assigned-to field, and
 * collapses every other filter control. ResetDefaultValues preselects "assigned to me". Both reset
 * methods are overrides, so the base FilterListViewModel decides when they run; this constructor
 * calls neither.
 */
using System.Windows;
using Meltavex.Pacs.StudyBrowserView.Messages.MessageDataTypes.Filters;
using Meltavex.Pacs.StudyBrowserView.Resources;

namespace Meltavex.Pacs.StudyBrowserView.ViewModels.Filters.FilterControls.FilterLists
{
    public class AssignedWorklistFilterViewModel : FilterListViewModel
    {
        public AssignedWorklistFilterViewModel()
        {
            // Only the tab type is set here; visible fields and default values come later from the
            // two overrides below.
            TabType = FilterTabType.AssignedWorklistTab;
        }

        /// <summary>
        /// Every filter control's Visibility is set explicitly, either visible or collapsed, so the
        /// result never depends on values the controls held before.
        /// </summary>
        public override void ResetVisibility()
        {
            DataSources.Visibility = Visibility.Visible;
            TimeFrames.Visibility = Visibility.Visible;
            Statuses.Visibility = Visibility.Visible;
            AssignedTo.Visibility = Visibility.Visible;

            // Collapsed, unlike Hidden, takes no layout space in WPF, so the four visible controls
            // pack together.
            SavedFilters.Visibility = Visibility.Collapsed;
            LastName.Visibility = Visibility.Collapsed;
            FirstName.Visibility = Visibility.Collapsed;
            AnatomicalArea.Visibility = Visibility.Collapsed;
            Radiologist.Visibility = Visibility.Collapsed;
            IsTeachingFile.Visibility = Visibility.Collapsed;
            OrganSystem.Visibility = Visibility.Collapsed;
            AnatomicLocation.Visibility = Visibility.Collapsed;
            PathologicCategory.Visibility = Visibility.Collapsed;
            PathologicEntity.Visibility = Visibility.Collapsed;
            Difficulty.Visibility = Visibility.Collapsed;
            SavedFilters.Visibility = Visibility.Collapsed;
            Modalities.Visibility = Visibility.Collapsed;
            PatientId.Visibility = Visibility.Collapsed;
            AccessionNumber.Visibility = Visibility.Collapsed;
            BirthDate.Visibility = Visibility.Collapsed;
            PatientGroup.Visibility = Visibility.Collapsed;
            Priority.Visibility = Visibility.Collapsed;
            ProcedureStatus.Visibility = Visibility.Collapsed;
            PreliminaryReadResult.Visibility = Visibility.Collapsed;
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
            // AssignedTo is the only filter given a default, as a single SelectedItem holding the
            // localized "assigned to me" string; this method leaves every other filter value as it
            // is.
            AssignedTo.SelectedItem = Strings.AssignedToMe;
        }
    }
}
