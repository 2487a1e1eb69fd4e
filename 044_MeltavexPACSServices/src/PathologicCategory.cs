using System;
using System.Runtime.Serialization;

namespace Meltavex.PACS.Services
{
	/// <summary>This class is a POCO class; an easy way to read this data base table. 
	/// The table is named PathologicCategories.</summary>
	[DataContract]
	[Serializable]
	public class PathologicCategory
	{
		[DataMember]
		public virtual int ID { get; set; }
		[DataMember]
		public virtual string Name { get; set; }
	}
}
