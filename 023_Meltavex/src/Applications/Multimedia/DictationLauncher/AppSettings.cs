using System.Text;
using Meltavex.Common.Configuration;

namespace Meltavex.Applications.Multimedia.DictationLauncher
{
    [Settings.SettingsClass]
    class AppSettings
    {
        #region Public Properties
        public static string DictationFilePath
        {
            get { return _settings.Machine.GetString("Dictation File Path", "Dictate.xml"); }
        }

        public static string CompressionParams
        {
            get { return _settings.Machine.GetString("Compression Parameters", ""); }
        }

        public static bool RestoreDictationState
        {
            get { return _settings.Machine.GetBool("Restore Dictation State", false); }
        }

        public static int TextSize
        {
            get
            {
                // The machine value wins only while this user has not overridden it; once the user
                // flag is set, the per-user value is used even if a machine value exists.
                if (_settings.Machine.Exists("TextSize") && !(_settings.User.GetBool("User Changed TextSize", false)))
                    return _settings.Machine.GetInt("TextSize", (int)DialogTextSize.Normal);
                else
                    return _settings.User.GetInt("TextSize", (int)DialogTextSize.Normal);
            }
            set
            {
                //if this setting is not allowed for the machine, then it's safe to assume that it cannot be changed on a per-machine level,
                //but a per user level instead; however, on a machine-level it might have been set to something different, so we need to keep track of this
                if (!(_settings.Machine.IsReadOnly))
                {
                    _settings.Machine.SetInt("TextSize", value);
                    _settings.User.SetBool("User Changed TextSize", false);
                }
                else
                {
                    // When the machine store is read-only, the value goes per-user and the flag
                    // makes reads prefer it.
                    _settings.User.SetInt("TextSize", value);
                    _settings.User.SetBool("User Changed TextSize", true);
                }
            }
        }
        #endregion Public Properties

        #region Private Instance Variables
        private static readonly ApplicationSettings _settings = new ApplicationSettings();
        #endregion Private Instance Variables

        #region Constructors
        static AppSettings()
        {
            // Registration runs once in the static constructor, before any property here reads the
            // store.
            Settings.Install(typeof(AppSettings));
        }
        #endregion Constructors
    }
}
