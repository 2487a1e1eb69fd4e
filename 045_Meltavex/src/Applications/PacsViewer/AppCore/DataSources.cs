/*
 * Keeps the viewer's list of data sources, including a built-in offline entry, and tracks which
 * source is the primary archive and which one acts as the local image cache. Load picks a primary
 * from a migrated file, a saved connection, command-line host and port, a preferred connect point
 * or user dialogs. OnDataSourcePreferencesLoaded then rebuilds the list from saved preferences and
 * from the storage the primary reports. Sources sharing a SourceIdentifier count as duplicates:
 * one is chosen and the others are disabled. Changes reach the study browser through mediator
 * messages and reach subscribers through Changing/Changed events, and settings are written to XML
 * and preference files.
 */
using Meltavex.Pacs.StudyBrowserView.Messages.MessageDataTypes.StatusBar;
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Remoting;
using System.Windows.Forms;
using System.Xml.Serialization;
using Meltavex.Applications.PacsViewer.Configuration;
using Meltavex.Applications.PacsViewer.Interfaces;
using Meltavex.PACS.Data;
using Meltavex.Pacs.PacsViewer;
using Meltavex.Pacs.StudyBrowserView.Messages.Mediators;
using Meltavex.Libraries.WindowsControls;
using Meltavex.Security;
using Meltavex.Instrumentation;
using DataSource = Meltavex.PACS.Data.DataSource;
using DataSourceType = Meltavex.PACS.Data.DataSource.SourceType;
using ErrorBox = Meltavex.Libraries.WindowsControls.ErrorBox;
using Multiselect = Meltavex.Pacs.StudyBrowserView.ViewModels.Filters.FilterControls.FilterSubElements.FilterGroupMultiSelectViewModel;
using WorklistFilterOptions = Meltavex.Pacs.StudyBrowserView.Models.Filters.FilterElements.FilterGroupOption;
using System.Linq;
using Meltavex.Libraries;
using Meltavex.Common.Remoting;
using Meltavex.Common.Configuration;
using Meltavex.PACS.Services;
using Meltavex.Storage;
using Strings = Meltavex.Applications.PacsViewer.Strings;

namespace Meltavex.Applications.PacsViewer.AppCore {
    /// <summary>
    /// Contains a list of all known <see cref="DataSource">DataSources</see> and the <see cref="PrimaryArchive"/>
    /// </summary>    
    public class DataSources : IDisposable, ISavePreferences {
        #region Delegates

        /// <summary>
        /// Both cache delegates take the old source first; the CacheDataSource setter raises
        /// Changing before the swap and Changed after it.
        /// </summary>
        public delegate void CacheDataSourceChangedHandler(DataSource previousDataSource, DataSource newDataSource);

        public delegate void CacheDataSourceChangingHandler(DataSource currentDataSource, DataSource newDataSource);

        public delegate void DataSourcesChangedHandler();

        /// <summary>
        /// Raised by ConnectToDataSources with the list to connect; this class does no connecting
        /// itself, so subscribers do that work.
        /// </summary>
        public delegate void DataSourcesConnecting(List<DataSource> dataSources);

        public delegate void PermissionsChangedHandler();

        /// <summary>
        /// Used by PrimaryArchiveChanged, which fires only when the primary reference actually
        /// changes; the Changing counterpart fires on every assignment.
        /// </summary>
        public delegate void PrimaryArchiveChangedHandler(DataSource previousDataSource, DataSource newDataSource);

        public delegate void PrimaryArchiveChangingHandler(DataSource currentDataSource, DataSource newDataSource);
        #endregion

        #region Fields
        /// <summary>
        /// Master list, holding the offline entry added by the constructor plus every online
        /// source. Add and the preference loaders hook OnDataSourceStatusChanged on members, and
        /// Remove and the replacement paths unhook it, so a listed source's status change raises
        /// PermissionsChanged.
        /// </summary>
        List<DataSource> _dataSources = new List<DataSource>();

        /// <summary>
        /// Backing field for CacheDataSource; the setter stores only null or an authenticated
        /// source.
        /// </summary>
        DataSource _cacheDataSource;

        /// <summary>
        /// Connection settings read from and written to the PACSConnections file: the primary
        /// connection, the image cache and the assigned duplicates. Load replaces it only when a
        /// saved file is read; otherwise this empty instance is kept.
        /// </summary>
        PACSConnections _preferredSources = new PACSConnections();

        DataSource _primaryArchive;

        /// <summary>
        /// Set after a successful migration so that the next OnDataSourcePreferencesLoaded keeps
        /// the migrated online sources instead of removing them; that handler resets it to false,
        /// so it lasts one pass.
        /// </summary>
        bool _mergeDataSources;

        /// <summary>
        /// Reset at the start of Load and set there once a primary archive exists;
        /// SavePreferredDatasources writes the user file only when this is set or a primary has
        /// been assigned since.
        /// </summary>
        bool _primaryArchiveInitialized;

        /// <summary>
        /// Snapshot of the status-bar data last compared in OnDataSourcesChanged; duplicate
        /// handling and the status-bar update run only when a new snapshot differs from it. It
        /// starts unset.
        /// </summary>
        DataSourcesStatus _lastDataSourcesStatus;

        #endregion Fields

        #region Events

        public event DataSourcesChangedHandler DataSourcesChanged;

        public event CacheDataSourceChangingHandler CacheDataSourceChanging;

        public event CacheDataSourceChangedHandler CacheDataSourceChanged;

        public event DataSourcesConnecting ConnectingDataSources;

        public event PermissionsChangedHandler PermissionsChanged;

        public event PrimaryArchiveChangingHandler PrimaryArchiveChanging;

        public event PrimaryArchiveChangedHandler PrimaryArchiveChanged;

        #endregion Events

        #region Methods

        #region Construction
        /// <summary>
        /// Default ctor.
        /// </summary>
        public DataSources() {
            // Replaces the list built by the field initializer; right after this the offline entry
            // is its only element.
            _dataSources = new List<DataSource>();
            // Set only by Load in CD mode.
            PatientCDDataSource = null;

            // Added straight to the list rather than through Add, so no StatusChanged handler is
            // attached and no change notification is raised during construction.
            AddOfflineDataSource();
            ViewerConfiguration.Instance.Initialize();
            // OnDataSourcePreferencesLoaded rebuilds the list each time the data source
            // preferences are loaded; the subscription lasts for the object's lifetime.
            Pacs.PacsViewer.App.Instance.Preferences.DataSourcePreferencesLoadedEvent += OnDataSourcePreferencesLoaded;
            
            // Save the data source preferences along with the other preferences
            Pacs.PacsViewer.App.Instance.Preferences.RegisterForSaving(this);

            //Enables a disabled datasource based on the name sent in the message
            StudyBrowserOutgoingMediator.Instance.Register(StudyBrowserOutgoingMessages.EnableDsForDuplicate, OnEnableDisabledDataSource);

            //Message handler needs to populate data sources list for filtering
            StudyBrowserIncomingMediator.Instance.Register(StudyBrowserIncomingMessages.SendStatusBarDataSources, PopulateDataSourcesFilter);
            // Like the registration above, the primary and cache status-bar messages also lead to
            // PopulateDataSourcesFilter. Since SendDataSourcesData posts SendStatusBarDataSources,
            // every status-bar update also rebuilds the data source filter from EnabledSources.
            StudyBrowserIncomingMediator.Instance.Register(StudyBrowserIncomingMessages.SendStatusBarPrimaryDataSource, PopulateDataSourcesFilter);
            StudyBrowserIncomingMediator.Instance.Register(StudyBrowserIncomingMessages.SendStatusBarCacheDataSource, PopulateDataSourcesFilter);
        }
        #endregion
        #region Tear-down
        /// <summary>
        /// Performs application-defined tasks associated with freeing, releasing, or
        /// resetting unmanaged resources.
        /// </summary>
        public virtual void Dispose() {
            // Unregistered before any source is disposed, so later preference saves no longer call
            // SavePreferences on this object.
            Pacs.PacsViewer.App.Instance.Preferences.UnregisterForSaving(this);

            // Each source, the offline one included, is announced in the main form's status bar
            // and then disposed; the list itself is not cleared.
            foreach (DataSource source in _dataSources) {
                // Tell the user we're shutting down data source $X
                Pacs.PacsViewer.App.Instance.MainForm.ShowStatus(String.Format(Strings.ShuttingDownDatasource, (source.Name ?? String.Empty)), true);

                source.Dispose();
            }

            // Pairs with ViewerConfiguration.Instance.Initialize in the constructor.
            ViewerConfiguration.Instance.DeInitialize();
        }

        /// <summary>
        /// Called through the preferences object it was registered with. Only server-provided
        /// online sources are exported, each as a DataSourceUserPreferences holding its
        /// compression, streaming and stored-credential settings, and the result goes into the
        /// application's preferences object.
        /// </summary>
        void ISavePreferences.SavePreferences(Options.Preferences preferences) {
            DataSource[] ds = Array.FindAll(OnlineSources,
                delegate(DataSource datasource) {
                    return datasource.IsServerDataSource;
                });

            Pacs.PacsViewer.App.Instance.Preferences.DataSource.ServerSourcePreferences = Array.ConvertAll(ds,
                delegate(DataSource source) {
                    return new DataSourceUserPreferences() {
                        SourceName = source.SourceName,
                        ClientRequested = source.ClientRequested,
                        RequestCompressionRatio = source.RequestCompressionRatio,
                        StoredUserName = source.StoredUserName,
                        RetrievalCompressionRatio = source.RetrievalCompressionRatio,
                        StreamImages = source.StreamImages,
                        UseStoredCredential = source.UseStoredCredential
                    };
                });
        }

