/*
 * An always-executable command that ignores its parameter and sends ResetOrbitalPreferences on the
 * internal mediator with the fixed payload string "ResetOrbital".
 */
using System;
using System.Windows.Input;
using Meltavex.OrbitalMenuMessaging;

namespace Meltavex.Pacs.OrbitalMenu.Commands
{
    public class ResetOrbitalPreferencesCommand : ICommand
    {
        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            OrbitalInternalMediator.Instance.NotifyColleagues(OrbitalInternalMessages.ResetOrbitalPreferences, "ResetOrbital");
        }
    }
}
