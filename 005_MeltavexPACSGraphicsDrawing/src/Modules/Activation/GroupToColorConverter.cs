/*
 * Converts a HighlightColor into a two-stop LinearGradientBrush for WPF bindings, running from a
 * lighter shade to a darker one. A value that matches no case keeps a flat light-gray gradient.
 * The conversion is one-way.
 */
using System;
using System.Windows.Data;
using System.Windows.Media;

namespace Meltavex.PACS.Graphics.Drawing.Modules.Activation
{
    public class GroupToColorConverter : IValueConverter
    {
        /// <summary>
        /// The value must be a boxed HighlightColor. Any other type makes the cast throw, and null
        /// throws on unboxing.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A new brush is built on every call. It uses the default StartPoint (0,0) and
            // EndPoint (1,1), so the gradient runs diagonally across the target.
            LinearGradientBrush color = new LinearGradientBrush();

            // Both stops are light gray, so this default renders flat. It survives only when the
            // switch matches no case.
            color.GradientStops.Add(new GradientStop(Colors.LightGray, 0.0));
            color.GradientStops.Add(new GradientStop(Colors.LightGray, 1.0));

            switch ((HighlightColor)value)
            {
                case HighlightColor.Red:
                    // Clearing first removes the default stops, so each matched color ends with
                    // exactly two stops at offsets 0 and 1.
                    color.GradientStops.Clear();
                    color.GradientStops.Add(new GradientStop(Colors.PaleVioletRed, 0.0));
                    color.GradientStops.Add(new GradientStop(Colors.DarkRed, 1.0));
                    break;
                case HighlightColor.Magenta:
                    color.GradientStops.Clear();
                    color.GradientStops.Add(new GradientStop(Colors.Magenta, 0.0));
                    color.GradientStops.Add(new GradientStop(Colors.DarkMagenta, 1.0));
                    break;
                case HighlightColor.Blue:
                    color.GradientStops.Clear();
                    color.GradientStops.Add(new GradientStop(Colors.LightBlue, 0.0));
                    color.GradientStops.Add(new GradientStop(Colors.Blue, 1.0));
                    break;
                case HighlightColor.Green:
                    color.GradientStops.Clear();
                    color.GradientStops.Add(new GradientStop(Colors.LightGreen, 0.0));
                    color.GradientStops.Add(new GradientStop(Colors.Green, 1.0));
                    break;
                case HighlightColor.Yellow:
                    color.GradientStops.Clear();
                    color.GradientStops.Add(new GradientStop(Colors.LightYellow, 0.0));
                    color.GradientStops.Add(new GradientStop(Colors.Yellow, 1.0));
                    break;
                case HighlightColor.Cyan:
                    color.GradientStops.Clear();
                    color.GradientStops.Add(new GradientStop(Colors.LightCyan, 0.0));
                    color.GradientStops.Add(new GradientStop(Colors.Cyan, 1.0));
                    break;
                case HighlightColor.White:
                    color.GradientStops.Clear();
                    color.GradientStops.Add(new GradientStop(Colors.White, 0.0));
                    color.GradientStops.Add(new GradientStop(Colors.AntiqueWhite, 1.0));
                    break;
            }

            return color;
        }

        /// <summary>
        /// Always returns null, so bindings using this converter work in one direction only.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