        #endregion

        #region Properties

        public DataSource[] Sources {
            // Returns a new array on every call, so callers can loop over it while sources are
            // added or removed, as the CacheDataSource setter and UpdateDuplicateDatasources do.
            get { return _dataSources.ToArray(); }
        }
        
        [XmlIgnore]
        public DataSource[] OnlineSources {
            get {
                // Online means any type other than Offline, so server sources and disabled sources
                // are included.
                return _dataSources.FindAll(ds => ds.Type != DataSourceType.Offline).ToArray();
            }
        }

        [XmlIgnore]
        public DataSource[] EnabledSources {
            get {
                // Connecting sources count as enabled, so they already appear in the filter built
                // by PopulateDataSourcesFilter; Disabled and every other status are left out.
                return _dataSources.FindAll(ds => ds.Status == DataSourceStatus.OK || ds.Status == DataSourceStatus.AssignedDup || ds.Status == DataSourceStatus.Connecting).ToArray(); 
            }
        }

        [XmlIgnore]
        public DataSource[] OfflineSources {
            get {
                return _dataSources.FindAll(ds => ds.Type == DataSourceType.Offline).ToArray();
            }
        }

        [XmlIgnore]
        public DataSource[] MultiSourcePatientMatchingOnlineSources {
            // Filters the connected set further, so results are also OK, authenticated and not
            // named as the offline source.
            get {
                // Multi source patient matching is not supported for the offline data source
                return ConnectedDataSources.ToList().FindAll(ds => ds.Type != DataSourceType.Offline && ds.MultiSourcePatientMatchingEnabled).ToArray();
            }
        }

        /// <summary>
        /// Adds a data source 
        /// </summary>
        /// <param name="dataSource"></param>
        public void Add(DataSource dataSource) {
            // A source already in the list, as List.Contains judges it, is ignored, so the
            // StatusChanged handler is attached once and only a real addition triggers
            // OnDataSourcesChanged.
            if (_dataSources.Contains(dataSource) == false) {
                _dataSources.Add(dataSource);
                dataSource.StatusChanged += OnDataSourceStatusChanged;
                OnDataSourcesChanged();
            }
        }

        public void Remove(DataSource dataSource) {
            // Unlike Add, the handler detach and the change notification run even when the source
            // was not in the list.
            this._dataSources.Remove(dataSource);
            dataSource.StatusChanged -= OnDataSourceStatusChanged;
            OnDataSourcesChanged();
        }
        /// <summary>
        /// Returns the <see cref="DataSource"/> with the given name.  Will return <c>null</c> 
        /// if the name cannot be found.  Name searches are case insensitive.
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public DataSource FindByName(string name) {
            // Uses string.Compare with ignoreCase true; with duplicate names the first entry in
            // list order is returned.
            return _dataSources.Find(ds => string.Compare(ds.SourceName, name, true) == 0);
        }

        /// <summary>
        /// Returns the <see cref="DataSource"/> for the given <paramref name="address"/> and <paramref name="port"/>.  
        /// <para>
        /// Will return <c>null</c> if the address and port cannot be found.  Comparisons are case insensitive.
        /// </para>
        /// </summary>
        /// <param name="address"></param>
        /// <param name="port"></param>
        /// <returns></returns>
        public DataSource FindByAddressAndPort(string address, ushort port) {
            // The address is compared case-insensitively and the port exactly; the first match in
            // list order wins.
            return _dataSources.Find(ds => (string.Compare(ds.IPAddress, address, true) == 0 && ds.Port == port));
        }

        public DataSource PatientCDDataSource { get; set; }

        public bool MergeDataSources {
            get { return _mergeDataSources; }
            set { _mergeDataSources = value; }
        }

        /// <summary>
        /// Gets all the authenticated, enabled, and connected data sources
        /// </summary>
        public DataSource[] ConnectedDataSources {
            get {
                if (_dataSources != null) {
                    // The offline source is excluded here by its name, not by its type as in
                    // OnlineSources.
                    return _dataSources.FindAll(datasource => datasource.Status == DataSourceStatus.OK && datasource.Authenticated == true && datasource.SourceName != Strings.DefaultOfflineDSName).ToArray();
                }
                else {
                    return new DataSource[0];
                }
            }
        }

        public PermissionSet ConnectedDataSourcesUserPermissions {
            get {
                PermissionSet permissionSet = new PermissionSet();
                if (ConnectedDataSources != null) {
                    // Union of the user permissions of every connected source; an empty set when
                    // none is connected. PermissionsChanged announces changes, since it fires on
                    // every status change of a listed source.
                    Array.ForEach(ConnectedDataSources, datasource => permissionSet.Merge(datasource.UserPermissions));
                }
                return permissionSet;                
            }
        }

        public DataSource CacheDataSource {
            get { return _cacheDataSource; }
            set {
                DataSource newCacheDataSource = value;

                // Fires before any check, so listeners see the requested value even when it is
                // then rejected below.
                OnCacheDataSourceChanging(_cacheDataSource, newCacheDataSource);

                // Every source, the current cache included, loses its Cache flag first, so at most
                // one source is marked afterwards.
                foreach (DataSource source in Sources) {
                    source.Cache = false;
                }

                DataSource oldCacheDataSource = _cacheDataSource;
                // Only null or an authenticated source is accepted. When the new source is not
                // authenticated, the old cache stays and gets its flag back below, while the
                // Changed event still receives the requested source as its second argument.
                if (newCacheDataSource == null || (newCacheDataSource != null && newCacheDataSource.Authenticated == true)) {
                    _cacheDataSource = newCacheDataSource;
                }

                if (_cacheDataSource != null) {
                    _cacheDataSource.Cache = true;
                }

                OnCacheDataSourceChanged(oldCacheDataSource, newCacheDataSource);
            }
        }

        public DataSource PrimaryArchive {
            get { return this._primaryArchive; }
            set {
                DataSource newPrimaryArchive = value;

                // Fires on every assignment, even when the same source is set again.
                OnPrimaryArchiveChanging(this._primaryArchive, newPrimaryArchive);

                DataSource oldPrimaryArchive = this._primaryArchive;
                this._primaryArchive = newPrimaryArchive;

                // Reference comparison; setting the same source again skips the configuration
                // restart in OnPrimaryArchiveChanged and the Changed event.
                if (oldPrimaryArchive != newPrimaryArchive) {
                    OnPrimaryArchiveChanged(oldPrimaryArchive, newPrimaryArchive);
                }
            }
        }

        public bool IsPrimaryArchiveAvailable {
            // A primary that is set but not authenticated counts as unavailable.
            get { return this._primaryArchive != null && this._primaryArchive.Authenticated; }
        }

        public void OnDataSourcesChanged() {

            // Captures the name, user, icon and enabled flag of each non-offline source.
            DataSourcesStatus newDataSourcesStatus = ToDataSourcesStatus();
            // Duplicate handling and the status-bar update run only when this snapshot differs
            // from the last one; DataSourcesChanged subscribers are told in every case.
            if (!newDataSourcesStatus.AreEqual(_lastDataSourcesStatus)) {
                // Detect duplicates and address them appropriately
                Pacs.PacsViewer.App.Instance.DataSources.UpdateDuplicateDatasources();
                // SendDataSourcesData builds a fresh snapshot, so the status bar shows statuses
                // after duplicate resolution, while _lastDataSourcesStatus keeps the earlier
                // snapshot; a status change made by the resolution makes the next call differ
                // again.
                SendDataSourcesData();
                _lastDataSourcesStatus = newDataSourcesStatus;
            }

            if (DataSourcesChanged != null) {
                DataSourcesChanged();
            }            
        }

		public void SendDataSourcesData()
        {
            // Builds its own snapshot instead of taking one from the caller, so it also works when
            // called alone, as OnEnableDisabledDataSource does.
            DataSourcesStatus newDataSourcesStatus = ToDataSourcesStatus();

            // Update the status bar
            StudyBrowserIncomingMediator.Instance.NotifyColleagues(StudyBrowserIncomingMessages.SendStatusBarDataSources, newDataSourcesStatus, true);
        }

        private DataSourcesStatus ToDataSourcesStatus()
        {
            DataSourcesStatus dataSourcesStatus = new DataSourcesStatus();

            foreach (DataSource source in _dataSources)
            {
                // The offline source, identified by its name, never appears in the status bar.
                if (source.SourceName != Strings.DefaultOfflineDSName)
                {
                    // Enabled is false only for Disabled; every other status, Connecting included,
                    // counts as enabled.
                    dataSourcesStatus.Statuses.Add(new Pacs.StudyBrowserView.Models.StatusBar.DataSourceStatus()
                    {
                        DataSourceName = source.SourceName,
                        DataSourceUser = source.UserID,
                        DataSourceStatusIcon = source.GetStatusBarIcon(),
                        Enabled = (source.Status != DataSourceStatus.Disabled)
                    });
                }
            }

            return dataSourcesStatus;
        }

