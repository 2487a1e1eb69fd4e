/*
 * Command for the selected presentation group whose availability follows the selection. It is
 * enabled once SelectedPresentationGroup is non-null and the user holds EditHardCopiesAndHanging
 * or NHFADD. The view model's PropertyChanged is hooked in the constructor and unhooked on
 * Dispose.
 */
using System;
using System.ComponentModel;
using Meltavex.Common.ComponentModel;
using Meltavex.Pacs.HangingProtocol.Resources;
using Meltavex.Pacs.PacsViewer;
using Meltavex.PACS.Services;
using Meltavex.Security;

namespace Meltavex.Pacs.HangingProtocol.ViewModels.Commands
{
	internal sealed class EditDisplaySetPresentationGroupCommand : Command
	{
		private HangingProtocolDefinitionViewModel _hangingProtocol;

		public EditDisplaySetPresentationGroupCommand(HangingProtocolDefinitionViewModel hangingProtocol)
		{
			if (hangingProtocol == null)
			{
				throw new ArgumentNullException("hangingProtocol");
			}
			_hangingProtocol = hangingProtocol;
			((Model)_hangingProtocol).PropertyChanged += OnHangingProtocolPropertyChanged;
		}

		protected override void Dispose(bool disposing)
		{
			// Only a managed dispose with a live reference unsubscribes; clearing the field
			// afterwards makes a second Dispose skip the unsubscribe.
			if (disposing && _hangingProtocol != null)
			{
				((Model)_hangingProtocol).PropertyChanged -= OnHangingProtocolPropertyChanged;
				_hangingProtocol = null;
			}
			base.Dispose(disposing);
		}

		private void OnHangingProtocolPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			string propertyName = e.PropertyName;
			// Raising CanExecuteChanged on a selection change lets bound controls call
			// OnCanExecute again and enable or disable themselves.
			if (propertyName == "SelectedPresentationGroup")
			{
				RaiseCanExecuteChanged();
			}
		}

		protected override bool OnCanExecute(object state)
		{
			if ((App.Instance.IsAuthorized<Permission>(Permission.EditHardCopiesAndHanging) || App.Instance.IsAuthorized<NovaPacsPermission>(NovaPacsPermission.NHFADD)) && _hangingProtocol.SelectedPresentationGroup != null)
			{
				return true;
			}
			return false;
		}

		protected override void OnExecute(object state)
		{
		}
	}
}
