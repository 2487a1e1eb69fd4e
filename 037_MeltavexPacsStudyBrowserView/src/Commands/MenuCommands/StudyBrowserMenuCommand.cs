/*
 * Forwards a string menu identifier as the payload of `MenuCommandSelected` through the study
 * browser's outgoing mediator. The command is always executable.
 */
using System;
using System.Windows.Input;
using Meltavex.Pacs.StudyBrowserView.Messages.Mediators;

namespace Meltavex.Pacs.StudyBrowserView.Commands.MenuCommands
{
  public class StudyBrowserMenuCommand : ICommand
  {
    public bool CanExecute(object parameter)
    {
      return true;
    }

    public void Execute(object parameter)
    {
      // Non-string parameters, including null, are dropped without sending anything.
      if (parameter is string)
      {
        var menuButton = parameter as string;

        StudyBrowserOutgoingMediator.Instance.NotifyColleagues(StudyBrowserOutgoingMessages.MenuCommandSelected, menuButton);
      }
    }

    public event EventHandler CanExecuteChanged;
  }
}
