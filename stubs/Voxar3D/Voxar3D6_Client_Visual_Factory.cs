// Stand-in for the Voxar 3D ActiveX component's visual factory (a COM class of an outside 3D engine,
// not served by any registry): creates the engine control the viewer hosts (a renderer: state, no
// drawing; see Voxar3DVisual).
namespace Voxar3D_ActiveX_Client
{
    public class Voxar3D6_Client_Visual_Factory
    {
        public void CreateWithLocale(object licence, Voxar3D6_PhraseBookUSEnglish phraseBook, string dataPath, string logPath, string configPath,
            bool showSplash, bool showToolbar, bool showStatus, int flags, out IPvControl2 control, out IPvMethodResult result)
        {
            control = new Voxar3DVisual();
            result = null;
        }
    }
}
