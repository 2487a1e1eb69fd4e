/*
 * Eight list display modes, from extra large images down through list, details, tiles and content.
 */
namespace Meltavex.Applications.PacsViewer.AppCore.Options
{
    public enum ListControlViewMode
    {
        ExtraLargeImages,
        LargeImages,
        MediumImages,
        SmallImages,
        List,
        Details,
        Tiles,
        Content
    }
}
