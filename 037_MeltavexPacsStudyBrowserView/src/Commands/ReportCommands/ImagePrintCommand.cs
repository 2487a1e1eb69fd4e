/*
 * Sends `OnPrintImageReport` on the report view's incoming mediator when given an int parameter.
 * It is always executable.
 */
using System;
using System.Drawing.Printing;
using System.Windows.Input;
using Meltavex.Pacs.StudyBrowserView.Messages.Mediators;

namespace Meltavex.Pacs.StudyBrowserView.Commands.ReportCommands
{
    public class ImagePrintCommand : ICommand
    {
        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            // Only a boxed int is forwarded, together with a null second argument. Any other
            // parameter does nothing.
            if (parameter is int)
                ReportViewIncomingMediator.Instance.NotifyColleagues(ReportViewIncomingMessages.OnPrintImageReport,
                                                                     (int) parameter, null);
        }

        public event EventHandler CanExecuteChanged;
    }
}
