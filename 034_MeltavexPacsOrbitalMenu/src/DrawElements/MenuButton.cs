using Meltavex.Pacs.OrbitalMenu.Helpers;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Data;

namespace Meltavex.Pacs.OrbitalMenu.DrawElements
{
    /// <summary>
    /// This is the base class for Buttons that will be in the drag and drop menus. Something that you need to keep in mind here:
    /// The buttons don't get the something important (MouseUp) if they are an ancestor of the Adorner Layer.
    /// i.e. if they are put in where the drag-drop indicator is.
    /// Therefore this class shouldn't be used for things that you also want to display into the adorner layer.
    /// (NOTE: can put it in a parent that is the ancestor of MouseDown, but not MouseUp)
    /// </summary>
    public class MenuButton : DraggableButton
    {

        /// <summary>
        /// A draggable button that, in addition to the command bindings, restyles itself from the
        /// item's IsEnabled flag.
        /// </summary>
        public MenuButton()
        {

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
                // Style is driven by IsEnabled through StyleConverter, and the button itself is
                // passed along as the extra argument.
                OrbitalMenuHelper.BindProperties(this, FrameworkElement.StyleProperty, CommandItem, "IsEnabled", BindingMode.OneWay, new StyleConverter(), this);
            }
        }
    }
}
