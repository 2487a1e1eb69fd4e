/*
 * Builds the text of each log entry and hands it to a BasicInstrumentationManager, which writes it
 * to the trace. Every Verbose, Notify, Warning and Error overload funnels into the private Write
 * with its trace event type and a default severity. Audit and Statistic build their own text and
 * go straight to the manager. Write appends the severity (for warnings and errors only), then the
 * details, the context fields, and the exception with its report. The static Default instance and
 * LogExceptionReport serve code that holds no log object of its own.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;

namespace Meltavex.Instrumentation
{
    /// <summary>
    /// The program's log. Entries (verbose, notification, warning, error, audit, statistic) are
    /// written through the instrumentation manager, with their severity, details, exception and
    /// context. Default logs for this machine; a data source keeps its own object for its server.
    /// </summary>
    public partial class Logging : IDisposable
    {
        /// <summary>
        /// Shared by every caller of Default and of LogExceptionReport; its manager writes this
        /// machine's name as the source of each entry.
        /// </summary>
        private static readonly Logging _default = new Logging(new BasicInstrumentationManager());

        private readonly BasicInstrumentationManager _manager;

        public Logging(BasicInstrumentationManager manager)
        {
            // A log without a manager could write nothing, so construction fails here rather than
            // at the first entry.
            if (manager == null)
            {
                throw new ArgumentNullException("manager");
            }
            _manager = manager;
        }

        /// <summary>
        /// The log of this machine.
        /// </summary>
        public static Logging Default
        {
            get { return _default; }
        }

        #region Verbose

        /// <summary>
        /// Logs a detail useful when following the program.
        /// </summary>
        public void Verbose(string message)
        {
            // Verbose entries default to Information severity; because Write prints severity only
            // for Warning and Error event types, the severity given to any Verbose overload never
            // shows in the text.
            Write(TraceEventType.Verbose, ErrorSeverity.Information, message, null, null, null);
        }

        public void Verbose(string message, Exception exception)
        {
            Write(TraceEventType.Verbose, ErrorSeverity.Information, message, null, exception, null);
        }

        public void Verbose(string message, object details)
        {
            Write(TraceEventType.Verbose, ErrorSeverity.Information, message, details, null, null);
        }

        public void Verbose(string message, Exception exception, Context context)
        {
            Write(TraceEventType.Verbose, ErrorSeverity.Information, message, null, exception, context);
        }

        public void Verbose(string message, object details, Context context)
        {
            Write(TraceEventType.Verbose, ErrorSeverity.Information, message, details, null, context);
        }

        public void Verbose(string message, ErrorSeverity severity)
        {
            Write(TraceEventType.Verbose, severity, message, null, null, null);
        }

        public void Verbose(string message, ErrorSeverity severity, Exception exception)
        {
            Write(TraceEventType.Verbose, severity, message, null, exception, null);
        }

        public void Verbose(string message, ErrorSeverity severity, Exception exception, Context context)
        {
            Write(TraceEventType.Verbose, severity, message, null, exception, context);
        }

        /// <summary>
        /// Same as the overload above with exception and severity swapped, so callers may pass them
        /// in either order.
        /// </summary>
        public void Verbose(string message, Exception exception, ErrorSeverity severity, Context context)
        {
            Write(TraceEventType.Verbose, severity, message, null, exception, context);
        }

        #endregion

        #region Notify

        /// <summary>
        /// Logs a notable event.
        /// </summary>
        public void Notify(string message)
        {
            // Like Verbose entries, Notify entries print no severity; they differ only in the
            // Information event type handed to the trace.
            Write(TraceEventType.Information, ErrorSeverity.Information, message, null, null, null);
        }

        public void Notify(string message, Exception exception)
        {
            Write(TraceEventType.Information, ErrorSeverity.Information, message, null, exception, null);
        }

        public void Notify(string message, object details)
        {
            Write(TraceEventType.Information, ErrorSeverity.Information, message, details, null, null);
        }

        public void Notify(string message, Exception exception, Context context)
        {
            Write(TraceEventType.Information, ErrorSeverity.Information, message, null, exception, context);
        }

        public void Notify(string message, object details, Context context)
        {
            Write(TraceEventType.Information, ErrorSeverity.Information, message, details, null, context);
        }

        public void Notify(string message, ErrorSeverity severity)
        {
            Write(TraceEventType.Information, severity, message, null, null, null);
        }

        public void Notify(string message, ErrorSeverity severity, Exception exception)
        {
            Write(TraceEventType.Information, severity, message, null, exception, null);
        }

        public void Notify(string message, ErrorSeverity severity, Exception exception, Context context)
        {
            Write(TraceEventType.Information, severity, message, null, exception, context);
        }

        public void Notify(string message, Exception exception, ErrorSeverity severity, Context context)
        {
            Write(TraceEventType.Information, severity, message, null, exception, context);
        }

        #endregion

        #region Warning

        /// <summary>
        /// Logs a problem the program works around.
        /// </summary>
        public void Warning(string message)
        {
            // Warning overloads without a severity use ErrorSeverity.Warning, which Write prints
            // as " (severity: Warning)" after the message.
            Write(TraceEventType.Warning, ErrorSeverity.Warning, message, null, null, null);
        }

        public void Warning(string message, Exception exception)
        {
            Write(TraceEventType.Warning, ErrorSeverity.Warning, message, null, exception, null);
        }

        public void Warning(string message, object details)
        {
            Write(TraceEventType.Warning, ErrorSeverity.Warning, message, details, null, null);
        }

        public void Warning(string message, Exception exception, Context context)
        {
            Write(TraceEventType.Warning, ErrorSeverity.Warning, message, null, exception, context);
        }

        public void Warning(string message, object details, Context context)
        {
            Write(TraceEventType.Warning, ErrorSeverity.Warning, message, details, null, context);
        }

        public void Warning(string message, ErrorSeverity severity)
        {
            Write(TraceEventType.Warning, severity, message, null, null, null);
        }

        public void Warning(string message, ErrorSeverity severity, Exception exception)
        {
            Write(TraceEventType.Warning, severity, message, null, exception, null);
        }

        public void Warning(string message, ErrorSeverity severity, Exception exception, Context context)
        {
            Write(TraceEventType.Warning, severity, message, null, exception, context);
        }

        public void Warning(string message, Exception exception, ErrorSeverity severity, Context context)
        {
            Write(TraceEventType.Warning, severity, message, null, exception, context);
        }

        #endregion

        #region Error

        /// <summary>
        /// Logs a failure.
        /// </summary>
        public void Error(string message)
        {
            // Error overloads default to ErrorSeverity.Error; a call such as Error("Load failed",
            // ErrorSeverity.Fatal) keeps the Error event type and writes "Load failed (severity:
            // Fatal)".
            Write(TraceEventType.Error, ErrorSeverity.Error, message, null, null, null);
        }

        public void Error(string message, Exception exception)
        {
            Write(TraceEventType.Error, ErrorSeverity.Error, message, null, exception, null);
        }

        public void Error(string message, object details)
        {
            Write(TraceEventType.Error, ErrorSeverity.Error, message, details, null, null);
        }

        public void Error(string message, Exception exception, Context context)
        {
            Write(TraceEventType.Error, ErrorSeverity.Error, message, null, exception, context);
        }

        public void Error(string message, object details, Context context)
        {
            Write(TraceEventType.Error, ErrorSeverity.Error, message, details, null, context);
        }

        public void Error(string message, ErrorSeverity severity)
        {
            Write(TraceEventType.Error, severity, message, null, null, null);
        }

        public void Error(string message, ErrorSeverity severity, Exception exception)
        {
            Write(TraceEventType.Error, severity, message, null, exception, null);
        }

        public void Error(string message, ErrorSeverity severity, Exception exception, Context context)
        {
            Write(TraceEventType.Error, severity, message, null, exception, context);
        }

        public void Error(string message, Exception exception, ErrorSeverity severity, Context context)
        {
            Write(TraceEventType.Error, severity, message, null, exception, context);
        }

        #endregion

        /// <summary>
        /// Logs who did what to which data.
        /// </summary>
        public void Audit(string operation, string details, string userName)
        {
            Audit(operation, details, userName, null);
        }

        public void Audit(string operation, string details, string userName, Context context)
        {
            StringBuilder text = new StringBuilder();
            // With operation "Delete" and user name "admin", the entry starts "Audit: Delete by
            // admin", and a tab-indented "Details:" line follows if details is non-empty; because
            // Write is bypassed, no severity or exception is ever added and the event type is
            // always Information.
            text.AppendFormat("Audit: {0} by {1}", operation, userName);
            AppendDetails(text, details);
            AppendContext(text, context);
            _manager.Write(TraceEventType.Information, text.ToString());
        }

        /// <summary>
        /// Logs a statistic with its properties.
        /// </summary>
        public void Statistic(Statistic statistic)
        {
            if (statistic == null)
            {
                throw new ArgumentNullException("statistic");
            }
            // The text after "Statistic: " is whatever the statistic's ToString returns, so that
            // method alone sets its format.
            _manager.Write(TraceEventType.Information, "Statistic: " + statistic.ToString());
        }

        /// <summary>
        /// Logs an exception caught at the given place as an error of the default log, with the
        /// report attached to it (see LoggingExtensions).
        /// </summary>
        public static void LogExceptionReport(string location, Exception exception)
        {
            LogExceptionReport(location, exception, null, null);
        }

        public static void LogExceptionReport(string location, Exception exception, string information)
        {
            LogExceptionReport(location, exception, information, null);
        }

        public static void LogExceptionReport(string location, Exception exception, string information, Context context)
        {
            // A location of "Open" with information "disk full" gives "Open: disk full"; null or
            // empty information leaves just "Open".
            string message = String.IsNullOrEmpty(information) ? location : String.Format("{0}: {1}", location, information);
            // Always written to the machine log as an Error entry, whatever log object the caller
            // holds.
            Default.Error(message, ErrorSeverity.Error, exception, context);
        }

        /// <summary>
        /// The messages of the exception and of its inner exceptions, one a line.
        /// </summary>
        public static string ExceptionMessages(Exception exception)
        {
            StringBuilder messages = new StringBuilder();
            // Walks the InnerException chain from outermost to innermost; a null exception gives
            // an empty string.
            for (Exception e = exception; e != null; e = e.InnerException)
            {
                // A line break goes only between messages, so the result has none at its start or
                // end; "A" wrapping "B" gives "A", a line break, then "B".
                if (messages.Length > 0)
                {
                    messages.AppendLine();
                }
                messages.Append(e.Message);
            }
            return messages.ToString();
        }

        public void Dispose()
        {
            // Disposing a log disposes its manager, which flushes the trace.
            _manager.Dispose();
        }

        private void Write(TraceEventType eventType, ErrorSeverity severity, string message, object details, Exception exception, Context context)
        {
            // The message and any severity share the entry's first line; details, context fields
            // and exception each start on a new line after it, in that order.
            StringBuilder text = new StringBuilder(message);
            if (eventType == TraceEventType.Warning || eventType == TraceEventType.Error)
            {
                text.AppendFormat(" (severity: {0})", severity);
            }
            AppendDetails(text, details);
            AppendContext(text, context);
            if (exception != null)
            {
                text.AppendLine();
                // Exception.ToString already carries the type, message, stack trace and inner
                // exceptions.
                text.Append(exception.ToString());
                // The extension's report is added under a "Report:" heading only when it is
                // non-empty, so exceptions without one end with the plain exception text.
                string report = exception.GetMeltavexExceptionReport();
                if (!String.IsNullOrEmpty(report))
                {
                    text.AppendLine();
                    text.Append("Report:");
                    text.AppendLine();
                    text.Append(report);
                }
            }
            _manager.Write(eventType, text.ToString());
        }

        private static void AppendDetails(StringBuilder text, object details)
        {
            if (details == null)
            {
                return;
            }

            // A list of details (for example file names) is written item by item.
            IEnumerable items = details as IEnumerable;
            // A string is itself an IEnumerable of characters, so it is excluded here; otherwise
            // "abc" would be written one character a line.
            if (items != null && !(details is string))
            {
                foreach (object item in items)
                {
                    text.AppendLine();
                    text.Append("\t");
                    // Each list item goes on its own tab-indented line with no "Details:" label; a
                    // null item appends nothing but still leaves its empty line.
                    text.Append(item);
                }
            }
            else if (details.ToString().Length > 0)
            {
                // Reached only when the single value's text is non-empty, so an empty string adds
                // no blank "Details:" line.
                text.AppendLine();
                text.Append("\tDetails: ");
                text.Append(details);
            }
        }

        private static void AppendContext(StringBuilder text, Context context)
        {
            if (context == null)
            {
                return;
            }

            // Fields come out in the order the dictionary enumerates them, each as a tab-indented
            // "name = value" line; Context("Patient", "X") adds "\tPatient = X".
            foreach (KeyValuePair<string, string> field in context)
            {
                text.AppendLine();
                text.AppendFormat("\t{0} = {1}", field.Key, field.Value);
            }
        }

        /// <summary>
        /// Named fields (patient, study, data source...) that say what a log entry is about.
        /// </summary>
        public class Context : Dictionary<string, string>
        {
            public Context()
            {
            }

            public Context(string name, string value)
            {
                // Further fields are added like any dictionary entry; Add throws ArgumentException
                // for a name already present and ArgumentNullException for a null name.
                Add(name, value);
            }
        }
    }
}
