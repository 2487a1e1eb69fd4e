/*
 * An always-executable command that first asks the internal mediator to close the context menu. It
 * then tells the outgoing mediator that a menu command was selected. The same parameter is passed
 * to both.
 */
using System;
using System.Windows.Input;
using Meltavex.OrbitalMenuMessaging;
using Meltavex.Pacs.OrbitalMenu.Models;
using Meltavex.ViewerMessaging;

namespace Meltavex.Pacs.OrbitalMenu.Commands
{
    public class OrbitalMenuCommand : ICommand
    {
        #region ICommand Members
        public event EventHandler CanExecuteChanged;

        public bool CanExecute (object parameter)
        {
            return true;
        }
        public void Execute(object parameter)
        {
            OrbitalInternalMediator.Instance.NotifyColleagues(OrbitalInternalMessages.CloseContextMenuRequested, parameter);
            OrbitalOutgoingMediator.Instance.NotifyColleagues(OrbitalOutgoingMessages.MenuCommandSelected, parameter);
        }
        #endregion
    }
}
