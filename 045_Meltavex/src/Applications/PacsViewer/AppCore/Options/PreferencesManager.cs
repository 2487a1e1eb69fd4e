using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using Meltavex.Applications.PacsViewer.Interfaces;
using Meltavex.Common.Configuration;
using Meltavex.Common.Remoting;
using Meltavex.Instrumentation;
using Meltavex.Pacs.PacsViewer;
using Meltavex.PACS.Data;
using Meltavex.Security;
#pragma warning disable 1591

namespace Meltavex.Applications.PacsViewer.AppCore.Options
{
    /// <summary>
    /// The preferences manager behind App.Instance.Preferences. It loads the user's preferences
    /// (AllPreferences, XML-serialized) from the user's application data folder, or in CD mode
    /// from the viewer's own folder, tells the parts of the viewer that they are loaded, and saves
    /// them again after every registered part has written its own values into them.
    /// </summary>
    public class Preferences
    {
        private AllPreferences _preferences;
        private readonly List<ISavePreferences> _savers = new List<ISavePreferences>();
        private static XmlSerializer _serializer;

        /// <summary>
        /// The serializer of the preferences file. Where WPF's PresentationCore cannot be loaded
        /// (Mono), the orbital menu's categories, whose colours are WPF colours, stay out of it.
        /// </summary>
        internal static XmlSerializer Serializer
        {
            get
            {
                if (_serializer == null)
                {
                    var overrides = new XmlAttributeOverrides();
                    if (Type.GetType("System.Windows.Media.Color, PresentationCore, Version=4.0.0.0, Culture=neutral, PublicKeyToken=31bf3856ad364e35") == null)
                        overrides.Add(typeof(OrbitalMenuPreferences), "OrbitalMenuCategories", new XmlAttributes { XmlIgnore = true });
                    _serializer = new XmlSerializer(typeof(AllPreferences), overrides);
                }
                return _serializer;
            }
        }

        public event EventHandler GeneralPreferencesLoadedEvent;
        public event EventHandler ToolPreferencesLoadedEvent;
        public event EventHandler OrbitalMenuPerferenceLoadedEvent;
        public event EventHandler DataSourcePreferencesLoadedEvent;
        public event EventHandler StudyPresenterPreferencesLoadedEvent;

        /// <summary>
        /// True once Load has read the preferences file (or found none and kept the defaults).
        /// </summary>
        public bool LoadedPreferences { get; private set; }

        /// <summary>
        /// Every section registers itself here when it is constructed, so the defaults can only
        /// be made once this manager is App.Instance.Preferences; they are made on first use.
        /// </summary>
        private AllPreferences All
        {
            get
            {
                if (_preferences == null)
                {
                    _preferences = new AllPreferences();
                }
                return _preferences;
            }
        }

        public GeneralPreferences General { get { return All.GeneralPrefs; } }
        public HangingProtocolPreferences HangingProtocol { get { return All.HPPrefs; } }
        public MousePreferences Mouse { get { return All.MousePrefs; } set { All.MousePrefs = value; } }
        public MprPreferences Mpr { get { return All.MprPrefs; } }
        public KeyboardPreferences Keyboard { get { return All.KeyboardPrefs; } set { All.KeyboardPrefs = value; } }
        public ToolPreferences Tool { get { return All.ToolPrefs; } }
        public OrbitalMenuPreferences OrbitalMenuPrefs { get { return All.OrbitalMenuPrefs; } set { All.OrbitalMenuPrefs = value; } }
        public WinLevelPreferences WinLevel { get { return All.WinLevelPrefs; } }
        public LabelPreferences Label { get { return All.LabelPrefs; } set { All.LabelPrefs = value; } }
        public LexiconPreferences Lexicon { get { return All.LexiconPrefs; } }
        public DataSourcePreferences DataSource { get { return All.DataSourcePrefs; } }
        public StudyPresenterPreferences StudyPresenter { get { return All.StudyPresenterPrefs; } }

        /// <summary>
        /// The folder of the user's preferences: the viewer's own folder in CD mode, else
        /// ApplicationData\Meltavex\&lt;executable name&gt;.
        /// </summary>
        public static string PreferencesDirectory
        {
            get
            {
                if (App.Instance.IsCdMode)
                {
                    return AppDomain.CurrentDomain.BaseDirectory;
                }
                return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Meltavex", ApplicationSettings.ApplicationName);
            }
        }

        /// <summary>
        /// The user's preferences file; in CD mode the file the CD creator wrote beside the viewer.
        /// </summary>
        public static string PreferencesFile
        {
            get
            {
                return Path.Combine(PreferencesDirectory, App.Instance.IsCdMode ? Strings.R_PatientCDCreator0033 : "Preferences.dat");
            }
        }

