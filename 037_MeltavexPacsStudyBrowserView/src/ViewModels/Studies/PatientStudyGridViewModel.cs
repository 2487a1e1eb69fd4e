/*
 * Holds the studies shown in one study grid and turns selection, sorting, grouping and open-state
 * changes into mediator messages. Incoming mediator messages update opened-study markers, study
 * properties, custom header titles and the selection, while the SelectedStudy setter decides which
 * outgoing messages a new selection sends. Two static fields are shared by every instance, so a
 * selection in one grid can stop another grid from sending the same study again. The Studies
 * collection is the source, and StudiesView adds the comparer-based sort and the group-by
 * descriptions that the grid binds to. The context number passed to the constructor decides which
 * mediators are subscribed and where sort changes are sent.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using Meltavex.PACS.Services;
using Meltavex.Pacs.StudyBrowserView.Commands.SelectionCommands;
using Meltavex.Pacs.StudyBrowserView.Helpers;
using Meltavex.Pacs.StudyBrowserView.Models.DataGrids;
using Meltavex.Pacs.StudyBrowserView.Models.Studies;
using Meltavex.Pacs.StudyBrowserView.Messages.MessageDataTypes.DataGrid;
using Meltavex.Pacs.StudyBrowserView.Messages.MessageDataTypes.Filters.CustomHeaders;
using Meltavex.Pacs.StudyBrowserView.Messages.MessageDataTypes.Selection;
using Meltavex.Pacs.StudyBrowserView.Messages.MessageDataTypes.Sorting;
using Meltavex.Pacs.StudyBrowserView.Messages.MessageDataTypes.Studies;
using Meltavex.Pacs.StudyBrowserView.Messages.Mediators;
using Meltavex.Pacs.StudyBrowserView.Resources;
using Meltavex.Pacs.StudyBrowserView.Sorting;
using Meltavex.Pacs.StudyBrowserView.Views.Studies;
using Meltavex.Shared.Messaging;
using Meltavex.Pacs.StudyBrowserView.Views.Styles.Colors;
using Meltavex.Pacs.StudyBrowserView.Views.Styles.Sizes;
using Meltavex.Utilities;
using Strings = Meltavex.Pacs.StudyBrowserView.Resources.Strings;


namespace Meltavex.Pacs.StudyBrowserView.ViewModels.Studies
{
    /// <summary>
    /// Handles the data for the studies grid
    /// </summary>
    public class PatientStudyGridViewModel : NotifyPropertyObject
    {
        /// <summary>
        /// Static, so every grid instance shares it: the last study whose selection was sent out
        /// from a filtered or related-studies grid. A new selection is only sent again when it is a
        /// different study, and ClearLastSelectedStudy resets it.
        /// </summary>
        private static BrowserStudyModel _lastSelectionChangedStudy;
        /// <summary>
        /// Last non-null study selected in this grid. When the selection is cleared while studies
        /// remain, the setter asks for this study to be selected again.
        /// </summary>
        private BrowserStudyModel _viewLastSelectedStudy;
        /// <summary>
        /// Created only when SetupStudiesSelectionHelper is called; it is not read anywhere else in
        /// this class.
        /// </summary>
        private StudySelectionHelper _filteredStudySelectionHelper;

        /// <summary>
        /// The list of studies
        /// </summary>
        public ObservableCollection<BrowserStudyModel> Studies { get; set; }

        /// <summary>
        /// The list of studies view
        /// </summary>
        public ListCollectionView StudiesView { get; set; }

        /// <summary>
        /// Studies reported as open, keyed by PatientGroup plus StudyUID. OnStudiesOpened adds to
        /// it without duplicates, OnStudyClosed removes from it, and UpdateOpenStudyStatus copies
        /// it onto each study's OpenInViewer flag.
        /// </summary>
        private readonly List<UniqueStudyIdentifier> _openedStudies = new List<UniqueStudyIdentifier>();

        private BrowserStudyModel _selectedStudy;

        /// <summary>
        /// The currently selected study
        /// </summary>
        public BrowserStudyModel SelectedStudy
        {
            // Returns the stored study even when the setter ignored a later assignment, such as
            // one made before startup completed.
            get
            {
                return _selectedStudy;
            }
            // The order of the early returns matters. First, assignments made before startup
            // completed are dropped. Next, a same-study replacement is stored without any message.
            // Then a cleared selection either reselects the last study or notifies and stops. Only
            // after that come the outgoing messages for a real new study.
            set
            {
                // Until startup completes, any binding or code assignment is ignored entirely, so
                // _selectedStudy keeps its previous value and no property change is raised.
                if(!StudyBrowserIncomingMediator.StartupCompleted)
                {
                    //ignore inital value setting
                    return;
                }

                var prevStudy = _selectedStudy;

                // Uses reference inequality, so a different model object for the same study still
                // gets past this check.
                if (_selectedStudy != value)
                {
                    _selectedStudy = value;

                    // A different object for the same study replaces the stored reference but
                    // returns before any message or PropertyChanged. The grid therefore gets no
                    // notice of the swap.
                    if (_selectedStudy != null && _selectedStudy.IsSameStudy(prevStudy))
                    {
                        return;
                    }

                    // A null assignment while the grid still has rows and an earlier selection
                    // sends SelectStudy with that earlier study. OnSelectStudy in the registered
                    // grid models then assigns it again. _selectedStudy stays null here and no
                    // PropertyChanged is raised.
                    if (_selectedStudy == null && Studies.Count > 0 && _viewLastSelectedStudy != null)
                    {
                        StudyBrowserIncomingMediator.Instance.NotifyColleagues(StudyBrowserIncomingMessages.SelectStudy, _viewLastSelectedStudy, true);
                        return;
                    }

                    // Both related-studies grid types tell the patient history mediator about
                    // every change, including a change to null, before the general selection
                    // message is sent.
                    if (DataGridType == DataGridTypeEnum.PatientHistoryDialogRelatedStudiesGrid ||
                        DataGridType == DataGridTypeEnum.StudyBrowserRelatedStudiesGrid)
                    {
                        PatientHistoryInternalMediator.Instance.NotifyColleagues(PatientHistoryInternalMessages.PatientHistoryStudySelected, _context, _selectedStudy);
                    }

                    // Sent for every accepted change, null included, ahead of the null handling
                    // below.
                    InternalMediator.Instance.NotifyColleagues(InternalMessages.StudySelectionChanged, _selectedStudy);

                    // A null selection that was not turned into a reselect raises PropertyChanged
                    // and stops. The shared last-sent study is cleared only when the grid is
                    // empty, so a later selection of that same study is sent again.
                    if (_selectedStudy == null)
                    {
                        RaisePropertyChanged(() => SelectedStudy);
                        
                        if (Studies.Count == 0)
                        {
                            _lastSelectionChangedStudy = null;
                        }

                        return;
                    }

                    // From here on the value is non-null, so it becomes the study that a later
                    // clear falls back to.
                    _viewLastSelectedStudy = _selectedStudy;

                    // Only the patient history dialog grid sends StudySelected, and only for
                    // selections that did not come from SelectStudy, OnSelectStudy,
                    // SelectFirstStudy or the other programmatic paths.
                    if (DataGridType == DataGridTypeEnum.PatientHistoryDialogRelatedStudiesGrid && _selectionInitiatedByUser)
                    {
                        PatientHistoryInternalMediator.Instance.NotifyColleagues(PatientHistoryInternalMessages.StudySelected, _context, (object)_selectedStudy);
                    }

                    // Programmatic selections pass only when this grid's type matches the type
                    // that last sent a selection. For example, SelectFirstStudy sets the shared
                    // type to FilteredStudiesGrid first, so a filtered grid still sends its
                    // messages. SelectOpenedStudy sets it to None, which suppresses them.
                    if (DataGridType == _lastSelectionType || _selectionInitiatedByUser)
                    {
                        // Compares against the study last sent from any instance, so picking the
                        // same study in another grid type does not send it twice.
                        if (_lastSelectionChangedStudy == null || !_lastSelectionChangedStudy.IsSameStudy(_selectedStudy))
                        {
                            if (DataGridType == DataGridTypeEnum.FilteredStudiesGrid)
                            {
                                // A keyboard-driven change sends only FilteredStudyChanged. A
                                // mouse or other change also sends the internal expand message and
                                // FilteredStudySelected.
                                if (StudyGrid.LastActionWasKeyboard)
                                {
                                    StudyBrowserOutgoingMediator.Instance.NotifyColleagues(StudyBrowserOutgoingMessages.FilteredStudyChanged, _selectedStudy);
                                }
                                else
                                {
                                    //internal messsage used to expaned stack items containing the study
                                    InternalMediator.Instance.NotifyColleagues(InternalMessages.FilterStudySelectedInternal, _selectedStudy);
                                    StudyBrowserOutgoingMediator.Instance.NotifyColleagues(StudyBrowserOutgoingMessages.FilteredStudySelected, _selectedStudy);
                                }
                            }


                            if (DataGridType == DataGridTypeEnum.StudyBrowserRelatedStudiesGrid)
                            {
                                StudyBrowserOutgoingMediator.Instance.NotifyColleagues(StudyBrowserOutgoingMessages.PatientHistoryStudySelected, _selectedStudy);
                            }

                            // Only these two grid types record what they sent. Selections in other
                            // grid types never update the shared last study or type.
                            if(DataGridType == DataGridTypeEnum.StudyBrowserRelatedStudiesGrid || DataGridType == DataGridTypeEnum.FilteredStudiesGrid)
                            {
                                _lastSelectionChangedStudy = _selectedStudy;
                                _lastSelectionType = _dataGridType;
                            }
                        }
                    }

                    // For the file explorer grid, each non-null selection starts a series query.
                    // The result and error callbacks send back to the file explorer incoming
                    // mediator, whatever the outcome of the other checks above.
                    if (DataGridType == DataGridTypeEnum.FileExplorerStudiesGrid)
                    {
                        var data = new RelatedStudyData
                            {
                                Study = _selectedStudy,
                                SendResults = results => FileExplorerIncomingMediator.Instance.NotifyColleagues(FileExplorerIncomingMessages.SeriesDataAvailable, results, true),
                                ErrorAction = exception => FileExplorerIncomingMediator.Instance.NotifyColleagues(FileExplorerIncomingMessages.ErrorExceptionReceived, exception, true)
                            };
                        FileExplorerOutgoingMediator.Instance.NotifyColleagues(FileExplorerOutgoingMessages.QueryStudySeries, data);
                    }

                    RaisePropertyChanged(() => SelectedStudy);
                }
            }
        }

        /// <summary>
        /// The primary study
        /// </summary>
        public BrowserStudyModel PrimaryStudy { get; set; }

        /// <summary>
        /// Backing fields for the three custom column titles. The constructor sets them to the
        /// resource defaults, and UpdateCustomHeaders replaces them.
        /// </summary>
        private string _customHeader1;
        private string _customHeader2;
        private string _customHeader3;

        /// <summary>
        /// Comparer used by StudiesView.CustomSort. The field initializer runs before the
        /// constructor, so the view starts with this instance. A later replacement in the
        /// DataGridType setter reaches the view only when CustomSort is assigned again.
        /// </summary>
        private StudyComparer _studyComparer = new StudyComparer(false);

        /// <summary>
        /// The custom header 1 title
        /// </summary>
        public string CustomHeader1
        {
            get 
            {
                return _customHeader1;
            }
            set
            {
                
                // The title is stored and PropertyChanged raised only when the text actually
                // changes.
                if (_customHeader1 != value)
                {
                    _customHeader1 = value;
                    RaisePropertyChanged(() => CustomHeader1);
                }
            }
        }

        /// <summary>
        /// The custom header 2 title
        /// </summary>
        public string CustomHeader2
        {
            get 
            {
                return _customHeader2;
            }
            set
            {
                // Same change-only rule as CustomHeader1.
                if (_customHeader2 != value)
                {
                    _customHeader2 = value;
                    RaisePropertyChanged(() => CustomHeader2);
                }
            }
        }


        /// <summary>
        /// The custom header 3 title
        /// </summary>
        public string CustomHeader3
        {
            get 
            {
                return _customHeader3;
            }
            set
            {
                // Same change-only rule as CustomHeader1.
                if (_customHeader3 != value)
                {
                    _customHeader3 = value;
                    RaisePropertyChanged(() => CustomHeader3);
                }
            }
        }

        /// <summary>
        /// Instance grid type. It controls which outgoing messages a selection sends, which columns
        /// are allowed and which cached open operations this grid answers.
        /// </summary>
        private DataGridTypeEnum _dataGridType;
        /// <summary>
        /// Static and shared by all instances: the grid type that last sent a selection. The
        /// SelectedStudy setter compares it with the current grid type, and SelectFirstStudy and
        /// SelectOpenedStudy set it around their assignments.
        /// </summary>
        private static DataGridTypeEnum _lastSelectionType;
        /// <summary>
        /// Studies from the last "StudyBrowser_Open" menu operation aimed at this grid type.
        /// SelectOpenedStudy searches them when a single study is reported open.
        /// </summary>
        private IEnumerable<BrowserStudyModel> _selectedStudiesForLastOpen;
        /// <summary>
        /// Static and shared by all instances: the grid type that last cached an open operation.
        /// SelectOpenedStudy acts only in the instance whose type matches it.
        /// </summary>
        private static DataGridTypeEnum _gridTypeForLastOpen;
        /// <summary>
        /// Constructor argument. The code treats 1 as the study browser path (operation handlers,
        /// outgoing sort messages, OpenFirstStudy), 2 as the file explorer sort path, and any other
        /// value as a patient history context keyed for group-by messages.
        /// </summary>
        private int _context;
        private Visibility _externalColumnVisibility;

        /// <summary>
        /// The datagrid type
        /// </summary>
        public DataGridTypeEnum DataGridType 
        {
            get
            {
                return _dataGridType;
            }
            set
            {
                // Assigning the same type again does nothing, so the comparer is not rebuilt.
                if (_dataGridType != value)
                {
                    _dataGridType = value;

                    // Only the two related-studies grid types get a comparer built with true.
                    // Switching back to another type keeps that comparer. The new instance is not
                    // given to StudiesView here, so sorting keeps the old comparer until
                    // CustomSort is assigned again.
                    if(value == DataGridTypeEnum.PatientHistoryDialogRelatedStudiesGrid 
                        || value == DataGridTypeEnum.StudyBrowserRelatedStudiesGrid)
                    {
                        _studyComparer = new StudyComparer(true);
                    }

                    RaisePropertyChanged(() => DataGridType);
                }
            }
        }

        /// <summary>
        /// The visibility of the EarlierPriors column
        /// </summary>
        public Visibility ExternalColumnVisibility
        {
            get
            {
                return _externalColumnVisibility;
            }
            set
            {
                // Raises PropertyChanged only on a real change. ManageExternalColumnVisibility
                // sets this property from the cached-on-server flags.
                if(_externalColumnVisibility != value)
                {
                    _externalColumnVisibility = value;
                    RaisePropertyChanged(() => ExternalColumnVisibility);
                }
            }
        }


        /// <summary>
        /// The studies grid object
        /// </summary>
        public PatientStudyGridView StudyGrid { get; set; }

        /// <summary>
        /// The current view colors
        /// </summary>
        public CurrentColors CurrentColors { get; set; }

        /// <summary>
        /// The current view sizes
        /// </summary>
        public CurrentSizes CurrentSizes { get; set; }

        /// <summary>
        /// Handles the selected studies 
        /// </summary>
        public SelectedStudiesCommand SelectedStudiesCommand { get; set; }

        /// <summary>
        /// True except while a programmatic selection method runs. Those methods set it false
        /// around their SelectedStudy assignment, which changes which branches of the setter send
        /// messages.
        /// </summary>
        private bool _selectionInitiatedByUser = true;

        /// <summary>
        /// Builds the collections and the sorted view, applies the default titles and subscribes to
        /// the incoming study browser messages. The handlers run on this instance for as long as
        /// the mediator keeps the registrations.
        /// </summary>
        public PatientStudyGridViewModel(int context)
        {
            _context = context;
            
            SelectedStudiesCommand = new SelectedStudiesCommand();
            CurrentColors = new CurrentColors();
            CurrentSizes = new CurrentSizes();


            Studies = new ObservableCollection<BrowserStudyModel>();
            // The view wraps Studies, so adding or removing studies in that collection shows up in
            // the grid, sorted by the comparer present at construction.
            StudiesView = new ListCollectionView(Studies)
            {
                CustomSort = _studyComparer
            };
            
            InitializeCustomHeaders();
            
            StudyBrowserIncomingMediator.Instance.Register(StudyBrowserIncomingMessages.StudyPropertyUpdated, UpdateStudyProperty);
            StudyBrowserIncomingMediator.Instance.Register(StudyBrowserIncomingMessages.StudiesOpened, OnStudiesOpened);
            StudyBrowserIncomingMediator.Instance.Register(StudyBrowserIncomingMessages.StudyClosed, OnStudyClosed);
            StudyBrowserIncomingMediator.Instance.Register(StudyBrowserIncomingMessages.CustomHeadersForActiveFilterSetUpdated,UpdateCustomHeaders);
            StudyBrowserIncomingMediator.Instance.Register(StudyBrowserIncomingMessages.SelectStudy, OnSelectStudy);

            // Only context 1 caches open operations from the menu commands. Every other context
            // instead listens for group-by changes registered under its own context number, so
            // patient history grids react only to their own dialog.
            if (context == 1)
            {
                StudyBrowserOutgoingMediator.Instance.Register(StudyBrowserOutgoingMessages.StudiesOperationMenuCommandSelected, OnStudiesOperation);
                StudyBrowserOutgoingMediator.Instance.Register(StudyBrowserOutgoingMessages.StudiesSeriesOperationMenuCommandSelected, OnStudiesSeriesOperation);
            }
            else
            {
                PatientHistoryInternalMediator.Instance.Register(PatientHistoryInternalMessages.PatientHistoryGroupByChanged, context, OnGroupByChanged);
            }

            // Visibility's default is Visible, so this assignment changes the value and raises the
            // property notification with the column hidden.
            ExternalColumnVisibility = Visibility.Hidden;
        }

        /// <summary>
        /// Rebuilds grouping for the requested relationship. Both grouping and sorting are cleared,
        /// at most one group description is added, and a GroupName sort is applied before the
        /// custom comparer is assigned. Messages whose payload is not a StudyRelationship are
        /// ignored.
        /// </summary>
        private void OnGroupByChanged(object obj)
        {
            if (obj is StudyRelationship)
            {
                if (StudiesView.GroupDescriptions != null)
                {

                    // The captured exactMatch local is shared by the description-based predicates
                    // built below.
                    var relationsip = (StudyRelationship)obj;

                    string groupByName = string.Empty;
                    string otherName = Strings.Others;
                    var exactMatch = false;

                    // Clearing sort descriptions here too means only the GroupName sort added
                    // below remains ahead of the comparer.
                    StudiesView.GroupDescriptions.Clear();
                    StudiesView.SortDescriptions.Clear();

                    switch (relationsip)
                    {
                        case StudyRelationship.SameProcedure:
                            {
                                groupByName = Strings.SameProcedure;

                                // Both property arguments come from the named study properties.
                                // This predicate uses only the first, ProcedureCodes, and needs
                                // PrimaryStudy to be set when it runs.
                                Func<object, object, bool> func = (prop1, prop2) => ProcedureSameAsPrimary((string)prop1);
                                StudiesView.GroupDescriptions.Add(new BinaryPropertyGroupDescription(func, "ProcedureCodes", null, groupByName, otherName));
                                break;
                            }
                        case StudyRelationship.SameModality:
                            {
                                groupByName = Strings.SameModality;

                                // Compares the Modality value with the primary study's using
                                // Equals on the first argument.
                                Func<object, object, bool> func = (prop1, prop2) => prop1.Equals(PrimaryStudy.Modality);
                                StudiesView.GroupDescriptions.Add(new BinaryPropertyGroupDescription(func, "Modality", null, groupByName, otherName));
                                break;
                            }
                        case StudyRelationship.RelatedProcedure:
                            {
                                groupByName = Strings.RelatedProcedure;

                                Func<object, object, bool> func = (prop1, prop2) => ProceduresRelatedToPrimary((string)prop1);
                                StudiesView.GroupDescriptions.Add(new BinaryPropertyGroupDescription(func, "ProcedureCodes", null, groupByName, otherName));
                                break;
                            }

                        case StudyRelationship.RelatedProcedureSameModality:
                            {
                                groupByName = Strings.RelatedProcedureSameModality;

                                // A study matches only when one of the primary study's related
                                // codes is among its codes and its Modality equals the primary
                                // one.
                                Func<object, object, bool> func = (prop1, prop2) => { return ProceduresRelatedToPrimary((string)prop1) && prop2.Equals(PrimaryStudy.Modality); };

                                StudiesView.GroupDescriptions.Add(new BinaryPropertyGroupDescription(func, "ProcedureCodes", "Modality", groupByName, otherName));
                                break;
                            }
                        case StudyRelationship.SimilarStudyDescription:
                            {
                                groupByName = Strings.SimilarStudyDescription;

                                // Matches when StringHelper.CloseEnough accepts the study
                                // description against the primary study's description with the
                                // argument 3.
                                Func<object, object, bool> func = (prop1, prop2) => StringHelper.CloseEnough((string)prop1, PrimaryStudy.StudyDescription, 3, ref exactMatch);
                                StudiesView.GroupDescriptions.Add(new BinaryPropertyGroupDescription(func, "StudyDescription", null, groupByName, otherName));
                                break;
                            }
                        case StudyRelationship.SimilarStudyDescriptionSameModality:
                            {
                                groupByName = Strings.SimilarStudyDescriptionSameModality;

                                Func<object, object, bool> func = (prop1, prop2) => StringHelper.CloseEnough((string)prop1, PrimaryStudy.StudyDescription, 3, ref exactMatch) && prop2.Equals(PrimaryStudy.Modality);
                                StudiesView.GroupDescriptions.Add(new BinaryPropertyGroupDescription(func, "StudyDescription", "Modality", groupByName, otherName));
                                break;
                            }
                        // Any other relationship removes grouping. Each study's GroupName is
                        // blanked so the GroupName sort below puts them all together, and
                        // groupByName stays empty.
                        default:
                            {
                                foreach (var study in Studies)
                                {
                                    study.GroupName = String.Empty;
                                }
                                break;
                            }
                    }

                    // Sort direction depends on how the group label compares with the others
                    // label. For example, if the group label sorts after the others label,
                    // String.Compare returns more than zero and GroupName sorts descending. With
                    // the empty label of the default case it sorts ascending.
                    var direction = ListSortDirection.Ascending;
                    if (String.Compare(groupByName, otherName) > 0)
                    {
                        direction = ListSortDirection.Descending;
                    }

                    StudiesView.SortDescriptions.Add(new SortDescription("GroupName", direction));

                    // ForceSort must be called after sorting column tied grid to unlvl collection, then after setting custom sort comparator
                    ForceSort();
                    StudiesView.CustomSort = _studyComparer;
                    ForceSort();
                }
            }
        }

        /// <summary>
        /// Called after sort or grouping changes, and during TrySelectSpecifiedStudy, so the grid
        /// shows the new order at once.
        /// </summary>
        public void ForceSort()
        {
            // Forces the grid to refresh immediately after sort
            StudiesView.Refresh();
        }
        
        /// <summary>
        /// True only when every comma-separated code of the study appears in the primary study's
        /// codes. For example, "A,B" against "A,B,C" is true, while "A,D" is false. Codes are split
        /// on ',' without trimming, so " B" does not match "B".
        /// </summary>
        private bool ProcedureSameAsPrimary(string procedureCodes)
        {
            // A null list on either side counts as no match. PrimaryStudy itself must be set.
            if (procedureCodes == null || PrimaryStudy.ProcedureCodes == null)
            {
                return false;
            }

            string[] procedureCodeArray = procedureCodes.Split(',');
            string[] primaryProcedureCodeArray = PrimaryStudy.ProcedureCodes.Split(',');

            //Verify that every procdure code in procedureCodeArray is also present in primaryProcedureCodeArray
            foreach (var procedureCode in procedureCodeArray)
            {
                if (!primaryProcedureCodeArray.Any(procedureCode2 => procedureCode.Equals(procedureCode2) == true))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// True when at least one of the primary study's related codes appears among the study's
        /// codes. For example, related "X,Y" against study codes "A,Y" is true at Y. The splits are
        /// not trimmed, and a null list on either side gives false.
        /// </summary>
        private bool ProceduresRelatedToPrimary(string procedureCodes)
        {
            if (procedureCodes == null || PrimaryStudy.RelatedProcedureCodes == null)
            {
                return false;
            }

            string[] procedureCodeArray = procedureCodes.Split(',');
            string[] relatedProcedureCodeArray = PrimaryStudy.RelatedProcedureCodes.Split(',');

            for (int i = 0; i < relatedProcedureCodeArray.Length; i++)
            {
                string relatedProcedureCode = relatedProcedureCodeArray[i];
                if (procedureCodeArray.Any(procedureCode2 => relatedProcedureCode.Equals(procedureCode2) == true))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Cache the last studies open selection menu command, if applicable
        /// </summary>
        /// <param name="obj">The object representing the selected studies</param>
        private void OnStudiesOperation(object obj)
        {
            // Payloads of other types are ignored.
            var inputData = obj as SelectedStudiesOperation;

            if (inputData != null)
            {
                // Only the open operation is cached. Any other operation string leaves the cache
                // unchanged.
                if (inputData.Operation == "StudyBrowser_Open")
                {
                    //Verify filter datagrid
                    if (inputData.ViewContext != _dataGridType)
                    {
                        return;
                    }
                    // Replaces the earlier cache, and records in the shared static that this grid
                    // type owns it.
                    _selectedStudiesForLastOpen = inputData.SelectedStudies;
                    _gridTypeForLastOpen = _dataGridType;
                }
            }
        }

        /// <summary>
        /// Cache the last studies open selection menu command, if applicable
        /// </summary>
        /// <param name="obj">The object representing the selected studies</param>
        private void OnStudiesSeriesOperation(object obj)
        {
            // Same caching as OnStudiesOperation, for the series variant of the open operation,
            // writing to the same fields.
            var inputData = obj as SelectedStudiesSeriesOperation;

            if (inputData != null)
            {
                if (inputData.Operation == "StudyBrowser_Open")
                {
                    //Verify filter datagrid
                    if (inputData.ViewContext != _dataGridType)
                    {
                        return;
                    }
                    _selectedStudiesForLastOpen = inputData.SelectedStudies;
                    _gridTypeForLastOpen = _dataGridType;
                }
            }
        }

        /// <summary>
        /// Select specified study
        /// </summary>
        /// <param name="obj">Message/model object</param>
        private void OnSelectStudy(object obj)
        {
            // A non-study payload, or null, leaves the selection unchanged.
            var study = obj as BrowserStudyModel;
            if (study != null)
            {
                // The assignment runs as a programmatic selection, so user-only messages such as
                // PatientHistory StudySelected are not sent. The flag is restored afterwards, but
                // only if the setter does not throw.
                _selectionInitiatedByUser = false;
                SelectedStudy = study;
                _selectionInitiatedByUser = true;
            }
        }
        
        /// <summary>
        /// Initialize custom headers to default values
        /// </summary>
        private void InitializeCustomHeaders()
        {
            CustomHeader1 = Strings.Custom1;
            CustomHeader2 = Strings.Custom2;
            CustomHeader3 = Strings.Custom3;
        }
        
        /// <summary>
        /// Updates the study status to closed
        /// </summary>
        /// <param name="obj"></param>
        private void OnStudyClosed(object obj)
        {
            // Removes every entry with the same PatientGroup and StudyUID and then refreshes the
            // open flags on all studies. A null or differently typed payload does nothing.
            var closedStudy = obj as UniqueStudyIdentifier;
            if (closedStudy != null)
            {
                _openedStudies.RemoveAll(study => study.PatientGroup == closedStudy.PatientGroup && study.StudyUID == closedStudy.StudyUID);

                UpdateOpenStudyStatus();
            }
        }

        /// <summary>
        /// Keeps a list of opened studies (used to set the inner ring to the correct color when appropriate).
        /// </summary>
        /// <param name="obj">A list of opened studies</param>
        private void OnStudiesOpened(object obj)
        {
            // Only a List of identifiers is accepted. Entries already present by StudyUID and
            // PatientGroup are skipped, so repeated open notices add nothing.
            var uniqueOpenedStudies = obj as List<UniqueStudyIdentifier>;
            if (uniqueOpenedStudies != null)
            {
                foreach (UniqueStudyIdentifier newStudy in uniqueOpenedStudies)
                {
                    if (_openedStudies.Any(openedStudy => newStudy.StudyUID == openedStudy.StudyUID && newStudy.PatientGroup == openedStudy.PatientGroup) == false)
                    {
                        _openedStudies.Add(newStudy);
                    }
                }

                // Only a single opened study triggers a selection. With several opened at once,
                // only the open flags are refreshed.
                if (uniqueOpenedStudies.Count == 1)
                {
                    SelectOpenedStudy(uniqueOpenedStudies[0]);
                }

                UpdateOpenStudyStatus();
            }
        }

        /// <summary>
        /// Cycle through all the studys and set the whether or not something is opened 
        /// in the viewer
        /// </summary>
        public void UpdateOpenStudyStatus()
        {
            // Every study's flag is overwritten from the opened list. This also clears the
            // OpenInViewer mark that TrySelectSpecifiedStudy sets on the primary study when it is
            // not in the list.
            foreach (var study in Studies)
            {
                study.OpenInViewer = _openedStudies.Any(openedStudy => study.StudyUID == openedStudy.StudyUID && study.PatientGroup == openedStudy.PatientGroup);
            }
        }

        /// <summary>
        /// Updates an existing study in the list
        /// </summary>
        /// <param name="obj">The updated study</param>
        private void UpdateStudyProperty(object obj)
        {
            // Accepts either one update or a List of updates. Any other payload does nothing.
            var study = obj as StudyPropertyUpdate;
            if (study != null)
            {
                UpdateSingleProperty(study);
            }

            var allStudies = obj as List<StudyPropertyUpdate>;
            if (allStudies != null)
            {
                foreach (var singleStudy in allStudies)
                {
                    UpdateSingleProperty(singleStudy);
                }
            }
        }

        private void UpdateSingleProperty(StudyPropertyUpdate updateData)
        {
            // Only the first study with the same PatientGroup and StudyUID is changed. With no
            // match, the update is dropped.
            var matchingStudy = Studies.FirstOrDefault(study => study.PatientGroup == updateData.StudyIdentifier.PatientGroup && study.StudyUID == updateData.StudyIdentifier.StudyUID);

            if (matchingStudy != null)
            {
                var matchingStudyType = matchingStudy.GetType();
                // The property is looked up by name on the study's runtime type, and the value
                // goes through Convert.ChangeType to that property's type. For example, the string
                // "True" becomes a bool for a bool property.
                var matchingStudyPropertyInfo = matchingStudyType.GetProperty(updateData.PropertyName);
                matchingStudyPropertyInfo.SetValue(matchingStudy, Convert.ChangeType(updateData.PropertyValue, matchingStudyPropertyInfo.PropertyType), null);
            }
        }
        
        /// <summary>
        /// Updates the custom headers array
        /// </summary>
        /// <param name="obj">Array of custom headers</param>
        private void UpdateCustomHeaders(object obj)
        {
            var filterSet = obj as ActiveFiltersCustomHeadersMessage;
            if (filterSet != null)
            {
                // Headers are matched by position: index 0 to CustomHeader1, 1 to CustomHeader2, 2
                // to CustomHeader3.
                var headersFromProfile = filterSet.CustomHeaders;

                var defaultCustomHeaders = new List<string>
                {
                    Strings.Custom1,
                    Strings.Custom2,
                    Strings.Custom3
                };

                var currentHeaders = new List<string>
                {
                    CustomHeader1,
                    CustomHeader2,
                    CustomHeader3
                };

                bool headerChanged = false;

                for (int i = 0; i < headersFromProfile.Count; i++)
                {
                    // A blank or whitespace header from the profile falls back to the default
                    // resource title at the same position. For example, ["", "Room", null] gives
                    // Custom1, "Room", Custom3.
                    string updatedHeader = string.IsNullOrWhiteSpace(headersFromProfile[i]) ? defaultCustomHeaders[i] : headersFromProfile[i];
                    if (updatedHeader != currentHeaders[i])
                    {
                        headerChanged = true;
                        currentHeaders[i] = updatedHeader;
                    }
                }

                // The three properties are set and GridCustomHeadersChanged is sent only when at
                // least one title differs, so an unchanged profile sends no message.
                if (headerChanged)
                {
                    CustomHeader1 = currentHeaders[0];
                    CustomHeader2 = currentHeaders[1];
                    CustomHeader3 = currentHeaders[2];

                    InternalMediator.Instance.NotifyColleagues(InternalMessages.GridCustomHeadersChanged, currentHeaders);
                }
            }
        }

        /// <summary>
        /// Uses the arguments to refresh the prioritized sort order.
        /// </summary>
        public void UpdateSortPriority(SortingData sortData)
        {
            // The comparer is changed in place and then assigned to the view again so the view
            // uses the new priority. It also takes any comparer that the DataGridType setter
            // created after construction.
            _studyComparer.ChangeSortPriority(sortData);
            StudiesView.CustomSort = _studyComparer;

            // Now set priority in the Profile Model.
            if (_context == 1)
            {
                // Context 1 sends this grid's own type with the two priorities. Context 2 always
                // reports FilteredStudiesGrid to the file explorer. Any other context changes the
                // sort without sending a message.
                StudyBrowserOutgoingMediator.Instance.NotifyColleagues(StudyBrowserOutgoingMessages.GridSortOrderChanged, new GridSortOrderMessage
                {
                    DataGridType = DataGridType,
                    FirstPriority = _studyComparer.FirstSortOrder,
                    SecondPriority = _studyComparer.SecondSortOrder
                });
            }
            else if (_context == 2)
            {
                FileExplorerOutgoingMediator.Instance.NotifyColleagues(FileExplorerOutgoingMessages.GridSortOrderChanged, new GridSortOrderMessage
                {
                    DataGridType = DataGridTypeEnum.FilteredStudiesGrid,
                    FirstPriority = _studyComparer.FirstSortOrder,
                    SecondPriority = _studyComparer.SecondSortOrder
                });
            }
        }
        
        /// <summary>
        /// Read straight from the current comparer, so the value follows any later priority change
        /// or comparer replacement.
        /// </summary>
        public SortingData FirstSortPriority
        {
            get
            {
                return _studyComparer.FirstSortOrder;
            }
        }

        public SortingData SecondSortPriority
        {
            get
            {
                return _studyComparer.SecondSortOrder;
            }
        }

        /// <summary>
        /// Forces the comparer to set the current sort priority to the first and second arguments.
        /// </summary>
        /// <param name="firstPriority"></param>
        /// <param name="secondPriority"></param>
        public void UpdateSortPriorityFromPreferences(SortingData firstPriority, SortingData secondPriority)
        {
            // Applies saved priorities without sending a sort-changed message and shows the sort
            // arrow for the first one. StudyGrid must already be set.
            _studyComparer.SetPriority(firstPriority, secondPriority);
            StudiesView.CustomSort = _studyComparer;
            StudyGrid.ShowSortArrow(firstPriority);
        }

        /// <summary>
        /// Sets the SelectedStudy property of this class without propagating the change to the 
        /// StudyBrowser Mediators.
        /// </summary>
        /// <param name="study"></param>
        public void SelectStudy(BrowserStudyModel study)
        {
            // Goes through the setter's programmatic path, so the startup, same-study and
            // grid-type checks still apply, but user-only messages are not sent.
            _selectionInitiatedByUser = false;
            SelectedStudy = study;
            _selectionInitiatedByUser = true;
        }

        /// <summary>
        /// This will select the first study in the list.  
        /// </summary>
        public void SelectFirstStudy()
        {
            // Picks the first row in view order, after sorting and grouping, not the first item of
            // Studies. An empty view leaves the selection unchanged.
            if (StudiesView.Count > 0)
            {
                _selectionInitiatedByUser = false;
                // Setting the shared type to FilteredStudiesGrid first lets a filtered grid send
                // its outgoing selection messages even though the change is programmatic.
                _lastSelectionType = DataGridTypeEnum.FilteredStudiesGrid;
                SelectedStudy = (BrowserStudyModel)StudiesView.GetItemAt(0);
                _selectionInitiatedByUser = true;
            }
        }

        /// <summary>
        /// Tries to find and select the study of match study. Selects previous study if not Found. 
        /// </summary>
        /// <param name="previouslySelectedStudy">Previously selected study from left nav grid</param>
        public void SelectMatchingStudyOrPreviousStudy(BrowserStudyModel previouslySelectedStudy, BrowserStudyModel selectedFilteredStudy)
        { 
            // With no filtered study nothing happens, even if a previous study is given. The
            // previous study is tried first and the filtered study only when that fails.
            if (selectedFilteredStudy != null)
            {
                // Attempt to select study that matches selection from left nav
                if (TrySelectSpecifiedStudy(previouslySelectedStudy))
                {
                    return;
                }

                TrySelectSpecifiedStudy(selectedFilteredStudy);
            }
        }

        /// <summary>
        /// Scans Studies in collection order and selects the first study with the same StudyUID and
        /// Datasource, then stops. Each study passed before the match is checked against
        /// PrimaryStudy and refreshes the view, so a primary study after the match is not marked.
        /// </summary>
        private bool TrySelectSpecifiedStudy(BrowserStudyModel studyToSelect)
        {
            if(studyToSelect == null)
            {
                return false;
            }

            bool selectMatchingStudy = false;
            foreach (var study in Studies)
            {
                if (study.StudyUID == studyToSelect.StudyUID && study.Datasource == studyToSelect.Datasource)
                {
                    selectMatchingStudy = true;
                    _selectionInitiatedByUser = false;
                    SelectedStudy = study;
                    _selectionInitiatedByUser = true;
                    break;
                }
                // Highlight primary study with light blue outline
                if (PrimaryStudy != null && study.StudyUID == PrimaryStudy.StudyUID && study.Datasource == PrimaryStudy.Datasource)
                {
                    // Sets the open flag on the primary study so the grid draws its marker.
                    // UpdateOpenStudyStatus can clear it later.
                    study.OpenInViewer = true;
                }

                ForceSort();
            }

            return selectMatchingStudy;
        }

        private void SelectOpenedStudy(UniqueStudyIdentifier newopenedStudy)
        {
            //Verify filter datagrid
            if(_gridTypeForLastOpen != _dataGridType)
            {
                return;
            }

            if (_selectedStudiesForLastOpen != null && _selectedStudiesForLastOpen.Any())
            {
                foreach(BrowserStudyModel study in _selectedStudiesForLastOpen)
                {
                    // Matches on StudyUID and PatientGroup, the same key used by the opened list.
                    if(study.StudyUID == newopenedStudy.StudyUID && study.PatientGroup == newopenedStudy.PatientGroup)
                    {
                        _selectionInitiatedByUser = false;
                        var oldType = _lastSelectionType;
                        // Temporarily setting the shared type to None makes the setter's grid-type
                        // check fail for this programmatic change, so no filtered or related-study
                        // messages are sent. The previous type is then put back.
                        _lastSelectionType = DataGridTypeEnum.None;
                        SelectedStudy = study;
                        _lastSelectionType = oldType;
                        _selectionInitiatedByUser = true;
                        return;
                    }
                }
            }

        }

        /// <summary>
        /// Currently this will attempt to open the first study in the filtered studies grid.
        /// </summary>
        public void OpenFirstStudy()
        {
            // Acts only in the study browser context and only when the view has rows. It sends the
            // first row in view order wrapped as a filtered-grid open operation.
            if (StudiesView.Count > 0 && _context == 1)
            {
                var selectedStudiesOperation = new SelectedStudiesOperation
                {
                    Operation = "StudyBrowser_Open",
                    ViewContext = DataGridTypeEnum.FilteredStudiesGrid,
                    SelectedStudies = new[] { (BrowserStudyModel)StudiesView.GetItemAt(0) }
                };
                StudyBrowserOutgoingMediator.Instance.NotifyColleagues(StudyBrowserOutgoingMessages.OpenFirstStudyInCDMode, selectedStudiesOperation);
            }
        }

        /// <summary>
        /// Creates a new helper each call and registers it for its messages. The field holds only
        /// the newest helper.
        /// </summary>
        public void SetupStudiesSelectionHelper()
        {
            _filteredStudySelectionHelper = new StudySelectionHelper();
            _filteredStudySelectionHelper.RegisterForMessages();
        }

        /// <summary>
        /// Determine whether or not the given column supports the given datagrid
        /// </summary>
        /// <param name="name">Column Name</param>
        /// <returns>True if supported</returns>
        public bool SupportsColumn(string name)
        {
            // Disable proc codes column in case of filtered studies grid
            if ((DataGridType == DataGridTypeEnum.FilteredStudiesGrid) && (name == "ProcedureCodes"))
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// Determines whether or not the earlier priors column gets enabled.
        /// </summary>
        public void ManageExternalColumnVisibility()
        {
            // Visible when at least one study is cached on the server, Hidden otherwise, including
            // when the list is empty.
            ExternalColumnVisibility = Studies.Any(study => study.CachedOnServer) ? Visibility.Visible : Visibility.Hidden;
        }

        /// <summary>
        /// Calls this grid instance to scroll to current SelectedStudy
        /// </summary>
        public void ScrollToSelectedStudy(BrowserStudyModel studyToOpen = null)
        {
            // With no argument, scrolls to the current selection. It does nothing when there is no
            // selection or the grid view is not attached.
            if (studyToOpen == null)
            {
                studyToOpen = _selectedStudy;
            }

            // _selectedStudy = null in the case of earlier priors, perhaps for now its ok to check for null
            if (studyToOpen != null && StudyGrid != null)
            {
                StudyGrid.ScrollToSelectedStudy(studyToOpen);
            }
        }

        /// <summary>
        /// Clears the study shared by all instances, so the next selection of that study is sent
        /// out again from any grid.
        /// </summary>
        public void ClearLastSelectedStudy()
        {
            _lastSelectionChangedStudy = null;
        }
    }
}
