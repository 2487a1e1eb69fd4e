using System;
using System.Runtime.Serialization;

namespace Meltavex.PACS.Services
{
	/// <summary>This class is a POCO class; an easy way to read this data base table. 
	/// The table is named Qualities.</summary>
	[DataContract]
	[Serializable]
	public class Quality
	{
		/// <summary>
		/// Virtual members and the data contract make renaming a member a change to the exchanged
		/// contract.
		/// </summary>
		[DataMember]
		public virtual int ID { get; set; }
		[DataMember]
		public virtual string Description { get; set; }
	}
}
