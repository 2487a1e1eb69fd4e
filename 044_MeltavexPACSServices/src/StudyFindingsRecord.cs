/*
 * Holds one stored findings entry for a study: patient, study and user details, the finding texts,
 * and the notifications sent about it. It is marked [Serializable], so binary serialization
 * includes its private backing fields. GetNotifications builds the notification array from
 * NotificationInfo rows.
 */
using System;
using System.Collections.Generic;
using Meltavex.Integration.RIS;

namespace Meltavex.PACS.Services
{
    [Serializable]
    public class StudyFindingsRecord
    {
        private FindingsNotification[] _notifications;

        /// <summary>
        /// Starts null, unlike Findings, until it is assigned, for example from GetNotifications.
        /// </summary>
        public FindingsNotification[] Notifications
        {
            get { return _notifications; }
            set { _notifications = value; }
        }
        public List<string> Findings
        {
            get { return _findings; }
            set { _findings = value; }
        }
        public string Modality { get; set; }
        public string StudyUID { get; set; }
        public DateTime StudyDate { get; set; }
        public string LastName { get; set; }
        public string FirstName { get; set; }
        public long RecordID { get; set; }
        public string PatientID { get; set; }
        public string UserName { get; set; }
        public string Accession { get; set; }
        public string PatientGroup { get; set; }
        public DateTime StoreDate { get; set; }
        public string UserFirstName { get; set; }
        public string UserLastName { get; set; }

        /// <summary>
        /// Initialized here so Findings reads as an empty list, not null, on a new record.
        /// </summary>
        private List<string> _findings = new List<string>();

        /// <summary>
        /// Each row yields one notification, in row order. UnableToContact is the negation of
        /// Success, and the row's Type, cast to NotificationType, keys a single NotificationMethods
        /// entry holding Value. A null table throws when the foreach enumerates it.
        /// </summary>
        public static FindingsNotification[] GetNotifications(List<NotificationInfo> table)
        {
            List<FindingsNotification> notifications = new List<FindingsNotification>();
            foreach (NotificationInfo info in table)
            {
                FindingsNotification notification = new FindingsNotification();
                notification.UnableToContact = !info.Success;
                notification.Comment = info.Comment;
                notification.Recipient = info.Recipient;
                notification.NotificationMethods.Add((NotificationType)info.Type, info.Value);
                notifications.Add(notification);
            }

            return notifications.ToArray();
        }
    }
}
