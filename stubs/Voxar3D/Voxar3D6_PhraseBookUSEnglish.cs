// Stand-in for the Voxar 3D ActiveX component's US English phrase book (a COM class of an outside 3D
// engine, not served by any registry), which the viewer creates and hands to the factory.
namespace Voxar3D_ActiveX_Client
{
    public class Voxar3D6_PhraseBookUSEnglish : IPvPhraseBook
    {
    }
}
