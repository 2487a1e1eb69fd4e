using Meltavex.Common.Configuration;
using Meltavex.Messaging.Network;
using Meltavex.Messaging.Network.UDL;
using System;
using System.IO;
using System.Security.Permissions;

namespace Meltavex.Libraries.Configuration {
    /// <summary>
    /// Static holder for machine and site settings; every member reads or writes through the single
    /// ProductSettings instance built in the static constructor.
    /// </summary>
    internal class NovaPacsSettings 
    {
    
        private static readonly ProductSettings _settings;

        static NovaPacsSettings()
        {
            _settings = new ProductSettings();
            // Runs once, on first access to any member, after _settings exists so installed
            // members can use it.
            Settings.Install(typeof(NovaPacsSettings));
        }

        /// <summary>
        /// need to have a disk that is over 1G in space, formatted for Meltavex usage
        /// </summary>
        public static string ImageRoot
        {
            get { 
                var installPath = ProductSettings.InstallPath;

                // if this is a server and it's BDU configured and installed, then we'll use the D drive
                if (License.Exists && string.Equals(License.Current.Package, "Server", StringComparison.InvariantCultureIgnoreCase)
                    && !string.IsNullOrEmpty(installPath))  // Configured if there is an installpath
                {
                    // Only a licensed Server package with an install path gets the D drive check;
                    // otherwise the all-users folder or the older ImageCacheRoot setting decides.
                    var drive = new DriveInfo("D");

                    if (drive.DriveType == DriveType.Fixed || drive.DriveType == DriveType.Network)
                    {
                        // Needs strictly more than 1 GiB free; at or below that the install path
                        // is kept unchanged as the default.
                        if (drive.AvailableFreeSpace > 1073741824) // 1024 * 1024 * 1024 bytes in a gig
                        {
                            var root = Path.GetPathRoot(installPath);
                            // Rebuilds the path on D by swapping the drive letter, e.g.
                            // "C:\Prog\App" becomes "D:\Prog\App". The root is upper-cased first
                            // so a lower-case "c:" is also swapped.
                            installPath = installPath.Substring(root.Length);
                            root = root.ToUpper().Replace('C', 'D');

                            installPath = Path.Combine(root, installPath);
                        }
                    }

                    // A stored ImageRoot value always wins over the computed D or install path.
                    return _settings.Machine.GetString("ImageRoot", installPath);
                }
                else
                {
                    var defaultValue = Path.Combine(Settings.AllUsersFolder, "ImageRoot");
                    if (_settings.Machine.Exists("ImageRoot"))
                    {
                        // An explicit ImageRoot replaces the all-users default, but
                        // ImageCacheRoot, if present, still overrides both.
                        defaultValue = _settings.Machine.GetString("ImageRoot", "");
                    }
                    return _settings.Machine.GetString("ImageCacheRoot", defaultValue); // old setting for install, now ImageRoot is default
                }
            }
        }

        public static string ServerCacheImageRoot
        {
            // Defaults to a subfolder of ImageRoot, so it follows whichever root ImageRoot
            // resolves to.
            get { return _settings.Machine.GetString("ServerCacheImageRoot", ImageRoot + "\\ServerCacheImageBase"); }
        }

        public static int MaximumTransmissionSize
        {
            get
            {
                // Stored in megabytes, returned in bytes: the default of 3 gives 3145728. Large
                // stored values can overflow int.
                return _settings.Site.GetInt("Maximum Transmission Size (MB)" , 3) * 1024 * 1024;
            }
        }

        private const string MaxStudyAgeSettingName = "Maximum Study Age (days)";
        public static int MaxStudyAge
        {
            get
            {
                // With no license, or with the temporary image store feature, the age is capped at
                // 730 days and out-of-range values throw instead of being clamped.
                if (!License.Exists || License.Current.IsAuthorized<ServerFeatures>(ServerFeatures.TemporaryImageStore))
                {
                    const int maximum = 730;
                    
                    var value = _settings.Site.GetInt(MaxStudyAgeSettingName, maximum);

                    if (value < 0 || value > maximum)
                    {
                        throw new Exception(string.Format("Maximum Study Age must be a positive value not greater than {0} on temporary image stores.  Specified Value = {1}", maximum, value));
                    }

                    return value;
                }
                else
                {
                    return _settings.Site.GetInt(MaxStudyAgeSettingName, 730);
                }
            }
        }

