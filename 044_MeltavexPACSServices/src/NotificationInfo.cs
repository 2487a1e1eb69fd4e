/*
 * Carries one notification record across serialization boundaries, with the same members as
 * NotificationMethod but without virtual properties.
 */
using System;
using System.Runtime.Serialization;

namespace Meltavex.PACS.Services
{
	[DataContract]
	[Serializable]
	public class NotificationInfo
	{
		[DataMember]
		public long ID { get; set; }
		[DataMember]
		public int Type { get; set; }
		[DataMember]
		public string Value { get; set; }
		[DataMember]
		public string Recipient { get; set; }
		[DataMember]
		public long Record { get; set; }
		[DataMember]
		public string Comment { get; set; }
		[DataMember]
		public DateTime ModifiedDate { get; set; }
		[DataMember]
		public bool Success { get; set; }
	}
}
