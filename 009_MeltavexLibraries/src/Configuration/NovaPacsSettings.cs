using System;
using System.IO;

using Meltavex.Common.Configuration;


namespace Meltavex.Libraries.Configuration
{
    /// <summary>
    /// Summary description for NovaPacsSettings.
    /// </summary>
    internal class NovaPacsSettings
    {
        private static readonly ProductSettings _settings;
        private const string MaxStudyAgeSettingName = "Maximum Study Age (days)";
        private const string MinStudyAgeSettingName = "Minimum Study Age (days)";

        static NovaPacsSettings()
        {
            _settings = new ProductSettings();
            Settings.Install(typeof (NovaPacsSettings));
        }

        public static string ImageRoot
        {
            get
            {
                // Get the installation path
                string installPath = ProductSettings.InstallPath;

                // On a server installation, use the "D" drive if it is a fixed or network drive
                // with more than 1GB of free space
                if ((License.Exists)
                    && string.Equals(License.Current.Package, "Server", StringComparison.InvariantCultureIgnoreCase) 
                    && !string.IsNullOrEmpty(installPath))
                {
                    var driveInfo = new DriveInfo("D");
                    if(driveInfo.DriveType == DriveType.Fixed || driveInfo.DriveType == DriveType.Network)
                    {
                        // Free space must be over 1 GiB, i.e. 1024*1024*1024 = 1073741824 bytes.
                        if (driveInfo.AvailableFreeSpace > 1024L*1024*1024)
                        {
                            // Use the "d:" drive if installed on the system drive
                            string root = Path.GetPathRoot(installPath);
                            // Only the drive is swapped: "C:\Program Files\App" becomes
                            // "D:\Program Files\App"; an install on another drive keeps that
                            // drive, since only the letter C is replaced.
                            installPath = installPath.Substring(root.Length);
                            root = root.ToUpper().Replace('C', 'D');
                            installPath = Path.Combine(root, installPath);
                        }
                    }
                    
                    // On a server, an explicit "ImageRoot" setting overrides the derived install
                    // path, and "ImageCacheRoot" is not read.
                    return _settings.Machine.GetString("ImageRoot", installPath);
                }

                // Use ImageCacheRoot if set, otherwise ImageRoot if set, otherwise a folder under the all users folder
                string defaultValue = Path.Combine(Settings.AllUsersFolder, "ImageRoot");
                if (_settings.Machine.Exists("ImageRoot"))
                {
                    defaultValue = _settings.Machine.GetString("ImageRoot", "");
                }

                // Order of lookup: ImageCacheRoot, then ImageRoot, then "ImageRoot" under the
                // all-users folder.
                return _settings.Machine.GetString("ImageCacheRoot", defaultValue);
            }
        }

		public static string ServerCacheImageRoot
		{
			get
			{
				// Default is a subfolder of ImageRoot, so it follows the same server D-drive
				// logic.
				return _settings.Machine.GetString("ServerCacheImageRoot", ImageRoot + @"\ServerCacheImageBase");
			}
		}

        public static int MaximumTransmissionSize
        {
            // Setting is in megabytes; the default 3 gives 3145728 bytes, and values of 2048 or
            // more overflow int.
            get { return _settings.Site.GetInt("Maximum Transmission Size (MB)", 3) * 1024 * 1024; }
        }

        public static int MaxStudyAge
        {
            get
            {
                // Without a license or on a temporary viewer, the study age must be within 2 years.
                if (!License.Exists || License.Current.IsAuthorized(ServerFeatures.ViewerTemporaryServer))
                {
                    // The 730-day limit is enforced only for unlicensed or temporary-viewer
                    // installs; licensed servers accept any stored value.
                    int maxStudyAge = _settings.Site.GetInt(MaxStudyAgeSettingName, 365 * 2);
                    if (maxStudyAge < 0 || maxStudyAge > 365 * 2)
                    {
                        // Negative values and values above 730 are not allowed here.
                        throw new Exception(
                            string.Format(
                                "Maximum Study Age must be a positive value not greater than 730 on temporary image stores.  Specified Value = {0}",
                                maxStudyAge));
                    }
                    return maxStudyAge;
                }

                return _settings.Site.GetInt(MaxStudyAgeSettingName, 365 * 2);
            }
        }

        public static int MinStudyAge
        {
            get
            {
                // Reading this value can write settings: it is stored back whenever it is raised
                // to 3 or lowered to the maximum.
                int minStudyAge = _settings.Site.GetInt(MinStudyAgeSettingName, 7);

                // Less than 3 days is a bad idea and not allowed. (cap the value)
                if (minStudyAge < 3)
                {
                    minStudyAge = 3;
                    _settings.Site.SetInt(MinStudyAgeSettingName, minStudyAge);
                }

                // Make sure the user does not assign a min study age which is greater than the max study age.
                // If so, then lower the min study age to be the same as the max.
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
            // Defaults are derived from MinimumFreeSpaceGB: with the default 10 this gives 20 GB
            // critical and 30 GB warning.
            get { return _settings.Machine.GetInt("Minimum Free Space - Critical (GB)", MinimumFreeSpaceGB*2); }
        }

        public static int WarningFreeSpaceGB
        {
            get { return _settings.Machine.GetInt("Minimum Free Space - Warning (GB)", MinimumFreeSpaceGB*3); }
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
