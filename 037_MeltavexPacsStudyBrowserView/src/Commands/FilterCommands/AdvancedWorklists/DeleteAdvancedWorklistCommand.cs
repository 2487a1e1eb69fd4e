/*
 * Deletes the selected advanced worklist through the wired custom query tab view model. The owner
 * pushes state in through SetWorklistSelected and SetEditingWorklist. Both flags start false, so
 * the command stays disabled until a worklist is selected. The setters raise no event, so the UI
 * only picks up a change on the next CommandManager requery.
 */
using System;
using System.Windows.Input;
using Meltavex.Pacs.StudyBrowserView.ViewModels.Filters.FilterTabs;

namespace Meltavex.Pacs.StudyBrowserView.Commands.FilterCommands.AdvancedWorklists
{
    public class DeleteAdvancedWorklistCommand : ICommand
    {
        private bool _worklistSelected;
        private CustomQueryTabViewModel _model;
        private bool _editingWorklist;

        public void Wire(CustomQueryTabViewModel model)
        {
            _model = model;
        }

        public void SetEditingWorklist(bool editing)
        {
            _editingWorklist = editing;
        }

        public void SetWorklistSelected(bool selected)
        {
            _worklistSelected = selected;
        }
        #region ICommand Members

        public bool CanExecute(object parameter)
        {
            return _worklistSelected && !_editingWorklist;
        }

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public void Execute(object parameter)
        {
            _model.DeleteWorklist();
        }

        #endregion
    }
}
