/*
 * Sets up the filter panel for the teaching files tab. It shows the widest set of the five
 * layouts: twelve controls, including organ system, anatomic location, the pathologic fields and
 * difficulty. The constructor records the tab type. ResetVisibility sets each control visible or
 * collapsed, and ResetDefaultValues preselects "yes" on the teaching-file flag.
 */
#region Using Directives

using System.Windows;
using Meltavex.Pacs.StudyBrowserView.Messages.MessageDataTypes.Filters;
using Meltavex.Pacs.StudyBrowserView.Resources;

#endregion

namespace Meltavex.Pacs.StudyBrowserView.ViewModels.Filters.FilterControls.FilterLists
{
    public class TeachingFilesFilterViewModel : FilterListViewModel
    {
        public TeachingFilesFilterViewModel()
        {
            // As on the sibling tabs, the constructor applies neither visibility nor defaults;
            // those come from the two overrides when they are called.
            TabType = FilterTabType.TeachingFilesTab;
        }

        public override void ResetVisibility()
        {
            DataSources.Visibility = Visibility.Visible;
            TimeFrames.Visibility = Visibility.Visible;
            LastName.Visibility = Visibility.Visible;
            FirstName.Visibility = Visibility.Visible;
            AnatomicalArea.Visibility = Visibility.Visible;
            Radiologist.Visibility = Visibility.Visible;
            // The teaching-file flag and the five classification fields below are shown only on
            // this tab among the five here.
            IsTeachingFile.Visibility = Visibility.Visible;
            OrganSystem.Visibility = Visibility.Visible;
            AnatomicLocation.Visibility = Visibility.Visible;
            PathologicCategory.Visibility = Visibility.Visible;
            PathologicEntity.Visibility = Visibility.Visible;
            Difficulty.Visibility = Visibility.Visible;

            // Collapsed fields take no layout space, so the twelve visible controls pack together.
            SavedFilters.Visibility = Visibility.Collapsed;       
            Modalities.Visibility = Visibility.Collapsed;
            Statuses.Visibility = Visibility.Collapsed;
            PatientId.Visibility = Visibility.Collapsed;
            AccessionNumber.Visibility = Visibility.Collapsed;
            BirthDate.Visibility = Visibility.Collapsed;
            AssignedTo.Visibility = Visibility.Collapsed;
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
            // The default goes through SetSelectedItems with the localized "yes" string, so after
            // a reset the teaching-file flag starts at yes.
            IsTeachingFile.SetSelectedItems(Strings.Yes);
        }
       
    }
}
