using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Meltavex.Integration.RIS
{
    [Serializable]
    [DataContract]
    public class Physician
    {
        /// <summary>
        /// The full name of the physician.
        /// </summary>
        [DataMember]
        public string FullName { get; set; }

        /// <summary>
        /// True if this physician has the "is referring" flag set.
        /// </summary>
        [DataMember]
        public bool IsReferring { get; set; }

        /// <summary>
        /// Holds one method string per NotificationType. Assigning a key again replaces its value.
        /// </summary>
        [DataMember]
        public Dictionary<NotificationType, string> NotificationMethods
        {
            get { return _notificationMethods; }
            set { _notificationMethods = value; }
        }

        /// <summary>
        /// Starts empty for objects built locally. DataContractSerializer skips field initializers,
        /// so a received object holds only what was sent.
        /// </summary>
        private Dictionary<NotificationType, string> _notificationMethods = new Dictionary<NotificationType, string>();
    }
}
