/*
 * Runs an operation on the selected studies of the filtered studies grid, but only when a
 * worklist-style filter tab is active and a filtered study is selected. Two handlers track these
 * conditions from the filter mediator and the outgoing mediator. `Execute` then processes the
 * selection, refreshes lists and re-queries, in that order.
 */
using System;
using System.Windows.Input;
using Meltavex.Pacs.StudyBrowserView.Messages.MessageDataTypes.Selection;
using Meltavex.Pacs.StudyBrowserView.Messages.Mediators;
using Meltavex.Pacs.StudyBrowserView.Models.DataGrids;
using Meltavex.Pacs.StudyBrowserView.ViewModels.Filters.FilterTabs;

namespace Meltavex.Pacs.StudyBrowserView.Commands.MenuCommands
{
    public class SelectedWorklistCommand : ICommand
    {
        /// <summary>
        /// True only while the tab reported by `SelectedTabChanging` is an
        /// `AssignedWorklistTabViewModel` or a `CustomQueryTabViewModel`.
        /// </summary>
        private bool _worklistSelected;
        /// <summary>
        /// True while the last `FilteredStudySelected` payload was non-null.
        /// </summary>
        private bool _filteredStudyCommandSelected;
        public SelectedWorklistCommand()
        {
            FilterMediator.Instance.Register(FilterMessages.SelectedTabChanging, OnTabSelected);
            StudyBrowserOutgoingMediator.Instance.Register(StudyBrowserOutgoingMessages.FilteredStudySelected, OnFilteredStudySelected);
        }

        public bool CanExecute(object parameter)
        {
            // Both conditions must hold. For example, with an assigned worklist tab and no
            // selected study, the result is false.
            return _worklistSelected && _filteredStudyCommandSelected;
        }

        public void Execute(object parameter)
        {
            if (parameter is string)
            {
                // `ViewContext` is always `FilteredStudiesGrid`, whatever grid is currently
                // active.
                var msg = new SelectedStudiesOperation { Operation = parameter as string, ViewContext = DataGridTypeEnum.FilteredStudiesGrid};

                // The selection is processed first, then the lists are refreshed and the studies
                // re-queried, so the grid shows the result of the operation.
                InternalMediator.Instance.NotifyColleagues(InternalMessages.ProcessSelectedStudies, msg);                
                InternalMediator.Instance.NotifyColleagues(InternalMessages.RefreshLists, null);
                FilterMediator.Instance.NotifyColleagues(FilterMessages.QueryStudies, null);
            }
        }

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        private void OnFilteredStudySelected(object obj)
        {
            // Any non-null payload counts as a selection; its content is not inspected.
            _filteredStudyCommandSelected = obj != null;
        }

        private void OnTabSelected(object obj)
        {
            // The flag is reset first, so any other tab type, a null payload or a non-tab payload
            // disables the command.
            _worklistSelected = false;
            var newTab = obj as FilterTabBase;
            if (newTab != null)
            {
                if (newTab is AssignedWorklistTabViewModel || newTab is CustomQueryTabViewModel)
                {
                    _worklistSelected = true;
                }
            }
        }
    }
}
