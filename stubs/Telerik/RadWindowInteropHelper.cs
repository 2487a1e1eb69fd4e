// Stand-in for Telerik UI for WPF's RadWindowInteropHelper: attached window settings. AllowTransparency
// is passed on to a WPF Window (while it is not shown yet); the others are only kept.
using System.Windows;
using System.Windows.Media;

namespace Telerik.Windows.Controls.Navigation
{
    public static class RadWindowInteropHelper
    {
        public static readonly DependencyProperty AllowTransparencyProperty = DependencyProperty.RegisterAttached(
            "AllowTransparency", typeof(bool), typeof(RadWindowInteropHelper), new PropertyMetadata(true, OnAllowTransparencyChanged));

        public static readonly DependencyProperty ClipMaskCornerRadiusProperty = DependencyProperty.RegisterAttached(
            "ClipMaskCornerRadius", typeof(CornerRadius), typeof(RadWindowInteropHelper), new PropertyMetadata(new CornerRadius()));

        public static readonly DependencyProperty OpaqueWindowBackgroundProperty = DependencyProperty.RegisterAttached(
            "OpaqueWindowBackground", typeof(Brush), typeof(RadWindowInteropHelper), new PropertyMetadata(null));

        public static void SetAllowTransparency(DependencyObject element, bool value)
        {
            element.SetValue(AllowTransparencyProperty, value);
        }

        public static void SetClipMaskCornerRadius(DependencyObject element, CornerRadius value)
        {
            element.SetValue(ClipMaskCornerRadiusProperty, value);
        }

        public static void SetOpaqueWindowBackground(DependencyObject element, Brush value)
        {
            element.SetValue(OpaqueWindowBackgroundProperty, value);
        }

        private static void OnAllowTransparencyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var window = d as Window;
            if (window != null && !window.IsLoaded)
                window.AllowsTransparency = (bool)e.NewValue && window.WindowStyle == WindowStyle.None;
        }
    }
}
