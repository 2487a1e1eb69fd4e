// Stand-in for Telerik UI for WPF's RadPane: a tab in a RadPaneGroup that can be hidden (collapsed)
// and pinned; it tells its RadDocking when either changes and raises Activated when selected.
using System;
using System.Windows;
using System.Windows.Controls;

namespace Telerik.Windows.Controls
{
    public class RadPane : TabItem
    {
        public static readonly DependencyProperty IsHiddenProperty = DependencyProperty.Register(
            "IsHidden", typeof(bool), typeof(RadPane), new PropertyMetadata(false, OnIsHiddenChanged));

        public static readonly DependencyProperty IsPinnedProperty = DependencyProperty.Register(
            "IsPinned", typeof(bool), typeof(RadPane), new PropertyMetadata(true, OnIsPinnedChanged));

        /// <summary>
        /// Only kept: the stub draws no close button, while in Telerik a false value removes the
        /// pane's close button.
        /// </summary>
        public static readonly DependencyProperty CanUserCloseProperty = DependencyProperty.Register(
            "CanUserClose", typeof(bool), typeof(RadPane), new PropertyMetadata(true));

        public event EventHandler Activated;

        public bool IsHidden
        {
            get { return (bool)GetValue(IsHiddenProperty); }
            set { SetValue(IsHiddenProperty, value); }
        }

        public bool IsPinned
        {
            get { return (bool)GetValue(IsPinnedProperty); }
            set { SetValue(IsPinnedProperty, value); }
        }

        public bool CanUserClose
        {
            get { return (bool)GetValue(CanUserCloseProperty); }
            set { SetValue(CanUserCloseProperty, value); }
        }

        /// <summary> The stand-in never floats a pane. </summary>
        public bool IsFloating
        {
            get { return false; }
        }

        public RadPaneGroup PaneGroup
        {
            get { return ItemsControl.ItemsControlFromItemContainer(this) as RadPaneGroup ?? Parent as RadPaneGroup; }
        }

        protected override void OnSelected(RoutedEventArgs e)
        {
            base.OnSelected(e);
            if (Activated != null)
                Activated(this, EventArgs.Empty);
        }

        private static void OnIsHiddenChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var pane = (RadPane)d;
            bool hidden = (bool)e.NewValue;
            pane.Visibility = hidden ? Visibility.Collapsed : Visibility.Visible;
            RadDocking docking = RadDocking.FindDocking(pane);
            if (docking != null)
                docking.OnPaneHiddenChanged(pane, hidden);
        }

        private static void OnIsPinnedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var pane = (RadPane)d;
            RadDocking docking = RadDocking.FindDocking(pane);
            if (docking != null)
                docking.OnPanePinnedChanged(pane, (bool)e.NewValue);
        }
    }
}
