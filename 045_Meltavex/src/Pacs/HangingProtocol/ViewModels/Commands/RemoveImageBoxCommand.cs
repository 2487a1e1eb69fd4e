/*
 * Removes the image box passed as the parameter from a display set's model and renumbers the view
 * model boxes that followed it. It then reports the removed box to an optional callback.
 */
using System;
using System.Linq;
using Meltavex.Common.ComponentModel;
using Meltavex.Pacs.HangingProtocol.Resources;

namespace Meltavex.Pacs.HangingProtocol.ViewModels.Commands
{
	internal sealed class RemoveImageBoxCommand : Command
	{
		private DisplaySetDefinitionViewModel _displaySet;

		private Action<ImageBoxDefinition> _callback;

		public RemoveImageBoxCommand(DisplaySetDefinitionViewModel displaySet, Action<ImageBoxDefinition> callback)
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
			ImageBoxDefinition ib = state as ImageBoxDefinition;
			_displaySet.Model.ImageBoxesSequence.Remove(ib);
			// Numbering resumes at the removed box's number: dropping box 1 of 3 turns 2 into 1
			// and 3 into 2, assuming the view model lists boxes in number order.
			uint number = ib.Number;
			foreach (ImageBoxDefinitionViewModel item in from o in _displaySet.ImageBoxesSequence
			where o.Number > ib.Number
			select o)
			{
				item.Number = number++;
			}
			if (_callback != null)
			{
				_callback(ib);
			}
		}
	}
}