        /// <summary>
        /// Moves sources from the old per-user XML file into the list. The file is deleted only
        /// after it was read and processed; any failure is logged as severe and leaves the file in
        /// place.
        /// </summary>
        private void MigrateOldDatasourcesXmlFile() {
            string oldDsFilePath = SavedDataSources.OldUserFolderDatasourcesXmlPath;
            try {
                if (File.Exists(oldDsFilePath)) {
                    SavedDataSources oldSavedSources = null;
                    XmlSerializer serializer = new XmlSerializer(typeof(SavedDataSources));
                    using (FileStream fileStream = new FileStream(oldDsFilePath, FileMode.Open, FileAccess.Read)) {
                        oldSavedSources = serializer.Deserialize(fileStream) as SavedDataSources;
                    }

                    // Entries already present are skipped; those added here go straight into the
                    // list, so they get no StatusChanged handler and raise no notification.
                    foreach (DataSource dataSource in oldSavedSources.Sources) {
                        if (!_dataSources.Contains(dataSource)) {
                            _dataSources.Add(dataSource);
                        }
                    }

                    // The saved archive is matched by EqualValues because XmlSerializer creates it
                    // as an object separate from the deserialized source entries; the first
                    // matching list entry becomes the primary.
                    foreach (DataSource dataSource in _dataSources) {

                        if (oldSavedSources.Archive != null && oldSavedSources.Archive.EqualValues(dataSource)) {

                            PrimaryArchive = dataSource;
                            break;
                        }
                    }                    

                    // Tells the next OnDataSourcePreferencesLoaded to keep these migrated online
                    // sources.
                    _mergeDataSources = true;
                    File.Delete(oldDsFilePath);
                }
            }
            catch (Exception ex) {
                Meltavex.Instrumentation.Logging.Default.Error(string.Format("Could not migrate {0}", oldDsFilePath), ErrorSeverity.Severe, ex);
            }
        }

        /// <summary>
        /// Loads the file used to save the user preferences and to determine any saved <see cref="DataSource"/> objects.
        /// </summary>
        public void Load() {
            Form oForm = Pacs.PacsViewer.App.Instance.MainForm;
            _primaryArchiveInitialized = false;
            
            // In CD mode the only source added is for the patient CD: it reads the DicomFileSystem
            // cache directory when that exists, otherwise the DICOMDIR file under the base
            // directory. A failure is shown to the user and leaves only the offline source.
            if (Pacs.PacsViewer.App.Instance.IsCdMode) {
                DataSource patientCDDatasource = null;

                try {
                    if (Directory.Exists(DicomFileSystem.Instance.CacheDirectory)) {
                        patientCDDatasource = new DataSource(Strings.R_DataSources0007, DicomFileSystem.Instance.CacheDirectory, DicomFileSystem.Instance.BaseDirectory);
                    }
                    else {
                        patientCDDatasource = new DataSource(Path.Combine(DicomFileSystem.Instance.BaseDirectory, "DICOMDIR"));
                    }

                    Add(patientCDDatasource);
                    this.PatientCDDataSource = patientCDDatasource;
                }
                catch (Exception ex) {
                    Pacs.PacsViewer.App.Instance.ShowError(null, Strings.DataSources0001, (patientCDDatasource != null) ? new Meltavex.Instrumentation.Logging.Context(Strings.R_DataSources0010, patientCDDatasource.SourceName) : null, ex);
                }
            }
            else {
                try {
                    if (Pacs.PacsViewer.App.Instance.IsRunningAsClickOnce) {  // for the click once app do not want to restore datasources from last use. do auto connect instead
                        // AutoConnect derives the primary from the deployment host; the migration,
                        // saved-file, command-line, connect-point and dialog steps below do not
                        // run on this path.
                        AutoConnect();
                    }
                    else {
                        // Possibly migrate
                        MigrateOldDatasourcesXmlFile();

                        // Now load the new PACS client config file
                        PACSConnections tmpConns = GetSavedPreferredDatasources();

                        // A null result, meaning no file was found, keeps the PACSConnections
                        // already held in the field.
                        if (tmpConns != null) {
                            _preferredSources = tmpConns;
                        }
                        DataSource primDataSource;

                        // CreateDataSource reuses a same-named source only when its address and
                        // port match; otherwise it adds a new one under a suffixed name.
                        if (_preferredSources.PrimaryConnection != null) {
                            primDataSource = Pacs.PacsViewer.App.Instance.DataSources.CreateDataSource(_preferredSources.PrimaryConnection);
                            this.PrimaryArchive = primDataSource;
                        }
                        if (Pacs.PacsViewer.App.Instance.IsRunningAsClickOnce) {

                            if ((this.PrimaryArchive != null) && (this.PrimaryArchive.UserCanceledAuthentication)) {
                                return;
                            }
                        }

                        // Check if we've been launched w/ sufficient command line arguments to use the supplied (e.g. given by integrations via URL)
                        // data source instead of locally saved data sources
                        if (Pacs.PacsViewer.App.CommandLine.ContainsKey(IntegrationParameters.HostName.ToString()) &&
                            Pacs.PacsViewer.App.CommandLine.ContainsKey(IntegrationParameters.HostPort.ToString())) {
                            // The port is parsed with UInt16.Parse, so a non-numeric value or one
                            // above 65535 throws and ends this branch in the outer catch. The
                            // source is created and listed even when a primary already exists, but
                            // becomes primary only when none was set.
                            DataSource source = Pacs.PacsViewer.App.Instance.DataSources.CreateDataSource(Pacs.PacsViewer.App.CommandLine[IntegrationParameters.HostName.ToString()], 
                                UInt16.Parse(Pacs.PacsViewer.App.CommandLine[IntegrationParameters.HostPort.ToString()].ToString()));

                            if (this.PrimaryArchive == null) {
                                this.PrimaryArchive = source;
                            }
                        }
                        if (Pacs.PacsViewer.App.Instance.IsRunningAsClickOnce) {

                            if (this.PrimaryArchive != null && this.PrimaryArchive.UserCanceledAuthentication) {
                                return;
                            }
                        }

                        // If the primary archive is still not set, try to use the preferred connect point
                        ConnectPoint preferredConnectPoint;
                        // Reached with a null primary only when neither the saved connection nor
                        // the command line produced one.
                        if (PrimaryArchive == null && ConnectPointManager.ContainsConnectPoints() && ConnectPointManager.TryGetPreferredConnectPoint(out preferredConnectPoint)) {
                            var source = Pacs.PacsViewer.App.Instance.DataSources.CreateDataSource(preferredConnectPoint.Address, Convert.ToUInt16(preferredConnectPoint.Port));
                            this.PrimaryArchive = source;
                        }

                        if (Pacs.PacsViewer.App.Instance.IsRunningAsClickOnce) {

                            if ((this.PrimaryArchive != null) && (this.PrimaryArchive.UserCanceledAuthentication)) {
                                return;
                            }
                        }

                        // If there are any known data sources that are online, attempt to authenticate to them to get the primary archive
                        if ((this.PrimaryArchive == null) && (this.OnlineSources.Length > 0)) {
                            // Shown only when sources are known but none became primary; the next
                            // check reads PrimaryArchive again after the dialog closes.
                            var cp = new DataSourcesAuthenticationPicker();
                            cp.ShowDialog();
                        }

                        // Next, alert the user that we could not discover a primary data source to work with and ask if they'd like to manually specify one
                        if (this.PrimaryArchive == null) {
                            // Last step: on OK the form's source is added and made primary; an
                            // exception is reported with that source's name, or an empty name when
                            // the form returned none.
                            var ds = new DataSourcesAddForm();

                            if (DialogResult.OK == ds.ShowDialog(oForm)) {
                                try {
                                    Pacs.PacsViewer.App.Instance.DataSources.Add(ds.DataSource);
                                    this.PrimaryArchive = ds.DataSource;
                                }
                                catch (Exception ex) {
                                    string dsName = (ds.DataSource != null) ? ds.DataSource.SourceName : "";
                                        Pacs.PacsViewer.App.Instance.ShowError(null,
                                        Strings.R_DataSourcesForm0007, new Meltavex.Instrumentation.Logging.Context(Strings.R_DataSources0010, dsName), ex);
                                }
                            }
                        }
                    }

                    // Covers the AutoConnect path too; when no primary was found the flag stays
                    // false, so SavePreferredDatasources leaves the user file alone unless a
                    // primary is set later.
                    if (this.PrimaryArchive != null) {
                        _primaryArchiveInitialized = true;
                    }
                }
                catch (Exception ex) {
                    Pacs.PacsViewer.App.Instance.ShowError(null, Strings.R_DataSources0011, null, ex);
                }
            }

            // Runs on every path, even after a caught error, so duplicate handling and the status
            // bar reflect whatever was added.
            OnDataSourcesChanged();
        }

        private PACSConnections GetSavedPreferredDatasources() {

            PACSConnections tmpConns = null;
            string datasourceFile = PACSConnections.FullPath;

            // The shared file is used only when the per-user file is missing and no primary has
            // been chosen yet, so an existing user file always takes precedence.
            if (!File.Exists(datasourceFile) && (PrimaryArchive == null)) {
                datasourceFile = PACSConnections.SharedFullPath;
            }

            // Returns null when neither file exists; deserialization errors are not caught here
            // and reach the caller.
            if (File.Exists(datasourceFile)) {
                XmlSerializer serializer = new XmlSerializer(typeof(PACSConnections));

                using (FileStream fileStream = new FileStream(datasourceFile, FileMode.Open, FileAccess.Read)) {
                    tmpConns = serializer.Deserialize(fileStream) as PACSConnections;
                }
            }

            return tmpConns;
        }

