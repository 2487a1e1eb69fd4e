using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Meltavex.Common.DicomData;
using Meltavex.Libraries.Viewer.Extensions;
using Meltavex.Pacs.SeriesStudyPresenter.Interfaces;
using Meltavex.Pacs.SeriesStudyPresenter.Models;
using HPS = Meltavex.Pacs.HangingProtocol;

namespace Meltavex.Pacs.SeriesStudyPresenter.Services
{
    using HangingProtocol = Meltavex.Pacs.SeriesStudyPresenter.Models.HangingProtocol;

    /// <summary>
    ///   Represents a hanging protocol manager service.
    /// </summary>
    internal class HangingProtocolManagerService : HPS.Services.HangingProtocolManagerService, IHangingProtocolManagerService 
    {
        /// <summary>
        /// Settings hold the persisted copy of the protocol list; the base class list is kept in
        /// step with it in both directions.
        /// </summary>
        private Settings _settings;
        private IList<IExternalDisplayProvider> _externalDisplayProviders;
		/// <summary>
		/// Set while the base list is rebuilt from settings, so the add and remove callbacks do not
		/// write the same definitions back into settings.
		/// </summary>
		private bool _ignoreEvents;

        /// <summary>
        ///   Initializes a new instance of the HangingProtocolManagerService
        ///   class.
        /// </summary>
        public HangingProtocolManagerService()
        {
        }

        /// <summary>
        ///   Gets or sets the settings instance used to persist hanging
        ///   protocol definitions.
        /// </summary>
		public Settings Settings
		{
			get
			{
				return _settings;
			}

			// Moves the change handler from the old settings instance to the new one and then
			// rebuilds the list. A null value clears all protocols.
			set
			{
				if (_settings != null)
				{
					_settings.PropertyChanged -=
                        OnSettingsPropertyChanged;
				}

				_settings = value;

				if (_settings != null)
				{
					_settings.PropertyChanged +=
                        OnSettingsPropertyChanged;
				}

				UpdateHangingProtocols();
			}
		}

        /// <summary>
        ///   Gets a list of external display providers.
        /// </summary>
        public IList<IExternalDisplayProvider> ExternalDisplayProviders
        {
            // Created on first access, so callers never receive null.
            get
            {
                if (_externalDisplayProviders == null)
                {
                    _externalDisplayProviders = new List<IExternalDisplayProvider>(); 
                }

                return _externalDisplayProviders;
            }
        }

        /// <summary>
        ///   Finds the hanging protocol that matches the modality and study
        ///   description element values specified in a reference hanging
        ///   protocol.
        /// </summary>
        /// <param name="matchHP">
        ///   The reference hanging protocol with the study description
        ///   element values to match against.
        /// </param>
        /// <returns>
        ///   The first matching hanging protocol if found; otherwise,
        ///   <see langword="null"/>.
        /// </returns>
        public HangingProtocol FindHangingProtocolMatchingModalityAndStudyDescription(HangingProtocol matchHP)
        {
            // A protocol matches when it has the same number of study definitions as the reference
            // and every reference definition has one with equal modality and study description.
            // Duplicates are not paired one-to-one, so the lists A, A and A, B match in one
            // direction only.
            foreach (HangingProtocol hp in HangingProtocols)
            {
                // Skip comparison against the reference protocol.

                if (hp.InstanceUid == matchHP.InstanceUid)
                {
                    continue;
                }

                // Skip impossible matches.

                if (hp.DefinitionSequence.Count != matchHP.DefinitionSequence.Count)
                {
                    continue;
                }

                // Check if there is a matching study definition for every
                // item in the reference protocol.

                var foundStudyDefinitionMismatch = false;

                foreach (var studyDefinition in matchHP.DefinitionSequence)
                {
                    if (!hp.DefinitionSequence.Any(studyDef
                                                   => studyDefinition.Modality
                                                      == studyDef.Modality
                                                      && studyDefinition.StudyDescription
                                                         == studyDef.StudyDescription))
                    {
                        foundStudyDefinitionMismatch = true;
                        break;
                    }
                }

                // If there were no study definition mismatches, then this
                // hanging protocol is a match.

                if (!foundStudyDefinitionMismatch)
                {
                    return hp;
                }
            }

            return null;
        }

        protected override void OnHangingProtocolAdded(HPS.HangingProtocolDefinition hpd)
        {
            // The name is set to empty before storing so that a persisted definition never has a
            // null name.
            if (!_ignoreEvents && _settings != null)
            {
                // Ensure the name is not null.
                if (hpd.Name == null)
                {
                    hpd.Name = String.Empty;
                }
                // A definition that is not the local HangingProtocol type becomes null through the
                // as cast and is added to settings as null.
                _settings.HangingProtocols.Add(hpd as HangingProtocol);
            }
        }

        protected override void OnHangingProtocolRemoved(HPS.HangingProtocolDefinition hpd)
        {
            if (!_ignoreEvents && _settings != null)
            {
                _settings.HangingProtocols.Remove(hpd as HangingProtocol);
            }
        }

        /// <summary>
        /// Unlike add and remove, this runs even while events are ignored. Both Single calls throw
        /// unless exactly one protocol with the UID exists in the base list and in settings.
        /// </summary>
        protected override void OnHangingProtocolDefinitionChanged(Uid instanceUid)
        {
            if (_settings != null)
            {
                var newHP = base.HangingProtocols.Single(o => o.InstanceUid == instanceUid) as HangingProtocol;
                
                // Replace the stored definition with the changed one.
                _settings.HangingProtocols.Remove(_settings.HangingProtocols.Single(o => o.InstanceUid == instanceUid));
                _settings.HangingProtocols.Add(newHP);
            }

            base.OnHangingProtocolDefinitionChanged(instanceUid);
        }
        
        /// <summary>
        /// Only a replacement of the whole HangingProtocols property triggers a rebuild.
        /// </summary>
        private void OnSettingsPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "HangingProtocols": UpdateHangingProtocols();
                    break;
            }
        }

        private void UpdateHangingProtocols()
        {
            // A snapshot is taken because removing items while enumerating the live collection
            // would invalidate the enumerator.
            var current = HangingProtocols.ToList();

            _ignoreEvents = true;

            foreach (HPS.HangingProtocolDefinition hp in current)
            {
                RemoveHangingProtocol(hp);
            }

            if (_settings != null)
            {
                foreach (HPS.HangingProtocolDefinition hp in _settings.HangingProtocols)
                {
                    AddHangingProtocol(hp);
                }
            }

            // If an add or remove throws, the flag stays set and later changes are not persisted.
            _ignoreEvents = false;
        }
    }
}
