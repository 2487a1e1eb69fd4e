/*
 * Chooses a hanging protocol for a modality and study description from the registered protocols,
 * and lists protocols that share a modality with a given one. Lookup tries four sources in order:
 * an exact description match, then the closest description by string difference, then a protocol
 * with a blank description, then a generated one. ECG and DOC modalities skip the registry and are
 * always generated. Results are returned as clones, not the registry's instances.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Meltavex.Common.DicomData;
using Meltavex.Utilities;

namespace Meltavex.Pacs.HangingProtocol.Services
{
    public class HangingProtocolLookupService : IHangingProtocolLookupService
    {
        #region Interface AND Imported Services

        /// <summary>
        /// Either service may be null, and each use is guarded.
        /// </summary>
        public HangingProtocolLookupService(IHangingProtocolManagerService hpManagerService,
            IHangingProtocolGeneratorService hpGeneratorService)
        {
            _hpManagerService   = hpManagerService;
            _hpGeneratorService = hpGeneratorService;
        }
        
        public HangingProtocolDefinition LookupHangingProtocol(string modality, string studyDescription)
        {
            if (modality == null)
                throw new ArgumentNullException("modality");

            if (studyDescription == null)
                throw new ArgumentNullException("studyDescription");

            var match = (HangingProtocolDefinition)null;

            var similarHpds = new List<HangingProtocolDefinition>();
            var genericHpd  = (HangingProtocolDefinition)null;

            var closestHpdIndex   = -1;

            // The comparison is case-sensitive, so "ecg" still goes through the registry search.
            if (String.Equals(modality, "ECG") || String.Equals(modality, "DOC"))
            {
                if (_hpGeneratorService != null)
                    match = _hpGeneratorService.Generate(modality);
            }
            else if (_hpManagerService != null)
            {
                int closestMatchValue = Int32.MaxValue;

                foreach (var hpd in _hpManagerService.HangingProtocols)
                {
                    foreach (var std in hpd.DefinitionSequence)
                    {
                        // A protocol is appended once for each of its entries that matches the
                        // modality. closestHpdIndex therefore points at a list slot, not at a
                        // distinct protocol count.
                        if (std.Modality == modality)
                        {
                            similarHpds.Add(hpd);

                            // A case-insensitive exact description match ends both loops at once.
                            if (String.Equals(studyDescription, std.StudyDescription,
                                StringComparison.CurrentCultureIgnoreCase))
                            {
                                match = hpd;
                                break;
                            }

                            // A lower value means a closer description. Because the test is
                            // strict, the first entry seen wins a tie.
                            var matchValue = StringHelper.StringDifference(std.StudyDescription, studyDescription);
                            if (matchValue < closestMatchValue)
                            {
                                closestMatchValue   = matchValue;
                                closestHpdIndex     = similarHpds.Count - 1;
                            }

                            // The last protocol seen with a blank description becomes the generic
                            // fallback.
                            if (String.IsNullOrWhiteSpace(std.StudyDescription))
                                genericHpd = hpd;

                            if (match != null)
                                break;
                        }
                    }

                    if (match != null)
                        break;
                }
            }

            // The generic protocol and the generator are used only when no entry scored below
            // Int32.MaxValue. So any modality match with a description usually takes precedence
            // over a blank-description one.
            if (match == null)
            {
                if (closestHpdIndex < 0)
                {
                    match = genericHpd;
                    if ( match == null && _hpGeneratorService != null)
                        match = _hpGeneratorService.Generate(modality);
                }
                else
                {
                    match = similarHpds[closestHpdIndex];
                }
            }

            // Returns null only when nothing matched and the generator is absent or returned null.
            return match == null ? null : match.Clone();
        }

        public IEnumerable<HangingProtocolDefinition> GetSimilarHangingProtocols(HangingProtocolDefinition hpd)
        {
            var similarHpds = new List<HangingProtocolDefinition>();

            if (_hpManagerService != null)
            {
                // Collects the modalities of every entry in the given protocol.
                var modalities = hpd.DefinitionSequence.Select(x => x.Modality);

                foreach (var similarHpd in _hpManagerService.HangingProtocols)
                {
                    // The given protocol itself is skipped.
                    if (hpd == similarHpd) continue;
                    foreach (var std in similarHpd.DefinitionSequence)
                    {
                        if (modalities.Contains(std.Modality))
                        {
                            // The break adds each registered protocol at most once, however many
                            // of its entries share a modality.
                            similarHpds.Add(similarHpd.Clone());
                            break;
                        }
                    }
                }
            }

            return similarHpds;
        }

        #endregion

        #region Protected Data Members
        private readonly IHangingProtocolManagerService _hpManagerService;
        private readonly IHangingProtocolGeneratorService _hpGeneratorService;
        #endregion
    }
}
