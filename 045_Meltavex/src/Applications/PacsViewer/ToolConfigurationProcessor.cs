/*
 * Builds the custom-tools submenus for the study browser and study viewer from tool configurations
 * fetched per data source, and launches a chosen tool as a program or URL after expanding
 * bracketed placeholders in its parameter format with study, series and image data. UpdateMenus
 * fetches configurations into a shared static list, flags each one by the placeholders it uses,
 * and rebuilds a menu only when the selected sources or tool identifiers differ from the last
 * snapshot. ExecuteTool maps a menu callback name back to a configuration, checks context and
 * permissions, then calls ReplaceIntegrationParameters, which may retrieve images through a
 * background delegate while a modal status form waits. For the list-file placeholder, images
 * carrying an original frame count are grouped by original SOP instance UID, their pixel data
 * appended to one base part, and the result saved to a temporary file listed for the tool. All
 * state is static and shared by both viewer types and across calls.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;

using Meltavex.Pacs.ViewerDependencies;
using Meltavex.Pacs.PacsViewer;
using Meltavex.PACS.Data;
using Meltavex.PACS.Services;
using Meltavex.Common.Configuration;
using Meltavex.Common.Interfaces;
using Meltavex.Instrumentation;
using Meltavex.Utilities;
using Meltavex.Applications.PacsViewer.DicomViewer;
using Meltavex.Applications.PacsViewer.AppCore;
using Meltavex.Libraries;
using Meltavex.Libraries.WindowsControls;
using Meltavex.Security;
using Meltavex.Common.DicomData.MeltavexIODs;
using Meltavex.Common.DicomData.Iod;
using Meltavex.Common.DicomData;
using static Meltavex.Common.DicomData.VrDictionary;

namespace Meltavex.Applications.PacsViewer
{
    /// <summary>
    /// All members are static except StoredToolConfigurations, which reads the same shared list, so
    /// instances carry no state of their own.
    /// </summary>
    public class ToolConfigurationProcessor
    {
        /// <summary>
        /// Gathers tool configurations from registered data sources; its collector set is cleared
        /// and refilled on every UpdateMenus call before GetCustomToolData is read.
        /// </summary>
        private static ToolConfigurationManager _customToolManager = new ToolConfigurationManager();
        /// <summary>
        /// Shared by both viewer types: filled by UpdateMenus, flagged by SetContextRelatedTools,
        /// searched by ExecuteTool, and cleared when data sources change, so ExecuteTool finds no
        /// tool until the next UpdateMenus.
        /// </summary>
        private static List<ToolConfiguration> _storedToolConfigurations = new List<ToolConfiguration>();
        /// <summary>
        /// Identifiers used for the last study browser menu build, holding only tools not flagged
        /// image related; compared against the stored list to decide whether the browser menu must
        /// be rebuilt.
        /// </summary>
        private static List<string> _currentStudyBrowserToolConfigurationNames = new List<string>();
        /// <summary>
        /// Identifiers used for the last study viewer menu build, including image-related tools.
        /// </summary>
        private static List<string> _currentStudyViewerToolConfigurationNames = new List<string>();
        /// <summary>
        /// Source names, without the default offline source, seen at the last refresh of either
        /// viewer's menu; replaced wholesale by the current names whenever a refresh happens.
        /// </summary>
        private static List<string> _previousDatasources = new List<string>();

        /// <summary>
        /// Set when the secondary-capture placeholder is expanded and exposed through
        /// SecondaryCapturePath; keeps the last data source's folder until the next such expansion.
        /// </summary>
        private static string _secondaryCapturePath = string.Empty;
        private static string _imagesFolder = string.Empty;
        /// <summary>
        /// Path of the list file written for the list-file placeholder; stays empty until that
        /// placeholder is first expanded.
        /// </summary>
        private static string _datasetListFilePath = string.Empty;
        /// <summary>
        /// Files chosen by RetrieveImages and read afterwards by CopyFilesToImagesFolder and
        /// GatherMultiFrameFilesByUID. Null until the first retrieval, then an array that may be
        /// empty.
        /// </summary>
        private static string[] _selectedImagesList = null;
        /// <summary>
        /// Paths written one per line into the list file: plain images as retrieved plus one
        /// reassembled file per multi-frame group.
        /// </summary>
        private static List<string> _imagePathsForIntegration = new List<string>();
        /// <summary>
        /// Files carrying an original frame count, keyed by the original SOP instance UID stored in
        /// them; cleared and rebuilt on every list-file expansion.
        /// </summary>
        private static Dictionary<string, List<string>> _multiFrameDicomFiles = new Dictionary<string, List<string>>();
        /// <summary>
        /// Seed for the shared generator below, so the generator yields the same sequence in every
        /// process run; GenerateUID later overwrites this field with the generator's own output.
        /// </summary>
        private static int seed = 33;
        private static Random rand = new Random(seed);

        /// <summary>
        /// These delegates let retrieval and integration work run through BeginInvoke on a pool
        /// thread while a modal AsyncStatusForm waits on the call's wait handle; EndInvoke then
        /// rethrows any exception from that work on the calling thread.
        /// </summary>
        private delegate void PrepareImagesforIntegrationDelegate(StudyData studyData, SeriesData seriesData);
        private delegate void RetrieveSeriesImagesDelegate(StudyData studyData, SeriesData seriesData);
        private delegate void RetrieveStudyImagesDelegate(StudyData studyData);

        #region Sub Classes
        /// <summary>
        /// Read-only study context used to fill study-level placeholders; Datasource also supplies
        /// the user name, AuthToken and PatientData used for retrieval. The constructor stores each
        /// argument as given, so the replacement code receives whatever the caller passed.
        /// </summary>
        public class StudyData
        {
            #region Data Members (10)

            private DateTime _date;
            private DataSource _datasource;

            private string _modality = "";
            private string _patientGroup = "";
            private string _patientID = "";
            private string _studyUID = "";
            private string _accession = "";
            private string _custom1 = "";
            private string _custom2 = "";
            private string _custom3 = "";

            #endregion Data Members

            #region Constructors (1)
            public StudyData(DataSource datasource, string modality,
                string patientGroup, string patientID, string studyUID, string accession, DateTime date,
                string custom1, string custom2, string custom3)
            {
                _modality = modality;
                _patientGroup = patientGroup;
                _patientID = patientID;
                _studyUID = studyUID;
                _accession = accession;
                _date = date;
                _custom1 = custom1;
                _custom2 = custom2;
                _custom3 = custom3;
                _datasource = datasource;
            }
            #endregion Constructors

            #region Properties (10)
            public DataSource Datasource
            {
                get { return _datasource; }
            }
            public string Accession
            {
                get { return _accession; }
            }
            public string Custom1
            {
                get { return _custom1; }
            }
            public string Custom2
            {
                get { return _custom2; }
            }
            public string Custom3
            {
                get { return _custom3; }
            }
            public DateTime Date
            {
                get { return _date; }
            }
            public string Modality
            {
                get { return _modality; }
            }
            public string PatientGroup
            {
                get { return _patientGroup; }
            }
            public string PatientID
            {
                get { return _patientID; }
            }
            public string StudyUID
            {
                get { return _studyUID; }
            }
            #endregion Properties
        }

        /// <summary>
        /// Series context for series and image placeholders; only Images[0] is read for image-level
        /// values, and ExecuteTool refuses image placeholders when Images is empty.
        /// </summary>
        public class SeriesData
        {
            #region Data Members (3)

            private ImageDocumentViewModel[] _images;
            private string _UID = "";
            private string _modality = "";

            #endregion Data Members

            #region Constructors (1)
            public SeriesData(string modality, string instanceUID, ImageDocumentViewModel[] images)
            {
                _images = images;
                _UID = instanceUID;
                _modality = modality;
            }
            #endregion Constructors

            #region Properties (3/3)

            public string Modality
            {
                get { return _modality; }
            }

            public string UID
            {
                get { return _UID; }
            }

            public ImageDocumentViewModel[] Images
            {
                get { return _images; }
            }

            #endregion Properties
        }

        #endregion Sub Classes

        #region Static Constructor (1)

        /// <summary>
        /// Runs on first use of the type, so App.Instance must already exist; from then on every
        /// change to the data source collection clears the stored configurations through
        /// OnDataSourcesChanged.
        /// </summary>
        static ToolConfigurationProcessor()
        {
            App.Instance.DataSources.DataSourcesChanged += new DataSources.DataSourcesChangedHandler(OnDataSourcesChanged);
        }

        #endregion Static Constructor

        /// <summary>
        /// ToArray hands out a new array, so callers cannot alter the shared list, though the
        /// configuration objects themselves are the shared ones.
        /// </summary>
        public ToolConfiguration[] StoredToolConfigurations
        {
            get
            {
                return _storedToolConfigurations.ToArray();
            }
        }

        public static string DatasetListFilePath
        {
            get
            {
                return _datasetListFilePath;
            }
        }

        public static string SecondaryCapturePath
        {
            get
            {
                return _secondaryCapturePath;
            }
        }

        /// <summary>
        /// Clearing the stored list leaves ExecuteTool with no tool to match until UpdateMenus
        /// refetches. The timer restarts only on authenticated sources other than the default
        /// offline source, and the source list is locked while it is walked.
        /// </summary>
        static void OnDataSourcesChanged()
        {
            // Rebuild static console tools collection, causing console tools menu to rebuild when needed
            DataSources sources = App.Instance.DataSources;
            _storedToolConfigurations.Clear();

            lock (sources.Sources)
            {
                foreach (DataSource source in sources.Sources)
                {
                    if (source.Authenticated && source.SourceName != Strings.DefaultOfflineDSName)
                    {
                        source.StartToolConfigurationTimer();
                    }
                }
            }
        }

        /// <summary>
        /// Derives category flags from placeholders found in each ParameterFormat, which is
        /// upper-cased before searching. One placeholder can set several flags: the
        /// current-image-series UID placeholder makes a tool study, series and image related at
        /// once. Flags are only ever set to true here, never cleared. Example: a format holding
        /// only the current-image-number placeholder yields an image-only tool, which
        /// CreateToolsMenuItems hides from the study browser.
        /// </summary>
        private static void SetContextRelatedTools()
        {
            foreach (ToolConfiguration config in _storedToolConfigurations)
            {
                if (config.ParameterFormat.ToUpper().Contains(String.Format("[{0}]", IntegrationParameters.ACCESSION))
                    || config.ParameterFormat.ToUpper().Contains(String.Format("[{0}]", IntegrationParameters.MODALITY))
                    || config.ParameterFormat.ToUpper().Contains(String.Format("[{0}]", IntegrationParameters.PATIENT_GROUP))
                    || config.ParameterFormat.ToUpper().Contains(String.Format("[{0}]", IntegrationParameters.STUDY_RELATED_UID))
                    || config.ParameterFormat.ToUpper().Contains(String.Format("[{0}]", IntegrationParameters.LOCATION_OF_IMAGE_FILES))
                    || config.ParameterFormat.ToUpper().Contains(String.Format("[{0}]", IntegrationParameters.CURRENT_IMAGE_SERIES_UID))
                    || config.ParameterFormat.ToUpper().Contains(String.Format("[{0}]", IntegrationParameters.CUSTOM1))
                    || config.ParameterFormat.ToUpper().Contains(String.Format("[{0}]", IntegrationParameters.CUSTOM2))
                    || config.ParameterFormat.ToUpper().Contains(String.Format("[{0}]", IntegrationParameters.CUSTOM3)))
                {
                    config.IsStudyRelated = true;
                }

                if (config.ParameterFormat.ToUpper().Contains(String.Format("[{0}]", IntegrationParameters.SERIES_RELATED_ANONYMOUS_URL_WITH_KEY))
                    || config.ParameterFormat.ToUpper().Contains(String.Format("[{0}]", IntegrationParameters.CURRENT_IMAGE_SERIES_UID))
                    || config.ParameterFormat.ToUpper().Contains(String.Format("[{0}]", IntegrationParameters.RELATED_SERIES_UID)))
                {
                    config.IsSeriesRelated = true;
                }

                if (config.ParameterFormat.ToUpper().Contains(String.Format("[{0}]", IntegrationParameters.RELATED_IMAGE_FILE_PATH)) ||
                    config.ParameterFormat.ToUpper().Contains(String.Format("[{0}]", IntegrationParameters.RELATED_IMAGE_SOP_UID)) ||
                    config.ParameterFormat.ToUpper().Contains(String.Format("[{0}]", IntegrationParameters.CURRENT_IMAGE_SERIES_UID)) ||
                    config.ParameterFormat.ToUpper().Contains(String.Format("[{0}]", IntegrationParameters.CURRENT_IMAGE_NUMBER)))
                {
                    config.IsImageRelated = true;
                }

                // List-file tools are kept out of the study viewer menu by CreateToolsMenuItems.
                if (config.ParameterFormat.ToUpper().Contains(String.Format("[{0}]", IntegrationParameters.LOCATION_OF_LIST_FILES)))
                {
                    config.IsListFileRelated = true;
                }
            }
        }

        /// <summary>
        /// Re-registers collectors from scratch, so only sources currently reporting OK status and
        /// of the one SourceType tested below contribute configurations to GetCustomToolData.
        /// </summary>
        static void PopulateCustomToolDataCollectors()
        {
            _customToolManager.ClearToolCollectors();

            foreach (DataSource source in App.Instance.DataSources.Sources)
            {
                if (source.Status == Meltavex.PACS.Data.DataSourceStatus.OK
                    && source.Type == DataSource.SourceType.NovaPacs )
                {
                    _customToolManager.AddToolCollector(source);
                }
            }
        }

        /// <summary>
        /// Returns true when the menu for the given viewer type must be rebuilt, and then also
        /// refreshes that type's name snapshot and the shared source snapshot. Source names are
        /// compared with the default offline source removed, by content only, ignoring order and
        /// duplicates. Example: previous sources A and B with current A and C gives true because B
        /// is gone; previous A with current A falls through to the per-tool checks.
        /// </summary>
        private static bool IsToolMenuToBeRefreshed(DataSource[] datasources, ViewerType type)
        {
            List<String> currentSourceNames = new List<String>();

            if (datasources != null)
                for (int i = 0; i < datasources.Length; i++)
                {
                    if (datasources[i].SourceName != Strings.DefaultOfflineDSName)
                        currentSourceNames.Add(datasources[i].SourceName);
                }

            // Receives identifiers of tools whose IsImageRelated flag is false; the extra checks
            // below test current menu names against this list.
            List<string> imageRelatedToolNames = new List<string>();
            foreach (ToolConfiguration config in _storedToolConfigurations)
            {
                if (!config.IsImageRelated)
                {
                    imageRelatedToolNames.Add(config.ToolIdentifier);
                }
            }

            //check to see if currently selected data sources are same as previous selected datasources. If not, then set bool to true.
            bool isToolRefreshRequired = _previousDatasources.Where(name => name != Strings.DefaultOfflineDSName).Any(name => !currentSourceNames.Contains(name));
            // The reverse direction catches added sources; together the two tests detect any
            // difference between the filtered name sets.
            isToolRefreshRequired = currentSourceNames.Where(name => name != Strings.DefaultOfflineDSName).Any(name => !_previousDatasources.Contains(name)) || isToolRefreshRequired;

            //if bool is false, then check to see if tools from selected dataasources are same as current tools for selected datasources
            if (!isToolRefreshRequired)
            {
                // Runs only when the source sets match. Each stored tool is checked against the
                // snapshot for the requested viewer type; once the flag is true, the first test
                // still runs for later tools but the extra checks are skipped.
                foreach (ToolConfiguration config in _storedToolConfigurations)
                {
                    switch (type)
                    {
                        // A non-image-related tool absent from the browser snapshot means the menu
                        // is out of date. Otherwise every name already in the snapshot must still
                        // belong to a non-image-related stored tool, which catches tools that have
                        // disappeared.
                        case ViewerType.StudyBrowser:
                            if (!_currentStudyBrowserToolConfigurationNames.Contains(config.ToolIdentifier) &&
                                ((!config.IsImageRelated)))
                            {
                                isToolRefreshRequired = true;
                            }
                            else if (!isToolRefreshRequired)
                            {
                                //Extra Check: to verify if there are any missing tools in current tool collection (since "stored tools" may overwrite previous storedTool due to same tool name)
                                foreach (string name in _currentStudyBrowserToolConfigurationNames)
                                {
                                    if (!imageRelatedToolNames.Contains(name))
                                    {
                                        isToolRefreshRequired = true;
                                        break;
                                    }
                                }
                            }
                            break;
                        // Any stored tool missing from the viewer snapshot forces a rebuild. The
                        // extra check compares the viewer snapshot with the non-image-related
                        // identifiers, so a snapshot holding any image-related tool also returns
                        // true on this path.
                        case ViewerType.StudyViewer:
                            if (!_currentStudyViewerToolConfigurationNames.Contains(config.ToolIdentifier))
                            {
                                isToolRefreshRequired = true;
                            }
                            else if (!isToolRefreshRequired)
                            {
                                //Extra Check: to verify if there are any missing tools in current tool collection (since "stored tools" may overwrite previous storedTool due to same tool name)
                                foreach (string name in _currentStudyViewerToolConfigurationNames)
                                {
                                    if (!imageRelatedToolNames.Contains(name))
                                    {
                                        isToolRefreshRequired = true;
                                        break;
                                    }
                                }
                            }
                            break;

                    }
                }
            }
            // Snapshots move only on a refresh, so an unchanged state keeps comparing against the
            // same baseline. The source snapshot is shared by both viewer types, so a refresh for
            // one type also resets the baseline the other type compares against.
            if (isToolRefreshRequired)
            {
                RefreshCurrentToolNamesCollections(type);
                _previousDatasources = currentSourceNames;
            }

            return isToolRefreshRequired;
        }

        /// <summary>
        /// Copies stored identifiers into one viewer type's snapshot: the viewer keeps every tool,
        /// the browser only those not image related, matching what IsToolMenuToBeRefreshed compares
        /// against.
        /// </summary>
        private static void RefreshCurrentToolNamesCollections(ViewerType type)
        {
            if (type == ViewerType.StudyViewer)
            {
                _currentStudyViewerToolConfigurationNames.Clear();
                foreach (ToolConfiguration config in _storedToolConfigurations)
                {
                    _currentStudyViewerToolConfigurationNames.Add(config.ToolIdentifier);
                }
            }
            else if (type == ViewerType.StudyBrowser)
            {
                _currentStudyBrowserToolConfigurationNames.Clear();
                foreach (ToolConfiguration config in _storedToolConfigurations)
                {
                    if (!config.IsImageRelated)
                    {
                        _currentStudyBrowserToolConfigurationNames.Add(config.ToolIdentifier);
                    }
                }
            }
        }

        /// <summary>
        /// Order matters: collectors must be registered before GetCustomToolData is read, and flags
        /// must be set before IsToolMenuToBeRefreshed and CreateToolsMenuItems consult them. A null
        /// array means all connected data sources. The stored list is replaced on every call, even
        /// when the menu itself is left as it is.
        /// </summary>
        public static void UpdateMenus(DataSource[] datasources, ViewerType vType)
        {
            if (datasources == null)
            {
                datasources = App.Instance.DataSources.ConnectedDataSources;
            }

            PopulateCustomToolDataCollectors();

            _storedToolConfigurations.Clear();
            _storedToolConfigurations.AddRange(_customToolManager.GetCustomToolData());

            SetContextRelatedTools();

            if (IsToolMenuToBeRefreshed(datasources, vType))
            {
                GenerateToolbarItems(datasources, vType);
            }
        }

        /// <summary>
        /// Builds the tools submenu for one viewer type and hands it to that viewer's custom
        /// toolbar; when no tool qualifies nothing is added, and other ViewerType values do
        /// nothing.
        /// </summary>
        private static void GenerateToolbarItems(DataSource[] dataSources, ViewerType vType)
        {
            CustomToolbarItem customItem = null;

            if (vType == ViewerType.StudyViewer)
            {
                customItem = CreateToolsMenuItems(dataSources, ViewerType.StudyViewer);
                if (customItem != null)
                {
                    App.Instance.Preferences.Tool.StudyForm_CustomToolBar.AddSubMenuToMainMenu(customItem);
                }
            }
            else if (vType == ViewerType.StudyBrowser)
            {
                customItem = CreateToolsMenuItems(dataSources, ViewerType.StudyBrowser);
                if (customItem != null)
                {
                    App.Instance.Preferences.Tool.StudyBrowser_CustomToolBar.AddSubMenuToMainMenu(customItem);
                }
            }
        }

        /// <summary>
        /// Returns a parent item whose children are the usable tools, or null when none qualify. A
        /// tool is listed when it is enabled and either belongs to one of the given sources or is
        /// not study related; the browser then drops image-only tools and the viewer drops
        /// list-file tools.
        /// </summary>
        private static CustomToolbarItem CreateToolsMenuItems(DataSource[] sources, ViewerType vType)
        {
            CustomToolbarItem returnItem = new CustomToolbarItem();
            List<string> sourceIDs = new List<string>();

            returnItem.Name = Strings.CustomMenuItem_Name;
            returnItem.FriendlyText = Strings.CustomMenuItem_FriendlyText;
            returnItem.ToolTipText = Strings.CustomMenuItem_TooltipText;
            returnItem.AllowOnUserToolbar = false;

            // Null sources leave the identifier list empty, so only tools that are not study
            // related can appear.
            if (sources != null)
            {
                for (int i = 0; i < sources.Length; i++)
                {
                    sourceIDs.Add(sources[i].SourceIdentifier);
                }
            }

            List<CustomToolbarItem> customToolbarItems = new List<CustomToolbarItem>();

            foreach (ToolConfiguration storedToolConfiguration in _storedToolConfigurations)
            {
                if (storedToolConfiguration.DisableTool)
                {
                    continue;
                }
                //check if the selected datasource matches with the stored tool configuration OR if the stored tool configuration is sepcified to be not 'Study' related.
                if (sourceIDs.Contains(storedToolConfiguration.SourceIdentifier) || !storedToolConfiguration.IsStudyRelated)
                {
                    // Example: a format with only the current-image-number placeholder is
                    // image-only and skipped here, while a format with the current-image-series
                    // UID placeholder also carries the study and series flags, so that tool stays
                    // in the browser menu.
                    if (storedToolConfiguration.IsImageRelated && !storedToolConfiguration.IsSeriesRelated && !storedToolConfiguration.IsStudyRelated && vType == ViewerType.StudyBrowser)
                    {
                        continue;
                    }
                    if (storedToolConfiguration.IsListFileRelated && vType == ViewerType.StudyViewer)
                    {
                        continue;
                    }
                    // The callback name is the viewer type, an underscore and the tool identifier;
                    // ExecuteTool finds the tool again by testing that the menu name ends with the
                    // identifier. Example: StudyViewer with identifier Export gives
                    // StudyViewer_Export.
                    string callbackName = string.Format("{0}_{1}", vType.ToString(), storedToolConfiguration.ToolIdentifier);

                    CustomToolbarItem menuItem = new CustomToolbarItem(callbackName);
                    menuItem.FriendlyText = storedToolConfiguration.DisplayName;
                    menuItem.ToolTipText = storedToolConfiguration.Description;
                    menuItem.AllowOnUserToolbar = false;
                    customToolbarItems.Add(menuItem);
                }
            }

            if (customToolbarItems.Count > 0)
            {
                returnItem.ChildNodes = customToolbarItems.ToArray();
                return returnItem;
            }

            return null;
        }

        /// <summary>
        /// Expands bracketed placeholders in a parameter or file-content format and returns the
        /// result. Study placeholders are filled only when studyData is present and the format is
        /// non-empty; most values are URL-encoded, while folder and file paths go in unencoded.
        /// Detection tests the original text case-insensitively, and several placeholders trigger
        /// image retrieval, folder creation, a list file or file copies, so a format naming more
        /// than one of them retrieves more than once. Exceptions thrown here carry the message
        /// ExecuteTool shows.
        /// </summary>
        private static String ReplaceIntegrationParameters(String toolParameters, StudyData studyData, SeriesData seriesData)
        {
            StringBuilder modifiedParameters = new StringBuilder(toolParameters);

            if (studyData != null && modifiedParameters.Length != 0)
            {
                modifiedParameters.Replace(String.Format("[{0}]",
                    IntegrationParameters.ACCESSION),
                    (studyData.Accession.EncodeForURL()));

                // DateTime.ToString uses the current culture before encoding, so the date text
                // follows the machine's regional settings.
                modifiedParameters.Replace(String.Format("[{0}]",
                    IntegrationParameters.DATE),
                    (studyData.Date.ToString().EncodeForURL()));

                modifiedParameters.Replace(String.Format("[{0}]",
                    IntegrationParameters.MODALITY),
                    (studyData.Modality.EncodeForURL()));

                modifiedParameters.Replace(String.Format("[{0}]",
                    IntegrationParameters.PATIENT_GROUP),
                    (studyData.PatientGroup.EncodeForURL()));

                modifiedParameters.Replace(String.Format("[{0}]",
                    IntegrationParameters.PATIENT_ID),
                    (studyData.PatientID.EncodeForURL()));

                modifiedParameters.Replace(String.Format("[{0}]",
                    IntegrationParameters.STUDY_RELATED_UID),
                    (studyData.StudyUID.EncodeForURL()));

                modifiedParameters.Replace(String.Format("[{0}]",
                    IntegrationParameters.USERNAME),
                    (studyData.Datasource.UserName.EncodeForURL()));

                modifiedParameters.Replace(String.Format("[{0}]",
                    IntegrationParameters.CUSTOM1),
                    (studyData.Custom1.EncodeForURL()));

                modifiedParameters.Replace(String.Format("[{0}]",
                    IntegrationParameters.CUSTOM2),
                    (studyData.Custom2.EncodeForURL()));

                modifiedParameters.Replace(String.Format("[{0}]",
                    IntegrationParameters.CUSTOM3),
                    (studyData.Custom3.EncodeForURL()));

                // The two path placeholders below are inserted without URL encoding.
                modifiedParameters.Replace(String.Format("[{0}]",
                    IntegrationParameters.SOURCE_IMAGE_PATH),
                    (DicomFileSystem.Instance.BaseDirectory));

                modifiedParameters.Replace(String.Format("[{0}]",
                   IntegrationParameters.USER_FOLDER_PATH),
                   (Settings.LocalUserFolder));

                // Image location expands to the study's cache folder built from patient group,
                // patient ID and study UID; RetrieveImages runs first, showing a progress dialog
                // when no viewer images are selected.
                if (toolParameters.ToLower().Contains(String.Format("[{0}]", IntegrationParameters.LOCATION_OF_IMAGE_FILES.ToString().ToLower())))
                {
                    RetrieveImages(studyData, seriesData);
                    string pathForImageFolder = DicomFileSystem.Instance.CreateCacheFolderName(studyData.PatientGroup, studyData.PatientID, studyData.StudyUID);
                    modifiedParameters.Replace(String.Format("[{0}]", IntegrationParameters.LOCATION_OF_IMAGE_FILES), pathForImageFolder);
                }

                // The related-series placeholder is filled with the same study cache folder path
                // as the image location placeholder.
                if (toolParameters.ToLower().Contains(String.Format("[{0}]", IntegrationParameters.RELATED_SERIES_UID.ToString().ToLower())))
                {
                    RetrieveImages(studyData, seriesData);
                    string pathForImageFolder = DicomFileSystem.Instance.CreateCacheFolderName(studyData.PatientGroup, studyData.PatientID, studyData.StudyUID);
                    modifiedParameters.Replace(String.Format("[{0}]", IntegrationParameters.RELATED_SERIES_UID), pathForImageFolder);
                }

                // Filled from AuthenticationHelper using the data source's AuthToken, then
                // URL-encoded.
                if (toolParameters.ToLower().Contains(String.Format("[{0}]", IntegrationParameters.TICKET.ToString().ToLower())))
                {
                    modifiedParameters.Replace(String.Format("[{0}]", IntegrationParameters.TICKET),
                        (AuthenticationHelper.GetAuthenticationTicket(studyData.Datasource.AuthToken).ToString().EncodeForURL()));
                }

                // The SOP instance UID comes from the first image of seriesData; ExecuteTool has
                // already refused this placeholder when seriesData is missing or holds no images.
                if (toolParameters.ToLower().Contains(String.Format("[{0}]", IntegrationParameters.RELATED_IMAGE_SOP_UID.ToString().ToLower())))
                {
                    modifiedParameters.Replace(String.Format("[{0}]", IntegrationParameters.RELATED_IMAGE_SOP_UID),
                    (String)seriesData.Images[0].ImageView.DicomImage.Model.GetIOD<NRSOPCommonModuleIOD>().SOPInstanceUID);
                }

                if (toolParameters.ToLower().Contains(String.Format("[{0}]", IntegrationParameters.RELATED_IMAGE_FILE_PATH.ToString().ToLower())))
                {
                    // The cached file path is wrapped in double quotes so a path containing spaces
                    // stays one command-line argument.
                    modifiedParameters.Replace(String.Format("[{0}]", IntegrationParameters.RELATED_IMAGE_FILE_PATH), "\"" + seriesData.Images[0].ImageView.DicomImage.Model.CachedFilePath + "\"");
                    RetrieveImages(studyData, seriesData);
                }

                // Uses the InstanceNumber of the first image in seriesData.
                if (toolParameters.ToLower().Contains(String.Format("[{0}]", IntegrationParameters.CURRENT_IMAGE_NUMBER.ToString().ToLower())))
                {
                    modifiedParameters.Replace(String.Format("[{0}]", IntegrationParameters.CURRENT_IMAGE_NUMBER), seriesData.Images[0].DocumentData.InstanceNumber.ToString());
                }

                // List-file flow: create the Integration folder under the user folder, fix the
                // list file path, retrieve images, fail if none came back, regroup multi-frame
                // parts on a pool thread while a modal form waits, then write one path per line.
                // Example: three plain files plus four parts sharing one original UID, one of them
                // instance 1, give four lines: the three originals and one reassembled temp file.
                if (toolParameters.ToLower().Contains(String.Format("[{0}]", IntegrationParameters.LOCATION_OF_LIST_FILES.ToString().ToLower())))
                {
                    string dirForListFile = System.IO.Path.Combine(Settings.LocalUserFolder, "Integration");
                    if (!System.IO.Directory.Exists(dirForListFile))
                    {
                        System.IO.Directory.CreateDirectory(dirForListFile);
                    }
                    // The file name is fixed, so each expansion overwrites the previous list.
                    _datasetListFilePath = String.Format(@"{0}\DicomFileList.txt", dirForListFile);
                    modifiedParameters.Replace(String.Format("[{0}]", IntegrationParameters.LOCATION_OF_LIST_FILES), _datasetListFilePath);
                    RetrieveImages(studyData, seriesData);
                    // RetrieveImages swallows its own failures and leaves an empty array, so an
                    // empty result is reported here as an exception naming the data source.
                    if (_selectedImagesList.Count() == 0)
                    {
                        throw new Exception(String.Format("{0} from {1}", Strings.ToolConfiguration010, studyData.Datasource.SourceName));
                    }
                    PrepareImagesforIntegrationDelegate imageIntegrationDelegate = new PrepareImagesforIntegrationDelegate(PrepareImageFilesForIntegration);
                    IAsyncResult imageIntegrationResult = imageIntegrationDelegate.BeginInvoke(studyData, seriesData, null, null);
                    using (AsyncStatusForm form = new AsyncStatusForm(Strings.DataSources0013, Strings.ToolConfiguration011, imageIntegrationResult.AsyncWaitHandle))
                    {
                        form.ShowDialog();
                        // EndInvoke runs after the dialog closes and rethrows any exception raised
                        // while regrouping, which ExecuteTool then shows.
                        imageIntegrationDelegate.EndInvoke(imageIntegrationResult);
                    }
                    try
                    {
                        // Any write failure is reported with a fixed message rather than the
                        // underlying exception text.
                        System.IO.File.WriteAllLines(_datasetListFilePath, _imagePathsForIntegration);
                    }
                    catch (Exception)
                    {
                        throw new Exception(Strings.ToolConfiguration012);
                    }
                }

                // Secondary captures go under the all-users folder in Integration plus the source
                // name, created on demand; the path is also stored for SecondaryCapturePath.
                if (toolParameters.ToLower().Contains(String.Format("[{0}]", IntegrationParameters.SECONDARY_CAPTURED_IMAGES_PATH.ToString().ToLower())))
                {
                    String dirForSecondaryCaptureImages = System.IO.Path.Combine(Settings.AllUsersFolder, "Integration");
                    _secondaryCapturePath = String.Format(@"{0}\{1}", dirForSecondaryCaptureImages, studyData.Datasource.SourceName);
                    if (!System.IO.Directory.Exists(_secondaryCapturePath))
                    {
                        System.IO.Directory.CreateDirectory(_secondaryCapturePath);
                    }

                    modifiedParameters.Replace(String.Format("[{0}]",
                        IntegrationParameters.SECONDARY_CAPTURED_IMAGES_PATH), _secondaryCapturePath);
                }
                // Current-image-series UID expands to a folder path: images are retrieved, copied
                // into the Integration Images folder, and that folder replaces the placeholder. An
                // empty retrieval throws the same error as the list-file case.
                if (toolParameters.ToLower().Contains(String.Format("[{0}]", IntegrationParameters.CURRENT_IMAGE_SERIES_UID.ToString().ToLower())))
                {
                    RetrieveImages(studyData, seriesData);
                    if (_selectedImagesList.Count() == 0)
                    {
                        throw new Exception(String.Format("{0} from {1}", Strings.ToolConfiguration010, studyData.Datasource.SourceName));
                    }
                    CopyFilesToImagesFolder();
                    modifiedParameters.Replace(String.Format("[{0}]", IntegrationParameters.CURRENT_IMAGE_SERIES_UID), _imagesFolder);
                }
            }

            // Outside the studyData check, so the password prompt appears even without study
            // context; if the dialog is cancelled the placeholder stays in the returned text.
            if (toolParameters.ToLower().Contains(String.Format("[{0}]", IntegrationParameters.PRIMARY_ARCHIVE_PASSWORD.ToString().ToLower())))
            {
                QueryPasswordForm pwdForm = new QueryPasswordForm(App.Instance.DataSources.PrimaryArchive.UserName);
                if (DialogResult.OK == pwdForm.ShowDialog())
                {
                    modifiedParameters.Replace(String.Format("[{0}]", IntegrationParameters.PRIMARY_ARCHIVE_PASSWORD), pwdForm.Password);
                }
            }
            return modifiedParameters.ToString();
        }

        /// <summary>
        /// Runs on a pool thread; replaces the shared file list with every file the data source
        /// returns for the study and modality.
        /// </summary>
        private static void RetrieveStudyImages(StudyData studyData)
        {
            _selectedImagesList = studyData.Datasource.PatientData.RetrieveDicomFiles(studyData.PatientGroup, studyData.PatientID, studyData.StudyUID, studyData.Modality);
        }

        /// <summary>
        /// Runs on a pool thread; reads dataset entries for the series UID and resolves one file
        /// per entry, passing each entry's instance number, instance UID and version. The shared
        /// list is replaced only after all files resolve, so a failure part-way leaves the empty
        /// array RetrieveImages set.
        /// </summary>
        private static void RetrieveSeriesImages(StudyData studyData, SeriesData seriesData)
        {
            List<String> imageFilesList = new List<String>();
            List<DatasetsSeriesInfo> imageInfo = studyData.Datasource.PatientData.ReadDatasets(seriesData.UID);
            foreach (DatasetsSeriesInfo ii in imageInfo)
            {
                var imagepath = studyData.Datasource.PatientData.RetrieveDicomFile(new DicomDatasetIdentifier
                {
                    PatientGroup = studyData.PatientGroup,
                    PatientID = studyData.PatientID,
                    StudyUID = studyData.StudyUID,
                    SeriesModality = seriesData.Modality,
                    SeriesUID = seriesData.UID,
                    ImageNum = ii.InstanceNumber,
                    InstanceUID = ii.InstanceUID
                }, ii.Version);

                imageFilesList.Add(imagepath);
            }

            _selectedImagesList = imageFilesList.ToArray();
        }

        /// <summary>
        /// Fills _selectedImagesList from the most specific context available: images selected in
        /// the active study viewer, otherwise the given series, otherwise the whole study; with
        /// none of these the list stays empty. The list is reset first and failures are only
        /// logged, so callers treat an empty array as failure. Example: two images selected in the
        /// viewer give their two file names, with no retrieval dialog even when series data was
        /// passed.
        /// </summary>
        private static void RetrieveImages(StudyData studyData, SeriesData seriesData)
        {
            try
            {
                _selectedImagesList = new String[0];
                //CASE: Image(s) selected in study viewer
                if (CommandProcessor.ActiveStudyDocument != null && CommandProcessor.ActiveStudyDocument.SelectedImageDocuments.Count > 0)
                {
                    List<String> fileNames = new List<string>();
                    foreach (ImageDocumentViewModel imageDocVM in CommandProcessor.ActiveStudyDocument.SelectedImageDocuments)
                    {
                        fileNames.Add(imageDocVM.FileName);
                    }
                    _selectedImagesList = fileNames.ToArray();
                }
                //CASE:  Otherwise, retrieve images for selected series
                else if (studyData != null && seriesData != null)
                {
                    RetrieveSeriesImagesDelegate seriesImageRetrieveDelegate = new RetrieveSeriesImagesDelegate(RetrieveSeriesImages);
                    IAsyncResult seriesImageRetrieveResult = seriesImageRetrieveDelegate.BeginInvoke(studyData, seriesData, null, null);
                    // ShowDialog blocks the UI until the wait handle signals; EndInvoke then
                    // rethrows worker exceptions into the catch below.
                    AsyncStatusForm form = new AsyncStatusForm(Strings.DataSources0013, Strings.ToolConfiguration006, seriesImageRetrieveResult.AsyncWaitHandle);
                    form.ShowDialog();
                    seriesImageRetrieveDelegate.EndInvoke(seriesImageRetrieveResult);
                }
                //CASE: Otherwise, retrieve images for selected study
                else if (studyData != null)
                {
                    RetrieveStudyImagesDelegate studyImageRetrieveDelegate = new RetrieveStudyImagesDelegate(RetrieveStudyImages);
                    IAsyncResult studyImageRetrieveResult = studyImageRetrieveDelegate.BeginInvoke(studyData, null, null);
                    AsyncStatusForm form = new AsyncStatusForm(Strings.ToolConfiguration002, Strings.ToolConfiguration006, studyImageRetrieveResult.AsyncWaitHandle);
                    form.ShowDialog();
                    studyImageRetrieveDelegate.EndInvoke(studyImageRetrieveResult);
                }
            }
            catch (Exception e)
            {
                // Logged rather than rethrown; callers that need images check for an empty list
                // instead.
                Logging.Default.Notify(String.Format("Unable to retrieve image data from {0}.", studyData.Datasource.SourceName), e.Message);
            }
        }

        // Executes the configured tool that matches the selected menu item
        public static void ExecuteTool(string menuName, StudyData studyData, SeriesData seriesData)
        {
            // Walks the stored configurations in order and acts on the first whose identifier ends
            // the menu name, then stops. Checks run in this order: required context, data source
            // match, series or image presence, permission, executable existence; any failure shows
            // a message and returns before anything launches. A name matching no tool does
            // nothing.
            System.Diagnostics.Process proc = new System.Diagnostics.Process();
            foreach (ToolConfiguration tool in _storedToolConfigurations)
            {
                String paramString = tool.ParameterFormat;
                if (menuName.EndsWith(tool.ToolIdentifier))
                {
                    // Any context flag requires study data from the same data source as the tool.
                    // The checks below search the lower-cased format for placeholder names without
                    // brackets, so the name appearing anywhere in the text counts.
                    if (tool.IsStudyRelated || tool.IsSeriesRelated || tool.IsImageRelated || tool.IsListFileRelated)
                    {
                        if (studyData != null)
                        {
                            // Check datasource is same for both tool and study data                        
                            if (!tool.SourceIdentifier.Equals(studyData.Datasource.SourceIdentifier))
                            {
                                ErrorBox.Show(string.Format(Strings.ToolConfiguration007, tool.SourceName, studyData.Datasource.SourceName), null, Strings.DataSources0013);
                                return;
                            }

                            if (paramString.ToLower().Contains(IntegrationParameters.RELATED_SERIES_UID.ToString().ToLower())
                                || paramString.ToLower().Contains(IntegrationParameters.SERIES_RELATED_ANONYMOUS_URL_WITH_KEY.ToString().ToLower()))
                            {
                                if (seriesData == null)
                                {
                                    ErrorBox.Show(Strings.ToolConfiguration003, null, Strings.DataSources0013);
                                    return;
                                }
                            }
                            // Image placeholders need seriesData with at least one image, since
                            // the replacement reads Images[0].
                            if ((paramString.ToLower().Contains(IntegrationParameters.RELATED_IMAGE_SOP_UID.ToString().ToLower())
                                || paramString.ToLower().Contains(IntegrationParameters.RELATED_IMAGE_FILE_PATH.ToString().ToLower())
                                || paramString.ToLower().Contains(IntegrationParameters.CURRENT_IMAGE_NUMBER.ToString().ToLower())) && ((seriesData == null) || (seriesData != null && seriesData.Images.Length == 0)))
                            {
                                ErrorBox.Show(Strings.ToolConfiguration004, null, Strings.DataSources0013);
                                return;
                            }
                        }
                        else
                        {
                            ErrorBox.Show(Strings.ToolConfiguration008, null, Strings.DataSources0013);
                            return;
                        }
                    }

                    //Check if user has permission to run the tool
                    string toolPermissionType = string.Format("{0}{1}", ((PermissionType)tool.PermissionType).ToString(), "Tools");
                    // The tool's PermissionType name plus the suffix Tools is matched against two
                    // permission names; Authorize is called only when the tool's source is the
                    // study's source, and any exception it throws is shown and stops the launch.
                    // Other permission types launch without a check.
                    if (toolPermissionType.Equals(NovaPacsPermission.AccessForwardingTools.ToString()))
                    {
                        try
                        {
                            // check if datasorce is same for both tool and study data
                            if (tool.SourceIdentifier.Equals(studyData.Datasource.SourceIdentifier))
                            {
                                studyData.Datasource.UserPermissions.Authorize(NovaPacsPermission.AccessForwardingTools);
                            }
                        }
                        catch (Exception e1)
                        {
                            System.Windows.Forms.MessageBox.Show(e1.Message, Strings.DataSources0013);
                            return;
                        }
                    }
                    else if (toolPermissionType.Equals(NovaPacsPermission.AccessAdvancedViewerFeatures.ToString()))
                    {
                        try
                        {
                            // check if datasorce is same for both tool and study data
                            if (tool.SourceIdentifier.Equals(studyData.Datasource.SourceIdentifier))
                            {
                                studyData.Datasource.UserPermissions.Authorize(NovaPacsPermission.AccessAdvancedViewerFeatures);
                            }
                        }
                        catch (Exception e1)
                        {
                            System.Windows.Forms.MessageBox.Show(e1.Message, Strings.DataSources0013);
                            return;
                        }
                    }

                    // For any ToolType other than the zero value, the location, after expanding
                    // environment variables, must name an existing file; this includes URL tools.
                    if (tool.ToolType != 0 && !System.IO.File.Exists(Environment.ExpandEnvironmentVariables(tool.Location)))
                    {
                        System.Windows.Forms.MessageBox.Show(Strings.ToolConfiguration009, Strings.DataSources0013, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return;
                    }

                    try
                    {
                        // Expansion may retrieve or copy images, create folders, write the list
                        // file or prompt for a password before anything is launched.
                        paramString = ReplaceIntegrationParameters(tool.ParameterFormat, studyData, seriesData);
                    }
                    catch (Exception e)
                    {
                        ErrorBox.Show(e.Message, null, Strings.DataSources0013);
                        return;
                    }

                    //Write data to file
                    if (tool.WriteToFile)
                    {
                        // The file content is expanded with the same rules, so its placeholders
                        // may repeat retrieval or prompts; this call sits outside the try below,
                        // so its exceptions are not caught here.
                        string fileContext = ReplaceIntegrationParameters(tool.FileContextFormat, studyData, seriesData);
                        try
                        {
                            // GetDirectoryName gives the parent folder, created on demand before
                            // the file is overwritten with the expanded content.
                            string dir = System.IO.Path.GetDirectoryName(tool.FilePath);

                            if (!System.IO.Directory.Exists(dir))
                            {
                                System.IO.Directory.CreateDirectory(dir);
                            }

                            System.IO.File.WriteAllText(tool.FilePath, fileContext);
                        }
                        catch (Exception e)
                        {
                            ErrorBox.Show(e.Message, null, Strings.ToolConfiguration002);
                            return;
                        }
                    }

                    switch ((ToolType)tool.ToolType)
                    {
                        // The expanded parameters become the command line of the executable.
                        case ToolType.EXE:
                            proc.StartInfo.FileName = Environment.ExpandEnvironmentVariables(tool.Location);
                            proc.StartInfo.Arguments = (paramString);
                            proc.Start();
                            break;
                        // The base URL comes from the tool's address mappings, by preference: a
                        // key that is a case-insensitive prefix of the primary archive's IP
                        // address when that archive is the tool's source, then the default key
                        // from Strings.ToolConfiguration005, then whichever key the dictionary
                        // enumerates first. With no mappings nothing is launched.
                        case ToolType.URL:
                            string url = string.Empty;
                            Dictionary<string, string> appMappings = ToolConfiguration.AddToMappingList(tool.AppMappings);
                            if (appMappings != null && appMappings.Count > 0)
                            {
                                foreach (DataSource source in App.Instance.DataSources.EnabledSources)
                                {
                                    if (source == App.Instance.DataSources.PrimaryArchive)
                                    {
                                        foreach (String address in appMappings.Keys)
                                        {
                                            // Short-circuit evaluation means TryGetValue assigns
                                            // url only when both the address and source tests
                                            // pass, so a non-matching key leaves url empty.
                                            if (((DatasetArchive)source).IPAddress.ToLower().StartsWith(address.ToLower())
                                                && source.SourceIdentifier == tool.SourceIdentifier
                                                && appMappings.TryGetValue(address, out url))
                                                break;
                                        }
                                        // Stops after the primary archive is reached, whether or
                                        // not a key matched.
                                        break;
                                    }
                                }

                                if (string.IsNullOrEmpty(url) && appMappings.ContainsKey(Strings.ToolConfiguration005))
                                {
                                    appMappings.TryGetValue(Strings.ToolConfiguration005, out url);
                                }
                                if (string.IsNullOrEmpty(url))
                                {
                                    foreach (String key in appMappings.Keys)
                                    {
                                        if (appMappings.TryGetValue(key, out url))
                                            break;
                                    }
                                }
                            }

                            // A question mark is inserted unless the parameters already start with
                            // one; example: base plus id=5 gives base?id=5. Launch failures are
                            // shown rather than thrown.
                            if (!string.IsNullOrEmpty(url))
                            {
                                String sep = "";
                                if (!paramString.StartsWith("?"))
                                {
                                    sep = "?";
                                }

                                try
                                {
                                    proc.StartInfo.FileName = url + sep + paramString;
                                    proc.Start();
                                }
                                catch
                                {
                                    System.Windows.Forms.MessageBox.Show(Strings.ToolConfiguration009, Strings.DataSources0013, MessageBoxButtons.OK, MessageBoxIcon.Error);
                                }
                            }
                            break;
                    }
                    // Only the first matching tool runs.
                    break;
                }
            }
        }

        /// <summary>
        /// Prepares the folder used by the current-image-series UID placeholder: the Images folder
        /// is emptied of its top-level files and each selected file is re-saved there under its own
        /// file name, so two sources with the same name leave one copy. Any failure shows a message
        /// and stops copying, yet the caller still inserts the folder path.
        /// </summary>
        private static void CopyFilesToImagesFolder()
        {
            try
            {
                _imagesFolder = System.IO.Path.Combine(Settings.LocalUserFolder, "Integration","Images");
                if (!System.IO.Directory.Exists(_imagesFolder))
                {
                    System.IO.Directory.CreateDirectory(_imagesFolder);
                }
                //CLEANUP Images folder
                foreach (string file in System.IO.Directory.GetFiles(_imagesFolder))
                {
                    System.IO.File.Delete(file);
                }
                //Copy selected image(s) into the Images folder
                foreach (string selectedFile in _selectedImagesList)
                {
                    using (DicomFile df = DicomFile.FromFile(selectedFile))
                    {
                        string sourceFileName = System.IO.Path.GetFileName(df.Name);
                        string destFileName = System.IO.Path.Combine(_imagesFolder, sourceFileName);
                        df.SaveAs(destFileName);
                    }
                }
            }
            catch (Exception)
            {
                System.Windows.Forms.MessageBox.Show(Strings.ToolConfiguration013, Strings.DataSources0013, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Runs on a pool thread: sorts the selected files into plain paths and multi-frame groups,
        /// then adds one reassembled file per group to the integration paths. Grouping must come
        /// first, since it clears both shared collections.
        /// </summary>
        private static void PrepareImageFilesForIntegration(StudyData studyData, SeriesData seriesData)
        {
            GatherMultiFrameFilesByUID();
            SortMultiFrameImagesForReassembly(studyData, seriesData);
        }

        /// <summary>
        /// Files carrying an original frame count are grouped by their original SOP instance UID;
        /// others go straight to the integration list. Example: parts p1, p2, p3 sharing one
        /// original UID plus a plain file q give one group of three and a list holding q.
        /// </summary>
        private static void GatherMultiFrameFilesByUID()
        {
            _multiFrameDicomFiles.Clear();
            _imagePathsForIntegration.Clear();
            foreach (string selectedFile in _selectedImagesList)
            {
                using (DicomFile df = DicomFile.FromFile(selectedFile))
                {
                    NRMultiFrameModuleIOD imageMultiFrameFields = new NRMultiFrameModuleIOD(df.DataSet);
                    NRSOPCommonModuleIOD sopCommonFields = new NRSOPCommonModuleIOD(df.DataSet);

                    if (imageMultiFrameFields.HasMeltavexOriginalNumberOfFrames)
                    {
                        Uid imageSOPInstanceUID = sopCommonFields.MeltavexOriginalSOPInstanceUID;

                        if (_multiFrameDicomFiles.ContainsKey(imageSOPInstanceUID.AsString))
                            _multiFrameDicomFiles[imageSOPInstanceUID.AsString].Add(selectedFile);
                        else
                        {
                            _multiFrameDicomFiles[imageSOPInstanceUID.AsString] = new List<string>();
                            _multiFrameDicomFiles[imageSOPInstanceUID.AsString].Add(selectedFile);
                        }
                    }
                    else
                    {
                        _imagePathsForIntegration.Add(selectedFile);
                    }
                }
            }
        }

        /// <summary>
        /// For each group, the part with instance number 1 becomes the base and the rest keep their
        /// list order; if several parts have instance number 1, the last one wins. Each group is
        /// reassembled and stored before the next, adding one path per group.
        /// </summary>
        private static void SortMultiFrameImagesForReassembly(StudyData studyData, SeriesData seriesData)
        {
            string baseSOP = string.Empty;
            List<string> baseSOPPaths = new List<string>();
            List<string> remainingSOPs = new List<string>();

            foreach (string key in _multiFrameDicomFiles.Keys)
            {
                baseSOP = string.Empty;
                baseSOPPaths = new List<string>();
                remainingSOPs = new List<string>();

                //SORT MULTIFRAME IMAGES: separate the base image (instance number 1) from the remaining images of each group
                if (_multiFrameDicomFiles.TryGetValue(key, out baseSOPPaths))
                {
                    foreach (string singlePath in baseSOPPaths)
                    {
                        using (DicomFile df = DicomFile.FromFile(singlePath))
                        {
                            {
                                SOPCommonModuleIOD sopCommonFields = new SOPCommonModuleIOD(df.DataSet);

                                if (sopCommonFields.InstanceNumber == 1)
                                {
                                    baseSOP = singlePath;
                                }
                                else
                                {
                                    remainingSOPs.Add(singlePath);
                                }
                            }
                        }
                    }
                }

                DicomFile assembledFile = ReAssembleMultiFrameImages(baseSOP, remainingSOPs);
                StoreAssembledImage(assembledFile);
            }
        }

        /// <summary>
        /// Appends the pixel data of each remaining part to the base's PixelData element in list
        /// order, so frame order follows the order parts were selected. Fields are restored only
        /// when the original frame count equals the remaining parts plus the base. Example: a count
        /// of 4 with three remaining parts restores them; with two parts the pixels are still
        /// appended but fields stay. The base file is not disposed here; it is returned to the
        /// caller.
        /// </summary>
        private static DicomFile ReAssembleMultiFrameImages(string baseFilePath, List<string> dicomFilePaths)
        {
            int totalFrames = 1;
            bool isAssemblyRequired = false;

            DicomFile baseDF = DicomFile.FromFile(baseFilePath);

            NRMultiFrameModuleIOD multiFrameFields = new NRMultiFrameModuleIOD(baseDF.DataSet);
            totalFrames = multiFrameFields.MeltavexOriginalNumberOfFrames;

            if (totalFrames == dicomFilePaths.Count + 1)
            {//All images of the original multiframe image are present, so its fields can be restored.
                isAssemblyRequired = true;
            }

            int currFrameIndex = 1;
            foreach (string dicomFilePath in dicomFilePaths)
            {
                currFrameIndex++;
                using (DicomFile df = DicomFile.FromFile(dicomFilePath))
                {
                    NRMultiFrameModuleIOD dfMultiFrameFields = new NRMultiFrameModuleIOD(df.DataSet);

                    // COMBINE
                    Element elementForOriginalFrames = dfMultiFrameFields.BaseElementList.Get(Tags.PixelData);
                    string currInstanceNum = (string)dfMultiFrameFields.BaseElementList.Get(Tags.InstanceNumber).GetValue(0);
                    MemoryStream cur = (MemoryStream)elementForOriginalFrames.GetValue(0);

                    // Only the first value of each part's PixelData element is taken.
                    SetPixelDataBuffer(baseDF, cur);
                }
            }

            if (isAssemblyRequired)
                RestoreMultiframeImageFields(baseDF);

            return baseDF;
        }

        /// <summary>
        /// Adds the buffer as one more value of the base's PixelData element; each call adds
        /// exactly one value.
        /// </summary>
        private static void SetPixelDataBuffer(DicomFile baseDF, MemoryStream buffer)
        {
            NRMultiFrameModuleIOD multiFrameFields = new NRMultiFrameModuleIOD(baseDF.DataSet);
            multiFrameFields.BaseElementList.Get(Tags.PixelData).Add(buffer);
        }

        /// <summary>
        /// Saves the reassembled file into a Temp folder beside the base file, named MFR plus a new
        /// GUID, an underscore and the base file name, so repeated runs do not collide, and adds
        /// that path to the integration list.
        /// </summary>
        private static void StoreAssembledImage(DicomFile assembledFile)
        {
            System.Guid tempId = Guid.NewGuid();
            string tempFilePath = assembledFile.Name;
            string tempIdentifier = String.Format("MFR{0}", tempId.ToString());
            string tempFileName = System.IO.Path.GetFileName(tempFilePath);
            string fileName = String.Format("{0}_{1}", tempIdentifier, tempFileName);

            string tempFolder = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(tempFilePath), "Temp");
            if (!System.IO.Directory.Exists(tempFolder))
            {
                System.IO.Directory.CreateDirectory(tempFolder);
            }

            string destFileName = System.IO.Path.Combine(tempFolder, fileName);
            assembledFile.SaveAs(destFileName);
            _imagePathsForIntegration.Add(destFileName);
        }

        /// <summary>
        /// Turns the reassembled base back into one multi-frame instance: sets NumberOfFrames,
        /// restores instance number and series UID from private tags, restores the SOP instance UID
        /// or uses a generated one when the stored value is empty, then removes the private tags.
        /// </summary>
        private static void RestoreMultiframeImageFields(DicomFile baseDF)
        {
            int originalNumberOfFrames = 1;
            string SeriesInstanceUID = "";
            string SOPInstanceUID = "";
            ushort InstanceNumber = 1;

            NRMultiFrameModuleIOD multiFrameFields = new NRMultiFrameModuleIOD(baseDF.DataSet);
            originalNumberOfFrames = multiFrameFields.MeltavexOriginalNumberOfFrames;
            if (originalNumberOfFrames <= 1)
                return; //Image re-assembly NOT required.

            //Restore "Number Of Frames" with actual value.
            multiFrameFields.BaseElementList.Add(new Element(Tags.NumberOfFrames, VR.IS, originalNumberOfFrames.ToString()));

            //Restore "Instance Number" with original value.
            InstanceNumber = (ushort)multiFrameFields.BaseElementList.Get((Tags)PrivateDictionary.Tags.NR_ORIGINAL_IMAGE_NUMBER).GetValue(0);
            multiFrameFields.BaseElementList.Get(Tags.InstanceNumber).SetValue(0, InstanceNumber.ToString());

            //Restore "Series Instance UID" with original value.
            SeriesInstanceUID = (string)multiFrameFields.BaseElementList.Get((Tags)PrivateDictionary.Tags.NR_ORIGINAL_SERIES_UID).GetValue(0);
            multiFrameFields.BaseElementList.Get(Tags.SeriesInstanceUid).SetValue(0, SeriesInstanceUID);

            //Restore or Assign new "SOP Instance UID"
            SOPInstanceUID = (string)multiFrameFields.BaseElementList.Get((Tags)PrivateDictionary.Tags.NR_ORIGINAL_SOP_INSTANCE_UID).GetValue(0);
            Element sopInstanceUIDElement = multiFrameFields.BaseElementList.Get(Tags.SopInstanceUid);
            // A UID is generated on every call even when the stored one is used, which advances
            // the shared Random.
            Uid newUID = GenerateUID(114051);
            sopInstanceUIDElement.SetValue(0, SOPInstanceUID.Length > 0 ? SOPInstanceUID : newUID.ToString());

            //Remove other tags specific for re-assembly (the private dictionary holds no slice,
            //phase, coil-channel or pixel-data-type/length tags, so only the frame count is removed).
            baseDF.DataSet.Remove((Tags)PrivateDictionary.Tags.NR_ORIGINAL_NUMBER_OF_FRAMES);
            //Remove original Multiframe fields
            baseDF.DataSet.Remove((Tags)PrivateDictionary.Tags.NR_ORIGINAL_IMAGE_NUMBER);
            baseDF.DataSet.Remove((Tags)PrivateDictionary.Tags.NR_ORIGINAL_STUDY_UID);
            baseDF.DataSet.Remove((Tags)PrivateDictionary.Tags.NR_ORIGINAL_SERIES_UID);
            baseDF.DataSet.Remove((Tags)PrivateDictionary.Tags.NR_ORIGINAL_SOP_INSTANCE_UID);
        }

        /// <summary>
        /// The random subroot lies from 1 to 999998, since Random.Next excludes its upper bound.
        /// </summary>
        public static Uid GenerateUID(ulong root)
        {
            return GenerateUID(root, (ulong)rand.Next(1, 999999));
        }

        // Routine used to generate UIDs, needs to be passed a root UID that will be used as the top level
        // but not an actual UID itself, and a subroot in an attempt to create UIDs that are somewhat
        // descriptive.  The term subroot is a bit of a misnomer, it can be anything that is convenient
        // to further make the UID descriptive.
        public static Uid GenerateUID(ulong root, ulong subroot)
        {
            // Machine part: the absolute hash of the machine name, as text.
            var machine = Decimal.ToInt32(Math.Abs(Environment.MachineName.GetHashCode())).ToString(CharacterSet.DefaultCultureInfo);
            var dateTime = DateTime.Now;
            // The generator is advanced twice and the second value becomes seed; ticks divided by
            // it give the extra part. Example: 700 ticks and a seed of 7 give extra 100. The UID
            // is the fixed prefix followed by root, subroot, machine, extra and seed, separated by
            // dots.
            seed = rand.Next(1, Int32.MaxValue);
            seed = rand.Next(1, Int32.MaxValue);
            long extra = (dateTime.Ticks) / seed;
            StringBuilder sb = new StringBuilder("1.2.840.10008.");
            sb.AppendFormat("{0}.{1}.{2}.{3}.{4}", root.ToString(), subroot.ToString(), machine, extra.ToString(), seed.ToString());
            return new Uid(sb.ToString());
        }

    }
}
