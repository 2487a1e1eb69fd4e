/*
 * Moves a presentation group from one number to another and shifts the groups in between by one,
 * so numbering stays contiguous. The parameter is a
 * RepositionDisplaySetPresentationGroupCommandParams holding source and target group numbers. A
 * change of SelectedPresentationGroup reported through PropertyChanged re-queries availability,
 * and Dispose detaches that handler.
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
	internal sealed class RepositionDisplaySetPresentationGroupCommand : Command
	{
		private HangingProtocolDefinitionViewModel _hangingProtocol;

		public RepositionDisplaySetPresentationGroupCommand(HangingProtocolDefinitionViewModel hangingProtocol)
		{
			if (hangingProtocol == null)
			{
				throw new ArgumentNullException("hangingProtocol");
			}
			_hangingProtocol = hangingProtocol;
			((Model)_hangingProtocol).PropertyChanged += OnHangingProtocolPropertyChanged;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && _hangingProtocol != null)
			{
				((Model)_hangingProtocol).PropertyChanged -= OnHangingProtocolPropertyChanged;
				_hangingProtocol = null;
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
			RepositionDisplaySetPresentationGroupCommandParams repositionDisplaySetPresentationGroupCommandParams = state as RepositionDisplaySetPresentationGroupCommandParams;
			bool isValid = false;
			if (repositionDisplaySetPresentationGroupCommandParams != null)
			{
				// Indices are one-based group numbers, not list positions, so 0 is rejected and
				// Count itself is allowed; equal source and target are also refused.
				isValid = (repositionDisplaySetPresentationGroupCommandParams.SourceIndex != repositionDisplaySetPresentationGroupCommandParams.TargetIndex && repositionDisplaySetPresentationGroupCommandParams.SourceIndex > 0 && repositionDisplaySetPresentationGroupCommandParams.SourceIndex <= _hangingProtocol.PresentationGroupsSequence.Count() && repositionDisplaySetPresentationGroupCommandParams.TargetIndex > 0 && repositionDisplaySetPresentationGroupCommandParams.TargetIndex <= _hangingProtocol.PresentationGroupsSequence.Count() && _hangingProtocol.SelectedPresentationGroup != null);
			}
			// The single & evaluates both operands, and the result is true only when a permission
			// is held and the parameters passed validation.
			return (App.Instance.IsAuthorized<Permission>(Permission.EditHardCopiesAndHanging) || App.Instance.IsAuthorized<NovaPacsPermission>(NovaPacsPermission.NHFADD)) & isValid;
		}

		protected override void OnExecute(object state)
		{
			RepositionDisplaySetPresentationGroupCommandParams cmdParams = state as RepositionDisplaySetPresentationGroupCommandParams;
			// Single expects exactly one group per number, so group numbers must be unique.
			DisplaySetPresentationGroupDefinitionViewModel source = _hangingProtocol.PresentationGroupsSequence.Single((DisplaySetPresentationGroupDefinitionViewModel o) => o.Number == cmdParams.SourceIndex);
			DisplaySetPresentationGroupDefinitionViewModel target = _hangingProtocol.PresentationGroupsSequence.Single((DisplaySetPresentationGroupDefinitionViewModel o) => o.Number == cmdParams.TargetIndex);
			uint min = Math.Min(cmdParams.SourceIndex, cmdParams.TargetIndex);
			uint max = Math.Max(cmdParams.SourceIndex, cmdParams.TargetIndex);
			uint nextNumber = min;
			bool isFirst = true;
			// The orderby sorts all matching groups before the first one is yielded, so changing
			// Number inside the loop does not reorder or refilter the running enumeration.
			foreach (DisplaySetPresentationGroupDefinitionViewModel item in from o in _hangingProtocol.PresentationGroupsSequence
			where o.Number >= min && !(o.Number > max)
			orderby o.Number
			select o)
			{
				if (isFirst)
				{
					isFirst = false;
					// The target sits lowest only when moving to a smaller number, so the others
					// start one higher: source 4 to target 2 renumbers 2 to 3, 3 to 4 and 4 to 2.
					if (target == item)
					{
						nextNumber++;
					}
				}
				// Moving to a larger number, say source 2 to target 4, leaves nextNumber at 2, so
				// 3 becomes 2, 4 becomes 3 and the source takes 4.
				if (source == item)
				{
					source.Number = cmdParams.TargetIndex;
				}
				else
				{
					item.Number = nextNumber++;
				}
			}
		}
	}
}
