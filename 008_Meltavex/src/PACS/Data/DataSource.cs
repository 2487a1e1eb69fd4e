using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Reflection;
using System.IO;
using System.Diagnostics;
using System.Threading;
using System.Xml.Serialization;
using Meltavex.Common.Configuration;
using Meltavex.Common.Interfaces;
using Meltavex.Common.Remoting;
using Meltavex.Instrumentation;
using Meltavex.PACS.Data.UnitTestHelpers;
using Meltavex.PACS.Services;
using Meltavex.Pacs.StudyBrowserView.Messages.MessageDataTypes.DataSource;
using Meltavex.Pacs.StudyBrowserView.Messages.Mediators;
using Meltavex.Security;
using System.Runtime.Remoting;
using Meltavex.PACS.ClientData.Messages;
using Meltavex.Pacs.Anonymizer;
using Meltavex.Storage;
using Meltavex.Utilities;
using Meltavex.Applications.PacsViewer.AppCore;
using Meltavex.PACS.Data.Interfaces;

namespace Meltavex.PACS.Data
{
    /// <summary>
    /// This class stores settings and information for a single data source.
    /// </summary>
    public class DataSource : DatasetArchive, IDataSource, IToolConfigurationDataCollector, IDisposable
    {
        private readonly UnitTestHelpers.ClientPatientDataHelper _ClientPatientDataHelper;

        #region Errors
        /// <summary>
        /// Thrown when the user has canceled a login attempt
        /// </summary>
        public class LoginCanceledException : ApplicationException
        {
            public LoginCanceledException(string message) : base(message)
            {
            }
        }
        #endregion // Errors

        #region Enums

        /// <summary>
        /// Specifies the kind of data source
        /// </summary>
        public enum SourceType
        {
            /// <summary>
            /// The data is stored in NovaPACS.
            /// </summary>
            NovaPacs,

            /// <summary>
            /// The data is stored via the DICOM protocol.
            /// </summary>
            Dicom,

            /// <summary>
            /// The data is stored via on the local computer in a custom format.
            /// </summary>
            Offline,

            /// <summary>
            /// The data is sourced through a DICOM pass-through storage.
            /// </summary>
            DicomPassThrough,
            /// <summary>
            /// A NovaPACS server identified by its address and port.
            /// </summary>
            NovaPacsLite,
            Distribution,
            /// <summary>
            /// A NovaPACS server that hands out anonymized data (the source named "milenex").
            /// </summary>
            MeltavexAnonymized,
            /// <summary>
            /// A NovaPACS server reached through an anonymizing data filter; it keeps its type when edited.
            /// </summary>
            AnonymizedDataFilter,
            Remote
        }

        #endregion // Enums

        #region Fields
        /// <summary>
        /// Synchronizes authentication state changes for this data source
        /// </summary>
        private object _authenticating = new object();

        private ClientPatientData _clientPatientData;

        /// <summary>
        /// The name of the data source
        /// </summary>
        private string _sourceName = "(local)";

        /// <summary>
        /// The kind of data source
        /// </summary>
        private DataSource.SourceType _type = DataSource.SourceType.Offline;

        /// <summary>
        /// The AE title of the data source
        /// </summary>
        private string _aeTitle = "";

        /// <summary>
        /// The base folder of an offline data source
        /// </summary>
        private string _baseFolder;

        /// <summary>
        /// The authentication that has been approved by the remote site
        /// </summary>
        private AuthenticationToken _authToken;

        /// <summary>
        /// Specifies if the user has requested that the current IP range should be cached
        /// </summary>
        private bool _cacheCurrentIPRange;

        /// <summary>
        /// Indicates whether compression should be used to quickly display
        /// study contents
        /// </summary>
        private bool _clientRequestedPacsServerCompression;

        private bool _useClientSidePacsCompression;

        /// <summary>
        /// The status of the attached data source
        /// </summary>
        private DataSourceStatus _dataSourceStatus;

        /// <summary>
        /// The measured speed of the connection to the server.
        /// </summary>
        private int _connectionSpeed;

        #region CheckedStreaming
        /// <summary>
        /// Indicates if the data source allows for CheckedStreaming.
        /// </summary>
        private bool _allowCheckedStreaming;

        #endregion //CheckedStreaming

        /// <summary>
        /// The permissions verified for the enabled user
        /// </summary> 
        private PermissionSet _permissions;

        /// <summary>
        /// A set of default permissions to return if the user does not have permission to read their
        /// permission list
        /// </summary>
        private static PermissionSet _defaultPermissions;

        /// <summary>
        /// A timer object used to expire the session before the authentication runs out.
        /// </summary>
        private Timer _connectionTimer;

        /// <summary>
        /// A data source montor object that reacts when a data source requires authentication.
        /// </summary>
        private IDataSourceMonitor _monitor;

        /// <summary>
        /// Logging object for this data source
        /// </summary>
        private Meltavex.Instrumentation.Logging _logging = Meltavex.Instrumentation.Logging.Default;

        private bool _rememberCredentials;

        private byte _retrievalCompressionRatio = 4;

        private StorageTypeInfo _storageTypeInfo;

        private License _license;

        private bool? _isTeachingFileServer;

        private bool? _multiSourcePatientMatching;

        private bool _cancelAuthentication;

        private bool _isUserCreationDataSource;

        private bool _shouldSaveToPreferences = true;

        private bool _suppressNotification;

        private bool _authenticationExpired;

        private List<ToolConfiguration> _toolConfigs = new List<ToolConfiguration>();

        private readonly Dictionary<System.Type, object> _proxyCache = new Dictionary<System.Type, object>();
        #endregion // Fields

        #region Additional
        private string[] _features;

        private static readonly object AuthenticatingLock = new object();

        private static readonly byte[] ConnectionTestData = new byte[100];

        private Version _serverVersion;

        private DataSource _preferredDataSourceDuplicate;

        [XmlIgnore]
        private string sourceIdentifier;

        [XmlIgnore]
        public bool SessionExpired = false;

        [XmlIgnore]
        public int ExpiringUserId = 0;

        [XmlIgnore]
        public string ExpiringUserName;

        [XmlIgnore]
        public bool UserPreviouslyUsedAutoLogin = false;

        private bool _assignedDuplicateDataSource;

        private bool _allowAutoLoginWithStoredCredentials;

        private bool _forceAuthenticationAttempt;

        private string _storedUserName;

        private UserAuthenticationSavedData _authenticationSavedData;

        private StatusChangedHandler _statusChanged;

        private DateTime _lastQueryOptionsTime;

        private System.Threading.Timer _localizationTimer;

        public static bool Automated = false;

        public static bool SplashScreenVisible = false;

        private static bool _currentlyAuthenticating = false;
        #endregion //Additional

        #region Methods

        static DataSource()
        {
            RemoteServices.RegisterServiceInterface(typeof(IAuthorization), Meltavex.Security.ServiceNames.Authorization.ToString());
            RemoteServices.RegisterServiceInterface(typeof(IUserData), Meltavex.Security.ServiceNames.UserData.ToString());
            RemoteServices.RegisterServiceInterface(typeof(IRoleData), Meltavex.Security.ServiceNames.RoleData.ToString());
            RemoteServices.RegisterServiceInterface(typeof(IFacilityData), Meltavex.Security.ServiceNames.FacilityData.ToString());
            RemoteServices.RegisterServiceInterface(typeof(IConfigurationStore), "ConfigurationStore");
            RemoteServices.RegisterServiceInterface(typeof(IPathologyData), "PathologyDataService");
            RemoteServices.RegisterServiceInterface(typeof(ITeachingFileMapData), "TeachingFileDataService");
            RemoteServices.RegisterServiceInterface(typeof(IAnonymizer), Meltavex.Pacs.Anonymizer.ServiceNames.AnonymizationService.ToString());
            RemoteServices.RegisterServiceInterface(typeof(IArchiveData), PacsServiceNames.SiteDataService.ToString());
        }

