/*
 * Passes its command parameter straight to the outgoing file explorer mediator as a save-to-disk
 * request, unchecked and possibly null, so whichever colleague registered for that message
 * interprets it; CanExecute always returns true.
 */
using System;
using System.Windows.Input;
using Meltavex.Pacs.StudyBrowserView.Messages.Mediators;
using Meltavex.Pacs.StudyBrowserView.Models.FileExplorer;

namespace Meltavex.Pacs.StudyBrowserView.Commands.FileExplorerCommands
{
    public class FileExplorerSaveToDiskCommand : ICommand
    {
        public bool CanExecute(object parameter)
        {
            return true;
        }

        public virtual void Execute(object parameter)
        {
            FileExplorerOutgoingMediator.Instance.NotifyColleagues(FileExplorerOutgoingMessages.OnSaveToDisk, parameter);
        }

        public event EventHandler CanExecuteChanged;
    }
}
