using System;
using System.Text;
using Meltavex.Common.Configuration;
using Meltavex.Libraries.Configuration;
using System.IO;

namespace Meltavex.Libraries.Configuration
{
    /// <summary>
    /// Access to the workstation client configuration settings.
    /// </summary>
    /// <remarks>
    /// <para>
    /// The settings should be accessed via Settings class instead of though this
    /// class directly.  This class is used to provide strongly typed values via
    /// properties for each setting.
    /// </para>
    /// <para>
    /// To add a new setting, add the property here and then associate it with the
    /// name used in the configuration file.  In order for the property to be
    /// available the executable writing the setting must call 
    /// Settings.Install(typeof(NovaPacsSettings)).
    /// </para>
    /// <para>
    /// The general purpose settings provided here are:
    ///     Client App Settings:
    ///         AllowComparisonDictation:  Whether to allow comparisons to be 
    ///             dictated in the dictation section
    ///     Image:
    ///         ImageRoot:         The base directory for the image caches
    ///         MaximumTransmissionSize:    The maximum number of MB transmitted at time
    /// </para>
    /// <para>
    /// The execution model for this class is as follows:
    /// <list type="number">
    /// <item><description>Static initialize singleton instance of settings.</description></item>
    /// <item><description>Register the settings with the Settings class.</description></item>
    /// <item><description>Expose each settings as a static property.</description></item>
    /// </list>
    /// </para>
    /// <para>
    /// Some settings may need special calculations, for the ones that do use 
    /// ImageRoot as an example of how to do it.
    /// </para>
    /// </remarks>
    class NovaPacsSettings
    {
        private static readonly ProductSettings _settings;

        /// <summary>
        /// Static initialize singleton instance of the settings class.
        /// </summary>
        static NovaPacsSettings()
        {
            _settings = new ProductSettings();
            // Installs the properties with the shared Settings class once, when this type is first
            // used.
            Settings.Install(typeof(NovaPacsSettings));
        }

        /// <summary>
        /// The base directory where image caches live file, for example "c:\imagebase\" or "D:\imageroot\".
        /// </summary>
        public static string ImageRoot
        {
            get
            {
                // On a Server licence with a fixed or network D drive and more than 1 GB free, the
                // install path is moved onto D, for example C:\Prog\X becomes D:\Prog\X. A
                // configured ImageRoot still takes precedence.
                string curInstall = ProductSettings.InstallPath;
                //If this is the NovaPACS Server (not Client), and if we have sufficient free space on D,
                //point this corresponding path onto the D drive.
                if (License.Exists && string.Equals(License.Current.Package, "Server", StringComparison.InvariantCultureIgnoreCase) &&
                    !string.IsNullOrEmpty(curInstall))
                {
                    DriveInfo d = new DriveInfo("D");
                    if (d.DriveType == DriveType.Fixed || d.DriveType == DriveType.Network)
                    {
                        if (d.AvailableFreeSpace > 1024 * 1024 * 1024L)
                        {
                            string curRoot = Path.GetPathRoot(curInstall);

                            curInstall = curInstall.Substring(curRoot.Length);
                            // Upper-casing first lets both c:\ and C:\ roots become D:\.
                            curRoot = curRoot.ToUpper().Replace('C', 'D');

                            curInstall = Path.Combine(curRoot, curInstall);
                        }
                    }
                    
                    return _settings.Machine.GetString("ImageRoot", curInstall);
                }

                string image = Path.Combine(Settings.AllUsersFolder, "ImageRoot");
                if (_settings.Machine.Exists("ImageRoot"))
                    image = _settings.Machine.GetString("ImageRoot", "");

                // ImageCacheRoot takes precedence, then ImageRoot, then the AllUsers default.
                return _settings.Machine.GetString("ImageCacheRoot", image);
            }
        }

        /// <summary>
        /// The path to the image base.
        /// </summary>
        public static string ServerCacheImageRoot
        {
            get
            {
                return _settings.Machine.GetString("ServerCacheImageRoot", NovaPacsSettings.ImageRoot + @"\ServerCacheImageBase");
            }
        }

        /// <summary>
        /// Maximum number of bytes to transmit in the study cache at a time.
        /// </summary>
        public static int MaximumTransmissionSize
        {
            get
            {
                int megabytes = _settings.Site.GetInt("Maximum Transmission Size (MB)", 3);
                // The setting is in megabytes; the default 3 gives 3145728 bytes.
                return megabytes * 1024 * 1024;
            }
        }

        /// <summary>
        /// The maximum number of days allowed for a study cache to exist on the cache machine.
        /// </summary>
        public static int MaxStudyAge
        {
            get
            {
                // With no licence or with remote viewing authorized, values outside 0..730 throw;
                // otherwise any stored value is returned unchecked.
                if (!License.Exists || License.Current.IsAuthorized(ServerFeatures.RemoteImageViewing))
                {
                    int studyAge = _settings.Site.GetInt(MaxStudyAgeSettingName, 730);
                    if (studyAge < 0 || studyAge > 730)
                    {
                        throw new Exception(string.Format("Maximum Study Age must be a positive value not greater than 730 on temporary image stores.  Specified Value = {0}", studyAge));
                    }
                    else
                    {
                        return studyAge;
                    }
                }
                else
                {
                    return _settings.Site.GetInt(MaxStudyAgeSettingName, 730);
                }
            }
        }
        private const string MaxStudyAgeSettingName = "Maximum Study Age (days)";

