// Stand-in for Telerik UI for WPF's DockPosition.
namespace Telerik.Windows.Controls.Docking
{
    public enum DockPosition
    {
        Center,
        Left,
        Top,
        Right,
        Bottom
    }
}
