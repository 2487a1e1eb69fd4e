/*
 * Appends the image box passed as the command parameter to a display set's image box list, gives
 * it a one-based number and then passes it to an optional callback.
 */
using System;
using Meltavex.Common.ComponentModel;
using Meltavex.Pacs.HangingProtocol.Resources;

namespace Meltavex.Pacs.HangingProtocol.ViewModels.Commands
{
	internal sealed class AddImageBoxCommand : Command
	{
		private DisplaySetDefinition _displaySet;

		private Action<ImageBoxDefinition> _callback;

		public AddImageBoxCommand(DisplaySetDefinition displaySet, Action<ImageBoxDefinition> callback)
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
			return state is ImageBoxDefinition;
		}

		protected override void OnExecute(object state)
		{
			ImageBoxDefinition imageBoxDefinition = state as ImageBoxDefinition;
			_displaySet.ImageBoxesSequence.Add(imageBoxDefinition);
			// Numbering runs after the Add, so the count already includes the new box: adding to
			// two existing boxes yields number 3.
			imageBoxDefinition.Number = (uint)_displaySet.ImageBoxesSequence.Count;
			if (_callback != null)
			{
				_callback(imageBoxDefinition);
			}
		}
	}
}
