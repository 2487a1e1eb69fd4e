/*
 * Wraps a MammoPresenterPreferences object and changes it in place. The two boolean flags write
 * straight through to it and raise change notification only when the value really changes. On
 * construction the hanging protocol sequence is normalized: an empty sequence is filled with six
 * generated defaults, a sequence saved under an older version is cleared and replaced with those
 * defaults, and otherwise the saved protocols are kept and given alternate presentation groups.
 * Both paths resolve IHangingProtocolGeneratorService from the module's static service provider,
 * so that service must be registered before a Settings is created.
 */
using System;
using System.Windows;
using Microsoft.Practices.Unity;
using Meltavex.Pacs.HangingProtocol;
using Meltavex.Pacs.MammographyStudyPresenter.Models;
using Meltavex.Pacs.PacsViewer;
using Meltavex.Common.ComponentModel;

namespace Meltavex.Pacs.MammographyStudyPresenter
{
    /// <summary>
    /// User's preferences associated with Mammography StudyPresenter.
    /// </summary>
    /// <remarks>
    /// The reason to create new class is to have separate version history.
    /// Therefore MammoPresenterPreferencesVersion is relative
    /// to Mammography StudyPresenter only. Version history for historical
    /// reasons remainned intact.
    /// </remarks>
    internal sealed class Settings : Model
    {
        #region members
        /// <summary>
        /// Compared against the saved PreferenceVersion: a saved 3.7 is below 3.8, so the protocols
        /// are regenerated, while a saved 3.8 or higher keeps them.
        /// </summary>
        const double CurrentPreferenceVersion = 3.8;

        /// <summary>
        /// Every property dereferences this field, so the constructor must receive a non-null
        /// preferences object or SetPreferences throws.
        /// </summary>
        private MammoPresenterPreferences _preferences = null;

        #endregion members

        /// <summary>
        /// Initializes a new instance of the <see cref="Settings"/> class that uses the
        /// given, previously saved preferences.
        /// </summary>
        /// <param name="preferences">The previously saved preferences.</param>
        public Settings(MammoPresenterPreferences preferences)
        {
            this.SetPreferences(preferences);
        }

        #region membersInvolvedInGenerateDefaultHangingProtocols

        public bool AutoAdvanceToNextOrPreviousHangingProtocol
        {
            get { return _preferences.AutoAdvanceToNextOrPreviousHangingProtocol; }
            set
            {
                // The equality check suppresses a notification when the value is unchanged.
                if (value != _preferences.AutoAdvanceToNextOrPreviousHangingProtocol)
                {
                    _preferences.AutoAdvanceToNextOrPreviousHangingProtocol = value;
                    OnPropertyChanged("AutoAdvanceToNextOrPreviousHangingProtocol");
                }
            }
        }

        public bool SkipHangingProtocolsWithMissingContent
        {
            get { return _preferences.SkipHangingProtocolsWithMissingContent; }
            set
            {
                if (value != _preferences.SkipHangingProtocolsWithMissingContent)
                {
                    _preferences.SkipHangingProtocolsWithMissingContent = value;
                    OnPropertyChanged("SkipHangingProtocolsWithMissingContent");
                }
            }
        }

        public HangingProtocolSequence HangingProtocolSequence
        {
            // There is no setter, but the returned object is the same collection held by the
            // preferences, so callers can still change its contents.
            get { return _preferences.HangingProtocolSequence; }
        }

        #endregion membersInvolvedInGenerateDefaultHangingProtocols

