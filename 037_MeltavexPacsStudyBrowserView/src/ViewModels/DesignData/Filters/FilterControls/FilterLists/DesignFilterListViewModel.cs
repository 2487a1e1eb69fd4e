/*
 * Populates a FilterListViewModel with sample filters so that a designer can render every control.
 * The constructor assigns text filters, string-list filters and multi-select group filters, each
 * tagged with its StudyFilterType and a display name, and all but one set to Visible. Inside the
 * constructor, option lists are supplied only for SavedFilters and AssignedTo; the remaining list
 * and group filters get none here. Both reset overrides are empty, so any call to either one on
 * this class leaves the constructed filters, their labels, options and visibility exactly as
 * assigned.
 */
using System.Collections.ObjectModel;
using System.Windows;
using Meltavex.Pacs.StudyBrowserView.Messages.MessageDataTypes.Filters;
using Meltavex.Pacs.StudyBrowserView.Resources;
using Meltavex.Pacs.StudyBrowserView.ViewModels.Filters.FilterControls.FilterLists;
using Meltavex.Pacs.StudyBrowserView.ViewModels.Filters.FilterControls.FilterSubElements;

namespace Meltavex.Pacs.StudyBrowserView.ViewModels.DesignData.Filters.FilterControls.FilterLists
{
    /// <summary>
    /// ViewModel to house the filter data for a study browser
    /// </summary>
    public class DesignFilterListViewModel : FilterListViewModel
    {
        #region Constructors

