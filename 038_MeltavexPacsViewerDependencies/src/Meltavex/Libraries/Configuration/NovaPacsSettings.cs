/*
 * Reads and writes product settings through one shared ProductSettings instance: image-store
 * paths, study-age limits and free-space thresholds come from the Machine or Site scope, with a
 * fallback value passed on each read. Several getters build on others: ServerCacheImageRoot uses
 * ImageRoot, MinStudyAge uses MaxStudyAge, and the critical and warning space limits use
 * MinimumFreeSpaceGB. ImageRoot and MaxStudyAge also behave differently depending on the installed
 * license.
 */
using System;
using System.IO;
using Meltavex.Common.Configuration;

namespace Meltavex.Libraries.Configuration
{
    internal class NovaPacsSettings
    {
        /// <summary>
        /// Static field initializers run before the static constructor body, so _settings already
        /// exists when Install is called.
        /// </summary>
        private static readonly ProductSettings _settings = new ProductSettings();
        private const string MaxStudyAgeSettingName = "Maximum Study Age (days)";
        private const string MinStudyAgeSettingName = "Minimum Study Age (days)";

        /// <summary>
        /// Runs once, before the first access to any static member, so every getter below sees the
        /// type already installed.
        /// </summary>
        static NovaPacsSettings()
        {
            Meltavex.Common.Configuration.Settings.Install(typeof(NovaPacsSettings));
        }

        public static string ImageRoot
        {
            get 
            {
                string ret = ProductSettings.InstallPath;

                // A Server-package license with a non-empty install path takes this branch; every
                // other case falls through to the cache settings below.
                if ((License.Exists) &&
                    (string.Equals(License.Current.Package, "Server", StringComparison.InvariantCultureIgnoreCase)) &&
                    (!String.IsNullOrEmpty(ret)))
                {
                    // The install path moves to drive D only when D reports a fixed or network
                    // drive with more than 1 GiB (1073741824 bytes) free; otherwise the install
                    // path itself is the fallback.
                    var driveInfo = new System.IO.DriveInfo("D");
                    if (driveInfo.DriveType == System.IO.DriveType.Fixed ||
                        driveInfo.DriveType == System.IO.DriveType.Network)
                    {
                        if (driveInfo.AvailableFreeSpace > 1073741824L)
                        {
                            // For an install path of C:\Program Files\X the root is C:\, the
                            // remainder Program Files\X and the new root D:\, giving D:\Program
                            // Files\X.
                            var root = System.IO.Path.GetPathRoot(ret);
                            ret = ret.Substring(root.Length);
                            root = root.ToUpper().Replace('C', 'D');
                            ret = System.IO.Path.Combine(root, ret);
                        }
                    }
                    // A stored ImageRoot machine setting still overrides the computed path, and
                    // ImageCacheRoot is not read on this branch.
                    return _settings.Machine.GetString("ImageRoot", ret);
                }

                // Outside the server branch the precedence is ImageCacheRoot, then a stored
                // ImageRoot, then AllUsersFolder\ImageRoot.
                string defaultImageRoot = Path.Combine(Settings.AllUsersFolder, "ImageRoot");

                if ( _settings.Machine.Exists("ImageRoot") )
                {
                    defaultImageRoot = _settings.Machine.GetString("ImageRoot", "");
                }

                return _settings.Machine.GetString("ImageCacheRoot", defaultImageRoot);
            }
        }

        public static string ServerCacheImageRoot
        {
            get
            {
                // The fallback is ImageRoot plus \ServerCacheImageBase, so it follows whichever
                // root ImageRoot resolves to on each call.
                return _settings.Machine.GetString("ServerCacheImageRoot", ImageRoot + @"\ServerCacheImageBase");
            }
        }


        public static int MaximumTransmissionSize
        {
            // Stored in megabytes and returned in bytes: the default 3 gives 3 × 1024 × 1024 =
            // 3145728.
            get { return _settings.Site.GetInt("Maximum Transmission Size (MB)", 3) * 1024 * 1024; }
        }
                
        public static int MaxStudyAge
        {
            get
            {
                // The 0 to 730 range check applies when no license exists or the license grants
                // LongTermDataStorageAvailable; any other license gets the stored value without a
                // check.
                if ( !License.Exists || 
                     License.Current.IsAuthorized<ServerFeatures>(ServerFeatures.LongTermDataStorageAvailable))
                {
                    int maxStudyAge = _settings.Site.GetInt(MaxStudyAgeSettingName, 730);
                    if (maxStudyAge < 0 || maxStudyAge > 730)
                    {
                        // An out-of-range value throws rather than being clamped, and the
                        // exception reaches callers such as MinStudyAge.
                        throw new Exception(string.Format("Maximum Study Age must be a positive value not greater than 730 on temporary image stores.  Specified Value = {0}", maxStudyAge));
                    }

                    return maxStudyAge;
                }

                return _settings.Site.GetInt(MaxStudyAgeSettingName, 730);
            }
        }

        public static int MinStudyAge
        {
            get
            {
                // The lower bound is applied first and written back to the Site settings, so a
                // stored 1 is replaced by 3 for later reads too.
                int minStudyAge = _settings.Site.GetInt(MinStudyAgeSettingName, 7);
                if ((minStudyAge < 3))
                { 
                    minStudyAge = 3;
                    _settings.Site.SetInt(MinStudyAgeSettingName, minStudyAge);
                }

                // The cap at MaxStudyAge comes after the raise to 3, so with a maximum of 2 the
                // result is 2; this read can also throw after the first write has already
                // happened.
                int maxStudyAge = MaxStudyAge;
                if (minStudyAge > maxStudyAge)
                {
                    minStudyAge = maxStudyAge;
                    _settings.Site.SetInt(MinStudyAgeSettingName, minStudyAge);
                }

                return minStudyAge;
            }
        }

        public static int MinimumFreeSpaceGB
        {
            get { return _settings.Machine.GetInt("Minimum Free Space (GB)", 10); }
        }

        public static int CriticalFreeSpaceGB
        {
            // Both fallbacks are recomputed from MinimumFreeSpaceGB on each read: its fallback of
            // 10 gives a critical level of 20 and, below, a warning level of 30.
            get { return _settings.Machine.GetInt("Minimum Free Space - Critical (GB)", MinimumFreeSpaceGB*2); }
        }

        public static int WarningFreeSpaceGB
        {
            get { return _settings.Machine.GetInt("Minimum Free Space - Warning (GB)", MinimumFreeSpaceGB*3); }
        }

        /// <summary>
        /// The remaining properties read and write single Site settings with fixed fallback values;
        /// each setter writes through the same Site scope its getter reads.
        /// </summary>
        public static bool AlwaysShowStatStudies
        {
            get { return _settings.Site.GetBool("Always Show Stat Studies", false); }
            set { _settings.Site.SetBool("Always Show Stat Studies", value); }
        }


        public static bool StatStudiesOnTop
        {
            get { return _settings.Site.GetBool("Stat Studies on Top", false); }
            set { _settings.Site.SetBool("Stat Studies on Top", value); }
        }

        public static int DaysToEmphasizeStatStudies
        {
            get { return _settings.Site.GetInt("Days to Emphasize Stat Studies", 7); }
            set { _settings.Site.SetInt("Days to Emphasize Stat Studies", value); }
        }

        public static string NovaExchangeAddress
        {
            get { return _settings.Site.GetString("Nova Exchange Address", ""); }
            set { _settings.Site.SetString("Nova Exchange Address", value); }
        }

        public static int NovaExchangePort
        {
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