        private void AddOfflineDataSource() {
            // The offline source is recognized elsewhere both by this type and by this name.
            DataSource offlineDataSrc = new DataSource();
            offlineDataSrc.Type = DataSourceType.Offline;
            offlineDataSrc.SourceName = Strings.DefaultOfflineDSName;
            _dataSources.Add(offlineDataSrc);
        }

        public DataSource CreateDataSource(PrimaryConnection primaryConnection) {
            string dataSourceName = primaryConnection.Name;
            // With no name, the address is used, and when that address parses as an absolute URI
            // only its host part; a plain host name makes the Uri constructor throw
            // UriFormatException, which is ignored.
            if (dataSourceName == null || dataSourceName.Length == 0) {
                dataSourceName = primaryConnection.IPAddress;
                try {
                    Uri dataSourceNameAsUri = new Uri(primaryConnection.IPAddress);
                    dataSourceName = dataSourceNameAsUri.Host; // Hostname of uri            
                } catch (UriFormatException) { }
            }

            DataSource primaryDs = FindByName(dataSourceName);
            // Create the data source if it does not exist, or it exists with a different IPAddress or Port than we're trying to use for the primary
            if ((primaryDs == null ) || (primaryDs.IPAddress != primaryConnection.IPAddress || primaryDs.Port != primaryConnection.Port)) {
                int counter = 1;
                string baseDsName = dataSourceName;
                // Appends 1, 2 and so on: with "Main" and "Main1" taken the new source becomes
                // "Main2". The loop stops after suffix 10, and that last candidate is used whether
                // or not it is free.
                while (FindByName(dataSourceName) != null && counter < 11) {
                    dataSourceName = baseDsName + counter++;
                }

                primaryDs = new DataSource();
                primaryDs.SourceName = dataSourceName;
                primaryDs.IPAddress = primaryConnection.IPAddress;
                primaryDs.Port = primaryConnection.Port;
                // Sources built from a saved primary connection get a fixed type, an empty AE
                // title, no streaming, no requested compression ratio and a retrieval compression
                // ratio of 4.
                primaryDs.Type = DataSourceType.NovaPacs;
                primaryDs.AETitle = "";
                primaryDs.StreamImages = false;
                primaryDs.ClientRequested = false;

                if (Pacs.PacsViewer.App.Instance.IsRunningAsClickOnce) {
                    primaryDs.ClientRequested = true; // ALways request images with compression for ClickOnce
                }

                primaryDs.RequestCompressionRatio = false;
                primaryDs.RetrievalCompressionRatio = 4;
                // The stored user name is copied only when the saved connection has stored
                // credentials enabled.
                primaryDs.UseStoredCredential = primaryConnection.UseStoredCredential;
                if (primaryConnection.UseStoredCredential) {
                    primaryDs.StoredUserName = primaryConnection.StoredUserName;
                }
                // Add raises OnDataSourcesChanged, so duplicate detection runs before the caller
                // assigns this source as primary.
                Add(primaryDs);
            }

            return primaryDs;
        }

        public DataSource CreateDataSource(string name, string address, ushort port) {
            // Looks up by address and port only, so an existing source is returned unchanged even
            // when its name differs from the requested one.
            DataSource dataSource = FindByAddressAndPort(address, port);

            // If the datasource doesn't already exist, create and add it, assigning it a unique name if that's required
            if (dataSource == null) {
                int counter = 1;
                string currentName = name;
                // Unlike the other overload this loop has no upper bound: with "Main" taken the
                // candidates are "Main1", "Main2" and so on until a free name is found.
                while (FindByName(currentName) != null) {
                    currentName = name + counter++;
                }

                dataSource = new DataSource();
                dataSource.SourceName = currentName;
                dataSource.IPAddress = address;
                dataSource.Port = port;
                // A name containing "milenex" in any case makes a Distribution source.
                // Compression is forced for ClickOnce only on Network sources.
                dataSource.Type = name.IndexOf("milenex", StringComparison.InvariantCultureIgnoreCase) != -1
                    ? DataSource.SourceType.Distribution
                    : DataSourceType.NovaPacs;
                dataSource.AETitle = "";
                dataSource.StreamImages = false;
                dataSource.ClientRequested = false;
                if (Pacs.PacsViewer.App.Instance.IsRunningAsClickOnce && dataSource.Type == DataSourceType.NovaPacs) {
                    dataSource.ClientRequested = true; // ALways request the images with compression
                }
                dataSource.RequestCompressionRatio = false;
                dataSource.RetrievalCompressionRatio = 4;
                Add(dataSource);
            }

            return dataSource;
        }

        public DataSource CreateDataSource(string address, ushort port) {
            // The name passed on is the host part when address is an absolute URI, else the
            // address itself.
            string dataSourceName = address;
            try {
                Uri dataSourceNameAsUri = new Uri(address);
                dataSourceName = dataSourceNameAsUri.Host; // Hostname of uri            
            } catch (UriFormatException) {
                // Not a valid URI so just use the address as the name                
            }

            return CreateDataSource(dataSourceName, address, port);
        }

        private void AutoConnect() {
            // Without detectable host information nothing is set up, and Load ends with no
            // primary.
            DataSource clickOnceDs = CreateClickOnceDatasource();

            if (clickOnceDs == null) {
                return;
            }

            var hostedDataSources = GetSavedPreferredDatasources();
            // Saved credential settings are applied only when the saved primary connection has the
            // same host, compared case-insensitively, and the same port as the deployment host.
            if (hostedDataSources != null && hostedDataSources.PrimaryConnection != null && String.Equals(clickOnceDs.IPAddress, hostedDataSources.PrimaryConnection.IPAddress, StringComparison.InvariantCultureIgnoreCase) &&
                clickOnceDs.Port == hostedDataSources.PrimaryConnection.Port) {
                clickOnceDs.StoredUserName = hostedDataSources.PrimaryConnection.StoredUserName;
                clickOnceDs.UseStoredCredential = hostedDataSources.PrimaryConnection.UseStoredCredential;
            } 
                
            if (!clickOnceDs.Authenticated) {
                // Authentication happens here, before the source can become primary.
                clickOnceDs.Authenticate();
            }

            // Only a source of the type CreateDataSource gives names without the marker substring
            // becomes primary, and only when no primary is set yet.
            if (this.PrimaryArchive == null && clickOnceDs.Type == DataSourceType.NovaPacs)
                this.PrimaryArchive = clickOnceDs;

            if (hostedDataSources != null) {
                // The saved assigned duplicates and image cache are carried into _preferredSources
                // for UpdateDuplicateDatasources and OnDataSourcePreferencesLoaded; the primary
                // connection itself is not taken from the file.
                _preferredSources.AssignedDuplicates = hostedDataSources.AssignedDuplicates;
                _preferredSources.ImageCache = hostedDataSources.ImageCache;
            }
        }

        private DataSource CreateClickOnceDatasource() {
            string primaryName;
            string primaryAddress;
            ushort primaryPort;

            // Deployment.DetectHostInfo supplies host name, address and port; a false result means
            // no source is created.
            if (!Deployment.DetectHostInfo(out primaryName, out primaryAddress, out primaryPort))
                return null;

            var clickOnceDs = CreateDataSource(primaryName, primaryAddress, primaryPort);

            if (FindByName(clickOnceDs.SourceName) == null)
                Add(clickOnceDs);

            return clickOnceDs;
        }

        /// <summary>
        /// Splits online sources into two preference entries: sources not provided by the server
        /// are stored whole in DataSources, and server sources only as DataSourceUserPreferences
        /// with their per-user settings.
        /// </summary>
        public void UpdateDataSourcePreferences() {
            DataSource[] neds;

            neds = Array.FindAll(OnlineSources,
                   delegate(DataSource datasource) {
                       return datasource.IsServerDataSource == false;
                   });

            // Array.FindAll already returns a new array; this copies it once more into the array
            // handed to the preferences.
            DataSource[] copyOfOnlineSources = new DataSource[neds.Length];
            neds.CopyTo(copyOfOnlineSources, 0);
            Pacs.PacsViewer.App.Instance.Preferences.DataSource.DataSources = copyOfOnlineSources;


            DataSource[] ds = Array.FindAll(OnlineSources,
                delegate(DataSource datasource) {
                    return datasource.IsServerDataSource == true;
                });

            Pacs.PacsViewer.App.Instance.Preferences.DataSource.ServerSourcePreferences =
                    Array.ConvertAll(ds,
                        delegate(DataSource source) {
                            return new DataSourceUserPreferences() {
                                SourceName = source.SourceName,
                                ClientRequested = source.ClientRequested,
                                RequestCompressionRatio = source.RequestCompressionRatio,
                                StoredUserName = source.StoredUserName,
                                RetrievalCompressionRatio = source.RetrievalCompressionRatio,
                                StreamImages = source.StreamImages,
                                UseStoredCredential = source.UseStoredCredential
                            };
                        });
        }

