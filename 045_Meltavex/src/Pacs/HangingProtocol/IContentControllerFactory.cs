/*
 * Creates image set controllers from time-based image sets and display set controllers from
 * display set definitions.
 */
namespace Meltavex.Pacs.HangingProtocol
{
    interface IContentControllerFactory
    {
        IImageSetContentController CreateImageSetContentController( TimeBasedImageSetDefinitionViewModel timeBasedImageSet );

        IDisplaySetContentController CreateDisplaySetContentController( DisplaySetDefinitionViewModel displaySet );
    }
}
