using System;
using System.IO;
using System.Reflection;
using Meltavex.Common.ComponentModel;
using Meltavex.Common.Configuration;
using Meltavex.Pacs.ViewerDependencies;
using Meltavex.Utilities;

namespace Meltavex.Pacs.PacsViewer.Services
{
    internal sealed class LicenseManagerService : Model, ILicenseManager
    {
        private Arguments _commandLine;
        private License _license;

        public LicenseManagerService(Arguments commandLine)
        {
            if (commandLine == null)
                throw new ArgumentNullException("commandLine");

            _commandLine = commandLine;
        }

        public string Edition
        {
            get 
            {
                VerifyLicenseValidated();
                return _license.Edition; 
            }
        }

        public string Name
        {
            get
            {
                VerifyLicenseValidated();
                return _license.DisplayName;
            }
        }

        /// <summary>
        /// Must succeed before Edition, Name or IsAuthorized are used; each of those throws until
        /// _license is set.
        /// </summary>
        public void ValidateLicense()
        {
            // Set the licenseName up to our application name, which will use the app.config
            // to locate the license signature file.
            License.LicenseName = ApplicationSettings.ApplicationName;

            // The command-line license must be applied first, because if not
            // the we might load a stale license without the appropriate modules.
            try
            {
                // The command-line license is applied before the license file is checked, so a
                // license given on the command line is the one that is loaded.
                if (_commandLine.ContainsKey(IntegrationParameters.Command_Line_License.ToString()))
                {
                    License.Apply(_commandLine[IntegrationParameters.Command_Line_License.ToString()]);
                }
            }
            catch (Exception e)
            {
                throw new InvalidLicenseException("Supplied license not valid.", e);
            }

            // Validate that we can load the license file.
            if (!License.Exists)
            {
                throw new LicenseNotFoundException(string.Format("Unable to locate license file: {0}", License.LicenseName));
            }

            // Validate that our license is valid!
            try
            {
                // Reading Current is what actually validates the license, which is why it is
                // inside a try block.
                _license = License.Current;
            }
            catch(Exception e)
            {
                // Reset so a failed validation leaves the service reporting itself as not
                // validated, even if an earlier call had succeeded.
                _license = null;
                throw new InvalidLicenseException(string.Format("License not valid: {0}", License.LicenseName), e);
            }
        }

        public bool IsAuthorized<T>(T feature)
        {
            VerifyLicenseValidated();
            return _license.IsAuthorized(feature);
        }

        private void VerifyLicenseValidated()
        {
            if(_license == null)
            {
                throw new ApplicationException("License has not been validated.");
            }
        }
    }
}
