/*
 * The first test checks that a DebugTraceLog on a temporary file receives Trace.WriteLine output.
 * The second checks that CrashLogger.HandleException raises BeforeUnhandledException and
 * AfterUnhandledException with the same exception object. A log file added to LogFiles from the
 * Before handler is kept in LogFiles.Entries. The events and LogFiles are static, so handlers are
 * removed and the list is cleared afterwards.
 */
using System;
using System.Diagnostics;
using System.IO;
using Meltavex.Common.CrashLogger;
using Xunit;

namespace Meltavex.Tests.CrashLogger
{
    public class CrashLoggerTests
    {
        [Fact]
        public void TraceOutputIsWrittenToTheDebugTraceLog()
        {
            string fileName = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".log");
            try
            {
                // The log is disposed when the using block ends, before the file is read.
                using (var traceLog = new DebugTraceLog(fileName))
                {
                    Trace.WriteLine("trace line for the crash report");
                }

                Assert.Contains("trace line for the crash report", File.ReadAllText(fileName));
            }
            finally
            {
                File.Delete(fileName);
            }
        }

        [Fact]
        public void HandledExceptionRaisesBeforeAndAfterWithTheAttachedLogFiles()
        {
            string attached = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".log");
            var exception = new InvalidOperationException("crash");
            object before = null;
            object after = null;
            // Adds a file from inside the Before handler. The entry is then looked for in
            // LogFiles.Entries.
            EventHandler<CrashLoggerUnhandledExceptionEventArgs> onBefore = (s, e) => { before = e.ExceptionObject; LogFiles.Add(new LogFileEntry(attached)); };
            EventHandler<CrashLoggerUnhandledExceptionEventArgs> onAfter = (s, e) => after = e.ExceptionObject;
            Meltavex.Common.CrashLogger.CrashLogger.BeforeUnhandledException += onBefore;
            Meltavex.Common.CrashLogger.CrashLogger.AfterUnhandledException += onAfter;
            try
            {
                Meltavex.Common.CrashLogger.CrashLogger.HandleException(exception);

                Assert.Same(exception, before);
                Assert.Same(exception, after);
                Assert.Contains(LogFiles.Entries, entry => entry.LogFileName == attached);
            }
            finally
            {
                Meltavex.Common.CrashLogger.CrashLogger.BeforeUnhandledException -= onBefore;
                Meltavex.Common.CrashLogger.CrashLogger.AfterUnhandledException -= onAfter;
                // Cleared so that the attached entry does not reach other tests.
                LogFiles.Clear();
            }
        }
    }
}
