/*
 * Empties a presentation group's display set list and then invokes an optional callback; it is
 * always executable, whatever the parameter, with no permission check.
 */
using System;
using Meltavex.Common.ComponentModel;
using Meltavex.Pacs.HangingProtocol.Resources;

namespace Meltavex.Pacs.HangingProtocol.ViewModels.Commands
{
	internal sealed class RemoveAllDisplaySetsCommand : Command
	{
		private DisplaySetPresentationGroupDefinition _presentationGroup;

		private Action _callback;

		public RemoveAllDisplaySetsCommand(DisplaySetPresentationGroupDefinition presentationGroup, Action callback)
		{
			if (presentationGroup == null)
			{
				throw new ArgumentNullException("presentationGroup");
			}
			_presentationGroup = presentationGroup;
			_callback = callback;
		}

		protected override bool OnCanExecute(object state)
		{
			return true;
		}

		protected override void OnExecute(object state)
		{
			// Clearing happens before the callback, so the callback sees the emptied list.
			_presentationGroup.DisplaySetsSequence.Clear();
			if (_callback != null)
			{
				_callback();
			}
		}
	}
}
