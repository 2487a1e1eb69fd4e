/*
 * Lets a plugin write to the application's default log by mapping each PacsLoggingTypes value onto
 * the matching Logging.Default call.
 */
using System;
using Meltavex.Instrumentation;
using Meltavex.Pacs.Plugins.Interfaces;

namespace Meltavex.Applications.PacsViewer.ThirdPartyIntegration.Callbacks
{
    [Serializable]
    public class MeltavexPluginCallback : PluginRefObject, IMeltavexPluginCallback
    {
        IMeltavexPlugin _pluginContext;
        
        public MeltavexPluginCallback(IMeltavexPlugin pluginContext)
        {
            _pluginContext = pluginContext;
        }
        
        public void LogEventInPacs(PacsLoggingTypes type, string message, Exception exception = null)
        {
            // Notify takes no exception, so any exception passed with it is dropped; Critical and
            // unrecognized values both go to Error, told apart by the Critical or Stability
            // severity.
            switch (type)
            {
                case PacsLoggingTypes.Verbose:
                    Logging.Default.Verbose(message, exception);
                    break;
                case PacsLoggingTypes.Notify:
                    Logging.Default.Notify(message);
                    break;
                case PacsLoggingTypes.Warning:
                    Logging.Default.Warning(message, exception);
                    break;
                case PacsLoggingTypes.Error:
                    Logging.Default.Error(message, exception);
                    break;
                case PacsLoggingTypes.Critical:
                    Logging.Default.Error(message, ErrorSeverity.Critical, exception);
                    break;
                default:
                    Logging.Default.Error(message, ErrorSeverity.Stability, exception);
                    break;
            }
        }
    }
}
