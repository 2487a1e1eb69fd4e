/*
 * Resolves the service names, data directories and binary path of the main and local PostgreSQL
 * instances, and stores state flags and the version string. In normal mode each instance is
 * resolved lazily on first access. The service name is read from the product settings, or a
 * default name is built, and the binary and data paths are parsed from that Windows service's
 * command line. In installation mode all values come from constructor arguments instead.
 * Integration-test instances read and write a 32-bit registry key of their own.
 */
using System;
using System.Linq;
using System.Text;
using Microsoft.Win32;
using System.IO;
using Meltavex.Common.Configuration;

namespace PostgreSQL.Data.Helper
{
    /// <summary>
    /// Read and manage the PostgreSQL settings. 
    /// On read, the settings are initialized from the registry. 
    /// On write, the registry is updated.
    /// </summary>
    public class PgSqlSettings
    {
        // Descriptions.
        public const string MainInstanceDescription = "Main";
        public const string LocalInstanceDescription = "Local";

        // Registry Key Names.
        const string PostgreSQLBinaryPathKeyName = "PostgreSQL Binary Path";
        const string MainDataDirectoryKeyName = "Data Location - Main";
        const string LocalDataDirectoryKeyName = "Data Location - Local";
        const string MainServiceKeyName = "Service Name - Main";
        const string LocalServiceKeyName = "Service Name - Local";
        const string MainStateKeyName = "State - Main";
        const string LocalStateKeyName = "State - Local";
        const string PostgreSqlVersionKeyName = "Current PostgreSQL Version";
        const string Settings32KeyPath = "Software\\Meltavex\\Database\\8.x";

        /// <summary>
        /// Also switches reads and writes to the 32-bit registry view.
        /// </summary>
        readonly bool _forIntegrationTests = false;
        bool _mainSettingsInitialized = false;
        bool _localSettingsInitialized = false;
        public readonly bool InstallationMode = false;
        /// <summary>
        /// Version text such as "9.2". It is part of every default service name.
        /// </summary>
        public readonly string MajorMinorText;

        string _mainServiceName = null;
        string _localServiceName = null;
        string _postgreSQLBinaryPath = null;
        string _mainDataDirectory = null;
        string _localDataDirectory = null;
        bool _pointInTimeRecoveryEnabled = false;

        /// <summary>
        /// Product settings for the "Database" product. Its Ubiquitous store holds the version,
        /// states and service names.
        /// </summary>
        readonly ProductSettings _settings = new ProductSettings("Database");

        /// <summary>
        /// Returns the PostgreSQL settings object, initialized from the registry.
        /// </summary>
        public PgSqlSettings()
        {
            // This will read in what the implemented version is to determine registry keys.
            MajorMinorText = _settings.Ubiquitous.GetString(PostgreSqlVersionKeyName, "9.2");
        }

        /// <summary>
        /// Returns a new PostgreSQL settings object. This settings is in Installation Mode
        /// and should be used to create the installation settings.
        /// </summary>
        public PgSqlSettings(bool forIntegrationTests, Version postgreSqlVersion, string binDirectory, string mainDataDirectory, string localDataDirectory)
        {
            // Installation mode sets both instances at once, so the lazy getters never look at the
            // registry.
            if (postgreSqlVersion == null)
                throw new NotSupportedException("A PostgreSQL version is required for installation mode.");

            _forIntegrationTests = forIntegrationTests;
            InstallationMode = true;
            MajorMinorText = string.Format("{0}.{1}", postgreSqlVersion.Major, postgreSqlVersion.Minor);
            // Uses default service names, because no service exists yet to read them from.
            InitializeSettings(true, binDirectory, GetDefaultServiceName(true), mainDataDirectory);
            InitializeSettings(false, binDirectory, GetDefaultServiceName(false), localDataDirectory);
        }

        /// <summary>
        /// True only for integration tests.
        /// </summary>
        bool WriteTo32BitRegistry { get { return _forIntegrationTests; } }

        #region Enums

        [Flags]
        public enum State
        {
            Undefined = 0,
            Installed = 1,
            Replicating = 2
        }

        #endregion

        #region Properties

        /// <summary>
        /// Returns the service name for the instance.
        /// </summary>
        /// <param name="main">Indicates whether the main or local instance should be returned.</param>
        public string GetServiceName(bool main)
        {
            if (main)
                return MainServiceName;
            else
                return LocalServiceName;
        }

        public string MainServiceName
        {
            get
            {
                // A null field triggers the registry lookup for the main instance. Once it
                // succeeds, later calls return the cached value.
                if (_mainServiceName == null)
                    InitializeSettings(true);

                return _mainServiceName;
            }
        }

        public string LocalServiceName
        {
            get
            {
                if (_localServiceName == null)
                    InitializeSettings(false);

                return _localServiceName;
            }
        }

        public string DBProductInstallPath
        {
            get
            {
                return _settings.ProductInstallPath;
            }
            set
            {
                // Integration tests store the path under the 32-bit key as "InstallPath" as well
                // as through the product settings.
                if (WriteTo32BitRegistry)
                    SaveSetting("InstallPath", value);
                else
                    _settings.ProductInstallPath = value;
            }
        }

