/*
 * Presets HPLayoutItemViewModel with one fixed, selected layout of six boxes and a height of 160,
 * without any data source. The constructor builds an HPLayoutPanelImage and passes it a list of
 * box descriptions through AddDisplaySetSequence. Only then does it assign the filled panel to
 * HpLayoutPanelImage.
 */
using System.Collections.Generic;
using System.Drawing;
using Meltavex.Pacs.StudyBrowserView.Models.HPLayouts;
using Meltavex.Pacs.StudyBrowserView.ViewModels.HPLayouts;

namespace Meltavex.Pacs.StudyBrowserView.ViewModels.DesignData.HPLayouts
{
    public class DesignHPLayoutItemViewModel : HPLayoutItemViewModel
    {
        public DesignHPLayoutItemViewModel()
        {
            // The first argument is 1 and the second is null. DesignHPLayoutPanelViewModel opens
            // its first layout with the same call.
            var hpPanel = new HPLayoutPanelImage(1, null);
            var seq = new List<HPLayoutImageBoxesSequence>
            {
                new HPLayoutImageBoxesSequence
                {
                    // Box coordinates lie between 0 and 1, and the six rectangles cover the unit
                    // square without overlap. Two 0.5 by 0.5 boxes fill the left half, two 0.25 by
                    // 0.5 boxes fill the top right, and two 0.5 by 0.25 boxes fill the bottom
                    // right. Their areas add to 0.25+0.25+4×0.125 = 1. Every box has
                    // TiledDimensions 1 by 1.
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
            // The box list goes into the panel before the panel is handed to HpLayoutPanelImage,
            // so the item receives a panel that already holds its six boxes.
            hpPanel.AddDisplaySetSequence(seq, null);
            Selected = true;
            HpLayoutPanelImage = hpPanel;
            // The value 160 matches HpLayoutPanelHeight in DesignHPLayoutPanelViewModel, whose
            // items copy that same value.
            HpSeriesStudyItemHeight = 160;
        }
    }
}
