/*
 * Creates hanging-protocol content controllers: each call wraps the given time-based image set or
 * display set definition view model in a new controller of the matching kind, and keeps no state
 * between calls.
 */
using Meltavex.Applications.PacsViewer.StudyPresenters.HangingProtocols.Interfaces;
using Meltavex.Pacs.HangingProtocol.Controllers;

namespace Meltavex.Pacs.HangingProtocol.Factories
{
    internal sealed class ContentControllerFactory : IContentControllerFactory
    {
        public IImageSetContentController CreateImageSetContentController(TimeBasedImageSetDefinitionViewModel timeBasedImageSet)
        {
            return new ImageSetContentController(timeBasedImageSet);
        }

        public IDisplaySetContentController CreateDisplaySetContentController(DisplaySetDefinitionViewModel displaySet)
        {
            return new DisplaySetContentController(displaySet);
        }
    }
}
