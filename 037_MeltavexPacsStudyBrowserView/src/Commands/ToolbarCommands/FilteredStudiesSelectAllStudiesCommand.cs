/*
 * A toolbar command that publishes a select-all request for the filtered studies grid. It
 * publishes on the internal mediator's ProcessSelectedStudies message. The colleague handling that
 * message does the selecting.
 */
using System;
using System.Windows.Input;
using Meltavex.Pacs.StudyBrowserView.Messages.MessageDataTypes.Selection;
using Meltavex.Pacs.StudyBrowserView.Messages.Mediators;
using Meltavex.Pacs.StudyBrowserView.Models.DataGrids;

namespace Meltavex.Pacs.StudyBrowserView.Commands.ToolbarCommands
{
    /// <summary>
    /// Selects every row of the filtered studies grid; the grid's view does the selecting.
    /// </summary>
    public class FilteredStudiesSelectAllStudiesCommand : ICommand
    {
        public bool CanExecute(object parameter)
        {
            // The command is always enabled, and its parameter is ignored.
            return true;
        }

        public void Execute(object parameter)
        {
            // The ViewContext tells ProcessSelectedStudies listeners which grid the request is
            // for. Other grids' commands send the same message with a different context.
            var msg = new SelectedStudiesOperation {Operation = "StudyBrowser_SelectAll", ViewContext = DataGridTypeEnum.FilteredStudiesGrid};

            InternalMediator.Instance.NotifyColleagues(InternalMessages.ProcessSelectedStudies, msg);
        }

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }
    }
}
