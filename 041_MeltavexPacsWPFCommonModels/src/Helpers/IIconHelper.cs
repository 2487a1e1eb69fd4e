using System.Windows.Controls;

namespace Meltavex.Pacs.WPFCommon.Helpers
{
    /// <summary>
    /// Finds the icon template of an icon name.
    /// </summary>
    public interface IIconHelper
    {
        ControlTemplate FindIconResource(string iconName);
    }
}