        /// <summary>
        /// The minimum number of days allowed for a study cache to stay local after a study is completed.
        /// </summary>
        /// <remarks>
        /// <para>
        /// This minimum value (after a study is completed) can not be less than 3 days.  
        /// It also may not exceed the <see cref="MaxStudyAge"/>.
        /// </para>
        /// </remarks>
        public static int MinStudyAge
        {
            get
            {
                int minAge = _settings.Site.GetInt(MinStudyAgeSettingName, 7);

                // Out-of-range values are written back to the settings, so reading this property
                // can change stored configuration.
                if (minAge < 3)
                {
                    minAge = 3;
                    _settings.Site.SetInt(MinStudyAgeSettingName, minAge);
                }

                // The upper bound comes from MaxStudyAge, which can throw, so this getter can
                // throw as well.
                int maxAge = MaxStudyAge;

                if (minAge > maxAge)
                {
                    minAge = maxAge;
                    _settings.Site.SetInt(MinStudyAgeSettingName, minAge);
                }

                return minAge;
            }
        }
        private const string MinStudyAgeSettingName = "Minimum Study Age (days)";

        /// <summary>
        /// The minimum gigabytes of free space in the disk holding the image base.
        /// </summary>
        public static int MinimumFreeSpaceGB
        {
            get
            {
                return _settings.Machine.GetInt("Minimum Free Space (GB)", 10);
            }
        }

        /// <summary>
        /// The minimum gigabytes of free space in the disk holding the image base when a critical warning is issued.
        /// </summary>
        public static int CriticalFreeSpaceGB
        {
            get
            {
                // Defaults are derived from MinimumFreeSpaceGB; with the default of 10 this gives
                // 20 for critical and 30 for warning.
                return _settings.Machine.GetInt("Minimum Free Space - Critical (GB)", MinimumFreeSpaceGB * 2);
            }
        }

        /// <summary>
        /// The minimum gigabytes of free space in the disk holding the image base when a warning is issued.
        /// </summary>
        public static int WarningFreeSpaceGB
        {
            get
            {
                return _settings.Machine.GetInt("Minimum Free Space - Warning (GB)", MinimumFreeSpaceGB * 3);
            }
        }

        /// <summary>
        /// The whether stat studies should always be displayed on the study list.
        /// </summary>
        public static bool AlwaysShowStatStudies
        {
            get
            {
                return _settings.Site.GetBool("Always Show Stat Studies", false);
            }
            set
            {
                _settings.Site.SetBool("Always Show Stat Studies", value);
            }
        }

        /// <summary>
        /// Whether stat studies are displayed on the top of the study list.
        /// </summary>
        public static bool StatStudiesOnTop
        {
            get
            {
                return _settings.Site.GetBool("Stat Studies on Top", false);
            }
            set
            {
                _settings.Site.SetBool("Stat Studies on Top", value);
            }
        }

        /// <summary>
        /// The number of days to display stat studies on the top of the study list.
        /// </summary>
        public static int DaysToEmphasizeStatStudies
        {
            get
            {
                return _settings.Site.GetInt("Days to Emphasize Stat Studies", 7);
            }
            set
            {
                _settings.Site.SetInt("Days to Emphasize Stat Studies", value);
            }
        }

        /// <summary>
        /// The address of the NovaExchange server.
        /// </summary>
        public static string NovaExchangeAddress
        {
            get
            {
                return _settings.Site.GetString("Nova Exchange Address", "");
            }
            set
            {
                _settings.Site.SetString("Nova Exchange Address", value);
            }
        }

        /// <summary>
        /// The port of the NovaExchange server.
        /// </summary>
        public static int NovaExchangePort
        {
            get
            {
                return _settings.Site.GetInt("Nova Exchange Port", 0);
            }
            set
            {
                _settings.Site.SetInt("Nova Exchange Port", value);
            }
        }

        /// <summary>
        /// Whether comparisons are allowed to be dictated in the dictation section.
        /// </summary>
        public static bool AllowComparisonDictation
        {
            get
            {
                return _settings.Site.GetBool("Allow Comparison Dictation", true);
            }
            set
            {
                _settings.Site.SetBool("Allow Comparison Dictation", value);
            }
        }

        /// <summary>
        /// Whether to store images in memory instead of on disk
        /// </summary>
        public static bool UseMemoryCache
        {
            get
            {
                return _settings.Site.GetBool("Use Memory Cache", false);
            }
            set
            {
                _settings.Site.SetBool("Use Memory Cache", value);
            }
        }
    }
}
