namespace Meltavex.Libraries.Configuration
{
    using System;
    using System.IO;
    using Meltavex.Common.Configuration;

    /// <summary>
    /// Stores and retrieves setting values that are specific to the application.
    /// </summary>
    [Settings("Meltavex.NovaPacs", "NovaPacsClient")]
    class NovaPacsSettings
    {
        /// <summary>
        /// Settings are split into a Machine scope (paths, free-space limits) and a Site scope
        /// (study ages, stat study display, exchange address); each property reads from only one of
        /// them.
        /// </summary>
        private static readonly ProductSettings _settings;
        private const string MaxStudyAgeSettingName = "Maximum Study Age (days)";
        private const string MinStudyAgeSettingName = "Minimum Study Age (days)";

        /// <summary>
        /// Static constructor.
        /// </summary>
        static NovaPacsSettings()
        {
            _settings = new ProductSettings();
            // Install runs once, before any property is read, so every getter below sees the
            // settings registered for this type.
            Settings.Install(typeof (NovaPacsSettings));
        }

        /// <summary>
        /// Root folder location for studies.
        /// </summary>
        public static string ImageRoot
        {
            get
            {
                // The D: drive is only considered for a Server license with a known install path;
                // everyone else falls through to the shared folder below.
                string defaultRoot = ProductSettings.InstallPath;
                if ((License.Exists) &&
                    (String.Equals(License.Current.Package, "Server", StringComparison.InvariantCultureIgnoreCase)) &&
                    (!String.IsNullOrEmpty(defaultRoot)))
                {
                    // D: is used only when it is a fixed or network drive with more than 1 GB
                    // (1024*1024*1024 bytes) free.
                    DriveInfo info = new DriveInfo("D");
                    if (((info.DriveType == DriveType.Fixed) || (info.DriveType == DriveType.Network)) &&
                        (info.AvailableFreeSpace > (1024*1024*1024)))
                    {
                        // We have enough space on D: drive, so let's use it if it's valid!
                        string root = Path.GetPathRoot(defaultRoot);
                        // Swaps the drive letter but keeps the rest of the path, so "C:\Prog\App"
                        // becomes "D:\Prog\App".
                        defaultRoot = defaultRoot.Substring(root.Length);
                        // Replace acts on the upper-cased root only, so a path not rooted on C:
                        // keeps its own drive.
                        root = root.ToUpper().Replace('C', 'D');
                        defaultRoot = Path.Combine(root, defaultRoot);
                    }
                    // A stored "ImageRoot" machine value always wins over the computed default,
                    // including the D: choice.
                    return _settings.Machine.GetString(
                        "ImageRoot",
                        defaultRoot);
                }

                // Everybody else gets shared folder, please.
                string sharedRoot = Path.Combine(Settings.AllUsersFolder, "ImageRoot");
                // An existing "ImageRoot" overrides the shared folder, and "ImageCacheRoot", if
                // set, overrides both.
                if (_settings.Machine.Exists("ImageRoot"))
                {
                    sharedRoot = _settings.Machine.GetString("ImageRoot", "");
                }
                return _settings.Machine.GetString("ImageCacheRoot",
                                                   sharedRoot);
            }
        }

        /// <summary>
        /// Root folder location for server-cached studies.
        /// </summary>
        public static string ServerCacheImageRoot
        {
            get
            {
                // The default is built from ImageRoot, so changing ImageRoot also moves the server
                // cache unless it is set on its own.
                return _settings.Machine.GetString(
                               "ServerCacheImageRoot",
                               ImageRoot + @"\ServerCacheImageBase");
            }
        }

        /// <summary>
        /// Maximum DICOM transmission size in bytes.
        /// </summary>
        public static int MaximumTransmissionSize
        {
            // The stored value is in megabytes and the result is in bytes: the default of 3 gives
            // 3,145,728. Stored values above 2047 overflow int.
            get
            {
                // Change to MB before storing for
                //   user convenience.
                return (1024*1024)*
                       _settings.Site.GetInt(
                               "Maximum Transmission Size (MB)",
                               3);
            }
        }

        /// <summary>
        /// Maximum age (in days) of studies (since exam completion) 
        ///   to keep on the local machine.
        /// </summary>
        public static int MaxStudyAge
        {
            get
            {
                // The 0 to 730 range is enforced only without a license or with the study browser
                // feature; other licensed setups return the stored value unchecked.
                if ((!License.Exists) || (License.Current.IsAuthorized(ServerFeatures.LoadStudyBrowserControl)))
                {
                    int result = _settings.Site.GetInt(
                        MaxStudyAgeSettingName,
                        730);
                    if ((result >= 0) && (result <= 730))
                        // 730 days = 2 years
                    {
                        return result;
                    }
                    else
                    {
                        // An out-of-range value throws on every read rather than being clamped,
                        // and MinStudyAge reads this value too, so it throws as well.
                        throw new Exception(
                            String.Format(
                                "Maximum Study Age must be a positive value not greater than 730 on temporary image stores.  Specified Value = {0}",
                                result));
                    }
                }
                else
                {
                    return _settings.Site.GetInt(
                        MaxStudyAgeSettingName,
                        730);
                }
            }
        }

