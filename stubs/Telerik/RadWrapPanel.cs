// Stand-in for Telerik UI for WPF's RadWrapPanel: the WPF wrap panel.
using System.Windows.Controls;

namespace Telerik.Windows.Controls
{
    public class RadWrapPanel : WrapPanel
    {
    }
}
