using System.Windows;

namespace Meltavex.PACS.Graphics.Drawing.Wpf
{
    /// <summary>
    /// Base of the WPF tool windows (fMRI, colorize, sessions, presets, highlighting): a tool-style
    /// window that stays out of the task bar.
    /// </summary>
    public class ToolWindowWpf : Window
    {
        public ToolWindowWpf()
        {
            WindowStyle = WindowStyle.ToolWindow;
            ShowInTaskbar = false;
        }
    }
}
