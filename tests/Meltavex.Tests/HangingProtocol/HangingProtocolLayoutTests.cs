/*
 * Tests hanging-protocol layout on a two-group definition: group 1 has two display sets on the
 * left and right halves, and group 2 has one covering the whole surface. The first test drives
 * DisplaySurfaceContentController with a stub image-box factory and checks which boxes each
 * selected group produces. The second test runs DicomFileFilterComparer.IsMemberOf on in-memory
 * DicomFiles to check which series each display set picks.
 */
using System;
using System.Drawing;
using System.Linq;
using Meltavex.Applications.PacsViewer.DicomViewer;
using Meltavex.Common.DicomData;
using Meltavex.Pacs.HangingProtocol;
using Meltavex.Pacs.HangingProtocol.Controllers;
using Meltavex.Pacs.HangingProtocol.Managers;
using Meltavex.Pacs.ViewerCore;
using Xunit;
using Tags = Meltavex.Common.DicomData.VrDictionary.Tags;

namespace Meltavex.Tests.HangingProtocol
{
    /// <summary>
    /// A hanging protocol definition (033) as the viewer lays it out: the display surface controller
    /// with its image box lifetime manager makes one image box per box the selected presentation
    /// group names, and each display set takes the series its filter picks.
    /// </summary>
    [Collection("WinForms")]
    public class HangingProtocolLayoutTests
    {
        /// <summary>
        /// The smallest concrete definition: CreateInstance returns another Protocol, so the base
        /// type can make new instances of this same type.
        /// </summary>
        private sealed class Protocol : HangingProtocolDefinition
        {
            protected override HangingProtocolDefinition CreateInstance()
            {
                return new Protocol();
            }
        }

        /// <summary>
        /// A tiled image box that draws nothing and ignores every command, so layout can run
        /// without any image content.
        /// </summary>
        private sealed class TestImageBox : ImageBoxControl
        {
            public override SeriesViewMode ViewMode
            {
                get { return SeriesViewMode.Tiled; }
            }

            public override void PerformOperation(ref ImageBoxCommand command)
            {
            }
        }

        private sealed class TestImageBoxFactory : IImageBoxControlFactory
        {
            public ImageBoxControl Create(Guid uid)
            {
                // Only the tiled box uid yields a box; any other uid gets null.
                return uid == ImageBoxControlUIDs.TiledImageBoxUID ? new TestImageBox() : null;
            }
        }

        /// <summary>
        /// The display set keeps a series only if its Series Description is a member of the given
        /// value. Its single image box sits at position, given as fractions of the surface, where
        /// (0, 0, 0.5, 1) is the left half.
        /// </summary>
        private static DisplaySetDefinition DisplaySet(uint number, string seriesDescription, RectangleF position)
        {
            var selector = new SelectorAttribute { Attribute = (uint)Tags.SeriesDescription, AttributeVR = VR.LO };
            selector.AddLOValue(seriesDescription);
            var displaySet = new DisplaySetDefinition { Number = number, ImageSetNumber = 1 };
            // With Ignore, the filter is decided by the Series Description value alone.
            displaySet.FilterOperationsSequence.Add(new FilterOperation { SelectorAttribute = selector, Operator = FilterByOperator.MemberOf, FilterByAttributePresence = FilterByAttributePresence.Ignore });
            displaySet.ImageBoxesSequence.Add(new ImageBoxDefinition { SpatialPosition = position });
            return displaySet;
        }

        // Group 1: AXIAL on the left half, CORONAL on the right half; group 2: SAGITTAL over the whole surface.
        private static Protocol TwoGroupProtocol()
        {
            var hp = new Protocol { Name = "two groups" };
            var first = new DisplaySetPresentationGroupDefinition { Number = 1 };
            first.DisplaySetsSequence.Add(DisplaySet(1, "AXIAL", new RectangleF(0, 0, 0.5f, 1)));
            first.DisplaySetsSequence.Add(DisplaySet(2, "CORONAL", new RectangleF(0.5f, 0, 0.5f, 1)));
            var second = new DisplaySetPresentationGroupDefinition { Number = 2 };
            second.DisplaySetsSequence.Add(DisplaySet(1, "SAGITTAL", new RectangleF(0, 0, 1, 1)));
            hp.PresentationGroupsSequence.Add(first);
            hp.PresentationGroupsSequence.Add(second);
            return hp;
        }

