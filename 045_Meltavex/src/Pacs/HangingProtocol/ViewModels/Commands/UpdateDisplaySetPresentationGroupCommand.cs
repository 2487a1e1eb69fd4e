/*
 * Copies a presentation group passed as the command parameter into the group fixed at
 * construction, replacing its number and display sets, then runs an optional callback.
 */
using System;

using Meltavex.Common.ComponentModel;
using Meltavex.Common.DicomData;

namespace Meltavex.Pacs.HangingProtocol.ViewModels.Commands
{
    /// <summary>
    /// UpdateDisplaySetPresentationGroupCommand class.
    /// </summary>
    internal sealed class UpdateDisplaySetPresentationGroupCommand : Command
    {
        private DisplaySetPresentationGroupDefinition _presentationGroup;
        private Action _callback;

        public UpdateDisplaySetPresentationGroupCommand(DisplaySetPresentationGroupDefinition presentationGroup,
                                                        Action callback)
        {
            if (presentationGroup == null)
            {
                throw new ArgumentNullException("presentationGroup");
            }
            _presentationGroup = presentationGroup;
            _callback = callback;
        }

        protected override Boolean OnCanExecute(Object state)
        {
            DisplaySetPresentationGroupDefinition pg = state as DisplaySetPresentationGroupDefinition;
            // Requires a DisplaySetPresentationGroupDefinition other than the target. With the
            // target itself, the Clear below would empty the sequence it then copies from.
            return (pg != null && pg != _presentationGroup);
        }

        protected override void OnExecute(Object state)
        {
            // Relies on the same state having passed OnCanExecute, so pg is taken to be non-null
            // here.
            DisplaySetPresentationGroupDefinition pg = state as DisplaySetPresentationGroupDefinition;
            _presentationGroup.Number = pg.Number;
            // Display sets are replaced, not merged: any that exist only in the target are
            // dropped, and the source order is kept.
            _presentationGroup.DisplaySetsSequence.Clear();
            foreach (DisplaySetDefinition ds in pg.DisplaySetsSequence)
            {
                _presentationGroup.DisplaySetsSequence.Add(ds);
            }
            if (_callback != null)
            {
                _callback();
            }
        }
    }
}
