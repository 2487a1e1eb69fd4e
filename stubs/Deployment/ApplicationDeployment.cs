// Stand-in for ClickOnce's System.Deployment.Application.ApplicationDeployment (the ClickOnce host),
// which Mono's System.Deployment does not hold. The library and the DictationLauncher and PacsViewer
// programs compile against it. A program started from a command line is not network deployed, as under .NET:
// IsNetworkDeployed is false and CurrentDeployment throws.
using System;

namespace System.Deployment.Application
{
    public sealed class ApplicationDeployment
    {
        private ApplicationDeployment()
        {
        }

        public static bool IsNetworkDeployed
        {
            get { return false; }
        }

        public static ApplicationDeployment CurrentDeployment
        {
            get { throw new InvalidOperationException("Application identity is not set."); }
        }

        public Uri ActivationUri
        {
            get { return null; }
        }

        public Uri UpdateLocation
        {
            get { return null; }
        }

        public string DataDirectory
        {
            get { return null; }
        }

        public bool IsFileGroupDownloaded(string groupName)
        {
            return false;
        }

        public void DownloadFileGroup(string groupName)
        {
            throw new InvalidOperationException("Not deployed: there is no file group to download.");
        }
    }
}