        /// <summary>
        /// Holds just the series UID, the description the filters test, and a modality.
        /// </summary>
        private static DicomFile Image(string seriesUid, string seriesDescription)
        {
            var file = new DicomFile();
            file.DataSet.Add(new Element(Tags.SeriesInstanceUid, VR.UI, seriesUid));
            file.DataSet.Add(new Element(Tags.SeriesDescription, VR.LO, seriesDescription));
            file.DataSet.Add(new Element(Tags.Modality, VR.CS, "MR"));
            return file;
        }

        [Fact]
        public void SelectedGroupLaysOutItsImageBoxesAndTheNextGroupReplacesThem()
        {
            // The layout manager places the boxes on the viewer's monitors: behind the licence check.
            Meltavex.Tests.PacsViewer.ViewerBehindTheCheck.Run(() =>
            {
                // Start runs first, because the layout manager places boxes on the viewer's
                // monitors.
                Meltavex.Tests.PacsViewer.ViewerBehindTheCheck.Start();
                var hp = new HangingProtocolDefinitionViewModel(TwoGroupProtocol());
                var surface = new DisplaySurfaceContentController(new StudyPresenterDisplaySurface(),
                                                                  new ImageBoxControlLifetimeManager(new TestImageBoxFactory()), new ImageBoxControlLayoutManager());

                // Assigning the group is what makes the controller create and place one box per
                // image-box definition in that group.
                surface.DisplaySetPresentationGroup = hp.SelectedPresentationGroup;

                Assert.Equal(1u, hp.SelectedPresentationGroup.Number);
                // Sorting by X makes the check independent of the order in which the controller
                // lists its boxes.
                Assert.Equal(new[] { new RectangleF(0, 0, 0.5f, 1), new RectangleF(0.5f, 0, 0.5f, 1) },
                             surface.ImageBoxControls.Select(o => o.SpatialPosition).OrderBy(o => o.X).ToArray());

                Assert.True(hp.SelectNextDisplaySetPresentationGroup.CanExecute(null));
                hp.SelectNextDisplaySetPresentationGroup.Execute(null);
                // Executing the command only changes SelectedPresentationGroup; the surface lays
                // out the new group only once it is assigned again.
                surface.DisplaySetPresentationGroup = hp.SelectedPresentationGroup;

                Assert.Equal(2u, hp.SelectedPresentationGroup.Number);
                // Group 2's single full-surface box replaces group 1's two boxes.
                Assert.Equal(new[] { new RectangleF(0, 0, 1, 1) }, surface.ImageBoxControls.Select(o => o.SpatialPosition).ToArray());
                // The last group has no next one.
                Assert.False(hp.SelectNextDisplaySetPresentationGroup.CanExecute(null));
            });
        }

        [Fact]
        public void EachDisplaySetTakesTheSeriesItsFilterPicksAndANonMatchingFilterTakesNone()
        {
            var hp = TwoGroupProtocol();
            var axial = Image("1.2.3.1", "AXIAL");
            var coronal = Image("1.2.3.2", "CORONAL");
            var series = new[] { axial, coronal };

            var first = hp.PresentationGroupsSequence[0].DisplaySetsSequence;
            // Each display set of group 1 keeps exactly the one file whose description matches its
            // filter.
            Assert.Equal(new[] { axial }, series.Where(f => DicomFileFilterComparer.IsMemberOf(first[0], f)).ToArray());
            Assert.Equal(new[] { coronal }, series.Where(f => DicomFileFilterComparer.IsMemberOf(first[1], f)).ToArray());

            // No series of the study is SAGITTAL: the display set of group 2 gets nothing.
            var sagittal = hp.PresentationGroupsSequence[1].DisplaySetsSequence[0];
            Assert.Empty(series.Where(f => DicomFileFilterComparer.IsMemberOf(sagittal, f)));
        }
    }
}
