/*
 * Builds the fixed option lists for the study browser's filter controls and hands each one to the
 * incoming mediator. InitializeStaticFilterData runs six private builders in a set order: time
 * frame, study status, procedure status, priority, birth date and assigned-to. Text-list filters
 * are FilterStringListViewModel objects tagged with a FilterListTypes value and sent as
 * ApplyStaticFilter. Multi-select groups are FilterGroupMultiSelectViewModel objects tagged with a
 * FilterGroupTypes value, filled from an enum and sent as ApplyStaticGroupFilter. The class keeps
 * no state, so every call builds new view models and sends them again.
 */
using Meltavex.Pacs.StudyBrowserView.Models.Filters;
using Meltavex.Pacs.StudyBrowserView.Messages.Mediators;
using Meltavex.Pacs.StudyBrowserView.ViewModels.Filters.FilterControls;
using Meltavex.Pacs.StudyBrowserView.ViewModels.Filters.FilterControls.FilterSubElements;
using System;
using System.Linq;
using Meltavex.PACS.Common;
using Meltavex.Pacs.StudyBrowserView.Models.Filters.FilterElements;
using Meltavex.PACS.Services;


namespace Meltavex.Applications.PacsViewer.StudyBrowser.Filters.FilterOptions
{
    static class StaticFilterData
    {
        /// <summary>
        /// Each builder sends its message as soon as it finishes, so mediator colleagues receive
        /// the six filters in the order of the calls below, and calling this twice sends every
        /// filter twice.
        /// </summary>
        static public void InitializeStaticFilterData()
        {
            InitializeTimeValues();
            InitializeStatusValues();
            InitializeProcedureStatusValues();
            InitializePriorityValues();
            InitializeBirthdateValues();
            InitializeAssignedToValues();

        }




        static private void InitializeAssignedToValues()
        {
            // The assigned-to list starts from the entry at index 25 of Filter.FieldDefaults, then
            // adds the me, no-one and custom choices. A new collection is assigned first, so the
            // list holds only these four entries, in this order.
            FilterStringListViewModel f = new FilterStringListViewModel(null);
            f.FilterOptions = new System.Collections.ObjectModel.ObservableCollection<string>();
            f.StringListType = FilterStringListViewModel.FilterListTypes.AssignedTo;
            f.FilterOptions.Add(Filter.FieldDefaults[25]);
            f.FilterOptions.Add(CommonStrings.AssignedToMeValue);
            f.FilterOptions.Add(CommonStrings.AssignedToNoOneValue);
            f.FilterOptions.Add(CommonStrings.Custom);

            // This message key marks a string-list filter; the enum-based group builders send
            // ApplyStaticGroupFilter instead.
            StudyBrowserIncomingMediator.Instance.NotifyColleagues(StudyBrowserIncomingMessages.ApplyStaticFilter, f, true);
        }

        static private void InitializeBirthdateValues()
        {
            // Birth date offers only two entries: the all choice and the literal text "(Custom)",
            // which receivers see exactly as written here.
            FilterStringListViewModel b = new FilterStringListViewModel(null);

            b.FilterOptions = new System.Collections.ObjectModel.ObservableCollection<string>();
            b.StringListType = FilterStringListViewModel.FilterListTypes.BirthDate;
            b.FilterOptions.Add(Meltavex.PACS.Common.CommonStrings.All);
            b.FilterOptions.Add("(Custom)");

            StudyBrowserIncomingMediator.Instance.NotifyColleagues(StudyBrowserIncomingMessages.ApplyStaticFilter, b, true);
        }

        static private void InitializePriorityValues()
        {
            FilterGroupMultiSelectViewModel Priority = new FilterGroupMultiSelectViewModel();
            Priority.FilterGroupType = FilterGroupMultiSelectViewModel.FilterGroupTypes.Priority;
            // Enum.GetValues returns the members sorted by numeric value, so the options appear in
            // that order, one per StudyPriority member, each named by its localized text from
            // EnumRes. Adding an enum member adds an option without changing this method.
            foreach (StudyPriority val in Enum.GetValues(typeof(StudyPriority)))
            {
                FilterGroupOption o = new FilterGroupOption() { OptionName = EnumRes.GetEnumLocaleName<StudyPriority>(val) };
                Priority.OptionList.Add(o);

            }
            StudyBrowserIncomingMediator.Instance.NotifyColleagues(StudyBrowserIncomingMessages.ApplyStaticGroupFilter, Priority, true);
        }

