/*
 * Event data for an action-button click, holding a document object and a command string that are
 * set once and then only read.
 */
using System;

namespace Meltavex.Libraries.DicomControls
{
    public class ActionButtonClickEventArgs : EventArgs
    {
        private object _document;
        /// <summary>
        /// The constructor always overwrites this, so a null argument gives null, not "None".
        /// </summary>
        private string _actionCommand = "None";

        public ActionButtonClickEventArgs(object document, string actionCommand)
        {
            _document = document;
            _actionCommand = actionCommand;
        }

        public object Document { get { return _document; } }

        public string ActionCommand { get { return _actionCommand; } }
    }
}
