using System;

namespace Meltavex.Common.DicomData.Iod
{
	/// <summary>
	/// Wrapper class around the Wedge Position Sequence.
	/// </summary>
	public sealed class WedgePositionSequenceIOD : SQIOD
	{
		///<summary>
		/// Creates the Wedge Position Sequence.
		///</summary>
		public WedgePositionSequenceIOD()
			: base(VrDictionary.Tags.WedgePositionSequence)
		{
		}

		///<summary>
		/// Creates the Wedge Position Sequence with the given Element.
		///</summary>
		///<param name="e"> The specified Element instance.</param>
		/// <exception cref="T:System.ArgumentNullException">Thrown when e is null.</exception>
		public WedgePositionSequenceIOD(Meltavex.Common.DicomData.Element e)
			: base(e)
		{
			// Runs after the base constructor has already taken e.
			if( e == null )
				throw( new System.ArgumentNullException( "e" ) );
			// Only the wedge position sequence tag is accepted; any other element throws.
			if( e.Tag != VrDictionary.Tags.WedgePositionSequence )
				throw( new System.ApplicationException( "Invalid Element for Wedge_Position_Sequence" ) );
		}

		/// <summary>
		/// Accesses the Referenced Wedge Number.
		/// </summary>
		public string ReferencedWedgeNumber
		{
			get
			{
				return this.GetString( VrDictionary.Tags.ReferencedWedgeNumber );
			}
			set
			{
				if( value == null )
					throw( new ArgumentNullException( "value" ) );

				// The number is kept as an IS string, so no numeric range is checked here.
				this.SetString( VrDictionary.Tags.ReferencedWedgeNumber, VR.IS, value );
			}
		}

		/// <summary>
		/// Accesses the Wedge Position.
		/// </summary>
		public string WedgePosition
		{
			get
			{
				return this.GetString( VrDictionary.Tags.WedgePosition );

			}
			set
			{
				if( value == null )
					throw( new ArgumentNullException( "value" ) );

				// A null position is refused; the value is stored as a CS code string.
				this.SetString( VrDictionary.Tags.WedgePosition, VR.CS, value );
			}
		}
	}
}