        public void RegisterForSaving(ISavePreferences saver)
        {
            if (!_savers.Contains(saver))
            {
                _savers.Add(saver);
            }
        }

        public void UnregisterForSaving(ISavePreferences saver)
        {
            _savers.Remove(saver);
        }

        /// <summary>
        /// A section that changes is written out at once (PreferencesBase.NeedsSaving).
        /// </summary>
        public void RegisterPreferencesForChangedEvent(PreferencesBase preferences)
        {
            preferences.Changed += OnPreferencesChanged;
        }

        private void OnPreferencesChanged(object sender, EventArgs e)
        {
            if (LoadedPreferences && _preferences.AllowSave)
            {
                Directory.CreateDirectory(PreferencesDirectory);
                SaveToFile(PreferencesFile, _preferences);
            }
            // Reset, so the section's next change is reported again.
            ((PreferencesBase)sender).NeedsSaving = false;
        }

        /// <summary>
        /// Reads the user's preferences file. Without a file the defaults stay and may be saved; a
        /// file that cannot be read keeps the defaults but saving stays off, so the file is not
        /// overwritten with them.
        /// </summary>
        public void Load()
        {
            string file = PreferencesFile;
            if (File.Exists(file))
            {
                try
                {
                    _preferences = ReadFromFile(file);
                    _preferences.AllowSave = true;
                }
                catch (Exception ex)
                {
                    Logging.Default.Error(string.Format("Unable to read the preferences file {0}", file), ex);
                    _preferences = new AllPreferences();
                }
            }
            else
            {
                _preferences = new AllPreferences();
                _preferences.AllowSave = true;
            }
            LoadedPreferences = true;
        }

        /// <summary>
        /// Replaces the preferences with the profile that the primary archive backed up on the
        /// given date, tells the listeners and saves them as the user's own.
        /// </summary>
        public void LoadArchivePreferencesFromDB(DateTime archiveDate)
        {
            DataSource pa = App.Instance.DataSources.PrimaryArchive;
            IUserData profiles = RemotingHelper.GetRemoteObject<IUserData>(Meltavex.Security.ServiceNames.UserData.ToString(), pa.IPAddress, (int)pa.Port);
            using (var reader = new StringReader(profiles.GetArchivedProfile(pa.UserID, archiveDate)))
            {
                _preferences = (AllPreferences)Serializer.Deserialize(reader);
            }
            _preferences.AllowSave = true;
            SignalPreferencesLoadedEvents();
            Save();
        }

        /// <summary>
        /// Tells every listener that its section is (re)loaded.
        /// </summary>
        public void SignalPreferencesLoadedEvents()
        {
            Raise(GeneralPreferencesLoadedEvent);
            Raise(ToolPreferencesLoadedEvent);
            Raise(OrbitalMenuPerferenceLoadedEvent);
            Raise(DataSourcePreferencesLoadedEvent);
            Raise(StudyPresenterPreferencesLoadedEvent);
        }

        private void Raise(EventHandler handler)
        {
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Lets every registered part write its values, then writes the user's file when saving
        /// is allowed.
        /// </summary>
        public void Save()
        {
            foreach (ISavePreferences saver in _savers.ToArray())
            {
                saver.SavePreferences(this);
            }
            if (All.AllowSave)
            {
                Directory.CreateDirectory(PreferencesDirectory);
                SaveToFile(PreferencesFile, All);
            }
        }

        public void SaveToFile(string file, AllPreferences preferences)
        {
            using (var stream = File.Create(file))
            {
                Serializer.Serialize(stream, preferences);
            }
        }

        /// <summary>
        /// The preferences stored for a profile (a file named after it in the preferences folder);
        /// without one, a copy of the current preferences.
        /// </summary>
        public AllPreferences ReadPrefsForProfile(string profile)
        {
            string file = Path.Combine(PreferencesDirectory, profile + ".xml");
            if (File.Exists(file))
            {
                return ReadFromFile(file);
            }
            var document = new XmlDocument();
            ExportToXMLDocument(document);
            using (var reader = new XmlNodeReader(document))
            {
                return (AllPreferences)Serializer.Deserialize(reader);
            }
        }

        public void ExportToXMLDocument(XmlDocument document)
        {
            using (XmlWriter writer = document.CreateNavigator().AppendChild())
            {
                Serializer.Serialize(writer, All);
            }
        }

        public bool IsThereADifference(XmlDocument oldPreferences, XmlDocument newPreferences)
        {
            return oldPreferences.OuterXml != newPreferences.OuterXml;
        }

        private static AllPreferences ReadFromFile(string file)
        {
            using (var stream = File.OpenRead(file))
            {
                return (AllPreferences)Serializer.Deserialize(stream);
            }
        }
    }
}
