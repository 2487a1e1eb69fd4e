// Stand-in for ClickOnce's System.Deployment.Application.ApplicationDeployment (the ClickOnce host),
// which Mono's System.Deployment does not hold. Only the DictationLauncher and PacsViewer programs
// compile against it. A program started from a command line is not network deployed, as under .NET:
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
    }
}
