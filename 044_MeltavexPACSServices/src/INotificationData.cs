/*
 * Declares reading notification methods for a long record ID and inserting a new method.
 */
using System.Collections.Generic;
using System.ServiceModel;
using Meltavex.PACS.Services.DTOs;

namespace Meltavex.PACS.Services
{
    public interface INotificationData
    {
        List<NotificationInfo> SelectNotificationMethodsByRecord(long record);
        void InsertNotificationMethod(NotificationMethod method);
    }
}
