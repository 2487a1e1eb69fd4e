/*
 * Filter with a nullable ID, queue-time bounds and destination ID plus two study UIDs; unlike
 * sibling filters, the UID strings come back exactly as stored.
 */
using System;
using System.Runtime.Serialization;

namespace Meltavex.PACS.Services
{
	[Serializable] public class RouteHistoryFilter : FilterBase
	{
		[DataMember]
		public int? ID { get; set; }
		[DataMember]
		public DateTime? StartTimeQueued { get; set; }
		[DataMember]
		public DateTime? EndTimeQueued { get; set; }
		[DataMember]
		public int? DestinationID { get; set; }
		[DataMember]
		public string StudyUID { get; set; }
		[DataMember]
		public string RelatedStudyUID { get; set; }

	}
}
