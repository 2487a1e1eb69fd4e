using System;
using System.Runtime.Serialization;

namespace Meltavex.PACS.Services
{
	/// <summary>This class is a POCO class; an easy way to read this data base table. 
	/// The table is named Patients.</summary>
	[DataContract]
	[Serializable]
	public class Patient
	{
		/// <summary>
		/// ID is the table key; PatientID is the separate patient identifier string.
		/// </summary>
		[DataMember]
		public virtual long ID { get; set; }
		[DataMember]
		public virtual string PatientID { get; set; }
		[DataMember]
		public virtual string PatientGroup { get; set; }
		[DataMember]
		public virtual string LastName { get; set; }
		[DataMember]
		public virtual string FirstName { get; set; }
		[DataMember]
		public virtual DateTime? BirthTime { get; set; }
		[DataMember]
		public virtual string Gender { get; set; }
		[DataMember]
		public virtual DateTime ModifiedDate { get; set; }
		[DataMember]
		public virtual bool IsVerified { get; set; }
		[DataMember]
		public virtual bool IsValid { get; set; }
		[DataMember]
		public virtual DateTime? RecentStudyDate { get; set; }
		[DataMember]
		public virtual string MiddleName { get; set; }
	}
}
