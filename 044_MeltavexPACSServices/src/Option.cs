using System;
using System.Runtime.Serialization;

namespace Meltavex.PACS.Services
{
	/// <summary>This class is a POCO class; an easy way to read this data base table. 
	/// The table is named Options.</summary>
	[DataContract]
	[Serializable]
	public class Option
	{
		/// <summary>
		/// Name and Value are both plain strings; any typing of the value is left to the reader.
		/// </summary>
		[DataMember]
		public virtual string Name { get; set; }
		[DataMember]
		public virtual string Value { get; set; }
	}
}
