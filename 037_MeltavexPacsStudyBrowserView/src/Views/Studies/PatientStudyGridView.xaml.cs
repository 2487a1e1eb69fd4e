/*
 * Backs a WPF data grid of patient studies that runs in either the study browser or the file
 * explorer, chosen by the creation context read at construction. Column visibility is driven from
 * a right-click menu on the header row whose leaf items carry the column field names, so a click
 * reaches its column through reflection, and each change is published to that context's outgoing
 * mediator as a list of per-column layout entries. UpdateGridLayout applies such a list back,
 * matching entries to columns by position, while GetColumn and GetColumnName translate between
 * column objects and their string names for layouts and sort arrows. Sorting, font-size changes,
 * double-click scroll suppression and keyboard-versus-mouse tracking are handled through grid
 * events and mediator messages registered in the constructor. The constructor does not build the
 * menu, so GenerateContextMenu or SetupForUseInFileExplorer has to run before custom-header
 * messages or right-clicks on the header reach it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Meltavex.Pacs.StudyBrowserView.Messages.MessageDataTypes.DataGrid;
using Meltavex.Pacs.StudyBrowserView.Messages.MessageDataTypes.Sorting;
using Meltavex.Pacs.StudyBrowserView.Messages.Mediators;
using Meltavex.Pacs.StudyBrowserView.Models.DataGrids;
using Meltavex.Pacs.StudyBrowserView.Models.Studies;
using Meltavex.Pacs.StudyBrowserView.Resources;
using Meltavex.Pacs.StudyBrowserView.ViewModels;
using Meltavex.Pacs.StudyBrowserView.ViewModels.Studies;
using Meltavex.Pacs.StudyBrowserView.Views.MainWindow;

namespace Meltavex.Pacs.StudyBrowserView.Views.Studies {
    public partial class PatientStudyGridView {
        /// <summary>
        /// View model created for this view's context; it is also the DataContext and is handed a
        /// back-reference to this view in the constructor.
        /// </summary>
        private readonly PatientStudyGridViewModel _gridModel;
        /// <summary>
        /// Built by GenerateContextMenu as category submenus or by
        /// SetupRightClickContextMenusForFileExplorer as a flat list; null until one of them runs,
        /// and replaced wholesale if either runs again.
        /// </summary>
        private ContextMenu _contextMenu;
        #region strings
        /// <summary>
        /// Headers for the three custom columns, indexed 0 to 2 for Custom1 to Custom3; a
        /// replacement list must hold at least three entries, since OnUpdateCustomHeaders and
        /// GenerateContextMenu index all three.
        /// </summary>
        private List<String> _customHeaders;

        /// <summary>
        /// These values serve both as menu item names and as the field names looked up by
        /// reflection in SetColumnVisibilityForMenuitem, so each must equal the name of its column
        /// field on this class; a mismatch leaves that menu entry changing only its check mark.
        /// </summary>
        private const string AccessionString = "Accession";
        private const string AnatomicLocationString = "AnatomicLocation";
        private const string AssignedToString = "AssignedTo";
        private const string AssignedToDateString = "AssignedToDate";
        private const string BirthDateString = "BirthDate";
        private const string CriticalFindingsString = "CriticalFindings";
        private const string CurrentUserString = "CurrentUser";
        private const string Custom1String = "Custom1";
        private const string Custom2String = "Custom2";
        private const string Custom3String = "Custom3";
        private const string DataSourcesString = "DataSources";
        private const string DifficultyString = "Difficulty";
        private const string FacilityString = "Facility";
        private const string FirstNameString = "FirstName";
        private const string GenderString = "Gender";
        private const string ImageCountString = "ImageCount";
        private const string InstitutionString = "Institution";
        private const string KeyImagesString = "KeyImages";
        private const string LastNameString = "LastName";
        private const string LocalString = "Local";
        private const string ModalityString = "Modality";
        private const string NotesString = "Notes";
        private const string OpenString = "Open";
        private const string OrganSystemString = "OrganSystem";
        private const string PathologicCategoryString = "PathologicCategory";
        private const string PathologicEntityString = "PathologicEntity";
        private const string PatientGroupString = "PatientGroup";
        private const string PatientIdString = "PatientId";
        private const string PreliminaryReadResultString = "PreliminaryReadResult";
        private const string PriorityString = "Priority";
        private const string ProcedureStatusString = "ProcedureStatus";
        private const string QualityString = "Quality";
        private const string RadiologistString = "Radiologist";
        private const string ReferringPhysicianString = "ReferringPhysician";
        private const string ReportString = "Report";
        private const string SiteCodeString = "SiteCode";
        private const string StudyDateString = "StudyDate";
        private const string StudyDescriptionString = "StudyDescription";
        private const string StudyIDString = "StudyID";
        private const string StudyOfInterestString = "StudyOfInterest";
        private const string StudyUIDString = "StudyUID";
        private const string StatusString = "Status";
        private const string TeachingFileString = "TeachingFile";
        /// <summary>
        /// Public so it can be passed to the view model's SupportsColumn check, as
        /// GenerateContextMenu does before offering the procedure codes entry.
        /// </summary>
        public const string ProcedureCodesString = "ProcedureCodes";

        /// <summary>
        /// Name for the External column, whose visibility follows the view model's
        /// ExternalColumnVisibility property; UpdateGridLayout always hides it and no menu lists
        /// it.
        /// </summary>
        public const string ExternalString = "External";
        #endregion

        /// <summary>
        /// Counter shared by all instances; each constructor takes its current value and then
        /// increments it, so the first grid is numbered 0, the next 1, and so on.
        /// </summary>
        private static int _instanceCount;
        /// <summary>
        /// This instance's number, used to keep automation IDs distinct, e.g. "StudiesGrid1" and
        /// "PatientStudyGridContextMenu1" for the second grid created.
        /// </summary>
        private readonly int _instanceNum;
        /// <summary>
        /// True from a double-click message until a StudiesOpened message; while true,
        /// DataGridRowBringIntoView swallows row scroll requests.
        /// </summary>
        private bool _openingStudyFromDoubleClick;
        /// <summary>
        /// Smallest stored width UpdateGridLayout will apply; a saved width of 34 or less leaves
        /// the column at its current width.
        /// </summary>
        public const int MinColumnWidth = 35;

       /// <summary>
       /// Last font size seen by OnFontSizeChanged; -1 means none yet, so the first message only
       /// records a size and resizes nothing.
       /// </summary>
       private int _size = -1;

        /// <summary>
        /// Creation context captured once; it decides which mediator receives layout messages,
        /// whether double-click messages are registered and whether Local and Open are forced
        /// visible.
        /// </summary>
        private readonly int _context;

        /// <summary>
        /// Set true on key-up in the grid and false on left or right mouse-button release, so it
        /// reports which kind of input came last.
        /// </summary>
        public bool LastActionWasKeyboard;

        public PatientStudyGridView() {
            // Must run first, because the lines below touch columns such as External and
            // PreliminaryReadResult that it creates.
            InitializeComponent();
            _customHeaders = new List<string> {Strings.Custom1, Strings.Custom2, Strings.Custom3};

            // CreationContext.Value is read here once; the view model and every context-dependent
            // branch in this class use this copy.
            _context = CreationContext.Value;
            _gridModel = new PatientStudyGridViewModel(_context);
            DataContext = _gridModel;
            _gridModel.StudyGrid = this;
            // Lets the view model drive the External column; see GridModelOnPropertyChanged.
            _gridModel.PropertyChanged += GridModelOnPropertyChanged;
            // External starts hidden and is shown again only when the view model reports
            // ExternalColumnVisibility as Visible.
            External.Visibility = Visibility.Hidden;
            // Without preliminary report support the column is hidden here, and UpdateGridLayout
            // hides it again after applying any saved layout.
            if (!StudyBrowserViewWindow.SupportsPreliminaryReports)
            {
                PreliminaryReadResult.Visibility = Visibility.Hidden;
            }

            // The grid's built-in sort is replaced by StudiesGridOnSorting, which hands sorting to
            // the view model.
            StudiesGrid.Sorting += StudiesGridOnSorting;
            // Double-click tracking is registered only in the study browser, so in the file
            // explorer the scroll-suppression flag is never set.
            if (_context == ViewModels.CreationContext.StudyBrowser) {
                InternalMediator.Instance.Register(InternalMessages.FilteredStudiesDoubleClicked,
                                                   OnDoubleClickStudy);
                InternalMediator.Instance.Register(InternalMessages.PatientHistoryDoubleClicked, OnDoubleClickStudy);
            }
            // Custom header changes, the StudiesOpened message and font-size changes are
            // registered in every context.
            InternalMediator.Instance.Register(InternalMessages.GridCustomHeadersChanged, OnUpdateCustomHeaders);

            StudyBrowserIncomingMediator.Instance.Register(StudyBrowserIncomingMessages.StudiesOpened,
                                                           OnStudyOpened);
            ThemesMediator.Instance.Register(ThemesMediatorMessages.SizeChanged, OnFontSizeChanged);
            // Post-increment gives this instance the counter's old value; it has to be assigned
            // before SetupAutomationIds, which builds IDs from it.
            _instanceNum = _instanceCount++;

            SetupAutomationIds();
        }

        /// <summary>
        /// Announces through the internal mediator that this grid's DataGridType is the active
        /// studies view whenever the grid gains focus.
        /// </summary>
        private void StudiesGrid_GotFocus(object sender, RoutedEventArgs e) {
            InternalMediator.Instance.NotifyColleagues(InternalMessages.ActiveStudiesViewChanged,
                                                       _gridModel.DataGridType);
        }

        /// <summary>
        /// Copies the view model's ExternalColumnVisibility onto the External column; notifications
        /// for any other property are ignored.
        /// </summary>
        private void GridModelOnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs propertyChangedEventArgs) {
            if (propertyChangedEventArgs.PropertyName == "ExternalColumnVisibility") {
                var model = sender as PatientStudyGridViewModel;
                if (model != null) {
                    External.Visibility = model.ExternalColumnVisibility;
                    if (model.ExternalColumnVisibility == Visibility.Visible) {
                        // Display index 0 places the External column leftmost whenever it is
                        // shown; the grid shifts the other columns right by one.
                        External.DisplayIndex = 0;
                    }
                }
            }
        }

        public PatientStudyGridViewModel Model {
            get { return _gridModel; }
        }

        /// <summary>
        /// Gives the grid and the three custom columns automation IDs, each custom ID being the
        /// grid ID plus the column constant, e.g. instance 2 yields "StudiesGrid2" and
        /// "StudiesGrid2Custom1".
        /// </summary>
        private void SetupAutomationIds() {
            string automationId = string.Format("StudiesGrid{0}", _instanceNum);
            StudiesGrid.SetValue(AutomationProperties.AutomationIdProperty, automationId);

            Custom1.SetValue(AutomationProperties.AutomationIdProperty, automationId + Custom1String);
            Custom2.SetValue(AutomationProperties.AutomationIdProperty, automationId + Custom2String);
            Custom3.SetValue(AutomationProperties.AutomationIdProperty, automationId + Custom3String);
        }

        /// <summary>
        /// Handles GridCustomHeadersChanged: a List&lt;string&gt; payload replaces the stored
        /// headers and relabels the Custom1 to Custom3 menu entries; a payload of any other type is
        /// ignored.
        /// </summary>
        private void OnUpdateCustomHeaders(object obj) {
            var headers = obj as List<string>;
            if (headers != null) {
                _customHeaders = headers;

                // Only second-level items are searched, which matches GenerateContextMenu where
                // the custom entries sit under Other; in the flat file explorer menu no item has
                // children, so only the stored list changes.
                foreach (Object objItem in _contextMenu.Items) {
                    var firstLevelMenuItem = objItem as MenuItem;
                    if (firstLevelMenuItem != null) {
                        foreach (Object subObjItem in firstLevelMenuItem.Items) {
                            var secondLevelMenuItem = subObjItem as MenuItem;
                            if (secondLevelMenuItem != null) {
                                if (secondLevelMenuItem.Name == Custom1String) {
                                    secondLevelMenuItem.Header = _customHeaders[0];
                                }
                                if (secondLevelMenuItem.Name == Custom2String) {
                                    secondLevelMenuItem.Header = _customHeaders[1];
                                }
                                if (secondLevelMenuItem.Name == Custom3String) {
                                    secondLevelMenuItem.Header = _customHeaders[2];
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds the study browser's header menu: six category submenus whose leaf items are named
        /// after column fields, then Show All and Hide Hideable, then wires the toggle handler to
        /// every leaf. Check marks start unset and are filled in by a later UpdateGridLayout
        /// through UpdateContextMenuCheckState.
        /// </summary>
        public void GenerateContextMenu() {
            _contextMenu = new ContextMenu();
            // The style is applied only when the resource is a Style; otherwise the menu keeps its
            // default look.
            var style = FindResource("ContextMenuStyle") as Style;
            if (style != null) {
                _contextMenu.Style = style;
            }

            // Instance-numbered ID, e.g. "PatientStudyGridContextMenu0" for the first grid.
            _contextMenu.SetValue(AutomationProperties.AutomationIdProperty,
                                  string.Format("PatientStudyGridContextMenu{0}", _instanceNum));

            var patientMenuItem = new MenuItem {Header = Strings.Patient};
            patientMenuItem.Items.Add(new MenuItem {Header = Strings.BirthDate, Name = BirthDateString});
            patientMenuItem.Items.Add(new MenuItem {Header = Strings.FirstName, Name = FirstNameString});
            patientMenuItem.Items.Add(new MenuItem {Header = Strings.Gender, Name = GenderString});
            patientMenuItem.Items.Add(new MenuItem {Header = Strings.LastName, Name = LastNameString});
            patientMenuItem.Items.Add(new MenuItem {Header = Strings.PatientGroup, Name = PatientGroupString});
            // The Patient ID entry copies the column's visibility at build time, so if that column
            // is hidden now, its entry is hidden too and cannot be used to show it.
            patientMenuItem.Items.Add(new MenuItem {Header = Strings.PatientId, Name = PatientIdString, Visibility = PatientId.Visibility});

            var studyMenuItem = new MenuItem { Header = Strings.Study };
            studyMenuItem.Items.Add(new MenuItem { Header = Strings.Accession, Name = AccessionString });
            studyMenuItem.Items.Add(new MenuItem { Header = Strings.CriticalFindings, Name = CriticalFindingsString });
            studyMenuItem.Items.Add(new MenuItem { Header = Strings.KeyImages, Name = KeyImagesString});
            studyMenuItem.Items.Add(new MenuItem { Header = Strings.ImageCount, Name = ImageCountString });
            studyMenuItem.Items.Add(new MenuItem { Header = Strings.Modality, Name = ModalityString });
            studyMenuItem.Items.Add(new MenuItem { Header = Strings.Notes, Name = NotesString});
            // Offered only with preliminary report support, matching the constructor's hiding of
            // that column otherwise.
            if (StudyBrowserViewWindow.SupportsPreliminaryReports)
            {
                studyMenuItem.Items.Add(new MenuItem { Header = Strings.PreliminaryImpressionResult, Name = PreliminaryReadResultString});
            }
            studyMenuItem.Items.Add(new MenuItem { Header = Strings.Priority, Name = PriorityString });
            // Procedure codes get an entry only when the view model supports that column.
            if (Model.SupportsColumn(ProcedureCodesString))
            {
                studyMenuItem.Items.Add(new MenuItem { Header = Strings.ProcedureCodes, Name = ProcedureCodesString });
            }
            studyMenuItem.Items.Add(new MenuItem { Header = Strings.Report, Name = ReportString });
            studyMenuItem.Items.Add(new MenuItem { Header = Strings.StudyDescription, Name = StudyDescriptionString });
            studyMenuItem.Items.Add(new MenuItem { Header = Strings.StudyID, Name=StudyIDString });
            studyMenuItem.Items.Add(new MenuItem { Header = Strings.StudyUID, Name=StudyUIDString });
            studyMenuItem.Items.Add(new MenuItem { Header = Strings.StudyOfInterest, Name = StudyOfInterestString });
            studyMenuItem.Items.Add(new MenuItem { Header = Strings.Status, Name = StatusString });
            studyMenuItem.Items.Add(new MenuItem { Header = Strings.StudyDate, Name = StudyDateString});

            var facilityMenuItem = new MenuItem {Header = Strings.Facility};
            facilityMenuItem.Items.Add(new MenuItem {Header = Strings.Facility, Name = FacilityString});
            facilityMenuItem.Items.Add(new MenuItem {Header = Strings.Institution, Name = InstitutionString});
            facilityMenuItem.Items.Add(new MenuItem {Header = Strings.ProcedureStatus, Name = ProcedureStatusString});
            facilityMenuItem.Items.Add(new MenuItem {Header = Strings.SiteCode, Name = SiteCodeString});

            var doctorsMenuItem = new MenuItem {Header = Strings.Doctors};
            doctorsMenuItem.Items.Add(new MenuItem {Header = Strings.AssignedTo, Name = AssignedToString});
            doctorsMenuItem.Items.Add(new MenuItem {Header = Strings.AssignedToDate, Name = AssignedToDateString});
            doctorsMenuItem.Items.Add(new MenuItem {Header = Strings.CurrentUser, Name = CurrentUserString});
            doctorsMenuItem.Items.Add(new MenuItem {Header = Strings.Radiologist, Name = RadiologistString});
            doctorsMenuItem.Items.Add(new MenuItem {Header = Strings.ReferringPhysician, Name = ReferringPhysicianString});

            var otherMenuItem = new MenuItem {Header = Strings.Other};
            // Labels come from _customHeaders; OnUpdateCustomHeaders later finds these entries by
            // their Custom1 to Custom3 names to relabel them.
            otherMenuItem.Items.Add(new MenuItem {Header = _customHeaders[0], Name = Custom1String});
            otherMenuItem.Items.Add(new MenuItem {Header = _customHeaders[1], Name = Custom2String});
            otherMenuItem.Items.Add(new MenuItem {Header = _customHeaders[2], Name = Custom3String});
            otherMenuItem.Items.Add(new MenuItem {Header = Strings.DataSources, Name = DataSourcesString});

            var teachingMenuItem = new MenuItem {Header = Strings.TeachingFiles};
            teachingMenuItem.Items.Add(new MenuItem {Header = Strings.AnatomicLocation, Name = AnatomicLocationString});
            teachingMenuItem.Items.Add(new MenuItem {Header = Strings.Difficulty, Name = DifficultyString});
            teachingMenuItem.Items.Add(new MenuItem {Header = Strings.OrganSystem, Name = OrganSystemString});
            teachingMenuItem.Items.Add(new MenuItem {Header = Strings.PathologicCategory, Name = PathologicCategoryString});
            teachingMenuItem.Items.Add(new MenuItem {Header = Strings.PathologicEntity, Name = PathologicEntityString});
            teachingMenuItem.Items.Add(new MenuItem {Header = Strings.Quality, Name = QualityString});
            teachingMenuItem.Items.Add(new MenuItem {Header = Strings.TeachingFile, Name = TeachingFileString});

            _contextMenu.Items.Add(patientMenuItem);
            _contextMenu.Items.Add(studyMenuItem);
            _contextMenu.Items.Add(facilityMenuItem);
            _contextMenu.Items.Add(doctorsMenuItem);
            _contextMenu.Items.Add(otherMenuItem);
            _contextMenu.Items.Add(teachingMenuItem);

            // These two command items have no children, so SetupMenuHandlers, which wires only
            // second-level items, gives them no column toggle handler.
            var showAllMenuItem = new MenuItem { Header = Strings.ShowAll };
            showAllMenuItem.Click += ShowAllMenuItemOnClick;
            _contextMenu.Items.Add(showAllMenuItem);

            var hideHideableMenuItem = new MenuItem { Header = Strings.HideHideable };
            hideHideableMenuItem.Click += HideHideableMenuItemOnClick;
            _contextMenu.Items.Add(hideHideableMenuItem);

            // Must come after every Items.Add, since only items already in the menu receive the
            // handler.
            SetupMenuHandlers();
        }

        /// <summary>
        /// Makes every column that has an entry in the category submenus visible.
        /// </summary>
        private void ShowAllMenuItemOnClick(object sender, RoutedEventArgs routedEventArgs) {
            SetVisibilityOnSubMenus(Visibility.Visible);
        }

        /// <summary>
        /// Hides every column that has a menu entry; Local, Open and External have none and keep
        /// their visibility.
        /// </summary>
        private void HideHideableMenuItemOnClick(object sender, RoutedEventArgs routedEventArgs) {
            SetVisibilityOnSubMenus(Visibility.Hidden);
        }

        /// <summary>
        /// Visits each top-level item with children and applies the visibility to every leaf below
        /// it; each leaf goes through SetColumnVisibilityForMenuitem, so one layout message is
        /// published per column.
        /// </summary>
        private void SetVisibilityOnSubMenus(Visibility visibility) {
            foreach (Object menuItem in _contextMenu.Items) {
                var mainItem = menuItem as MenuItem;
                if (mainItem != null && mainItem.Items.Count > 0) {
                    SetVisibilityForMenuItems(mainItem.Items, visibility);
                }
            }
        }

        /// <summary>
        /// Subscribes MenuItemOnClick on each item exactly two levels down, which in the category
        /// menu is every column entry and nothing else.
        /// </summary>
        private void SetupMenuHandlers() {
            foreach (Object restMenuItem in _contextMenu.Items) {
                var firstLevelMenuItem = restMenuItem as MenuItem;
                if (firstLevelMenuItem != null) {
                    foreach (Object objItem in firstLevelMenuItem.Items) {
                        var secondLevelMenuItem = objItem as MenuItem;
                        if (secondLevelMenuItem != null) {
                            secondLevelMenuItem.Click += MenuItemOnClick;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// IsCheckable is never set on these items, so the handler toggles by hand: a checked entry
        /// hides its column and an unchecked one shows it.
        /// </summary>
        private void MenuItemOnClick(object sender, RoutedEventArgs routedEventArgs) {
            var menuItem = sender as MenuItem;
            if (menuItem != null) {
                SetColumnVisibilityForMenuitem(menuItem, menuItem.IsChecked ? Visibility.Hidden : Visibility.Visible);
            }
        }

        /// <summary>
        /// Sets the check mark from the target visibility, then looks up a non-public instance
        /// field whose name equals the item's Name and sets that object's Visibility property by
        /// reflection. If no field or property matches, only the check mark changes and no layout
        /// message is sent.
        /// </summary>
        private void SetColumnVisibilityForMenuitem(MenuItem menuItem, Visibility visible) {
            menuItem.IsChecked = visible == Visibility.Visible;
            FieldInfo field = GetType().GetField(menuItem.Name, BindingFlags.NonPublic | BindingFlags.Instance);
            if (field != null) {
                Object obj = field.GetValue(this);

                if (obj != null) {
                    PropertyInfo property = obj.GetType().GetProperty("Visibility");
                    if (property != null) {
                        property.SetValue(obj, visible, null);
                        // Each change publishes the whole layout, not just the changed column.
                        UpdateColumnInfo();
                    }
                }
            }
        }

        /// <summary>
        /// Publishes the current layout to the outgoing mediator for this view's context; the file
        /// explorer always reports FilteredStudiesGrid as the grid type, and any other context
        /// sends nothing.
        /// </summary>
        private void UpdateColumnInfo()
        {
            if (_context == CreationContext.StudyBrowser) {

                StudyBrowserOutgoingMediator.Instance.NotifyColleagues(
                                                    StudyBrowserOutgoingMessages.GridColumnOrderUpdated,
                                                    new GridLayoutChangeMessage
                                                        {
                                                            ColumnLayout = GetColumnInfo(),
                                                            DataGridType = _gridModel.DataGridType
                                                        });
            } else if (_context == CreationContext.FileExplorer) {
                FileExplorerOutgoingMediator.Instance.NotifyColleagues(
                                        FileExplorerOutgoingMessages.GridColumnOrderUpdated,
                                        new GridLayoutChangeMessage
                                            {
                                                ColumnLayout = GetColumnInfo(),
                                                DataGridType = DataGridTypeEnum.FilteredStudiesGrid
                                            });
            }
        }

        /**
         * get a list of column info objects for all of the columns
         */
        public List<ColumnInfo> GetColumnInfo() {
            // Entries follow the Columns collection order, not display order, so an entry's
            // position identifies its column; UpdateGridLayout relies on this when pairing entries
            // back. ActualWidth is truncated, e.g. 120.7 becomes 120.
            var columnInfos = StudiesGrid.Columns.Select(column => new ColumnInfo
                                                               {
                                                                   DisplayIndex = column.DisplayIndex,
                                                                   Width = (int)column.ActualWidth,
                                                                   Visibility = column.Visibility
                                                               });
            return columnInfos.ToList();
        }

        /// <summary>
        /// Recursive: items with children are descended into, and only childless items change a
        /// column's visibility.
        /// </summary>
        private void SetVisibilityForMenuItems(ItemCollection items, Visibility visibility) {
            foreach (Object objItem in items) {
                var menuItem = objItem as MenuItem;
                if (menuItem != null) {
                    if (menuItem.Items.Count > 0) {
                        SetVisibilityForMenuItems(menuItem.Items, visibility);
                    } else {
                        SetColumnVisibilityForMenuitem(menuItem, visibility);
                    }
                }
            }
        }

        /// <summary>
        /// Marks the event handled so the grid does not sort itself, picks the next direction from
        /// the column's current arrow, shows it on the column and passes column and direction to
        /// the view model. An unsorted or descending column becomes ascending; an ascending one
        /// becomes descending.
        /// </summary>
        private void StudiesGridOnSorting(object sender, DataGridSortingEventArgs sortingArgs) {
            sortingArgs.Handled = true;

            var viewModel = DataContext as PatientStudyGridViewModel;
            if (viewModel != null) {
                ListSortDirection direction = (sortingArgs.Column.SortDirection != ListSortDirection.Ascending)
                                                  ? ListSortDirection.Ascending
                                                  : ListSortDirection.Descending;
                // SortMemberPath names the column to the view model; ShowSortArrow later maps such
                // names back to a column with GetColumn.
                var sortData = new SortingData
                                   {
                                       Direction = direction,
                                       SortColumn = sortingArgs.Column.SortMemberPath
                                   };
                // The arrow is set here directly because handling the event stops the grid from
                // updating it.
                sortingArgs.Column.SortDirection = direction;
                viewModel.UpdateSortPriority(sortData);
            }
        }

        /**
         * called when a user has changed the column order with drag and drop
         */
        private void StudiesGridColumnReordered(object sender, DataGridColumnEventArgs e) {
            // Publishes the new display indexes so the stored layout follows the drag.
            UpdateColumnInfo();
        }

        /**
         * update the order of the columns and sets their visibility and width
         */
        public void UpdateGridLayout(List<ColumnInfo> columnLayout) {
            // Sets the display index and width of the column based on the column info
            int index = 0;
            // Entry i is applied to Columns[i], matching GetColumnInfo's order. Each covered
            // column gets its stored display index, its stored width if wide enough, and its
            // stored visibility only if the view model supports it and it is not External;
            // otherwise it is hidden.
            while (index < StudiesGrid.Columns.Count) {
                if (index < columnLayout.Count) {
                    StudiesGrid.Columns[index].DisplayIndex = columnLayout[index].DisplayIndex;

                    // E.g. a stored width of 20 is skipped, while 35 or 200 is applied.
                    if (columnLayout[index].Width >= MinColumnWidth) {
                        StudiesGrid.Columns[index].Width = columnLayout[index].Width;
                    }

                   // The string name links this column to the view model's support check and to
                   // its menu entry.
                   string columnName = GetColumnName(StudiesGrid.Columns[index]);
                   if (Model.SupportsColumn(columnName) &&
                      (columnName != ExternalString)) {
                      StudiesGrid.Columns[index].Visibility = columnLayout[index].Visibility;
                   } else {
                      StudiesGrid.Columns[index].Visibility = Visibility.Hidden;
                   }
                    // The check mark follows the stored visibility even when the column itself was
                    // forced hidden just above.
                    UpdateContextMenuCheckState(columnName, columnLayout[index].Visibility);
                } else {
                    // A shorter layout stops here, leaving index at the first column it does not
                    // cover.
                    break;
                }
              index++;
            }

            // Hide the columns the layout doesn't cover
            while(index > 0 && index < StudiesGrid.Columns.Count) {
                // Only reached when the layout held at least one entry; e.g. 40 entries for 45
                // columns hides columns 40 to 44, while an empty layout leaves every column as it
                // was.
                StudiesGrid.Columns[index].Visibility = Visibility.Hidden;
                index++;
            }
            // Runs after the layout is applied so no saved layout can show this column without
            // preliminary report support.
            if (!StudyBrowserViewWindow.SupportsPreliminaryReports)
            {
                PreliminaryReadResult.Visibility = Visibility.Hidden;
            }
            
            // Shouldn't ever be able to hide these two columns in the browser
            if (_context == CreationContext.StudyBrowser) {
                // Placed after the layout loops so it overrides any stored Hidden for these two
                // columns; they also have no menu entry.
                Local.Visibility = Visibility.Visible;
                Open.Visibility = Visibility.Visible;
            }

        }

        /// <summary>
        /// Expects a boxed int. Each step of font size moves every column's width by 12 pixels in
        /// the same direction, measured from its current rendered width and floored at 10. E.g. 12
        /// to 14 adds 24, so 100 becomes 124; 14 to 13 subtracts 12, so a 15-wide column would
        /// reach 3 and is set to 10.
        /// </summary>
        private void OnFontSizeChanged(object obj) {
            var newSize = (int) obj;

            if (_size != -1) {
                int val = 0;

                if (newSize > _size) {
                    val = (newSize - _size)*12;
                }
                if (newSize < _size) {
                    val = (_size - newSize)*-12;
                }

                // With an unchanged size val stays 0 and each column is still pinned to its
                // current rendered width; no layout message is published for any of these changes.
                foreach (DataGridColumn column in StudiesGrid.Columns) {
                    int width = (int) column.ActualWidth + val;
                    column.Width = (width > 10) ? width : 10;
                }
            }
            _size = newSize;
        }

        /**
         * called to update the check marks on the context menu when the columns are reordered
         */
        private void UpdateContextMenuCheckState(string name, Visibility visibility) {
            // Does nothing before a menu exists, so a layout applied earlier leaves no check
            // marks.
            if (_contextMenu != null) {
                MenuItem menuItem = FindMenuItemByName(name, _contextMenu.Items);
                if (menuItem != null) {
                    menuItem.IsChecked = visibility == Visibility.Visible;
                }
            }
        }

        /// <summary>
        /// Depth-first search returning the first childless item with the given name; a matching
        /// item that has children is searched into instead of returned, and null means no match.
        /// </summary>
        private MenuItem FindMenuItemByName(string name, ItemCollection items) {
            foreach (Object objItem in items) {
                var menuItem = objItem as MenuItem;
                if (menuItem != null) {
                    if (menuItem.Name == name) {
                        if (menuItem.Items == null || menuItem.Items.Count == 0) {
                            return menuItem;
                        }
                    }
                    if (menuItem.Items != null && menuItem.Items.Count > 0) {
                        MenuItem result = FindMenuItemByName(name, menuItem.Items);
                        if (result != null) {
                            return result;
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Maps a column object to its constant by comparing it against each named column field in
        /// turn; the first match wins and an unknown column yields an empty string.
        /// </summary>
        private string GetColumnName(DataGridColumn dataGridColumn) {
            if (Equals(dataGridColumn, PatientId)) {
                return PatientIdString;
            }
            if (Equals(dataGridColumn, Priority)) {
                return PriorityString;
            }
            if (Equals(dataGridColumn, LastName)) {
                return LastNameString;
            }
            if (Equals(dataGridColumn, FirstName)) {
                return FirstNameString;
            }
            if (Equals(dataGridColumn, PreliminaryReadResult)) {
                return PreliminaryReadResultString;
            }
            if (Equals(dataGridColumn, BirthDate)) {
                return BirthDateString;
            }
            if (Equals(dataGridColumn, StudyDate)) {
                return StudyDateString;
            }
            if (Equals(dataGridColumn, Gender)) {
                return GenderString;
            }
            if (Equals(dataGridColumn, Modality)) {
                return ModalityString;
            }
            if (Equals(dataGridColumn, Notes)) {
                return NotesString;
            }
            if (Equals(dataGridColumn, StudyDescription)) {
                return StudyDescriptionString;
            }
            if (Equals(dataGridColumn, Status)) {
                return StatusString;
            }
            if (Equals(dataGridColumn, ImageCount)) {
                return ImageCountString;
            }
            if (Equals(dataGridColumn, Accession)) {
                return AccessionString;
            }
            if (Equals(dataGridColumn, Report)) {
                return ReportString;
            }
            if (Equals(dataGridColumn, PatientGroup)) {
                return PatientGroupString;
            }
            if (Equals(dataGridColumn, DataSources)) {
                return DataSourcesString;
            }
            if (Equals(dataGridColumn, CurrentUser)) {
                return CurrentUserString;
            }
            if (Equals(dataGridColumn, Custom1)) {
                return Custom1String;
            }
            if (Equals(dataGridColumn, Custom2)) {
                return Custom2String;
            }
            if (Equals(dataGridColumn, Custom3)) {
                return Custom3String;
            }
            if (Equals(dataGridColumn, Facility)) {
                return FacilityString;
            }
            if (Equals(dataGridColumn, CriticalFindings)) {
                return CriticalFindingsString;
            }
            if (Equals(dataGridColumn, KeyImages)) {
                return KeyImagesString;
            }
            if (Equals(dataGridColumn, Institution)) {
                return InstitutionString;
            }
            if (Equals(dataGridColumn, TeachingFile)) {
                return TeachingFileString;
            }
            if (Equals(dataGridColumn, ProcedureStatus)) {
                return ProcedureStatusString;
            }
            if (Equals(dataGridColumn, Radiologist)) {
                return RadiologistString;
            }
            if (Equals(dataGridColumn, ReferringPhysician)) {
                return ReferringPhysicianString;
            }
            if (Equals(dataGridColumn, SiteCode)) {
                return SiteCodeString;
            }
            if (Equals(dataGridColumn, StudyUID)) {
                return StudyUIDString;
            }
            if (Equals(dataGridColumn, OrganSystem)) {
                return OrganSystemString;
            }
            if (Equals(dataGridColumn, AnatomicLocation)) {
                return AnatomicLocationString;
            }
            if (Equals(dataGridColumn, PathologicCategory)) {
                return PathologicCategoryString;
            }
            if (Equals(dataGridColumn, PathologicEntity)) {
                return PathologicEntityString;
            }
            if (Equals(dataGridColumn, Quality)) {
                return QualityString;
            }
            if (Equals(dataGridColumn, Difficulty)) {
                return DifficultyString;
            }
            if (Equals(dataGridColumn, Local)) {
                return LocalString;
            }
            if (Equals(dataGridColumn, StudyOfInterest)) {
                return StudyOfInterestString;
            }
            if (Equals(dataGridColumn, Open)) {
                return OpenString;
            }
            if (Equals(dataGridColumn, AssignedTo)) {
                return AssignedToString;
            }
            if (Equals(dataGridColumn, AssignedToDate)) {
                return AssignedToDateString;
            }
            if (Equals(dataGridColumn, StudyID)) {
                return StudyIDString;
            }
            if (Equals(dataGridColumn, Notes)) {
                return NotesString;
            }
            if (Equals(dataGridColumn, ProcedureCodes)) {
                return ProcedureCodesString;
            }
            if (Equals(dataGridColumn, External))
            {
               return ExternalString;
            }
            return "";
        }

        /// <summary>
        /// Reverse of GetColumnName for names from sort data. Report, CriticalFindings, KeyImages,
        /// TeachingFile and StudyOfInterest also answer to an alternate name, e.g. "HasReport"
        /// returns the Report column; an unknown name returns null.
        /// </summary>
        private DataGridColumn GetColumn(string columnName) {
            if (columnName == PatientIdString) {
                return PatientId;
            }
            if (columnName == PriorityString) {
                return Priority;
            }
            if (columnName == LastNameString) {
                return LastName;
            }
            if (columnName == FirstNameString) {
                return FirstName;
            }
            if (columnName == PreliminaryReadResultString) {
                return PreliminaryReadResult;
            }
            if (columnName == BirthDateString) {
                return BirthDate;
            }
            if (columnName == StudyDateString) {
                return StudyDate;
            }
            if (columnName == GenderString) {
                return Gender;
            }
            if (columnName == ModalityString) {
                return Modality;
            }
            if (columnName == NotesString) {
                return Notes;
            }
            if (columnName == StudyDescriptionString) {
                return StudyDescription;
            }
            if (columnName == StatusString) {
                return Status;
            }
            if (columnName == ImageCountString) {
                return ImageCount;
            }
            if (columnName == AccessionString) {
                return Accession;
            }
            if ((columnName == ReportString) || (columnName == "HasReport")) {
                return Report;
            }
            if (columnName == PatientGroupString) {
                return PatientGroup;
            }
            if (columnName == DataSourcesString) {
                return DataSources;
            }
            if (columnName == CurrentUserString) {
                return CurrentUser;
            }
            if (columnName == Custom1String) {
                return Custom1;
            }
            if (columnName == Custom2String) {
                return Custom2;
            }
            if (columnName == Custom3String) {
                return Custom3;
            }
            if (columnName == FacilityString) {
                return Facility;
            }
            if ((columnName == CriticalFindingsString) || (columnName == "HasCriticalFindings")) {
                return CriticalFindings;
            }
            if ((columnName == KeyImagesString) || (columnName == "HasKeyImages")) {
                return KeyImages;
            }
            if (columnName == InstitutionString) {
                return Institution;
            }
            if ((columnName == TeachingFileString) || (columnName == "IsTeachingFile"))  {
                return TeachingFile;
            }
            if (columnName == ProcedureStatusString) {
                return ProcedureStatus;
            }
            if (columnName == RadiologistString) {
                return Radiologist;
            }
            if (columnName == ReferringPhysicianString) {
                return ReferringPhysician;
            }
            if (columnName == SiteCodeString) {
                return SiteCode;
            }
            if (columnName == StudyUIDString) {
                return StudyUID;
            }
            if (columnName == OrganSystemString) {
                return OrganSystem;
            }
            if (columnName == AnatomicLocationString) {
                return AnatomicLocation;
            }
            if (columnName == PathologicCategoryString) {
                return PathologicCategory;
            }
            if (columnName == PathologicEntityString) {
                return PathologicEntity;
            }
            if (columnName == QualityString) {
                return Quality;
            }
            if (columnName == DifficultyString) {
                return Difficulty;
            }
            if (columnName == LocalString) {
                return Local;
            }
            if ((columnName == StudyOfInterestString) || (columnName == "IsStudyOfInterest")) {
                return StudyOfInterest;
            }
            if (columnName == OpenString) {
                return Open;
            }
            if (columnName == AssignedToString) {
                return AssignedTo;
            }
            if (columnName == AssignedToDateString) {
                return AssignedToDate;
            }
            if (columnName == StudyIDString) {
                return StudyID;
            }
            if (columnName == NotesString) {
                return Notes;
            }
            if (columnName == ProcedureCodesString) {
                return ProcedureCodes;
            }
            if (columnName == ExternalString) {
                return External;
            }
          
            return null;
        }

        /// <summary>
        /// Publishes the layout on every left-button release over the grid, whether or not anything
        /// changed, which also captures widths after a column edge is dragged.
        /// </summary>
        private void StudiesGridMouseLeftButtonUp(object sender, MouseButtonEventArgs e) {
            UpdateColumnInfo();
            LastActionWasKeyboard = false;
        }

        /// <summary>
        /// Opens the column menu only when the release point lies inside the header presenter's
        /// width and height measured from its top-left corner; a release over the rows lies below
        /// ActualHeight and opens nothing, as does a grid with no header presenter.
        /// </summary>
        private void UserControlMouseRightButtonUp(object sender, MouseButtonEventArgs e) {
            LastActionWasKeyboard = false;

            DataGridColumnHeadersPresenter columnHeadersPresenter = DataGridUtil.FindVisualChild<DataGridColumnHeadersPresenter>(StudiesGrid);

            if (columnHeadersPresenter != null) {
                Point position = e.GetPosition(columnHeadersPresenter);
                if (position.X < columnHeadersPresenter.ActualWidth && position.Y < columnHeadersPresenter.ActualHeight) {
                    _contextMenu.IsOpen = true;
                }
            }
        }

        /**
         * called when a user has double clicked on a study
         */
        private void OnDoubleClickStudy(object obj) {
            // Registered for both the filtered-list and patient-history double-click messages; the
            // payload is ignored.
            _openingStudyFromDoubleClick = true;
        }

        private void OnStudyOpened(object obj) {
            // Clears the flag once studies are reported open, letting rows scroll into view again.
            _openingStudyFromDoubleClick = false;
        }

        /// <summary>
        /// While a double-clicked study is being opened, marks row bring-into-view requests handled
        /// so the grid does not scroll to that row.
        /// </summary>
        private void DataGridRowBringIntoView(object sender, RequestBringIntoViewEventArgs e) {
            if (_openingStudyFromDoubleClick) {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Column visibility is set before the menu is built because the Patient ID entry copies
        /// that column's visibility when it is created.
        /// </summary>
        public void SetupForUseInFileExplorer() {
            SetupColumnVisibilityForFileExplorer();
            SetupRightClickContextMenusForFileExplorer();
        }

        /// <summary>
        /// Flat menu with one top-level entry for each of the thirteen columns that
        /// SetupColumnVisibilityForFileExplorer shows; there are no categories or Show All and Hide
        /// Hideable commands.
        /// </summary>
        private void SetupRightClickContextMenusForFileExplorer() {
            _contextMenu = new ContextMenu { Style = FindResource("ContextMenuStyle") as Style };
            _contextMenu.SetValue(AutomationProperties.AutomationIdProperty,
                                  string.Format("FileExplorerPatientGridContextMenu{0}", _instanceNum));
            _contextMenu.Items.Add(new MenuItem { Header = Strings.Accession, Name = AccessionString });
            _contextMenu.Items.Add(new MenuItem { Header = Strings.BirthDate, Name = BirthDateString });
            _contextMenu.Items.Add(new MenuItem { Header = Strings.FirstName, Name = FirstNameString });
            _contextMenu.Items.Add(new MenuItem { Header = Strings.Facility, Name = FacilityString });
            _contextMenu.Items.Add(new MenuItem { Header = Strings.Gender, Name = GenderString });
            _contextMenu.Items.Add(new MenuItem { Header = Strings.LastName, Name = LastNameString });
            _contextMenu.Items.Add(new MenuItem { Header = Strings.Modality, Name = ModalityString });
            _contextMenu.Items.Add(new MenuItem { Header = Strings.PatientGroup, Name = PatientGroupString });
            _contextMenu.Items.Add(new MenuItem { Header = Strings.PatientId, Name = PatientIdString, Visibility = PatientId.Visibility });
            _contextMenu.Items.Add(new MenuItem { Header = Strings.Priority, Name = PriorityString });
            _contextMenu.Items.Add(new MenuItem { Header = Strings.Status, Name = StatusString });
            _contextMenu.Items.Add(new MenuItem { Header = Strings.StudyDate, Name = StudyDateString });
            _contextMenu.Items.Add(new MenuItem { Header = Strings.StudyDescription, Name = StudyDescriptionString });
            SetupFileExplorerMenuHandlers();
        }

        /// <summary>
        /// Unlike SetupMenuHandlers this wires first-level items, and starts each one checked to
        /// match its column, which was just made visible.
        /// </summary>
        private void SetupFileExplorerMenuHandlers() {
            foreach (Object restMenuItem in _contextMenu.Items) {
                var menuItem = restMenuItem as MenuItem;
                if (menuItem != null) {
                    menuItem.Click += MenuItemOnClick;
                    menuItem.IsChecked = true; ;
                }
            }
        }

        /// <summary>
        /// Shows the thirteen columns that the file explorer menu lists and hides every other named
        /// column; the hidden ones have no entry in that menu, so it cannot show them.
        /// </summary>
        private void SetupColumnVisibilityForFileExplorer() {
            PatientId.Visibility = Visibility.Visible;
            LastName.Visibility = Visibility.Visible;
            FirstName.Visibility = Visibility.Visible;
            Gender.Visibility = Visibility.Visible;
            BirthDate.Visibility = Visibility.Visible;
            PatientGroup.Visibility = Visibility.Visible;
            Priority.Visibility = Visibility.Visible;
            StudyDate.Visibility = Visibility.Visible;
            Modality.Visibility = Visibility.Visible;
            StudyDescription.Visibility = Visibility.Visible;
            Accession.Visibility = Visibility.Visible;
            Status.Visibility = Visibility.Visible;
            Facility.Visibility = Visibility.Visible;

            PreliminaryReadResult.Visibility = Visibility.Hidden;
            Notes.Visibility = Visibility.Hidden;
            ImageCount.Visibility = Visibility.Hidden;
            Report.Visibility = Visibility.Hidden;
            DataSources.Visibility = Visibility.Hidden;
            CurrentUser.Visibility = Visibility.Hidden;
            Custom1.Visibility = Visibility.Hidden;
            Custom2.Visibility = Visibility.Hidden;
            Custom3.Visibility = Visibility.Hidden;
            CriticalFindings.Visibility = Visibility.Hidden;
            KeyImages.Visibility = Visibility.Hidden;
            Institution.Visibility = Visibility.Hidden;
            TeachingFile.Visibility = Visibility.Hidden;
            ProcedureStatus.Visibility = Visibility.Hidden;
            Radiologist.Visibility = Visibility.Hidden;
            ReferringPhysician.Visibility = Visibility.Hidden;
            SiteCode.Visibility = Visibility.Hidden;
            StudyUID.Visibility = Visibility.Hidden;
            OrganSystem.Visibility = Visibility.Hidden;
            AnatomicLocation.Visibility = Visibility.Hidden;
            PathologicCategory.Visibility = Visibility.Hidden;
            PathologicEntity.Visibility = Visibility.Hidden;
            Quality.Visibility = Visibility.Hidden;
            Difficulty.Visibility = Visibility.Hidden;
            Local.Visibility = Visibility.Hidden;
            StudyOfInterest.Visibility = Visibility.Hidden;
            Open.Visibility = Visibility.Hidden;
            AssignedTo.Visibility = Visibility.Hidden;
            AssignedToDate.Visibility = Visibility.Hidden;
            StudyID.Visibility = Visibility.Hidden;
            Notes.Visibility = Visibility.Hidden;
            ProcedureCodes.Visibility = Visibility.Hidden;
            External.Visibility = Visibility.Hidden;
        }

        /**
         * display up or down arrow on the specified column
         */

        public void ShowSortArrow(SortingData sortInfo) {
            // A missing sort or empty column name leaves every arrow unchanged.
            if (sortInfo == null || string.IsNullOrEmpty(sortInfo.SortColumn)) {
                return;
            }
            // Only the named column's arrow is set; arrows already on other columns stay, and a
            // name GetColumn does not know changes nothing.
            DataGridColumn column = GetColumn(sortInfo.SortColumn);
            if (column != null) {
                column.SortDirection = sortInfo.Direction;
            }
        }

        /**
         * scrolls the grid to center the displayed study
         */
        public void ScrollToSelectedStudy(BrowserStudyModel selectedStudy) {
            // ScrollIntoView brings the row on screen first, then DataGridScroller centres it in
            // the visible area.
            StudiesGrid.ScrollIntoView(selectedStudy);
            DataGridScroller.ScrollToCenterOfView(StudiesGrid, selectedStudy);
        }

        /// <summary>
        /// Any key released in the grid marks keyboard as the last input; the mouse-button handlers
        /// clear it.
        /// </summary>
        private void StudiesGridKeyUp(object sender, KeyEventArgs e) {
            LastActionWasKeyboard = true;
        }


    }
}
