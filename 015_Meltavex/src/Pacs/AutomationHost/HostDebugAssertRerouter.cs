using System.Collections.Generic;
using System.Diagnostics;
    
namespace Meltavex.Pacs.AutomationHost
{
    /// <summary>
    /// This class is just to make the trace.write() message and also the Debug.Assert()
    /// message not to block on a message queue in exe.
    /// </summary>
    public class HostDebugAssertRerouter
    {
        public static DebugRerouteTraceListener Listener;

        /// <summary>
        /// clear all the listeners tell it to write the messages
        /// in the DebugRerouteTraceListener.
        /// </summary>
        public static void RerouteDebugMessages()
        {
            Debug.Listeners.Clear();
            Listener = new DebugRerouteTraceListener();
            Debug.Listeners.Add(Listener);
        }

        /// <summary>
        /// A trace listener so that only the Debug.Assert... message are shown.
        /// </summary>
        public class DebugRerouteTraceListener : DefaultTraceListener
        {
            List<string> debugMessages;

            public DebugRerouteTraceListener()
            {
                debugMessages = new List<string>();
            }

            public List<string> GetMessages()
            {
                return debugMessages;
            }

            public void ResetMessages()
            {
                debugMessages.Clear();
            }

            /// <summary>
            /// Over ride the fail so that it adds the message to the List.
            /// </summary>
            /// <param name="message"></param>
            public override void Fail(string message)
            {
                debugMessages.Add(message);
            }
        }
    }
}
