/*
 * Declares the three service contracts for hanging protocols: generating defaults, looking one up
 * by modality and study description, and keeping a registry keyed by instance UID. A lookup
 * service depends on the other two to find a stored protocol or fall back to a generated one.
 */
using System;
using System.Collections.Generic;
using Meltavex.Common.DicomData;
using Meltavex.Common.ComponentModel;
using Meltavex.Libraries.Configuration;

# pragma warning disable 1591

namespace Meltavex.Pacs.HangingProtocol
{
    public interface IHangingProtocolGeneratorService
    {
        /// <summary>
        /// Both generator methods default the modality to an empty string when the caller omits it.
        /// </summary>
        HangingProtocolDefinition Generate(string modality = "");
        DisplaySetPresentationGroupDefinition GeneratePresentationGroup(string modality = "");
        void AddAlternatePresentationGroupsToHangingProtocol(HangingProtocolDefinition hp);
    }
    
    public interface IHangingProtocolLookupService
    {
        /// <summary>
        /// Takes a modality and a study description and returns the best available protocol
        /// definition.
        /// </summary>
        HangingProtocolDefinition LookupHangingProtocol(string modality, string studyDescription);
        IEnumerable<HangingProtocolDefinition> GetSimilarHangingProtocols(HangingProtocolDefinition hpd);
    }

    public interface IHangingProtocolManagerService
    {
        /// <summary>
        /// The registry's current contents.
        /// </summary>
        IEnumerable<HangingProtocolDefinition> HangingProtocols { get; }

        /// <exception cref="ArgumentNullException">hp is null.</exception>
        /// <exception cref="InvalidOperationException">
        /// Another hanging-protocol uses the same instance-uid.
        /// </exception>
        void AddHangingProtocol(HangingProtocolDefinition hp);
        /// <summary>
        /// No exceptions are documented here, unlike add and update.
        /// </summary>
        void RemoveHangingProtocol(HangingProtocolDefinition hp);

        /// <exception cref="ArgumentNullException">hp is null.</exception>
        /// <exception cref="InvalidOperationException">
        /// Hanging-protocol with the given instance-uid does not exist.
        /// </exception>
        bool UpdateHangingProtocol(HangingProtocolDefinition hp);

        /// <summary>
        /// Used before add and update to enforce the uniqueness and presence rules documented on
        /// those methods.
        /// </summary>
        bool Exists(Uid instanceUid);

        /// <summary>
        /// Carries the instance UID of the protocol whose definition changed.
        /// </summary>
        event EventHandler<GenericValueEventArgs<Uid>> HangingProtocolDefinitionChanged;
    }
}
