/*
 * Maintains the series thumbnails shown for one study and the user's selection among them. The
 * creation context decides the message source: the main study list uses the shared mediators,
 * while every other context uses patient-history mediators keyed by that context, and only those
 * registrations can be undone. Retrieval runs as a sequence: a retrieving message appends a
 * placeholder, a new-thumbnail message replaces a trailing placeholder, and a failure relabels the
 * last item. Selection messages follow plain, multi-select and shift-select rules, and selected
 * items can be sent on to open.
 */
namespace Meltavex.Pacs.StudyBrowserView.ViewModels.Series
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Windows;

    using Meltavex.Pacs.StudyBrowserView.Commands.ToolbarCommands;
    using Meltavex.Pacs.StudyBrowserView.Messages.MessageDataTypes.SeriesImages;
    using Meltavex.Pacs.StudyBrowserView.Messages.Mediators;
    using Meltavex.Pacs.StudyBrowserView.Models.Series;
    using Meltavex.Pacs.StudyBrowserView.Models.Studies;
    using Meltavex.Pacs.StudyBrowserView.Resources;
    using Meltavex.Pacs.StudyBrowserView.Views.Styles.Colors;
    using Meltavex.Pacs.StudyBrowserView.Views.Styles.Sizes;

    using Meltavex.Shared.Messaging;

    public class SeriesImagesViewModel : NotifyPropertyObject
    {
        #region members

        /// <summary>
        /// Anchor of the last plain click or anchorless shift click; it is null after a
        /// multi-select click, a completed range or select-all.
        /// </summary>
        private SeriesImageViewModel _singleClickSelected;
        /// <summary>
        /// True after any multi-select or range selection, so that the next plain click first
        /// clears every selection.
        /// </summary>
        private bool _inMultiSelectMode;
        /// <summary>
        /// Study of the previous retrieving message; a different study clears the thumbnails before
        /// the next placeholder is added.
        /// </summary>
        private BrowserStudyModel _lastStudy;
        private readonly int _context;
        private Visibility _openMenuVisibility; 

        #endregion

        #region Properties

        /// <summary>
        /// Items keep arrival order, and shift ranges are computed from their indexes in this
        /// collection.
        /// </summary>
        public ObservableCollection<SeriesImageViewModel> SeriesThumbnails { get; set; }

        public SeriesImageViewOpenCommand SeriesImageViewOpenCommand { get; set; }

        public SelectAllImageViewSeriesCommand SelectAllImageViewSeriesCommand { get; set; }

        public CurrentColors CurrentColors { get; set; }

        public CurrentSizes CurrentSizes { get; set; }

        public Visibility OpenMenuVisibility
        {
            get { return _openMenuVisibility; }
            set 
            {
                if (_openMenuVisibility != value)
                {
                    _openMenuVisibility = value;
                    RaisePropertyChanged(() => OpenMenuVisibility);
                }
            }
        }

        #endregion

        /// <summary>
        /// Constructor
        /// </summary>
        public SeriesImagesViewModel()
        {
            // Read once at construction; it chooses every mediator used below and is passed to
            // each item view model created here.
            _context = CreationContext.Value;
            CurrentColors = new CurrentColors();
            CurrentSizes = new CurrentSizes();

            SeriesImageViewOpenCommand = new SeriesImageViewOpenCommand();
            SeriesImageViewOpenCommand.Wire(this);

            SelectAllImageViewSeriesCommand = new SelectAllImageViewSeriesCommand();

            // The main study list subscribes to the shared mediators without a context key. Any
            // other context registers keyed by _context, so several instances receive only their
            // own messages.
            if (_context == (int)ContextID.MainStudyListContextId)
            {
                InternalMediator.Instance.Register(
                    InternalMessages.SeriesImageViewSelected, OnSeriesImageViewSelected);

                InternalMediator.Instance.Register(
                    InternalMessages.FilteredStudiesCleared, ClearThumbnails);

                // Outgoing thumbnail requests from the main list also empty the list.
                StudyBrowserOutgoingMediator.Instance.Register(
                    StudyBrowserOutgoingMessages.SeriesThumbnailsRequested, ClearThumbnails);

                StudyBrowserIncomingMediator.Instance.Register(
                    StudyBrowserIncomingMessages.RetrievingThumbnail, OnRetrievingThumbnail);

                StudyBrowserIncomingMediator.Instance.Register(
                    StudyBrowserIncomingMessages.NewThumbnailAvailable, OnNewThumbnailAvailable);

                StudyBrowserIncomingMediator.Instance.Register(
                    StudyBrowserIncomingMessages.SeriesThumbnailsClear, ClearThumbnails);

                StudyBrowserIncomingMediator.Instance.Register(
                    StudyBrowserIncomingMessages.ThumbnailRetrievalFailed, OnThumbnailRetrievalFailed);
            }
            else
            {
                // Have to use context mediators
                PatientHistoryIncomingMediator.Instance.Register(
                    PatientHistoryIncomingMessages.RetrievingThumbnail, _context, OnRetrievingThumbnail);

                PatientHistoryIncomingMediator.Instance.Register(
                    PatientHistoryIncomingMessages.NewThumbnailAvailable, _context, OnNewThumbnailAvailable);

                PatientHistoryIncomingMediator.Instance.Register(
                    PatientHistoryIncomingMessages.SeriesThumbnailsClear, _context, ClearThumbnails);

                PatientHistoryIncomingMediator.Instance.Register(
                    PatientHistoryIncomingMessages.ThumbnailRetrievalFailed, _context, OnThumbnailRetrievalFailed);

                PatientHistoryInternalMediator.Instance.Register(
                    PatientHistoryInternalMessages.SeriesImageViewSelected, _context, OnSeriesImageViewSelected);

                // A study selected in this context starts a thumbnail request for that study.
                PatientHistoryInternalMediator.Instance.Register(
                    PatientHistoryInternalMessages.StudySelected, _context, RequestThumbnails);

                PatientHistoryInternalMediator.Instance.Register(
                    PatientHistoryInternalMessages.UnRegisterMessages, _context, OnUnregisterMessages);
            }

            // patient history form does not have the OPEN button
            OpenMenuVisibility = _context == (int)ContextID.PatientHistoryContextId 
                ? Visibility.Collapsed 
                : Visibility.Visible;

            SeriesThumbnails = new ObservableCollection<SeriesImageViewModel>();
        }

        /// <summary>
        /// Removes the seven patient-history registrations for this context, including this
        /// handler's own. The main-list registrations are never removed here.
        /// </summary>
        private void OnUnregisterMessages(object obj)
        {
            PatientHistoryIncomingMediator.Instance.Unregister(PatientHistoryIncomingMessages.RetrievingThumbnail, _context);
            PatientHistoryIncomingMediator.Instance.Unregister(PatientHistoryIncomingMessages.NewThumbnailAvailable, _context);
            PatientHistoryIncomingMediator.Instance.Unregister(PatientHistoryIncomingMessages.SeriesThumbnailsClear, _context);
            PatientHistoryIncomingMediator.Instance.Unregister(PatientHistoryIncomingMessages.ThumbnailRetrievalFailed, _context);

            PatientHistoryInternalMediator.Instance.Unregister(PatientHistoryInternalMessages.SeriesImageViewSelected, _context);
            PatientHistoryInternalMediator.Instance.Unregister(PatientHistoryInternalMessages.StudySelected, _context);
            PatientHistoryInternalMediator.Instance.Unregister(PatientHistoryInternalMessages.UnRegisterMessages, _context);
        }

        /// <summary>
        /// Builds callbacks that republish each result on the incoming patient-history mediator
        /// under this context, so the handlers registered above receive them. Objects that are not
        /// a BrowserStudyModel are ignored.
        /// </summary>
        private void RequestThumbnails(object obj)
        {
            var study = obj as BrowserStudyModel;
            if (study != null)
            {
                var seriesImagesCallbacks = new SeriesImagesCallbacks
                {
                    Context = _context,
                    Study = study,
                    ClearThumbnails = results =>
                    {
                        PatientHistoryIncomingMediator.Instance.NotifyColleagues(
                            PatientHistoryIncomingMessages.SeriesThumbnailsClear, _context, results);
                    },
                    NotifyRetrieving = results =>
                    {
                        PatientHistoryIncomingMediator.Instance.NotifyColleagues(
                            PatientHistoryIncomingMessages.RetrievingThumbnail, _context, results);
                    },
                    ThumbnailAvailable = results =>
                    {
                        PatientHistoryIncomingMediator.Instance.NotifyColleagues(
                            PatientHistoryIncomingMessages.NewThumbnailAvailable, _context, results);
                    },
                    RetrievalFailed = results =>
                    {
                        PatientHistoryIncomingMediator.Instance.NotifyColleagues(
                            PatientHistoryIncomingMessages.ThumbnailRetrievalFailed, _context, results);
                    }
                };
                PatientHistoryOutgoingMediator.Instance.NotifyColleagues(
                    PatientHistoryOutgoingMessages.RetriveSeriesImages, seriesImagesCallbacks);
            }
        }

        /// <summary>
        /// Selects every thumbnail and drops the anchor and multi-select mode. As a result, a
        /// following plain click toggles only the clicked item and leaves the rest selected.
        /// </summary>
        public void OnSelectAllImages()
        {
            foreach (var seriesTumbnail in SeriesThumbnails)
            {
                seriesTumbnail.Selected = true;
            }
            _inMultiSelectMode = false;
            _singleClickSelected = null;
        }

        public void ClearAllSelected()
        {
            // Only items currently selected are touched, and each is set to false.
            SeriesThumbnails.Where(x => x.Selected).ToList().ForEach(y => y.Selected = false);
        }

        /// <summary>
        /// The mediator sent a series image selection
        /// </summary>
        /// <param name="obj"></param>
        private void OnSeriesImageViewSelected(object obj)
        {
            var seriesImageViewModule = obj as SeriesImageViewModel;

            if (seriesImageViewModule == null)
            {
                return;
            }

            // Handle the multi-select case using the control key
            if (seriesImageViewModule.IsMultiSelecting)
            {          
                _singleClickSelected = null;
                seriesImageViewModule.Selected = !seriesImageViewModule.Selected;
                _inMultiSelectMode = true;
            }
            // Handle the shift key case to select consecutive series
            else if (seriesImageViewModule.IsShiftSelecting)
            {
                if (_singleClickSelected != null)
                {
                    // The range runs from the anchor to the clicked item, inclusive; IndexOf gives
                    // -1 for an item that is not in the list.
                    var minSelectIndex = SeriesThumbnails.IndexOf(_singleClickSelected);
                    var maxSelectIndex = SeriesThumbnails.IndexOf(seriesImageViewModule);

                    // Validate for an error condition or if the current response isn't in the original series list
                    // we don't support shift select on a filtered list
                    if (minSelectIndex == -1 || minSelectIndex > SeriesThumbnails.Count ||
                        maxSelectIndex == -1 || maxSelectIndex > SeriesThumbnails.Count)
                    {
                        return;
                    }

                    // Example: an anchor at index 5 and a click at index 2 swap to 2 and 5, so
                    // items 2 through 5 are selected; items outside the range keep their state.
                    if (minSelectIndex > maxSelectIndex)
                    {
                        var swap = maxSelectIndex;
                        maxSelectIndex = minSelectIndex;
                        minSelectIndex = swap;
                    }

                    // Select the range
                    for (var i = minSelectIndex; i <= maxSelectIndex; i++)
                    {
                        SeriesThumbnails[i].Selected = true;
                    }

                    // The anchor is dropped, so the next shift click toggles its item and becomes
                    // a new anchor.
                    _singleClickSelected = null;
                    _inMultiSelectMode = true;
                }
                else
                {
                    // Without an anchor, a shift click toggles the item and makes it the anchor.
                    seriesImageViewModule.Selected = !seriesImageViewModule.Selected;
                    _singleClickSelected = seriesImageViewModule;
                    _inMultiSelectMode = true;
                }
            }
            else
            {
                // Regular left click handling
                if (_inMultiSelectMode)
                {
                    // On a plain click, any multi-select or range selection is cleared first.
                    ClearAllSelected();
                }
                // Example: clicking item A twice. On the second click A is set false here, and the
                // toggle below sets it true again, so A stays selected.
                if (_singleClickSelected != null)
                {
                    _singleClickSelected.Selected = false;
                    _inMultiSelectMode = false;
                }
                seriesImageViewModule.Selected = !seriesImageViewModule.Selected;
                _singleClickSelected = seriesImageViewModule;
            }
        }

        private void OnRetrievingThumbnail(object obj)
        {
            // A payload that is not a study still adds a placeholder but never clears the list.
            var newStudy = obj as BrowserStudyModel;
            if (newStudy != null)
            {
                if (!newStudy.Equals(_lastStudy))
                {
                    // Reset list for new study
                    SeriesThumbnails.Clear();
                }
                _lastStudy = newStudy;
            }
            var seriesImageViewModule = new SeriesImageViewModel(_context)
                {
                    RetrievingImage = true,
                    RetrievalText = Strings.RetrievingImage
                };
            // The placeholder goes at the end, where the failure and new-thumbnail handlers look
            // for it.
            SeriesThumbnails.Add(seriesImageViewModule);
        }

        private void OnThumbnailRetrievalFailed(object obj)
        {
            // Only the last item is relabelled, which is the pending placeholder when messages
            // arrive in order; an empty list is left alone.
            if (SeriesThumbnails.Count > 0)
            {
                SeriesThumbnails[SeriesThumbnails.Count - 1].RetrievalText = Strings.ErrorLoadingImage;
            }
        }

        /// <summary>
        /// Handler for new thumbnails from the study browser
        /// </summary>
        /// <param name="obj">Series thumbnail arg for this series series</param>
        private void OnNewThumbnailAvailable(object obj)
        {
            var thumbnailArg = obj as SeriesThumbnail;

            if (thumbnailArg != null)
            {
                // Remove the retrieving thumbnail
                SeriesImageViewModel wrapperModel;
                // Only a trailing placeholder is removed; if the last item is a loaded thumbnail,
                // the new one is simply appended.
                if (SeriesThumbnails.Count > 0)
                {
                    wrapperModel = SeriesThumbnails[SeriesThumbnails.Count - 1];
                    if (wrapperModel != null && wrapperModel.RetrievingImage)
                    {
                        SeriesThumbnails.Remove(wrapperModel);
                    }
                }
                wrapperModel = new SeriesImageViewModel(_context)
                    {
                        Thumbnail = thumbnailArg,
                        RetrievingImage = false
                    };
                SeriesThumbnails.Add(wrapperModel);
            }
        }

        /// <summary>
        /// The argument is ignored, because this handler is registered for several different
        /// messages.
        /// </summary>
        private void ClearThumbnails(object obj)
        {
            SeriesThumbnails.Clear();
        }

        public void OpenSelectedImageSeries()
        {
            // A snapshot list of the selected items, possibly empty, is sent; the patient-history
            // mediator also keys it by context.
            var selectedSeriesThumbs = SeriesThumbnails.Where(x => x.Selected).ToList();
            if (_context == (int)ContextID.MainStudyListContextId)
            {
                InternalMediator.Instance.NotifyColleagues(
                    InternalMessages.OpenImagesSelected, selectedSeriesThumbs);
            }
            else
            {
                PatientHistoryInternalMediator.Instance.NotifyColleagues(PatientHistoryInternalMessages.OpenImagesSelected, _context, selectedSeriesThumbs);
            }
        }

        /// <summary>
        /// Maps each selected item to its thumbnail's series model, in list order.
        /// </summary>
        public List<BrowserSeriesModel> GetSelectedSeries()
        {
            return SeriesThumbnails.Where(seriesImageViewModel => seriesImageViewModel.Selected).Select(seriesImageViewModel => seriesImageViewModel.Thumbnail.SeriesModel).ToList();
        }
    }
}
