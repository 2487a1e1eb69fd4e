/*
 * Provides one process-wide mediator for InternalViewerMessages, set up with message watching off
 * and a fixed log prefix.
 */
using Meltavex.Shared.Messaging;

namespace Meltavex.Applications.PacsViewer.DicomViewer.Messages.Mediators
{
    public sealed class InternalViewerMediator : Mediator<InternalViewerMessages>
    {

        private static readonly InternalViewerMediator _Instance = new InternalViewerMediator();

        public static InternalViewerMediator Instance
        {
            get { return _Instance; }
        }

        /// <summary>
        /// The private constructor means Instance is the only way to reach this mediator.
        /// </summary>
        private InternalViewerMediator() 
		{
			WatchMessages = false;
			MessagePrefix = "Internal Viewer Mediator";

		}
    }
}
