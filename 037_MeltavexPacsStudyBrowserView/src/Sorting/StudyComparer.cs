using System;
using Meltavex.Pacs.StudyBrowserView.UI_Tools.Sorting;

namespace Meltavex.Pacs.StudyBrowserView.Sorting
{
    /// <summary>
    /// Sort order of a study grid (BrowserStudyModel rows). The related-studies grids group their
    /// rows, and a custom sort replaces the view's GroupName sort description, so for them the
    /// comparer keeps each group together before applying the column priorities.
    /// </summary>
    public class StudyComparer : SortPriorityComparer
    {
        private readonly bool _groupFirst;

        public StudyComparer(bool groupFirst)
        {
            _groupFirst = groupFirst;
        }

        public override int Compare(object x, object y)
        {
            if (_groupFirst)
            {
                var xGroup = x as IGroupable;
                var yGroup = y as IGroupable;
                if (xGroup != null && yGroup != null)
                {
                    var result = String.Compare(xGroup.GroupName, yGroup.GroupName, StringComparison.Ordinal);
                    if (result != 0)
                    {
                        return result;
                    }
                }
            }
            return base.Compare(x, y);
        }
    }
}
