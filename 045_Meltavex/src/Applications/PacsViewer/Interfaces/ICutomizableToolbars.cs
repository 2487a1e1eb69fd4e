/*
 * Internal toolbar customization contract: menu refresh and listing, plus maximum and current menu
 * counts.
 */
using System.Windows.Forms;

namespace Meltavex.Applications.PacsViewer.Interfaces
{
    interface ICutomizableToolbars
    {
        void UpdateAddRemoveMenus();
        void GetMenuList();
        int MaxMenus { get; }
        int MenuCount { get; }
    }
}
