/*
 * Forwards a string menu identifier as `ViewMenuItemClicked` on the internal mediator. The message
 * stays inside the study browser view rather than going out.
 */
using System;
using System.Windows.Input;
using Meltavex.Pacs.StudyBrowserView.Messages.Mediators;

namespace Meltavex.Pacs.StudyBrowserView.Commands.MenuCommands
{
  public class StudyBrowserViewMenuCommand : ICommand
  {
    public bool CanExecute(object parameter)
    {
      return true;
    }

    public void Execute(object parameter)
    {
      // Non-string parameters, including null, send nothing.
      if (parameter is string)
      {
        var menuButton = parameter as string;

        InternalMediator.Instance.NotifyColleagues(InternalMessages.ViewMenuItemClicked, menuButton);
      }
    }

    public event EventHandler CanExecuteChanged;
  }
}
