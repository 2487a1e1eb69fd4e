/*
 * Defines the containers for the viewer's preferences and a wrapper over scoped application
 * settings. AllPreferences owns one instance of each preference section and creates all of them up
 * front, so none is null after construction. Its aggregate flags read by ANDing the per-section
 * flags and write by pushing one value into every section, and its XmlIgnore members stay out of
 * its XML form. AppSettings reads and writes named keys in user, machine and site scopes through
 * ApplicationSettings, with a default for each key. For the render and CD-burning providers it
 * chooses between a machine value and a user override. The remaining small classes are section
 * types that hold public fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml.Serialization;
using Meltavex.Applications.PacsViewer;
using Meltavex.Common.Configuration;
using Meltavex.Libraries.Viewer.Extensions.AdvancedImaging.Preferences;
using Meltavex.Pacs.ComponentModel;
using Meltavex.Pacs.Documents;
using Meltavex.Pacs.OrbitalMenu.Models;
using Meltavex.Pacs.PacsViewer;
using Meltavex.PACS.Data;

namespace Meltavex.Applications.PacsViewer.AppCore.Options
{
    /// <summary>
    /// Root object that groups every preference section as a public field, alongside flags that
    /// XmlIgnore keeps out of its XML form.
    /// </summary>
    public class AllPreferences
    {
        public GeneralPreferences GeneralPrefs;
        public HangingProtocolPreferences HPPrefs;
        public MousePreferences MousePrefs;
        public MprPreferences MprPrefs;

        public KeyboardPreferences KeyboardPrefs;
        public ToolPreferences ToolPrefs;
        public OrbitalMenuPreferences OrbitalMenuPrefs;
        public WinLevelPreferences WinLevelPrefs;
        public LabelPreferences LabelPrefs;
        public LexiconPreferences LexiconPrefs;
        public DataSourcePreferences DataSourcePrefs;
        public StudyPresenterPreferences StudyPresenterPrefs;
        /// <summary>
        /// Starts at DateTime.MinValue, the earliest representable time, so any real timestamp
        /// compares later; this class never reads either of these two fields after initializing
        /// them.
        /// </summary>
        public DateTime serverLastUpdate = DateTime.MinValue;
        public string serverLastUpdatePropertyName = string.Empty;

        /// <summary>
        /// Creating every section here keeps each field non-null; when XmlSerializer builds the
        /// object through this parameterless constructor, any section missing from the XML keeps
        /// its fresh default instance.
        /// </summary>
        public AllPreferences()
        {
            GeneralPrefs = new GeneralPreferences();
            HPPrefs = new HangingProtocolPreferences();
            MousePrefs = new MousePreferences();
            MprPrefs = new MprPreferences();
            KeyboardPrefs = new KeyboardPreferences();
            ToolPrefs = new ToolPreferences();
            OrbitalMenuPrefs = new OrbitalMenuPreferences();
            WinLevelPrefs = new WinLevelPreferences();
            LabelPrefs = new LabelPreferences();
            LexiconPrefs = new LexiconPreferences();
            DataSourcePrefs = new DataSourcePreferences();
            StudyPresenterPrefs = new StudyPresenterPreferences();
        }

        [XmlIgnore]
        public bool AllInitializedByUser
        {
            get
            {
                // Uses the non-short-circuit & operator, so each listed section's flag is
                // evaluated and one false section makes the whole result false.
                return GeneralPrefs.InitializedByUser & MousePrefs.InitializedByUser & MprPrefs.InitializedByUser &
                       KeyboardPrefs.InitializedByUser & ToolPrefs.InitializedByUser &
                       OrbitalMenuPrefs.InitializedByUser & WinLevelPrefs.InitializedByUser &
                       LabelPrefs.InitializedByUser & LexiconPrefs.InitializedByUser &
                       DataSourcePrefs.InitializedByUser & StudyPresenterPrefs.InitializedByUser;
            }
            set
            {
                // Writing the aggregate pushes the same value into all twelve sections,
                // overwriting whatever each section held before.
                GeneralPrefs.InitializedByUser = value;
                HPPrefs.InitializedByUser = value;
                MousePrefs.InitializedByUser = value;
                MprPrefs.InitializedByUser = value;
                KeyboardPrefs.InitializedByUser = value;
                ToolPrefs.InitializedByUser = value;
                OrbitalMenuPrefs.InitializedByUser = value;
                WinLevelPrefs.InitializedByUser = value;
                LabelPrefs.InitializedByUser = value;
                LexiconPrefs.InitializedByUser = value;
                DataSourcePrefs.InitializedByUser = value;
                StudyPresenterPrefs.InitializedByUser = value;
            }
        }

        [XmlIgnore]
        public bool AllPreferencesCameFromDB
        {
            get
            {
                // Same & conjunction as above: true only when every listed section reports that
                // its preferences came from the database.
                return GeneralPrefs.PreferencesCameFromDB & MousePrefs.PreferencesCameFromDB & MprPrefs.PreferencesCameFromDB &
                       KeyboardPrefs.PreferencesCameFromDB & ToolPrefs.PreferencesCameFromDB &
                       OrbitalMenuPrefs.PreferencesCameFromDB & WinLevelPrefs.PreferencesCameFromDB &
                       LabelPrefs.PreferencesCameFromDB & LexiconPrefs.PreferencesCameFromDB &
                       DataSourcePrefs.PreferencesCameFromDB;
            }
            set
            {
                // Broadcasts the value to all twelve sections, so any per-section value set
                // earlier is lost.
                GeneralPrefs.PreferencesCameFromDB = value;
                HPPrefs.PreferencesCameFromDB = value;
                MousePrefs.PreferencesCameFromDB = value;
                MprPrefs.PreferencesCameFromDB = value;
                KeyboardPrefs.PreferencesCameFromDB = value;
                ToolPrefs.PreferencesCameFromDB = value;
                OrbitalMenuPrefs.PreferencesCameFromDB = value;
                WinLevelPrefs.PreferencesCameFromDB = value;
                LabelPrefs.PreferencesCameFromDB = value;
                LexiconPrefs.PreferencesCameFromDB = value;
                DataSourcePrefs.PreferencesCameFromDB = value;
                StudyPresenterPrefs.PreferencesCameFromDB = value;
            }
        }

        /// <summary>
        /// Starts false, and because AllowSave is XmlIgnore it is not restored from XML, so every
        /// newly created or deserialized container disallows saving until code sets it.
        /// </summary>
        private bool allowSave = false;

        [XmlIgnore]
        public bool AllowSave
        {
            get { return allowSave; }
            set { allowSave = value; }
        }
    }

    public sealed class HangingProtocolPresenterPreferences // This is no longer used, but I am keeping it around to aid in deserialization of the preferences
    {
    }

    public class OrbitalMenuPreferences : PreferencesBase
    {
        /// <summary>
        /// Mode is a bare integer with no range check; OrbitalMenuCategories has no initializer and
        /// stays null unless it is assigned or deserialized.
        /// </summary>
        public int Mode;
        public List<OrbitalMenuCategory> OrbitalMenuCategories;

        /// <summary>
        /// Checks the application-wide preferences reached through App.Instance, not the instance
        /// it is called on. It returns true only when the category list exists, contains no null
        /// entry and has at least one element; a null list, an empty list or a single null entry
        /// all give false. The All check passes vacuously on an empty list, which is why the Any
        /// check has to follow it.
        /// </summary>
        public static bool HasValidOrbitalMenuPreferences()
        {
            if (App.Instance.Preferences.OrbitalMenuPrefs.OrbitalMenuCategories != null)
            {
                if (App.Instance.Preferences.OrbitalMenuPrefs.OrbitalMenuCategories.All(
                    (orbitalMenu) => orbitalMenu != null))
                {
                    if (App.Instance.Preferences.OrbitalMenuPrefs.OrbitalMenuCategories.Any())
                    {
                        return true;
                    }
                }
            }

            return false;
        }
    }

    public class PreferenceUpdateMethod
    {
        /// <summary>
        /// MethodInvoker is the Windows Forms parameterless void delegate; Description is the text
        /// paired with it, and both stay null until assigned.
        /// </summary>
        public MethodInvoker Invoker { get; set; }
        public string Description { get; set; }
    }

    public class StudyInfoControlPreferences : PreferencesBase
    {
        public StudyInfoControlInfoView InfoView;
    }

    public class DataSourcePreferences : PreferencesBase
    {
        /// <summary>
        /// Neither array has an initializer, so both are null until assigned or read from XML.
        /// </summary>
        public DataSource[] DataSources;

        public DataSourceUserPreferences[] ServerSourcePreferences;
    }

    public class AppSettings
    {
        /// <summary>
        /// Single ApplicationSettings instance whose User, Machine and Site scopes back every
        /// property below; the field initializer creates it before the constructor body runs.
        /// </summary>
        private readonly ApplicationSettings _settings = new ApplicationSettings();

        public AppSettings()
        {
            // Passes the declaring type of this constructor, which is AppSettings, to
            // Settings.Install.
            Settings.Install(MethodBase.GetCurrentMethod().DeclaringType);
        }

        public string LocalConfiguredMonitors
        {
            get { return _settings.User.GetString("Local Configured Monitors", String.Empty); }
            set { _settings.User.SetString("Local Configured Monitors", value); }
        }

        public string RenderProvider
        {
            get
            {
                // A machine value wins only if the key exists at machine scope and the user
                // override flag is false. Example: the machine holds a value, but the user earlier
                // set "User Changed Renderer" to true, so the user-scope read below is used
                // instead. Both branches default to DirectX and trim whitespace.
                if (_settings.Machine.Exists("Render Provider") && !_settings.User.GetBool("User Changed Renderer", false))
                {
                    // Machine-wide setting only takes priority if it exists, and the user has not changed the renderer
                    // (creating the machine-wide setting is a deployment only action)
                    return _settings.Machine.GetString("Render Provider", "DirectX").Trim();
                }
                else
                {
                    // The following will return the user or the machines setting, as defined by ApplicationSettings class
                    return _settings.User.GetString("Render Provider", "DirectX").Trim();
                }
            }
            set
            {
                // Takes the read-only state from the global App.Instance.AppSettings rather than
                // from this object. When machine settings can't be written, the value goes to user
                // scope and the override flag is set, so the getter prefers it. Otherwise the
                // machine value is written and the flag is cleared, which hands precedence back to
                // the machine value.
                if (App.Instance.AppSettings.IsMachineSettingsReadOnly)
                {
                    _settings.User.SetString("Render Provider", value);
                    _settings.User.SetBool("User Changed Renderer", true);
                    return;
                }

                _settings.Machine.SetString("Render Provider", value);
                _settings.User.SetBool("User Changed Renderer", false);
            }
        }

        public string CardioProvider
        {
            // Machine-scope provider name, readable and writable, returning an empty string when
            // the key is absent.
            get { return _settings.Machine.GetString("Cardio Provider", ""); }
            set { _settings.Machine.SetString("Cardio Provider", value); }
        }

        public string MammoProvider
        {
            get { return _settings.Machine.GetString("Mammo Provider", ""); }
            set { _settings.Machine.SetString("Mammo Provider", value); }
        }

        /// <summary>
        /// Read-only machine-scope switch; like the similar getters below, it returns the default
        /// shown here when the key is missing.
        /// </summary>
        public bool AllowMagicPadAccess
        {
            get { return _settings.Machine.GetBool("Allow Access to Magic Pad", false); }
        }

        public bool AllowSeriesLevelDICOMQuery
        {
            get { return _settings.Machine.GetBool("Allow Series Level DICOM Query", true); }
        }

        public string CDBurningProvider
        {
            get
            {
                // Same precedence as RenderProvider, with its own "User Changed Burner" flag and a
                // default of XP.
                if (_settings.Machine.Exists("CD Burning Provider") && !_settings.User.GetBool("User Changed Burner", false))
                {
                    // Machine-wide setting only takes priority if it exists, and the user has not changed the CD Burner
                    // (creating the machine-wide setting is a deployment only action)
                    return _settings.Machine.GetString("CD Burning Provider", "XP").Trim();
                }
                else
                {
                    // The following will return the user or the machines setting, as defined by ApplicationSettings class
                    return _settings.User.GetString("CD Burning Provider", "XP").Trim();
                }
            }
            set
            {
                // Mirrors the RenderProvider setter: user scope plus the override flag when
                // machine settings are read-only, otherwise machine scope with the flag cleared.
                if (App.Instance.AppSettings.IsMachineSettingsReadOnly)
                {
                    _settings.User.SetString("CD Burning Provider", value);
                    _settings.User.SetBool("User Changed Burner", true);
                    return;
                }

                _settings.Machine.SetString("CD Burning Provider", value);
                _settings.User.SetBool("User Changed Burner", false);
            }
        }

        public bool CheckMicrophoneOnDictationStart
        {
            get { return _settings.Machine.GetBool("Check Microphone On Dictation Start", true); }
        }

        public int ClientSyncPort
        {
            // Integer port from machine scope, 4001 when unset; no range check is applied.
            get { return _settings.Machine.GetInt("Client Sync Port", 4001); }
        }

        public bool DiagnosticDetails
        {
            get { return _settings.Machine.GetBool("DiagnosticDetails", false); }
        }

        public bool WarnStudyNotOpenedExplicitly
        {
            get { return _settings.Machine.GetBool("Warn Study Not Opened Explicitly", true); }
        }

        public bool DictateOnStudyOpen
        {
            get { return _settings.Machine.GetBool("DictateOnStudyOpen", false); }
        }

        public string DictationProvider
        {
            // Per-user and writable, unlike most of the keys here; returns BASIC when unset.
            get { return _settings.User.GetString("Dictation Provider", "BASIC"); }
            set { _settings.User.SetString("Dictation Provider", value); }
        }

        public string MammoActivateCommand
        {
            get { return _settings.User.GetString("Mammography Activated Command", ""); }
        }

        public string SeriesActivateCommand
        {
            get { return _settings.User.GetString("Series Activated Command", ""); }
        }

        public string BELLENODictationUrlTemplate
        {
            // Machine-scope template with {0} and {1} placeholders; this getter only returns the
            // template and does no substitution.
            get { return _settings.Machine.GetString("BELLENO Dictation Url Template",
                        "http://{0}/novaris/deploy/DictationLauncher/Meltavex.DictationLauncher.application?RemotingObject=IntegrationService&AudioFormType=Meltavex.Common.Multimedia.{1},Meltavex");
            }
        }

        public string BELLENODictationUrlParams
        {
            // The default is joined at compile time into one string of pipe-separated entries,
            // each of the form name=value.
            get { return _settings.Machine.GetString("BELLENO Dictation Url Params", "ContextDisplay=Patient,AccessionNumber,PatientID,StudyDate" +
                "|Accession=AccessionNumber" +
                "|StudyUID=StudyInstanceUID" +
                "|PatientID=PatientID");
            }
        }

        public int DisplayCountOverride
        {
            get { return _settings.Machine.GetInt("Display Count Override", 0); }
        }

        public int FilterChangeDelay
        {
            // In milliseconds, as the key name states; 1000 when unset.
            get { return _settings.Machine.GetInt("Filter Change Delay (milliseconds)", 1000); }
        }

        public bool HideStudyBrowserAfterOpeningImages
        {
            get { return _settings.Machine.GetBool("Hide Study Browser after Opening Images", true); }
        }

        public int RefreshStudyBrowserInterval
        {
            // In seconds, as the key name states; 60 when unset.
            get { return _settings.Machine.GetInt("Refresh Study Browser Interval (seconds)", 60); }
        }

        public bool AllowReferringToSavePreferences
        {
            // Site-scope setting read by the exact key text; any change to the string makes the
            // getter fall back to its default.
            get { return _settings.Site.GetBool("Can Referrings Save Thier Preferences", true); }
        }

        public bool PreferencesAlsoArchivedOnClose
        {
            get { return _settings.Site.GetBool("Archive Preferences when closing always", false); }
        }

        public float MemoryDestroyBackgroundImages // fraction of MemoryHighWaterMark in percent to make MemoryDestroyBackgroundImages less than MemoryDestroyForegroundImages
        {
            // Stored as an integer percent and divided by 100.0f, so the default 97 becomes 0.97f
            // and the foreground default 99 becomes 0.99f. Neither value is clamped, so a stored
            // 150 would give 1.5f.
            get { return _settings.Machine.GetInt("Memory Destroy Background Images", 97)/100.0f; }
        }

        public float MemoryDestroyForegroundImages // fraction of MemoryHighWaterMark in percent to make MemoryDestroyBackgroundImages less than MemoryDestroyForegroundImages
        {
            get { return _settings.Machine.GetInt("Memory Destroy Foreground Images", 99)/100.0f; }
        }

        public int MemoryHighWaterMark
        {
            // Clamped to 0..100 by Math.Min then Math.Max: a stored 150 returns 100, -5 returns 0,
            // and an absent key returns 90.
            get { return Math.Max(0, Math.Min(100, _settings.Machine.GetInt("Memory High Watermark (%)", 90))); }
        }

        public int NumCPUThreads
        {
            // All three thread counts are read and written at machine scope, with a default of 0
            // when unset.
            get { return _settings.Machine.GetInt("CPU Thread Count", 0); }
            set { _settings.Machine.SetInt("CPU Thread Count", value); }
        }

        public int NumIOThreads
        {
            get { return _settings.Machine.GetInt("I/O Thread Count", 0); }
            set { _settings.Machine.SetInt("I/O Thread Count", value); }
        }

        public int NumNetworkIOThreads
        {
            get { return _settings.Machine.GetInt("Network I/O Thread Count", 0); }
            set { _settings.Machine.SetInt("Network I/O Thread Count", value); }
        }

        public int SeriesLabelHeightAdjustment
        {
            get { return _settings.Machine.GetInt("Series Label Height Adjustment", 0); }
        }

        public bool UploadToMileNex
        {
            get { return _settings.Machine.GetBool("Upload To MileNex", true); }
        }

        public bool UseExactMatchingForRelatedStudies
        {
            get { return _settings.Machine.GetBool("Use Exact Matching for Related Studies", false); }
        }

        public bool FilterChangeAutoSearchOverrideExists
        {
            // Reports only whether the key exists at machine scope, so callers can tell an
            // explicit value from the default.
            get { return _settings.Machine.Exists("Use Filter Change Auto Search"); }
        }

        public bool UseFilterChangeAutoSearch
        {
            // True when the key is absent; otherwise the stored machine value decides, so only an
            // explicit false turns auto search off.
            get { return !_settings.Machine.Exists("Use Filter Change Auto Search") || _settings.Machine.GetBool( "Use Filter Change Auto Search", true); }
        }

        public string VendorFor3D
        {
            get { return _settings.Machine.GetString("3D Vendor", "");}
        }

        public string VendorForMpr
        {
            // Unlike VendorFor3D, which returns an empty string when unset, this getter has a
            // non-empty default.
            get { return _settings.Machine.GetString("Mpr Vendor", "Meltavex"); }
        }

        public bool IsMachineSettingsReadOnly
        {
            // Exposes the machine scope's own read-only state; the provider setters above consult
            // it through App.Instance.
            get { return _settings.Machine.IsReadOnly; }
        }

        public double MaxMemoryToManage
        {
            // In gigabytes, as the key name states; 0.0 when unset.
            get { return _settings.Machine.GetDouble("Max memory to manage (GB)", 0.0); }
        }

        public string CrashLogActivity
        {
            get { return _settings.Machine.GetString("Crash Log Activity", "SaveReport"); }
        }

        public int CrashLogFlags
        {
            // Numeric crash-log options are returned exactly as stored, with the defaults shown
            // when a key is missing, and no range check applies.
            get { return _settings.Machine.GetInt("Crash Log Flags", 295); }
        }

        public string CrashLogReportFormat
        {
            get { return _settings.Machine.GetString("Crash Log Report Format", "Text"); }
        }

        public int CrashLogMiniDumpDetail
        {
            get { return _settings.Machine.GetInt("Crash Log Minidump Detail", 256); }
        }

        public string CrashLogSupportEMail
        {
            get { return _settings.Machine.GetString("Crash Log Support Email", string.Empty); }
        }

        public string CrashLogSupportURL
        {
            get { return _settings.Machine.GetString("Crash Log Support URL", "http://support.example/support"); }
        }

        public string CrashLogSupportHost
        {
            get { return _settings.Machine.GetString("Crash Log Support Host", string.Empty); }
        }

        public int CrashLogSupportPort
        {
            get { return _settings.Machine.GetInt("Crash Log Support Port", 9999); }
        }

        public string CrashLogNotificationEMail
        {
            get { return _settings.Machine.GetString("Crash Log Notification Email", string.Empty); }
        }

        public int CrashLogHttpPort
        {
            get { return _settings.Machine.GetInt("Crash Log Http Port", 80); }
        }

        public int CrashLogExpirationDays
        {
            get { return _settings.Machine.GetInt("Crash Log Expiration Days", 30); }
        }

        public bool EnableDebugTracing
        {
            get { return _settings.Machine.GetBool("Enable Debug Tracing", false); }
        }

        public int ShutdownWaitTime
        {
            // Machine-scope wait value, 0 when unset; the key does not state a unit.
            get { return _settings.Machine.GetInt("Shutdown Wait Time", 0); }
        }
    }
}
