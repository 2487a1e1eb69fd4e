/*
 * Removes the currently selected presentation group from the hanging protocol model and notifies
 * an optional callback with the removed group. It then renumbers the remaining view model groups
 * so numbers stay contiguous. Availability tracks SelectedPresentationGroup through the view
 * model's PropertyChanged event and also requires EditHardCopiesAndHanging or NHFADD.
 */
using System;
using System.ComponentModel;
using System.Linq;
using Meltavex.Common.ComponentModel;
using Meltavex.Pacs.HangingProtocol.Resources;
using Meltavex.Pacs.PacsViewer;
using Meltavex.PACS.Services;
using Meltavex.Security;

namespace Meltavex.Pacs.HangingProtocol.ViewModels.Commands
{
	internal sealed class RemoveDisplaySetPresentationGroupCommand : Command
	{
		private HangingProtocolDefinitionViewModel _hangingProtocol;

		private Action<DisplaySetPresentationGroupDefinition> _callback;

		public RemoveDisplaySetPresentationGroupCommand(HangingProtocolDefinitionViewModel hangingProtocol, Action<DisplaySetPresentationGroupDefinition> callback)
		{
			if (hangingProtocol == null)
			{
				throw new ArgumentNullException("hangingProtocol");
			}
			_hangingProtocol = hangingProtocol;
			((Model)_hangingProtocol).PropertyChanged += OnHangingProtocolPropertyChanged;
			_callback = callback;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (_hangingProtocol != null)
				{
					((Model)_hangingProtocol).PropertyChanged -= OnHangingProtocolPropertyChanged;
					_hangingProtocol = null;
				}
				_callback = null;
			}
			base.Dispose(disposing);
		}

		private void OnHangingProtocolPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			string propertyName = e.PropertyName;
			if (propertyName == "SelectedPresentationGroup")
			{
				RaiseCanExecuteChanged();
			}
		}

		protected override bool OnCanExecute(object state)
		{
			// The selection check comes first, so with nothing selected the permission lookups are
			// skipped by short-circuit evaluation.
			if (_hangingProtocol.SelectedPresentationGroup != null && (App.Instance.IsAuthorized<Permission>(Permission.EditHardCopiesAndHanging) || App.Instance.IsAuthorized<NovaPacsPermission>(NovaPacsPermission.NHFADD)))
			{
				return true;
			}
			return false;
		}

		protected override void OnExecute(object state)
		{
			DisplaySetPresentationGroupDefinition presentationGroup = _hangingProtocol.SelectedPresentationGroup.Model;
			_hangingProtocol.Model.PresentationGroupsSequence.Remove(presentationGroup);
			if (_callback != null)
			{
				// The callback runs before renumbering, so it observes the remaining groups with
				// their old numbers.
				_callback(presentationGroup);
			}
			// The removed group's own Number seeds the renumbering of the groups above it, in
			// ascending order: removing 2 from groups 1 to 4 makes 3 become 2 and 4 become 3.
			uint number = presentationGroup.Number;
			foreach (DisplaySetPresentationGroupDefinitionViewModel item in from o in _hangingProtocol.PresentationGroupsSequence
			where o.Number > presentationGroup.Number
			orderby o.Number
			select o)
			{
				item.Number = number++;
			}
		}
	}
}
