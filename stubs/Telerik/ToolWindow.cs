// Stand-in for Telerik UI for WPF's ToolWindow: the window that holds floating panes. The stand-in
// never floats a pane, so it is a plain window.
using System.Windows;

namespace Telerik.Windows.Controls.Docking
{
    public class ToolWindow : Window
    {
    }
}
