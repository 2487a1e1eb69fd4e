/*
 * Holds one study-search filter as an array of ControlItem slots, one per Fields value, each
 * pairing the text a control shows (displayValue) with the value a query uses (contextValue),
 * together with the data sources chosen for the search. The parameterless constructor seeds every
 * slot from the parallel static tables FieldDefaults and the *DefaultQueryValue properties, and
 * the other constructors build on it. The Preferences property converts the slots to a
 * FilterPreferences object and back, so a filter can be stored and rebuilt. Data sources are kept
 * twice, as resolved DataSource objects and as their names, and SelectedDataSources and
 * GetSelectedDataSources fill gaps with the offline CD source or with all enabled sources. Reading
 * SelectedDataSources can rewrite the stored lists, so its side effects show up in later
 * Preferences snapshots.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Meltavex.Libraries.WindowsControls;
using Meltavex.Pacs;
using Meltavex.PACS.Data;
using Meltavex.Applications.PacsViewer.AppCore.Options;
using Meltavex.PACS.Common;
using Meltavex.PACS.Services;
using Meltavex.Pacs.RequestProcessor;
using Meltavex.Utilities;

namespace Meltavex.Applications.PacsViewer
{
    /// <summary>
    /// Every slot of values is filled by the parameterless constructor, and the copy constructor,
    /// the indexers and the Preferences getter all dereference slots without checking for null.
    /// </summary>
    public class Filter
    {
        /// <summary>
        /// These static defaults are paired with the FieldDefaults text by the constructor. All of
        /// them are null except IsTeachingFileDefaultQueryValue, so a new filter's contexts are
        /// null apart from that slot and the time frame.
        /// </summary>
        public static string ModalityDefaultQueryValue { get; } = null;

        public static string RadiologistLastNameOrUserNameDefaultQueryValue { get; } = null;

        public static string PhysicianLastNameOrUserNameDefaultQueryValue { get; } = null;

        public static StudyStatus? StatusDefaultQueryValue { get; } = null;

        public static string CurrentUserNameDefaultQueryValue { get; } = null;

        public static string PatientGroupDefaultQueryValue { get; } = null;

        public static string InstitutionDefaultQueryValue { get; } = null;

        public static string StudyIDDefaultQueryValue { get; } = null;

        public static string PatientIDDefaultQueryValue { get; } = null;

        public static string LastNameDefaultQueryValue { get; } = null;

        public static string FirstNameDefaultQueryValue { get; } = null;

        public static string AnatomicalAreaDefaultQueryValue { get; } = null;

        public static string AccessionNumDefaultQueryValue { get; } = null;

        public static bool? HasKeyImagesDefaultQueryValue { get; } = null;

        /// <summary>
        /// This is the only default that is not null, so a fresh filter starts with its
        /// teaching-file context set to false, and the Preferences getter stores it as
        /// IsTeachingFileContext = false.
        /// </summary>
        public static bool? IsTeachingFileDefaultQueryValue { get; } = false;

        public static bool? IsStudyOfInterestDefaultQueryValue { get; } = null;

        public static bool? HasReportDefaultQueryValue { get; } = null;

        public static bool? HasNotesDefaultQueryValue { get; } = null;

        public static ProcedureStatus? ProcedureStatusDefaultQueryValue { get; } = null;

        public static StudyPriority? PriorityDefaultQueryValue { get; } = null;

        public static int? FacilityDefaultQueryValue { get; } = null;

        public static bool? HasCriticalFindingsDefaultQueryValue { get; } = null;

        public static string Custom1DefaultQueryValue { get; } = null;

        public static string Custom2DefaultQueryValue { get; } = null;

        public static string Custom3DefaultQueryValue { get; } = null;

        public static DateRange BirthDateDefaultQueryValue { get; } = null;

        public static string AssignedToDefaultQueryValue { get; } = null;

        public static string PhysiciansDefaultQueryValue { get; } = null;

        public static string PathologyDefaultQueryValue { get; } = null;

        public static string OrganSystemDefaultQueryValue { get; } = null;

        public static string AnatomicLocationDefaultQueryValue { get; } = null;

        public static string PathologicCategoryDefaultQueryValue { get; } = null;

        public static string DifficultyDefaultQueryValue { get; } = null;

        public static string QualityDefaultQueryValue { get; } = null;

        /// <summary>
        /// These are slot indices into values. FieldNames and FieldDefaults are read by casting a
        /// Fields value to int, so both arrays must list their entries in exactly this order.
        /// NumFields is not a filter field but the slot count, 34.
        /// </summary>
        public enum Fields
        {
            TimeFrame = 0,
            Modality,
            RadiologistLastNameOrUserName,
            PhysicianLastNameOrUserName,
            Status,
            /// <summary>
            /// Its label in FieldNames is the checked-out caption, not a user-name caption.
            /// </summary>
            CurrentUserName,
            PatientGroup,
            Institution,
            StudyID,
            PatientID,
            LastName,
            FirstName,
            AnatomicalArea,
            AccessionNum,
            HasKeyImages,
            IsTeachingFile,
            /// <summary>
            /// The three custom slots sit between IsTeachingFile and HasReport, and their labels
            /// come from FilterSearchControl rather than Strings.
            /// </summary>
            Custom1,
            Custom2,
            Custom3,
            HasReport,
            HasNotes,
            ProcedureStatus,
            Priority,
            Facility,
            BirthDate,
            AssignedTo,
            Physicians,
            PathologicEntity,
            OrganSystem,
            AnatomicLocation,
            PathologicCategory,
            Difficulty,
            Quality,
            IsStudyOfInterest,
            NumFields
        };
        /// <summary>
        /// Labels indexed by Fields, 34 entries. Entry 5 (CurrentUserName) uses the checked-out
        /// caption and entries 16 to 18 take the custom names from FilterSearchControl, read once
        /// when the static fields initialize. Adding a Fields member means inserting its label at
        /// the same position.
        /// </summary>
        public static string[] FieldNames = new string[] {Strings.FieldName_Time_Frame, Strings.FieldName_Modality,
                                           Strings.FieldName_RadiologistLastNameOrUserName, Strings.FieldName_PhysicianLastNameOrUserName,
                                           Strings.FieldName_Status, Strings.FieldName_Checked_Out, Strings.FieldName_Patient_Group,
                                           Strings.FieldName_Institution, Strings.FieldName_Study_ID, Strings.FieldName_Patient_ID,
                                           Strings.FieldName_Last_Name, Strings.FieldName_First_Name, Strings.FieldName_Anatomical_Area,
                                           Strings.FieldName_Accession, Strings.FieldName_Has_Key_Images, Strings.FieldName_Is_Teaching_File,
                                           FilterSearchControl.Custom1Name,
                                           FilterSearchControl.Custom2Name,
                                           FilterSearchControl.Custom3Name,
                                           Strings.FieldName_Has_Report,Strings.FieldName_Has_Notes,
                                           Strings.FieldName_Procedure_Status,Strings.FieldName_Priority,Strings.FieldName_Facility,
                                           Strings.FieldName_Birth_Date,
                                           Strings.FieldName_AssignedTo,Strings.FieldName_Physician,
                                           Strings.FieldName_Pathologic_Entity, Strings.FieldName_Organ_System,
                                           Strings.FieldName_Anatomic_Location, Strings.FieldName_Pathologic_Category,
                                           Strings.FieldName_Difficulty, Strings.FieldName_Quality,
                                           Strings.FieldName_IsStudyOfInterest};
        /// <summary>
        /// Initial display text for each slot, in Fields order, 34 entries. TimeFrame shows the
        /// last-3-hours text and IsTeachingFile (index 15) its own yes/no caption. Free-text slots
        /// such as the name, ID and custom fields start as empty strings, and so does
        /// PathologicEntity (index 27). Most of the rest show the "all" caption.
        /// </summary>
        public static string[] FieldDefaults = new string[] {CommonStrings.Last3Hours, CommonStrings.FieldName_All,
                                            "", "", CommonStrings.FieldName_All, // The Radiologist and Physician fields shouldn't default to the current user.
                                            "",
                                            CommonStrings.FieldName_All, "", "", "", "", "", "", "", CommonStrings.FieldName_All,
                                            Strings.R_FilterControl0016, // Is Ref yes/no any combo box
                                            "", "", "",
                                            CommonStrings.FieldName_All,CommonStrings.FieldName_All,
                                            CommonStrings.FieldName_All,CommonStrings.FieldName_All,CommonStrings.FieldName_All,
                                            CommonStrings.FieldName_All, CommonStrings.FieldName_All, CommonStrings.FieldName_All,
                                            "",CommonStrings.FieldName_All,CommonStrings.FieldName_All,
                                            CommonStrings.FieldName_All,CommonStrings.FieldName_All,CommonStrings.FieldName_All,
                                            CommonStrings.FieldName_All};
        /// <summary>
        /// Query range paired with FieldDefaults[0]. It is declared before DateValues because
        /// static field initializers run in textual order; if moved below, DateValues' third entry
        /// would read it before it is set.
        /// </summary>
        public static DateRange TimeFrameDefaultQueryValue = new DateRange(DateRangeType.Last3Hours);
        /// <summary>
        /// Position of the last-3-hours entry in DateValues. It must be updated if entries are
        /// inserted before index 2.
        /// </summary>
        public static readonly int DefaultDateIndex = 2; //Last 3 hours


        /// <summary>
        /// Preset time frames. The Preferences setter matches a stored TimeFrame text against these
        /// display values to restore a non-custom frame. Entry 2 reuses the default caption and the
        /// same DateRange object a new filter starts with.
        /// </summary>
        public static List<ControlItem> DateValues = new List<ControlItem>() {    new ControlItem(CommonStrings.Yesterday, new DateRange(DateRangeType.Yesterday)),
                                                                                   new ControlItem(CommonStrings.Today, new DateRange(DateRangeType.Today)),
                                                                                   new ControlItem(Filter.FieldDefaults[(int)Filter.Fields.TimeFrame], Filter.TimeFrameDefaultQueryValue),
                                                                                   new ControlItem(CommonStrings.Last12Hours, new DateRange(DateRangeType.Last12Hours)),
                                                                                   new ControlItem(CommonStrings.Last18Hours, new DateRange(DateRangeType.Last18Hours)),
                                                                                   new ControlItem(CommonStrings.Last24Hours, new DateRange(DateRangeType.Last24Hours)),
                                                                                   new ControlItem(CommonStrings.Last2Days, new DateRange(DateRangeType.Last2Days)),
                                                                                   new ControlItem(CommonStrings.Last3Days, new DateRange(DateRangeType.Last3Days)),
                                                                                   new ControlItem(CommonStrings.Last7Days, new DateRange(DateRangeType.Last7Days)),
                                                                                   new ControlItem(CommonStrings.Last15Days, new DateRange(DateRangeType.Last15Days)),
                                                                                   new ControlItem(CommonStrings.Last30Days, new DateRange(DateRangeType.Last30Days)),
                                                                                   new ControlItem(CommonStrings.Last90Days, new DateRange(DateRangeType.Last90Days))
                                                                               };
        /// <summary>
        /// Set directly by Load and through the Name property.
        /// </summary>
        private string name;
        /// <summary>
        /// Resolved sources. It can hold fewer entries than _dataSourcesNames when some stored
        /// names find no matching source.
        /// </summary>
        List<DataSource> _dataSources = new List<DataSource>();
        /// <summary>
        /// Names of the chosen sources. The Preferences getter persists this list and
        /// SelectedDataSourceCount counts it.
        /// </summary>
        List<string> _dataSourcesNames = new List<string>();
        /// <summary>
        /// One ControlItem per Fields value, indexed by (int)Fields and sized by NumFields.
        /// </summary>
        ControlItem[] values = new ControlItem[(int)Fields.NumFields] ;
        
        public string Name
        {
            get {return name; }
            set { name = value; }
        }

        public Filter()
        {
            // In CD mode the time frame starts with its own caption and a null range instead of
            // the last-3-hours default.
            if (Meltavex.Pacs.PacsViewer.App.Instance.IsCdMode)
            {
                values[(int)Fields.TimeFrame] = new ControlItem(Strings.R_Filter0001, null);
            }
            else
            {
                values[(int)Fields.TimeFrame] = new ControlItem(FieldDefaults[(int)Fields.TimeFrame], TimeFrameDefaultQueryValue);
            }

            // The remaining slots pair each FieldDefaults text with its static query default.
            // Every Fields index from 0 to 33 gets an item, though not in enum order.
            values[(int)Fields.Modality] = new ControlItem(FieldDefaults[(int)Fields.Modality], ModalityDefaultQueryValue);
            values[(int)Fields.RadiologistLastNameOrUserName] = new ControlItem(FieldDefaults[(int)Fields.RadiologistLastNameOrUserName], RadiologistLastNameOrUserNameDefaultQueryValue);
            values[(int)Fields.PhysicianLastNameOrUserName] = new ControlItem(FieldDefaults[(int)Fields.PhysicianLastNameOrUserName], PhysicianLastNameOrUserNameDefaultQueryValue);
            values[(int)Fields.Status] = new ControlItem(FieldDefaults[(int)Fields.Status], StatusDefaultQueryValue);
            values[(int)Fields.CurrentUserName] = new ControlItem(FieldDefaults[(int)Fields.CurrentUserName], CurrentUserNameDefaultQueryValue);
            values[(int)Fields.PatientGroup] = new ControlItem(FieldDefaults[(int)Fields.PatientGroup], PatientGroupDefaultQueryValue);
            values[(int)Fields.Institution] = new ControlItem(FieldDefaults[(int)Fields.Institution], InstitutionDefaultQueryValue);
            values[(int)Fields.StudyID] = new ControlItem(FieldDefaults[(int)Fields.StudyID], StudyIDDefaultQueryValue);
            values[(int)Fields.PatientID] = new ControlItem(FieldDefaults[(int)Fields.PatientID], PatientIDDefaultQueryValue);
            values[(int)Fields.LastName] = new ControlItem(FieldDefaults[(int)Fields.LastName], LastNameDefaultQueryValue);
            values[(int)Fields.FirstName] = new ControlItem(FieldDefaults[(int)Fields.FirstName], FirstNameDefaultQueryValue);
            values[(int)Fields.AnatomicalArea] = new ControlItem(FieldDefaults[(int)Fields.AnatomicalArea], AnatomicalAreaDefaultQueryValue);
            values[(int)Fields.AccessionNum] = new ControlItem(FieldDefaults[(int)Fields.AccessionNum], AccessionNumDefaultQueryValue);
            values[(int)Fields.HasKeyImages] = new ControlItem(FieldDefaults[(int)Fields.HasKeyImages], HasKeyImagesDefaultQueryValue);
            values[(int)Fields.IsTeachingFile] = new ControlItem(FieldDefaults[(int)Fields.IsTeachingFile], IsTeachingFileDefaultQueryValue);

            values[(int)Fields.HasReport] = new ControlItem(FieldDefaults[(int)Fields.HasReport], HasReportDefaultQueryValue);
            values[(int)Fields.HasNotes] = new ControlItem(FieldDefaults[(int)Fields.HasNotes], HasNotesDefaultQueryValue);
            values[(int)Fields.ProcedureStatus] = new ControlItem(FieldDefaults[(int)Fields.ProcedureStatus], ProcedureStatusDefaultQueryValue);
            values[(int)Fields.Priority] = new ControlItem(FieldDefaults[(int)Fields.Priority], PriorityDefaultQueryValue);
            values[(int)Fields.Facility] = new ControlItem(FieldDefaults[(int)Fields.Facility], FacilityDefaultQueryValue);
            values[(int)Fields.Custom1] = new ControlItem(FieldDefaults[(int)Fields.Custom1], Custom1DefaultQueryValue);
            values[(int)Fields.Custom2] = new ControlItem(FieldDefaults[(int)Fields.Custom2], Custom2DefaultQueryValue);
            values[(int)Fields.Custom3] = new ControlItem(FieldDefaults[(int)Fields.Custom3], Custom3DefaultQueryValue);
            values[(int)Fields.BirthDate] = new ControlItem(FieldDefaults[(int)Fields.BirthDate], BirthDateDefaultQueryValue);
            values[(int)Fields.AssignedTo] = new ControlItem(FieldDefaults[(int)Fields.AssignedTo], AssignedToDefaultQueryValue);
            values[(int)Fields.Physicians] = new ControlItem(FieldDefaults[(int)Fields.Physicians], PhysiciansDefaultQueryValue);
            values[(int)Fields.PathologicEntity] = new ControlItem(FieldDefaults[(int)Fields.PathologicEntity], PathologyDefaultQueryValue);
            values[(int)Fields.OrganSystem] = new ControlItem(FieldDefaults[(int)Fields.OrganSystem], OrganSystemDefaultQueryValue);
            values[(int)Fields.AnatomicLocation] = new ControlItem(FieldDefaults[(int)Fields.AnatomicLocation], AnatomicLocationDefaultQueryValue);
            values[(int)Fields.PathologicCategory] = new ControlItem(FieldDefaults[(int)Fields.PathologicCategory], PathologicCategoryDefaultQueryValue);
            values[(int)Fields.Difficulty] = new ControlItem(FieldDefaults[(int)Fields.Difficulty], DifficultyDefaultQueryValue);
            values[(int)Fields.Quality] = new ControlItem(FieldDefaults[(int)Fields.Quality], QualityDefaultQueryValue);
            values[(int)Fields.IsStudyOfInterest] = new ControlItem(FieldDefaults[(int)Fields.IsStudyOfInterest], IsStudyOfInterestDefaultQueryValue);
            // New filters use data sources by default. The copy and preferences paths may
            // overwrite this.
            UsesDataSources = true;
        }
        
        /// <summary>
        /// Builds the defaults first, then applies prefs through the Preferences setter. A null
        /// prefs leaves the defaults untouched.
        /// </summary>
        public Filter(FilterPreferences prefs) : this()
        {
            this.Preferences = prefs;
        }
        
        /// <summary>
        /// Starts from the defaults, then copies the name, the data-source flag and both lists. The
        /// list contents are copied, so the two filters' lists change independently afterwards, but
        /// the DataSource objects themselves are shared.
        /// </summary>
        public Filter(Filter filter) : this()
        {
            this.Name = filter.Name;
            this.UsesDataSources = filter.UsesDataSources;
            _dataSources.Clear();
            _dataSources.AddRange(filter._dataSources);            

            _dataSourcesNames.Clear();
            _dataSourcesNames.AddRange(filter._dataSourcesNames);

            // Copies the three members into this filter's own slot objects instead of taking over
            // the source's ControlItems. Reference-typed context values, such as selection arrays,
            // end up shared between the two filters.
            for (int i = 0; i < values.Length; ++i)
            {
                values[i].displayValue = filter[i].displayValue;
                values[i].contextValue = filter[i].contextValue;
                values[i].MultipleSelections = filter[i].MultipleSelections;
            }
        }

        /// <summary>
        /// Raw slot access. The index must lie in 0 to NumFields-1 or the array access throws.
        /// Setting a slot replaces the whole item, so its MultipleSelections flag comes from the
        /// new item.
        /// </summary>
        public ControlItem this[int idx]
        {
            get { return values[idx]; }
            set { values[idx] = value; }
        }

        /// <summary>
        /// Same slots, keyed by Fields instead of by number.
        /// </summary>
        public ControlItem this[Fields idx]
        {
            get { return values[(int)idx]; }
            set { values[(int)idx] = value; }
        }

        public void Save()
        {
        }

        /// <summary>
        /// Only records the name. Slot values and data sources are not changed.
        /// </summary>
        public void Load( string name )
        {
            this.name = name;
        }

        public bool UsesDataSources { get; set; }

        /// <summary>
        /// Counts stored names, not resolved sources. For example, prefs naming A and B where only
        /// A resolves give 2 here, while _dataSources holds 1.
        /// </summary>
        public int SelectedDataSourceCount
        {
            get
            {
                if (_dataSourcesNames == null)
                {
                    return 0;
                }

                return _dataSourcesNames.Count;
            }
        }

        public DataSource[] SelectedDataSources
        {
            get
            {
                // Recreates a missing list so the fallback check and the return below can use it.
                if (_dataSources == null)
                {
                    _dataSources = new List<DataSource>();
                }
                else
                {
                    // Builds the list actually used. A disabled source that has a preferred
                    // duplicate is replaced by that duplicate, and null entries are dropped.
                    lock (_dataSources)
                    {
                        List<DataSource> activeDS = new List<DataSource>();
                        foreach (DataSource ds in _dataSources)
                        {
                            if (null != ds)
                            {
                                if (ds.Status == DataSourceStatus.Disabled && ds.HasPreferredDuplicate)
                                {
                                    activeDS.Add(ds.PreferredDuplicate);
                                }
                                else
                                {
                                    activeDS.Add(ds);
                                }
                            }
                        }

                        if (activeDS.Count > 0)
                        {
                            // Writes the result back through the setter, whose lock on the same
                            // list object is reentrant on this thread. The setter also rebuilds
                            // _dataSourcesNames from the substituted sources, so a later
                            // Preferences snapshot stores the duplicate's name. If nothing
                            // survives, both lists are left as they were.
                            SelectedDataSources = activeDS.ToArray();
                        }
                    }
                }
                
                // Enforce that we only use "Offline DICOM CD/DVD", if no other data source is checked (but if data source names have previously been defined).
                if (_dataSources.Count == 0 && _dataSourcesNames != null && _dataSourcesNames.Count > 0)
                {
                    // Adds the offline source only to _dataSources and not to _dataSourcesNames,
                    // so the stored names and SelectedDataSourceCount stay unchanged. If no source
                    // has that name, the result stays empty.
                    DataSource offlineDS = Meltavex.Pacs.PacsViewer.App.Instance.DataSources.FindByName(Strings.DefaultOfflineDSName);

                    if (offlineDS != null)
                    {
                        _dataSources.Add(offlineDS);
                    }
                }

                // Returns a copy, so changing the array does not alter the filter.
                return _dataSources.ToArray();
            }

            set
            {
                // Replaces both lists. Null entries are skipped and repeated sources, as judged by
                // List.Contains, are kept once; then the names are rebuilt from the kept sources.
                // For example, [A, null, A] leaves [A] and [A.SourceName], and a null value clears
                // both lists.
                lock (_dataSources)
                {
                    if (_dataSources == null)
                    {
                        _dataSources = new List<DataSource>();
                    }
                    _dataSources.Clear();
                    _dataSourcesNames.Clear();

                    if (value != null)
                    {
                        foreach (DataSource ds in value)
                        {
                            if (ds != null)
                            {
                                if (!_dataSources.Contains(ds))
                                {
                                    _dataSources.Add(ds);
                                }
                            }
                        }

                        // _dataSourcesNames becomes a new list object here, while _dataSources
                        // keeps its identity, which the lock on it relies on.
                        _dataSourcesNames = _dataSources.ConvertAll<string>(delegate(DataSource datasource) { return datasource.SourceName; });
                    }
                }
            }
        }

        public FilterPreferences Preferences 
        {
            get
            {
                // Each read builds a fresh snapshot from the slots. Single-choice contexts of the
                // multi-capable fields are wrapped in one-element arrays, so those fields are
                // always stored as arrays or left unset.
                var p = new FilterPreferences();
                p.SelectedDataSources = _dataSourcesNames.ToArray();
                p.UsesDataSources = UsesDataSources;

                // The display text is always stored. The range itself is stored only when it is a
                // Custom DateRange; otherwise the setter finds the preset again by this text.
                p.TimeFrame = (string)values[(int)Fields.TimeFrame].displayValue;
                var tfcr = values[(int)Fields.TimeFrame].contextValue as DateRange;
                if(tfcr != null && tfcr.Type == DateRangeType.Custom)
                {
                    p.TimeFrameIsCustom = true;
                    p.TimeFrameContextRange = tfcr;
                }

                p.Status = (string)values[(int)Fields.Status].displayValue;
                // With MultipleSelections set, the context already is a ControlItem array.
                // Otherwise the slot item itself is wrapped, so one chosen status becomes a
                // one-element array holding that item.
                if(values[(int)Fields.Status].contextValue != null)
                {
                    if (values[(int)Fields.Status].MultipleSelections)
                    {
                        p.StatusContext = (ControlItem[])values[(int)Fields.Status].contextValue;
                    }
                    else
                    {
                        p.StatusContext = new ControlItem[] { values[(int)Fields.Status] };
                    }
                }

                // Boolean slots store their text plus, when a context is set, the unboxed bool. A
                // null context leaves the matching context member as FilterPreferences initializes
                // it.
                p.HasKeyImages = (string)values[(int)Fields.HasKeyImages].displayValue;
                if(values[(int)Fields.HasKeyImages].contextValue != null)
                {
                    p.HasKeyImagesContext = (bool)values[(int)Fields.HasKeyImages].contextValue;
                }

                p.IsTeachingFile = (string)values[(int)Fields.IsTeachingFile].displayValue;
                if(values[(int)Fields.IsTeachingFile].contextValue != null)
                {
                    p.IsTeachingFileContext = (bool)values[(int)Fields.IsTeachingFile].contextValue;
                }

                p.IsStudyOfInterest = (string)values[(int)Fields.IsStudyOfInterest].displayValue;
                if (values[(int)Fields.IsStudyOfInterest].contextValue != null)
                {
                    p.IsStudyOfInterestContext = (bool)values[(int)Fields.IsStudyOfInterest].contextValue;
                }

                p.HasReport = (string)values[(int)Fields.HasReport].displayValue;
                if(values[(int)Fields.HasReport].contextValue != null)
                {
                    p.HasReportContext = (bool)values[(int)Fields.HasReport].contextValue;
                }

                p.HasNotes = (string)values[(int)Fields.HasNotes].displayValue;
                if(values[(int)Fields.HasNotes].contextValue != null)
                {
                    p.HasNotesContext = (bool)values[(int)Fields.HasNotes].contextValue;
                }

                p.ProcedureStatus = (string)values[(int)Fields.ProcedureStatus].displayValue;
                if(values[(int)Fields.ProcedureStatus].contextValue != null)
                {
                    if (values[(int)Fields.ProcedureStatus].MultipleSelections)
                    {
                        p.ProcedureStatusContext = (ControlItem[])values[(int)Fields.ProcedureStatus].contextValue;
                    }
                    else
                    {
                        p.ProcedureStatusContext = new ControlItem[] { values[(int)Fields.ProcedureStatus] };
                    }
                }

                p.Modality = (string)values[(int)Fields.Modality].displayValue;
                // A string context is a single modality value. Anything else, including null, is
                // stored as the custom set. So a default filter, whose context is null, saves
                // ModalityIsCustom = true with a null set.
                if(values[(int)Fields.Modality].contextValue is string)
                {
                    p.ModalityIsCustom = false;
                    p.ModalityContext = (string)values[(int)Fields.Modality].contextValue;
                }
                else
                {
                    p.ModalityIsCustom = true;
                    p.ModlityContextSet = (ControlItem[])values[(int)Fields.Modality].contextValue;
                }

                p.PatientGroup = (string)values[(int)Fields.PatientGroup].displayValue;
                if(values[(int)Fields.PatientGroup].contextValue != null)
                {
                    if (values[(int)Fields.PatientGroup].MultipleSelections)
                    {
                        p.PatientGroupContext = (ControlItem[])values[(int)Fields.PatientGroup].contextValue;
                    }
                    else
                    {
                        p.PatientGroupContext = new ControlItem[] { values[(int)Fields.PatientGroup] };
                    }
                }

                p.Priority = (string)values[(int)Fields.Priority].displayValue;
                if(values[(int)Fields.Priority].contextValue != null)
                {
                    if (values[(int)Fields.Priority].MultipleSelections)
                    {
                        p.PriorityContext = (ControlItem[])values[(int)Fields.Priority].contextValue;
                    }
                    else
                    {
                        p.PriorityContext = new ControlItem[] { values[(int)Fields.Priority] };
                    }
                }

                p.Facility = (string)values[(int)Fields.Facility].displayValue;
                if(values[(int)Fields.Facility].contextValue != null)
                {
                    if (values[(int)Fields.Facility].MultipleSelections)
                    {
                        p.FacilityContext = (ControlItem[])values[(int)Fields.Facility].contextValue;
                    }
                    else
                    {
                        p.FacilityContext = new ControlItem[] { values[(int)Fields.Facility] };
                    }
                } 

                // These free-text slots are stored through ControlItem.ToString() rather than the
                // displayValue cast used for the fields above, and their contexts are not stored;
                // the setter rebuilds those contexts from this text.
                p.CurrentUserName = values[(int)Fields.CurrentUserName].ToString();
                p.RadiologistLastNameOrUserName = values[(int)Fields.RadiologistLastNameOrUserName].ToString();
                p.PhysicianLastNameOrUserName = values[(int)Fields.PhysicianLastNameOrUserName].ToString();
                p.Institution = values[(int)Fields.Institution].ToString();
                p.StudyID = values[(int)Fields.StudyID].ToString();
                p.PatientID = values[(int)Fields.PatientID].ToString();
                p.LastName = values[(int)Fields.LastName].ToString();
                p.FirstName = values[(int)Fields.FirstName].ToString();
                p.AnatomicalArea = values[(int)Fields.AnatomicalArea].ToString();
                p.AccessionNum = values[(int)Fields.AccessionNum].ToString();
                p.Custom1 = values[(int)Fields.Custom1].ToString();
                p.Custom2 = values[(int)Fields.Custom2].ToString();
                p.Custom3 = values[(int)Fields.Custom3].ToString();
                
                // Handled like the time frame: only a Custom range is kept, and the setter resets
                // any other choice to the default.
                p.BirthDate = (string)values[(int)Fields.BirthDate].displayValue;
                var bdcr = values[(int)Fields.BirthDate].contextValue as DateRange;
                if (bdcr != null && bdcr.Type == DateRangeType.Custom)
                {
                    p.BirthDateIsCustom = true;
                    p.BirthDateContextRange = bdcr;
                }

                // AssignedTo keeps its display text and its value separately. A context that is
                // not a string yields a null AssignedToValue.
                p.AssignedToDisplay = values[(int)Fields.AssignedTo].ToString();
                p.AssignedToValue = values[(int)Fields.AssignedTo].contextValue as string;

                p.Physicians = (string)values[(int)Fields.Physicians].displayValue;
                if (values[(int)Fields.Physicians].contextValue != null)
                {
                    if (values[(int)Fields.Physicians].MultipleSelections)
                    {
                        p.PhysiciansContext = (ControlItem[])values[(int)Fields.Physicians].contextValue;
                    }
                    else
                    {
                        p.PhysiciansContext = new ControlItem[] { values[(int)Fields.Physicians] };
                    }
                }


                p.Pathology = (string)values[(int)Fields.PathologicEntity].displayValue;

                if (values[(int)Fields.PathologicEntity].contextValue != null)
                {
                    // Pathologic entity is stored as the single slot item, not as an array, which
                    // matches the setter marking it single-selection.
                    p.PathologyContext = (ControlItem)values[(int)Fields.PathologicEntity];
                }

                p.OrganSystem = (string)values[(int)Fields.OrganSystem].displayValue;
                if (values[(int)Fields.OrganSystem].contextValue != null)
                {
                    if (values[(int)Fields.OrganSystem].MultipleSelections)
                    {
                        p.OrganSystemContext = (ControlItem[])values[(int)Fields.OrganSystem].contextValue;
                    }
                    else
                    {
                        p.OrganSystemContext = new ControlItem[] { values[(int)Fields.OrganSystem] };
                    }
                }

                p.PathologicCategory = (string)values[(int)Fields.PathologicCategory].displayValue;
                if (values[(int)Fields.PathologicCategory].contextValue != null)
                {
                    if (values[(int)Fields.PathologicCategory].MultipleSelections)
                    {
                        p.PathologicCategoryContext = (ControlItem[])values[(int)Fields.PathologicCategory].contextValue;
                    }
                    else
                    {
                        p.PathologicCategoryContext = new ControlItem[] { values[(int)Fields.PathologicCategory] };
                    }
                }

                p.AnatomicLocation = (string)values[(int)Fields.AnatomicLocation].displayValue;
                if (values[(int)Fields.AnatomicLocation].contextValue != null)
                {
                    if (values[(int)Fields.AnatomicLocation].MultipleSelections)
                    {
                        p.AnatomicLocationContext = (ControlItem[])values[(int)Fields.AnatomicLocation].contextValue;
                    }
                    else
                    {
                        p.AnatomicLocationContext = new ControlItem[] { values[(int)Fields.AnatomicLocation] };
                    }
                }

                p.Difficulty = (string)values[(int)Fields.Difficulty].displayValue;
                if (values[(int)Fields.Difficulty].contextValue != null)
                {
                    if (values[(int)Fields.Difficulty].MultipleSelections)
                    {
                        p.DifficultyContext = (ControlItem[])values[(int)Fields.Difficulty].contextValue;
                    }
                    else
                    {
                        p.DifficultyContext = new ControlItem[] { values[(int)Fields.Difficulty] };
                    }
                }

                p.Quality = (string)values[(int)Fields.Quality].displayValue;
                if (values[(int)Fields.Quality].contextValue != null)
                {
                    if (values[(int)Fields.Quality].MultipleSelections)
                    {
                        p.QualityContext = (ControlItem[])values[(int)Fields.Quality].contextValue;
                    }
                    else
                    {
                        p.QualityContext = new ControlItem[] { values[(int)Fields.Quality] };
                    }
                }

                return p;
            }
            set
            {
                // A null value changes nothing. Otherwise each slot handled below is replaced with
                // a new ControlItem built from the stored text and context.
                if(value != null)
                {
                    // A null SelectedDataSources keeps the current sources. Otherwise every stored
                    // name is kept, but only names found in the application's source list become
                    // DataSource objects; the others remain as names only.
                    if(value.SelectedDataSources != null)
                    {
                        _dataSources.Clear();
                        _dataSourcesNames.Clear();
                        _dataSourcesNames.AddRange(value.SelectedDataSources);

                        _dataSourcesNames.ForEach(
                            delegate(string sourceName)
                            {
                                DataSource ds = Meltavex.Pacs.PacsViewer.App.Instance.DataSources.FindByName( sourceName );
                                if (ds != null)
                                {
                                    _dataSources.Add(ds);
                                }
                            });
                    }

                    UsesDataSources = value.UsesDataSources;

                    // In CD mode the time frame keeps the constructor's CD caption and null range.
                    if(!Meltavex.Pacs.PacsViewer.App.Instance.IsCdMode)
                    {
                        if (value.TimeFrameIsCustom)
                        {
                            values[(int)Fields.TimeFrame] = new ControlItem(value.TimeFrame, value.TimeFrameContextRange);
                        }
                        else
                        {
                            // Non-custom frames are matched against the presets by display text,
                            // and the slot then holds the same ControlItem object as the
                            // DateValues entry. A text with no matching preset gets a new item
                            // built from TimeFrameContextSpan.
                            var tframe = DateValues.Find(delegate(ControlItem item) { return item.displayValue.ToString() == value.TimeFrame; });
                            if (tframe == null)
                            {
                                tframe = new ControlItem(value.TimeFrame, value.TimeFrameContextSpan);
                            }
                            values[(int)Fields.TimeFrame] = tframe;
                        }
                    }


                    // Each element's context is cast to StudyStatus and stored back on the prefs'
                    // own items. Those same items then become the Status slot's context array.
                    if (value.StatusContext != null)
                    {
                        for (int i = 0; i < value.StatusContext.Length; ++i)
                        {
                            value.StatusContext[i].contextValue = (StudyStatus)value.StatusContext[i].contextValue;
                        }
                    }
                    values[(int)Fields.Status] = new ControlItem(value.Status, value.StatusContext);
                    // Forced to true so the getter reads the context back as an array, which
                    // matches the one-element array it saved for a single choice.
                    values[(int)Fields.Status].MultipleSelections = true;

                    values[(int)Fields.HasKeyImages] = new ControlItem(value.HasKeyImages, value.HasKeyImagesContext);
                    values[(int)Fields.IsTeachingFile] = new ControlItem(value.IsTeachingFile, value.IsTeachingFileContext);
                    values[(int)Fields.HasReport] = new ControlItem(value.HasReport, value.HasReportContext);
                    values[(int)Fields.HasNotes] = new ControlItem(value.HasNotes, value.HasNotesContext);
                    
                    // The same cast-and-store step as for Status, here with ProcedureStatus and
                    // then StudyPriority values.
                    if (value.ProcedureStatusContext != null)
                    {
                        for (int i = 0; i < value.ProcedureStatusContext.Length; ++i)
                        {
                            value.ProcedureStatusContext[i].contextValue = (ProcedureStatus)value.ProcedureStatusContext[i].contextValue;
                        }
                    }
                    values[(int)Fields.ProcedureStatus] = new ControlItem(value.ProcedureStatus, value.ProcedureStatusContext);
                    values[(int)Fields.ProcedureStatus].MultipleSelections = true;

                    if (value.PriorityContext != null)
                    {
                        for (int i = 0; i < value.PriorityContext.Length; ++i)
                        {
                            value.PriorityContext[i].contextValue = (StudyPriority)value.PriorityContext[i].contextValue;
                        }
                    }
                    values[(int)Fields.Priority] = new ControlItem(value.Priority, value.PriorityContext);
                    values[(int)Fields.Priority].MultipleSelections = true;

                    // The custom flag saved by the getter picks between the stored ControlItem set
                    // and the single modality string.
                    if (value.ModalityIsCustom)
                    {                        
                        values[(int)Fields.Modality] = new ControlItem(value.Modality, value.ModlityContextSet);                        
                    }
                    else
                    {
                        values[(int)Fields.Modality] = new ControlItem(value.Modality, value.ModalityContext);
                    }
                    // Set to true in both branches. For Modality the getter decides by the context
                    // type, not by this flag.
                    values[(int)Fields.Modality].MultipleSelections = true;

                    values[(int)Fields.PatientGroup] = new ControlItem(value.PatientGroup, value.PatientGroupContext);
                    values[(int)Fields.PatientGroup].MultipleSelections = true;

                    // Only custom birth-date ranges are restored. Any preset choice falls back to
                    // the default text and a null range.
                    if (value.BirthDateIsCustom)
                    {
                        values[(int)Fields.BirthDate] = new ControlItem(value.BirthDate, value.BirthDateContextRange);
                    }
                    else
                    {
                        values[(int)Fields.BirthDate] = new ControlItem(FieldDefaults[(int)Fields.BirthDate], BirthDateDefaultQueryValue);                        
                    }

                    // Wildcard rule for the text searches. Empty or null text gives a null
                    // context, text already containing '*' is kept, and anything else gets a
                    // trailing '*'. For example, "Smi" becomes "Smi*", "S*th" stays unchanged and
                    // "" becomes null. The display text is kept as stored.
                    values[(int)Fields.Institution] = new ControlItem(value.Institution, string.IsNullOrEmpty(value.Institution) ? null : (value.Institution.IndexOf('*') >= 0 ? value.Institution : value.Institution+"*"));
                    values[(int)Fields.StudyID] = new ControlItem(value.StudyID, string.IsNullOrEmpty(value.StudyID) ? null : (value.StudyID.IndexOf('*') >= 0 ? value.StudyID : value.StudyID + "*"));
                    values[(int)Fields.PatientID] = new ControlItem(value.PatientID, string.IsNullOrEmpty(value.PatientID) ? null : (value.PatientID.IndexOf('*') >= 0 ? value.PatientID : value.PatientID + "*"));
                    values[(int)Fields.LastName] = new ControlItem(value.LastName, string.IsNullOrEmpty(value.LastName) ? null : (value.LastName.IndexOf('*') >= 0 ? value.LastName : value.LastName + "*"));
                    values[(int)Fields.FirstName] = new ControlItem(value.FirstName, string.IsNullOrEmpty(value.FirstName) ? null : (value.FirstName.IndexOf('*') >= 0 ? value.FirstName : value.FirstName + "*"));
                    values[(int)Fields.AnatomicalArea] = new ControlItem(value.AnatomicalArea, string.IsNullOrEmpty(value.AnatomicalArea) ? null : (value.AnatomicalArea.IndexOf('*') >= 0 ? value.AnatomicalArea : value.AnatomicalArea+"*"));
                    values[(int)Fields.AccessionNum] = new ControlItem(value.AccessionNum, string.IsNullOrEmpty(value.AccessionNum) ? null : (value.AccessionNum.IndexOf('*') >= 0 ? value.AccessionNum : value.AccessionNum + "*"));
                    values[(int)Fields.Facility] = new ControlItem(value.Facility, value.FacilityContext);
                    values[(int)Fields.Facility].MultipleSelections = true;
                    // Custom fields take the text unchanged, with no wildcard added. Empty text
                    // becomes null.
                    values[(int)Fields.Custom1] = new ControlItem(value.Custom1, string.IsNullOrEmpty(value.Custom1) ? null : value.Custom1);
                    values[(int)Fields.Custom2] = new ControlItem(value.Custom2, string.IsNullOrEmpty(value.Custom2) ? null : value.Custom2);
                    values[(int)Fields.Custom3] = new ControlItem(value.Custom3, string.IsNullOrEmpty(value.Custom3) ? null : value.Custom3);
                    values[(int)Fields.RadiologistLastNameOrUserName] = new ControlItem(value.RadiologistLastNameOrUserName, string.IsNullOrEmpty(value.RadiologistLastNameOrUserName) ? null : (value.RadiologistLastNameOrUserName.IndexOf('*') >= 0 ? value.RadiologistLastNameOrUserName : value.RadiologistLastNameOrUserName + "*"));
                    values[(int)Fields.PhysicianLastNameOrUserName] = new ControlItem(value.PhysicianLastNameOrUserName, string.IsNullOrEmpty(value.PhysicianLastNameOrUserName) ? null : (value.PhysicianLastNameOrUserName.IndexOf('*') >= 0 ? value.PhysicianLastNameOrUserName : value.PhysicianLastNameOrUserName + "*"));
                    values[(int)Fields.CurrentUserName] = new ControlItem(value.CurrentUserName, string.IsNullOrEmpty(value.CurrentUserName) ? null : (value.CurrentUserName.IndexOf('*') >= 0 ? value.CurrentUserName : value.CurrentUserName + "*"));
                    // AssignedTo checks only for null, so an empty stored value becomes "*".
                    values[(int)Fields.AssignedTo] = new ControlItem(value.AssignedToDisplay, value.AssignedToValue == null ? null : (value.AssignedToValue.IndexOf('*') >= 0 ? value.AssignedToValue : value.AssignedToValue + "*"));

                    if( value.PhysiciansContext != null )
                    {
                        for ( int i = 0; i < value.PhysiciansContext.Length; ++i )
                        {
                            value.PhysiciansContext[i].contextValue = value.PhysiciansContext[i].contextValue;
                        }
                    }
                    // Physicians and the pathology-related fields below are restored as
                    // multi-select arrays, as the getter saved them.
                    values[(int)Fields.Physicians] = new ControlItem(value.Physicians, value.PhysiciansContext);
                    values[(int)Fields.Physicians].MultipleSelections = true;
                    //Pathologic Entity
                    values[(int)Fields.PathologicEntity] = new ControlItem(value.Pathology, value.PathologyContext);
                    // Single-selection, because the getter saves this field as one ControlItem
                    // rather than an array.
                    values[(int)Fields.PathologicEntity].MultipleSelections = false;                                        

                    values[(int)Fields.OrganSystem] = new ControlItem(value.OrganSystem, value.OrganSystemContext);
                    values[(int)Fields.OrganSystem].MultipleSelections = true;
                    values[(int)Fields.PathologicCategory] = new ControlItem(value.PathologicCategory, value.PathologicCategoryContext);
                    values[(int)Fields.PathologicCategory].MultipleSelections = true;
                    values[(int)Fields.AnatomicLocation] = new ControlItem(value.AnatomicLocation, value.AnatomicLocationContext);
                    values[(int)Fields.AnatomicLocation].MultipleSelections = true;
                    values[(int)Fields.Difficulty] = new ControlItem(value.Difficulty, value.DifficultyContext);
                    values[(int)Fields.Difficulty].MultipleSelections = true;
                    values[(int)Fields.Quality] = new ControlItem(value.Quality, value.QualityContext);
                    values[(int)Fields.Quality].MultipleSelections = true;
                }
            }
        }

        /// <summary>
        /// Resolves the sources a search should use, returned as a new list the caller may change.
        /// </summary>
        public List<DataSource> GetSelectedDataSources()
        {
            List<DataSource> dataSources = new List<DataSource>();

            // Grab the selected data sources ...
            if (SelectedDataSources != null && SelectedDataSources.Length > 0)
            {
                // Each read of SelectedDataSources runs its getter again, with its duplicate
                // substitution and offline fallback. This method reads it up to three times.
                foreach (DataSource ds in SelectedDataSources)
                {
                    if (ds != null)
                    {
                        dataSources.Add(ds);
                    }
                }
            }
            else
            {
                // ... modified logic below to only check off line dicom if there 
                // are data sources that are checked

                if (_dataSourcesNames != null && _dataSourcesNames.Count > 0)
                {
                    // When names were stored but no source came back, falls back to the source
                    // carrying the default offline name, if one exists.
                    DataSource offlineDS = Meltavex.Pacs.PacsViewer.App.Instance.DataSources.FindByName(Strings.DefaultOfflineDSName);

                    if (offlineDS != null)
                    {
                        dataSources.Add(offlineDS);
                    }
                }

                // No filtered data sources, use all available.
                if (dataSources.Count == 0)
                {
                    // With nothing chosen or resolved, every enabled source is searched.
                    dataSources.AddRange(Meltavex.Pacs.PacsViewer.App.Instance.DataSources.EnabledSources);
                }

                // If we have more than one data source in use, remove the offline CD data source.
                if (dataSources.Count > 1)
                {
                    // The offline source is kept only when it is the sole source. For example,
                    // enabled [P, Offline] becomes [P], while [Offline] alone stays.
                    DataSource cdSource = dataSources.Find((ds) => ds.SourceName == Strings.DefaultOfflineDSName);
                    dataSources.Remove(cdSource);
                }
            }

            return dataSources;
        }
    }
}
