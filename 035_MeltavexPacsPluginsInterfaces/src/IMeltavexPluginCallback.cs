using System;

namespace Meltavex.Pacs.Plugins.Interfaces
{
    public interface IMeltavexPluginCallback
    {
        /// <summary>
        ///     Log an event in PACS
        /// </summary>
        /// <param name="type">
        ///     type of message, which can be verbose, notify, warning, error or critical.  Verbose will only
        ///     be enabled on logs if debugging is enabled.  Critical errors result in a PACS shutdown event.
        /// </param>
        /// <param name="message">descriptive message for the event</param>
        /// <param name="exception">[optional] exception object</param>
        void LogEventInPacs(PacsLoggingTypes type, string message, Exception exception = null);
    }
}
