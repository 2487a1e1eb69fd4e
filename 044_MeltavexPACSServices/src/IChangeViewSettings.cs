/*
 * Declares a view-settings update under a session-bound contract; the method has no
 * OperationContract attribute.
 */
using System.ServiceModel;
using Meltavex.PACS.Services.DTOs;

namespace Meltavex.PACS.Services
{
    [ServiceContract(SessionMode = SessionMode.Required, Name = "ChangeViewSettings")]
    public interface IChangeViewSettings
    {
        void UpdateViewSettings(ViewSetting viewSetting);
    }
}
