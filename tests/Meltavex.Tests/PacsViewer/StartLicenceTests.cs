using System;
using Meltavex.Applications.PacsViewer.AppCore.Features;
using Meltavex.Common.Configuration;
using Meltavex.Pacs.ViewerDependencies;
using Meltavex.Utilities;
using Xunit;

namespace Meltavex.Tests.PacsViewer
{
    /// <summary>
    /// The licence check the Bootstrapper makes, through its LicenseManagerService, before the
    /// viewer builds anything. It shares the static License.LicenseName with LicenseTests, so the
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
    }
}
