/*
 * Internal contract that applies overlay format options and returns a bool.
 */
namespace Meltavex.Applications.PacsViewer.Interfaces
{
    interface ITextOverlayFormat
    {
        bool ApplyOverlayFormatOptions();
    }
}
