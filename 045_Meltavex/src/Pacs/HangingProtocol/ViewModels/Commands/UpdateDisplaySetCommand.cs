/*
 * Copies a display set passed as the command parameter into the display set fixed at construction,
 * replacing its numbers and image boxes, then runs an optional callback.
 */
using System;

using Meltavex.Common.ComponentModel;
using Meltavex.Common.DicomData;

namespace Meltavex.Pacs.HangingProtocol.ViewModels.Commands
{
    /// <summary>
    /// UpdateDisplaySetCommand class.
    /// </summary>
    internal sealed class UpdateDisplaySetCommand : Command
    {
        private DisplaySetDefinition _displaySet;
        private Action _callback;

        public UpdateDisplaySetCommand(DisplaySetDefinition displaySet,
                                       Action callback)
        {
            if (displaySet == null)
            {
                throw new ArgumentNullException("displaySet");
            }
            _displaySet = displaySet;
            _callback = callback;
        }

        protected override Boolean OnCanExecute(Object state)
        {
            DisplaySetDefinition ds = state as DisplaySetDefinition;
            // The command is executable only for a DisplaySetDefinition that is not the target
            // itself, compared with !=. Copying a set onto itself would clear its boxes before
            // reading them.
            return (ds != null && ds != _displaySet);
        }

        protected override void OnExecute(Object state)
        {
            // Relies on the same state having passed OnCanExecute, so ds is taken to be non-null
            // here.
            DisplaySetDefinition ds = state as DisplaySetDefinition;
            _displaySet.Number = ds.Number;
            _displaySet.ImageSetNumber = ds.ImageSetNumber;
            // The target's image boxes are replaced, not merged: the list is cleared and then
            // filled in the source's order.
            _displaySet.ImageBoxesSequence.Clear();
            foreach (ImageBoxDefinition ib in ds.ImageBoxesSequence)
            {
                _displaySet.ImageBoxesSequence.Add(ib);
            }
            if (_callback != null)
            {
                _callback();
            }
        }
    }
}
