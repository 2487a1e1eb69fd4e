/*
 * Event arguments holding one message string, stored unchanged (even null) at construction.
 */
using System;

namespace Meltavex.Common.Data
{
    public class ProgressionEventArgs2 : EventArgs
    {
        public readonly string Message;

        public ProgressionEventArgs2(string message)
        {
            Message = message;
        }
    }
}