        /// <summary>
        /// Each filter is fully configured through an object initializer before it is assigned, so
        /// its type, label and visibility are already set when the property receives it. Every
        /// property gets a fresh instance, so nothing is shared between filters, and editing one
        /// sample does not affect another.
        /// </summary>
        public DesignFilterListViewModel()
        {
            // The fourteen text filters follow one pattern: FilterType identifies the filter,
            // FilterName takes its caption from the Strings resource, and Visibility is set to
            // Visible.
            PatientId = new FilterTextViewModel { FilterType = StudyFilterType.PatientId, FilterName = Strings.PatientId, Visibility = Visibility.Visible };
            Institution = new FilterTextViewModel { FilterType = StudyFilterType.Institution, FilterName = Strings.Institution, Visibility = Visibility.Visible };
            FirstName = new FilterTextViewModel { FilterType = StudyFilterType.FirstName, FilterName = Strings.FirstName, Visibility = Visibility.Visible };
            LastName = new FilterTextViewModel { FilterType = StudyFilterType.LastName, FilterName = Strings.LastName, Visibility = Visibility.Visible };
            StudyID = new FilterTextViewModel { FilterType = StudyFilterType.StudyID, FilterName = Strings.StudyID, Visibility = Visibility.Visible };
            AccessionNumber = new FilterTextViewModel { FilterType = StudyFilterType.AccessionNumber, FilterName = Strings.AccessionNumber, Visibility = Visibility.Visible };
            Radiologist = new FilterTextViewModel { FilterType = StudyFilterType.Radiologist, FilterName = Strings.Radiologist, Visibility = Visibility.Visible };
            ReferringPhysician = new FilterTextViewModel { FilterType = StudyFilterType.ReferringPhysician, FilterName = Strings.ReferringPhysician, Visibility = Visibility.Visible };
            Custom1 = new FilterTextViewModel { FilterType = StudyFilterType.Custom1, FilterName = Strings.Custom1, Visibility = Visibility.Visible };
            Custom2 = new FilterTextViewModel { FilterType = StudyFilterType.Custom2, FilterName = Strings.Custom2, Visibility = Visibility.Visible };
            Custom3 = new FilterTextViewModel { FilterType = StudyFilterType.Custom3, FilterName = Strings.Custom3, Visibility = Visibility.Visible };
            PathologicEntity = new FilterTextViewModel { FilterType = StudyFilterType.PathologicEntity, FilterName = Strings.PathologicEntity, Visibility = Visibility.Visible };
            // AnatomicalArea is captioned with the StudyDescription string, so the designer shows
            // that label for this filter.
            AnatomicalArea = new FilterTextViewModel { FilterType = StudyFilterType.AnatomicalArea, FilterName = Strings.StudyDescription, Visibility = Visibility.Visible };
            CurrentUser = new FilterTextViewModel { FilterType = StudyFilterType.CurrentUser, FilterName = Strings.CurrentUser, Visibility = Visibility.Visible };
            // String-list filters take a constructor argument, passed as null here. SavedFilters
            // gets three sample names, so its list renders with entries.
            SavedFilters = new FilterStringListViewModel(null)
                               {
                                   FilterOptions = new ObservableCollection<string> { "Filter1", "Filter2", "Filter3" },
                                   FilterName = Strings.SavedFilters,
                                   FilterType = StudyFilterType.SavedFilters,
                                   Visibility = Visibility.Visible
                               };
            // AssignedTo receives three sample choices in the same way, giving the list something
            // to show at design time.
            AssignedTo = new FilterStringListViewModel(null)
                                {
                                    FilterOptions = new ObservableCollection<string> { "me", "all", "you" },
                                    FilterName = Strings.AssignedTo,
                                    FilterType = StudyFilterType.AssignedTo,
                                    Visibility = Visibility.Visible
                                };
            // TimeFrames is given no FilterOptions here, so the designer shows whatever
            // FilterStringListViewModel provides by itself.
            TimeFrames = new FilterStringListViewModel(null)
                                {
                                    FilterName = Strings.TimeFrames,
                                    FilterType = StudyFilterType.TimeFrames,
                                    Visibility = Visibility.Visible
                                };
            // Multi-select group filters are built with the parameterless constructor and receive
            // no OptionList here. They carry only a name, a type and a visibility, so any options
            // they show come from the class itself.
            DataSources = new FilterGroupMultiSelectViewModel
                                {
                                    FilterName = Strings.DataSources,
                                    FilterType = StudyFilterType.DataSources,
                                    Visibility = Visibility.Visible
                                };
            Modalities = new FilterGroupMultiSelectViewModel
                             {
                                 FilterName = Strings.Modality,
                                 FilterType = StudyFilterType.Modalities,
                                 Visibility = Visibility.Visible
                             };
            PatientGroup = new FilterGroupMultiSelectViewModel
                             {
                                 FilterName = Strings.PatientGroup,
                                 FilterType = StudyFilterType.PatientGroup,
                                 Visibility = Visibility.Visible
                             };
            Statuses = new FilterGroupMultiSelectViewModel
                           {
                               FilterName = Strings.Status,
                               FilterType = StudyFilterType.Statuses,
                               Visibility = Visibility.Visible
                           };
            Priority = new FilterGroupMultiSelectViewModel
                           {
                               FilterName = Strings.Priority,
                               FilterType = StudyFilterType.Priority,
                               Visibility = Visibility.Visible
                           };
            ProcedureStatus = new FilterGroupMultiSelectViewModel
                           {
                               FilterName = Strings.ProcedureStatus,
                               FilterType = StudyFilterType.ProcedureStatus,
                               Visibility = Visibility.Visible
                           };
            // Unlike its neighbours, PreliminaryReadResult takes a literal caption rather than a
            // Strings entry, and its Visibility is left at the class default instead of being set
            // to Visible.
            PreliminaryReadResult = new FilterGroupMultiSelectViewModel
                           {
                               FilterName = "Preliminary Read Result",
                               FilterType = StudyFilterType.PreliminaryReadResult
                           };
            Facilities = new FilterGroupMultiSelectViewModel
                             {
                                 FilterName = Strings.Facility,
                                 FilterType = StudyFilterType.Facilities,
                                 Visibility = Visibility.Visible
                             };
            Physician = new FilterGroupMultiSelectViewModel
                            {
                                FilterName = Strings.Physician,
                                FilterType = StudyFilterType.Physician,
                                Visibility = Visibility.Visible
                            };
            OrganSystem = new FilterGroupMultiSelectViewModel
                              {
                                  FilterName = Strings.OrganSystem,
                                  FilterType = StudyFilterType.OrganSystem,
                                  Visibility = Visibility.Visible
                              };
            AnatomicLocation = new FilterGroupMultiSelectViewModel
                                   {
                                       FilterName = Strings.AnatomicLocation,
                                       FilterType = StudyFilterType.AnatomicLocation,
                                       Visibility = Visibility.Visible
                                   };
            PathologicCategory = new FilterGroupMultiSelectViewModel
                                     {
                                         FilterName = Strings.PathologicCategory,
                                         FilterType = StudyFilterType.PathologicCategory,
                                         Visibility = Visibility.Visible
                                     };
            Difficulty = new FilterGroupMultiSelectViewModel
                             {
                                 FilterName = Strings.Difficulty,
                                 FilterType = StudyFilterType.Difficulty,
                                 Visibility = Visibility.Visible
                             };
            Quality = new FilterGroupMultiSelectViewModel
                          {
                              FilterName = Strings.Quality,
                              FilterType = StudyFilterType.Quality,
                              Visibility = Visibility.Visible
                          };
            
            // The last group filter assigned; like the other group filters, it is built without
            // options and is set to Visible.
            IsStudyOfInterest = new FilterGroupMultiSelectViewModel
                                  {
                                      FilterName = Strings.StudyOfInterest,
                                      FilterType = StudyFilterType.IsStudyOfInterest,
                                      Visibility = Visibility.Visible
                                  };
        }

        #endregion
        #region Filter List Control

        /// <summary>
        /// Empty override: a call to ResetVisibility on this class does nothing, so the Visible
        /// settings made in the constructor remain in place and every sample filter stays shown.
        /// </summary>
        public override void ResetVisibility()
        {
            
        }

        /// <summary>
        /// Empty as well: resetting defaults keeps the sample options, captions and types assigned
        /// in the constructor unchanged.
        /// </summary>
        public override void ResetDefaultValues()
        {
            
        }

        #endregion
    }
}
