/*
 * Performs setup for the document layer. It turns off the Uid digit-dot and length checks and
 * installs the container's "DocumentServiceProvider" registration as the static service provider
 * that every DicomDocument shares.
 */
using System;
using Microsoft.Practices.Unity;
using Meltavex.Pacs.ComponentModel;
using Meltavex.Common.DicomData;

namespace Meltavex.Pacs.Documents
{
    public sealed class Documents
    {
        private IUnityContainer unityContainer;

        private IUnityContainer UnityContainer
        {
            get { return this.unityContainer; }
            set { this.unityContainer = value; }
        }

        public Documents(IUnityContainer unityContainer)
        {
            if (unityContainer == null)
            {
                throw new ArgumentNullException("unityContainer");
            }

            this.UnityContainer = unityContainer;
        }

        public void Initialize()
        {
            Uid.EnforceDigitDot = false;
            Uid.EnforceUIDLength = false;

            // Resolution fails with an exception if the container has no registration under that
            // name.
            DicomDocument.ServiceProvider = this.UnityContainer.Resolve<IPacsServiceProvider>("DocumentServiceProvider");
        }
    }
}
