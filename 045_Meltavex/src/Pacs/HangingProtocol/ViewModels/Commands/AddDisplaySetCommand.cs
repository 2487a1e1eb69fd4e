/*
 * Adds the display set passed as command state to the end of the presentation group's sequence,
 * sets its Number to the sequence's new count, then passes it to the callback if one was given.
 */
using System;
using Meltavex.Common.ComponentModel;

namespace Meltavex.Pacs.HangingProtocol.ViewModels.Commands
{
	/// <summary>
	/// Appends a caller-supplied display set to a presentation group, numbering it by position.
	/// </summary>
	internal sealed class AddDisplaySetCommand : Command
	{
		private DisplaySetPresentationGroupDefinition _presentationGroup;

		private Action<DisplaySetDefinition> _callback;

		public AddDisplaySetCommand(DisplaySetPresentationGroupDefinition presentationGroup, Action<DisplaySetDefinition> callback)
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
			// A null or other-typed state returns false.
			return state is DisplaySetDefinition;
		}

		protected override void OnExecute(object state)
		{
			DisplaySetDefinition displaySet = state as DisplaySetDefinition;
			_presentationGroup.DisplaySetsSequence.Add(displaySet);
			// Set after Add, so a set added to a group holding two gets Number 3.
			displaySet.Number = (uint)_presentationGroup.DisplaySetsSequence.Count;
			// The callback is optional and may be null.
			if (_callback != null)
			{
				_callback(displaySet);
			}
		}
	}
}
