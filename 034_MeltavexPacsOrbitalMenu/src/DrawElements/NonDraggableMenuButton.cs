using Meltavex.Pacs.OrbitalMenu.Helpers;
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
    public class NonDraggableMenuButton : GenericButton
    {

        /// <summary>
        /// This button has no drag handling of its own. It only binds the command and parameter
        /// from its CommandItem.
        /// </summary>
        public NonDraggableMenuButton()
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
                // OneWay bindings follow later changes on the item. A null item leaves any earlier
                // bindings in place.
                OrbitalMenuHelper.BindProperties(this, ButtonBase.CommandProperty, CommandItem, "CommandToRun", BindingMode.OneWay);
                OrbitalMenuHelper.BindProperties(this, ButtonBase.CommandParameterProperty, CommandItem, "CommandParameter", BindingMode.OneWay);
            }
        }

    }
}
