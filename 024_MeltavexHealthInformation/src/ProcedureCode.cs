/*
 * Serializable procedure code entity holding an id, a code and a description. Its members are
 * written in a fixed order, and it is kept as an object reference in data contract graphs.
 */
using System;
using System.Runtime.Serialization;
using System.ComponentModel;

namespace Meltavex.HealthInformation
{
	[Serializable]
	[DataContract( IsReference = true )]
	public class ProcedureCode
	{
		public ProcedureCode()
		{
			this.Initialize();
		}

		[DataMember( Order = 1 )]
		public Int32 ID { get; set; }

		[DataMember( Order = 2 )]
		public String Code { get; set; }

		[DataMember( Order = 3 )]
		public String Description { get; set; }

		#region Serialization

		private void Initialize()
		{
		}

		/// <summary>
		/// Deserialization skips the constructor, so this hook calls Initialize instead. Initialize
		/// is empty, and any default put there reaches both paths.
		/// </summary>
		[OnDeserializing]
		[EditorBrowsable( EditorBrowsableState.Never )]
		public void OnDeserializing( StreamingContext context )
		{
			this.Initialize();
		}

		#endregion
	}
}
