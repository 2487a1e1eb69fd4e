/*
 * An always-executable command that relays its parameter to the internal mediator as
 * RightClickMenuItemChecked; it never raises CanExecuteChanged, so bound controls stay enabled.
 */
using System;
using System.Windows.Input;
using Meltavex.OrbitalMenuMessaging;
using Meltavex.Pacs.OrbitalMenu.Models;

namespace Meltavex.Pacs.OrbitalMenu.Commands
{
    public class RightClickMenuCheckCommand : ICommand
    { 
        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            OrbitalInternalMediator.Instance.NotifyColleagues(OrbitalInternalMessages.RightClickMenuItemChecked, parameter);

        }
    }
}
