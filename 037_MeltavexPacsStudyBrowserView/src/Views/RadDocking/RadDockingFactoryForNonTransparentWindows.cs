using System.Windows.Media;
using Telerik.Windows.Controls.Docking;
using Telerik.Windows.Controls.Navigation;

namespace Meltavex.Pacs.StudyBrowserView.Views.RadDocking
{
    /// <summary> This class is used internally by RadDocking library to create various new tool windows. We need to subclass this class because we want to set the transparency attribute on any new tool windows created by RadDocking. </summary>
    class RadDockingFactoryForNonTransparentWindows : DefaultGeneratedItemsFactory
    {
        /// <summary> Creates the tool window and sets the required attributes to disable window transparency. </summary>
        /// <returns> The Tool window created by RadDocking </returns>
        public override ToolWindow CreateToolWindow()
        {
            ToolWindow toolWindow = base.CreateToolWindow();
            // Every tool window RadDocking generates passes through here, floating panes included.
            // Once transparency is off, the clip radius of 3 and the LightGray opaque background
            // define the window's edge and fill.
            RadWindowInteropHelper.SetAllowTransparency(toolWindow, false);
            RadWindowInteropHelper.SetClipMaskCornerRadius(toolWindow, new System.Windows.CornerRadius(3));
            RadWindowInteropHelper.SetOpaqueWindowBackground(toolWindow, Brushes.LightGray);

            return toolWindow;
        }
    }
}
