namespace Meltavex.Pacs.StudyBrowserView.ViewModels.HPLayouts
{
    using System;

    using Meltavex.Pacs.StudyBrowserView.Models.HPLayouts;
    using Meltavex.Pacs.StudyBrowserView.Views.Styles.Sizes;

    using Meltavex.Shared.Messaging;

    /// <summary>
    /// Layout button sizing: height is capped at MaximumHpHeight, width follows height at a 1:1
    /// aspect ratio, and changes under the tolerance are ignored.
    /// </summary>
    public class HPLayoutItemViewModel : NotifyPropertyObject
    {
        #region members

        private const int MaximumHpHeight = 208;
        
        private readonly double _aspectRatio = 1;
        private readonly double _tolerance = .001;

        private HPLayoutPanelImage _hpLayoutPanelImage;
        private bool _selected;
        private double _hpSeriesStudyItemHeight;
        private double _hpSeriesStudyItemWidth;
        private uint _hpSeriesStudyNumber;

        #endregion

        #region Properties

        public CurrentSizes CurrentSizes { get; set; }

        /// <summary>
        /// Get or set the corresponding HP Layout Image
        /// </summary>
        public HPLayoutPanelImage HpLayoutPanelImage
        {
            get { return _hpLayoutPanelImage; }
            set 
            {
                // Value must be non-null; its image number is copied into HpSeriesStudyNumber.
                if (_hpLayoutPanelImage != value)
                {
                    _hpLayoutPanelImage = value;
                    HpSeriesStudyNumber = _hpLayoutPanelImage.HpLayoutImageNumber;
                    RaisePropertyChanged(() => HpLayoutPanelImage);
                }
            }
        }
        
        /// <summary>
        /// True if LCD index (HP Layout slot for this hp button) matches current LPD Index
        /// </summary>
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

        /// <summary>
        /// Get or set the hp series/study item height
        /// </summary>
        public double HpSeriesStudyItemHeight
        {
            get { return _hpSeriesStudyItemHeight; }
            set
            {
                // this property gets set everytime a new height is calculated
                // although the values are usually within a fraction of each other
                // make sure that the value really needs to be updated before raising the property 
                // changed events
                if (value > MaximumHpHeight)
                {
                    value = MaximumHpHeight;
                }

                if (Math.Abs(_hpSeriesStudyItemHeight - value) > _tolerance)
                {
                    _hpSeriesStudyItemHeight = value;
                    // Width is updated before its height notification is raised, so listeners see
                    // both values in step.
                    HpSeriesStudyItemWidth = value;
                    RaisePropertyChanged(() => HpSeriesStudyItemHeight);
                }
            }
        }

        /// <summary>
        /// Hp Series item width
        /// </summary>
        public double HpSeriesStudyItemWidth
        {
            get { return _hpSeriesStudyItemWidth; }
            private set
            {
                if (Math.Abs(_hpSeriesStudyItemWidth - value) > _tolerance)
                {
                    // Width is always computed from the stored height times _aspectRatio; the
                    // passed value only decides whether to update.
                    _hpSeriesStudyItemWidth = _hpSeriesStudyItemHeight * _aspectRatio;
                    RaisePropertyChanged(() => HpSeriesStudyItemWidth);
                }
            }
        }

        /// <summary>
        /// Corresponding image in the hp layout
        /// </summary>
        public uint HpSeriesStudyNumber
        {
            get { return _hpSeriesStudyNumber; }
            set
            {
                if (_hpSeriesStudyNumber != value)
                {
                    _hpSeriesStudyNumber = value;
                    RaisePropertyChanged(() => HpSeriesStudyNumber);
                }
            }
        }
        #endregion
        
        /// <summary>
        /// Constructor
        /// </summary>
        public HPLayoutItemViewModel()
        {
            CurrentSizes = new CurrentSizes();
        }
    }
}
