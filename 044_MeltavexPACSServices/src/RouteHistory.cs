using System;
using System.Runtime.Serialization;

namespace Meltavex.PACS.Services
{
	/// <summary>This class is a POCO class; an easy way to read this data base table. 
	/// The table is named RouteHistories.</summary>
	[DataContract]
	[Serializable]
	public class RouteHistory
	{
		[DataMember]
		public virtual int ID { get; set; }
		[DataMember]
		public virtual int DestinationID { get; set; }
		/// <summary>
		/// Dataset is a numeric record reference, not a UID string.
		/// </summary>
		[DataMember]
		public virtual long Dataset { get; set; }
		[DataMember]
		public virtual DateTime TimeSent { get; set; }
		[DataMember]
		public virtual bool OverwriteExisting { get; set; }
	}
}
