using System;
using System.Windows.Input;
using Meltavex.Pacs.StudyBrowserView.Messages.Mediators;

namespace Meltavex.Pacs.StudyBrowserView.Commands.ViewerStatisticsCommands
{
  /// <summary>
  /// Refreshes the reader statistics: asks the statistics view model for a new query, as the
  /// statistics view does when it is shown.
  /// </summary>
  public class RadiologistStatisticsViewCommand : ICommand
  {
    public bool CanExecute(object parameter)
    {
      return true;
    }

    public void Execute(object parameter)
    {
      InternalMediator.Instance.NotifyColleagues(InternalMessages.ViewerStatisticsUpdateRequest, true);
    }

    public event EventHandler CanExecuteChanged;
  }
}
