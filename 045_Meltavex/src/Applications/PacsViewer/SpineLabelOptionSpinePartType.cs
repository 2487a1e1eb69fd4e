/*
 * Chooses vertebral body or disc labels; VertebralBody is the zero default.
 */
namespace Meltavex.Applications.PacsViewer
{
    public enum SpineLabelOptionSpinePartType
    {
        VertebralBody,
        Disc,
    }
}
