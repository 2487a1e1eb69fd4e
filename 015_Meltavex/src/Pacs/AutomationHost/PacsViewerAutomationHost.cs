using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using AutomationHostMessage.Mediator;
using Meltavex.PacsViewerHost.Mediator;

namespace Meltavex.Pacs.AutomationHost
{
    /// <summary>
    /// The viewer's automation host: serves the <see cref="AutomationProvider"/> to outside test
    /// programs at the viewer's address (<see cref="HostAddresses.PacsViewer"/> unless the start
    /// names another), and writes the debug messages the viewer sends through the
    /// <see cref="AutomationHostMediator"/> to the automation's log file.
    /// </summary>
    public class PacsViewerAutomationHost : AutomationHost
    {
        /// <summary>
        /// The log file named by the last TurnOnLogging message; null until then.
        /// </summary>
        private string _logFile;

        public PacsViewerAutomationHost(string address)
        {
            InterfacesMap.Add(typeof(IAutomationProvider), typeof(AutomationProvider));
            InitializeHost("PacsViewer", address);

            AutomationHostMediator.Instance.Register(AutomationHostMessages.TurnOnLogging, OnTurnOnLogging);
            AutomationHostMediator.Instance.Register(AutomationHostMessages.DebugMessage, message => WriteMessages(new[] { (string)message }));
            AutomationHostMediator.Instance.Register(AutomationHostMessages.DebugMessages, messages => WriteMessages((IEnumerable<string>)messages));
        }

        private void OnTurnOnLogging(object obj)
        {
            var logging = (LoggingMessage)obj;
            if (logging.DeletePreviousFile && File.Exists(logging.LoggingFile))
            {
                File.Delete(logging.LoggingFile);
            }
            _logFile = logging.LoggingFile;
        }

        private void WriteMessages(IEnumerable<string> messages)
        {
            foreach (string message in messages)
            {
                Trace.WriteLine(message);
                if (_logFile != null)
                {
                    File.AppendAllText(_logFile, message + System.Environment.NewLine);
                }
            }
        }
    }
}
