/*
 * Exposes ExtraElement as a data-contract type with an explicit, empty parameterless constructor.
 */
namespace Meltavex.PACS.Services
{
	using System;
    using System.Runtime.Serialization;

	[DataContract]
	[Serializable]
	public class ExtraElementInfo : ExtraElement
	{
		public ExtraElementInfo(){}
	}
}