        public DataSource()
        {
            AuthenticationExpired = false;
            CreateDefaultPermissions();
            AllowAutoLoginWithStoredCredentials = false;
            _lastQueryOptionsTime = DateTime.MinValue;

            this._ClientPatientDataHelper = new UnitTestHelpers.ClientPatientDataHelper(this);
        }

        /// <summary>
        /// This constructor is used to create an Offline data source.
        /// </summary>
        /// <param name="name">The name of the data source.</param>
        /// <param name="dataFolder">The folder location for the images.</param>
        /// <param name="baseFolder">The base folder location for the offline data source.</param>
        public DataSource(string name, string dataFolder, string baseFolder)
        {
            this._type = SourceType.Offline;
            this._baseFolder = baseFolder;
            this._sourceName = name;
            this._clientPatientData = new OfflinePatientData(dataFolder);

            this._ClientPatientDataHelper = new UnitTestHelpers.ClientPatientDataHelper(this);
            CreateDefaultPermissions();
            AllowAutoLoginWithStoredCredentials = false;
        }
        /// <summary>
        /// This constructor is used to create a data source from a dicom file directory
        /// </summary>
        /// <param name="dicomDirPath">The path of the dicom file.</param>
        public DataSource(string dicomDirPath)
        {
            this._type = SourceType.Offline;
            this._baseFolder = null;
            this._sourceName = "DICOMDIR";            
            this._ClientPatientDataHelper = new UnitTestHelpers.ClientPatientDataHelper(this);

            try
            {
                this._clientPatientData = new ClientServicesDLL.Data.Offline.DicomDirPatientData(dicomDirPath);
            }
            catch
            {
                this.Status = DataSourceStatus.Unavailable;
            }

            CreateDefaultPermissions();
            AllowAutoLoginWithStoredCredentials = false;
        }

        /// <summary>
        /// Disposes of all resources used by this object.
        /// </summary>
        public virtual void Dispose()
        {
            if (AuthToken != null)
            {
                AuthenticationHelper.LogOut(AuthToken);
                AuthToken = null;
            }

            if (this._clientPatientData != null)
            {
                this._clientPatientData.Dispose();
                this._clientPatientData = null;
            }

            if (_localizationTimer != null)
            {
                _localizationTimer.Dispose();
            }

            if (_logging != null)
            {
                _logging.Dispose();
            }
        }

        public void CopyPreferenceItems(DataSource mergeDataSource, bool excludeConnectionData)
        {
            this.SourceName = mergeDataSource.SourceName;
            if (!excludeConnectionData)
            {
                this.IPAddress = mergeDataSource.IPAddress;
                this.Port = mergeDataSource.Port;
                this.UseStoredCredential = mergeDataSource.UseStoredCredential;
                this.StoredUserName = mergeDataSource.StoredUserName;
            }
            this.Type = mergeDataSource.Type;
            this.AETitle = mergeDataSource.AETitle;
            this.ClientRequested = mergeDataSource.ClientRequested;
            this.RequestCompressionRatio = mergeDataSource.RequestCompressionRatio;
            this.RetrievalCompressionRatio = mergeDataSource.RetrievalCompressionRatio;
            this.Cache = mergeDataSource.Cache;
            this.StreamImages = mergeDataSource.StreamImages;
        }



        /// <summary>
        /// tests to ensure that the data source is valid.
        /// </summary>
        /// <param name="enforceTimeout">False to disable the connection timeout for testing.</param>
        public void Test(bool enforceTimeout = true)
        {
            try
            {
                TimeSpan timeout = enforceTimeout ? TimeSpan.FromSeconds(3) : TimeSpan.FromSeconds(60);
                TimeSpan elapsed = GetClientPatientData().TestConnection(ConnectionTestData, timeout);
                if (elapsed.TotalSeconds != 0)
                {
                    ConnectionSpeed = (int) ((ConnectionTestData.Length * 8) / elapsed.TotalSeconds);
                }
                else
                {
                    ConnectionSpeed = 0;
                }

                if (!Authenticated)
                {
                    if (Status != DataSourceStatus.Disabled)
                    {
                        Status = DataSourceStatus.NotAuthenticated;
                    }
                    else
                    {
                        Status = DataSourceStatus.Unavailable;
                    }
                }
                else
                {
                    Status = DataSourceStatus.OK;
                }
            }
            catch (Exception ex)
            {
                //When we can't connect to the server, let's set the connection speed to 0
                ConnectionSpeed = 0;
                Status = DataSourceStatus.Unavailable;

                //We need to let the caller know there was a problem with the connection, so we are throwing here.
                throw new ApplicationException(string.Format(Strings.DataSourceCommunicationFailure, this.SourceName), ex);
            }
        }

