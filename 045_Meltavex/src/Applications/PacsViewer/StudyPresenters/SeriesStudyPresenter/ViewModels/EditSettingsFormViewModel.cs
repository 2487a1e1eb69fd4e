using Meltavex.Applications.PacsViewer.StudyPresenters.HangingProtocols.Helpers;
using Meltavex.Applications.PacsViewer.StudyPresenters.HangingProtocols.Interfaces;
using Meltavex.Libraries.Viewer.Extensions;
using Meltavex.Pacs.HangingProtocol;
using Meltavex.Pacs.PacsViewer;
using Meltavex.Pacs.SeriesStudyPresenter.Interfaces;
using Meltavex.Pacs.SeriesStudyPresenter.Models;
using System.Collections.Generic;
using System.Linq;

namespace Meltavex.Applications.PacsViewer.StudyPresenters.SeriesStudyPresenter.ViewModels
{
    using IHangingProtocolManagerService = Meltavex.Pacs.SeriesStudyPresenter.Interfaces.IHangingProtocolManagerService;
    /// <summary>
    /// ViewModel used by the HPEditForm.
    /// </summary>
    public class EditSettingsFormViewModel
    {
        private IHangingProtocolManagerService _hpManagerService;
        private IHangingProtocolGeneratorService _hpGenerator;
        private HangingProtocol _hangingProtocolBeingEdited;
        
        /// <summary>
        /// Both services are stored without a null check; only ExternalDisplayProviders tolerates a
        /// null manager, so every other member needs a real manager.
        /// </summary>
        internal EditSettingsFormViewModel(IHangingProtocolGeneratorService hpGenerator, IHangingProtocolManagerService hpManager)
        {
            _hpGenerator = hpGenerator;
            _hpManagerService = hpManager;
        }

        /// <summary>
        /// The Hanging Protocol currently being edited.
        /// </summary>
        public HangingProtocol HangingProtocolBeingEdited
        {
            get => _hangingProtocolBeingEdited;
            set
            {
                _hangingProtocolBeingEdited = value;

                // A null protocol clears NeedsSave, so deselecting the edited protocol also
                // discards any pending-save state.
                if (_hangingProtocolBeingEdited != null)
                {
                    // Creator is filled only when missing, so an existing author is never
                    // overwritten; with no primary archive it stays null.
                    if (App.Instance.DataSources.PrimaryArchive != null && _hangingProtocolBeingEdited.Creator == null)
                    {
                        _hangingProtocolBeingEdited.Creator = App.Instance.DataSources.PrimaryArchive.UserID.ToString();
                    }
                }
                else
                {
                    NeedsSave = false;
                }
            }
        }

        /// <summary>
        /// A list of the display routers that are available for output hanging protocols.
        /// </summary>
        public IList<IExternalDisplayProvider> ExternalDisplayProviders
        {
            get
            {
                if (_hpManagerService != null)
                {
                    return _hpManagerService.ExternalDisplayProviders;
                }

                // A fresh empty list is returned on each call when there is no manager, so callers
                // may bind to it but changes are not kept.
                return new List<IExternalDisplayProvider>();
            }
        }

        /// <summary>
        /// Returns all Hanging Protocols configured for this instance of PACS Viewer.
        /// </summary>
        public IEnumerable<HangingProtocol> AllHangingProtocols => _hpManagerService.HangingProtocols.Cast<HangingProtocol>();

        /// <summary>
        /// The TextImage Definition currently being edited (Modality, Study Descriptions).
        /// </summary>
        /// <remarks>
        /// Definition is a vague term, so we use the sequence-like phrase.
        /// </remarks>
        public DefinitionSequence CurrentHPDefinitionSequence
        {
            get
            {
                if (_hangingProtocolBeingEdited != null)
                {
                    return _hangingProtocolBeingEdited.DefinitionSequence;
                }

                return null;
            }
        }

