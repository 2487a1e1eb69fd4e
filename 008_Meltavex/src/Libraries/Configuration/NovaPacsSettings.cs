using System;
using System.IO;
using System.Linq;
using Meltavex.Common.Configuration;

namespace Meltavex.Libraries.Configuration
{
	/// <summary>
	/// This contains all of the default settings for NovaPACS.
	/// </summary>
	internal class NovaPacsSettings
	{
		#region Membership
		// Settings for nova pacs

		private static readonly ProductSettings _settings;


		/// <summary>
		/// The root directory where the images are located for C-Store
		/// </summary>
		public static string ImageRoot
		{
			get
			{
				//In Nova+ 8.1, Server no longer has a different directory root structure.  
				//	Everything is homogonous.  Storage is moved to D, C is only for OS.
				var installPath = ProductSettings.InstallPath;
				// Server packages move storage to D: only when a license exists, names the Server
				// package, and an install path is set; otherwise the All Users folder is used.
				if (License.Exists && string.Equals(License.Current.Package, "Server", StringComparison.InvariantCultureIgnoreCase) && !string.IsNullOrEmpty(installPath))
				{
					var sevSegmentDrive = new DriveInfo("D");
					// D: must be fixed or network storage with more than 1 GB free (1024*1024*1024
					// bytes) before it replaces C:.
					if ((sevSegmentDrive.DriveType == DriveType.Fixed || sevSegmentDrive.DriveType == DriveType.Network)
						&& sevSegmentDrive.AvailableFreeSpace > 1024*1024*1024)
					{
						//We'll use D:, make sure it does not have the C: root
						var driveRoot = Path.GetPathRoot(installPath);
						// Strips the drive root so the rest of the path can be rebased;
						// "C:\Meltavex\x" becomes "Meltavex\x" then "D:\Meltavex\x".
						installPath = installPath.Substring(driveRoot.Length);
						// Replace swaps every C in the uppercased root, which here is only the
						// drive letter.
						driveRoot = driveRoot.ToUpper().Replace('C', 'D');
						installPath = Path.Combine(driveRoot, installPath);
					}
					// An explicit ImageRoot machine setting still wins over the computed default.
					return _settings.Machine.GetString("ImageRoot", installPath);
				}
				else
				{
					//Always use the normal "Image Root"
					var imageRoot = Path.Combine(Settings.AllUsersFolder, "ImageRoot");
					if (_settings.Machine.Exists("ImageRoot"))
						imageRoot = _settings.Machine.GetString("ImageRoot", "");
					// ImageCacheRoot overrides ImageRoot, which overrides the All Users default.
					return _settings.Machine.GetString("ImageCacheRoot", imageRoot);
				}
			}
		}

		/// <summary>
		///  Directory for image caching for server machines
		/// </summary>
		public static string ServerCacheImageRoot
		{
			get { return _settings.Machine.GetString("ServerCacheImageRoot", ImageRoot + "\\ServerCacheImageBase"); }
		}
		/// <summary>
		/// Setting for the maximum number of bytes to send when doing a C-Get transfer from a 
		/// server to a client.
		/// </summary>
		public static Int32 MaximumTransmissionSize
		{
			// Setting is in megabytes; the default 3 gives 3 * 1024 * 1024 = 3,145,728 bytes.
			// Values of 2048 MB or more overflow Int32.
			get { return _settings.Site.GetInt("Maximum Transmission Size (MB)", 3) * 1024 * 1024; }
		}

		private const string MaxStudyAgeSettingName = "Maximum Study Age (days)";
		/// <summary>
		/// Setting for the maximum number of days a study is allowed to remain in an image store.
		/// </summary>
		public static Int32 MaxStudyAge
		{
			get
			{
				// With no license, or with the archive feature, the age is capped at 730 days and
				// out-of-range values throw; other licenses take the setting unchecked.
				if (!License.Exists || License.Current.IsAuthorized(ServerFeatures.ServerArchive))
				{
					//Enforce maximum study age of two years.
					var max = _settings.Site.GetInt(MaxStudyAgeSettingName, 730);
					// 0 is allowed and means keep studies forever.
					if (max < 0 || max > 730)	//0 indicates infinite
						throw new Exception(string.Format("Maximum Study Age must be a positive value not greater than 730 on temporary image stores.  Specified Value = {0}", max));
					return max;
				}

				return _settings.Site.GetInt(MaxStudyAgeSettingName, 730);
			}
		}


