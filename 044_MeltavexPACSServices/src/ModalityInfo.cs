/*
 * Exposes Modality as a data contract with an explicit, empty constructor.
 */
namespace Meltavex.PACS.Services
{
	using System;
    using System.Runtime.Serialization;
	
	[DataContract]
	[Serializable]
	public class ModalityInfo : Modality
	{
		public ModalityInfo(){}
	}
}
