/*
 * Shows the series of one selected study in a data grid and turns user actions on it into messages
 * for the rest of the browser. The constructor reads a creation context value and registers
 * handlers on the study browser mediators, the file explorer mediators, or, for any other value,
 * on patient history mediators keyed by that context number, which OnUnregisterMessages later
 * removes. Incoming study selections store the current study and show a wait adorner, which
 * series-data or error messages hide. Double clicks, thumbnail open and drag requests, and mouse
 * drags build a SelectedStudiesSeriesOperation from the current study, the chosen series and the
 * grid's markup series, then publish it outward. Column layout flows both ways: UpdateGridLayout
 * applies a saved layout, while menu toggles, reorders and mouse releases send the current one
 * back through GetColumnInfo.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Meltavex.Pacs.StudyBrowserView.Messages.Mediators;
using Meltavex.Pacs.StudyBrowserView.Messages.MessageDataTypes.DataGrid;
using Meltavex.Pacs.StudyBrowserView.Messages.MessageDataTypes.Selection;
using Meltavex.Pacs.StudyBrowserView.Messages.MessageDataTypes.Sorting;
using Meltavex.Pacs.StudyBrowserView.Models.DataGrids;
using Meltavex.Pacs.StudyBrowserView.Models.Series;
using Meltavex.Pacs.StudyBrowserView.Models.Studies;
using Meltavex.Pacs.StudyBrowserView.Resources;
using Meltavex.Pacs.StudyBrowserView.ViewModels;
using Meltavex.Pacs.StudyBrowserView.ViewModels.Series;
using Meltavex.Shared.Messaging;

namespace Meltavex.Pacs.StudyBrowserView.Views.Series
{
    /// <summary>
    /// Series View user control
    /// </summary>
    public partial class SeriesView
    {
        /// <summary>
        /// Study most recently received through a study-selected message; it fills SelectedStudies
        /// in every outgoing operation and stays null if the payload was not a BrowserStudyModel.
        /// </summary>
        private BrowserStudyModel _selectedStudy;

        /// <summary>
        /// Gets the view model.
        /// </summary>
        /// <value>
        /// The view model.
        /// </value>
        public SeriesViewModel Model
        {
            get
            {
                return _gridModel;
            }
        }

        /// <summary>
        /// View model built in the constructor and also set as DataContext; it holds a back
        /// reference to this view.
        /// </summary>
        private readonly SeriesViewModel _gridModel;
        /// <summary>
        /// Column chooser menu built by GenerateContextMenu, with one checkable item per column.
        /// </summary>
        private ContextMenu _contextMenu;
        /// <summary>
        /// Position, relative to this view, where a left press on a grid cell began; only
        /// meaningful while _startPointSet is true.
        /// </summary>
        private Point _startPt;
        /// <summary>
        /// _startPointSet marks that the current press began on a cell; _isDragging blocks a second
        /// StartDrag while one is being published.
        /// </summary>
        private bool _isDragging, _startPointSet;
        /// <summary>
        /// Creation context captured once at construction; it picks the mediators registered and
        /// turns off the open, drag and header menu features in the image tray context.
        /// </summary>
        private readonly int _context;

        /// <summary>
        /// Pixels the pointer must move on either axis from _startPt before a drag starts.
        /// </summary>
        private const int MinMoveForDragDrop = 25;
        /// <summary>
        /// Series whose description equals this text, ignoring case, are left out of selections and
        /// cannot be opened by double click.
        /// </summary>
        private const string DiagnosticReport = "Meltavex Diagnostic Report";

        /// <summary>
        /// The minimum width of a column
        /// </summary>
        public const int MinColumnWidth = 35;

        /// <summary>
        /// Initializes a new instance of the <see cref="SeriesView"/> class.
        /// </summary>
        public SeriesView()
        {
            // InitializeComponent must run first because the named grid, columns and WaitAdorner
            // used below only exist after it.
            InitializeComponent();
            // The view model receives the same CreationContext.Value that is stored in _context
            // below, so both work in the same context.
            _gridModel = new SeriesViewModel(CreationContext.Value);
            DataContext = _gridModel;
            _gridModel.SeriesView = this;
            WaitAdorner.SetControlInfo("Series View");

            // 1 for Study browser view, 2 for File explorer view, 3 for Image trays
            _context = CreationContext.Value;

            // Each branch wires a different mediator set; the default branch registers with the
            // context number as key, so views in several contexts can coexist and be unregistered
            // one context at a time.
            switch (_context)
            {
                //Study Context

                case 1:
                {
                    InternalMediator.Instance.Register(InternalMessages.ProcessSelectedSeries, ProcessSeries);
                    InternalMediator.Instance.Register(InternalMessages.OpenImagesSelected, OnOpenSelectedImages);
                    InternalMediator.Instance.Register(InternalMessages.ThumbnailsDragDropInternal, OnDragDropSelectedImages);
                    // Study selections arrive both from the internal filter and from the patient
                    // history outgoing channel, and both go to OnStudySelected.
                    InternalMediator.Instance.Register(InternalMessages.FilterStudySelectedInternal, OnStudySelected);

                    StudyBrowserOutgoingMediator.Instance.Register(StudyBrowserOutgoingMessages.PatientHistoryStudySelected, OnStudySelected);

                    // Data arrival and retriever errors both go to UpdateSeriesData, which only
                    // hides the wait adorner, so an error also ends the wait.
                    StudyBrowserIncomingMediator.Instance.Register(StudyBrowserIncomingMessages.SeriesDataAvailable, UpdateSeriesData);
                    StudyBrowserIncomingMediator.Instance.Register(StudyBrowserIncomingMessages.SeriesRetrieverError, UpdateSeriesData);
                    break;
                }
                    //File Explorer Context
                case 2:
                {
                    // In the file explorer, the outgoing study-series query is itself what marks a
                    // study as selected.
                    FileExplorerOutgoingMediator.Instance.Register(FileExplorerOutgoingMessages.QueryStudySeries, OnStudySelected);

                    FileExplorerIncomingMediator.Instance.Register(FileExplorerIncomingMessages.SeriesDataAvailable, UpdateSeriesData);
                    FileExplorerIncomingMediator.Instance.Register(FileExplorerIncomingMessages.ErrorExceptionReceived, UpdateSeriesData);
                    break;
                }
                default:
                    {
                        PatientHistoryInternalMediator.Instance.Register(PatientHistoryInternalMessages.ProcessSelectedSeries, _context, ProcessSeries);
                        PatientHistoryInternalMediator.Instance.Register(PatientHistoryInternalMessages.OpenImagesSelected, _context, OnOpenSelectedImages);
                        PatientHistoryInternalMediator.Instance.Register(PatientHistoryInternalMessages.ThumbnailsDragDropInternal, _context, OnDragDropSelectedImages);
                        PatientHistoryInternalMediator.Instance.Register(PatientHistoryInternalMessages.StudySelected, _context, OnStudySelected);

                        ((ContextMediator<PatientHistoryIncomingMessages>)PatientHistoryIncomingMediator.Instance).Register(PatientHistoryIncomingMessages.SeriesDataAvailable, _context, UpdateSeriesData);
                        ((ContextMediator<PatientHistoryIncomingMessages>)PatientHistoryIncomingMediator.Instance).Register(PatientHistoryIncomingMessages.SeriesRetrieverError, _context, UpdateSeriesData);

                        PatientHistoryInternalMediator.Instance.Register(PatientHistoryInternalMessages.SelectAll, _context, OnSelectAll);
                        // Registers the handler that later removes all eight registrations of this
                        // branch for a given context.
                        PatientHistoryInternalMediator.Instance.Register(PatientHistoryInternalMessages.UnRegisterMessages, _context, OnUnregisterMessages);
                        break;
                    }
            }

            // The menu is built after registration; its items start checked, matching columns that
            // start visible.
            GenerateContextMenu();

            // Hooked here so every header click goes through SeriesGridOnSorting, which takes over
            // from the grid's own sort.
            SeriesGrid.Sorting += SeriesGridOnSorting;
        }

        /// <summary>
        /// Removes the eight context-keyed registrations made in the constructor's default branch,
        /// using the context number carried in the message rather than _context; the payload must
        /// be a boxed int or the cast throws InvalidCastException.
        /// </summary>
        private void OnUnregisterMessages(object obj)
        {
            var context = (int)obj;
            PatientHistoryInternalMediator.Instance.Unregister(PatientHistoryInternalMessages.ProcessSelectedSeries, context);
            PatientHistoryInternalMediator.Instance.Unregister(PatientHistoryInternalMessages.OpenImagesSelected, context);
            PatientHistoryInternalMediator.Instance.Unregister(PatientHistoryInternalMessages.ThumbnailsDragDropInternal, context);
            PatientHistoryInternalMediator.Instance.Unregister(PatientHistoryInternalMessages.StudySelected, context);

            ((ContextMediator<PatientHistoryIncomingMessages>)PatientHistoryIncomingMediator.Instance).Unregister(PatientHistoryIncomingMessages.SeriesDataAvailable, context);
            ((ContextMediator<PatientHistoryIncomingMessages>)PatientHistoryIncomingMediator.Instance).Unregister(PatientHistoryIncomingMessages.SeriesRetrieverError, context);

            PatientHistoryInternalMediator.Instance.Unregister(PatientHistoryInternalMessages.SelectAll, context);
            PatientHistoryInternalMediator.Instance.Unregister(PatientHistoryInternalMessages.UnRegisterMessages, context);
        }

        /// <summary>
        /// Updates the series data.
        /// </summary>
        private void UpdateSeriesData(object obj)
        {
            // Series data and retriever errors both end the wait display; the payload is not read.
            WaitAdorner.Hide();
        }

        private void OnStudySelected(object obj)
        {
            // The adorner is shown for any non-null payload; a payload of another type still sets
            // _selectedStudy to null.
            _selectedStudy = obj as BrowserStudyModel;
            if (obj != null)
            {
                WaitAdorner.Show(30000);
            }
        }

        /// <summary>
        /// Selects every row of the grid in response to the patient history SelectAll message.
        /// </summary>
        private void OnSelectAll(object obj)
        {
            SeriesGrid.SelectAll();
        }

        private void ProcessSeries(object obj)
        {
            // A StudyBrowser_SelectAll operation only selects all rows and is not forwarded; any
            // other operation is filled in and published on the study browser outgoing mediator,
            // whatever the view's context.
            var operation = obj as SelectedStudiesSeriesOperation;
            if (operation != null)
            {
                if (operation.Operation == "StudyBrowser_SelectAll")
                {
                    SeriesGrid.SelectAll();
                    return;
                }
                // Selected rows minus Diagnostic Report series; MarkUpSeries then takes every grid
                // row of presentation state or structured report type, selected or not.
                operation.SelectedSeries = GetSelectedSeries();
                operation.MarkUpSeries = SeriesGrid.Items.OfType<BrowserSeriesModel>().Where(entry => entry.Type == BrowserSeriesModel.DatasetType.PresentationState || entry.Type == BrowserSeriesModel.DatasetType.StructuredReport).ToList();

                // Callers that already chose studies keep them; otherwise the operation targets
                // the study currently shown.
                if (operation.SelectedStudies == null)
                {
                    operation.SelectedStudies = new List<BrowserStudyModel>() { _selectedStudy };
                }

                StudyBrowserOutgoingMediator.Instance.NotifyColleagues(StudyBrowserOutgoingMessages.StudiesSeriesOperationMenuCommandSelected, operation);
            }
        }

        /// <summary>
        /// Returns the selected rows that are BrowserSeriesModel items, dropping any whose
        /// Description matches DiagnosticReport under an invariant, case-insensitive comparison; a
        /// null Description compares as unequal and is kept, and rows differing from
        /// DiagnosticReport only in letter case are dropped.
        /// </summary>
        public List<BrowserSeriesModel> GetSelectedSeries()
        {
            return SeriesGrid.SelectedItems.OfType<BrowserSeriesModel>().Where((selectedItem => string.Compare(selectedItem.Description, DiagnosticReport, StringComparison.InvariantCultureIgnoreCase) != 0)).ToList();
        }

        /// <summary>
        /// Builds the column chooser. Each item's Name must equal the field name of its column,
        /// since MenuItemOnClick finds the column by reflection on that name, and each Header must
        /// equal the text GetColumnName returns, since UpdateContextMenuCheckState matches on the
        /// header.
        /// </summary>
        private void GenerateContextMenu()
        {
            _contextMenu = new ContextMenu();
            // FindResource throws when the key is missing rather than returning null; the null
            // test only covers a resource of another type.
            var style = FindResource("ContextMenuStyle") as Style;
            if (style != null)
            {
                _contextMenu.Style = style;
            }

            // The automation id lets UI automation locate the menu.
            _contextMenu.SetValue(AutomationProperties.AutomationIdProperty, "SeriesGridContextMenu");

            _contextMenu.Items.Add(new MenuItem { Header = Strings.CriticalFindings, Name = "HasCriticalFindings" });
            _contextMenu.Items.Add(new MenuItem { Header = Strings.Description, Name = "Description" });
            _contextMenu.Items.Add(new MenuItem { Header = Strings.ImageCount, Name = "ImageCount" });
            _contextMenu.Items.Add(new MenuItem { Header = Strings.Modality, Name = "Modality" });
            _contextMenu.Items.Add(new MenuItem { Header = Strings.ModifiedDate, Name = "ModifiedDate" });
            _contextMenu.Items.Add(new MenuItem { Header = Strings.SeriesID, Name = "SeriesId" });
            _contextMenu.Items.Add(new MenuItem { Header = Strings.SeriesUID, Name = "SeriesUID" });
            _contextMenu.Items.Add(new MenuItem { Header = Strings.StudyUID, Name = "StudyUID" });

            SetupMenuHandlers();
        }

        /// <summary>
        /// Maps a column to its localized header text, the same string used as its menu item
        /// header; an unknown column gives an empty string, which matches no menu item.
        /// </summary>
        private string GetColumnName(DataGridColumn dataGridColumn)
        {
            if (Equals(dataGridColumn, HasCriticalFindings))
            {
                return Strings.CriticalFindings;
            }
            if (Equals(dataGridColumn, Description))
            {
                return Strings.Description;
            }
            if (Equals(dataGridColumn, ImageCount))
            {
                return Strings.ImageCount;
            }
            if (Equals(dataGridColumn, Modality))
            {
                return Strings.Modality;
            }
            if (Equals(dataGridColumn, ModifiedDate))
            {
                return Strings.ModifiedDate;
            }
            if (Equals(dataGridColumn, SeriesId))
            {
                return Strings.SeriesID;
            }
            if (Equals(dataGridColumn, SeriesUID))
            {
                return Strings.SeriesUID;
            }
            if (Equals(dataGridColumn, StudyUID))
            {
                return Strings.StudyUID;
            }
            return "";
        }

        /// <summary>
        /// Maps a sort column name from SortingData to a grid column with case-sensitive
        /// comparisons; any other name returns null, and ShowSortArrow then draws no arrow.
        /// </summary>
        private DataGridColumn GetColumn(string columnName)
        {
            if (columnName == "CriticalFindings")
            {
                return HasCriticalFindings;
            }
            if (columnName == "Description")
            {
                return Description;
            }
            if (columnName == "ImageCount")
            {
                return ImageCount;
            }
            if (columnName == "Modality")
            {
                return Modality;
            }
            if (columnName == "ModifiedDate")
            {
                return ModifiedDate;
            }
            if (columnName == "SeriesID")
            {
                return SeriesId;
            }
            if (columnName == "SeriesUID")
            {
                return SeriesUID;
            }
            if (columnName == "StudyUID")
            {
                return StudyUID;
            }
            return null;
        }

        /// <summary>
        /// Marks every item checked and attaches the shared click handler; it runs once, so each
        /// item gets exactly one handler.
        /// </summary>
        private void SetupMenuHandlers()
        {
            foreach (var item in _contextMenu.Items)
            {
                var menuItem = item as MenuItem;
                if (menuItem != null)
                {
                    menuItem.IsChecked = true;
                    menuItem.Click += MenuItemOnClick;
                }
            }
        }

        /// <summary>
        /// Toggles one column: the check state flips first and the new visibility follows it, then
        /// the column field of the same name is found by reflection and its Visibility set.
        /// Unchecking Modality, for example, sets the Modality column to Hidden, and the new layout
        /// is published.
        /// </summary>
        private void MenuItemOnClick(object sender, RoutedEventArgs routedEventArgs)
        {
            var item = sender as MenuItem;
            if (item != null)
            {
                item.IsChecked = !item.IsChecked;
                var visibility = item.IsChecked ? Visibility.Visible : Visibility.Hidden;
                // A NonPublic instance lookup finds the fields generated for named XAML elements;
                // a name with no such field leaves the column unchanged, though the check state
                // has already flipped.
                var field = GetType().GetField(item.Name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
                if (field != null)
                {
                    var value = field.GetValue(this);
                    if (value != null)
                    {
                        var property = value.GetType().GetProperty("Visibility");
                        if (property != null)
                        {
                            property.SetValue(value, visibility, null);
                            UpdateColumnInfo();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Publishes the new column order after the user drags a header.
        /// </summary>
        private void SeriesGridColumnReordered(object sender, DataGridColumnEventArgs e)
        {
            UpdateColumnInfo();
        }

        /// <summary>
        /// Updates the grid layout.
        /// </summary>
        /// <param name="columnLayout">The column layout.</param>
        public void UpdateGridLayout(System.Collections.Generic.List<ColumnInfo> columnLayout)
        {
            // Applies entries by position: entry i configures Columns[i], so the layout must list
            // columns in the order GetColumnInfo produces them.
            int index;
            for (index = 0; index < SeriesGrid.Columns.Count; index++)
            {
                // A shorter layout stops early; the remaining columns are hidden by the loop
                // below.
                if (index >= columnLayout.Count) break;
                SeriesGrid.Columns[index].DisplayIndex = columnLayout[index].DisplayIndex;
                // Widths under MinColumnWidth are ignored and the current width kept: a saved
                // width of 20 leaves the column as it is, while 35 or more is applied.
                if (columnLayout[index].Width >= MinColumnWidth)
                {
                    SeriesGrid.Columns[index].Width = columnLayout[index].Width;
                }
                SeriesGrid.Columns[index].Visibility = columnLayout[index].Visibility;

                //Set Context Menu
                var name = GetColumnName(SeriesGrid.Columns[index]);
                // Keeps the menu check marks consistent with the restored visibility.
                UpdateContextMenuCheckState(name, columnLayout[index].Visibility);
            }

            // Hides columns beyond the layout's length, but only when at least one entry was
            // applied; an empty layout leaves every column untouched. With 8 columns and 6
            // entries, columns 6 and 7 are hidden.
            for (; index < SeriesGrid.Columns.Count && index > 0; index++)
            {
                SeriesGrid.Columns[index].Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Does nothing before the menu exists or when no leaf item carries this header.
        /// </summary>
        private void UpdateContextMenuCheckState(string name, Visibility visibility)
        {
            if (_contextMenu != null)
            {
                var menuItem = FindMenuItemByName(name, _contextMenu.Items);
                if (menuItem != null)
                {
                    menuItem.IsChecked = visibility == Visibility.Visible;
                }
            }
        }

        /// <summary>
        /// Depth-first search of menu items by header text; a header match is returned only for an
        /// item without children, otherwise its children are searched, and the first match found
        /// wins.
        /// </summary>
        private MenuItem FindMenuItemByName(string name, ItemCollection items)
        {
            foreach (var item in items)
            {
                var menuItem = item as MenuItem;
                if (menuItem != null)
                {
                    if (menuItem.Header.ToString() == name)
                    {
                        if (menuItem.Items == null || menuItem.Items.Count == 0)
                        {
                            return menuItem;
                        }
                    }
                    //now check inside the items
                    if (menuItem.Items != null && menuItem.Items.Count > 0)
                    {
                        var childItem = FindMenuItemByName(name, menuItem.Items);
                        if (childItem != null)
                        {
                            return childItem;
                        }
                    }
                }
            }

            //no match found
            return null;
        }

        /// <summary>
        /// A mouse release on the grid publishes the layout, which picks up column width changes
        /// after a resize.
        /// </summary>
        private void SeriesGridPreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            UpdateColumnInfo();
        }

        /// <summary>
        /// Publishes the current layout only in the study browser and file explorer contexts; in
        /// any other context, layout changes are not sent.
        /// </summary>
        private void UpdateColumnInfo()
        {
            if(_context == (int)StudyViewModelContext.StudyBrowserContext)
            { 
                StudyBrowserOutgoingMediator.Instance.NotifyColleagues(StudyBrowserOutgoingMessages.GridColumnOrderUpdated,
                    new GridLayoutChangeMessage
                    {
                        ColumnLayout = GetColumnInfo(),
                        DataGridType = DataGridTypeEnum.SeriesView
                    });
            }
            else if(_context == (int)StudyViewModelContext.FileExplorerContext)
            { 
                FileExplorerOutgoingMediator.Instance.NotifyColleagues(FileExplorerOutgoingMessages.GridColumnOrderUpdated,
                    new GridLayoutChangeMessage
                    {
                        ColumnLayout = GetColumnInfo(),
                        DataGridType = DataGridTypeEnum.SeriesView
                    });
            }
        }

        /// <summary>
        /// Describes columns in collection order, not display order, with widths truncated to whole
        /// pixels (80.7 becomes 80); this is the order UpdateGridLayout expects back.
        /// </summary>
        public List<ColumnInfo> GetColumnInfo()
        {
            return SeriesGrid.Columns.Select(column => new ColumnInfo
            {
                DisplayIndex = column.DisplayIndex,
                Width = (int)column.ActualWidth,
                Visibility = column.Visibility
            }).ToList();
        }

        /// <summary>
        /// Opens the column chooser when the right button is released within the header presenter's
        /// width and height, measured from the presenter; no click opens it in the image tray
        /// context.
        /// </summary>
        private void UserControlMouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (_context != (int) StudyViewModelContext.ImageSeriesTrayContext)
            {
                var presenter = DataGridUtil.FindVisualChild<DataGridColumnHeadersPresenter>(SeriesGrid);
                if (presenter != null)
                {
                    var clickpoint = e.GetPosition(presenter);
                    if (clickpoint.X < presenter.ActualWidth && clickpoint.Y < presenter.ActualHeight)
                    {
                        _contextMenu.IsOpen = true;
                    }
                }
            }
        }

        /// <summary>
        /// A double click over a cell opens a single series by publishing a SeriesView_Open
        /// operation.
        /// </summary>
        private void SeriesGridMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (_context != (int)StudyViewModelContext.ImageSeriesTrayContext && DataGridUtil.ClickedOnDataGridCell(e.OriginalSource))
            {
                var selectedSeries = ((DataGrid)sender).SelectedItem as BrowserSeriesModel;
                // The grid's selected item, not the clicked row, is used; nothing is opened when
                // it is absent, a Diagnostic Report, or a markup series.
                if (selectedSeries == null 
                    || String.Compare(selectedSeries.Description, DiagnosticReport, StringComparison.InvariantCultureIgnoreCase) == 0
                    || selectedSeries.Type == BrowserSeriesModel.DatasetType.PresentationState
                    || selectedSeries.Type == BrowserSeriesModel.DatasetType.StructuredReport)
                {
                    return;
                }

                var operation = new SelectedStudiesSeriesOperation
                {
                    Operation = "SeriesView_Open",
                    SelectedStudies = new List<BrowserStudyModel> { _selectedStudy },
                    SelectedSeries = new List<BrowserSeriesModel> { selectedSeries },
                    MarkUpSeries = SeriesGrid.Items.OfType<BrowserSeriesModel>().Where(entry => entry.Type == BrowserSeriesModel.DatasetType.PresentationState || entry.Type == BrowserSeriesModel.DatasetType.StructuredReport).ToList()
                };

                StudyBrowserOutgoingMediator.Instance.NotifyColleagues(StudyBrowserOutgoingMessages.StudiesSeriesOperationMenuCommandSelected, operation);
            }
        }

        /// <summary>
        /// Each thumbnail is paired with every series in the view model, and pairs with equal
        /// series ID are kept, so the result holds one series per matching thumbnail. Two
        /// thumbnails of one series put that series in the list twice, and thumbnails with no
        /// matching series add nothing.
        /// </summary>
        private void OnOpenSelectedImages(object obj)
        {
            if (_context == (int)StudyViewModelContext.ImageSeriesTrayContext)
            {
                return;
            }
            var imageList = obj as List<SeriesImageViewModel>;
            var model = DataContext as SeriesViewModel;
            if (imageList != null && model != null)
            {
                try
                {
                    var selectedSeries = imageList.SelectMany((seriesImage) => model.Series, (seriesImage, series) => new { seriesImage, series })
                                           .Where((e) =>
                                           {
                                               return e.series != null && e.seriesImage != null && e.seriesImage.Thumbnail.SeriesModel != null &&
                                                   e.series.ID == e.seriesImage.Thumbnail.SeriesModel.ID;
                                           })
                                           .Select(e => e.series).ToList();

                    var operation = new SelectedStudiesSeriesOperation
                    {
                        Operation = "SeriesView_Open",
                        SelectedStudies = new List<BrowserStudyModel> { _selectedStudy },
                        SelectedSeries = selectedSeries,
                        MarkUpSeries = SeriesGrid.Items.OfType<BrowserSeriesModel>().Where(entry => entry.Type == BrowserSeriesModel.DatasetType.PresentationState || entry.Type == BrowserSeriesModel.DatasetType.StructuredReport).ToList()
                    };

                    StudyBrowserOutgoingMediator.Instance.NotifyColleagues(StudyBrowserOutgoingMessages.StudiesSeriesOperationMenuCommandSelected, operation);
                }
                catch (Exception)
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Uses the same thumbnail-to-series pairing as OnOpenSelectedImages, but publishes a
        /// SeriesView_DragDrop operation on the thumbnails drag-drop message.
        /// </summary>
        private void OnDragDropSelectedImages(object obj)
        {

            if (_context == (int)StudyViewModelContext.ImageSeriesTrayContext)
            {
                return;
            }
            var imageList = obj as List<SeriesImageViewModel>;
            var model = DataContext as SeriesViewModel;
            if (imageList != null && model != null)
            {
                var selectedSeries = imageList
                    .SelectMany(seriesImage => model.Series, (seriesImage, series) => new { seriesImage, series })
                    .Where(e => { return e.seriesImage.Thumbnail.SeriesModel != null && e.series.ID == e.seriesImage.Thumbnail.SeriesModel.ID; })
                    .Select(e => e.series).ToList();

                var operation = new SelectedStudiesSeriesOperation
                {
                    Operation = "SeriesView_DragDrop",
                    SelectedStudies = new List<BrowserStudyModel> { _selectedStudy },
                    SelectedSeries = selectedSeries,
                    MarkUpSeries = SeriesGrid.Items.OfType<BrowserSeriesModel>().Where(entry => entry.Type == BrowserSeriesModel.DatasetType.PresentationState || entry.Type == BrowserSeriesModel.DatasetType.StructuredReport).ToList()
                };

                StudyBrowserOutgoingMediator.Instance.NotifyColleagues(StudyBrowserOutgoingMessages.ThumbnailsDragDrop, operation);
            }
        }

        /// <summary>
        /// Replaces the grid's own sorting: direction cycles from unsorted to ascending, ascending
        /// to descending and descending back to ascending, the header arrow is set, and the view
        /// model receives the new sort keyed by the column's SortMemberPath.
        /// </summary>
        private void SeriesGridOnSorting(object sender, DataGridSortingEventArgs sortingArgs)
        {
            // Marking the event handled stops the DataGrid from sorting its items itself.
            sortingArgs.Handled = true;
            var model = DataContext as SeriesViewModel;
            if (model != null)
            {
                var sortDirection = sortingArgs.Column.SortDirection == null ? ListSortDirection.Ascending : (sortingArgs.Column.SortDirection == ListSortDirection.Ascending ? ListSortDirection.Descending : ListSortDirection.Ascending);
                var selectedSortData = new SortingData()
                {
                    Direction = sortDirection,
                    SortColumn = sortingArgs.Column.SortMemberPath,
                };
                sortingArgs.Column.SortDirection = sortDirection;
                model.UpdateSortPriority(selectedSortData);
            }
        }

        /// <summary>
        /// Records a drag start point only for presses on a cell, so presses elsewhere in the grid,
        /// such as on headers, never begin a drag.
        /// </summary>
        private void SeriesGridOnPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (_context == (int)StudyViewModelContext.ImageSeriesTrayContext)
            {
                return;
            }
            if (DataGridUtil.ClickedOnDataGridCell(e.OriginalSource))
            {
                // The position is taken relative to the view, matching the coordinates read in
                // SeriesGridOnPreviewMouseMove.
                _startPt = e.GetPosition(this);
                _startPointSet = true;
            }
            else
            {
                _startPointSet = false;
            }
        }

        /// <summary>
        /// Starts a drag once the pointer moves more than MinMoveForDragDrop on either axis with
        /// the left button still down. From a start of (100, 100), a move to (110, 130) starts a
        /// drag because Y moved 30; a move to (120, 120) does not.
        /// </summary>
        private void SeriesGridOnPreviewMouseMove(object sender, MouseEventArgs e)
        {
            if (_context == (int)StudyViewModelContext.ImageSeriesTrayContext)
            {
                return;
            }
            if (_startPointSet && e.LeftButton == MouseButtonState.Pressed && !_isDragging)
            {
                var mousePos = e.GetPosition(this);
                if (Math.Abs(mousePos.X - _startPt.X) > MinMoveForDragDrop || Math.Abs(mousePos.Y - _startPt.Y) > MinMoveForDragDrop)
                {
                    StartDrag();
                }
            }
        }

        /// <summary>
        /// Publishes the selected series as a drag operation; nothing happens when no series
        /// remains after Diagnostic Report rows are dropped.
        /// </summary>
        private void StartDrag()
        {
            var selectedSeries = GetSelectedSeries();
            if (!selectedSeries.Any()) return;
            _isDragging = true;
            try
            {
                var operation = new SelectedStudiesSeriesOperation
                {
                    Operation = "SeriesView_DragDrop",
                    SelectedStudies = new List<BrowserStudyModel> {_selectedStudy},
                    SelectedSeries = selectedSeries,
                    MarkUpSeries = SeriesGrid.Items.OfType<BrowserSeriesModel>().Where(entry => entry.Type == BrowserSeriesModel.DatasetType.PresentationState || entry.Type == BrowserSeriesModel.DatasetType.StructuredReport).ToList()
                };
                // A selection that includes any presentation state or structured report series is
                // not dragged at all.
                if (operation.SelectedSeries.Any(series => series.Type == BrowserSeriesModel.DatasetType.PresentationState || series.Type == BrowserSeriesModel.DatasetType.StructuredReport))
                {
                    return;
                }

                StudyBrowserOutgoingMediator.Instance.NotifyColleagues(StudyBrowserOutgoingMessages.ThumbnailsDragDrop, operation);
            }
            finally
            {
                // The flag is cleared on every path, including the early return and exceptions, so
                // it only guards against re-entry while this call runs.
                _isDragging = false;
            }
        }

        /// <summary>
        /// Shows the sort arrow.
        /// </summary>
        /// <param name="firstPriority">The first priority.</param>
        public void ShowSortArrow(SortingData firstPriority)
        {
            // Only the first sort priority gets an arrow; a null priority, an empty column name,
            // or a name GetColumn does not know leaves all arrows as they are.
            if (firstPriority == null || string.IsNullOrEmpty(firstPriority.SortColumn))
            {
                return;
            }

            var columnToSort = GetColumn(firstPriority.SortColumn);
            if (columnToSort != null)
            {
                columnToSort.SortDirection = firstPriority.Direction;
            }
        }
    }
}
