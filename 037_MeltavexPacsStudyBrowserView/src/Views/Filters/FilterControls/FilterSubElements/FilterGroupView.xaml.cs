using System.Windows.Controls;

namespace Meltavex.Pacs.StudyBrowserView.Views.Filters.FilterControls.FilterSubElements
{
    /// <summary>
    /// Interaction logic for FilterGroupView.xaml
    /// Displays the user interface for a filter that picks several options of a group (FilterGroupMultiSelectViewModel). The filter list view hands in the view model as the
    /// data context.
    /// </summary>
    public partial class FilterGroupView : UserControl
    {
        public FilterGroupView()
        {
            InitializeComponent();
        }
    }
}
