/*
 * Checks that logging reaches System.Diagnostics.Trace. CaptureTrace attaches a listener for the
 * length of one action and returns what was written; other test classes reuse it. The tests check
 * what an error entry carries, and that an exception report attached to an exception is written
 * with the exception and its context.
 */
using System;
using System.Diagnostics;
using System.IO;
using Meltavex.Instrumentation;
using Meltavex.PACS.Data.UnitTestHelpers;
using Meltavex.PACS.Services;
using Xunit;

namespace Meltavex.Tests.Instrumentation
{
    public class LoggingTests
    {
        /// <summary>What the log writes to the trace while the action runs.</summary>
        internal static string CaptureTrace(Action write)
        {
            // Trace.Listeners is process-wide, so the capture also holds anything else traced
            // while the action runs.
            var output = new StringWriter();
            var listener = new TextWriterTraceListener(output);
            Trace.Listeners.Add(listener);
            try
            {
                write();
                // Flushes before the listener is removed, so text still buffered in it reaches the
                // StringWriter.
                Trace.Flush();
            }
            finally
            {
                // Removing the listener in finally keeps it out of the global collection even when
                // the action throws.
                Trace.Listeners.Remove(listener);
            }
            return output.ToString();
        }

        [Fact]
        public void LoggedErrorReachesTheTraceWithExceptionAndContext()
        {
            var helper = new LoggingHelper(Logging.Default);

            string output = CaptureTrace(() => helper.Error("Unable to read study", new InvalidOperationException("disk gone"),
                new PatientContext { PatientID = "P1" }));

            Assert.Contains("Error", output);
            Assert.Contains("Unable to read study", output);
            Assert.Contains("disk gone", output);
            // A patient context is written as "PID = value".
            Assert.Contains("PID = P1", output);
        }

        [Fact]
        public void ExceptionReportIsWrittenWithTheLoggedException()
        {
            var exception = new ArgumentException("bad frame");
            // A fresh exception carries no report until CreateMeltavexExceptionReport attaches
            // one. The report's object is then written with its type name, as "System.String:
            // frame 7".
            Assert.False(exception.ContainsMeltavexExceptionReport());

            exception.CreateMeltavexExceptionReport("frame 7");
            string output = CaptureTrace(() => Logging.LogExceptionReport("Reader.GetImageChunk", exception, null, new Logging.Context("chunk", "3")));

            Assert.True(exception.ContainsMeltavexExceptionReport());
            Assert.Contains("Reader.GetImageChunk", output);
            Assert.Contains("bad frame", output);
            Assert.Contains("System.String: frame 7", output);
            // Each Logging.Context pair is written as "name = value".
            Assert.Contains("chunk = 3", output);
        }
    }
}
