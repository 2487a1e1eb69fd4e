using Meltavex.OrbitalMenuMessaging;
using Meltavex.Pacs.OrbitalMenu.Helpers;
using Meltavex.Pacs.OrbitalMenu.Models;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;

namespace Meltavex.Pacs.OrbitalMenu.DrawElements
{
    /// <summary>
    /// This is the base class for Buttons that will be in the drag and drop menus. Something that you need to keep in mind here:
    /// The buttons don't get the something important (MouseUp) if they are an ancestor of the Adorner Layer.
    /// i.e. if they are put in where the drag-drop indicator is.
    /// Therefore this class shouldn't be used for things that you also want to display into the adorner layer.
    /// (NOTE: can put it in a parent that is the ancestor of MouseDown, but not MouseUp)
    /// </summary>
    public abstract class DraggableButton : GenericButton
    {
        public DraggableButton()
        {

        }

        /// <summary>
        /// An event that gets fired when a mouse has been pressed down.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnMouseDown(MouseButtonEventArgs e)
        {
            // A left press records the press point in this button's own coordinates. The drag
            // threshold is later measured from this point.
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                _dragLocation = e.GetPosition(this);
                _leftMouseDown = true;
                _rightMouseDown = false;
                _dragging = false;
            }
            // Both checks run, so if both buttons are down the right button wins and the left-drag
            // state is cleared.
            if (e.RightButton == MouseButtonState.Pressed)
            {
                _rightMouseDown = true;
                _leftMouseDown = false;
            }
            base.OnMouseDown(e);
        }

        /// <summary>
        /// An event that gets fired when the mouse has been released up.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnMouseUp(MouseButtonEventArgs e)
        {
            // A right-click is only reported for a button whose item has display text. Buttons
            // without text release silently.
            if (_rightMouseDown &&
                (null != CommandItem) &&
                (!String.IsNullOrEmpty(CommandItem.DisplayText)))//only send the text of the current button
            {
                RightClickData data = new RightClickData()
                {
                    Button = this,
                    Parent = Parent,
                    Location = Mouse.GetPosition(this)
                };
                OrbitalInternalMediator.Instance.NotifyColleagues(OrbitalInternalMessages.ButtonRightClick, data);
            }
            // All press state is cleared on every release, so a later move without a new press can
            // never start a drag.
            _leftMouseDown = false;
            _dragging = false;
            _rightMouseDown = false;

            base.OnMouseUp(e);
        }

        /// <summary>
        /// An event that gets fired when a mouse has been moved while over this.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            // The distance from the press point, in pixels, is computed only while a left press
            // that began on this button is still held.
            double velocity = 0;
            if (e.LeftButton == MouseButtonState.Pressed &&
                _leftMouseDown)
            {
                velocity = OrbitalMenuHelper.GetDistanceBetweenPoints(_dragLocation, e.GetPosition(this));
            }
            // MenuCommand buttons are never dragged. Once the pointer moves past the threshold the
            // press is abandoned, so this gesture can no longer start a drag.
            if (this.Command is Meltavex.Pacs.OrbitalMenu.Commands.MenuCommand &&
                velocity>_dragThreshold)
            {
                _dragging = false;
                _leftMouseDown = false;
                return;
            }
            if (velocity > _dragThreshold &&
                !_dragging &&
                (null != CommandItem) )
            {
                _dragging = true;

                // Any open submenu is closed before the drag starts, because DoDragDrop blocks
                // until the drop finishes.
                OrbitalInternalMediator.Instance.NotifyColleagues(OrbitalInternalMessages.MouseDragCloseSubmenu, this);

                DragDrop.DoDragDrop(this, this, DragDropEffects.Move);

                // DoDragDrop has returned, so the drag is over. The state is reset here because
                // the MouseUp that ended it may not reach this button.
                _dragging = false;
                _leftMouseDown = false;
                _dragLocation = new Point();

            }


            base.OnMouseMove(e);

        }

        /// <summary>
        /// Called to setup the link between this generic button and the OrbitalMenuCommand item.
        /// </summary>
        protected override void SetupCommand()
        {
            //this is not hugely elegant but it works. Just takes the command part of the passed item and renders it.
            if (null != CommandItem)
            {
                OrbitalMenuHelper.BindProperties(this, ButtonBase.CommandProperty, CommandItem, "CommandToRun", BindingMode.OneWay);
                OrbitalMenuHelper.BindProperties(this, ButtonBase.CommandParameterProperty, CommandItem, "CommandParameter", BindingMode.OneWay);
            }
        }

    }
}
