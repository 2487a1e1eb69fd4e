/*
 * Asks the wired custom query tab view model to discard its pending filter changes. Wire must be
 * called before Execute, because Execute uses _model without a null check; CanExecute always
 * returns true and the command parameter is ignored.
 */
using System;
using System.Windows.Input;
using Meltavex.Pacs.StudyBrowserView.ViewModels.Filters.FilterTabs;

namespace Meltavex.Pacs.StudyBrowserView.Commands.FilterCommands.AdvancedWorklists
{
    public class CancelFilterChangesCommand : ICommand
    {
        private CustomQueryTabViewModel _model;

        public void Wire(CustomQueryTabViewModel model)
        {
            _model = model;
        }

        #region ICommand Members

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            _model.CancelFilterChanges();
        }

        #endregion
    }
}
