/*
 * Carries one recipient's notification record as plain settable properties: a selection flag, the
 * recipient and a comment, one flag per contact channel, an unable-to-contact flag, and a map from
 * NotificationType to a string; nothing is validated.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using Meltavex.Integration.RIS;

namespace Meltavex.PACS.Services
{
    [Serializable]
    public class FindingsNotification
    {
        public bool Selected { get; set; }

        public string Recipient { get; set; }

        public string Comment { get; set; }

        public bool PersonalContact { get; set; }

        public bool TextMessage { get; set; }

        public bool Email { get; set; }

        public bool Fax { get; set; }

        public bool OfficePhone { get; set; }

        public bool MobilePhone { get; set; }

        public bool HomePhone { get; set; }

		public bool VoiceMessage { get; set; }

        public bool Other { get; set; }

        public bool UnableToContact { get; set; }

		public Dictionary<NotificationType, string> NotificationMethods { get { return notificationMethods; } set { this.notificationMethods = value; } }
	    /// <summary>
	    /// Starts as an empty dictionary; the setter swaps in whatever reference it gets, null
	    /// included.
	    /// </summary>
	    private Dictionary<NotificationType, string> notificationMethods =
		    new Dictionary<NotificationType, string>();
	}
}
