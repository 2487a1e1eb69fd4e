/*
 * Shows the series of a chosen study in a sorted grid. An integer context decides which mediators
 * it listens and talks to: 1 is the study browser, 2 is the file explorer, and any other value is
 * a patient-history instance whose messages are keyed by that context. Incoming series data
 * replaces the list and selects the first row in sorted order, and every selection change is
 * broadcast on the context's mediator. One SeriesComparer orders the collection view, and sort
 * changes reapply it. SeriesView must be assigned before preferences arrive, because loading them
 * calls into the view.
 */
using Meltavex.Pacs.StudyBrowserView.Commands.ToolbarCommands;
using Meltavex.Pacs.StudyBrowserView.Messages.MessageDataTypes.DataGrid;
using Meltavex.Pacs.StudyBrowserView.Messages.MessageDataTypes.SeriesImages;
using Meltavex.Pacs.StudyBrowserView.Messages.MessageDataTypes.Sorting;
using Meltavex.Pacs.StudyBrowserView.Messages.MessageDataTypes.Studies;
using Meltavex.Pacs.StudyBrowserView.Messages.Mediators;
using Meltavex.Pacs.StudyBrowserView.Models.DataGrids;
using Meltavex.Pacs.StudyBrowserView.Models.Series;
using Meltavex.Pacs.StudyBrowserView.Models.Studies;
using Meltavex.Pacs.StudyBrowserView.Sorting;
using Meltavex.Pacs.StudyBrowserView.Views.Series;
using Meltavex.Pacs.StudyBrowserView.Views.Styles.Colors;
using Meltavex.Pacs.StudyBrowserView.Views.Styles.Sizes;
using Meltavex.Pacs.StudyBrowserView.Views.Toolbar;
using Meltavex.Shared.Messaging;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using Meltavex.Pacs.StudyBrowserView.Interfaces;

namespace Meltavex.Pacs.StudyBrowserView.ViewModels.Series
{
    public class SeriesViewModel : NotifyPropertyObject
    {
        private readonly int _context;
        /// <summary>
        /// This single comparer instance backs the collection view's CustomSort and the
        /// sort-priority properties, so they always agree.
        /// </summary>
        private readonly SeriesComparer _seriesComparer = new SeriesComparer();
        /// <summary>
        /// It is assigned from outside and stays null until then. OnPreferencesLoaded and
        /// UpdateSortPriorityFromPreferences dereference it.
        /// </summary>
        public SeriesView SeriesView;
        private BrowserSeriesModel _selectedSeries;
        private Visibility _openButtonVisibility;
        private Visibility _selectAllVisibility;

        public SeriesViewModel(int context)
        {
            _context = context;
            CurrentColors = new CurrentColors();
            CurrentSizes = new CurrentSizes();
            ClassicToolbarBitmaps = new ClassicToolbarBitmaps();
            SeriesViewToolbarCommand = new SeriesViewToolbarCommand(context);
            SelectAllSeriesCommand = new SelectAllSeriesCommand(context);
            // Both commands are always built. Context 1 routes Select All through the toolbar
            // command, and every other context uses SelectAllSeriesCommand.
            switch (context)
            {
                case 1:
                    SelectAllCommand = SeriesViewToolbarCommand;
                    break;
                default:
                    SelectAllCommand = SelectAllSeriesCommand;
                    break;
            }
            Series = new ObservableCollection<BrowserSeriesModel>();
            // The view reorders the rows for display with the comparer, while Series itself keeps
            // the order in which items were added.
            SeriesCollectionView = new ListCollectionView(Series) { CustomSort = _seriesComparer };
            // Both buttons are visible by default. Context 2 collapses both, and context 3
            // collapses only Open.
            OpenButtonVisibility = Visibility.Visible;
            SelectAllVisibility = Visibility.Visible;
            switch (context)
            {
                case 1:
                    // In context 1, selecting a filtered study or clearing the filtered studies
                    // empties the grid until new series data arrives.
                    StudyBrowserIncomingMediator.Instance.Register(
                        StudyBrowserIncomingMessages.SeriesDataAvailable, UpdateSeriesData);
                    StudyBrowserIncomingMediator.Instance.Register(
                        StudyBrowserIncomingMessages.StudyBrowserPreferencesLoaded, OnPreferencesLoaded);
                    StudyBrowserOutgoingMediator.Instance.Register(
                        StudyBrowserOutgoingMessages.FilteredStudySelected, ClearSeries);
                    InternalMediator.Instance.Register(
                        InternalMessages.FilteredStudiesCleared, ClearSeries);
                    break;
                case 2:
                    // In the file explorer, starting a new study query empties the grid.
                    FilterMediator.Instance.Register(FilterMessages.QueryingStudies, ClearSeries);
                    FileExplorerIncomingMediator.Instance.Register(
                        FileExplorerIncomingMessages.SeriesDataAvailable, UpdateSeriesData);
                    FileExplorerIncomingMediator.Instance.Register(
                        FileExplorerIncomingMessages.LoadFileExplorerPreferences, OnPreferencesLoaded);
                    OpenButtonVisibility = Visibility.Collapsed;
                    SelectAllVisibility = Visibility.Collapsed;
                    break;
                default:
                    ((ContextMediator<PatientHistoryIncomingMessages>)PatientHistoryIncomingMediator.Instance).Register(
                        PatientHistoryIncomingMessages.SeriesDataAvailable, context, UpdateSeriesData);
                    // These registrations are keyed by context, so each patient-history instance
                    // receives only its own messages. OnUnregisterMessages removes them again.
                    PatientHistoryInternalMediator.Instance.Register(
                        PatientHistoryInternalMessages.StudySelected, context, RequestSeriesInfo);
                    PatientHistoryInternalMediator.Instance.Register(
                        PatientHistoryInternalMessages.UnRegisterMessages, context, OnUnregisterMessages);
                    if (context == 3)
                    {
                        OpenButtonVisibility = Visibility.Collapsed;
                    }
                    break;
            }
        }

