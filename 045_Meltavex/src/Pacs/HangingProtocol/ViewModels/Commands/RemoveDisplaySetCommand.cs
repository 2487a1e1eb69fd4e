/*
 * Removes the display set given as the parameter from a presentation group's model and closes the
 * numbering gap among the view model's display sets. It then reports the removed set to an
 * optional callback.
 */
using System;
using System.Linq;
using Meltavex.Common.ComponentModel;
using Meltavex.Pacs.HangingProtocol.Resources;

namespace Meltavex.Pacs.HangingProtocol.ViewModels.Commands
{
	internal sealed class RemoveDisplaySetCommand : Command
	{
		private DisplaySetPresentationGroupDefinitionViewModel _presentationGroup;

		private Action<DisplaySetDefinition> _callback;

		public RemoveDisplaySetCommand(DisplaySetPresentationGroupDefinitionViewModel presentationGroup, Action<DisplaySetDefinition> callback)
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
			return state is DisplaySetDefinition;
		}

		protected override void OnExecute(object state)
		{
			DisplaySetDefinition ds = state as DisplaySetDefinition;
			_presentationGroup.Model.DisplaySetsSequence.Remove(ds);
			// Renumbering starts at the removed set's number: removing 2 from sets 1 to 4 turns 3
			// into 2 and 4 into 3. The query is unordered, so this assumes the sets enumerate in
			// ascending number order.
			uint number = ds.Number;
			foreach (DisplaySetDefinitionViewModel item in from o in _presentationGroup.DisplaySetsSequence
			where o.Number > ds.Number
			select o)
			{
				item.Number = number++;
			}
			if (_callback != null)
			{
				_callback(ds);
			}
		}
	}
}
