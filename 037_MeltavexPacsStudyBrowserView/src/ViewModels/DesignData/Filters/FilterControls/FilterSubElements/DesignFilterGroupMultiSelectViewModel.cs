/*
 * Design-time multi-select group filter: the constructor names the group "Data Sources" and fills
 * OptionList with five sample options, so the group renders with a realistic set of checkable
 * rows.
 */
using System.Collections.ObjectModel;
using Meltavex.Pacs.StudyBrowserView.Models.Filters.FilterElements;
using Meltavex.Pacs.StudyBrowserView.ViewModels.Filters.FilterControls.FilterSubElements;

namespace Meltavex.Pacs.StudyBrowserView.ViewModels.DesignData.Filters.FilterControls.FilterSubElements
{
    public class DesignFilterGroupMultiSelectViewModel : FilterGroupMultiSelectViewModel
    {
        #region Methods

        public DesignFilterGroupMultiSelectViewModel()
        {
            FilterName = "Data Sources";
            // The first entry, "(None)", is flagged ClearAllOption. Of the four named sources
            // after it, the first and third are preselected, giving a mix of checked and unchecked
            // rows.
            OptionList = new ObservableCollection<FilterGroupOption>
		                 	{
                                 new FilterGroupOption
                                     {
		                 			OptionName = "(None)",
                                     ClearAllOption = true
		                 			},
		                 		new FilterGroupOption
		                 			{
		                 			OptionName = "ArchiveA",
		                 			Selected = true
		                 			},
		                 		new FilterGroupOption
		                 			{
		                 			OptionName = "ServerB01",
		                 			Selected = false
		                 			},
                                new FilterGroupOption
		                 			{
		                 			OptionName = "ArchiveC",
		                 			Selected = true
		                 			},
                                new FilterGroupOption
		                 			{
		                 			OptionName = "LocalHost",
		                 			Selected = false
		                 			},
		                 	};
        }

        #endregion
    }
}
