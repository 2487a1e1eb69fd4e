/*
 * Declares one view-settings read through a filter; it has no OperationContract attribute.
 */
using System.Collections.Generic;
using System.ServiceModel;
using Meltavex.PACS.Services.DTOs;

namespace Meltavex.PACS.Services
{
    [ServiceContract(SessionMode = SessionMode.Required, Name = "ReadViewSettings")]
    public interface IReadViewSettings
    {
        List<ViewSettingsInfo> ReadViewSettingsForSeries(ViewSettingsFilter filter);
    }
}
