/*
 * Opens the selected advanced worklist's filter for editing through the custom query tab view
 * model given to Wire. Selection and editing state arrive through the two setters, which raise no
 * event. CanExecuteChanged is tied to CommandManager.RequerySuggested, so enablement refreshes on
 * WPF's next requery.
 */
using System;
using System.Windows.Input;
using Meltavex.Pacs.StudyBrowserView.ViewModels.Filters.FilterTabs;
using Meltavex.Pacs.StudyBrowserView.Messages.Mediators;

namespace Meltavex.Pacs.StudyBrowserView.Commands.FilterCommands.AdvancedWorklists
{
    public class EditAdvancedWorklistFilterCommand : ICommand
    {
        private bool _worklistSelected;
        private bool _editingWorklist;
        private CustomQueryTabViewModel _model;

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
            // For example, a selected worklist with no edit running gives true; once editing
            // starts, the command stays disabled until SetEditingWorklist(false) is called.
            return _worklistSelected && !_editingWorklist;
        }

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public void Execute(object parameter)
        {
            _model.EditAdvancedWorklist();
        }

        #endregion
    }
}
