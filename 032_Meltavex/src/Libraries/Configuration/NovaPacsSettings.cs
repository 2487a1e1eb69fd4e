/*
 * Exposes PACS configuration values as static properties backed by one shared ProductSettings
 * store. The Machine scope holds storage paths and free-space thresholds, and the Site scope holds
 * study ages, transmission size, stat-study display, the exchange endpoint and feature switches.
 * Most getters pass a hard-coded default that is returned when nothing is stored. Some values are
 * derived from others: ImageRoot feeds ServerCacheImageRoot, MinimumFreeSpaceGB feeds the critical
 * and warning defaults, and MinStudyAge is bounded by MaxStudyAge. License checks change how
 * ImageRoot and MaxStudyAge are resolved.
 */
using System;
using System.Text;
using Meltavex.Common.Configuration;
using System.IO;

namespace Meltavex.Libraries.Configuration
{
    internal class NovaPacsSettings
    {
        /// <summary>
        /// Single store shared by every property; Machine-scoped and Site-scoped values are both
        /// read through it.
        /// </summary>
        private static readonly ProductSettings _settings = new ProductSettings();

        private const string MaxStudyAgeSettingName = "Maximum Study Age (days)";
        private const string MinStudyAgeSettingName = "Minimum Study Age (days)";

        static NovaPacsSettings()
        {
            // Runs once, before any static member is first used, handing this type to
            // Settings.Install.
            Settings.Install(typeof(NovaPacsSettings));
        }

        public static string ImageRoot
        {
            get
            {
                string defaultImageRoot = Meltavex.Common.Configuration.ProductSettings.InstallPath;

                // Only a license whose Package is "Server" (case-insensitive) with a known install
                // path takes this branch; any other case falls through to the cache-root lookup
                // below.
                if (License.Exists && string.Equals(License.Current.Package, "Server", StringComparison.InvariantCultureIgnoreCase)
                    && !string.IsNullOrEmpty(defaultImageRoot))
                {
                    DriveInfo driveD = new DriveInfo("D");
                    // The default moves to drive D only if D is a fixed or network drive with more
                    // than 1073741824 bytes (1 GiB) free.
                    if(((driveD.DriveType == DriveType.Fixed) || (driveD.DriveType == DriveType.Network)) && driveD.AvailableFreeSpace > 1073741824)
                    {
                        // Splits the install path into its root and the rest, then swaps the drive
                        // letter; e.g. "C:\Program Files\X" gives root "C:\", rest "Program
                        // Files\X", new root "D:\", result "D:\Program Files\X".
                        string myRoot = Path.GetPathRoot(defaultImageRoot);
                        defaultImageRoot = defaultImageRoot.Substring(myRoot.Length);
                        myRoot = myRoot.ToUpper().Replace('C', 'D');
                        defaultImageRoot = Path.Combine(myRoot, defaultImageRoot);
                    }

                    // A stored "ImageRoot" machine value overrides the computed default on server
                    // licenses.
                    return _settings.Machine.GetString("ImageRoot", defaultImageRoot);
                }

                // Without a server license, the default starts under the all-users folder, is
                // replaced by a stored "ImageRoot" if one exists, and "ImageCacheRoot" overrides
                // both.
                string defaultImageDataRoot = Path.Combine(Settings.AllUsersFolder, "ImageRoot");
                if (_settings.Machine.Exists("ImageRoot"))
                {
                    defaultImageDataRoot = _settings.Machine.GetString("ImageRoot", "");
                }

                return _settings.Machine.GetString("ImageCacheRoot", defaultImageDataRoot);
            }
        }

        public static string ServerCacheImageRoot
        {
            get
            {
                // Default is derived from ImageRoot at each read, so it follows whichever branch
                // ImageRoot took.
                return _settings.Machine.GetString("ServerCacheImageRoot", ImageRoot + @"\ServerCacheImageBase");
            }
        }

        /// <summary>
        /// Maximum file transmission size
        /// </summary>
        public static int MaximumTransmissionSize
        {
            get
            {
                // Stored in megabytes and returned in bytes; the default 3 gives 3 * 1024 * 1024 =
                // 3145728.
                return _settings.Site.GetInt("Maximum Transmission Size (MB)", 3) * 1024 * 1024;
            }
        }

        /// <summary>Maximum age of the studies to keep in the Image Cache. </summary>
        public static int MaxStudyAge
        {
            get
            {
                // The 0 to 730 range is enforced only when no license exists or the license
                // authorizes the temporary image store feature; out-of-range values there throw.
                if (!License.Exists || License.Current.IsAuthorized(ServerFeatures.TemporaryImageStore))
                {
                    int value = _settings.Site.GetInt(MaxStudyAgeSettingName, 730);
                    if (value < 0 || value > 730 )
                    {
                        throw new Exception(string.Format("Maximum Study Age must be a positive value not greater than 730 on temporary image stores.  Specified Value = {0}", value));
                    }
                    return value;
                }
                // Other licenses get the stored value without a range check.
                return _settings.Site.GetInt(MaxStudyAgeSettingName, 730);
            }
        }

        public static int MinStudyAge
        {
            get
            {
                int value = _settings.Site.GetInt(MinStudyAgeSettingName, 7);
                // Values below 3 are raised to 3 and written back, so the correction persists.
                if (value < 3)
                {
                    value = 3;
                    _settings.Site.SetInt(MinStudyAgeSettingName, value);
                }
                // Reading MaxStudyAge here can throw under its own range rule. If it is below 3,
                // this second clamp wins; e.g. max 2 yields 2 even after the raise to 3.
                int maxStudyAge = MaxStudyAge;
                if (value > maxStudyAge)
                {
                    value = maxStudyAge;
                    _settings.Site.SetInt(MinStudyAgeSettingName, value);
                }
                return value;
            }
        }

        /// <summary>
        /// Gets the minimum free space on the machine in GB
        /// </summary>
        public static int MinimumFreeSpaceGB
        {
            get { return _settings.Machine.GetInt("Minimum Free Space (GB)", 10); }
        }
        /// <summary>
        /// Gets the Critically low free space level
        /// </summary>
        public static int CriticalFreeSpaceGB
        {
            // Default is twice the minimum; with the default minimum 10 this is 20.
            get { return _settings.Machine.GetInt("Minimum Free Space - Critical (GB)", MinimumFreeSpaceGB * 2); }
        }
        /// <summary>
        /// Gets the low free space warning level
        /// </summary>
        public static int WarningFreeSpaceGB
        {
            // Default is three times the minimum; with the default minimum 10 this is 30.
            get { return _settings.Machine.GetInt("Minimum Free Space - Warning (GB)", MinimumFreeSpaceGB * 3); }
        }
        /// <summary>
        /// Always show Stat Studies on studylist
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
        /// Always show Stat Studies on top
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
        /// Days a stat study is emphasized.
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
        /// Nova Exchange address of this Meltavex PACS server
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
