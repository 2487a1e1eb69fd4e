/*
 * Carries one message string to handlers of the installer's progress notification event.
 */
using System;

namespace Meltavex.Common.Data {
    public class ProgressionEventArgs : EventArgs {
        public readonly string Message;
        public ProgressionEventArgs(string message) {
            this.Message = message;
        }
    }
}
