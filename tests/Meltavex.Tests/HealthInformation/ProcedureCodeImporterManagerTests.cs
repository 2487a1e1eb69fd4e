/*
 * Checks that a failure an importer reports through OnException reaches the trace only while a
 * ProcedureCodeImporterManager holds the importer. After Remove, the same failure writes nothing.
 * The trace is read with LoggingTests.CaptureTrace.
 */
using System;
using System.Diagnostics;
using System.IO;
using Meltavex.HealthInformation;
using Xunit;

namespace Meltavex.Tests.HealthInformation
{
    public class ProcedureCodeImporterManagerTests
    {
        private class FailingImporter : ProcedureCodeImporterBase
        {
            public override string Name
            {
                get { return "Failing"; }
            }

            /// <summary>
            /// Runs the base import, then reports a failure with a message and an inner exception;
            /// the test looks for both texts in the trace.
            /// </summary>
            public override void Import(IProcedureCodeImport procedureCodeImport)
            {
                base.Import(procedureCodeImport);
                OnException("Import of codes failed", new InvalidDataException("bad row 7"));
            }
        }

        [Fact]
        public void ImporterFailureIsLoggedOnlyWhileTheImporterIsManaged()
        {
            var importer = new FailingImporter();
            var manager = new ProcedureCodeImporterManager(false);
            manager.Add(importer);

            string whileAdded = Meltavex.Tests.Instrumentation.LoggingTests.CaptureTrace(() => importer.Import(null));
            // Removing the importer must stop its later failures from being logged.
            manager.Remove(importer);
            string afterRemoval = Meltavex.Tests.Instrumentation.LoggingTests.CaptureTrace(() => importer.Import(null));

            Assert.Contains("Import of codes failed", whileAdded);
            Assert.Contains("bad row 7", whileAdded);
            Assert.DoesNotContain("Import of codes failed", afterRemoval);
        }
    }
}
