using System;

namespace Meltavex.PACS.Graphics.Drawing.Modules.Highlighting
{
    /// <summary>
    /// Event args for highlighting events.
    /// </summary>
    public class HighlightOperationArgs : EventArgs
    {
        /// <summary>
        /// Set once in the constructor and read-only afterwards.
        /// </summary>
        HighlightOperation _operation;

        /// <summary>
        /// Constructs the HighlightOperationArgs object.
        /// </summary>
        /// <param name="operation">HighlightOperation this arg object refers to.</param>
        public HighlightOperationArgs(HighlightOperation operation)
        {
            _operation = operation;
        }

        /// <summary>
        /// Returns the HighlightOperation held by these args.
        /// </summary>
        public HighlightOperation Operation { get { return _operation; } }
    }
}
