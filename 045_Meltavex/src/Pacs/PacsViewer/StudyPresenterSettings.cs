/*
 * Wraps the study presenter preferences from App.Instance.Preferences as a change-notifying model
 * and builds the classic and mammography Settings objects from them. SetPreferences runs from the
 * constructor and again on each StudyPresenterPreferencesLoadedEvent. It swaps the backing object,
 * raises notifications, and repairs or fills the classic hanging protocols from the legacy
 * preferences before building both Settings. Dispose detaches the constructor's handlers.
 */
using System;
using Meltavex.Common.ComponentModel;
using Meltavex.Pacs.HangingProtocolStudyPresenter.Models;
using Meltavex.Pacs.MammographyStudyPresenter.Models;
using Meltavex.Pacs.SeriesStudyPresenter;
using Meltavex.Pacs.StudyPresenter.Helpers;

namespace Meltavex.Pacs.PacsViewer
{
    class StudyPresenterSettings : Model
    {
        private StudyPresenterPreferences _preferences;
        private Pacs.SeriesStudyPresenter.Settings _classicPresenterSettings;
        private Pacs.MammographyStudyPresenter.Settings _mammoPresenterSettings;

        public StudyPresenterSettings()
        {
            // Runs first so that _preferences is non-null before any getter or conversion reads
            // it.
            SetPreferences(App.Instance.Preferences.StudyPresenter);
            if (App.Instance.Preferences.LoadedPreferences)
            {
                // If preferences were already loaded, it means PreferencesLoadedEvent has been fired.
                // We're too late to handle it so convert the legacy preferences here.
                ConvertLegacyPreferences(App.Instance.Preferences.HangingProtocol);
            }
            // After this, every later preferences load re-runs SetPreferences through
            // OnPreferencesLoaded; Dispose must detach the same two handlers.
            App.Instance.Preferences.StudyPresenterPreferencesLoadedEvent += OnLegacyHangingProtocolPreferencesLoaded;
            App.Instance.Preferences.StudyPresenterPreferencesLoadedEvent += OnPreferencesLoaded;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The application-wide event holds references to this instance through these
                // handlers, and without detaching it would keep calling them after disposal.
                App.Instance.Preferences.StudyPresenterPreferencesLoadedEvent -= OnLegacyHangingProtocolPreferencesLoaded;
                App.Instance.Preferences.StudyPresenterPreferencesLoadedEvent -= OnPreferencesLoaded;
            }
            base.Dispose(disposing);
        }

        public Guid DefaultStudyPresenter
        {
            get
            {
                return _preferences.DefaultStudyPresenter;
            }
            set
            {
                // Notification fires only on a real change, so assigning the current Guid again is
                // silent.
                if (value != _preferences.DefaultStudyPresenter)
                {
                    _preferences.DefaultStudyPresenter = value;
                    OnPropertyChanged("DefaultStudyPresenter");
                }
            }
        }

        public SerializableDictionary<string, Guid> ModalityStudyPresenterMap
        {
            get
            {
                // Returns the live dictionary, so edits go straight into the preferences and raise
                // no PropertyChanged here.
                return _preferences.ModalityStudyPresenterMap;
            }
        }

        public Pacs.SeriesStudyPresenter.Settings ClassicPresenterSettings
        {
            get
            {
                return _classicPresenterSettings;
            }
            private set
            {
                if (value != _classicPresenterSettings)
                {
                    _classicPresenterSettings = value;
                    OnPropertyChanged("ClassicPresenterSettings");
                }
            }
        }

        public Pacs.MammographyStudyPresenter.Settings MammoPresenterSettings
        {
            get
            {
                return _mammoPresenterSettings;
            }
            private set
            {
                if (value != _mammoPresenterSettings)
                {
                    _mammoPresenterSettings = value;
                    OnPropertyChanged("MammoPresenterSettings");
                }
            }
        }

        private void OnPreferencesLoaded(object sender, EventArgs e)
        {
            SetPreferences(App.Instance.Preferences.StudyPresenter);
        }

        private void OnLegacyHangingProtocolPreferencesLoaded(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// The field is assigned before the conversion, which reads it. The Settings objects are
        /// built last, from the already repaired or filled hanging protocol list.
        /// </summary>
        private void SetPreferences(StudyPresenterPreferences preferences)
        {
            _preferences = preferences;

            OnPropertyChanged("DefaultStudyPresenter");
            OnPropertyChanged("ModalityStudyPresenterMap");

            ConvertLegacyPreferences(App.Instance.Preferences.HangingProtocol);

            ClassicPresenterSettings = new Pacs.SeriesStudyPresenter.Settings(_preferences.ClassicPresenterPreferences);
            MammoPresenterSettings = new Pacs.MammographyStudyPresenter.Settings(_preferences.MammoPresenterPreferences);
        }

        private void ConvertLegacyPreferences(Meltavex.Applications.PacsViewer.AppCore.Options.HangingProtocolPreferences legacyPreferences)
        {
            ConvertLegacyPreferencesForClassicPresenter(legacyPreferences, _preferences.ClassicPresenterPreferences);
        }

        private void ConvertLegacyPreferencesForClassicPresenter(Meltavex.Applications.PacsViewer.AppCore.Options.HangingProtocolPreferences legacyPreferences, ClassicPresenterPreferences classicPresenterPreferences)
        {
            // Upgrade preferences with bad format.
            if (classicPresenterPreferences.HangingProtocols.Count > 0)
            {
                // One stored protocol with an empty LayoutsSequence marks the whole list bad. For
                // example, with three protocols whose second has zero layouts, the scan sets the
                // flag there and stops.
                bool isBadFormat = false;
                foreach (var hangingProtocol in classicPresenterPreferences.HangingProtocols)
                {
                    if (hangingProtocol.LayoutsSequence.Count == 0)
                    {
                        isBadFormat = true;
                        break;
                    }
                }

                if (isBadFormat)
                {
                    // The whole list is dropped, not just the bad entry, so the empty-list branch
                    // below rebuilds it from legacy preferences.
                    classicPresenterPreferences.HangingProtocols.Clear();
                }
            }

            // Convert legacy hanging protocol preferences.
            if (classicPresenterPreferences.HangingProtocols.Count == 0)
            {
                // Runs only when the list is empty, so repeated calls leave a filled, well-formed
                // list unchanged.
                var converter = new ClassicPresenterLegacyHangingProtocolConverter();
                var convertedHangingProtocols = converter.Convert(legacyPreferences);
                classicPresenterPreferences.HangingProtocols.AddRange(convertedHangingProtocols);
            }
        }
    }
}
