/*
 * Holds anatomic location rows (ID, name, organ system) loaded for a filter list, and can hand the
 * whole message straight back to that list.
 */
using System.Collections.Generic;
using Meltavex.Pacs.StudyBrowserView.ViewModels.Filters.FilterControls.FilterLists;

namespace Meltavex.Pacs.StudyBrowserView.Messages.MessageDataTypes.Filters.AnatomicLocation
{
    public class AnatomicLocationInfo
    {
        public int ID;
        public string AnatomicName;
        public string OrganSystem;
    }

    public class AnatomicLocationListData : IDirectedCall
    {
        public List<AnatomicLocationInfo> AnatomicLocationList;
        public FilterListViewModel FilterList;

        /// <summary>
        /// True only when a target filter list is set; when it is null, Execute does nothing and
        /// the caller must deliver the data another way.
        /// </summary>
        public bool UseDirectCall { get { return FilterList != null; } }

        public void Execute()
        {
            if (FilterList != null)
            {
                FilterList.OnAnatomicLocationDataLoaded(this);
            }
        }
    }
}
