/*
 * Hosts a caller's view in a tool window that sizes itself to the view and centers on its owner,
 * optionally with a right-aligned OK and Cancel row docked under the view.
 */
using System.Windows;
using System.Windows.Controls;

namespace Meltavex.PACS.Graphics.Drawing.Wpf
{
    /// <summary>
    /// A tool window around a view, sized to it, with OK and Cancel buttons under it when asked;
    /// OK closes it with DialogResult true.
    /// </summary>
    public class ToolWindowImproved : ToolWindowWpf
    {
        public ToolWindowImproved(string title, UIElement view, bool showOkCancel)
        {
            Title = title;
            SizeToContent = SizeToContent.WidthAndHeight;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;

            // LastChildFill lets the last child, the view, take the space left over, so the button
            // row has to be added and docked before the view.
            var dock = new DockPanel { LastChildFill = true };
            if (showOkCancel)
            {
                var buttons = new StackPanel { Orientation = System.Windows.Controls.Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right, Margin = new Thickness(6) };
                var ok = new Button { Content = "OK", IsDefault = true, MinWidth = 75, Margin = new Thickness(0, 0, 6, 0) };
                // OK sets DialogResult to true, which closes a window opened with ShowDialog;
                // Cancel relies on IsCancel, which also answers Escape.
                ok.Click += (s, e) => DialogResult = true;
                var cancel = new Button { Content = Strings.Cancel, IsCancel = true, MinWidth = 75 };
                buttons.Children.Add(ok);
                buttons.Children.Add(cancel);
                DockPanel.SetDock(buttons, Dock.Bottom);
                dock.Children.Add(buttons);
            }
            dock.Children.Add(view);
            Content = dock;
        }
    }
}