        public ObservableCollection<BrowserSeriesModel> Series { get; set; } 

        public ListCollectionView SeriesCollectionView { get; set; }

        public BrowserSeriesModel SelectedSeries
        {
            get { return _selectedSeries; }
            set
            {
                // Assigning null also counts as a change and is broadcast. The broadcast happens
                // before the property notification is raised.
                if (_selectedSeries != value)
                {
                    _selectedSeries = value;
                    if (_context == 1)
                    {
                        InternalMediator.Instance.NotifyColleagues(InternalMessages.SeriesSelected, _selectedSeries);
                    }
                    else if (_context == 2)
                    {
                        // Errors from the data-set query are routed back as an
                        // ErrorExceptionReceived message on the file explorer's incoming mediator.
                        var relatedSeriesData = new RelatedSeriesData()
                        {
                            Series = _selectedSeries,
                            ErrorAction = exception => FileExplorerIncomingMediator.Instance.NotifyColleagues(
                                FileExplorerIncomingMessages.ErrorExceptionReceived, exception, true)
                        };
                        FileExplorerOutgoingMediator.Instance.NotifyColleagues(
                            FileExplorerOutgoingMessages.QueryDataSetsForSeries, relatedSeriesData);
                    }
                    else
                    {
                        PatientHistoryInternalMediator.Instance.NotifyColleagues(
                            PatientHistoryInternalMessages.SeriesSelected, _context, _selectedSeries);
                    }
                    RaisePropertyChanged(() => SelectedSeries);
                }
            }
        }

        public Visibility OpenButtonVisibility
        {
            get { return _openButtonVisibility; }
            set
            {
                if (_openButtonVisibility != value)
                {
                    _openButtonVisibility = value;
                    RaisePropertyChanged(() => OpenButtonVisibility);
                }
            }
        }

        public Visibility SelectAllVisibility
        {
            get { return _selectAllVisibility; }
            set
            {
                if (_selectAllVisibility != value)
                {
                    _selectAllVisibility = value;
                    RaisePropertyChanged(() => SelectAllVisibility);
                }
            }
        }

        public SeriesViewToolbarCommand SeriesViewToolbarCommand { get; set; }

        public SelectAllSeriesCommand SelectAllSeriesCommand { get; set; }

        public ICommand SelectAllCommand { get; set; }

        public CurrentColors CurrentColors { get; set; }

        public CurrentSizes CurrentSizes { get; set; }

        public ClassicToolbarBitmaps ClassicToolbarBitmaps { get; set; }

        /// <summary>
        /// This getter and SecondSortPriority read the comparer directly and raise no change
        /// notification when the sort changes.
        /// </summary>
        public SortingData FirstSortPriority { get { return _seriesComparer.FirstSortOrder; } }

        public SortingData SecondSortPriority { get { return _seriesComparer.SecondSortOrder; } }

        private void OnUnregisterMessages(object obj)
        {
            // The payload must be a boxed int, or the cast throws. Unregistering uses that payload
            // value, not _context.
            var context = (int)obj;
            ((ContextMediator<PatientHistoryIncomingMessages>)PatientHistoryIncomingMediator.Instance).Unregister(PatientHistoryIncomingMessages.SeriesDataAvailable, context);
            PatientHistoryInternalMediator.Instance.Unregister(PatientHistoryInternalMessages.StudySelected, context);
            PatientHistoryInternalMediator.Instance.Unregister(PatientHistoryInternalMessages.UnRegisterMessages, context);
            SelectAllSeriesCommand.UnRegisterMessages(context);
        }

