/*
 * An always-executable command that forwards its parameter to the internal orbital mediator as a
 * MenuSelected message, so listening colleagues decide how to handle the selection.
 */
using System;
using System.Windows.Input;
using Meltavex.OrbitalMenuMessaging;
using Meltavex.Pacs.OrbitalMenu.Models;

namespace Meltavex.Pacs.OrbitalMenu.Commands
{
    public class MenuCommand : ICommand
    {
        public event EventHandler CanExecuteChanged;
        public bool CanExecute (object parameter)
        {
            return true;
        }
        public void Execute(object parameter)
        {
            OrbitalInternalMediator.Instance.NotifyColleagues(OrbitalInternalMessages.MenuSelected, parameter);
        }
    }
}
