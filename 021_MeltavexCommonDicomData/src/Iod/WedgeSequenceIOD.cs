using System;

namespace Meltavex.Common.DicomData.Iod
{
	/// <summary>
	/// Wrapper class around the Wedge Sequence.
	/// </summary>
	public sealed class WedgeSequenceIOD : SQIOD
	{
		///<summary>
		/// Creates a Wedge Sequence.
		///</summary>
		public WedgeSequenceIOD()
			: base(VrDictionary.Tags.WedgeSequence)
		{
		}

		///<summary>
		/// Creates a Wedge Sequence with the given Element.
		///</summary>
		///<param name="e"> The specified Element instance.</param>
		/// <exception cref="T:System.ArgumentNullException">Thrown when e is null.</exception>
		public WedgeSequenceIOD(Meltavex.Common.DicomData.Element e)
			: base(e)
		{
			// Checked after the base constructor already received e.
			if( e == null )
				throw( new System.ArgumentNullException( "e" ) );
			// Any element whose tag is not the wedge sequence is rejected.
			if( e.Tag != VrDictionary.Tags.WedgeSequence )
				throw( new System.ApplicationException( "Invalid Element for Wedge_Sequence" ) );
		}

		/// <summary>
		/// Accesses the Wedge Number.
		/// </summary>
		public string WedgeNumber
		{
			get
			{
				return this.GetString( VrDictionary.Tags.WedgeNumber );
			}
			set
			{
				if( value == null )
					throw( new ArgumentNullException( "value" ) );

				// Stored as an IS string; the text is not parsed or range-checked here.
				this.SetString( VrDictionary.Tags.WedgeNumber, VR.IS, value );
			}
		}

		/// <summary>
		/// Accesses the Wedge Type.
		/// </summary>
		public string WedgeType
		{
			get
			{
				return this.GetString( VrDictionary.Tags.WedgeType );

			}
			set
			{
				if( value == null )
					throw( new ArgumentNullException( "value" ) );

				this.SetString( VrDictionary.Tags.WedgeType, VR.CS, value );
			}
		}

		/// <summary>
		/// Accesses the Wedge ID.
		/// </summary>
		public string WedgeID
		{
			get
			{
				return this.GetString( VrDictionary.Tags.WedgeId );

			}
			set
			{
				if( value == null )
					throw( new ArgumentNullException( "value" ) );

				this.SetString( VrDictionary.Tags.WedgeId, VR.SH, value );
			}
		}

		/// <summary>
		/// Accesses the Accessory Code.
		/// </summary>
		public string AccessoryCode
		{
			get
			{
				return this.GetString( VrDictionary.Tags.AccessoryCode );

			}
			set
			{
				if( value == null )
					throw( new ArgumentNullException( "value" ) );

				this.SetString( VrDictionary.Tags.AccessoryCode, VR.LO, value );
			}
		}

		/// <summary>
		/// Accesses the Wedge Angle.
		/// </summary>
		public string WedgeAngle
		{
			get
			{
				return this.GetString( VrDictionary.Tags.WedgeAngle );

			}
			set
			{
				if( value == null )
					throw( new ArgumentNullException( "value" ) );

				// The angle is a string in IS form, so callers supply decimal digits themselves.
				this.SetString( VrDictionary.Tags.WedgeAngle, VR.IS, value );
			}
		}

		/// <summary>
		/// Accesses the Wedge Factor.
		/// </summary>
		public decimal WedgeFactor
		{
			get
			{
				return this.GetDecimal( VrDictionary.Tags.WedgeFactor );
			}
			set
			{
				// Stored through the decimal helper, unlike the other wedge values, which are
				// strings.
				this.SetDecimal( VrDictionary.Tags.WedgeFactor, value);
			}
		}

		/// <summary>
		/// Accesses the Wedge Orientation.
		/// </summary>
		public string WedgeOrientation
		{
			get
			{
				return this.GetString( VrDictionary.Tags.WedgeOrientation );

			}
			set
			{
				if( value == null )
					throw( new ArgumentNullException( "value" ) );

				// Orientation is written with a DS representation although the property is a plain
				// string.
				this.SetString( VrDictionary.Tags.WedgeOrientation, VR.DS, value );
			}
		}

		/// <summary>
		/// Accesses the Source To Wedge Tray Distance.
		/// </summary>
		public string SourceToWedgeTrayDistance
		{
			get
			{
				return this.GetString( VrDictionary.Tags.SourceToWedgeTrayDistance );

			}
			set
			{
				if( value == null )
					throw( new ArgumentNullException( "value" ) );

				this.SetString( VrDictionary.Tags.SourceToWedgeTrayDistance, VR.DS, value );
			}
		}
	}
}