        private void RequestSeriesInfo(object obj)
        {
            // Only study payloads are handled; anything else is ignored.
            if (obj is BrowserStudyModel study)
            {
                // The old study's series are cleared right away, so they are never shown while the
                // new study's series are requested.
                ClearSeries(null);
                // Results come back through SendResults as SeriesDataAvailable for this context,
                // which UpdateSeriesData handles through the constructor's registration. Failures
                // are sent as SeriesRetrieverError.
                var relatedStudyData = new RelatedStudyData
                {
                    Context = _context,
                    Study = study,
                    SendResults = results =>
                        PatientHistoryIncomingMediator.Instance.NotifyColleagues(
                            PatientHistoryIncomingMessages.SeriesDataAvailable, _context, results, true),
                    ErrorAction = exception => PatientHistoryIncomingMediator.Instance.NotifyColleagues(
                        PatientHistoryIncomingMessages.SeriesRetrieverError, _context, exception, true)
                };
                PatientHistoryOutgoingMediator.Instance.NotifyColleagues(PatientHistoryOutgoingMessages.RetrieveSeriesInfo, relatedStudyData);
            }
        }

        private void OnPreferencesLoaded(object obj)
        {
            var preferences = obj as IBrowserLayoutPreferences;
            // A null payload, or one of another type, is ignored. So are preferences that have no
            // GridPreferences.
            if (preferences == null)
            {
                return;
            }
            if (preferences.GridPreferences != null)
            {
                SeriesView.UpdateGridLayout(preferences.GridPreferences.SeriesGridLayout);
                UpdateSortPriorityFromPreferences(preferences.GridPreferences.SeriesFirstPriority, preferences.GridPreferences.SeriesSecondPriority);
            }
        }

        protected void ClearSeries(object obj)
        {
            // SelectedSeries is not reset here, so it can still point at a series that is no
            // longer in the list.
            Series.Clear();
        }

        protected void UpdateSeriesData(object obj)
        {
            // Any payload that is not a series sequence leaves the grid unchanged. An empty
            // sequence clears the grid and leaves the selection as it was.
            if (obj is IEnumerable<BrowserSeriesModel> seriesList)
            {
                Series.Clear();
                foreach (var series in seriesList)
                {
                    Series.Add(series);
                }
                if (Series.Count > 0)
                {
                    // The first row is taken from the sorted view, not from the incoming list. For
                    // example, if [B, A] arrives and the comparer puts A first, A is selected and
                    // broadcast.
                    SelectedSeries = (BrowserSeriesModel)SeriesCollectionView.GetItemAt(0);
                }
            }
        }

        public void UpdateSortPriority(SortingData sortData)
        {
            _seriesComparer.ChangeSortPriority(sortData);
            // Assigning CustomSort again makes the view re-sort, because changing the comparer's
            // state alone does not notify the view.
            SeriesCollectionView.CustomSort = _seriesComparer;
            // Only contexts 1 and 2 broadcast the new priorities. Patient-history contexts re-sort
            // locally without sending anything.
            if (_context == 1)
            {
                StudyBrowserOutgoingMediator.Instance.NotifyColleagues(StudyBrowserOutgoingMessages.GridSortOrderChanged,
                    new GridSortOrderMessage
                    {
                        DataGridType = DataGridTypeEnum.SeriesView,
                        FirstPriority = _seriesComparer.FirstSortOrder,
                        SecondPriority = _seriesComparer.SecondSortOrder
                    });
            }
            else if (_context == 2)
            {
                FileExplorerOutgoingMediator.Instance.NotifyColleagues(FileExplorerOutgoingMessages.GridSortOrderChanged,
                    new GridSortOrderMessage
                    {
                        DataGridType = DataGridTypeEnum.SeriesView,
                        FirstPriority = _seriesComparer.FirstSortOrder,
                        SecondPriority = _seriesComparer.SecondSortOrder
                    });
            }
        }

        public void UpdateSortPriorityFromPreferences(SortingData firstPriority, SortingData secondPriority)
        {
            // Both priorities are set directly rather than through ChangeSortPriority. No
            // GridSortOrderChanged message is sent, so loading preferences does not echo a sort
            // change. The arrow is shown for the first priority only.
            _seriesComparer.SetPriority(firstPriority, secondPriority);
            SeriesCollectionView.CustomSort = _seriesComparer;
            SeriesView.ShowSortArrow(firstPriority);
        }
    }
}
