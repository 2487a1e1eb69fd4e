using System;

namespace Meltavex.Applications.PacsViewer
{
    /// <summary>
    /// A form that shows the custom toolbars and rebuilds them when the menus change.
    /// </summary>
    public interface ICustomToolbarContainer
    {
        void OnMenuChange(object sender, EventArgs e);
    }
}
