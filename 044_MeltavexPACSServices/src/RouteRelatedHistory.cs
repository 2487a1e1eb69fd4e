using System;
using System.Runtime.Serialization;

namespace Meltavex.PACS.Services
{
	/// <summary>This class is a POCO class; an easy way to read this data base table. 
	/// The table is named RouteRelateHistories.</summary>
	[DataContract]
	[Serializable]
	public class RouteRelatedHistory
	{
		[DataMember]
		public virtual int EntryID { get; set; }
		[DataMember]
		public virtual int DestinationID { get; set; }
		[DataMember]
		public virtual string StudyUID { get; set; }
		/// <summary>
		/// Links the routed study to a related study queued for the same destination.
		/// </summary>
		[DataMember]
		public virtual string RelatedStudyUID { get; set; }
		[DataMember]
		public virtual DateTime TimeQueued { get; set; }
	}
}