        /// <summary>
        /// The External Display the current HP is assigned to.
        /// </summary>
        public IExternalDisplayProvider CurrentHPExternalDisplayProvider
        {
            get
            {
                if (_hangingProtocolBeingEdited != null && !string.IsNullOrEmpty(_hangingProtocolBeingEdited.ExternalDisplayName))
                {
                    // Matches on exact display name; if the stored name no longer matches any
                    // provider the result is null even though ExternalDisplayName is set.
                    return _hpManagerService.ExternalDisplayProviders.FirstOrDefault(externalDisplay => externalDisplay.DisplayName == _hangingProtocolBeingEdited.ExternalDisplayName);
                }

                return null;
            }
        }

        /// <summary>
        /// Determines if the Hanging Protocol about to be saved overlaps with and other Hanging Protocol.
        /// </summary>
        public bool CurrentHPIsValid
        {
            get
            {
                // With nothing being edited there is nothing to overlap, so the form treats this
                // as valid.
                if (_hangingProtocolBeingEdited == null)
                {
                    return true;
                }

                // The overlap check runs against a clone whose DefinitionSequence is rebuilt from
                // the live definitions, so the live protocol is not touched by the lookup.
                HangingProtocol hpBeingEditedClone = _hangingProtocolBeingEdited.Clone() as HangingProtocol;
                hpBeingEditedClone.DefinitionSequence.Clear();

                foreach (StudyTypeDefinition definition in _hangingProtocolBeingEdited.DefinitionSequence)
                {
                    hpBeingEditedClone.DefinitionSequence.Add(definition);
                }

                // Any matching protocol, rather than only a different one, makes this invalid, so
                // the result depends on how the manager treats the protocol's own stored copy.
                HangingProtocolDefinition hpFound = _hpManagerService.FindHangingProtocolMatchingModalityAndStudyDescription(hpBeingEditedClone);

                if (hpFound != null)
                {
                    return false;
                }

                return true;
            }
        }

        /// <summary>
        /// Determines if the current Hanging Protocol needs to be saved.
        /// </summary>
        public bool NeedsSave { get; private set; }

        /// <summary>
        /// The screen to show the current Hanging Protocol on.
        /// </summary>
        /// <remarks>
        /// This can be the name of an external display or the default viewer option.
        /// </remarks>
        public string DisplayOption
        {
            get
            {
                // A null ExternalDisplayName means the default viewer; this getter and the setter
                // assume a protocol is being edited.
                if (_hangingProtocolBeingEdited.ExternalDisplayName == null)
                {
                    return Strings.R_HPEditForm0009;
                }

                return _hangingProtocolBeingEdited.ExternalDisplayName;
            }
            internal set
            {
                // The default-viewer label maps back to null, so the label text itself is never
                // stored as a display name.
                if (value == Strings.R_HPEditForm0009)
                {
                    // NeedsSave is raised only on a real change, so re-selecting the current
                    // option leaves the protocol clean.
                    if (_hangingProtocolBeingEdited.ExternalDisplayName != null)
                    {
                        _hangingProtocolBeingEdited.ExternalDisplayName = null;
                        NeedsSave = true;
                    }
                }
                else if (_hangingProtocolBeingEdited.ExternalDisplayName != value)
                {
                    _hangingProtocolBeingEdited.ExternalDisplayName = value;
                    NeedsSave = true;
                }
            }
        }

        internal HangingProtocol CreateNewHangingProtocol()
        {
            if (App.Instance.DataSources.PrimaryArchive != null)
            {
                // Returns null without a primary archive, so callers must handle that before
                // setting HangingProtocolBeingEdited.
                return _hpGenerator.Generate(string.Empty) as HangingProtocol;
            }

            return null;
        }

        internal void RemoveHangingProtocol(HangingProtocol hp)
        {
            _hpManagerService.RemoveHangingProtocol(hp);
        }

        internal void Save()
        {
            // Existence is decided by InstanceUid, so a protocol keeps the same identity across
            // saves and is added only once.
            if (!_hpManagerService.Exists(_hangingProtocolBeingEdited.InstanceUid))
            {
                _hpManagerService.AddHangingProtocol(_hangingProtocolBeingEdited);
            }
            else
            {
                _hpManagerService.UpdateHangingProtocol(_hangingProtocolBeingEdited);
            }
            // Cleared only after the manager call returns; if add or update throws, the protocol
            // stays marked as needing save.
            NeedsSave = false;
        }
    }
}
