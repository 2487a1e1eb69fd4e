using Meltavex.Applications.PacsViewer;
using Meltavex.Pacs.ViewerDicomImaging;
#pragma warning disable 1591

namespace Meltavex.Applications.PacsViewer.AppCore.Options
{
    /// <summary>
    /// The window/level section of the user preferences: the presets per modality, the
    /// adjustments the user made, and the parameters of the automatic window/level.
    /// </summary>
    public class WinLevelPreferences : PreferencesBase
    {
        public WinLevelPresets WinLevelPresets = new WinLevelPresets();
        public WinLevelAdjustments WinLevelAdjustments = new WinLevelAdjustments();
        public AutoWinLevelParams AutoWinLevelParams = new AutoWinLevelParams();
    }
}
