// Stand-in for the Voxar 3D ActiveX component's IPvPhraseBook (a COM type of an outside 3D engine, not
// served by any registry): the user-interface language handed to the engine. The viewer only passes
// it on, so the stand-in has no members.
namespace Voxar3D_ActiveX_Client
{
    public interface IPvPhraseBook
    {
    }
}