        /// <summary>
        /// Determines if the data source has the same values assigned as the container
        /// </summary>
        /// <param name="source">The data source to compare with</param>
        /// <returns>true if it has equal values, false otherwise</returns>
        public bool EqualValues(DataSource source)
        {
            if (source == null)
            {
                return(false);
            }

            if (this._sourceName == source._sourceName &&
                this.IPAddress == source.IPAddress &&
                this.Port == source.Port &&
                this.Type == source.Type &&
                this.AETitle == source.AETitle &&
                this.Cache == source.Cache &&
                this.UseStoredCredential == source.UseStoredCredential &&
                this.StoredUserName == source.StoredUserName &&
                this.ClientRequested == source.ClientRequested &&
                this.RequestCompressionRatio == source.RequestCompressionRatio &&
                this.RetrievalCompressionRatio == source.RetrievalCompressionRatio &&
                this.StreamImages == source.StreamImages)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Gets the URL used to access the online study report for a particular study
        /// </summary>
        /// <param name="patientID">The patient ID of the study whose report is desired</param>
        /// <param name="accession">The accession number of the study whose report is desired</param>
        /// <param name="studyDate">The date of the study whose report is desired</param>
        /// <param name="studyUID">The Study Instance UID of the study whose report is desired</param>
        /// <param name="forPrinting">Specifies if this report is to be used for printing or viewing</param>
        /// <param name="patientGroup">The group this patient is a part of</param>
        /// <returns>The study report URL associated with this index.</returns>
        public virtual String CreateStudyReportURL(string patientID, string accession, DateTime studyDate, string studyUID, bool forPrinting, string patientGroup)
        {
            String reportPath = "";

            switch (Type)
            {
                case SourceType.NovaPacs:
                    IntegrationPoint intp = GetBestIntegrationPoint(IPAddress);

                    if (intp == null || String.IsNullOrEmpty(intp.ReportURL))
                    {
                        throw new ApplicationException("No reports site configured on " + this.SourceName + " (" + this.IPAddress + "). Please contact your administrator to configure a reports site.");
                    }

                    String url = intp.ReportURL;

                    StringBuilder builder = new StringBuilder(GetMeltavexServiceInterface<IReportsData>().StudyReportsParameterFormat);

                    builder.Replace("[PATIENTID]", StringHelper.EncodeForURL(patientID));
                    builder.Replace("[ACCESSION]", StringHelper.EncodeForURL(accession));
                    builder.Replace("[EXAMDATE]", StringHelper.EncodeForURL(studyDate.ToString()));
                    builder.Replace("[STUDYUID]", StringHelper.EncodeForURL(studyUID));
                    builder.Replace("[TICKET]", (Type == SourceType.NovaPacs) ? AuthenticationHelper.GetAuthenticationTicket(AuthToken).ToString() : "");
                    builder.Replace("[USER]", this.UserName);
                    builder.Replace("[PATIENTGROUP]", StringHelper.EncodeForURL(patientGroup));

                    reportPath = String.Format("{0}{1}", url, builder.ToString());

                    if (forPrinting && !reportPath.ToUpper().Contains("MODE=PRINT"))
                    {
                        reportPath += "&mode=Print";
                    }
                    reportPath += "&allowpdf=true";
                    break;
                case SourceType.Offline:
                    String baseFolder = System.IO.Path.GetPathRoot(Assembly.GetEntryAssembly().Location);

                    if (!String.IsNullOrEmpty(this._baseFolder))
                    {
                        baseFolder = this._baseFolder;
                    }

                    String reportFolder = System.IO.Path.Combine(baseFolder, "Reports");
                    reportPath = System.IO.Path.Combine(reportFolder, String.Format("{0}.html", studyUID));
                    
                    if (!System.IO.File.Exists(reportPath))
                    {
                        return String.Empty;
                    }

                    break;
                default:
                    throw new NotSupportedException(string.Format("Viewing reports is not supported when connected to a {0} data source.", Type.ToString()));
            }

            return reportPath;
        }

        /// <summary>
        /// Gets URL for the study documents for a particular study.
        /// </summary>
        /// <param name="patientID">The patient ID for the study.</param>
        /// <param name="accession">The accession number for the study.</param>
        /// <param name="studyDate">The date of the study.</param>
        /// <param name="studyUID">The Study Instance UID for the study.</param>
        /// <param name="forPrinting">Specifies whether this url used for printing or viewing.</param>
        /// <param name="patientGroup">The patient group associated with the study.</param>
        /// <returns>The URL of the study documents.</returns>
        public string CreateStudyDocumentsURL(string patientID, string accession, DateTime studyDate, string studyUID, bool forPrinting, string patientGroup)
        {
            String documentsPath = "";
            
            switch (Type)
            {
                case SourceType.NovaPacs:
                    IntegrationPoint intp = GetBestIntegrationPoint(IPAddress);

                    if (intp == null || String.IsNullOrEmpty(intp.DocumentsURL))
                    {
                        throw new ApplicationException("No documents site configured on " + this.SourceName + " (" + this.IPAddress + "). Please contact your administrator to configure a documents site.");
                    }

                    String url = intp.DocumentsURL;

                    StringBuilder builder = new StringBuilder(GetMeltavexServiceInterface<IDocumentData>().StudyDocumentsParameterFormat);

                    builder.Replace("[PATIENTID]", StringHelper.EncodeForURL(patientID));
                    builder.Replace("[ACCESSION]", StringHelper.EncodeForURL(accession));
                    builder.Replace("[EXAMDATE]", StringHelper.EncodeForURL(studyDate.ToString()));
                    builder.Replace("[STUDYUID]", StringHelper.EncodeForURL(studyUID));
                    builder.Replace("[TICKET]", AuthenticationHelper.GetAuthenticationTicket(AuthToken).ToString());
                    builder.Replace("[USER]", this.UserName);
                    builder.Replace("[PATIENTGROUP]", StringHelper.EncodeForURL(patientGroup));

                    documentsPath = String.Format("{0}{1}", url, builder.ToString());

                    if (forPrinting && !documentsPath.ToUpper().Contains("MODE=PRINT"))
                    {
                        documentsPath += "&mode=Print";
                    }                                        
                    break;
                default:
                    throw new NotSupportedException(string.Format("Viewing documents is not supported when connected to a {0} data source.", Type.ToString()));
            }
            return documentsPath;
        }

        /// <summary>
        /// Authenticates the user logged into this machine to this data source
        /// </summary>
        public void Authenticate()
        {
            if (!this.Authenticated)
            {
                this.Authenticate(true);

                if (this.Authenticated)
                {
                    GetCustomToolData();
                    StartToolConfigurationTimer();
                }
            }
        }

        /// <summary>
        /// Authenticates the user logged into this machine to this data source
        /// </summary>
        public void Authenticate(bool autoLogin)
        {
            lock (AuthenticatingLock)
            {
                if (!this.ForceAuthenticationAttempt && !CanAttemptAuthentication())
                {
                    if (!_currentlyAuthenticating)
                    {
                        AuthenticationMediator.Instance.NotifyColleagues(AuthenticationMessages.SingleAuthenticationComplete, this);
                    }
                    return;
                }

                _currentlyAuthenticating = true;
            }

            try
            {            
                this.UpdateAutoLoginState();
                if (this._monitor != null)
                {
                    this.AuthToken = this._monitor.Authenticate(this, autoLogin);
                    if (this.AuthToken == null)
                    {
                        this.UserCanceledAuthentication = true;
                    }
                    else
                    {
                        this.Status = DataSourceStatus.OK;

                        // Reset any cached permissions
                        // Now permissions need to be reloaded. Some events do this automatically.
                        // The permissions are cached, so they will not be retrieved until
                        // explicitly reloaded.
                        this._permissions = null;

                        //Tell the study browser whether extended queries are available for the datasource
                        UpdateExtendedQuerySupport();
                    }

                    AuthenticationMediator.Instance.NotifyColleagues(AuthenticationMessages.SingleAuthenticationComplete, this);
                }
            }
            catch (LoginCanceledException)
            {
                // Pull the rug out from under the security shell by killing the
                // token and setting us back to an unauthenticated state
                // unless they just pulled the network cable...
                if (this.Status != DataSourceStatus.Unavailable)
                {
                    this.Status = DataSourceStatus.NotAuthenticated;
                    this.AuthToken = null;
                    this.UserCanceledAuthentication = true;
                }
            }
            catch (Exception err)
            {
                Logging.Default.Warning(string.Format(Strings.AuthenticationFailure, err.Message));

                // Pull the rug out from under the security shell by killing the
                // token and setting us back to an unauthenticated state.
                if (this.Status != DataSourceStatus.Unavailable)
                {
                    this.Status = DataSourceStatus.NotAuthenticated;
                }
                this.AuthToken = null;
            }
            finally
            {
                lock (AuthenticatingLock)
                {
                    _currentlyAuthenticating = false;
                }
            }
        }

        private bool CanAttemptAuthentication()
        {
            if (_currentlyAuthenticating) return false;
            if (this.UserCanceledAuthentication) return false;
            if (this.Status == DataSourceStatus.NotAuthenticated ||
                this.Status == DataSourceStatus.Unavailable)
            {
                try
                {
                    this.Test();
                }
                catch
                {
                    this.Status = DataSourceStatus.Unavailable;
                }
            }

            if (this.Status == DataSourceStatus.NotAuthenticated ||
                this.Status == DataSourceStatus.Unavailable)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns true if an authentication attempt has been initiated but not yet finished.  Must callback to Login when
        /// authenticated
        /// </summary>
        public bool Authenticating
        {
            get
            {
                lock (AuthenticatingLock)
                {
                    return _currentlyAuthenticating;
                }
            }
        }


        /// <summary>
        /// Cleans up the data stored in the SavedData parameter from the 
        /// rollback mechanism.
        /// </summary>
        /// <param name="savedData">The rollback data structure</param>
        /// <param name="rememberCredentials">Whether the credentials should be remembered
        /// based on the context of the authentication request and not just the checkbox 
        /// (ie, succeeded Autologin or copy from master)</param>
        /// <returns>The new AuthenticationToken</returns>
        public AuthenticationToken CleanupAuthentication(UserAuthenticationSavedData savedData, bool rememberCredentials = false)
        {
            // Pick up any dialog cancelations
            if (((System.Windows.Forms.Form)savedData.CredentialsDialog).DialogResult == System.Windows.Forms.DialogResult.Cancel)
            {
                this.Status = DataSourceStatus.NotAuthenticated;
            }

            AuthenticationToken authToken =
                savedData.CredentialsDialog.AuthenticationResult as AuthenticationToken;

            // Determine if we should remember the new authentication information after this is done
            if (rememberCredentials || savedData.CredentialsDialog.RememberCredentials)
            {
                if (authToken != null)
                {
                    this.UseStoredCredential = true;
                    this.StoredUserName = authToken.UserInformation.UserName;
                }
            }

            // Undo auto-login if we had already successfully authenticated and tried to authenticate again
            if (authToken != null && !savedData.AutoLogin &&
                savedData.PreviousToken != null)
            {
                AuthenticationHelper.LogOut(savedData.PreviousToken);
            }

            savedData.CredentialsDialog = null;

            return authToken;
        }

        /// <summary>
        /// Determines whether the server allows automatic login with stored credentials from this machine.
        /// </summary>
        private void UpdateAutoLoginState()
        {
            this.AllowAutoLoginWithStoredCredentials = false;
            if (this.Status == DataSourceStatus.Disabled || this.Status == DataSourceStatus.Unavailable || this.Status == DataSourceStatus.NotAuthenticated)
            {
                if (!this.ForceAuthenticationAttempt)
                {
                    //Only bypass setting if we cannot connect to this datasource
                    return;
                }
            }

            ISecuritySettings settings =
                GetUnauthenticatedSecurityData<ISecuritySettings>(Meltavex.Security.ServiceNames.SecuritySettings.ToString());

            try
            {
                if (settings == null)
                {
                    throw new Exception("Not a valid PACS User. Could not get unauthenticated security settings from DataSource.cs, method: UpdateAutoLoginState()");
                }
                PreAuthorizationInfo preAuthInfo =
                    settings.GetPreAuthorizationInfo(System.Environment.MachineName, true);

                this.AllowAutoLoginWithStoredCredentials = preAuthInfo.AllowAutoLogin;
            }
            catch (System.Runtime.Remoting.RemotingException ex)
            {
                //Currently the PreAuthorizationInfo is not being passed from the PACS
                this.AllowAutoLoginWithStoredCredentials = true;       // Allow if there is an exception calling the pre auth info
            }
        }

        /// <summary>
        /// Logs out from this data source
        /// </summary>
        public void Logout()
        {
            lock (_authenticating)
            {
                //Make sure you are authenticated and the datasource type is valid
                if (this.Authenticated && this.Type == DataSource.SourceType.NovaPacs)
                {
                    //Logout
                    AuthenticationHelper.LogOut(this.AuthToken);
                }
                this.AuthToken = null;
            }
        }

        /// <summary>
        /// Reports activity to this data source
        /// </summary>
        public void ReportActivity()
        {
            if (this.RequiresAuthentication)
            {
                // Schedule our time out reminder based on the expiration 
                // time of our the token if we're connected to an atual pacs server.
                //  An expiration time of an hour from now is used when we're in a 
                // disconnected state because that seems reasonable.
                DateTime sessionExpired = DateTime.UtcNow + TimeSpan.FromHours(1);

                lock (_authenticating)
                {
                    //Check authentication and datasource type
                    if (this.Authenticated && this.Type == SourceType.NovaPacs)
                    {
                        sessionExpired = AuthenticationHelper.ReportActivity(this.AuthToken);
                    }
                }

                //Add timer object if one is not already created
                if (_connectionTimer == null)
                {
                    _connectionTimer = new Timer(new TimerCallback(this.expireSession));
                }

                // Spin up expiration timer
                TimeSpan span = sessionExpired - DateTime.UtcNow - TimeSpan.FromMinutes(1);
                _connectionTimer.Change(span, TimeSpan.FromMilliseconds(-1));		// One-shot
            }

        }

        /// <summary>
        /// Gets the list of features supported by the server
        /// </summary>
        public string[] Features
        {
            get
            {
                if (_features == null)
                {
                    try
                    {
                        Configuration.ISupportedFeature supportedFeature = RemotingHelper.GetRemoteObject<Configuration.ISupportedFeature>(
                            Configuration.ServiceNames.SupportedFeatures.ToString(), this.IPAddress, this.Port);
                        _features = supportedFeature.GetAllFeatures();
                    }
                    catch (Exception ex)
                    {
                        Trace.WriteLine("### ### ### An error occurred calling SupportedFeatures.GetAllFeatures() from SupportedFeatureStore service");
                        Logging.Default.Error("An error occurred calling SupportedFeatures.GetAllFeatures() from SupportedFeatureStore service", ex);
                        _features = new string[] { };
                    }
                }
                return _features;
            }
        }

        /// <summary>
        /// Determines if this data source supports a given feature
        /// </summary>
        /// <param name="featureType">The type of functionality to test for.</param>
        /// <returns>True if the functionality is available.</returns>
        public bool SupportsFeature(FeatureListEnum featureType)
        {
            if (this.Type != SourceType.NovaPacs)
            {
                return false;
            }
            if (this.Features != null && this.Features.Any())
            {
                return this.Features.Contains(featureType.ToString());
            }
            return VersionFeatureSupport.SupportsFeature(featureType, this.Version);
        }

        /// <summary>
        /// Determines if this data source supports a given feature
        /// </summary>
        /// <param name="featureType">The type of functionality to test for.</param>
        /// <param name="version">Server version to use for comparison when determining if a feature is supported.</param>
        /// <returns>True if the functionality is available.</returns>
        public bool SupportsFeature(FeatureListEnum featureType, Version version)
        {
            return VersionFeatureSupport.SupportsFeature(featureType, version);
        }

        /// <summary>
        /// Disables the data source from being preserved in
        /// the preferences
        /// </summary>
        [XmlIgnore]
        public bool ShouldSaveToPreferences
        {
            get { return this._shouldSaveToPreferences; }
            set { this._shouldSaveToPreferences = value; }
        }

        [XmlIgnore]
        public Version Version
        {
            get
            {
                if (_serverVersion == null)
                {
                    this.PrepareForRemoteCall();
                    // version string should be something like this: 7.3.0.59;
                    _serverVersion = RemotingHelper.ReadServerVersion("SiteDataService", this.IPAddress, this.Port);
                    if (_serverVersion.Major == 0 && _serverVersion.Minor == 0)
                    {
                        this.PrepareForRemoteCall();                        
                    }
                }
                return _serverVersion;
            }
        }

        [XmlIgnore]
        public License License
        {
            get
            {
                if (_license == null)
                {
                    if (Type == SourceType.NovaPacs || Type == SourceType.DicomPassThrough)
                    {
                        try
                        {
                            IApplicationDiagnostics diag =
                                RemotingHelper.GetRemoteObject<IApplicationDiagnostics>(
                                    Meltavex.Instrumentation.ServiceNames.ApplicationDiagnostics.ToString(),
                                    this.IPAddress, this.Port);
                            this.PrepareForRemoteCall();
                            _license = diag.License;

                        }
                        catch (Exception) { }
                    }
                }
                return _license ?? new License();
            }
        }

        [XmlIgnore]
        public DataSource PreferredDuplicate
        {
            get { return _preferredDataSourceDuplicate; }
            set { _preferredDataSourceDuplicate = value; }
        }

        [XmlIgnore]
        public bool IsAssignedDuplicate
        {
            get { return _assignedDuplicateDataSource; }
            set { _assignedDuplicateDataSource = value; }
        }

        [XmlIgnore]
        public bool HasPreferredDuplicate
        {
            get
            {
                return this.PreferredDuplicate != null;
            }
        }

        public virtual string SourceIdentifier
        {
            get
            {
                if (Type == SourceType.Offline)
                {
                    Test();
                    return sourceIdentifier = null;
                }

                if (sourceIdentifier == null)
                {
                    Guid unauthSiteID = Guid.Empty;
                    string serverName = "";
                    if (Type == SourceType.Dicom)
                    {
                        sourceIdentifier = String.Format("{0}{1}", this.AETitle, this.IPAddress);
                    }
                    else if (this.Type == SourceType.NovaPacsLite)
                    {
                        sourceIdentifier = String.Format("{0}{1}", this.IPAddress, this.Port);
                    }
                    else if (this.Type == SourceType.DicomPassThrough)
                    {
                        //No way to access the GUID before authentication therefore use the storage AE title and address
                        DicomPassthroughStorageSettings storageSettings = (DicomPassthroughStorageSettings)StorageSettingsResolver.ResolveStorageSettings(StorageTypeInfo);
                        sourceIdentifier = String.Format("{0}{1}", storageSettings.DicomAETitle, storageSettings.DicomAddress);
                    }
                    else
                    {
                        if (Status != DataSourceStatus.Unavailable)
                        {
                            try
                            {
                                this.Test();
                                unauthSiteID = GetUnauthenticatedSecurityData<IAuthentication>(
                                    Meltavex.Security.ServiceNames.SecurityAuthentication.ToString()).GetAuthenticatingSystemID();
                            }
                            catch
                            {
                                return sourceIdentifier = null;
                            }
                            try
                            {
                                IServerDiagnostics diag = RemotingHelper.GetRemoteObject<IServerDiagnostics>(
                                  Meltavex.Instrumentation.ServiceNames.ApplicationDiagnostics.ToString(),
                                        this.IPAddress, this.Port);
                                serverName = diag.GetServerName();
                            }
                            catch
                            {
                                serverName = "";
                            }
                            sourceIdentifier = String.Format("{0}{1}", unauthSiteID, serverName);
                        }
                    }
                }
                return sourceIdentifier;
            }
        }

        [XmlIgnore]
        public ToolConfiguration[] ToolConfigurations
        {
            get { return _toolConfigs.ToArray(); }
        }

        /// <summary>
        /// Gets or sets the monitor object for this data source
        /// </summary>
        [XmlIgnore]
        public IDataSourceMonitor Monitor
        {
            get { return this._monitor; }
            set { this._monitor = value; }
        }

        /// <summary>
        /// Gets an IClientPatientData interface used as a conduit to the IPatientData service (or an offline 
        /// directory)
        /// </summary>
        [XmlIgnore]
        public virtual IClientPatientData PatientData
        {
            get
            {
                this.PrepareForRemoteCall();
                return this.GetClientPatientData();
            }
        }

        /// <summary>
        /// Gets an ClientPatientDataHelper object used to support the IClientPatientData interface   
        /// </summary>
        [XmlIgnore]
        public virtual UnitTestHelpers.ClientPatientDataHelper PatientDataHelper
        {
            get
            {
                return _ClientPatientDataHelper;
            }
        }

        #region Logging
        /// <summary>
        /// Logging object that manages the gathering of trace and log information from the server and
        /// sends the events back to the server.
        /// </summary>
        public Meltavex.Instrumentation.Logging Logging
        {
            get { return _logging; }
        }

        /// <summary>
        /// Gets an LoggingHelper object used to support the Logging interface   
        /// </summary>
        [XmlIgnore]
        public virtual UnitTestHelpers.LoggingHelper LoggingHelper
        {
            get
            {
                return new UnitTestHelpers.LoggingHelper(_logging);
            }
        }

        #endregion

        /// <summary>
        /// Get the location of the best site to use for integration, based on ip address of the client.
        /// The "best" is determined by the Physical Network address of the integration point
        /// </summary>
        /// <param name="serverAddress">The IP address of the client that want's an IntegrationPoint.
        ///   Currently, the defined host name is used to lookup the IP address, and the IP address is
        ///   used.  When the IP site list item is supported, it will be used instead of the Host name.
        /// </param>
        /// <returns>IntegrationPoint for the best site to use, or the Publishing Site if no sites match</returns>
        public Meltavex.PACS.Services.IntegrationPoint GetBestIntegrationPoint(String serverAddress)
        {
            ISiteData siteData = GetMeltavexServiceInterface<ISiteData>();
            return siteData.GetBestIntegrationPoint(serverAddress);
        }

        /// <summary>
        /// Gets an interface to a service on the remote server
        /// </summary>
        /// <typeparam name="TRequestedInterface">The type of interface</typeparam>
        /// <returns>The requested interface</returns>
        public virtual TRequestedInterface GetMeltavexServiceInterface<TRequestedInterface>()
        {
            if (this.Type == SourceType.NovaPacs || this.Type == SourceType.DicomPassThrough)
            {
                this.PrepareForRemoteCall();
                lock (_proxyCache)
                {
                    object cachedProxy;
                    if (_proxyCache.TryGetValue(typeof(TRequestedInterface), out cachedProxy))
                    {
                        return (TRequestedInterface)cachedProxy;
                    }
                    TRequestedInterface ret = RemoteServices.GetMeltavexServiceInterface<TRequestedInterface>(
                        this.IPAddress, this.Port);
                    _proxyCache[typeof(TRequestedInterface)] = ret;
                    return ret;
                }
            }
            else
            {
                throw new NotSupportedException(string.Format(Strings.FunctionalityOnlySupportedByXSources, SourceType.NovaPacs.ToString()));
            }
        }

        /// <summary>
        /// Get unauthenticated data from the authentication server.  These interfaces are only available before
        /// authentication succeeds.
        /// </summary>
        /// <typeparam name="RequestedInterface">The type of interface to retrieve</typeparam>
        /// <param name="objectType">The type of object to retrieve</param>
        /// <returns>The object that can be casted to an instance of RequestedInterface</returns>
        public RequestedInterface GetUnauthenticatedSecurityData<RequestedInterface>(string objectType)
        {
            try
            {
                return (RequestedInterface)RemotingHelper.GetRemoteObject<RequestedInterface>(
                    objectType, this.IPAddress, this.Port);
            }
            catch (Exception e)
            {
                throw new Exception(e.Message);
            }
        }
        #endregion // Methods

        #region Properties
        public string SourceName
        {
            get { return this._sourceName; }
            set
            {
                string prevName = _sourceName;
                this._sourceName = value;

                StudyBrowserIncomingMediator.Instance.NotifyColleagues(
                    StudyBrowserIncomingMessages.DataSourceNameChanged,
                    new Meltavex.Pacs.StudyBrowserView.Messages.MessageDataTypes.StatusBar.DataSourceNameChange()
                    {
                        OldName = prevName,
                        NewName = _sourceName,
                    },
                    true);
            }
        }

        public override string IPAddress
        {
            get { return base.IPAddress; }
            set
            {
                if (base.IPAddress != value)
                {
                    base.IPAddress = value;
                    OnConnectionPropertyChanged();
                }
            }
        }

        public override UInt16 Port
        {
            get { return base.Port; }
            set
            {
                if (base.Port != value)
                {
                    base.Port = value;
                    OnConnectionPropertyChanged();
                }
            }
        }

        public DataSource.SourceType Type
        {
            get { return this._type; }
            set
            {
                if (this._type != value)
                {
                    this._type = value;
                    this.CreateDefaultPermissions();
                    OnConnectionPropertyChanged();
                }
            }
        }

        public String AETitle
        {
            get { return this._aeTitle; }
            set
            {
                if (this._aeTitle != value)
                {
                    this._aeTitle = value;
                    OnConnectionPropertyChanged();
                }
            }
        }

        public bool ClientRequested
        {
            get { return this._useClientSidePacsCompression; }
            set { this._useClientSidePacsCompression = value; }
        }
           
        public bool RequestCompressionRatio
        {
            get { return this._clientRequestedPacsServerCompression; }
            set { this._clientRequestedPacsServerCompression = value; }
        }

        public byte RetrievalCompressionRatio
        {
            get { return this._retrievalCompressionRatio; }
            set { this._retrievalCompressionRatio = value; }
        }

        [XmlIgnore]
        public int ConnectionSpeed
        {
            get
            {
                return _connectionSpeed;
            }
            private set
            {
                int previousSpeed = _connectionSpeed;
                _connectionSpeed = value;
                int previousSpeedInMBytes = previousSpeed/1024;
                int newSpeedInMBytes = _connectionSpeed/1024;
                
                if ((previousSpeedInMBytes <= 10 && newSpeedInMBytes > 10) || (previousSpeedInMBytes > 10 && newSpeedInMBytes <= 10))
                {
                    UpdateStatusBar();
                }
            }
        }

        [XmlIgnore]
        public bool Cache
        {
            get { return this._cacheCurrentIPRange; }
            set { this._cacheCurrentIPRange = value; }
        }

        public bool StreamImages
        {
            get { return this._allowCheckedStreaming; }
            set { this._allowCheckedStreaming = value; }
        }

        public bool UseStoredCredential
        {
            get
            {
                return this._rememberCredentials;
            }
            set
            {
                this._rememberCredentials = value;
                if (!this._rememberCredentials)
                {
                    this.StoredUserName = null;
                }
            }
        }

        [XmlIgnore]
        public bool AllowAutoLoginWithStoredCredentials
        {
            get { return this._allowAutoLoginWithStoredCredentials; }
            private set { this._allowAutoLoginWithStoredCredentials = value; }
        }

        [XmlIgnore]
        public bool ForceAuthenticationAttempt
        {
            get { return this._forceAuthenticationAttempt; }
            set { this._forceAuthenticationAttempt = value; }
        }

        public string StoredUserName
        {
            get { return this._storedUserName; }
            set { this._storedUserName = value; }
        }

        /// <summary>
        /// Gets and sets the status of the data source
        /// </summary>
        [XmlIgnore]
        public DataSourceStatus Status
        {
            get { return this._dataSourceStatus; }
            set
            {
                if (this._dataSourceStatus != value)
                {
                    this._dataSourceStatus = value;
                    if (!_suppressNotification)
                    {
                        this.SetConnectionStatus();
                    }
                }
            }
        }
        private void SetConnectionStatus()
        {
            this.OnStatusChanged();
            this.UpdateStatusBar();
        }

        private void UpdateStatusBar()
        {
            if (this.SourceName != Strings.DefaultOfflineDSName)
            {
                StudyBrowserIncomingMediator.Instance.NotifyColleagues(StudyBrowserIncomingMessages.DataSourceStatusChanged,
                    new Meltavex.Pacs.StudyBrowserView.Models.StatusBar.DataSourceStatus()
                    {
                        DataSourceName = this.SourceName,
                        DataSourceStatusIcon = GetStatusBarIcon(),
                        Enabled = (this.Status != DataSourceStatus.Disabled)
                    },
                    true);
            }
        }

        /// <summary>
        /// Tells the study browser whether extended queries are allowed for this data source
        /// </summary>
        private void UpdateExtendedQuerySupport()
        {
            try
            {
                bool hasPermission = UserPermissions.IsAuthorized<NovaPacsPermission>(NovaPacsPermission.ExtendedQueries);
                ISiteData siteData = GetMeltavexServiceInterface<ISiteData>();
                string exchangeAddress = ((INovaExchangeSettings)siteData).NovaExchangeAddress;
                int exchangePort = ((INovaExchangeSettings)siteData).NovaExchangePort;
                bool exchangeConfigured = ConnectPoint.GetConnectionType(exchangeAddress) != ConnectPoint.ConnectionTypes.None && exchangePort != 0;

                DataSourceAllowExtendedQueriesMessage message = new DataSourceAllowExtendedQueriesMessage()
                {
                    AllowExtendedQueries = hasPermission & exchangeConfigured,
                    DataSource = SourceName
                };
                StudyBrowserIncomingMediator.Instance.NotifyColleagues(StudyBrowserIncomingMessages.DataSourceAllowExtendedQueries, message, true);
            }
            catch (RemotingException ex)
            {
                Trace.WriteLine(string.Format("Unable to get nova exchange settings for {0}: {1}", SourceName, ex.Message));
            }
        }

        /// <summary>
        /// Gets the status bar icon matching the current status and connection speed
        /// </summary>
        public string GetStatusBarIcon()
        {
            string icon = "";
            switch (Status)
            {
                case DataSourceStatus.Unavailable:
                case DataSourceStatus.Disabled:
                    icon = "pack://application:,,,/Meltavex.Pacs.StudyBrowserView;component/Resources/DataSourceStatusIcons/unavailable.png";
                    break;
                case DataSourceStatus.OK:
                    if (ConnectionSpeed / 1024 <= 10)
                    {
                        icon = "pack://application:,,,/Meltavex.Pacs.StudyBrowserView;component/Resources/DataSourceStatusIcons/poorconnection.png";
                    }
                    else
                    {
                        icon = "pack://application:,,,/Meltavex.Pacs.StudyBrowserView;component/Resources/DataSourceStatusIcons/connected.png";
                    }
                    break;
                case DataSourceStatus.NotAuthenticated:
                    icon = "pack://application:,,,/Meltavex.Pacs.StudyBrowserView;component/Resources/DataSourceStatusIcons/disconnected.png";
                    break;
                case DataSourceStatus.Unknown:
                    icon = "pack://application:,,,/Meltavex.Pacs.StudyBrowserView;component/Resources/DataSourceStatusIcons/unknown.png";
                    break;
            }
            return icon;
        }

        /// <summary>
        /// Gets or sets whether this is a server data source.
        /// </summary>
        [XmlIgnore]
        public bool IsServerDataSource
        {
            get { return this._isUserCreationDataSource; }
            set { this._isUserCreationDataSource = value; }
        }

        /// <summary>
        /// Gets the info on where the study is stored.
        /// </summary>
        [XmlIgnore]
        public StorageTypeInfo StorageTypeInfo
        {
            get { return _storageTypeInfo; }
            set { _storageTypeInfo = value; }
        }

        /// <summary>
        /// Gets the name of the user from the authentication information
        /// </summary>
        public string UserName
        {
            get
            {
                if (this.AuthToken == null)
                {
                    return System.Environment.UserName;
                }
                else
                {
                    return this.AuthToken.UserInformation.UserName;
                }
            }
        }

        /// <summary>
        /// Gets the ID of the user from the authentication information
        /// </summary>
        public int UserID
        {
            get
            {
                if (this.AuthToken == null)
                {
                    return 0;
                }
                else
                {
                    return this.AuthToken.UserInformation.UserID;
                }
            }
        }

        public bool Authenticated
        {
            get
            {
                return (Type != SourceType.NovaPacs &&
                    Type != SourceType.DicomPassThrough) ||
                    (this.AuthToken != null && AuthenticationHelper.IsValid(this.AuthToken, false));
            }
        }

        public bool RequiresAuthentication
        {
            get
            {
                return Type == SourceType.NovaPacs || Type == SourceType.DicomPassThrough;
            }
        }

        /// <summary>
        /// Gets whether this datasource should try to
        /// authenticate right now.
        /// </summary>
        public bool ShouldTryAuthentication
        {
            get
            {
                if (this.Authenticated)
                    return false;

                if (this._sourceName == Strings.DefaultOfflineDSName)
                    return false;

                if (Automated)
                    return false;

                if (this.Status == DataSourceStatus.Disabled ||
                    this.Status == DataSourceStatus.Unavailable ||
                    this.Status == DataSourceStatus.NotAuthenticated)
                {
                    if (this.Status == DataSourceStatus.NotAuthenticated)
                    {
                        if ((!this.HasAcceptedLicenseAgreement) &&
                             this.RequiresAuthentication && (!this.UserCanceledAuthentication))
                        {
                            return true;
                        }
                        this.Status = DataSourceStatus.Unavailable;
                    }

                    return false;
                }

                if (this.RequiresAuthentication && !this.UserCanceledAuthentication)
                {
                    return true;
                }

                return false;
            }
        }

        /// <summary>
        /// Gets the list of permission types that the user has
        /// </summary>
        public PermissionSet UserPermissions
        {
            get
            {
                if (this._permissions == null)
                {
                    if (this.Type == SourceType.NovaPacs ||
                        Type == SourceType.DicomPassThrough)
                    {
                        this._permissions = this.GetMeltavexServiceInterface<IAuthorization>().GetPermissions();
                    }
                }

                return this._permissions ?? DataSource._defaultPermissions;
            }
        }

        /// <summary>
        /// Gets the default permission set
        /// </summary>
        public static PermissionSet DefaultPermissions
        {
            get
            {
                return DataSource._defaultPermissions;
            }
        }

        public bool IsTeachingFileServer
        {
            get
            {
                if (!_isTeachingFileServer.HasValue)
                {
                    try
                    {
                        ITeachingFileMapData interfaceObj = GetMeltavexServiceInterface<ITeachingFileMapData>();
                        string result = interfaceObj.GetReportHTML(@"echo");
                        if (interfaceObj == null)
                        {
                            _isTeachingFileServer = false;
                        }
                        else
                        {
                            _isTeachingFileServer = true;
                        }
                    }
                    catch (RemotingException ex)
                    {
                        _isTeachingFileServer = false;
                    }
                    catch (NotSupportedException ex)
                    {
                        _isTeachingFileServer = false;
                    }
                    catch (Exception ex)
                    {
                        Logging.Error("Unable to get teaching file service interface", ex);
                    }
                }

                return _isTeachingFileServer ?? false;
            }
        }

        public virtual bool MultiSourcePatientMatchingEnabled
        {
            get
            {
                if (!Authenticated) return false;

                if (_multiSourcePatientMatching == null)
                {
                    try
                    {
                        IArchiveData interfaceObj = GetMeltavexServiceInterface<IArchiveData>();
                        _multiSourcePatientMatching = interfaceObj.EnableMultiSourcePatientMatching;
                    }
                    catch (RemotingException ex)
                    {
                        _multiSourcePatientMatching = false;
                    }
                    catch (NotSupportedException ex)
                    {
                        _multiSourcePatientMatching = false;
                    }
                    catch (Exception ex)
                    {
                        Logging.Error("Unable to get Multi Source Patient Matching setting.", ex);
                    }
                }

                return _multiSourcePatientMatching ?? false;
            }
        }

        /// <summary>
        /// Gets the ClientPatientData interface to the given PACS service,
        /// or an offline source in the case that Type is Offline
        /// </summary>
        /// <returns>An IClient patient data interface to the PACS service</returns>
        private ClientPatientData GetClientPatientData()
        {
            if (this._clientPatientData == null)
            {
                switch (this.Type)
                {
                    case SourceType.NovaPacs:
                        this._clientPatientData = new NovaPacsPatientData(this);
                        break;
                    case SourceType.Dicom:
                        this._clientPatientData = new DicomPatientData(this);
                        break;
                    case SourceType.Offline:
                        this._clientPatientData = new OfflinePatientData();
                        break;
                    case SourceType.DicomPassThrough:
                        this._clientPatientData = new ClientDicomPassThroughPatientData(this, this.StorageTypeInfo.ID);
                        break;
                    case SourceType.NovaPacsLite:
                        this._clientPatientData = new FileServerDataSource(this);
                        break;
                    default:
                        throw new NotSupportedException(string.Format(Strings.DataSource0002, this.Type.ToString()));
                }
                this._clientPatientData.AsynchronousError += OnAsynchronousError;
            }
            return this._clientPatientData;
        }

        protected void OnConnectionPropertyChanged()
        {
            // Something changed our connectivity so clear any previous authentication
            this.Logout();

            this._clientPatientData = null;
            this._license = null;
            this._proxyCache.Clear();

            // Recreate a new Logging object and dispose of the old one
            // if it is NOT a 'Default' Logging object
            if (_logging != null && _logging != Logging.Default)
            {
                _logging.Dispose();
            }

            // Check to see if the data source is a PACS server and set IP address accordingly
            if (Type == SourceType.NovaPacs)
            {
                _logging = new Logging(new BasicInstrumentationManager(this.IPAddress, Port), this.AuthToken);
            }
            else
            {
                _logging = new Logging(new BasicInstrumentationManager(), this.AuthToken);
            }
        }

        /// <summary>
        /// Gets and sets the authentication token
        /// </summary>
        [XmlIgnore]
        public AuthenticationToken AuthToken
        {
            get { return this._authToken; }
            private set
            {
                if (this._authToken != value)
                {
                    this._authToken = value;

                    // Tell the logging object about the authentication
                    this._logging.AuthenticationToken = this._authToken;
                }
            }
        }

        [XmlIgnore]
        public bool HasAcceptedLicenseAgreement
        {
            get
            {
                return this.Type != SourceType.NovaPacs && this.Type != SourceType.DicomPassThrough ? true :
                         this.Authenticated && ((IUserProducts)GetMeltavexServiceInterface<IUserData>()).GetLicenseAgreementAcceptance();
            }
            set
            {
                if ((this.Type == SourceType.NovaPacs || this.Type == SourceType.DicomPassThrough) && this.Authenticated)
                {
                    ((IUserProducts)GetMeltavexServiceInterface<IUserData>()).SetLicenseAgreementAcceptance(value);
                }
            }
        }

        /// <summary>
        /// Gets whether this authentication has expired
        /// </summary>
        [XmlIgnore]
        public bool AuthenticationExpired
        {
            get { return this._authenticationExpired; }
            private set { this._authenticationExpired = value; }
        }

        /// <summary>
        /// Gets/sets the saved authentication data
        /// </summary>
        [XmlIgnore]
        public UserAuthenticationSavedData SavedAuthenticationData
        {
            get { return this._authenticationSavedData; }
            set { this._authenticationSavedData = value;  }
        }

        public event StatusChangedHandler StatusChanged
        {
            add { _statusChanged = (StatusChangedHandler)Delegate.Combine(_statusChanged, value); }
            remove { _statusChanged = (StatusChangedHandler)Delegate.Remove(_statusChanged, value); }
        }
        #endregion // Properties

        #region PropertyChanged event

        /// <summary>
        /// Called when the data source status changes
        /// </summary>
        protected void OnStatusChanged()
        {
            if (_statusChanged != null)
            {
                _statusChanged(this);
            }
        }

        protected void OnAsynchronousError(string message, Exception ex)
        {
            if (_monitor != null)
            {
                _monitor.AsynchronousError(this, message, ex);
            }
        }

        /// <summary>
        /// Called when authentication fails on a data source.
        /// </summary>
        protected void OnAuthenticationRequired()
        {
            this.Authenticate();
        }

        /// <summary>
        /// Called when the authentication for this data source is about to expire
        /// </summary>
        protected void OnAuthenticationExpiring()
        {
            // Let the rest of the application know that the data defined by this pacs server
            // is about to be removed.
            if (_monitor != null)
            {
                _monitor.AuthenticationExpiring(this);
            }
        }

        /// <summary>
        /// Called when the authentication for this data source has expired.  This will only happen if the user leaves the
        /// app open past the expiration of the authentication token and then returns to use the app
        /// </summary>
        protected void OnAuthenticationExpired()
        {
            this.AuthenticationExpired = true;
            // Let the rest of the application know that the data defined by this pacs server
            // is about to be removed.
            if (_monitor != null)
            {
                _monitor.AuthenticationExpired(this);
            }
            this.AuthenticationExpired = false;
        }
        #endregion // PropertyChanged event

        [XmlIgnore]
        public DateTime LastQueryOptionsTime
        {
            get { return _lastQueryOptionsTime; }
            set { _lastQueryOptionsTime = value; }
        }

        public Delegate[] StatusChangedInvocationList()
        {
            if (_statusChanged != null)
            {
                return _statusChanged.GetInvocationList();
            }

            return new Delegate[0];
        }

        private void CreateDefaultPermissions()
        {
            _defaultPermissions = new PermissionSet();
            List<String> permissions = new List<String>();

            // User should always be allowed to change their theme
            permissions.Add(NovaPacsPermission.CustomizeInterface.ToString());
            permissions.Add(NovaPacsPermission.ChangePassword.ToString());
            permissions.Add(NovaPacsPermission.ManageLocalData.ToString());
            permissions.Add(NovaPacsPermission.ManagePreferences.ToString());
            permissions.Add(NovaPacsPermission.CDBurning.ToString());
            permissions.Add(NovaPacsPermission.RelevantStudies.ToString());
            permissions.Add(NovaPacsPermission.ManageTransmittal.ToString());
            permissions.Add(NovaPacsPermission.CreateAnId.ToString());
            if (this._type == SourceType.Dicom)
            {
                permissions.Add(NovaPacsPermission.DicomBurning.ToString());
            }
            if (this._type == SourceType.Offline)
            {
                permissions.Add(NovaPacsPermission.DicomSend.ToString());
                permissions.Add(NovaPacsPermission.Anonymize.ToString());
            }

            _defaultPermissions.Permissions = permissions.ToArray();
        }

        public ToolConfiguration[] GetCustomToolData()
        {
            return _toolConfigs.ToArray();
        }

        public void WaitUntilFullyAuthenticated()
        {
            if (this.Authenticated && this.Status == DataSourceStatus.NotAuthenticated)
            {
                for (int i = 0; i < 100 && this.Status == DataSourceStatus.NotAuthenticated; ++i)
                {
                    System.Windows.Forms.Application.DoEvents();
                    Thread.Sleep(100);
                }
            }
        }

        /// <summary>
        /// Makes sure the data source is authenticated and attaches the authentication token before a remote call.
        /// </summary>
        public void PrepareForRemoteCall()
        {
            try
            {
                DataSourceStatus oldStatus = this._dataSourceStatus;

                lock (this._authenticating)
                {
                    this._suppressNotification = true;
                    if (!this.Authenticated)
                    {
                        this.Authenticate();
                    }
                    if (this.AuthToken != null)
                    {
                        AuthenticationHelper.Attach(this.AuthToken);
                    }
                    this._suppressNotification = false;
                }

                if (this._dataSourceStatus != oldStatus)
                {
                    this.SetConnectionStatus();
                }
            }
            catch (Exception err)
            {
                Logging.Error("Error while preparing for remoting call", ErrorSeverity.Critical, err);
                throw;
            }
        }

        /// <summary>
        /// Called when the Security.Login has expired.  Sets the status indicator and logs out
        /// </summary>
        /// <param name="ignored">Required by the .net framework</param>
        private void expireSession(Object ignored)
        {
            this.OnAuthenticationExpiring();

            // Log out
            this.Logout();

            // Set the Cancel Flag so autologin will not attempt on a timed our session
            this.UserCanceledAuthentication = true;
            
            this.OnAuthenticationExpired();
        }

        /// <summary>
        /// A callback used to get the custom tool data from the server.
        /// </summary>
        /// <param name="ignored">This value is ignored</param>
        private void getToolConfigurations(Object ignored)
        {
            try
            {
                IToolConfigurationStore configStore = RemotingHelper.GetRemoteObject<IToolConfigurationStore>(
                        "ToolConfigurationStore", this.IPAddress,
                        this.Port);
                if (configStore != null && this.AuthToken != null && this.AuthToken.UserInformation != null)
                {
                    _toolConfigs.Clear();
                    String authorizingProduct = this.AuthToken.UserInformation.AuthorizingProduct;

                    //Get the tools that are specific to this user
                    foreach (ToolConfiguration tool in configStore.GetToolConfigurations(authorizingProduct))
                    {
                        if (tool != null)
                        {
                            tool.ToolIdentifier = String.Format("{0}_{1}", this.SourceIdentifier, tool.DisplayName);
                            tool.SourceIdentifier = this.SourceIdentifier;
                            tool.SourceName = this.SourceName;
                            _toolConfigs.Add(tool);
                        }
                    }

                }
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Reads the specifc tool data from the server
        /// </summary>
        public void StartToolConfigurationTimer()
        {
            if (_localizationTimer != null)
            {
                _localizationTimer.Dispose();
                _localizationTimer = null;
            }

            _toolConfigs.Clear();
            if (this.Status == DataSourceStatus.OK)
            {
                _localizationTimer = new Timer(new TimerCallback(this.getToolConfigurations), null,
                    TimeSpan.FromMinutes(0), TimeSpan.FromMinutes(60));
            }
        }
        #region CustomToolConfiguration
        /// <summary>
        /// Handles a change of a data source's status
        /// </summary>
        public delegate void StatusChangedHandler(DataSource source);
        #endregion //CustomToolConfiguration

        [XmlIgnore]
        public bool UserCanceledAuthentication
        {
            get { return _cancelAuthentication; }
            set { _cancelAuthentication = value; }
        }

        public interface IDataSourceMonitor
        {
            AuthenticationToken Authenticate(DataSource dataSource, bool autoLogin);
            void AuthenticationExpiring(DataSource dataSource);
            void AuthenticationExpired(DataSource dataSource);
            void AsynchronousError(DataSource dataSource, string message, Exception ex);
        }
    }
}
