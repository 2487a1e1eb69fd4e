/*
 * Closes the advanced worklist through the custom query tab view model supplied by Wire, which has
 * to run before Execute; the command parameter is ignored.
 */
using System;
using System.Windows.Input;
using Meltavex.Pacs.StudyBrowserView.ViewModels.Filters.FilterTabs;

namespace Meltavex.Pacs.StudyBrowserView.Commands.FilterCommands.AdvancedWorklists
{
    public class CloseAdvancedWorklistCommand : ICommand
    {
        private CustomQueryTabViewModel _model;

        public void Wire(CustomQueryTabViewModel model)
        {
            _model = model;
        }

        #region ICommand Members

        public bool CanExecute(object parameter)
        {
            return true;
        }

        /// <summary>
        /// Handlers are attached to CommandManager.RequerySuggested, so WPF re-queries this command
        /// on its usual input and focus cues.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public void Execute(object parameter)
        {
            _model.CloseWorklist();
        }

        #endregion
    }
}
