using System;
using System.Runtime.Serialization;

namespace Meltavex.PACS.Services
{
	/// <summary>This class is a POCO class; an easy way to read this data base table. 
	/// The table is named Utilizations.</summary>
	[DataContract]
	[Serializable]
	public class Utilization
	{
		/// <summary>
		/// Not a data member, so StudyUID is lost when the object is serialized through the data
		/// contract.
		/// </summary>
		private string _studyUID;
		public string StudyUID
		{
			get { return _studyUID; }
			set { _studyUID = value; }
		}
		[DataMember]
		public virtual long ID { get; set; }
		[DataMember]
		public virtual int UserID { get; set; }
		[DataMember]
		public virtual long Study { get; set; }
		[DataMember]
		public virtual string Position { get; set; }
		[DataMember]
		public virtual string Comment { get; set; }
		[DataMember]
		public virtual DateTime LastUpdate { get; set; }
	}
}
