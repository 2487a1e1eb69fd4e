using System;
using System.Diagnostics;
using System.IO;
using Meltavex.Applications.PacsViewer.AppCore.Features;
using Meltavex.Common.Configuration;
using Meltavex.Pacs.ViewerDependencies;
using Meltavex.Utilities;
using Xunit;

namespace Meltavex.Tests.PacsViewer
{
    /// <summary>
    /// The licence check the Bootstrapper makes, through its LicenseManagerService, before the
    /// viewer builds anything; PacsViewer started as the README says stops at it. It shares the static License.LicenseName with LicenseTests, so the
    /// two classes run one after the other.
    /// </summary>
    [Collection("License.LicenseName")]
    public class StartLicenceTests
    {
        // LicenseManagerService is internal to the library, as the Bootstrapper that makes it.
        private static ILicenseManager CreateLicenseManager(params string[] args)
        {
            Type type = typeof(ILicenseManager).Assembly.GetType("Meltavex.Pacs.PacsViewer.Services.LicenseManagerService", true);
            return (ILicenseManager)Activator.CreateInstance(type, new Arguments(args));
        }

        [Fact]
        public void WithoutLicenceTheStartIsRefused()
        {
            ILicenseManager licenseManager = CreateLicenseManager();

            Assert.Throws<LicenseNotFoundException>(() => licenseManager.ValidateLicense());
            Assert.Throws<ApplicationException>(() => licenseManager.IsAuthorized(ViewerFeatures.StudyBrowser));
        }

        [Fact]
        public void UnsignedLicenceOnTheCommandLineIsRefusedAndNotStored()
        {
            string license = "<License><Package>Viewer</Package><Feature>StudyBrowser</Feature></License>";
            ILicenseManager licenseManager = CreateLicenseManager("/Command_Line_License=" + license);

            Assert.Throws<InvalidLicenseException>(() => licenseManager.ValidateLicense());
            Assert.False(License.Exists);
            Assert.Throws<ApplicationException>(() => licenseManager.Name);
        }

        [Fact]
        public void StartWithoutLicenceStopsAtTheCheckWithItsMessage()
        {
            string exe = Path.Combine(Path.GetDirectoryName(typeof(StartLicenceTests).Assembly.Location), "PacsViewer.exe");
            var start = new ProcessStartInfo("mono", "\"" + exe + "\"")
            {
                UseShellExecute = false,
                RedirectStandardError = true,
                RedirectStandardOutput = true
            };
            start.EnvironmentVariables["MONO_IOMAP"] = "all";
            using (Process viewer = Process.Start(start))
            {
                var errorText = viewer.StandardError.ReadToEndAsync();
                string errors = viewer.StandardOutput.ReadToEnd() + errorText.Result;
                // A main window would keep the message loop, and the process, running.
                Assert.True(viewer.WaitForExit(60000));
                Assert.NotEqual(0, viewer.ExitCode);
                Assert.Contains("LicenseNotFoundException", errors);
                Assert.Contains("Unable to locate license file", errors);
            }
        }
    }
}
