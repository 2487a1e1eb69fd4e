/*
 * Holds the display state for one series thumbnail tile. Setting RetrievingImage switches between
 * the image and the retrieval text, and the two computed visibility properties are notified with
 * it. Assigning a Thumbnail builds the caption and the tooltip from that thumbnail's series model.
 * Every notifying setter raises a change only when the value actually differs.
 */
using Meltavex.Pacs.StudyBrowserView.Models.Series;
using Meltavex.Pacs.StudyBrowserView.Resources;
using Meltavex.Pacs.StudyBrowserView.Views.Styles.Sizes;
using Meltavex.Shared.Messaging;
using System.Windows;

namespace Meltavex.Pacs.StudyBrowserView.ViewModels.Series
{
    public class SeriesImageViewModel : NotifyPropertyObject
    {
        private bool _retrievingImage;
        private string _retrievalText;
        private SeriesThumbnail _thumbnail;
        private string _seriesDescription;
        private string _seriesThumbnailTooltip;
        private bool _selected;
        public int Context { get; set; }
        public CurrentSizes CurrentSizes { get; set; }
        
        public SeriesImageViewModel(int context)
        {
            Context = context;
            CurrentSizes = new CurrentSizes();
        }
        
        /// <summary>
        /// The setter also notifies ImageVisibility and TextVisibility because those are computed
        /// from this flag and have no setters of their own, so without these calls bindings to them
        /// would never refresh.
        /// </summary>
        public bool RetrievingImage
        {
            get { return _retrievingImage; }
            set
            {
                if (_retrievingImage != value)
                {
                    _retrievingImage = value;
                    RaisePropertyChanged(() => RetrievingImage);
                    RaisePropertyChanged(() => ImageVisibility);
                    RaisePropertyChanged(() => TextVisibility);
                }
            }
        }

        public string RetrievalText
        {
            get { return _retrievalText; }
            set
            {
                if (_retrievalText != value)
                {
                    _retrievalText = value;
                    RaisePropertyChanged(() => RetrievalText);
                }
            }
        }

        public Visibility ImageVisibility
        {
            get
            {
                // Exactly one of the image and the text is visible at a time. Hidden keeps the
                // element's layout space in WPF, so the tile does not resize when it switches.
                return RetrievingImage ? Visibility.Hidden : Visibility.Visible;
            }
        }

        public Visibility TextVisibility
        {
            get
            {
                return RetrievingImage ? Visibility.Visible : Visibility.Hidden;
            }
        }

        public SeriesThumbnail Thumbnail
        {
            get { return _thumbnail; }
            set
            {
                // This is a reference comparison, so assigning the same instance again changes
                // nothing.
                if (_thumbnail != value)
                {
                    _thumbnail = value;
                    // The value and its SeriesModel must be non-null, because both are
                    // dereferenced here. Key-image series show the localized resource label
                    // instead of their own Description.
                    var description = _thumbnail.SeriesModel.IsKeyImages
                        ? Strings.SeriesImageViewModel_Description_Key_Images : _thumbnail.SeriesModel.Description;
                    // For example, SeriesID 3, Description "Chest" and ImageCount 120 give "3 -
                    // Chest (120)".
                    SeriesDescription = $"{_thumbnail.SeriesModel.SeriesID} - {description} ({_thumbnail.SeriesModel.ImageCount})";
                    // The format receives the ID, raw Description, SeriesUid, Modality and
                    // ImageCount in that order. It uses the raw Description even for key-image
                    // series.
                    SeriesThumbnailTooltip =
                        string.Format(Strings.SeriesImageViewModel_DescriptionFormat, _thumbnail.SeriesModel.SeriesID,
                            _thumbnail.SeriesModel.Description, _thumbnail.SeriesModel.SeriesUid,
                            _thumbnail.SeriesModel.Modality, _thumbnail.SeriesModel.ImageCount);
                    // The caption and tooltip notifications fire before this one, because their
                    // setters run first.
                    RaisePropertyChanged(() => Thumbnail);
                }
            }
        }

        public string SeriesDescription
        {
            get { return _seriesDescription; }
            set
            {
                if (_seriesDescription != value)
                {
                    _seriesDescription = value;
                    RaisePropertyChanged(() => SeriesDescription);
                }
            }
        }

        public string SeriesThumbnailTooltip
        {
            get { return _seriesThumbnailTooltip; }
            set
            {
                if (_seriesThumbnailTooltip != value)
                {
                    _seriesThumbnailTooltip = value;
                    RaisePropertyChanged(() => SeriesThumbnailTooltip);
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

        /// <summary>
        /// This plain auto-property raises no change notification, and neither does
        /// IsShiftSelecting.
        /// </summary>
        public bool IsMultiSelecting { get; set; }

        public bool IsShiftSelecting { get; set; }
    }
}
