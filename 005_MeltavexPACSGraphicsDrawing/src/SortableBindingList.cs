/*
 * A BindingList that can be reordered in place by an IComparer or a Comparison; a sort requested
 * through data binding uses the default ordering of T.
 */
using System.ComponentModel;
using System.Collections.Generic;

namespace Meltavex.PACS.Graphics.Drawing {
public class SortableBindingList<T> : BindingList<T> {
    public void Sort() {
        sort(null, null);
    }
    public void Sort(IComparer<T> p_Comparer) {
        sort(p_Comparer, null);
    }
    public void Sort(System.Comparison<T> p_Comparison) {
        sort(null, p_Comparison);
    }
    /// <summary>
    /// Sorts a copy, then refills the list with notifications off, so clients see one Reset rather
    /// than a change per item; the earlier RaiseListChangedEvents value is restored even if
    /// refilling throws. A null comparer means T's default comparison.
    /// </summary>
    private void sort(IComparer<T> p_Comparer, System.Comparison<T> p_Comparison) {
        List<T> _list = new List<T>();

        foreach (var item in Items) {
            _list.Add(item);
        }

        if (p_Comparison == null) {
            _list.Sort(p_Comparer);
        } else {
            _list.Sort(p_Comparison);
        }

        var raiseListChanged = RaiseListChangedEvents;
        RaiseListChangedEvents = false;
        try {
            ClearItems();
            _list.ForEach(item => { Add(item); });
        }
        finally {
            RaiseListChangedEvents = raiseListChanged;
            ResetBindings();
        }
    }

    protected override bool SupportsSearchingCore {
        get { return true; }
    }


    /// <summary>
    /// The property and direction are ignored; every binding sort uses the default ordering.
    /// </summary>
    protected override void ApplySortCore(PropertyDescriptor prop, ListSortDirection direction) {
        Sort();
    }
}
}