		private const string MinStudyAgeSettingName = "Minimum Study Age (days)";
		/// <summary>
		/// Setting for the minimum number of days a study is allowed to remain in an image store.
		/// </summary>
		public static Int32 MinStudyAge
		{
			get
			{
				// Reading this value can rewrite the stored setting when it is out of range.
				Int32 minVal = _settings.Site.GetInt(MinStudyAgeSettingName, 7);
				if (minVal < 3)  // Absolute minimum is 3 days
				{
					// Values below 3, including 0 and negatives, are raised to 3 and saved.
					minVal = 3;
					_settings.Site.SetInt(MinStudyAgeSettingName, minVal);
				}

				// Reading MaxStudyAge here can throw on an invalid maximum, so this getter can
				// throw too.
				Int32 maxVal = MaxStudyAge;
				// If MaxStudyAge is 0 (infinite) this clamps the minimum to 0 and saves it, since
				// 3 > 0.
				if (minVal > maxVal)
				{
					minVal = maxVal;
					_settings.Site.SetInt(MinStudyAgeSettingName, minVal);
				}

				return minVal;
			}
		}

		/// <summary>
		/// Setting for the minimum amount of free space on a single hard drive.
		/// </summary>
		public static Int32 MinimumFreeSpaceGB
		{
			get { return _settings.Machine.GetInt("Minimum Free Space (GB)", 10); }
		}

		/// <summary>
		/// Setting for the amount of free space on a single hard drive which triggers a critical error.
		/// </summary>
		public static Int32 CriticalFreeSpaceGB
		{
			// The defaults scale from MinimumFreeSpaceGB: 10 gives critical 20 and warning 30 GB.
			get { return _settings.Machine.GetInt("Minimum Free Space - Critical (GB)", MinimumFreeSpaceGB*2); }
		}

		/// <summary>
		/// Setting for the amount of free space on a single hard drive which triggers a warning error.
		/// </summary>
		public static Int32 WarningFreeSpaceGB
		{
			get { return _settings.Machine.GetInt("Minimum Free Space - Warning (GB)", MinimumFreeSpaceGB*3); }
		}

		/// <summary>
		/// Setting for user preference for show all stat studies.
		/// </summary>
		public static Boolean AlwaysShowStatStudies
		{
			get { return _settings.Site.GetBool("Always Show Stat Studies", false); }
			set { _settings.Site.SetBool("Always Show Stat Studies", value); }
		}

		/// <summary>
		/// Setting for user preference of where stat studies should be displayed.
		/// </summary>
		public static Boolean StatStudiesOnTop
		{
			get { return _settings.Site.GetBool("Stat Studies on Top", false); }
			set { _settings.Site.SetBool("Stat Studies on Top", value); }
		}

		/// <summary>
		/// Setting for user preference for how many days STAT studies should be emphasized.
		/// </summary>
		public static Int32 DaysToEmphasizeStatStudies
		{
			get { return _settings.Site.GetInt("Days to Emphasize Stat Studies", 7); }
			set { _settings.Site.SetInt("Days to Emphasize Stat Studies", value); }
		}

		/// <summary>
		/// Setting for user preference for the address for the Nova Exchange.
		/// </summary>
		public static String NovaExchangeAddress
		{
			get { return _settings.Site.GetString("Nova Exchange Address", ""); }
			set { _settings.Site.SetString("Nova Exchange Address", value); }
		}

		/// <summary>
		/// Setting for user preference for the port for the Nova Exchange.
		/// </summary>
		public static Int32 NovaExchangePort
		{
			// Port 0 is the default when no exchange is configured.
			get { return _settings.Site.GetInt("Nova Exchange Port", 0); }
			set { _settings.Site.SetInt("Nova Exchange Port", value); }
		}

		/// <summary>
		/// Determines whether comparison dictation is allowed in any of the other Meltavex Applications on this machine
		/// </summary>
		public static Boolean AllowComparisonDictation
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
		/// Use the memory cache for storage.
		/// </summary>
		public static Boolean UseMemoryCache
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
		#endregion

		/// <summary>
		/// Settings.Install runs once before any property is read, after _settings is created,
		/// since every getter depends on _settings.
		/// </summary>
		static NovaPacsSettings()
		{
			_settings = new ProductSettings();
			Settings.Install(typeof(NovaPacsSettings));
		}
	}
}
