/*
 * Carries a file explorer filter request: a list of filter group types and an optional callback
 * that receives an error object.
 */
using System;
using System.Collections.Generic;
using Meltavex.Pacs.StudyBrowserView.ViewModels.Filters.FilterControls.FilterSubElements;

namespace Meltavex.Pacs.StudyBrowserView.Messages.FileExplorer
{
    public class FileExplorerFilterRequestMessage
    {
        public List<FilterGroupMultiSelectViewModel.FilterGroupTypes> FilterTypes;
        public Action<object> ErrorAction;
    }
}
