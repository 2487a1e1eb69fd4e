/*
 * Serializable link from one procedure code to another. It holds a 64-bit id, the two integer code
 * ids, and a one-byte priority and type. Members are serialized in a fixed order, and the object
 * is kept as a reference in data contract graphs.
 */
using System;
using System.Runtime.Serialization;
using System.ComponentModel;

namespace Meltavex.HealthInformation
{
	[Serializable]
	[DataContract( IsReference = true )]
	public class ProcedureCodeRelationship
	{
		public ProcedureCodeRelationship()
		{
			this.Initialize();
		}

		[DataMember( Order = 1 )]
		public Int64 ID { get; set; }

		[DataMember( Order = 2 )]
		public Int32 ProcedureCodeID { get; set; }

		[DataMember( Order = 3 )]
		public Int32 RelatedProcedureCodeID { get; set; }

		[DataMember( Order = 4 )]
		public Byte Priority { get; set; }

		[DataMember( Order = 5 )]
		public Byte Type { get; set; }

		#region Serialization

		private void Initialize()
		{
		}

		/// <summary>
		/// Deserialization skips the constructor, so this hook calls Initialize. Both are currently
		/// empty.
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
