// Stand-in for the Voxar 3D ActiveX component's IPvMethodResult (a COM type of an outside 3D engine,
// not served by any registry): the method result the engine hands back from each call. The viewer only
// receives it and never reads it, so the stand-in has no members.
namespace Voxar3D_ActiveX_Client
{
    public interface IPvMethodResult
    {
    }
}
