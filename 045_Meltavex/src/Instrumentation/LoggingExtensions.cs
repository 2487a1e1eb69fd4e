using System;
using System.Collections;
using System.Text;

namespace Meltavex.Instrumentation
{
    /// <summary>
    /// Attaches a report of the objects a failing method worked on to the exception, so the log
    /// entry written for it later shows that state.
    /// </summary>
    public static class LoggingExtensions
    {
        private const string ReportKey = "MeltavexExceptionReport";

        /// <summary>
        /// Records each given object (its type and its text) in the exception's data.
        /// </summary>
        public static void CreateMeltavexExceptionReport(this Exception exception, params object[] state)
        {
            if (exception == null)
            {
                throw new ArgumentNullException("exception");
            }

            StringBuilder report = new StringBuilder();
            if (state != null)
            {
                for (int i = 0; i < state.Length; i++)
                {
                    object item = state[i];
                    report.AppendFormat("[{0}] {1}: {2}", i, item == null ? "null" : item.GetType().FullName, item == null ? String.Empty : Convert.ToString(item));
                    report.AppendLine();
                }
            }
            exception.Data[ReportKey] = report.ToString();
        }

        /// <summary>
        /// True when a report was attached to the exception.
        /// </summary>
        public static bool ContainsMeltavexExceptionReport(this Exception exception)
        {
            return exception != null && exception.Data.Contains(ReportKey);
        }

        /// <summary>
        /// The report attached to the exception, or null.
        /// </summary>
        internal static string GetMeltavexExceptionReport(this Exception exception)
        {
            return exception.ContainsMeltavexExceptionReport() ? exception.Data[ReportKey] as string : null;
        }
    }
}
