/*
 * Starts a new advanced worklist through the wired custom query tab view model, passing an empty
 * string and ignoring the command parameter. The owner toggles availability with
 * SetEditingWorklist, and RequerySuggested drives re-evaluation.
 */
using System;
using System.Windows.Input;
using Meltavex.Pacs.StudyBrowserView.Messages.Mediators;
using Meltavex.Pacs.StudyBrowserView.ViewModels.Filters.FilterTabs;

namespace Meltavex.Pacs.StudyBrowserView.Commands.FilterCommands.AdvancedWorklists
{
    public class NewAdvancedWorklistFilterCommand : ICommand
    {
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

        #region ICommand Members

        public bool CanExecute(object parameter)
        {
            // Unlike edit and delete, this needs no selected worklist; only an edit in progress
            // disables it.
            return !_editingWorklist;
        }

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public void Execute(object parameter)
        {
            _model.NewAdvancedWorklist(string.Empty);
        }

        #endregion
    }
}
