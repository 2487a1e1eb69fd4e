using System;
using System.Linq;
using System.Text;
using System.IO;
using Meltavex.Common.Configuration;

namespace Meltavex.Libraries.Configuration
{
    /// <summary>
    /// Machine and site settings for the image cache, study age, free space and stat studies. Each
    /// getter reads the store on every call, with the given default used when a value is missing.
    /// </summary>
    internal class NovaPacsSettings
    {
        static readonly Meltavex.Common.Configuration.ProductSettings _settings;
        private const string MaxStudyAgeSettingName = "Maximum Study Age (days)";
        private const string MinStudyAgeSettingName = "Minimum Study Age (days)";

        static NovaPacsSettings()
        {
            _settings = new Meltavex.Common.Configuration.ProductSettings();
            Settings.Install(typeof(NovaPacsSettings));
        }

        /// <summary>
        /// Gets the location of the image cache for PACS. If NovaPACS is 
        /// installed on an Image Server we use the secondary drive since
        /// that is where our image archives and image cache should be located.
        /// </summary>
        public static string ImageRoot
        {
            get
            {
                string installPath = ProductSettings.InstallPath;

                // on a server, move the install path over to the secondary drive when it has room
                if (License.Exists && string.Equals(License.Current.Package, "Server", StringComparison.InvariantCultureIgnoreCase) && !string.IsNullOrEmpty(installPath))
                {
                    // Only applies to the Server package. The cache moves to drive D when D is
                    // fixed or network storage with more than 1 GiB free; for example, C:\Prog\X
                    // becomes D:\Prog\X.
                    DriveInfo secondaryDrive = new DriveInfo("D");
                    if (secondaryDrive.DriveType == DriveType.Fixed || secondaryDrive.DriveType == DriveType.Network)
                    {
                        if (secondaryDrive.AvailableFreeSpace > 1024L * 1024 * 1024)
                        {
                            string root = Path.GetPathRoot(installPath);
                            installPath = installPath.Substring(root.Length);
                            // Every 'C' in the root is replaced, not only the drive letter; the
                            // root is upper-cased first so that c: is also replaced.
                            root = root.ToUpper().Replace('C', 'D');
                            installPath = Path.Combine(root, installPath);
                        }
                    }
                    // An explicit ImageRoot machine setting overrides the computed path.
                    return _settings.Machine.GetString("ImageRoot", installPath);
                }

                // On non-server installs ImageCacheRoot takes priority, then ImageRoot, then the
                // all-users folder.
                string imageRoot = Path.Combine(Settings.AllUsersFolder, "ImageRoot");
                if (_settings.Machine.Exists("ImageRoot"))
                {
                    imageRoot = _settings.Machine.GetString("ImageRoot", "");
                }
                return _settings.Machine.GetString("ImageCacheRoot", imageRoot);
            }
        }

        public static string ServerCacheImageRoot
        {
            get {
                return _settings.Machine.GetString("ServerCacheImageRoot", ImageRoot + @"\ServerCacheImageBase");
            }
        }

        /// <summary>
        /// Gets the Maximum upload translation size. Read from registry.
        /// </summary>
        public static int MaximumTransmissionSize {
            get {
                // The setting is in megabytes, but the function has to return
                // this value in bytes - thus the calculation.
                return _settings.Site.GetInt("Maximum Transmission Size (MB)", 3) * 1024 * 1024;
            }
        }

        /// <summary>
        /// Number of days that we will use when determining what studies should be placed in the local ImageCache
        /// and saved, we will use this value to determine deletes locally from the ImageCache
        /// </summary>
        public static int MaxStudyAge
        {
            get
            {
                // The 0..730-day range is enforced only when there is no license or when the file
                // system archive is licensed; in all other cases the stored value is returned
                // unchecked.
                if (!License.Exists || License.Current.IsAuthorized(ServerFeatures.FileSystemArchive))
                {
                    // (int)365 * 2 = 730 days, about two years.
                    int maxAge = NovaPacsSettings._settings.Site.GetInt(MaxStudyAgeSettingName, (int)TimeSpan.FromDays(365).TotalDays * 2);
                    if (maxAge < 0 || maxAge > (int)TimeSpan.FromDays(365).TotalDays * 2)
                        throw new Exception(string.Format("Maximum Study Age must be a positive value not greater than {0} on temporary image stores.  Specified Value = {1}", (int)TimeSpan.FromDays(365).TotalDays * 2, maxAge));

                    return maxAge;
                }

                return NovaPacsSettings._settings.Site.GetInt(MaxStudyAgeSettingName, (int)TimeSpan.FromDays(365).TotalDays * 2);
            }
        }

        /// <summary>
        /// Number of days that we will use when determining what studies should be placed in the local ImageCache
        /// and saved, we will use this value to determine deletes locally from the ImageCache
        /// </summary>
        public static int MinStudyAge
        {
            get
            {
                int minStudyAge = NovaPacsSettings._settings.Site.GetInt(MinStudyAgeSettingName, 7);
                // The minimum is clamped to at least 3 and at most MaxStudyAge, and any corrected
                // value is written back to site settings, so reading it can change the store.
                if (minStudyAge < 3)
                {
                    minStudyAge = 3;
                    NovaPacsSettings._settings.Site.SetInt(MinStudyAgeSettingName, minStudyAge);
                }

                int maxAge = MaxStudyAge;
                if (minStudyAge > maxAge)
                {
                    minStudyAge = maxAge;
                    NovaPacsSettings._settings.Site.SetInt(MinStudyAgeSettingName, minStudyAge);
                }

                return minStudyAge;
            }
        }

        /// <summary>
        /// Threshold below which software flags reports/alerts and begins
        /// preventing certain features (anonymization, dataset copy) from
        /// performing.
        /// </summary>
        public static int MinimumFreeSpaceGB 
        {
            get {
                return _settings.Machine.GetInt("Minimum Free Space (GB)", 10);
            }
        }

        /// <summary>
        /// Threshold below which software acts in an extreme way, showing white faces
        /// when running anonymization and preventing dataset copy operations.
        /// </summary>
        public static int CriticalFreeSpaceGB
        {
            get
            {
                // When not set, the critical threshold is twice the minimum (20 GB by default) and
                // the warning threshold is three times (30 GB).
                return _settings.Machine.GetInt("Minimum Free Space - Critical (GB)", MinimumFreeSpaceGB * 2);
            }
        }

        /// <summary>
        /// Threshold below which software turns caution signs yellow instead of green.
        /// </summary>
        public static int WarningFreeSpaceGB
        {
            get
            {
                return _settings.Machine.GetInt("Minimum Free Space - Warning (GB)", MinimumFreeSpaceGB * 3);
            }
        }

        /// <summary>
        /// Determines if stat studies should always be browsable.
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
        /// Determines if the site should sort stat studies to the top of the list.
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
        /// Specifies the number of days that an AlwaysShowStatStudies value persists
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
        /// The address of the NOVA Exchange HL7 Server.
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
        /// The port of the NOVA Exchange HL7 Server.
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
        /// Gets whether comparisons will be dictated or not.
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

        ///<summary>
        /// Gets whether dicom files will get added to the memory cache or not.
        ///</summary>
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
