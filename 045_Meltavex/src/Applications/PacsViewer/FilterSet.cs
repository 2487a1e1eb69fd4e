/*
 * Holds a named list of SavedFilter entries and converts it to and from FilterSetPreferences for
 * storage. ToString supplies the name shown in drop-downs and captions.
 */
using System.Collections.Generic;
using Meltavex.Applications.PacsViewer.AppCore.Options;

namespace Meltavex.Applications.PacsViewer
{
    public class FilterSet
    {
        public string Name;
        private List<SavedFilter> _filters = new List<SavedFilter>();

        public FilterSet() { }

        public FilterSet(FilterSetPreferences prefs)
            : this()
        {
            Preferences = prefs;
        }

        public SavedFilter[] Filters { 
            get
            {
                // Returns a new array, so changing the returned array does not alter the set; use
                // the setter to replace the contents.
                return _filters.ToArray();
            }
            set
            {
                // Replaces all filters; a null value makes AddRange throw after the list has
                // already been cleared.
                _filters.Clear();
                _filters.AddRange(value);
            }
        }

        public FilterSetPreferences Preferences
        {
            get
            {
                // Builds a new preferences object on every read, with one SingleFilterPreferences
                // per saved filter holding its filter preferences and visibility list.
                FilterSetPreferences prefs = new FilterSetPreferences();
                List<SingleFilterPreferences> filterList = new List<SingleFilterPreferences>();
                foreach (SavedFilter sf in _filters)
                {
                    SingleFilterPreferences sfpref = new SingleFilterPreferences();
                    sfpref.FilterPreferences = sf.filter.Preferences;
                    sfpref.VisibleFiltersList = sf.filterVisible;
                    filterList.Add(sfpref);
                }
                prefs.FilterSetsPrefs = filterList.ToArray();
                prefs.Name = this.Name;
                return prefs;
            }
            set
            {
                FilterSetPreferences prefs = value;
                this.Name = prefs.Name;
                // Appends to the existing filters rather than clearing them first, and takes the
                // name from the preferences.
                foreach (SingleFilterPreferences sfp in prefs.FilterSetsPrefs)
                {
                    Filter f = new Filter();
                    f.Preferences = sfp.FilterPreferences;
                    SavedFilter sf = new SavedFilter(f, sfp.VisibleFiltersList);
                    _filters.Add(sf);
                }
            }
        }

        public override string ToString()
        {
            // May be null when no name has been set.
            return Name;
        }
    }
}
