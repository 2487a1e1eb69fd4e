/*
 * Data-contract entry with an integer ID, a string value and a modality, each serialized as a
 * member.
 */
using System;
using System.ServiceModel;
using System.Runtime.Serialization;

namespace Meltavex.PACS.Services
{
	[Serializable][DataContract]
	public class Lexicon
	{
		[DataMember] public virtual int LexiconID { get; set; }
		[DataMember] public virtual string Value { get; set; }
		[DataMember]public virtual string Modality { get; set; }
	}
}