        public void Save() {
            if (_dataSources != null) {
                SavedDataSources savDs = new SavedDataSources();

                // Only locally defined sources flagged ShouldSaveToPreferences are saved whole;
                // the offline source is not online, so it is never included.
                savDs.Sources = Array.FindAll(OnlineSources,
                    delegate(DataSource datasource) {
                        return datasource.IsServerDataSource == false && datasource.ShouldSaveToPreferences == true;
                    });
                
                savDs.Archive = this.PrimaryArchive;
                savDs.SelectedDSIndex = -1;

                DataSource[] ds = Array.FindAll(OnlineSources,
                    delegate(DataSource datasource) {
                        return datasource.IsServerDataSource == true && datasource.ShouldSaveToPreferences == true;
                    });

                savDs.ServerSourcePreferences = 
                        Array.ConvertAll(ds,
                            delegate(DataSource source) {
                                return new DataSourceUserPreferences() {
                                    SourceName = source.SourceName,
                                    ClientRequested = source.ClientRequested,
                                    RequestCompressionRatio = source.RequestCompressionRatio,
                                    StoredUserName = source.StoredUserName,
                                    RetrievalCompressionRatio = source.RetrievalCompressionRatio,
                                    StreamImages = source.StreamImages,
                                    UseStoredCredential = source.UseStoredCredential
                                };
                            });
            
                try {
                    // FileMode.Create truncates an existing file, so each save replaces the whole
                    // sync file.
                    using (Stream stream = new FileStream(SavedDataSources.ClientSyncDatasourcesXmlPath, System.IO.FileMode.Create)) {
                        XmlSerializer serializer = new XmlSerializer(savDs.GetType());
                        serializer.Serialize(stream, savDs);
                    }                    
                } catch {
                }
            }
        }
        /// <summary>
        /// Rebuilds the assigned list from scratch, so sources no longer flagged drop out; each
        /// entry pairs SourceIdentifier with IPAddress, the same pair UpdateDuplicateDatasources
        /// matches on.
        /// </summary>
        public void StoreAssignedDuplicateDatasources() {
            // Remove any previous listings
            _preferredSources.AssignedDuplicates.Clear();
            // Add all online non-service assigned datasources
            foreach (DataSource ds in OnlineSources) {
                if (ds.IsAssignedDuplicate && !ds.IsServerDataSource) {
                    AssignedDuplicateDatasource duplicate = new AssignedDuplicateDatasource();
                    duplicate.Id = ds.SourceIdentifier;
                    duplicate.Address = ds.IPAddress;
                    _preferredSources.AssignedDuplicates.Add(duplicate);
                }
            }
        }

        private void StoreImageCache() {
            // A null cache clears the saved entry, so the next preferences load restores no cache.
            if (CacheDataSource != null) {
                var imageCache = new DatasetArchive();
                imageCache.Name = this.CacheDataSource.SourceName;
                imageCache.IPAddress = this.CacheDataSource.IPAddress;
                imageCache.Port = this.CacheDataSource.Port;

                _preferredSources.ImageCache = imageCache;
            } 
            else {
                _preferredSources.ImageCache = null;
            }
        }

        private void StorePrimaryConnection() {
            // With no primary the previous PrimaryConnection is left as it was, unlike
            // StoreImageCache, which clears its entry.
            if (PrimaryArchive != null) {
                var cn = new PrimaryConnection();
                cn.Name = this.PrimaryArchive.SourceName;
                cn.IPAddress = this.PrimaryArchive.IPAddress;
                cn.Port = this.PrimaryArchive.Port;
                cn.StoredUserName = this.PrimaryArchive.StoredUserName;
                cn.UseStoredCredential = this.PrimaryArchive.UseStoredCredential;

                _preferredSources.PrimaryConnection = cn;
            }
        }

        /// <summary>
        /// Saves the preferred data sources: the primary connection, the image cache and the assigned duplicates.
        /// A copy without the stored credentials is also written to the shared path.
        /// </summary>
        public void SavePreferredDatasources() {
            // Both calls refresh _preferredSources from the current state before anything is
            // written.
            StoreImageCache();
            StorePrimaryConnection();

            try {
                // A failure writing the user file is shown in an error box and does not stop the
                // shared copy below.
                if (_primaryArchiveInitialized != false || this.PrimaryArchive != null)
                    PACSConnections.SavePreferredDatasourcesTo(_preferredSources, PACSConnections.FullPath);
            }
            catch (Exception ex) {
                ErrorBox.Show(Strings.R_DataSources0013, ex, Strings.DataSources0006);
            }

            // A case-sensitive comparison; when both paths are equal the shared copy is skipped,
            // since it would overwrite the user file with credentials removed.
            if (String.Compare(PACSConnections.FullPath, PACSConnections.SharedFullPath) != 0) {
                bool origStoreFlag = false;
                string origStoredUserName = "";
                
                if (_preferredSources.PrimaryConnection != null) {
                    origStoreFlag = _preferredSources.PrimaryConnection.UseStoredCredential;
                    origStoredUserName = _preferredSources.PrimaryConnection.StoredUserName;
                    // Stored credentials are blanked only for the shared copy and restored below,
                    // so the in-memory connection and the user file keep them.
                    _preferredSources.PrimaryConnection.UseStoredCredential = false;
                    _preferredSources.PrimaryConnection.StoredUserName = null;
                }
                try {
                   PACSConnections.SavePreferredDatasourcesTo(_preferredSources, PACSConnections.SharedFullPath);
                }
                catch (Exception ex) {
                    // A failure here is only logged at verbose level; the credentials are still
                    // restored afterwards.
                    Meltavex.Instrumentation.Logging.Default.Verbose("Error saving the preferred datasources to the shared path", ex);
                }
                if (_preferredSources.PrimaryConnection != null) {
                    _preferredSources.PrimaryConnection.UseStoredCredential = origStoreFlag;
                    _preferredSources.PrimaryConnection.StoredUserName = origStoredUserName;
                }
            }
        }

        //This is called when datasource preferences are initialized, and when new datasources have been connected        
        public void UpdateDuplicateDatasources() {

            // Organize our sources by duplicate id so we can properly enable/disable/assign them
            Dictionary<string, List<DataSource>> sourcesByDuplicateId = new Dictionary<string, List<DataSource>>();
            // Walks a copy from Sources; entries that are null or have a null SourceIdentifier are
            // skipped, while an empty identifier forms a group like any other.
            foreach (DataSource ds in this.Sources) {
                string id = "";
                if (ds != null && ds.SourceIdentifier != null) {
                    id = ds.SourceIdentifier;

                    // Check if this datasource is assigned as a duplicate. This is a repeated operation since the datasource
                    // duplicate flag isn't reliably set during load or enables
                    if (_preferredSources.AssignedDuplicates.Count > 0) {
                        foreach (AssignedDuplicateDatasource dup in _preferredSources.AssignedDuplicates) {
                            // A source matches a saved assignment by identifier and address, both
                            // compared case-sensitively. Under ClickOnce, an already flagged
                            // source sharing the primary's identifier is unflagged instead.
                            if ((dup.Id.Equals(id)) && (dup.Address.Equals(ds.IPAddress))) {
                                            if (ds.IsAssignedDuplicate && App.Instance.IsRunningAsClickOnce 
                                    && ds.SourceIdentifier == App.Instance.DataSources.PrimaryArchive.SourceIdentifier)
                                                ds.IsAssignedDuplicate = false;
                                            else
                                               ds.IsAssignedDuplicate = true;
                            }
                        }
                    }

                    // Append to our dictionary
                    if (!sourcesByDuplicateId.ContainsKey(id)) {
                        var list = new List<DataSource>();

                        list.Add(ds);
                        sourcesByDuplicateId.Add(id, list);
                    }
                    else {
                        sourcesByDuplicateId[id].Add(ds);
                    }
                }
            }

            if (sourcesByDuplicateId.Count > 0) {
                // Now process our duplicates accordingly
                foreach (string sourceIdentifier in sourcesByDuplicateId.Keys) {
                    List<DataSource> sourcesForId = new List<DataSource>();

                    if (sourcesByDuplicateId.TryGetValue(sourceIdentifier, out sourcesForId)) {
                        // Only identifiers shared by two or more sources are resolved; a lone
                        // source keeps its status and PreferredDuplicate untouched.
                        if (sourcesForId.Count > 1)
                            SetPreferredEnabledDatasource(sourcesForId);
                    }
                }
            }
        }