        /// <summary>
        /// Returns the PostgreSQL binary path.
        /// </summary>
        public string PostgreSQLBinaryPath
        {
            get
            {
                // The binary path is shared by both instances. The lookup runs for the main
                // instance, and a later lookup of the local one overwrites it.
                if (_postgreSQLBinaryPath == null)
                    InitializeSettings(true);

                return _postgreSQLBinaryPath;
            }
        }

        /// <summary>
        /// Returns the main data directory.
        /// </summary>
        public string MainDataDirectory
        {
            get
            {
                if (_mainDataDirectory == null)
                    InitializeSettings(true);

                return _mainDataDirectory;
            }
        }

        /// <summary>
        /// Returns the data directory for the local instance.
        /// </summary>
        public string LocalDataDirectory
        {
            get
            {
                if (_localDataDirectory == null)
                    InitializeSettings(false);

                return _localDataDirectory;
            }
        }

        public string GetDataDirectory(bool main)
        {
            if (main)
                return MainDataDirectory;
            else
                return LocalDataDirectory;
        }

        /// <summary>
        /// Sets the main or local data directory. Used in installation mode.
        /// </summary>
        public void SetDataDirectory(bool main, string directoryName)
        {
            // In normal mode the directories come only from the service command line.
            if (!InstallationMode)
                throw new NotSupportedException("The data directory cannot be set because the settings are not in installation mode.");

            if (main)
                _mainDataDirectory = directoryName;
            else
                _localDataDirectory = directoryName;
        }

        public State GetState(bool main)
        {
            string stateKeyName = main ? MainStateKeyName : LocalStateKeyName;
            try
            {
                // The stored integer is cast straight to the flags enum, so 3 means Installed |
                // Replicating.
                return (State)_settings.Ubiquitous.GetInt(stateKeyName, (int)State.Undefined);
            }
            catch (Exception)
            {
                // A missing or unreadable value counts as Undefined.
                return State.Undefined;
            }
        }

        public void SetState(bool main, State state)
        {
            string stateKeyName = main ? MainStateKeyName : LocalStateKeyName;
            _settings.Ubiquitous.SetInt(stateKeyName, (int)state);
        }

