/*
 * Moves the selection to the presentation group numbered one above the current one by setting that
 * group's IsSelected flag. Availability is re-queried on every change to the view model's group
 * collection, because the group count decides whether a next group exists.
 */
using System;
using System.Collections.Specialized;
using System.Linq;
using Meltavex.Common.ComponentModel;
using Meltavex.Pacs.HangingProtocol.Resources;

namespace Meltavex.Pacs.HangingProtocol.ViewModels.Commands
{
	internal sealed class SelectNextDisplaySetPresentationGroupCommand : Command
	{
		private HangingProtocolDefinitionViewModel _hangingProtocol;

		public SelectNextDisplaySetPresentationGroupCommand(HangingProtocolDefinitionViewModel hangingProtocol)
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
			// With no selection the number stays 0, which the following test treats as not
			// executable.
			uint number = 0u;
			if (_hangingProtocol.SelectedPresentationGroup != null)
			{
				number = _hangingProtocol.SelectedPresentationGroup.Number;
			}
			if (number > 0u)
			{
				// Strictly less than Count, so the last group cannot advance: with four groups,
				// selections 1 to 3 qualify and 4 does not.
				return number < _hangingProtocol.PresentationGroupsSequence.Count();
			}
			return false;
		}

		protected override void OnExecute(object state)
		{
			uint selectedPresentationGroupNumber = _hangingProtocol.SelectedPresentationGroup.Number;
			// Single expects exactly one group numbered one above the selection, which holds when
			// numbers run contiguously from 1.
			_hangingProtocol.PresentationGroupsSequence.Single((DisplaySetPresentationGroupDefinitionViewModel o) => o.Number == selectedPresentationGroupNumber + 1).IsSelected = true;
		}
	}
}
