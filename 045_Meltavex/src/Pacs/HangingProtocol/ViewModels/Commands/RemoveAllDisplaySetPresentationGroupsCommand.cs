/*
 * Clears every presentation group from the hanging protocol model and then runs a required
 * callback. The command watches the view model's PresentationGroupsSequence for collection
 * changes. Whenever groups are added or removed, it re-evaluates availability, which depends on
 * the model list holding at least one group.
 */
using System;
using System.Collections.Specialized;
using Meltavex.Common.ComponentModel;
using Meltavex.Pacs.HangingProtocol.Resources;

namespace Meltavex.Pacs.HangingProtocol.ViewModels.Commands
{
	internal sealed class RemoveAllDisplaySetPresentationGroupsCommand : Command
	{
		private HangingProtocolDefinitionViewModel _hangingProtocol;

		private Action _callback;

		public RemoveAllDisplaySetPresentationGroupsCommand(HangingProtocolDefinitionViewModel hangingProtocol, Action callback)
		{
			if (hangingProtocol == null)
			{
				throw new ArgumentNullException("hangingProtocol");
			}
			// Unlike the sibling commands, the callback is mandatory here, and OnExecute invokes
			// it without a null check.
			if (callback == null)
			{
				throw new ArgumentNullException("callback");
			}
			_hangingProtocol = hangingProtocol;
			((INotifyCollectionChanged)_hangingProtocol.PresentationGroupsSequence).CollectionChanged += OnHangingProtocolDisplaySetPresentationGroupsCollectionChanged;
			_callback = callback;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (_hangingProtocol != null)
				{
					((INotifyCollectionChanged)_hangingProtocol.PresentationGroupsSequence).CollectionChanged -= OnHangingProtocolDisplaySetPresentationGroupsCollectionChanged;
					_hangingProtocol = null;
				}
				_callback = null;
			}
			base.Dispose(disposing);
		}

		private void OnHangingProtocolDisplaySetPresentationGroupsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			RaiseCanExecuteChanged();
		}

		protected override bool OnCanExecute(object state)
		{
			// An empty group list disables the command; a single remaining group is enough to
			// enable it.
			return _hangingProtocol.Model.PresentationGroupsSequence.Count > 0;
		}

		protected override void OnExecute(object state)
		{
			_hangingProtocol.Model.PresentationGroupsSequence.Clear();
			_callback();
		}
	}
}
