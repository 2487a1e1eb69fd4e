/*
 * Command bound to a hanging protocol view model that is available only when the current user
 * holds EditHardCopiesAndHanging or NovaPacsPermission.NHFADD. The command parameter plays no part
 * in either the availability check or execution.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Meltavex.Common.ComponentModel;
using Meltavex.Pacs.HangingProtocol.Resources;
using Meltavex.Pacs.PacsViewer;
using Meltavex.PACS.Services;
using Meltavex.Security;

namespace Meltavex.Pacs.HangingProtocol.ViewModels.Commands
{
	internal sealed class CreateDisplaySetPresentationGroupCommand : Command
	{
		private HangingProtocolDefinitionViewModel _hangingProtocol;

		private Action<DisplaySetPresentationGroupDefinition> _callback;

		public CreateDisplaySetPresentationGroupCommand(HangingProtocolDefinitionViewModel hangingProtocol, Action<DisplaySetPresentationGroupDefinition> callback)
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
			// Unlike the Add command, no parameter type check is made, so this is enabled for any
			// state, including null, whenever either permission is held.
			return App.Instance.IsAuthorized<Permission>(Permission.EditHardCopiesAndHanging) || App.Instance.IsAuthorized<NovaPacsPermission>(NovaPacsPermission.NHFADD);
		}

		protected override void OnExecute(object state)
		{
			IEnumerable<string> modalities = from o in _hangingProtocol.Model.DefinitionSequence
			select o.Modality;
			if (modalities.Count() > 0)
			{
				modalities.ElementAt(0);
			}
		}
	}
}
