/*
 * Holds one user-built custom query filter that can be switched on and off and copied. The
 * constructor sets the tab type, applies the sealed visibility layout and starts from an empty
 * FilterData synced through UpdateDictionaryFromFilters. If asked, it then announces its selected
 * data sources on the outgoing mediator. Enabled drives the derived FilterOpacity. Clone builds a
 * second instance, copies Enabled and the filter values into it, and pushes those values back into
 * its controls.
 */
using System.Windows;
using Meltavex.Pacs.StudyBrowserView.Messages.Mediators;
using Meltavex.Pacs.StudyBrowserView.Messages.MessageDataTypes.Filters;

namespace Meltavex.Pacs.StudyBrowserView.ViewModels.Filters.FilterControls.FilterLists
{
    public class CustomQueryFilterViewModel : FilterListViewModel
    {
        /// <summary>
        /// Starts false, so a newly constructed filter is disabled and drawn at 0.2 opacity.
        /// </summary>
        private bool _enabled;
        public bool Enabled
        {
            get { return _enabled; }
            set
            {
                // Notifications fire only on a real change. FilterOpacity is raised as well
                // because it is computed from Enabled and has no setter of its own.
                if (_enabled != value)
                {
                    _enabled = value;
                    RaisePropertyChanged(() => Enabled);
                    RaisePropertyChanged(() => FilterOpacity);
                }
            }
        }
        public double FilterOpacity
        {
            get
            {
                // A disabled filter is faded to 0.2 opacity rather than collapsed, so it still
                // appears in the panel.
                if (!Enabled)
                    return 0.2;
                else
                    return 1.0;
            }
        }
        /// <summary>
        /// False both when FilterValues is null and when it holds no entries.
        /// </summary>
        public bool HasFilterData { get { return ((FilterValues != null) && (FilterValues.Count > 0)); } }

        public CustomQueryFilterViewModel(bool requestFilterListUpdate)
        {
            TabType = FilterTabType.CustomTab;
            // This is a virtual call made from a constructor. Sealing the override below keeps a
            // subclass override from running here before the subclass's own constructor has run.
            ResetVisibility();
            FilterValues = new Models.Filters.FilterData();

            UpdateDictionaryFromFilters();

            // When true, the mediator singleton receives SelectedDataSourcesChanged with the
            // currently selected data sources and this instance as the filter list that changed.
            // The message goes out while the object is still being constructed.
            if (requestFilterListUpdate)
            {
                StudyBrowserOutgoingMediator.Instance.NotifyColleagues(StudyBrowserOutgoingMessages.SelectedDataSourcesChanged,
                                                                       new FilterDataSourceChanged
                                                                           {
                                                                               DataSourceList =
                                                                                   DataSources.SelectedValues,
                                                                               FilterListWhereDataSourceChanged = this
                                                                           });
            }
        }

        public sealed override void ResetVisibility()
        {
            DataSources.Visibility = Visibility.Visible;
            TimeFrames.Visibility = Visibility.Visible;
            Modalities.Visibility = Visibility.Visible;
            AnatomicalArea.Visibility = Visibility.Visible;
            Statuses.Visibility = Visibility.Visible;
            SavedFilters.Visibility = Visibility.Collapsed;

            LastName.Visibility = Visibility.Collapsed;
            FirstName.Visibility = Visibility.Collapsed;
            SavedFilters.Visibility = Visibility.Collapsed;
            PatientId.Visibility = Visibility.Collapsed;
            PatientGroup.Visibility = Visibility.Collapsed;
            AccessionNumber.Visibility = Visibility.Collapsed;
            BirthDate.Visibility = Visibility.Collapsed;
            AssignedTo.Visibility = Visibility.Collapsed;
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
        /// A custom query has no preset values, so resetting defaults changes nothing.
        /// </summary>
        public override void ResetDefaultValues(){}

        public CustomQueryFilterViewModel Clone()
        {
            // Passing true makes the clone send its own data-source message. The initializer then
            // replaces the empty FilterData its constructor created with this instance's values.
            // Copying an Enabled of true also raises FilterOpacity on the clone.
            var clonedCustomViewModel = new CustomQueryFilterViewModel(true)
                                            {
                                                Enabled = Enabled,
                                                FilterValues = GetFilterValues()
                                            };

            // Writes the copied values into the clone's filter controls. The message sent from its
            // constructor ran before this step, with the data sources the fresh instance held at
            // that point.
            clonedCustomViewModel.UpdateFiltersFromDictionary(clonedCustomViewModel.FilterValues, true);
            return clonedCustomViewModel;
        }
    }
}
