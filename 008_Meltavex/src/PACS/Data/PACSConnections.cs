/*
 * Holds the connection settings and file locations for a PACS client: archive endpoints with
 * address and port, a primary connection that can keep a stored user name, duplicate data-source
 * entries, and the saved data-source lists. PACSConnections groups a primary connection, an image
 * cache and duplicate sources, and is written to XML with XmlSerializer. Its path properties, like
 * those of SavedDataSources, switch to the deployment data directory when the application is
 * network-deployed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Xml.Serialization;
using System.Windows;
using Meltavex.Common.Configuration;
using System.Deployment.Application;

namespace Meltavex.PACS.Data
{
    /// <summary>
    /// Network endpoint of an archive; with the parameterless constructor it starts at the loopback
    /// address on port 4000.
    /// </summary>
    public class DatasetArchive
    {
        #region Instance Variables
        private string m_name;
        /// <summary>
        /// Loopback address default, kept when only the parameterless constructor is used.
        /// </summary>
        private string m_ipAddress = "127.0.0.1";
        private ushort m_port = 4000;
        #endregion

        #region Constructors
        /// <summary>
        /// The address goes straight into the field, while the port is set through the virtual Port
        /// property, so a derived class's Port setter runs during construction.
        /// </summary>
        public DatasetArchive( string address, ushort port )
        {
            m_ipAddress = address;
            Port = port;
        }

        public DatasetArchive()
        { }
        #endregion

        #region Properties
        public string Name
        {
            get { return m_name; }
            set { m_name = value; }
        }

        public virtual string IPAddress
        {
            get { return m_ipAddress; }
            set { m_ipAddress = value; }
        }

        public virtual ushort Port
        {
            get { return m_port; }
            set { m_port = value; }
        }
        #endregion
    }

    /// <summary>
    /// Adds the stored-credential settings to an archive endpoint.
    /// </summary>
    public class PrimaryConnection : DatasetArchive
    {
        #region Instance Variables
        private bool _useStoredCredential = false;
        private string _storedUserName;
        #endregion

        #region Constructors
        public PrimaryConnection() : base()
        { }
        #endregion

        #region Properties
        /// <summary>
        /// Turning the flag off also clears StoredUserName; turning it on leaves the name
        /// unchanged.
        /// </summary>
        public bool UseStoredCredential
        {
            get { return _useStoredCredential; }
            set 
            { 
                _useStoredCredential = value;
                // Clearing here keeps a user name from staying set while stored credentials are
                // off.
                if (!_useStoredCredential)
                {
                    StoredUserName = null;
                }
            }
        }
        /// <summary>
        /// By itself is not encrypted.
        /// </summary>
        public string StoredUserName
        {
            get { return _storedUserName; }
            set { _storedUserName = value; }
        }
        #endregion
    }

    /// <summary>
    /// A duplicate data-source entry made of an Id and an Address.
    /// </summary>
    public class AssignedDuplicateDatasource
    {
        #region Instance Variables
        /// <summary>
        /// Both fields start as empty strings rather than null until set.
        /// </summary>
        private string m_Id = "";
        private string m_Address = "";

        #endregion
        #region Constructors
        public AssignedDuplicateDatasource()
            : base()
        { }

        #endregion
        #region Properties
        public string Id
        {
            get { return m_Id; }
            set { m_Id = value; }
        }
        public string Address
        {
            get { return m_Address; }
            set { m_Address = value; }
        }

        #endregion
    }

    /// <summary>
    /// The set of connections saved to and loaded from PACSConnections.xml.
    /// </summary>
    public class PACSConnections
    {
        #region Instance Variables
        private PrimaryConnection _PrimaryConnection;
        private DatasetArchive _ImageCache;
        /// <summary>
        /// Starts as an empty list; the setter can replace it, including with null.
        /// </summary>
        private List<AssignedDuplicateDatasource> m_AssignedDuplicates = new List<AssignedDuplicateDatasource>();
        #endregion
        #region Constructors
        public PACSConnections()
        {
        }
        #endregion
        #region Properties
        public PrimaryConnection PrimaryConnection
        {
            get { return _PrimaryConnection; }
            set { _PrimaryConnection = value; }
        }
        public DatasetArchive ImageCache
        {
            get { return _ImageCache; }
            set { _ImageCache = value; }
        }
        public List<AssignedDuplicateDatasource> AssignedDuplicates
        {
            get { return m_AssignedDuplicates; }
            set { m_AssignedDuplicates = value; }
        }

        /// <summary>
        /// The full path to the file for the PACSConnections xml file
        /// </summary>
        public static string FullPath
        {
            get
            {
                // Uses the roaming user folder unless the application is network-deployed, in
                // which case the deployment data directory is used.
                var dir = Settings.RoamingUserFolder;
                if (ApplicationDeployment.IsNetworkDeployed)
                {
                    dir = ApplicationDeployment.CurrentDeployment.DataDirectory;
                }

                // Reading this property creates the folder if it is missing, so the path it
                // returns can be written to.
                Directory.CreateDirectory(dir);
                var dest = Path.Combine(dir, "PACSConnections.xml");
                return dest;
            }
        }

        /// <summary>
        /// The full path to the file for the PACSConnections xml file
        /// </summary>
        public static string SharedFullPath
        {
            get
            {
                // Unlike FullPath, this property creates no folder and falls back to the
                // executable's directory instead of the roaming folder.
                if (ApplicationDeployment.IsNetworkDeployed)
                {
                    return Path.Combine(ApplicationDeployment.CurrentDeployment.DataDirectory, "PACSConnections.xml");
                }
                else
                {
                    return Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "PACSConnections.xml");
                }
            }
        }
        #endregion
        #region Methods
        public static void SavePreferredDatasourcesTo( PACSConnections preferredSources, string filePath )
        {
            // FileMode.Create replaces any existing file, so the previous contents are lost even
            // if serialization then fails partway through.
            using( Stream saveResultsStream = new FileStream( filePath, FileMode.Create ) )
            {
                // The serializer is built from the runtime type, so a derived instance is written
                // with its own members; a null argument throws here after the file has already
                // been created or emptied.
                var serializer = new XmlSerializer(preferredSources.GetType());
                serializer.Serialize(saveResultsStream, preferredSources);
            }
        }
        #endregion
    }

    /// <summary>
    /// The data-source lists saved to DataSources.xml, with public fields that XmlSerializer reads
    /// and writes.
    /// </summary>
    public class SavedDataSources
    {
        public DataSource[] Sources;
        public DataSourceUserPreferences[] ServerSourcePreferences;
        public DataSource Archive;
        /// <summary>
        /// Index of the selected source; nothing in this class checks it against the length of
        /// Sources.
        /// </summary>
        private int _selectedDSIndex;

        /// <summary>
        /// The full path to the datasources.xml where this file was previousy stored in the user\appdata\roaming folder.
        /// This is only necessary because we need to be able to upgrade server sources that were stored in this location
        /// to the new CacheSyncService location that we have created.
        /// </summary>
        public static string OldUserFolderDatasourcesXmlPath
        {
            get
            {
                // Same folder rule as PACSConnections.FullPath, including creating the folder, but
                // for DataSources.xml.
                var dir = Settings.RoamingUserFolder;
                if (System.Deployment.Application.ApplicationDeployment.IsNetworkDeployed)
                {
                    dir = System.Deployment.Application.ApplicationDeployment.CurrentDeployment.DataDirectory;
                }

                Directory.CreateDirectory(dir);
                var dest = Path.Combine(dir, "DataSources.xml");
                return dest;
            }
        }

        /// <summary>
        /// The full path to the datasources.xml where applications hosting the client sync service
        /// can save the data source listings they have been configured with.
        /// </summary>
        public static string ClientSyncDatasourcesXmlPath
        {
            get 
            {
                // Network-deployed applications use the deployment data directory; otherwise the
                // file goes under CommonApplicationData, which all users of the machine share.
                if (System.Deployment.Application.ApplicationDeployment.IsNetworkDeployed)
                {
                    return Path.Combine(System.Deployment.Application.ApplicationDeployment.CurrentDeployment.DataDirectory, "DataSources.xml");
                }
                else
                {
                    // Three nested folder names below CommonApplicationData, then the file name.
                    return Path.Combine(Path.Combine(Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "MeltaVex"), "NovaPACS"), "ClientSyncService"), "DataSources.xml"); 
                }
            }
        }

        public int SelectedDSIndex
        {
            get { return _selectedDSIndex; }
            set { _selectedDSIndex = value; }
        }
        

        /// <summary>
        /// Runs once, before the first use of the type, so the folder for
        /// ClientSyncDatasourcesXmlPath exists before anything tries to save there.
        /// </summary>
        static SavedDataSources()
        {
            // The Client Sync Service provider will be the entity that ensures that this location exists, because every app will need this!
            string path = Path.GetDirectoryName(ClientSyncDatasourcesXmlPath);
            // CreateDirectory also creates any missing parent folders in the nested path.
            if(!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
        }
    }
}
