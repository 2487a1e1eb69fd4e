/*
 * Builds a progress panel in code: a status line, a 0 to 100 bar and a Cancel button, all bound by
 * property name to whatever DataContext is set later.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Meltavex.PACS.Graphics.Drawing.Wpf
{
    /// <summary>
    /// Shows a ProgressViewModel (its DataContext): the percentage as a bar, the status text, and a
    /// Cancel button that cancels the job.
    /// </summary>
    public class ProgressControlWPF : UserControl
    {
        public ProgressControlWPF()
        {
            var panel = new StackPanel { Margin = new Thickness(6) };

            var text = new TextBlock { Margin = new Thickness(0, 0, 0, 4) };
            text.SetBinding(TextBlock.TextProperty, new Binding("Text"));

            var bar = new ProgressBar { Minimum = 0, Maximum = 100, Height = 18 };
            // OneWay is needed because RangeBase.Value binds two-way by default, and
            // ProgressViewModel.Value has no setter.
            bar.SetBinding(System.Windows.Controls.Primitives.RangeBase.ValueProperty, new Binding("Value") { Mode = BindingMode.OneWay });

            var cancel = new Button { Content = Strings.Cancel, HorizontalAlignment = HorizontalAlignment.Right, Margin = new Thickness(0, 6, 0, 0), MinWidth = 75 };
            cancel.Click += (s, e) =>
            {
                // DataContext is read at click time, so a view model set after construction is the
                // one cancelled; any other DataContext makes the click do nothing.
                var vm = DataContext as ProgressViewModel;
                if (vm != null)
                {
                    vm.Cancel();
                }
            };

            panel.Children.Add(text);
            panel.Children.Add(bar);
            panel.Children.Add(cancel);
            Content = panel;
        }
    }
}