        /// <summary>
        /// Minimum number of days that studies stay on 
        ///   disk or are cached to this machine.
        /// </summary>
        public static int MinStudyAge
        {
           get
           {
              // Both corrections below write back to Site settings, so merely reading this
              // property can change the stored value.
              int value = _settings.Site.GetInt(
                  MinStudyAgeSettingName,
                  7);

              // Minimum study days to keep is 3
              if (value < 3)
              {
                 value = 3;
                 _settings.Site.SetInt(MinStudyAgeSettingName,
                                       value);
              }

              // Max and Min cannot be out of place
              int max = MaxStudyAge;
              // The floor of 3 is applied first, so when MaxStudyAge is below 3 the max wins: a
              // max of 1 and a stored 7 give 1.
              if (value > max)
              {
                 value = max;
                 _settings.Site.SetInt(MinStudyAgeSettingName,
                                      value);
              }

              return value;
           }
        }

        /// <summary>
        /// Minimum size of free space to keep on the drive.
        /// </summary>
        public static int MinimumFreeSpaceGB
        {
            get
            {
                return _settings.Machine.GetInt(
                    "Minimum Free Space (GB)",
                    10);
            }
        }

        /// <summary>
        /// Minimum size of free space to keep on the drive without causing a '
        /// Critical' condition. This condition is used to check for hosing the clients
        /// because of disk or memory issues. Too low of a setting may cause applications
        /// to close without any warning.
        /// </summary>
        public static int CriticalFreeSpaceGB
        {
            get
            {
                // The default is twice the minimum: 10 GB gives 20 GB.
                return _settings.Machine.GetInt(
                    "Minimum Free Space - Critical (GB)",
                    (MinimumFreeSpaceGB * 2));
            }
        }

        /// <summary>
        /// Minimum size of free space to keep on the drive without causing a '
        /// Warining' condition. This condition is used to check for warning potential disk issues soon.
        /// </summary>
        public static int WarningFreeSpaceGB
        {
            get
            {
                // The default is three times the minimum: 10 GB gives 30 GB, so by default warning
                // > critical > minimum.
                return _settings.Machine.GetInt(
                    "Minimum Free Space - Warning (GB)",
                    (MinimumFreeSpaceGB * 3));
            }
        }

        /// <summary>
        /// Always show stat studies in list regardless of study date.
        /// </summary>
        public static bool AlwaysShowStatStudies
        {
            get
            {
                return _settings.Site.GetBool(
                    "Always Show Stat Studies",
                    false);
            }
            set
            {
                _settings.Site.SetBool(
                    "Always Show Stat Studies",
                     value);
            }
        }

        /// <summary>
        /// Show stat studies on top of list regardless of study date.
        /// NOTE: Study browsers are not supported by this setting.
        /// </summary>
        public static bool StatStudiesOnTop
        {
            get
            {
                return _settings.Site.GetBool(
                    "Stat Studies on Top",
                    false);
            }
            set
            {
                _settings.Site.SetBool(
                    "Stat Studies on Top",
                    value);
            }
        }

        /// <summary>
        /// Number of days to emphasize stat study.
        /// </summary>
        public static int DaysToEmphasizeStatStudies
        {
            get
            {
                return _settings.Site.GetInt(
                    "Days to Emphasize Stat Studies",
                    7);
            }
            set
            {
                _settings.Site.SetInt(
                    "Days to Emphasize Stat Studies",
                    value);
            }
        }

        /// <summary>
        /// Nova exchange address
        /// </summary>
        public static string NovaExchangeAddress
        {
            get
            {
                // An empty string means no exchange address is set.
                return _settings.Site.GetString(
                    "Nova Exchange Address", "");
            }
            set
            {
                _settings.Site.SetString(
                    "Nova Exchange Address",
                    value);
            }
        }

        /// <summary>
        /// Nova exchange port
        /// </summary>
        public static int NovaExchangePort
        {
            get
            {
                // A port of 0 goes with the empty default address when nothing is configured.
                return _settings.Site.GetInt(
                    "Nova Exchange Port",
                    0);
            }
            set
            {
                _settings.Site.SetInt(
                    "Nova Exchange Port",
                    value);
            }
        }

        /// <summary>
        /// Whether or not to allow comparison dictation.
        /// </summary>
        public static bool AllowComparisonDictation
        {
            get
            {
                return _settings.Site.GetBool(
                    "Allow Comparison Dictation",
                    true);
            }
            set
            {
                _settings.Site.SetBool(
                    "Allow Comparison Dictation",
                    value);
            }
        }

        /// <summary>
        /// WARNING - DANGEROUS. CAN LEAD TO LOST DATA. DO NOT
        /// TURN THIS ON. THIS IS ONLY FOR OUR TESTING AND 
        /// DEVELOPMENT.
        /// </summary>
        public static bool UseMemoryCache
        {
           get
           {
              return _settings.Site.GetBool(
                  "Use Memory Cache",
                  false);
           }
           set
           {
              _settings.Site.SetBool(
                  "Use Memory Cache",
                  value);
           }
        }
    }
}
