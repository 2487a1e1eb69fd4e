/*
 * Clones the currently selected presentation group, appends the copy to the hanging protocol as
 * the highest-numbered group and reports it through an optional callback. The command listens to
 * the view model's PropertyChanged so that a change of SelectedPresentationGroup re-evaluates
 * availability. Availability needs a selection plus either editing permission. Dispose detaches
 * that handler and drops both references.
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
	internal sealed class DuplicateDisplaySetPresentationGroupCommand : Command
	{
		private HangingProtocolDefinitionViewModel _hangingProtocol;

		private Action<DisplaySetPresentationGroupDefinition> _callback;

		public DuplicateDisplaySetPresentationGroupCommand(HangingProtocolDefinitionViewModel hangingProtocol, Action<DisplaySetPresentationGroupDefinition> callback)
		{
			if (hangingProtocol == null)
			{
				throw new ArgumentNullException("hangingProtocol");
			}
			_hangingProtocol = hangingProtocol;
			((Model)_hangingProtocol).PropertyChanged += OnHangingProtocolPropertyChanged;
			_callback = callback;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (_hangingProtocol != null)
				{
					((Model)_hangingProtocol).PropertyChanged -= OnHangingProtocolPropertyChanged;
					_hangingProtocol = null;
				}
				_callback = null;
			}
			base.Dispose(disposing);
		}

		private void OnHangingProtocolPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			string propertyName = e.PropertyName;
			// Only a selection change affects availability here; other property notifications are
			// ignored so bound controls are not re-queried needlessly.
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
			// The clone, not the selected group itself, receives the new number and is appended:
			// with four groups present, the copy becomes number 5.
			DisplaySetPresentationGroupDefinition displaySetPresentationGroupDefinition = _hangingProtocol.SelectedPresentationGroup.Model.Clone();
			displaySetPresentationGroupDefinition.Number = (uint)(_hangingProtocol.Model.PresentationGroupsSequence.Count + 1);
			_hangingProtocol.Model.PresentationGroupsSequence.Add(displaySetPresentationGroupDefinition);
			if (_callback != null)
			{
				_callback(displaySetPresentationGroupDefinition);
			}
		}
	}
}
