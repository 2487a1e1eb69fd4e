/*
 * A BindingList that keeps a Comparison supplied at construction, reports search support to
 * binders, and whose sort override leaves the order unchanged.
 */
using System.ComponentModel;

namespace Meltavex.PACS.Graphics.Drawing {
public class SortingBindList<T> : BindingList<T> {
    private System.Comparison<T> _comparison;

    public SortingBindList(System.Comparison<T> comparison)
        : base() {
        _comparison = comparison;
    }

    protected override bool SupportsSearchingCore {
        get { return true; }
    }


    protected override void ApplySortCore(PropertyDescriptor prop, ListSortDirection direction) {
    }
}
}
