/*
 * Holds the HL7 broker IP string and integer send port, both read-write.
 */
using System.ServiceModel;

namespace Meltavex.PACS.Services
{
    public interface IHL7Data
    {
        string HL7BrokerIP { get; set; }
        int HL7BrokerSendPort { get; set; }
    }
}
