/*
 * Covers two browser comparers. SeriesComparer keeps a first and a second sort column, which
 * ChangeSortPriority reorders. StudyComparer, when built with true, orders studies by group before
 * the chosen column.
 */
using System.Collections.Generic;
using System.ComponentModel;
using Meltavex.Pacs.StudyBrowserView.Messages.MessageDataTypes.Sorting;
using Meltavex.Pacs.StudyBrowserView.Models.Series;
using Meltavex.Pacs.StudyBrowserView.Models.Studies;
using Meltavex.Pacs.StudyBrowserView.Sorting;
using Xunit;

namespace Meltavex.Tests.StudyBrowser
{
    public class SortComparerTests
    {
        [Fact]
        public void ANewColumnBecomesFirstPriorityAndTheOldFirstBreaksTies()
        {
            var comparer = new SeriesComparer();
            comparer.ChangeSortPriority(new SortingData { SortColumn = "ImageCount", Direction = ListSortDirection.Descending });
            // After this call Modality is first and ImageCount, the previous first column, is
            // second.
            comparer.ChangeSortPriority(new SortingData { SortColumn = "Modality", Direction = ListSortDirection.Ascending });
            // Clicking the first column again only changes its direction.
            comparer.ChangeSortPriority(new SortingData { SortColumn = "Modality", Direction = ListSortDirection.Ascending });

            Assert.Equal("Modality", comparer.FirstSortOrder.SortColumn);
            Assert.Equal("ImageCount", comparer.SecondSortOrder.SortColumn);

            var series = new List<BrowserSeriesModel>
            {
                new BrowserSeriesModel { Modality = "MR", ImageCount = 5 },
                new BrowserSeriesModel { Modality = "CT", ImageCount = 2 },
                new BrowserSeriesModel { Modality = "MR", ImageCount = 9 },
            };
            // Modality ascending puts CT/2 first. The two MR rows tie, and ImageCount descending
            // puts 9 before 5.
            series.Sort(comparer.Compare);

            Assert.Equal(new[] { "CT/2", "MR/9", "MR/5" }, series.ConvertAll(s => s.Modality + "/" + s.ImageCount).ToArray());
        }

        [Fact]
        public void RelatedStudyGridsKeepEachGroupTogetherBeforeTheColumnOrder()
        {
            var grouped = new StudyComparer(true);
            var plain = new StudyComparer(false);
            var sort = new SortingData { SortColumn = "StudyDescription", Direction = ListSortDirection.Ascending };
            grouped.SetPriority(sort, null);
            plain.SetPriority(sort, null);
            var inOthers = new BrowserStudyModel { StudyDescription = "B", GroupName = "Others" };
            var inSame = new BrowserStudyModel { StudyDescription = "A", GroupName = "Same Modality" };

            // Without grouping only the description counts, so A comes before B.
            Assert.True(plain.Compare(inSame, inOthers) < 0);
            // With grouping, the Others study sorts ahead of the Same Modality one even though its
            // description B comes later.
            Assert.True(grouped.Compare(inOthers, inSame) < 0);
        }
    }
}
