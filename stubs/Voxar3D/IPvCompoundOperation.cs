// Stand-in for the Voxar 3D ActiveX component's IPvCompoundOperation (a COM type of an outside 3D engine,
// not served by any registry): the progress callback a caller may pass to an image import. The viewer
// passes it through and calls nothing on it, so the stand-in has no members.
namespace Voxar3D_ActiveX_Client
{
    public interface IPvCompoundOperation
    {
    }
}
