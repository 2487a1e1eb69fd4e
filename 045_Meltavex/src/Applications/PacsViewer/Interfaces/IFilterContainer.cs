/*
 * Supplies the current Filter and adds or sets candidate values for one filter field, along with a
 * selected item.
 */
using Meltavex.Libraries.WindowsControls;

namespace Meltavex.Applications.PacsViewer.Interfaces
{
    public interface IFilterContainer
    {
        Filter GetCurrentFilter();

        void AddFilterItems( Filter.Fields field, object[] values, ControlItem selectedValue);
        void SetFilterItems(Filter.Fields field, object[] values, ControlItem selectedValue);
    }
}
