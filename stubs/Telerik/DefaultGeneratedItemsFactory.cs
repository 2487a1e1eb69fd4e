// Stand-in for Telerik UI for WPF's DefaultGeneratedItemsFactory: makes the windows RadDocking needs.
namespace Telerik.Windows.Controls.Docking
{
    public class DefaultGeneratedItemsFactory
    {
        public virtual ToolWindow CreateToolWindow()
        {
            return new ToolWindow();
        }
    }
}