        /// <summary>
        /// Sets the preferences and updates itself based on preferences.
        /// </summary>
        /// <param name="preferences">The preferences.</param>
        private void SetPreferences(MammoPresenterPreferences preferences)
        {
            _preferences = preferences;

            // An empty sequence means nothing was saved yet, so the defaults are built regardless
            // of PreferenceVersion.
            if (_preferences.HangingProtocolSequence.Count == 0)
            {
                foreach (var hp in GenerateDefaultHangingProtocols())
                {
                    _preferences.HangingProtocolSequence.Add(hp);
                }
                // Stamping the current version sends the next load with the same version into the
                // else branch, so the saved protocols are kept.
                _preferences.PreferenceVersion = CurrentPreferenceVersion;
            }
            else if (_preferences.PreferenceVersion < CurrentPreferenceVersion)
            {
                // discard what we had and replace with new ones
                _preferences.HangingProtocolSequence.Clear();
                foreach (var hp in GenerateDefaultHangingProtocols())
                {
                    _preferences.HangingProtocolSequence.Add(hp);
                }
                _preferences.PreferenceVersion = CurrentPreferenceVersion;
            }
            else
            {
                // Reached when the saved version is equal to or newer than
                // CurrentPreferenceVersion and the sequence is not empty.
                AddAlternatePresentationGroups(_preferences);
            }

            OnPropertyChanged("HangingProtocolSequence");
        }

        /// <summary>
        /// Adds the alternate presentation groups for backward compatibility with previously saved HPs.
        /// </summary>
        /// <param name="preferences">The preferences.</param>
        private void AddAlternatePresentationGroups(MammoPresenterPreferences preferences)
        {
            IHangingProtocolGeneratorService hpGenService = MammographyStudyPresenterModule.ModuleServiceProvider.Resolve<IHangingProtocolGeneratorService>();
            foreach (var hp in preferences.HangingProtocolSequence)
            {
                // Each saved entry is cast to HangingProtocolDefinition, so an entry of another
                // type throws InvalidCastException.
                hpGenService.AddAlternatePresentationGroupsToHangingProtocol((HangingProtocolDefinition)hp);
            }
        }

        /// <summary>
        /// Generates the default hanging protocols.
        /// </summary>
        private HangingProtocolSequence GenerateDefaultHangingProtocols()
        {
            // Setup the default hanging protocols
            var hangingProtocolGeneratorService = MammographyStudyPresenterModule.ModuleServiceProvider.Resolve<IHangingProtocolGeneratorService>();
            // Reused for each of the six generated protocols in turn.
            Models.HangingProtocol hp = null;
            HangingProtocolSequence hangingProtocols = new HangingProtocolSequence();

            // The "as" cast yields null if the service returns some other type, and the next line
            // would then throw.
            hp = (hangingProtocolGeneratorService.Generate(Applications.PacsViewer.Strings.MammographyOverviewHangingProtocolName) as Models.HangingProtocol);
            // Numbers run 1 to 6 in the order added. Overview, Current and Compare are enabled,
            // and Full Size, CAD Markers and Tomosynthesis start disabled.
            hp.Number = 1;
            hp.Enabled = true;
            hangingProtocols.Add(hp);

            hp = (hangingProtocolGeneratorService.Generate(Applications.PacsViewer.Strings.MammographyCurrentHangingProtocolName) as Models.HangingProtocol);
            hp.Number = 2;
            hp.Enabled = true;
            hangingProtocols.Add(hp);

            hp = (hangingProtocolGeneratorService.Generate(Applications.PacsViewer.Strings.MammographyCompareHangingProtocolName) as Models.HangingProtocol);
            hp.Number = 3;
            hp.Enabled = true;
            hangingProtocols.Add(hp);

            hp = (hangingProtocolGeneratorService.Generate(Applications.PacsViewer.Strings.MammographyFullSizeHangingProtocolName) as Models.HangingProtocol);
            hp.Number = 4;
            hp.Enabled = false;
            hangingProtocols.Add(hp);

            hp = (hangingProtocolGeneratorService.Generate(Applications.PacsViewer.Strings.MammographyCADMarkersHangingProtocolName) as Models.HangingProtocol);
            hp.Number = 5;
            hp.Enabled = false;
            hangingProtocols.Add(hp);

            hp = (hangingProtocolGeneratorService.Generate(Applications.PacsViewer.Strings.MammographyTomosynthesisHangingProtocolName) as Models.HangingProtocol);
            hp.Number = 6;
            hp.Enabled = false;
            hangingProtocols.Add(hp);

            // A new sequence is returned, and SetPreferences copies its items one by one into the
            // preferences' own sequence.
            return hangingProtocols;
        }
    }
}
