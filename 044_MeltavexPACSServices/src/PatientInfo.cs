/*
 * Serializable patient details matching Patient without its ID and ModifiedDate, and with
 * non-virtual properties. BirthTime and RecentStudyDate are nullable, so an unknown date travels
 * as null rather than a default value.
 */
using System;
using System.Runtime.Serialization;

namespace Meltavex.PACS.Services
{
	[DataContract]
	[Serializable]
	public class PatientInfo
	{
		[DataMember]
		public string PatientID { get; set; }
		[DataMember]
		public string PatientGroup { get; set; }
		[DataMember]
		public string LastName { get; set; }
		[DataMember]
		public string FirstName { get; set; }
		[DataMember]
		public DateTime? BirthTime { get; set; }
		[DataMember]
		public string Gender { get; set; }
		[DataMember]
		public bool IsVerified { get; set; }
		[DataMember]
		public bool IsValid { get; set; }
		[DataMember]
		public DateTime? RecentStudyDate { get; set; }
		[DataMember]
		public string MiddleName { get; set; }
	}
}
