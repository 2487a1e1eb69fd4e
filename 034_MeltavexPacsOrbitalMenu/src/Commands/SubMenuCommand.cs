/*
 * An always-executable command that passes its parameter unchanged to the internal mediator as
 * SubMenuSelected, leaving the submenu behaviour to listening colleagues.
 */
using System;
using System.Windows.Input;
using Meltavex.OrbitalMenuMessaging;
using Meltavex.Pacs.OrbitalMenu.Models;

namespace Meltavex.Pacs.OrbitalMenu.Commands
{
    public class SubMenuCommand : ICommand
    { 
        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            OrbitalInternalMediator.Instance.NotifyColleagues(OrbitalInternalMessages.SubMenuSelected, parameter);
        }
    }
}
