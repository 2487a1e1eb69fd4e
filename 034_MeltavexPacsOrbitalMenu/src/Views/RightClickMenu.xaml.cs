/*
 * Context menu control that listens for RightClickMenuLoaded on the internal mediator. When one
 * arrives with RightClickData, it moves to the pointer, shows the clicked button's display text as
 * its title and becomes visible. Leaving the control fades it out. Visibility and z-order are
 * switched in the storyboard Completed handlers, so they change only after each opacity animation
 * ends.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;

using Meltavex.Pacs.OrbitalMenu.DrawElements;
using Meltavex.Pacs.OrbitalMenu.Models;
using Meltavex.Shared.Messaging;
using Meltavex.OrbitalMenuMessaging;

namespace Meltavex.Pacs.OrbitalMenu.Views
{
    /// <summary>
    /// Interaction logic for RightClickMenu.xaml
    /// </summary>
    public partial class RightClickMenu : UserControl
    {
        private RightClickData _rightClickData;

        public RightClickMenu()
        {
            InitializeComponent();
            OrbitalInternalMediator.Instance.Register(OrbitalInternalMessages.RightClickMenuLoaded, OnButtonRightClick, typeof(RightClickMenu));
        }

        private void OnButtonRightClick(object obj)
        {
            // Messages without RightClickData are ignored.
            if(obj is RightClickData)
            {
                //position the rightclick menu
                if(Parent is Canvas)
                {
                    // Positioning only happens when the parent is a Canvas. The menu is offset 30
                    // units up and left of the pointer, in the Canvas's coordinates.
                    var mousePos = Mouse.GetPosition((System.Windows.IInputElement)(Parent as Canvas));
                    Canvas.SetLeft(this, mousePos.X - 30);
                    Canvas.SetTop(this, mousePos.Y - 30);
                }

                _rightClickData = obj as RightClickData;
                title.Text = _rightClickData.Button.CommandItem.DisplayText;

                // The zero-length animation sets Opacity to 1 at once. Its Completed handler then
                // makes the menu visible and raises it to z-index 901.
                DoubleAnimation animation = new DoubleAnimation(1, new Duration(TimeSpan.FromSeconds(0)));
                animation.SetValue(Storyboard.TargetProperty, this);
                var storyboard = new Storyboard();
                Storyboard.SetTarget(animation, this);
                Storyboard.SetTargetProperty(animation, new PropertyPath("Opacity"));
                storyboard.Children.Add(animation);
                storyboard.Completed += ShowSetVisible;
                storyboard.Begin(this);
            }
        }

        public void HideSetCollapsed(object sender, EventArgs e)
        {
            Panel.SetZIndex(this, 0);
            Visibility = Visibility.Hidden;
        }

        public void ShowSetVisible(object sender, EventArgs e)
        {
            Panel.SetZIndex(this, 901);
            Visibility = Visibility.Visible;
        }

        private void Canvas_MouseLeave(object sender, MouseEventArgs e)
        {
            // Fades out over 0.25 seconds, then hides the menu and drops its z-index to 0.
            DoubleAnimation animation = new DoubleAnimation(0, new Duration(TimeSpan.FromSeconds(0.25)));
            animation.SetValue(Storyboard.TargetProperty, this);
            var storyboard = new Storyboard();
            Storyboard.SetTarget(animation, this);
            Storyboard.SetTargetProperty(animation, new PropertyPath("Opacity"));
            storyboard.Children.Add(animation);
            storyboard.Completed += HideSetCollapsed;
            // Clearing the data before the fade starts makes callIsValid return false for checkbox
            // clicks made while the menu is fading.
            _rightClickData = null;
            storyboard.Begin(this);
        }

        /// <summary>
        /// A call is valid only when the sender is a CheckBox with content and a right-clicked
        /// button is still recorded.
        /// </summary>
        private bool callIsValid(object sender)
        {
            return ((sender is CheckBox)
                && ((sender as CheckBox).Content != null)
                && (_rightClickData != null)
                && (_rightClickData.Button != null));
        }
    }
}
