/*
 * Keeps a named, observable worklist of custom query filters. Its name raises change notification
 * only on a real change and also serves as its text form. Clone produces a copy that shares no
 * filter objects with the source.
 */
using System.Collections.ObjectModel;
using Meltavex.Shared.Messaging;

namespace Meltavex.Pacs.StudyBrowserView.Models.Filters
{
    public class AdvancedWorklist : NotifyPropertyObject
    {
        //Unique name necessary, because worklists themselves may contain worklists.
        private string _worklistName;
        public string WorklistName
        {
            get { return _worklistName; }
            set
            {
                if (_worklistName != value)
                {
                    _worklistName = value;
                    RaisePropertyChanged(() => WorklistName);
                }
            }
        }

        /// <summary>
        /// Returns the raw name, which is null until WorklistName is set.
        /// </summary>
        public override string ToString()
        {
            return _worklistName;
        }

        public ObservableCollection<CustomQueryItem> FilterSet { get; set; }

        public AdvancedWorklist Clone()
        {
            AdvancedWorklist newWorklist = new AdvancedWorklist { WorklistName = WorklistName, FilterSet = new ObservableCollection<CustomQueryItem>() };
            // Each filter is cloned rather than shared, so editing the copy leaves this worklist's
            // filters untouched. FilterSet must be non-null here, or the loop throws.
            foreach (CustomQueryItem filter in FilterSet)
            {
                newWorklist.FilterSet.Add(filter.Clone());
            }
            return newWorklist;
        }
    }
}
