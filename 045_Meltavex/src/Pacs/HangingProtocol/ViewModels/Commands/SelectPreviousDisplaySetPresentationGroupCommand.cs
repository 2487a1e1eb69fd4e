/*
 * Moves the selection to the presentation group numbered one below the current one by setting its
 * IsSelected flag. Availability is re-queried on each change to the view model's group collection.
 */
using System;
using System.Collections.Specialized;
using System.Linq;
using Meltavex.Common.ComponentModel;
using Meltavex.Pacs.HangingProtocol.Resources;

namespace Meltavex.Pacs.HangingProtocol.ViewModels.Commands
{
	internal sealed class SelectPreviousDisplaySetPresentationGroupCommand : Command
	{
		private HangingProtocolDefinitionViewModel _hangingProtocol;

		public SelectPreviousDisplaySetPresentationGroupCommand(HangingProtocolDefinitionViewModel hangingProtocol)
		{
			if (hangingProtocol == null)
			{
				throw new ArgumentNullException("hangingProtocol");
			}
			_hangingProtocol = hangingProtocol;
			((INotifyCollectionChanged)_hangingProtocol.PresentationGroupsSequence).CollectionChanged += OnHangingProtocolDisplaySetPresentationGroupsCollectionChanged;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && _hangingProtocol != null)
			{
				((INotifyCollectionChanged)_hangingProtocol.PresentationGroupsSequence).CollectionChanged -= OnHangingProtocolDisplaySetPresentationGroupsCollectionChanged;
				_hangingProtocol = null;
			}
			base.Dispose(disposing);
		}

		private void OnHangingProtocolDisplaySetPresentationGroupsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			RaiseCanExecuteChanged();
		}

		protected override bool OnCanExecute(object state)
		{
			uint number = 0u;
			if (_hangingProtocol.SelectedPresentationGroup != null)
			{
				number = _hangingProtocol.SelectedPresentationGroup.Number;
			}
			// No selection leaves the number at 0, and group 1 has no predecessor, so only numbers
			// 2 and up enable the command.
			return number > 1;
		}

		protected override void OnExecute(object state)
		{
			uint selectedPresentationGroupNumber = _hangingProtocol.SelectedPresentationGroup.Number;
			// Number is unsigned; once OnCanExecute has passed, it is at least 2, so subtracting
			// one cannot wrap around to uint.MaxValue.
			_hangingProtocol.PresentationGroupsSequence.Single((DisplaySetPresentationGroupDefinitionViewModel o) => o.Number == selectedPresentationGroupNumber - 1).IsSelected = true;
		}
	}
}
