/*
 * Serializable names for fifteen services. No value is set explicitly, so each takes its position
 * counting from 0: OptionDataService is 0, SiteDataService is 3 and DiagnosticLogService is 14.
 * Inserting or reordering members changes the numbers of all later ones.
 */
using System.Runtime.Serialization;

namespace Meltavex.PACS.Services
{
    /// <summary>
    /// The names of every service an external service may need to access.
    /// </summary>
    [DataContract]
    public enum PacsServiceNames
    {
        [EnumMember]
        OptionDataService,
        
        [EnumMember]
        PatientDataService,
        
        [EnumMember]
        RoutingDataService,

        [EnumMember]
        SiteDataService,
        
        [EnumMember]
        DatasetProcessorService,
        
        [EnumMember]
        DatasetProviderService,
        
        [EnumMember]
        IntegrationService,
        
        [EnumMember]
        GraphicProviderService,
        
        [EnumMember]
        RISIntegrationService,
        
        [EnumMember]
        DicomPassthroughPatientDataService,

        [EnumMember]
        PathologyDataService,

        [EnumMember]
        TeachingFileDataService,

        [EnumMember]
        HangingProtocolService,

        [EnumMember]
        ExchangeService,

        [EnumMember]
        DiagnosticLogService
    }
}
