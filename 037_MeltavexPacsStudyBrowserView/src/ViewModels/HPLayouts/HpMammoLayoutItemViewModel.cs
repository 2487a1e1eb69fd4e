/*
 * Holds one mammography layout item's panel image, its selection flag and its display size for
 * binding. Setting the height clamps it to 208 and then derives the width as height times 4/3,
 * truncated to an int. The width has no public setter, so it changes only through the height.
 */
using System.Windows;
using System.Linq.Expressions;
using Meltavex.Pacs.StudyBrowserView.Models.HPLayouts;
using Meltavex.Pacs.StudyBrowserView.Views.Styles.Sizes;
using Meltavex.Shared.Messaging;

namespace Meltavex.Pacs.StudyBrowserView.ViewModels.HPLayouts
{
    public class HpMammoLayoutItemViewModel : NotifyPropertyObject
    {
        private HpMammoLayoutPanelImage _mammoPanelImage;
        private bool _selected;
        private int _hpMammoItemHeight;
        private int _hpMammoItemWidth;

        /// <summary>
        /// Upper bound for HpMammoItemHeight; larger values are cut down to it, so 300 becomes 208.
        /// </summary>
        private const int MaximumHpHeight = 208;

        public CurrentSizes CurrentSizes { get; set; }
        /// <summary>
        /// Width-to-height ratio used by the width setter.
        /// </summary>
        private readonly double _aspectRatio = 4.0/3.0;
        public HpMammoLayoutItemViewModel()
        {
            CurrentSizes = new CurrentSizes();
        }

        public HpMammoLayoutPanelImage MammoPanelImage
        {
            get { return _mammoPanelImage; }
            set
            {
                if (_mammoPanelImage != value)
                {
                    _mammoPanelImage = value;
                    RaisePropertyChanged(() => MammoPanelImage);
                }
            }
        }

        public bool Selected
        {
            get { return _selected; }
            set
            {
                if (_selected != value)
                {
                    _selected = value;
                    RaisePropertyChanged(() => Selected);
                }
            }
        }

        public int HpMammoItemHeight
        {
            get { return _hpMammoItemHeight; }
            set
            {
                if (value > MaximumHpHeight)
                {
                    value = MaximumHpHeight;
                }
                if (_hpMammoItemHeight != value)
                {
                    // The field is set before HpMammoItemWidth because the width setter reads
                    // _hpMammoItemHeight rather than its argument.
                    _hpMammoItemHeight = value;
                    HpMammoItemWidth = value;
                    RaisePropertyChanged(() => HpMammoItemHeight);
                }
            }
        }

        public int HpMammoItemWidth
        {
            get { return _hpMammoItemWidth; }
            private set
            {
                if (_hpMammoItemWidth != value)
                {
                    // For example, a height of 150 gives a width of 200, and a height of 208 gives
                    // 277 after 277.33 is truncated.
                    _hpMammoItemWidth = (int)(_hpMammoItemHeight * _aspectRatio);
                    RaisePropertyChanged(() => HpMammoItemWidth);
                }
            }
        }
    }
}
