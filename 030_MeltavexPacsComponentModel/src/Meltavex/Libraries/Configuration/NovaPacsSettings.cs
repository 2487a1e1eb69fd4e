namespace Meltavex.Libraries.Configuration
{
    using System;
    using System.Text;
    using Meltavex.Common.Configuration;
    using System.IO;

    /// <summary>
    /// Static settings for image storage locations, study age limits, free-space thresholds,
    /// transmission size and worklist options; all values are read through the shared
    /// ProductSettings instance on each access.
    /// </summary>
    internal class NovaPacsSettings
    {
        // setting names
        private const string MaxStudyAgeSettingName = "Maximum Study Age (days)";
        private const string MinStudyAgeSettingName = "Minimum Study Age (days)";

        /// <summary>
        /// The settings instance must exist before Settings.Install runs, since installation may
        /// read the properties of this type.
        /// </summary>
        static NovaPacsSettings()
        {
            _settings = new ProductSettings();
            Settings.Install(typeof(NovaPacsSettings));
        }

        public static string ImageRoot
        {

            get
            {
                // The install path is the fallback root; it is only moved to another drive on a
                // licensed server package with a non-empty path.
                string imageRoot = ProductSettings.InstallPath; // this will be the default
                if (License.Exists && string.Equals(License.Current.Package, "Server", StringComparison.InvariantCultureIgnoreCase) && !string.IsNullOrEmpty(imageRoot))
                {
                    // Drive D is used only when it is fixed or network and has more than 1 GB
                    // (1024 * 1024 * 1024 bytes) free.
                    DriveInfo driveInfo = new DriveInfo("D");
                    if (driveInfo.DriveType == DriveType.Network || driveInfo.DriveType == DriveType.Fixed)
                    {
                        if (driveInfo.AvailableFreeSpace > 1024L * 1024L * 1024L)
                        {

                            string pathRoot = Path.GetPathRoot(imageRoot);
                            imageRoot = imageRoot.Substring(pathRoot.Length);
                            // Only the root letter is swapped, so "c:\" becomes "D:\" and the
                            // relative remainder of the install path is kept unchanged.
                            pathRoot = pathRoot.ToUpper().Replace('C', 'D');
                            imageRoot = Path.Combine(pathRoot, imageRoot);
                        }
                    }

                    // A machine-level "ImageRoot" value always overrides the computed default on
                    // servers.
                    return _settings.Machine.GetString("ImageRoot", imageRoot); // this is the new location for all image storage
                }
                else
                {
                    // On clients the cache defaults to the all-users folder, an explicit
                    // "ImageRoot" replaces that, and "ImageCacheRoot" overrides both.
                    string tmpImgCacheRoot = Path.Combine(Meltavex.Common.Configuration.Settings.AllUsersFolder, "ImageRoot");
                    if (_settings.Machine.Exists("ImageRoot"))
                        tmpImgCacheRoot = _settings.Machine.GetString("ImageRoot", "");
                    return _settings.Machine.GetString("ImageCacheRoot", tmpImgCacheRoot);
                }
            }
        }

        public static string ServerCacheImageRoot
        {

            get
            {
                // Defaults to a subfolder of ImageRoot, so it follows any drive switch made there.
                return _settings.Machine.GetString("ServerCacheImageRoot", ImageRoot + "\\ServerCacheImageBase");
            }

        }

        /// <summary>
        /// Accesses the maximum transmission size in bytes.
        /// </summary>
        public static Int32 MaximumTransmissionSize
        {
            get
            {
                // The setting is in megabytes; the default of 3 gives 3 * 1024 * 1024 = 3145728
                // bytes, and values above 2047 overflow Int32.
                return _settings.Site.GetInt("Maximum Transmission Size (MB)", 3) * 1024 * 1024;
            }
        }

        /// <summary>
        /// Accesses the maximum age in which images will be stored in this cache.
        /// </summary>
        public static int MaxStudyAge
        {
            get
            {
                // Without a license, or with the cache rule exemption, the age is checked against
                // the 730-day limit; otherwise any stored value is returned unchecked.
                if (!License.Exists || License.Current.IsAuthorized(ServerFeatures.LocalCacheRuleExemption))
                {
                    int age = _settings.Site.GetInt(MaxStudyAgeSettingName, 730);
                    if ((age < 0) || (age > 730))
                    {
                        // Reading the property throws for a stored value below 0 or above 730, so
                        // callers see this exception rather than a clamped value.
                        throw new Exception(
                            string.Format(
                                "Maximum Study Age must be a positive value not greater than 730 on temporary image stores.  Specified Value = {0}",
                                age
                                )
                            );
                    }
                    else
                    {
                        return age;
                    }
                }
                else // default to 2 year max
                {
                    return _settings.Site.GetInt(MaxStudyAgeSettingName, 730);
                }
            }
        }

        /// <summary>
        /// Accesses the minimum age in days in which images will be stored in this cache.
        /// </summary>
        public static int MinStudyAge
        {
            get
            {
                int minage = _settings.Site.GetInt(MinStudyAgeSettingName, 7);
                // Values below 3 days are replaced by 3 and written back, so the stored setting is
                // corrected on first read.
                if (minage < 3) // if they dont have a valid value set, use 3.  
                {
                    minage = 3;
                    _settings.Site.SetInt(MinStudyAgeSettingName, minage);
                }
                // MaxStudyAge may throw here, which makes this getter throw as well.
                int maxage = MaxStudyAge;
                // The minimum is clamped to the maximum and saved; for example, a minimum of 10
                // with a maximum of 5 stores and returns 5.
                if (minage > maxage) // make sure the min is less than or eqaul to the max
                {
                    minage = maxage;
                    _settings.Site.SetInt(MinStudyAgeSettingName, minage);
                }
                return minage;
            }
        }

        /// <summary>
        /// Accesses the first threshold for freespace in GB.
        /// </summary>
        public static int MinimumFreeSpaceGB
        {
            get
            {
                return _settings.Machine.GetInt("Minimum Free Space (GB)", 10);
            }
        }


        /// <summary>
        /// Accesses the critical threshold for freespace in GB.
        /// </summary>
        public static int CriticalFreeSpaceGB
        {
            get
            {
                // Defaults to twice the minimum free space, 20 GB with the default of 10.
                return _settings.Machine.GetInt("Minimum Free Space - Critical (GB)", MinimumFreeSpaceGB * 2);
            }
        }


        /// <summary>
        /// Accesses the warning threshold for freespace in GB.
        /// </summary>
        public static int WarningFreeSpaceGB
        {
            get
            {
                // Defaults to three times the minimum free space, 30 GB with the default of 10;
                // both defaults follow MinimumFreeSpaceGB when it changes.
                return _settings.Machine.GetInt("Minimum Free Space - Warning (GB)", MinimumFreeSpaceGB * 3);
            }
        }

        /// <summary>
        /// Accesses the setting used to determine whether Stat studies are always at the top of worklists.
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
        /// Accesses the setting used to determine whether Stat studies are always at the top of worklists.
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
        /// Accesses the setting used to determine the number of days since a stat study was studied to show it on top of a patient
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

        /// <summary>
        /// Accesses the setting used to determine whether Comparison dictation is allowed for this site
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
        /// Determines which image cache to use.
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

        static readonly ProductSettings _settings;
    }
}
