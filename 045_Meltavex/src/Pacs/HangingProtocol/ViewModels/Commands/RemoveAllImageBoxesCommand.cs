/*
 * Empties a display set's image box list and then invokes the optional callback, with execution
 * allowed regardless of the parameter.
 */
using System;
using Meltavex.Common.ComponentModel;
using Meltavex.Pacs.HangingProtocol.Resources;

namespace Meltavex.Pacs.HangingProtocol.ViewModels.Commands
{
	internal sealed class RemoveAllImageBoxesCommand : Command
	{
		private DisplaySetDefinition _displaySet;

		private Action _callback;

		public RemoveAllImageBoxesCommand(DisplaySetDefinition displaySet, Action callback)
		{
			if (displaySet == null)
			{
				throw new ArgumentNullException("displaySet");
			}
			_displaySet = displaySet;
			_callback = callback;
		}

		protected override bool OnCanExecute(object state)
		{
			return true;
		}

		protected override void OnExecute(object state)
		{
			// The callback runs after Clear, so anything it reads from ImageBoxesSequence is
			// already empty.
			_displaySet.ImageBoxesSequence.Clear();
			if (_callback != null)
			{
				_callback();
			}
		}
	}
}
