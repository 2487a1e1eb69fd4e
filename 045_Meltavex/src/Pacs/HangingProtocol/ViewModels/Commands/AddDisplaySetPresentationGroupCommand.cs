/*
 * Appends a caller-supplied presentation group to the hanging protocol model's group list and
 * numbers it one past the current count. It then hands the group to an optional callback.
 * Execution is allowed only when the command parameter is a DisplaySetPresentationGroupDefinition
 * and the current user holds either EditHardCopiesAndHanging or NovaPacsPermission.NHFADD.
 */
using System;
using Meltavex.Common.ComponentModel;
using Meltavex.Pacs.HangingProtocol.Resources;
using Meltavex.Pacs.PacsViewer;
using Meltavex.PACS.Services;
using Meltavex.Security;

namespace Meltavex.Pacs.HangingProtocol.ViewModels.Commands
{
	internal sealed class AddDisplaySetPresentationGroupCommand : Command
	{
		private HangingProtocolDefinitionViewModel _hangingProtocol;

		private Action<DisplaySetPresentationGroupDefinition> _callback;

		public AddDisplaySetPresentationGroupCommand(HangingProtocolDefinitionViewModel hangingProtocol, Action<DisplaySetPresentationGroupDefinition> callback)
		{
			if (hangingProtocol == null)
			{
				throw new ArgumentNullException("hangingProtocol");
			}
			_hangingProtocol = hangingProtocol;
			_callback = callback;
		}

		protected override bool OnCanExecute(object state)
		{
			return state as DisplaySetPresentationGroupDefinition != null && (App.Instance.IsAuthorized<Permission>(Permission.EditHardCopiesAndHanging) || App.Instance.IsAuthorized<NovaPacsPermission>(NovaPacsPermission.NHFADD));
		}

		protected override void OnExecute(object state)
		{
			DisplaySetPresentationGroupDefinition displaySetPresentationGroupDefinition = state as DisplaySetPresentationGroupDefinition;
			// Number is set before the Add so it matches the one-based position the group is about
			// to take: with three groups already present, the new one gets 4.
			displaySetPresentationGroupDefinition.Number = (uint)(_hangingProtocol.Model.PresentationGroupsSequence.Count + 1);
			_hangingProtocol.Model.PresentationGroupsSequence.Add(displaySetPresentationGroupDefinition);
			if (_callback != null)
			{
				_callback(displaySetPresentationGroupDefinition);
			}
		}
	}
}