        private const string MinStudyAgeSettingName = "Minimum Study Age (days)";
        /// <summary>
        /// Clamps to the range 3 to MaxStudyAge and writes any clamped value back to the site
        /// settings, so reading this property can change stored settings. It can throw if
        /// MaxStudyAge throws.
        /// </summary>
        public static int MinStudyAge
        {
            get
            {
                const int minimum = 3;
                var value = _settings.Site.GetInt(MinStudyAgeSettingName, 7);
                if (value < minimum)
                {
                    value = minimum;
                    _settings.Site.SetInt(MinStudyAgeSettingName, value);
                }

                var max = MaxStudyAge;
                if (value > max)
                {
                    value = max;
                    _settings.Site.SetInt(MinStudyAgeSettingName, value);
                }

                return value;
            }
        }


        public static int MinimumFreeSpaceGB
        {
            get
            {
                return _settings.Machine.GetInt("Minimum Free Space (GB)", 10);
            }
        }

        /// <summary>
        /// If free space falls below this amount, the app should shutdown immediately
        /// </summary>
        public static int CriticalFreeSpaceGB
        {
            get
            {
                // Defaults to twice MinimumFreeSpaceGB (20 with the default of 10), so the
                // critical default is higher than the minimum.
                return _settings.Machine.GetInt("Minimum Free Space - Critical (GB)", MinimumFreeSpaceGB * 2);
            }
        }

        /// <summary>
        /// if free space falls below this, we should start warning on the years-ago-db process dialog
        /// </summary>
        public static int WarningFreeSpaceGB
        {
            get
            {
                // Default is three times MinimumFreeSpaceGB; 30 only while the minimum keeps its
                // default of 10.
                return _settings.Machine.GetInt("Minimum Free Space - Warning (GB)", MinimumFreeSpaceGB*3);    // will default to 30GB
            }
        }


        /// <summary>
        /// if true, all stat studies will show
        /// </summary>
        public static bool AlwaysShowStatStudies
        {
            get { return _settings.Site.GetBool("Always Show Stat Studies", false); }
            set { _settings.Site.SetBool("Always Show Stat Studies", value); }
        }



        /// <summary>
        /// if true, studies that appear should be mark flagged ON TOP
        /// </summary>
        public static bool StatStudiesOnTop
        {
            get { return _settings.Site.GetBool("Stat Studies on Top", false); }
            set { _settings.Site.SetBool("Stat Studies on Top", value); }
        }


        /// <summary>
        /// this defined that if stat stuides are not always on, this is the amount of days from their exam date where they should appear
        /// </summary>
        public static int DaysToEmphasizeStatStudies
        {
            get { return _settings.Site.GetInt("Days to Emphasize Stat Studies", 7); }
            set { _settings.Site.SetInt("Days to Emphasize Stat Studies", value); }
        }


        /// <summary>
        /// this is what Web Client will call FriendlyHostName
        /// the Port below is the HostPort
        /// </summary>
        public static string NovaExchangeAddress
        {
            get { return _settings.Site.GetString("Nova Exchange Address", ""); }
            set { _settings.Site.SetString("Nova Exchange Address", value); }
        }

        /// <summary>
        /// port that nova exchange / web client / pacs listen on
        /// </summary>
        public static int NovaExchangePort
        {
            // 0 is the default when no port has been set.
            get { return _settings.Site.GetInt("Nova Exchange Port", 0); }
            set { _settings.Site.SetInt("Nova Exchange Port", value); }
        }

        public static bool AllowComparisonDictation
        {
            get { return _settings.Site.GetBool("Allow Comparison Dictation", true); }
            set { _settings.Site.SetBool("Allow Comparison Dictation", value); }
        }

        public static bool UseMemoryCache
        {
            get { return _settings.Site.GetBool("Use Memory Cache", false); }
            set { _settings.Site.SetBool("Use Memory Cache", value); }
        }
    }
}
