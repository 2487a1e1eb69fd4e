/*
 * Plain data contract for one review entry; its properties are virtual, so derived types can
 * override them.
 */
using System;
using System.Runtime.Serialization;

namespace Meltavex.PACS.Services
{
	[DataContract]
	[Serializable]
	public class PeerReview
	{
		[DataMember]
		public virtual int PeerReviewID { get; set; }
		[DataMember]
		public virtual int UserID { get; set; }
		[DataMember]
		public virtual string StudyUID { get; set; }
		[DataMember]
		public virtual string Position { get; set; }
		[DataMember]
		public virtual string Comment { get; set; }
		[DataMember]
		public virtual DateTime LastUpdate { get; set; }
	}
}
