using System;
using System.Runtime.Serialization;

namespace Meltavex.PACS.Services
{
	/// <summary>This class is a POCO class; an easy way to read this data base table. 
	/// The table is named NotificationMethods.</summary>
	[DataContract]
	[Serializable]
	public class NotificationMethod
	{
		/// <summary>
		/// Members are virtual so a mapping layer can override them; renaming any member changes
		/// the contract seen by other services.
		/// </summary>
		[DataMember]
		public virtual long ID { get; set; }
		[DataMember]
		public virtual int Type { get; set; }
		[DataMember]
		public virtual string Value { get; set; }
		[DataMember]
		public virtual string Recipient { get; set; }
		[DataMember]
		public virtual long Record { get; set; }
		[DataMember]
		public virtual string Comment { get; set; }
		[DataMember]
		public virtual DateTime ModifiedDate { get; set; }
		[DataMember]
		public virtual bool Success { get; set; }
	}
}
