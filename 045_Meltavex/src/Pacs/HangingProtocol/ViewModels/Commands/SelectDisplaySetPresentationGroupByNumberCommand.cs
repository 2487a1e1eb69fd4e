/*
 * Selects the presentation group whose number equals the command parameter by setting its
 * IsSelected flag. Availability is re-evaluated whenever the view model's group collection
 * changes, since adding or removing groups moves the upper bound of valid numbers.
 */
using System;
using System.Collections.Specialized;
using System.Linq;
using Meltavex.Common.ComponentModel;
using Meltavex.Pacs.HangingProtocol.Resources;

namespace Meltavex.Pacs.HangingProtocol.ViewModels.Commands
{
	internal sealed class SelectDisplaySetPresentationGroupByNumberCommand : Command
	{
		private HangingProtocolDefinitionViewModel _hangingProtocol;

		public SelectDisplaySetPresentationGroupByNumberCommand(HangingProtocolDefinitionViewModel hangingProtocol)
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
			// The parameter is unboxed directly as uint, so it must be a boxed uint; null or
			// another numeric type throws instead of returning false.
			uint number = (uint)state;
			if (number > 0u)
			{
				// Valid numbers run from 1 to Count inclusive: with three groups, 3 is accepted
				// while 0 and 4 are rejected.
				return !(number > _hangingProtocol.PresentationGroupsSequence.Count());
			}
			return false;
		}

		protected override void OnExecute(object state)
		{
			uint number = (uint)state;
			_hangingProtocol.PresentationGroupsSequence.Single((DisplaySetPresentationGroupDefinitionViewModel o) => o.Number == number).IsSelected = true;
		}
	}
}