        private void SetPreferredEnabledDatasource(List<DataSource> duplicateSources) {
            // The scan runs in list order: meeting the primary or the first assigned duplicate
            // ends it, so a primary later in the list loses to an earlier assigned duplicate.
            // Otherwise Local beats OnLan beats OnWan, and among equals the last one seen wins.
            // For [wan A, lan B, wan C, local D] the choice moves A, B, stays B, then D.
            DataSource preferred = null;

            foreach (DataSource ds in duplicateSources) {
                // Always favor the primary connection
                if (ds == App.Instance.DataSources.PrimaryArchive) {
                    preferred = ds;                    
                    break;
                }
                else if (ds.IsAssignedDuplicate) {
                    // Set the preferred to this datasource.
                    preferred = ds;
                    if (ds == App.Instance.DataSources.PrimaryArchive)
                        continue;                    
                    break;
                }
                else {
                    ConnectPoint.ConnectionTypes connectPt = ConnectPoint.GetConnectionType(ds.IPAddress);

                    // Favor a local connection if the preferred source hasn't yet been set
                    if (connectPt == ConnectPoint.ConnectionTypes.Local) {
                        preferred = ds;
                        continue;
                    }

                    // And next, a onlan connection, which does not over-write a local preferred source
                    if (connectPt == ConnectPoint.ConnectionTypes.OnLan) {
                        if (preferred == null || ConnectPoint.GetConnectionType(preferred.IPAddress) != ConnectPoint.ConnectionTypes.Local) {
                            preferred = ds;
                        }

                        continue;
                    }

                    //And last, a wan connection, which over-writes neither a local nor an onlan preferred source
                    if (connectPt == ConnectPoint.ConnectionTypes.OnWan) {
                        if (preferred == null || (ConnectPoint.GetConnectionType(preferred.IPAddress) != ConnectPoint.ConnectionTypes.OnLan
                            && ConnectPoint.GetConnectionType(preferred.IPAddress) != ConnectPoint.ConnectionTypes.Local)) {
                            preferred = ds;
                        }

                        continue;
                    }
                }
            }
            // If there is no preferred source, just designate the first duplicate as preferred
            if (preferred == null) {
                // Reached when no member is primary, assigned or of one of the three connection
                // types; the first member in list order is used.
                preferred = duplicateSources[0];
            }

            // Designate that preferred source and set the others appropriately
            foreach (DataSource ds in duplicateSources) {
                // Every member, the chosen one included, records the choice in PreferredDuplicate.
                ds.PreferredDuplicate = preferred;

                // Members other than the chosen one may be disabled below, except the primary,
                // which is never disabled here even when another member was chosen.
                if (ds == preferred) {
                    // A disabled chosen source comes back as AssignedDup; a chosen source in any
                    // other status keeps it.
                    if (ds.Status == DataSourceStatus.Disabled) {
                        ds.Status = DataSourceStatus.AssignedDup;
                        Meltavex.Instrumentation.Logging.Default.Verbose(String.Format(Strings.DataSources0008, ds.SourceName, ds.Status.ToString()));
                    }
                } else if (ds != App.Instance.DataSources.PrimaryArchive) {
                    // Only OK and AssignedDup sources are disabled; Connecting and other statuses
                    // are left as they are.
                    if (ds.Status == DataSourceStatus.OK || ds.Status == DataSourceStatus.AssignedDup) {
                        ds.Status = DataSourceStatus.Disabled;
						Meltavex.Instrumentation.Logging.Default.Verbose(String.Format(Strings.DataSources0007, ds.SourceName));
                    }
					// When the image cache has this disabled source's address and that address
					// differs from the primary's, the cache moves to the chosen source; the
					// CacheDataSource setter keeps the old cache if the chosen one is not
					// authenticated.
					if (Pacs.PacsViewer.App.Instance.DataSources.CacheDataSource != null 
						&& ds.IPAddress.Equals(Pacs.PacsViewer.App.Instance.DataSources.CacheDataSource.IPAddress)
						&& !Pacs.PacsViewer.App.Instance.DataSources.CacheDataSource.IPAddress.Equals(Pacs.PacsViewer.App.Instance.DataSources.PrimaryArchive.IPAddress)){
						Pacs.PacsViewer.App.Instance.DataSources.CacheDataSource = preferred;
					}
                }
            }
        }

        void OnEnableDisabledDataSource(object obj) {
            // The message payload is the source name as a string; any other payload is ignored.
            string sourceToEnable = obj as string;

            if (sourceToEnable != null) {
                DataSource deadSource = FindByName(sourceToEnable);
                if (deadSource != null) {
                    // Only a disabled source goes through the enable dialog; for any other status
                    // the status bar is just refreshed.
                    if (deadSource.Status == DataSourceStatus.Disabled) {
                        EnableDisabledDuplicate(deadSource);
                        // wait for authentication to complete
                        deadSource.WaitUntilFullyAuthenticated();
                        // Notify the pile of changes after the attempt
                        Pacs.PacsViewer.App.Instance.DataSources.UpdateDuplicateDatasources();
                    }
                    SendDataSourcesData();
                }
            }            
        }  