        static private void InitializeProcedureStatusValues()
        {
            FilterGroupMultiSelectViewModel Procedure = new FilterGroupMultiSelectViewModel();
            Procedure.FilterGroupType = FilterGroupMultiSelectViewModel.FilterGroupTypes.ProcedureStatus;

            // Each ProcedureStatus member becomes one option with its localized name, in ascending
            // numeric order of the enum values.
            foreach (ProcedureStatus val in Enum.GetValues(typeof(ProcedureStatus)))
            {
                FilterGroupOption o = new FilterGroupOption() { OptionName = EnumRes.GetEnumLocaleName<ProcedureStatus>(val) };
                Procedure.OptionList.Add(o);

            }

            StudyBrowserIncomingMediator.Instance.NotifyColleagues(StudyBrowserIncomingMessages.ApplyStaticGroupFilter, Procedure, true);

        }

        static private void InitializeStatusValues()
        {
            FilterGroupMultiSelectViewModel Status = new FilterGroupMultiSelectViewModel();
            Status.FilterGroupType = FilterGroupMultiSelectViewModel.FilterGroupTypes.Statuses;
            // Study statuses are built the same way, with one localized option per StudyStatus
            // member.
            foreach (StudyStatus val in Enum.GetValues(typeof(StudyStatus)))
            {
                FilterGroupOption o = new FilterGroupOption() { OptionName = EnumRes.GetEnumLocaleName<StudyStatus>(val) };
                Status.OptionList.Add(o);

            }

            StudyBrowserIncomingMediator.Instance.NotifyColleagues(StudyBrowserIncomingMessages.ApplyStaticGroupFilter, Status, true);
        }

        static private void InitializeTimeValues()
        {
            // The time-frame list runs from the all choice through yesterday and today, then
            // through widening windows from 3 hours to 90 days, with the custom choice last.
            // Receivers get the entries in exactly this order.
            FilterStringListViewModel Times = new FilterStringListViewModel();
            Times.FilterOptions = new System.Collections.ObjectModel.ObservableCollection<string>();
            Times.StringListType = FilterStringListViewModel.FilterListTypes.TimeFrameFilters;
            Times.FilterOptions.Add(Meltavex.PACS.Common.CommonStrings.All);
            Times.FilterOptions.Add(Meltavex.PACS.Common.CommonStrings.Yesterday);
            Times.FilterOptions.Add(Meltavex.PACS.Common.CommonStrings.Today);
            Times.FilterOptions.Add(Meltavex.PACS.Common.CommonStrings.Last3Hours);
            Times.FilterOptions.Add(Meltavex.PACS.Common.CommonStrings.Last12Hours);
            Times.FilterOptions.Add(Meltavex.PACS.Common.CommonStrings.Last18Hours);
            Times.FilterOptions.Add(Meltavex.PACS.Common.CommonStrings.Last24Hours);
            Times.FilterOptions.Add(Meltavex.PACS.Common.CommonStrings.Last2Days);
            Times.FilterOptions.Add(Meltavex.PACS.Common.CommonStrings.Last3Days);
            Times.FilterOptions.Add(Meltavex.PACS.Common.CommonStrings.Last7Days);
            Times.FilterOptions.Add(Meltavex.PACS.Common.CommonStrings.Last15Days);
            Times.FilterOptions.Add(Meltavex.PACS.Common.CommonStrings.Last30Days);
            Times.FilterOptions.Add(Meltavex.PACS.Common.CommonStrings.Last90Days);
            Times.FilterOptions.Add(Meltavex.PACS.Common.CommonStrings.Custom);
            StudyBrowserIncomingMediator.Instance.NotifyColleagues(StudyBrowserIncomingMessages.ApplyStaticFilter, Times, true);

        }

    }
}
