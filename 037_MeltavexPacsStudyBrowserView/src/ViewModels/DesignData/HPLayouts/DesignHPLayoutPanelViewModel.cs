/*
 * Presets HPLayoutPanelViewModel with a title, visible menu controls, a height of 160 and a fixed
 * gallery of nine layouts, without any data source. For each layout the constructor repeats one
 * pattern. It creates an HPLayoutPanelImage whose first argument counts from 1 to 9 and fills a
 * list of HPLayoutImageBoxesSequence entries. It passes that list to AddDisplaySetSequence, wraps
 * the panel in a new HPLayoutItemViewModel and adds the item to HpLayoutItemViewModels. The
 * collection and the height must both be set before the first item is built.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Windows;
using Meltavex.Pacs.StudyBrowserView.Models.HPLayouts;
using Meltavex.Pacs.StudyBrowserView.ViewModels.HPLayouts;
using Size = System.Drawing.Size;

namespace Meltavex.Pacs.StudyBrowserView.ViewModels.DesignData.HPLayouts
{
    public class DesignHPLayoutPanelViewModel : HPLayoutPanelViewModel
    {
        public DesignHPLayoutPanelViewModel()
        {
            // A fresh, empty collection replaces any collection the base created. After the
            // constructor it holds exactly the nine items added below, in the order 1 to 9.
            HpLayoutItemViewModels = new ObservableCollection<HPLayoutItemViewModel>();
            // This must be set before any item is built, because each item copies
            // HpLayoutPanelHeight into HpSeriesStudyItemHeight when it is created. Moving this
            // line lower would give the earlier items whatever value the property held before.
            HpLayoutPanelHeight = 160;
            // The title and MenuControlsVisiblility are plain values set once; they do not depend
            // on the layouts built below.
            LayoutForTitle = "Layouts for: Design Layout";
            MenuControlsVisiblility = Visibility.Visible;
            // Layout 1 repeats the six-box arrangement of DesignHPLayoutItemViewModel exactly. It
            // has two half-width boxes stacked on the left, two quarter-width boxes in the top
            // right and two quarter-height boxes in the bottom right.
            var hpPanel = new HPLayoutPanelImage(1, null);
            var seq = new List<HPLayoutImageBoxesSequence>
            {
                new HPLayoutImageBoxesSequence
                {
                    // Positions are fractions between 0 and 1. Here the six areas add to
                    // 0.25+0.25+0.125×4 = 1, so the boxes meet without gaps or overlap.
                    LayoutType = "Tiled",
                    SpatialPosition = new RectangleF { X = 0, Y = 0, Width = 0.5f, Height = 0.5f },
                    TiledDimensions = new Size { Width = 1, Height = 1 }
                },
                new HPLayoutImageBoxesSequence
                {
                    LayoutType = "Tiled",
                    SpatialPosition = new RectangleF { X = 0, Y = 0.5f, Width = 0.5f, Height = 0.5f },
                    TiledDimensions = new Size { Width = 1, Height = 1 }
                },
                new HPLayoutImageBoxesSequence
                {
                    LayoutType = "Tiled",
                    SpatialPosition = new RectangleF { X = 0.5f, Y = 0, Width = 0.25f, Height = 0.5f },
                    TiledDimensions = new Size { Width = 1, Height = 1 }
                },
                new HPLayoutImageBoxesSequence
                {
                    LayoutType = "Tiled",
                    SpatialPosition = new RectangleF { X = 0.75f, Y = 0, Width = 0.25f, Height = 0.5f },
                    TiledDimensions = new Size { Width = 1, Height = 1 }
                },
                new HPLayoutImageBoxesSequence
                {
                    LayoutType = "Tiled",
                    SpatialPosition = new RectangleF { X = 0.5f, Y = 0.5f, Width = 0.5f, Height = 0.25f },
                    TiledDimensions = new Size { Width = 1, Height = 1 }
                },
                new HPLayoutImageBoxesSequence
                {
                    LayoutType = "Tiled",
                    SpatialPosition = new RectangleF { X = 0.5f, Y = 0.75f, Width = 0.5f, Height = 0.25f },
                    TiledDimensions = new Size { Width = 1, Height = 1 }
                }
            };
            // The list is passed to the panel before the panel is wrapped in an item, so each item
            // receives a panel that already holds its boxes.
            hpPanel.AddDisplaySetSequence(seq, null);
            // HpSeriesStudyItemHeight reads the 160 set at the top of the constructor, and the
            // same pattern recurs for all nine items.
            var item = new HPLayoutItemViewModel
            {
                HpLayoutPanelImage = hpPanel,
                HpSeriesStudyItemHeight = HpLayoutPanelHeight
            };
            HpLayoutItemViewModels.Add(item);
            // Reassigning hpPanel and seq binds the locals to new objects and leaves the first
            // item's property untouched, so the earlier item keeps its own panel.
            hpPanel = new HPLayoutPanelImage(2, null);
            seq = new List<HPLayoutImageBoxesSequence>
            {
                new HPLayoutImageBoxesSequence
                {
                    // Layout 2 is eight boxes, each 0.25 wide, in columns starting at 0, 0.25, 0.5
                    // and 0.75. The rows split at 0.5003318 rather than 0.5. The upper height
                    // 0.5003318 plus the lower height 0.4996682 makes 1, so the rows still meet.
                    // The boxes are listed as the left 2 by 2 block first, then the right block,
                    // not row by row.
                    LayoutType = "Tiled",
                    SpatialPosition = new RectangleF { X = 0, Y = 0, Width = 0.25f, Height = 0.5003318f },
                    TiledDimensions = new Size { Width = 1, Height = 1 }
                },
                new HPLayoutImageBoxesSequence
                {
                    LayoutType = "Tiled",
                    SpatialPosition = new RectangleF { X = 0.25f, Y = 0, Width = 0.25f, Height = 0.5003318f },
                    TiledDimensions = new Size { Width = 1, Height = 1 }
                },
                new HPLayoutImageBoxesSequence
                {
                    LayoutType = "Tiled",
                    SpatialPosition = new RectangleF { X = 0, Y = 0.5003318f, Width = 0.25f, Height = 0.4996682f },
                    TiledDimensions = new Size { Width = 1, Height = 1 }
                },
                new HPLayoutImageBoxesSequence
                {
                    LayoutType = "Tiled",
                    SpatialPosition = new RectangleF { X = 0.25f, Y = 0.5003318f, Width = 0.25f, Height = 0.4996682f },
                    TiledDimensions = new Size { Width = 1, Height = 1 }
                },
                new HPLayoutImageBoxesSequence
                {
                    LayoutType = "Tiled",
                    SpatialPosition = new RectangleF { X = 0.5f, Y = 0f, Width = 0.25f, Height = 0.5003318f },
                    TiledDimensions = new Size { Width = 1, Height = 1 }
                },
                new HPLayoutImageBoxesSequence
                {
                    LayoutType = "Tiled",
                    SpatialPosition = new RectangleF { X = 0.75f, Y = 0f, Width = 0.25f, Height = 0.5003318f },
                    TiledDimensions = new Size { Width = 1, Height = 1 }
                },
                new HPLayoutImageBoxesSequence
                {
                    LayoutType = "Tiled",
                    SpatialPosition = new RectangleF { X = 0.5f, Y = 0.5003318f, Width = 0.25f, Height = 0.4996682f },
                    TiledDimensions = new Size { Width = 1, Height = 1 }
                },
                new HPLayoutImageBoxesSequence
                {
                    LayoutType = "Tiled",
                    SpatialPosition = new RectangleF { X = 0.75f, Y = 0.5003318f, Width = 0.25f, Height = 0.4996682f },
                    TiledDimensions = new Size { Width = 1, Height = 1 }
                }
            };
            // This is the same hand-off as for layout 1: the eight boxes go into this new panel
            // before it is wrapped in an item.
            hpPanel.AddDisplaySetSequence(seq, null);
            item = new HPLayoutItemViewModel
            {
                HpLayoutPanelImage = hpPanel,
                HpSeriesStudyItemHeight = HpLayoutPanelHeight
            };
            HpLayoutItemViewModels.Add(item);
            hpPanel = new HPLayoutPanelImage(3, null);
            seq = new List<HPLayoutImageBoxesSequence>
            {
                new HPLayoutImageBoxesSequence
                {
                    // Layout 3 splits the panel into four equal quadrants, listed top left, top
                    // right, bottom left, bottom right.
                    LayoutType = "Tiled",
                    SpatialPosition = new RectangleF { X = 0, Y = 0, Width = 0.5f, Height = 0.5f },
                    TiledDimensions = new Size { Width = 1, Height = 1 }
                },
                new HPLayoutImageBoxesSequence
                {
                    LayoutType = "Tiled",
                    SpatialPosition = new RectangleF { X = 0.5f, Y = 0, Width = 0.5f, Height = 0.5f },
                    TiledDimensions = new Size { Width = 1, Height = 1 }
                },
                new HPLayoutImageBoxesSequence
                {
                    LayoutType = "Tiled",
                    SpatialPosition = new RectangleF { X = 0, Y = 0.5f, Width = 0.5f, Height = 0.5f },
                    TiledDimensions = new Size { Width = 1, Height = 1 }
                },
                new HPLayoutImageBoxesSequence
                {
                    LayoutType = "Tiled",
                    SpatialPosition = new RectangleF { X = 0.5f, Y = 0.5f, Width = 0.5f, Height = 0.5f },
                    TiledDimensions = new Size { Width = 1, Height = 1 }
                }
            };
            // Every remaining layout reuses this four-step sequence; only the panel number, the
            // box list and the resulting item differ.
            hpPanel.AddDisplaySetSequence(seq, null);
            item = new HPLayoutItemViewModel
            {
                HpLayoutPanelImage = hpPanel,
                HpSeriesStudyItemHeight = HpLayoutPanelHeight
            };
            HpLayoutItemViewModels.Add(item);
            hpPanel = new HPLayoutPanelImage(4, null);
            seq = new List<HPLayoutImageBoxesSequence>
            {
                new HPLayoutImageBoxesSequence
                {
                    // Layout 4 is two full-height halves side by side, each 0.5 wide.
                    LayoutType = "Tiled",
                    SpatialPosition = new RectangleF { X = 0, Y = 0, Width = 0.5f, Height = 1 },
                    TiledDimensions = new Size { Width = 1, Height = 1 }
                },
                new HPLayoutImageBoxesSequence
                {
                    LayoutType = "Tiled",
                    SpatialPosition = new RectangleF { X = 0.5f, Y = 0, Width = 0.5f, Height = 1 },
                    TiledDimensions = new Size { Width = 1, Height = 1 }
                }
            };
            hpPanel.AddDisplaySetSequence(seq, null);
            item = new HPLayoutItemViewModel
            {
                HpLayoutPanelImage = hpPanel,
                HpSeriesStudyItemHeight = HpLayoutPanelHeight
            };
            HpLayoutItemViewModels.Add(item);
            hpPanel = new HPLayoutPanelImage(5, null);
            seq = new List<HPLayoutImageBoxesSequence>
            {
                new HPLayoutImageBoxesSequence
                {
                    // Layout 5 stacks two full-width halves. Only the top half differs, with
                    // TiledDimensions 3 by 1 instead of 1 by 1, so boxes of equal size here carry
                    // different tiling.
                    LayoutType = "Tiled",
                    SpatialPosition = new RectangleF { X = 0, Y = 0, Width = 1f, Height = 0.5f },
                    TiledDimensions = new Size { Width = 3, Height = 1 }
                },
                new HPLayoutImageBoxesSequence
                {
                    LayoutType = "Tiled",
                    SpatialPosition = new RectangleF { X = 0, Y = 0.5f, Width = 1f, Height = 0.5f },
                    TiledDimensions = new Size { Width = 1, Height = 1 }
                }
            };
            hpPanel.AddDisplaySetSequence(seq, null);
            item = new HPLayoutItemViewModel
            {
                HpLayoutPanelImage = hpPanel,
                HpSeriesStudyItemHeight = HpLayoutPanelHeight
            };
            HpLayoutItemViewModels.Add(item);
            hpPanel = new HPLayoutPanelImage(6, null);
            seq = new List<HPLayoutImageBoxesSequence>
            {
                new HPLayoutImageBoxesSequence
                {
                    // Layout 6 uses the same two halves as layout 5 but tiles both of them: 2 by 2
                    // on top and 1 by 3 below.
                    LayoutType = "Tiled",
                    SpatialPosition = new RectangleF { X = 0, Y = 0, Width = 1f, Height = 0.5f },
                    TiledDimensions = new Size { Width = 2, Height = 2 }
                },
                new HPLayoutImageBoxesSequence
                {
                    LayoutType = "Tiled",
                    SpatialPosition = new RectangleF { X = 0, Y = 0.5f, Width = 1f, Height = 0.5f },
                    TiledDimensions = new Size { Width = 1, Height = 3 }
                }
            };
            hpPanel.AddDisplaySetSequence(seq, null);
            item = new HPLayoutItemViewModel
            {
                HpLayoutPanelImage = hpPanel,
                HpSeriesStudyItemHeight = HpLayoutPanelHeight
            };
            HpLayoutItemViewModels.Add(item);
            hpPanel = new HPLayoutPanelImage(7, null);
            seq = new List<HPLayoutImageBoxesSequence>
            {
                new HPLayoutImageBoxesSequence
                {
                    // Layout 7 has two top quarters tiled 3 by 1 and 1 by 3, which swap width and
                    // height. They sit over one full-width bottom half left at 1 by 1.
                    LayoutType = "Tiled",
                    SpatialPosition = new RectangleF { X = 0, Y = 0, Width = 0.5f, Height = 0.5f },
                    TiledDimensions = new Size { Width = 3, Height = 1 }
                },
                new HPLayoutImageBoxesSequence
                {
                    LayoutType = "Tiled",
                    SpatialPosition = new RectangleF { X = 0.5f, Y = 0, Width = 0.5f, Height = 0.5f },
                    TiledDimensions = new Size { Width = 1, Height = 3 }
                },
                new HPLayoutImageBoxesSequence
                {
                    LayoutType = "Tiled",
                    SpatialPosition = new RectangleF { X = 0, Y = 0.5f, Width = 1, Height = 0.5f },
                    TiledDimensions = new Size { Width = 1, Height = 1 }
                }
            };
            hpPanel.AddDisplaySetSequence(seq, null);
            item = new HPLayoutItemViewModel
            {
                HpLayoutPanelImage = hpPanel,
                HpSeriesStudyItemHeight = HpLayoutPanelHeight
            };
            HpLayoutItemViewModels.Add(item);
            hpPanel = new HPLayoutPanelImage(8, null);
            seq = new List<HPLayoutImageBoxesSequence>
            {
                new HPLayoutImageBoxesSequence
                {
                    // Layout 8 is a single box covering the whole panel from 0,0 to 1,1. It has
                    // the largest TiledDimensions in the set, 8 by 6.
                    LayoutType = "Tiled",
                    SpatialPosition = new RectangleF { X = 0, Y = 0, Width = 1f, Height = 1f },
                    TiledDimensions = new Size { Width = 8, Height = 6 }
                }
            };
            hpPanel.AddDisplaySetSequence(seq, null);
            item = new HPLayoutItemViewModel
            {
                HpLayoutPanelImage = hpPanel,
                HpSeriesStudyItemHeight = HpLayoutPanelHeight
            };
            HpLayoutItemViewModels.Add(item);
            hpPanel = new HPLayoutPanelImage(9, null);
            seq = new List<HPLayoutImageBoxesSequence>
            {
                new HPLayoutImageBoxesSequence
                {
                    // Layout 9 is the densest, with fourteen boxes. The grid uses thirds across
                    // (0.3333333 and 0.6666667) and quarters down, and some boxes are halved again
                    // to 0.1666667 wide or 0.125 high. The list runs mostly row by row. Its last
                    // two entries, at 0.1666667,0.25 and 0.5,0.5, belong to earlier rows, so list
                    // order differs from reading order. Those two boxes also carry TiledDimensions
                    // 2 by 3 and 3 by 1.
                    LayoutType = "Tiled",
                    SpatialPosition = new RectangleF { X = 0, Y = 0, Width = 0.3333333f, Height = 0.25f },
                    TiledDimensions = new Size { Width = 1, Height = 1 }
                },
                new HPLayoutImageBoxesSequence
                {
                    LayoutType = "Tiled",
                    SpatialPosition = new RectangleF { X = 0.3333333f, Y = 0, Width = 0.3333333f, Height = 0.25f },
                    TiledDimensions = new Size { Width = 1, Height = 1 }
                },
                new HPLayoutImageBoxesSequence
                {
                    LayoutType = "Tiled",
                    SpatialPosition = new RectangleF { X = 0.6666667f, Y = 0, Width = 0.3333333f, Height = 0.25f },
                    TiledDimensions = new Size { Width = 1, Height = 1 }
                },
                new HPLayoutImageBoxesSequence
                {
                    LayoutType = "Tiled",
                    SpatialPosition = new RectangleF { X = 0, Y = 0.25f, Width = 0.1666667f, Height = 0.25f },
                    TiledDimensions = new Size { Width = 1, Height = 1 }
                },
                new HPLayoutImageBoxesSequence
                {
                    LayoutType = "Tiled",
                    SpatialPosition = new RectangleF { X = 0.3333333f, Y = 0.25f, Width = 0.3333333f, Height = 0.25f },
                    TiledDimensions = new Size { Width = 1, Height = 1 }
                },
                new HPLayoutImageBoxesSequence
                {
                    LayoutType = "Tiled",
                    SpatialPosition = new RectangleF { X = 0.6666667f, Y = 0.25f, Width = 0.3333333f, Height = 0.25f },
                    TiledDimensions = new Size { Width = 1, Height = 1 }
                },
                new HPLayoutImageBoxesSequence
                {
                    LayoutType = "Tiled",
                    SpatialPosition = new RectangleF { X = 0.3333333f, Y = 0.5f, Width = 0.1666667f, Height = 0.125f },
                    TiledDimensions = new Size { Width = 1, Height = 3 }
                },
                new HPLayoutImageBoxesSequence
                {
                    LayoutType = "Tiled",
                    SpatialPosition = new RectangleF { X = 0.6666667f, Y = 0.5f, Width = 0.3333333f, Height = 0.25f },
                    TiledDimensions = new Size { Width = 1, Height = 1 }
                },
                new HPLayoutImageBoxesSequence
                {
                    LayoutType = "Tiled",
                    SpatialPosition = new RectangleF { X = 0, Y = 0.75f, Width = 0.3333333f, Height = 0.25f },
                    TiledDimensions = new Size { Width = 1, Height = 1 }
                },
                new HPLayoutImageBoxesSequence
                {
                    LayoutType = "Tiled",
                    SpatialPosition = new RectangleF { X = 0.3333333f, Y = 0.75f, Width = 0.3333333f, Height = 0.25f },
                    TiledDimensions = new Size { Width = 1, Height = 1 }
                },
                new HPLayoutImageBoxesSequence
                {
                    LayoutType = "Tiled",
                    SpatialPosition = new RectangleF { X = 0.6666667f, Y = 0.75f, Width = 0.3333333f, Height = 0.25f },
                    TiledDimensions = new Size { Width = 1, Height = 1 }
                },
                new HPLayoutImageBoxesSequence
                {
                    LayoutType = "Tiled",
                    SpatialPosition = new RectangleF { X = 0.3333333f, Y = 0.625f, Width = 0.3333333f, Height = 0.125f },
                    TiledDimensions = new Size { Width = 1, Height = 1 }
                },
                new HPLayoutImageBoxesSequence
                {
                    LayoutType = "Tiled",
                    SpatialPosition = new RectangleF { X = 0.1666667f, Y = 0.25f, Width = 0.1666667f, Height = 0.25f },
                    TiledDimensions = new Size { Width = 2, Height = 3 }
                },
                new HPLayoutImageBoxesSequence
                {
                    LayoutType = "Tiled",
                    SpatialPosition = new RectangleF { X = 0.5f, Y = 0.5f, Width = 0.1666667f, Height = 0.125f },
                    TiledDimensions = new Size { Width = 3, Height = 1 }
                }
            };
            // The list is passed whole, like the other eight, so the boxes reach the panel in the
            // order written above.
            hpPanel.AddDisplaySetSequence(seq, null);
            item = new HPLayoutItemViewModel
            {
                HpLayoutPanelImage = hpPanel,
                HpSeriesStudyItemHeight = HpLayoutPanelHeight
            };
            // This is the ninth and last item. HpLayoutItemViewModels now holds nine items, one
            // for each HPLayoutPanelImage numbered 1 to 9.
            HpLayoutItemViewModels.Add(item);
        }
    }
}