        /// <summary>
        /// Asks the user to enable a disabled duplicate, with No as the default button. On success
        /// this source becomes the assigned member of its group, other online members with the same
        /// identifier are unassigned and disabled, and the assignments are saved.
        /// </summary>
        public void EnableDisabledDuplicate(DataSource sourceToEnable) {
            string additionalMsg = "";

            // Determine if we're going to enable a primary, if so, alert the user, ask for confirmation, and set primary to the newly selected source
            string failedDatasourceId = sourceToEnable.SourceIdentifier;
            // Enabling a source that shares the primary's identifier appends an extra warning to
            // the question and, further down, makes this source the primary.
            if (Pacs.PacsViewer.App.Instance.DataSources.PrimaryArchive != null && String.Equals(failedDatasourceId, Pacs.PacsViewer.App.Instance.DataSources.PrimaryArchive.SourceIdentifier)) {
                additionalMsg = "\r\r" + Strings.DataSources0010;
            }
            if (DialogResult.Yes == MessageBox.Show(String.Format(Strings.DataSources0009, sourceToEnable.SourceName, additionalMsg), "Meltavex PACS Viewer", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2)) {
                try {
                    // Test the connection on behalf of the user and prompt for credentials
                    // This will ensure that we're actually enabling the connection. Otherwise, we'd give the illusion that the connection has been enabled, when in fact it has not.
                    sourceToEnable.Test(true);

                    if (!sourceToEnable.Authenticated) {
                        sourceToEnable.Authenticate();
                        if (!sourceToEnable.Authenticated) {
                            // show an error (the user did not connect to the data source as we had thought)
                            MessageBox.Show(String.Format(Strings.DataSources0014, sourceToEnable.SourceName), Strings.DataSources0013, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                            // A failed sign-in forces the source back to Disabled and ends before
                            // any assignment changes.
                            if (sourceToEnable.Status != DataSourceStatus.Disabled)
                        {
                                sourceToEnable.Status = DataSourceStatus.Disabled;
                            }
                            return;
                        }
                    }
                } catch (Exception) {
                    // Any exception from testing or authenticating ends the method silently, with
                    // nothing reassigned or saved.
                    return;
                }

                // Check to see if the primary connection has... changed
                if (Pacs.PacsViewer.App.Instance.DataSources.PrimaryArchive != null && Pacs.PacsViewer.App.Instance.DataSources.PrimaryArchive.SourceIdentifier == sourceToEnable.SourceIdentifier) {
                    // The newly enabled member replaces the primary of its group; the
                    // PrimaryArchive setter restarts configuration only when the reference
                    // actually changes.
                    Pacs.PacsViewer.App.Instance.DataSources.PrimaryArchive = sourceToEnable;
                }

                // Set the enabled status to false for all duplicates, and set identifier to true for the newly enabled datasource
                foreach (DataSource ds in Pacs.PacsViewer.App.Instance.DataSources.OnlineSources) {
                    // Only online sources with a non-null identifier are touched; sources of other
                    // groups keep their flags and status.
                    string dsId = ds.SourceIdentifier;
                    if (dsId != null) {
                        if (dsId.Equals(failedDatasourceId)) {
                            if (ds == sourceToEnable) {
                                ds.IsAssignedDuplicate = true;
                            }
                            else {
                                ds.IsAssignedDuplicate = false;
                                if (ds.Status != DataSourceStatus.Disabled)
                                {
                                    ds.Status = DataSourceStatus.Disabled;
                                }
                            }
                            
                        }
                    }
                }

                // Update our list of assigned duplicates and re-save the preferences
                Pacs.PacsViewer.App.Instance.DataSources.StoreAssignedDuplicateDatasources();

                // Saving persists the new assignments, and the finally block signals the
                // preferences-loaded events even when saving failed. The constructor subscribed
                // OnDataSourcePreferencesLoaded to DataSourcePreferencesLoadedEvent on this same
                // preferences object.
                try {
                    Pacs.PacsViewer.App.Instance.Preferences.Save();
                  } catch (Exception ex) {
                    Meltavex.Instrumentation.Logging.Default.Error(Strings.CommandProcessor0016, ex);
                  } finally {
                    Pacs.PacsViewer.App.Instance.Preferences.SignalPreferencesLoadedEvents();
                }
            } // toggle duplicates for enable/disable
        }

        /// <summary>
        /// Connect / Reconnect to a list of datasources asynchronously
        /// </summary>
        /// <param name="dataSources"></param>
        public void ConnectToDataSources(List<DataSource> dataSources) {
            // Subscribers receive the list and do the connecting; PermissionsChanged is raised
            // afterwards whether or not anyone handled ConnectingDataSources.
            if (ConnectingDataSources != null)
                ConnectingDataSources(dataSources);

            OnPermissionsChanged();
        }

        public void Logout() {
            // Logout of each of the data sources. Ignore any remoting exceptions -- these usually indicate a communications exception which is to be expected
            // since most connections are via http and do not perform a callback on the server when disconnecting as antivirus applications would ordinarily
            // block this request as a cross site scripting issue
            _dataSources.ForEach(dataSource => {
                // Only RemotingException is ignored; any other exception stops List.ForEach, so
                // later sources are not logged out.
                try {
                    dataSource.Logout();
                }
                catch (RemotingException) { 
                    // Intentionally left empty
                }    
                }
            );
        }

        /// <summary>
        /// Raised before the setter checks or changes anything, with the current cache first.
        /// </summary>
        protected void OnCacheDataSourceChanging(DataSource currentDataSource, DataSource newDataSource) {
            if (CacheDataSourceChanging != null) {
                CacheDataSourceChanging(currentDataSource, newDataSource);
            }
        }

        protected void OnCacheDataSourceChanged(DataSource previousDataSource, DataSource newDataSource) {
            if (CacheDataSourceChanged != null) {
                CacheDataSourceChanged(previousDataSource, newDataSource);
            }
        }

        protected void OnPermissionsChanged() {
            if (PermissionsChanged != null) {
                PermissionsChanged();
            }
        }

        /// <summary>
        /// A status change can alter ConnectedDataSources and therefore
        /// ConnectedDataSourcesUserPermissions, so listeners are told that permissions may have
        /// changed.
        /// </summary>
        protected void OnDataSourceStatusChanged(DataSource source) {
            OnPermissionsChanged();
        }

        protected void OnPrimaryArchiveChanging(DataSource currentPrimaryArchive, DataSource newPrimaryArchive) {

            if (PrimaryArchiveChanging != null) {
                PrimaryArchiveChanging(currentPrimaryArchive, newPrimaryArchive);
            }
        }

        protected void OnPrimaryArchiveChanged(DataSource previousDataSource, DataSource newDataSource) {

            try {
                // Configuration is stopped on every change and restarted against the new primary's
                // configuration store service; with a null primary it stays stopped. Any failure
                // is swallowed, so PrimaryArchiveChanged still fires.
                ConfigurationManager.Stop();
                if (newDataSource != null)
                    ConfigurationManager.Start(newDataSource.GetMeltavexServiceInterface<IConfigurationStore>());
            }
            catch {
                // just eat it
            }
            if (PrimaryArchiveChanged != null) {
                PrimaryArchiveChanged(previousDataSource, newDataSource);
            }
        }

        /// <summary>
        /// Turns the storage entries the primary reports for client use into server sources,
        /// reusing entries from existingServerDataSources with the same address and port, applying
        /// saved per-user settings by name, and replacing any listed source of the same name.
        /// Nothing happens unless the primary's status is OK.
        /// </summary>
        private void LoadServerDataSources(IEnumerable<DataSource> existingServerDataSources) {
            // Query the primary archive for additional data sources only if it's actually connected so we don't throw up authentication dialogs willy nilly
            if (this.PrimaryArchive != null && this.PrimaryArchive.Status == DataSourceStatus.OK) {
                List<DataSource> serverDataSources = new List<DataSource>();
                // Asks the primary for its storage service and walks each storage entry with
                // ClientDS usage.
                var storage = this.PrimaryArchive.GetMeltavexServiceInterface<IStorage>();

                // First, fetch all fetch sources
                foreach (var archive in storage.GetStorageByUsage(StorageUsage.ClientDS)) {
                    DataSource serverDatasource = null;

                    // Each storage type has its own settings class. Under ClickOnce the remote
                    // address and port are used and an entry without a remote address is skipped;
                    // otherwise the local address and port are used. Matching an existing source
                    // compares the address case-sensitively and the port exactly.
                    switch ((StorageTypes)archive.Type) {
                        case StorageTypes.MeltavexHighSpeed:
                            var highspeedsettings = StorageSettingsResolver.ResolveStorageSettings(archive) as MeltavexHighSpeedStorageSettings;
                            if (Pacs.PacsViewer.App.Instance.IsRunningAsClickOnce) {
                                if (!String.IsNullOrWhiteSpace(highspeedsettings.RemoteAddress)) {
                                    var existingsource = existingServerDataSources.FirstOrDefault(existingSource => existingSource.IPAddress == highspeedsettings.RemoteAddress &&
                                                                                                                    existingSource.Port == highspeedsettings.RemotePort);
                                    if (existingsource == null) {
                                        serverDatasource = new DataSource() {
                                            SourceName = archive.Name,
                                            IPAddress = highspeedsettings.RemoteAddress,
                                            Port = highspeedsettings.RemotePort,
                                            Type = DataSourceType.NovaPacs,
                                            IsServerDataSource = true,
                                            StreamImages = false
                                        };
                                    }
                                    else {
                                        serverDatasource = existingsource;
                                    }
                                }
                            }
                            else {
                                var existingsource = existingServerDataSources.FirstOrDefault(existingSource => existingSource.IPAddress == highspeedsettings.Address &&
                                                                                                                existingSource.Port == highspeedsettings.Port);
                                if (existingsource == null) {
                                    serverDatasource = new DataSource() {
                                        SourceName = archive.Name,
                                        IPAddress = highspeedsettings.Address,
                                        Port = highspeedsettings.Port,
                                        Type = DataSourceType.NovaPacs,
                                        IsServerDataSource = true
                                    };
                                }
                                else {
                                    serverDatasource = existingsource;
                                }
                            }
                            break;
                        case StorageTypes.Dicom:
                            // DICOM storage yields a DICOM-type source carrying its AE title, and
                            // is skipped entirely under ClickOnce.
                            if (!Pacs.PacsViewer.App.Instance.IsRunningAsClickOnce) {
                                var dicomsettings = StorageSettingsResolver.ResolveStorageSettings(archive) as DicomStorageSettings;
                                var existingsource = existingServerDataSources.FirstOrDefault(existingSource => existingSource.IPAddress == dicomsettings.Address &&
                                                                                                                existingSource.Port == dicomsettings.Port);
                                if (existingsource == null) {
                                    serverDatasource = new DataSource() {
                                        SourceName = archive.Name,
                                        AETitle = dicomsettings.AETitle,
                                        IPAddress = dicomsettings.Address,
                                        Port = dicomsettings.Port,
                                        Type = DataSourceType.Dicom,
                                        IsServerDataSource = true
                                    };
                                }
                                else {
                                    serverDatasource = existingsource;
                                }
                            }
                            break;
                        case StorageTypes.DicomPassThrough:
                            // Pass-through storage yields a source of the same type as high-speed
                            // storage that also keeps the storage entry in StorageTypeInfo.
                            var passthroughsettings = StorageSettingsResolver.ResolveStorageSettings(archive) as DicomPassthroughStorageSettings;
                            if (Pacs.PacsViewer.App.Instance.IsRunningAsClickOnce) {
                                if (!String.IsNullOrWhiteSpace(passthroughsettings.NovaPACSRemoteAddress)) {
                                    var existingsource = existingServerDataSources.FirstOrDefault(existingSource => existingSource.IPAddress == passthroughsettings.NovaPACSRemoteAddress &&
                                                                                                                    existingSource.Port == passthroughsettings.NovaPACSRemotePort);
                                    if (existingsource == null) {
                                        serverDatasource = new DataSource() {
                                            SourceName = archive.Name,
                                            IPAddress = passthroughsettings.NovaPACSRemoteAddress,
                                            Port = passthroughsettings.NovaPACSRemotePort,
                                            Type = DataSourceType.NovaPacs,
                                            IsServerDataSource = true,
                                            StorageTypeInfo = archive,
                                            StreamImages = false
                                        };
                                    }
                                    else {
                                        serverDatasource = existingsource;
                                    }
                                }
                            }
                            else {
                                var existingsource = existingServerDataSources.FirstOrDefault(existingSource => existingSource.IPAddress == passthroughsettings.NovaPACSAddress &&
                                                                                                                existingSource.Port == passthroughsettings.NovaPACSPort);
                                if (existingsource == null) {
                                    serverDatasource = new DataSource() {
                                        SourceName = archive.Name,
                                        IPAddress = passthroughsettings.NovaPACSAddress,
                                        Port = passthroughsettings.NovaPACSPort,
                                        Type = DataSourceType.NovaPacs,
                                        IsServerDataSource = true,
                                        StorageTypeInfo = archive
                                    };
                                }
                                else {
                                    serverDatasource = existingsource;
                                }
                            }
                            break;
                        default:
                            // Any other storage type throws, which ends this method before any
                            // server source is added and propagates to
                            // OnDataSourcePreferencesLoaded.
                            throw new NotImplementedException(String.Format("{0} is not supported as a viewer data source", ((StorageTypes)archive.Type).ToString()));
                    }
                    if (serverDatasource != null) {
                        serverDataSources.Add(serverDatasource);
                        // Saved per-user settings are matched by SourceName and applied to reused
                        // sources too, overwriting their current values.
                        if (Pacs.PacsViewer.App.Instance.Preferences.DataSource.ServerSourcePreferences != null) {
                            var sourcePreference = Array.Find(Pacs.PacsViewer.App.Instance.Preferences.DataSource.ServerSourcePreferences, delegate(DataSourceUserPreferences pref) {
                                return serverDatasource.SourceName == pref.SourceName;
                            });
                            if (sourcePreference != null) {
                                serverDatasource.RequestCompressionRatio = sourcePreference.RequestCompressionRatio;
                                serverDatasource.RetrievalCompressionRatio = sourcePreference.RetrievalCompressionRatio;
                                serverDatasource.StoredUserName = sourcePreference.StoredUserName;
                                serverDatasource.StreamImages = sourcePreference.StreamImages;
                                serverDatasource.UseStoredCredential = sourcePreference.UseStoredCredential;
                                serverDatasource.ClientRequested = sourcePreference.ClientRequested;
                            }
                        }
                    }
                }

                // Replace any existing datasources with the same name
                foreach (var datasource in serverDataSources) {
                                          
                    // A same-named source is removed and unhooked so the server source takes that
                    // name's place; this bypasses Add and Remove, so no notification is raised
                    // here.
                    DataSource existing = FindByName(datasource.SourceName);

                    if (existing != null) {
                        this._dataSources.Remove(existing);
                        existing.StatusChanged -= OnDataSourceStatusChanged; 
                    }

                    this._dataSources.Add(datasource);
                    datasource.StatusChanged += OnDataSourceStatusChanged;
                }
            }
        }

        /// <summary>
        /// Applies the available preferences  
        /// </summary>
        /// <param name="sender">Event sender</param>
        /// <param name="e">Event arguments</param>
        public void OnDataSourcePreferencesLoaded(object sender, EventArgs e) {

            if (Pacs.PacsViewer.App.Instance.IsRunningAsClickOnce && Pacs.PacsViewer.App.Instance.IsRunningLimitedUseMode) {
                // Prevent showing add datasource from server datasource unless the connection is completely established
                return;
            }

            // OnlineSources returns an array snapshot, so the server sources captured here stay
            // available for reuse in LoadServerDataSources even after the removal below.
            IEnumerable<DataSource> serverDatasources = OnlineSources.Where(datasource => datasource.IsServerDataSource == true);
            // Get rid of the old online sources if we are not in merge mode
            if (!_mergeDataSources) {
                // Without merge mode every online source is dropped and unhooked, leaving only the
                // offline entry; after a migration the migrated sources are kept.
                Array.ForEach(OnlineSources, delegate(DataSource dataSource) {
                    this._dataSources.Remove(dataSource);
                    dataSource.StatusChanged -= OnDataSourceStatusChanged;
                });
            }

            // Merge mode lasts for a single pass.
            _mergeDataSources = false;

            // Saved local sources replace listed sources of the same name; the deserialized
            // objects themselves enter the list and get the status handler.
            if (Pacs.PacsViewer.App.Instance.Preferences.DataSource.DataSources != null) {
                Array.ForEach(Pacs.PacsViewer.App.Instance.Preferences.DataSource.DataSources,
                    delegate(DataSource dataSource) {
                        DataSource existing = FindByName(dataSource.SourceName);
                        if (existing != null) {
                            this._dataSources.Remove(existing);
                            existing.StatusChanged -= OnDataSourceStatusChanged;

                        }

                        this._dataSources.Add(dataSource);
                        dataSource.StatusChanged += OnDataSourceStatusChanged;
                    });
            }

            // The primary object is put back into the list in place of a matching entry: first a
            // same-named one with identical address and port, else one with the same address and
            // port under any name. CopyPreferenceItems is called on the primary with that entry
            // before the entry is removed.
            if (this.PrimaryArchive != null) {
                DataSource existing = FindByName(this.PrimaryArchive.SourceName);

                if (existing != null && existing.IPAddress == this.PrimaryArchive.IPAddress && existing.Port == this.PrimaryArchive.Port) {

                    this.PrimaryArchive.CopyPreferenceItems(existing, true);

                    _dataSources.Remove(existing);
                    existing.StatusChanged -= OnDataSourceStatusChanged;

                    _dataSources.Add(this.PrimaryArchive);
                    this.PrimaryArchive.StatusChanged += OnDataSourceStatusChanged;
                }
                else {
                    existing = FindByAddressAndPort(this.PrimaryArchive.IPAddress, this.PrimaryArchive.Port);
                    if (existing != null) {
                        this.PrimaryArchive.CopyPreferenceItems(existing, true);

                        _dataSources.Remove(existing);
                        existing.StatusChanged -= OnDataSourceStatusChanged;

                        _dataSources.Add(PrimaryArchive);
                        this.PrimaryArchive.StatusChanged += OnDataSourceStatusChanged;
                    }
                    else { // not in the current list, so just add it in               
                        // No match: the primary is added under a unique name, renamed in place
                        // with suffixes 1 to 10 as in CreateDataSource.
                        int counter = 1;
                        string baseDsName = this.PrimaryArchive.SourceName;
                        while (FindByName(this.PrimaryArchive.SourceName) != null && counter < 11) {
                            this.PrimaryArchive.SourceName = baseDsName + counter++;
                        }

                        _dataSources.Add(this.PrimaryArchive);
                        this.PrimaryArchive.StatusChanged += OnDataSourceStatusChanged;
                    }
                }
            }

            // The saved image cache is found by address and port, authenticated if needed and set
            // as cache; if authentication fails the setter keeps the previous cache.
            if (this._preferredSources != null && this._preferredSources.ImageCache != null) {
                var source = FindByAddressAndPort(this._preferredSources.ImageCache.IPAddress, this._preferredSources.ImageCache.Port);
                if (source != null) {
                    if (!source.Authenticated) {
                        source.Authenticate();
                    }
                    this.CacheDataSource = source;
                }
            }

            // Ensure that no other datasources are in local cache mode
            if (CacheDataSource != null) {
                // Entries added straight to the list bypass the setter's reset, so every other
                // source's Cache flag is cleared here; nothing is cleared when no cache is set.
                _dataSources.ForEach(source => {
                    if (source != CacheDataSource) {
                        source.Cache = false;
                    }
                });
            }

            // Load the server datasources
            LoadServerDataSources(serverDatasources);

            // Runs after the server sources are loaded, so the preferences get both lists in their
            // final form; outside CD mode Save also writes them to the sync file.
            UpdateDataSourcePreferences();

            if (Pacs.PacsViewer.App.Instance.IsCdMode == false) {
                this.Save();
            }

            // The final notification runs duplicate handling and the status-bar update when
            // anything visible changed.
            OnDataSourcesChanged();
        }

        /// <summary>
        /// Returns the first <see cref="DataSource"/> matching the given criteria.
        /// </summary>
        /// <param name="address"></param>
        /// <param name="port"></param>
        /// <param name="type"></param>
        /// <param name="aetitle"></param>
        /// <returns><c>null</c> if no data source matches, the first matching data source otherwise.</returns>
        public DataSource FindDataSource(string address, ushort port, DataSourceType type, string aetitle) {
            DataSource ds = null;

            foreach (DataSource s in _dataSources) {
                // All four values must match exactly, address and AE title case-sensitively; the
                // first match in list order is returned.
                if (s.IPAddress == address && s.Port == port && s.Type == type && s.AETitle == aetitle) {
                    ds = s;
                    break;
                }
            }

            return ds;
        }

        /// <summary>
        /// Provides a series of datasources matching the provided names
        /// </summary>
        /// <param name="dataSourceList">Pipe (|) seperated list of the datasource names to retrieve</param>
        /// <returns>Datasources matching the provided names</returns>
        public List<DataSource> FindDataSources(string dataSourceList) {
            List<DataSource> dataSrcsToUse = new List<DataSource>();

            if (!String.IsNullOrEmpty(dataSourceList)) {
                // Names are split on the pipe without trimming, looked up case-insensitively, and
                // unknown names are dropped: for "A|B|X" with X unknown the result is A and B.
                string[] sources = dataSourceList.Split('|');
                dataSrcsToUse.AddRange(sources.Select(FindByName).Where(ds => ds != null));
            }
            else {
                // A null or empty list selects only the offline source.
                DataSource offlineDs = Pacs.PacsViewer.App.Instance.DataSources.FindByName(Strings.DefaultOfflineDSName);
                if (offlineDs != null) {
                    dataSrcsToUse.Add(offlineDs);
                }
            }
                      
            // if we couldn't find any datasource match, we'll use all "Enabled" datasources
            if (dataSrcsToUse.Count == 0) {
              // When nothing matched, all enabled sources are used instead.
              dataSrcsToUse.AddRange(Pacs.PacsViewer.App.Instance.DataSources.EnabledSources);
            }

            // Get rid of the "offline" data source if there are more than one non-offline datasources available
            // Necessary since we have to specify a datasource that is available when we launch via URL
            // This is not an issue during normal launch, as the datasources are restored with their last-known connection state
            if (dataSrcsToUse.Count > 1) {
                // With two or more entries the offline source is removed; List.Remove with null
                // does nothing when it is absent.
                DataSource offlineDs = dataSrcsToUse.Find(ds => ds.SourceName == Strings.DefaultOfflineDSName);
                dataSrcsToUse.Remove(offlineDs);
            }

            return dataSrcsToUse;
        }

        public void PopulateDataSourcesFilter(object o) {

            // The argument is not read; the filter is rebuilt from EnabledSources on every call.
            Multiselect dsUvm = new Multiselect() {
                FilterGroupType = Multiselect.FilterGroupTypes.DataSources
            };
            if (Pacs.PacsViewer.App.Instance.DataSources.EnabledSources != null) {
                foreach (DataSource ds in Pacs.PacsViewer.App.Instance.DataSources.EnabledSources) {
                    WorklistFilterOptions dsUopt = new WorklistFilterOptions() { OptionName = ds.SourceName };
                    // The offline entry becomes the filter's clear-all option.
                    if (ds.SourceName == Strings.DefaultOfflineDSName) {
                        dsUopt.ClearAllOption = true;
                    }
                    dsUvm.OptionList.Add(dsUopt);
                }
            }

            StudyBrowserIncomingMediator.Instance.NotifyColleagues(StudyBrowserIncomingMessages.UpdateDataSourcesFilter, dsUvm, true);
            // The worklist refresh is requested right after the filter has been replaced.
            StudyBrowserIncomingMediator.Instance.NotifyColleagues(StudyBrowserIncomingMessages.RefreshWorklist, null, true);
        }

        /// <summary>
        /// Re-creates the deployment host source when needed; CreateDataSource returns the listed
        /// source when its address and port already exist, so repeated calls add nothing.
        /// </summary>
        public void EnsureClickOnceDataSourceIsAvailable() {
            if (Pacs.PacsViewer.App.Instance.IsRunningAsClickOnce) {
                CreateClickOnceDatasource();
            }
        }

        #endregion       
    }

    #endregion Methods
}
