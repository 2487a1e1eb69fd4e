using System;
using System.Runtime.Serialization;

namespace Meltavex.PACS.Services
{
	/// <summary>This class is a POCO class; an easy way to read this data base table. 
	/// The table is named RouteQueuesSummaryInfo.</summary>
	[DataContract]
	[Serializable]
	public class RouteQueueSummaryInfo
	{
		/// <summary>
		/// Identifies a queued series by its numeric record key.
		/// </summary>
		[DataMember]
		public long Series { get; set; }
		[DataMember]
		public Int32 DestinationID { get; set; }
	}
}
