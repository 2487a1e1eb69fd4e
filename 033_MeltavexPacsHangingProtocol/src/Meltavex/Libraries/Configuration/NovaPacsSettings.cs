/*
 * Reads and writes product settings for image storage paths, transmission size, study-age limits,
 * disk-space thresholds and worklist display options. A single static ProductSettings instance
 * backs every property, and each property reads from either its Machine or its Site store. Some
 * getters derive their defaults from other properties, and MinStudyAge writes a corrected value
 * back when the stored one is out of range.
 */
using System;
using System.IO;
using Meltavex.Common.Configuration;

namespace Meltavex.Libraries.Configuration
{
    internal class NovaPacsSettings
    {
        #region Constants
        private const string MaxStudyAgeSettingName = "Maximum Study Age (days)";
        private const string MinStudyAgeSettingName = "Minimum Study Age (days)";
        #endregion

        #region Static Construction
        /// <summary>
        /// The settings store is created and the type is passed to Settings.Install before any
        /// static property can be read.
        /// </summary>
        static NovaPacsSettings()
        {
            _settings = new ProductSettings();
            Settings.Install(typeof(NovaPacsSettings));
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// On a licensed "Server" package with a known install path, this yields the install path,
        /// moved to drive D when D has room. Otherwise it yields a cache folder.
        /// </summary>
        public static string ImageRoot
        {
            get
            {
                var imageRoot = ProductSettings.InstallPath;

                if (License.Exists
                    && String.Equals(License.Current.Package, "Server", StringComparison.InvariantCultureIgnoreCase)
                    && !String.IsNullOrEmpty(imageRoot))
                {
                    // The D drive is used only when it is fixed or network-backed and has more
                    // than 1 GiB (1024L * 1024 * 1024 bytes) free.
                    var drive = new DriveInfo("D");
                    if (drive.DriveType == DriveType.Fixed || drive.DriveType == DriveType.Network)
                    {
                        if (drive.AvailableFreeSpace > 1024L * 1024 * 1024)
                        {
                            var pathRoot = Path.GetPathRoot(imageRoot);
                            imageRoot = imageRoot.Substring(pathRoot.Length);
                            // The drive root is upper-cased and its C replaced by D. For example,
                            // "C:\Program Files\X" is split into "C:\" and "Program Files\X" and
                            // then recombined as "D:\Program Files\X".
                            pathRoot  = pathRoot.ToUpper().Replace('C', 'D');
                            imageRoot = Path.Combine(pathRoot, imageRoot);
                        }
                    }
                    // An explicit Machine "ImageRoot" setting overrides the computed server path.
                    return _settings.Machine.GetString("ImageRoot", imageRoot);
                }

                // This is the non-server path. It defaults to AllUsersFolder\ImageRoot, is
                // replaced by "ImageRoot" if that setting exists, and is finally overridden by
                // "ImageCacheRoot" when that is set.
                var cacheRoot = Path.Combine(Settings.AllUsersFolder, "ImageRoot");
                if (_settings.Machine.Exists("ImageRoot"))
                    cacheRoot = _settings.Machine.GetString("ImageRoot", "");

                return _settings.Machine.GetString("ImageCacheRoot", cacheRoot);
            }
        }

        public static string ServerCacheImageRoot
        {
            // Defaults to a "ServerCacheImageBase" subfolder of ImageRoot, so it follows
            // ImageRoot's drive choice.
            get { return _settings.Machine.GetString("ServerCacheImageRoot", ImageRoot + "\\ServerCacheImageBase"); }
        }

        public static int MaximumTransmissionSize
        {
            // The setting is in megabytes and is converted to bytes. The default of 3 gives 3 *
            // 1024 * 1024 = 3145728.
            get { return _settings.Site.GetInt("Maximum Transmission Size (MB)", 3) * 1024 * 1024; }
        }

        public static int MaxStudyAge
        {
            get
            {
                // With no license, or when TemporaryImageStore is authorized, the value must lie
                // in 0..730 or an exception is thrown. Other licenses return the stored value
                // unchecked.
                if (!License.Exists || License.Current.IsAuthorized(ServerFeatures.TemporaryImageStore))
                {
                    var maxStudyAge = _settings.Site.GetInt(MaxStudyAgeSettingName, 730);
                    if (maxStudyAge < 0 || maxStudyAge > 730)
                        throw new Exception(String.Format(
                            "Maximum Study Age must be a positive value not greater than 730 on temporary image stores.  Specified Value = {0}",
                            maxStudyAge));
                    return maxStudyAge;
                }
                return _settings.Site.GetInt(MaxStudyAgeSettingName, 730);
            }
        }

        public static int MinStudyAge
        {
            get
            {
                // The result is clamped to at least 3 days and at most MaxStudyAge, and any
                // clamped value is saved back to Site settings. For example, a stored 1 becomes 3,
                // and a stored 900 with a maximum of 730 becomes 730.
                var minStudyAge = _settings.Site.GetInt(MinStudyAgeSettingName, 7);
                if (minStudyAge < 3)
                {
                    minStudyAge = 3;
                    _settings.Site.SetInt(MinStudyAgeSettingName, minStudyAge);
                }

                // Reading MaxStudyAge here can throw its range exception, which would also fail
                // this getter.
                var maxStudyAge = MaxStudyAge;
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
            // The default is twice MinimumFreeSpaceGB, so 20 GB when the minimum is left at 10.
            get { return _settings.Machine.GetInt("Minimum Free Space - Critical (GB)", MinimumFreeSpaceGB * 2); }
        }

        public static int WarningFreeSpaceGB
        {
            // The default is three times MinimumFreeSpaceGB, so 30 GB when the minimum is left at
            // 10.
            get { return _settings.Machine.GetInt("Minimum Free Space - Warning (GB)", MinimumFreeSpaceGB * 3); }
        }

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
            // Defaults to 0 when no port has been configured.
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
        #endregion

        #region Private Data Members
        private static readonly ProductSettings _settings;
        #endregion
    }
}