        public bool PointInTimeRecoveryEnabled
        {
            get { return _pointInTimeRecoveryEnabled; }
            set { _pointInTimeRecoveryEnabled = value; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Only available in installation mode, this function writes the current 
        /// MajorMinorVersion to the registry.
        /// </summary>
        public void CommitMajorMinorVersion()
        {
            if (!InstallationMode)
                throw new NotSupportedException("The MajorMinorVersion may only be commited in InstallationMode.");

            SaveSetting(PostgreSqlVersionKeyName, MajorMinorText);
        }

        /// <summary>
        /// Returns the argument after " -D ". For example, `pg_ctl.exe runservice -N svc -D
        /// "C:\data" -w` gives C:\data. A quoted path ends at the closing quote, an unquoted one at
        /// the next space.
        /// </summary>
        internal static string GetDataPathFromService(string serviceCommand)
        {
            var indexStart = serviceCommand.IndexOf(" -D ") + 4;
            // A missing marker gives -1 + 4 = 3, so it fails this check. So does a marker that
            // starts before index 6.
            if (indexStart < 10)
                throw new ArgumentException("Could not find the data path.") { Data = { { "serviceCommand", serviceCommand } } };

            var indexEnd = ' ';
            if (serviceCommand[indexStart] == '"')
            {
                indexStart++;
                indexEnd = '"';
            }

            var length = serviceCommand.IndexOf(indexEnd, indexStart) - indexStart;
            return serviceCommand.Substring(indexStart, length);
        }

        /// <summary>
        /// Returns the directory that holds pg_ctl.exe, without its trailing separator. For
        /// example, C:\bin\pg_ctl.exe finds the file name at 7 and returns Substring(0, 6) =
        /// C:\bin. The quoted form "C:\bin\pg_ctl.exe" finds it at 8, shifts to start 1 and length
        /// 6, and gives the same result.
        /// </summary>
        internal static string GetBinaryPathFromService(string serviceCommand)
        {
            var indexEnd = serviceCommand.IndexOf("pg_ctl.exe");
            if (indexEnd < 1)
                throw new ArgumentException("Could not find the binary path.") { Data = { { "serviceCommand", serviceCommand } } };

            // Check for a leading quotation mark (").
            var indexStart = 0;
            if (serviceCommand[0] == '"')
            {
                indexStart++;
                indexEnd--;
            }
            return serviceCommand.Substring(indexStart, indexEnd - 1);
        }

        /// <summary>
        /// Reads the ImagePath value of the named service from the local machine's services key.
        /// </summary>
        static string GetServiceCommand(string serviceName)
        {
            var localMachine = Registry.LocalMachine;
            var system = localMachine.OpenSubKey("System");
            var currentControlSet = system.OpenSubKey("CurrentControlSet");
            var services = currentControlSet.OpenSubKey("Services");
            var service = services.OpenSubKey(serviceName);

            if (service == null)
                throw new ArgumentException("Could not find the designated service.") { Data = { { "ServiceName", serviceName } } };
            else
                return service.GetValue("ImagePath").ToString();
        }

        /// <summary>
        /// The pattern depends on the mode: integration tests get their own name, multi-tenant
        /// installs include the tenant, and otherwise the name is the version plus the instance
        /// description.
        /// </summary>
        internal string GetDefaultServiceName(bool main)
        {
            string instance = main ? MainInstanceDescription : LocalInstanceDescription;
            if (_forIntegrationTests)
                return string.Format("PostgreSQL {0} {1} - Integration)", MajorMinorText, instance);
            else if (ProductSettings.IsMultiTenant)
                return string.Format("PostgreSQL - {0} - {1} {2}", ProductSettings.Tenant, MajorMinorText, instance);
            else
                return string.Format("PostgreSQL {0} {1}", MajorMinorText, instance);
        }

        /// <summary>
        /// Prefers the service name saved in settings. If it is absent or empty, the default name
        /// is tried, and if that service cannot be found a generic exception is thrown. The paths
        /// are then parsed from the service command line.
        /// </summary>
        void InitializeSettings(bool isMain)
        {
            if (isMain && _mainSettingsInitialized)
                return;
            if (!isMain && _localSettingsInitialized)
                return;

            string serviceRegistryKeyName = isMain ? MainServiceKeyName : LocalServiceKeyName;

            string serviceName = null;
            string serviceCommand = null;
            if (SettingExists(serviceRegistryKeyName))
            {
                serviceName = GetStringSetting(serviceRegistryKeyName, string.Empty);
                if (!string.IsNullOrEmpty(serviceName))
                    serviceCommand = GetServiceCommand(serviceName);
            }

            if (string.IsNullOrEmpty(serviceName))
            {
                // Couldn't find settings for some reason.
                serviceName = GetDefaultServiceName(isMain);
                try
                {
                    serviceCommand = GetServiceCommand(serviceName);
                }
                catch (Exception)
                {
                    // The original lookup error is replaced, so only this message reaches the
                    // caller.
                    throw new Exception("The correct PostgreSQL settings could not be determined.");
                }
            }


            // We'll do a little clean up while we have access to the registry.
            string binaryPath = GetBinaryPathFromService(serviceCommand);
            string dataPath = GetDataPathFromService(serviceCommand);

            // The paths now come from the service command, so any stored binary path and data
            // directory keys are deleted.
            if (_settings.Ubiquitous.Exists(PostgreSQLBinaryPathKeyName))
                _settings.Ubiquitous.DeleteSetting(PostgreSQLBinaryPathKeyName);
            if (isMain && _settings.Ubiquitous.Exists(MainDataDirectoryKeyName))
                _settings.Ubiquitous.DeleteSetting(MainDataDirectoryKeyName);
            if (!isMain && _settings.Ubiquitous.Exists(LocalDataDirectoryKeyName))
                _settings.Ubiquitous.DeleteSetting(LocalDataDirectoryKeyName);

            InitializeSettings(isMain, binaryPath, serviceName, dataPath);
        }

        /// <summary>
        /// Stores values for one instance and marks it initialized, so the registry overload
        /// returns early from then on.
        /// </summary>
        void InitializeSettings(bool isMain, string postgresBinDirectory, string serviceName, string dataDirectory)
        {
            // Every value must be non-blank, or initialization fails with a
            // NullReferenceException.
            if (new string[] { postgresBinDirectory, serviceName, dataDirectory }.Any(string.IsNullOrWhiteSpace))
                throw new NullReferenceException();

            _postgreSQLBinaryPath = postgresBinDirectory;
            if (isMain)
            {
                _mainServiceName = serviceName;
                _mainDataDirectory = dataDirectory;
                _mainSettingsInitialized = true;
            }
            else
            {
                _localServiceName = serviceName;
                _localDataDirectory = dataDirectory;
                _localSettingsInitialized = true;
            }
        }

        bool SettingExists(string settingName)
        {
            // CreateSubKey opens the 32-bit settings key, creating it if needed, before the value
            // names are checked.
            if (WriteTo32BitRegistry)
                return RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32).CreateSubKey(Settings32KeyPath).GetValueNames().Contains(settingName);
            else
                return _settings.Ubiquitous.Exists(settingName);
        }

        string GetStringSetting(string settingName, string defaultValue)
        {
            if (WriteTo32BitRegistry)
                return RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32).CreateSubKey(Settings32KeyPath).GetValue(settingName, defaultValue) as string;
            else
                return _settings.Ubiquitous.GetString(settingName, defaultValue);
        }

        /// <summary>
        /// In integration-test mode the value goes to the 32-bit key and also, in every mode,
        /// through the product settings.
        /// </summary>
        void SaveSetting(string settingName, string settingValue)
        {
            if (WriteTo32BitRegistry)
                RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32).CreateSubKey(Settings32KeyPath).SetValue(settingName, settingValue, RegistryValueKind.String);

            _settings.Ubiquitous.SetString(settingName, settingValue);            
        }

        #endregion
    }
}
