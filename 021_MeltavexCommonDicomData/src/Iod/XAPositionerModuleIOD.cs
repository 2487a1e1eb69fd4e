using System;

namespace Meltavex.Common.DicomData.Iod
{
	/// <summary>
	/// Wrapper class around the XA Positioner Module.
	/// </summary>
	public sealed class XAPositionerModuleIOD : IODLegacy
	{
		/// <summary>
		/// Creates the XA Positioner Module.
		/// </summary>
		public XAPositionerModuleIOD()
		{
		}

		/// <summary>
		/// Creates the XA Positioner Module with the given ElementList instance.
		/// </summary>
		/// <param name="el"> The specified ElementList instance.</param>
		public XAPositionerModuleIOD(ElementList el) : base(el)
		{
		}	
	
		/// <summary>
		/// Accesses the Table Motion.
		/// </summary>
		public string TableMotion
		{
			get
			{
				return this.GetString( VrDictionary.Tags.TableMotion );
			}
			set
			{
				if( value == null )
					throw( new ArgumentNullException( "value" ) );

				this.SetString( VrDictionary.Tags.TableMotion, VR.CS, value );
			}
		}

		/// <summary>
		/// Accesses the Distance Source to Patient.
		/// </summary>
		public decimal DistanceSourcetoPatient
		{
			get
			{
				// The getter returns whatever the decimal helper yields when the attribute is
				// absent.
				return this.GetDecimal( VrDictionary.Tags.DistanceSourceToPatient);
			}
			set
			{
				this.SetDecimal( VrDictionary.Tags.DistanceSourceToPatient, value );
			}
		}

		/// <summary>
		/// Accesses the Distance Source to Detector.
		/// </summary>
		public decimal DistanceSourceToDetector
		{
			get
			{
				return this.GetDecimal( VrDictionary.Tags.DistanceSourceToDetector );
			}
			set
			{
				this.SetDecimal( VrDictionary.Tags.DistanceSourceToDetector, value );
			}
		}

		/// <summary>
		/// Accesses the Estimated Radiographic Magnification Factor.
		/// </summary>
		public decimal EstimatedRadiographicMagnificationFactor
		{
			get
			{
				return this.GetDecimal( VrDictionary.Tags.EstimatedRadiographicMagnificationFactor);
			}
			set
			{
				this.SetDecimal( VrDictionary.Tags.EstimatedRadiographicMagnificationFactor, value );
			}
		}

		/// <summary>
		/// Accesses the Positioner Motion.
		/// </summary>
		public string PositionerMotion
		{
			get
			{
				return this.GetString( VrDictionary.Tags.PositionerMotion );
			}
			set
			{
				if( value == null )
					throw( new ArgumentNullException( "value" ) );

				this.SetString( VrDictionary.Tags.PositionerMotion, VR.CS, value );
			}
		}

		/// <summary>
		/// Accesses the Positioner Primary Angle.
		/// </summary>
		public decimal PositionerPrimaryAngle
		{
			get
			{
				return this.GetDecimal( VrDictionary.Tags.PositionerPrimaryAngle);
			}
			set
			{
				this.SetDecimal( VrDictionary.Tags.PositionerPrimaryAngle, value );
			}
		}

		/// <summary>
		/// Accesses the Positioner Secondary Angle.
		/// </summary>
		public decimal PositionerSecondaryAngle
		{
			get
			{
				return this.GetDecimal( VrDictionary.Tags.PositionerSecondaryAngle);
			}
			set
			{
				this.SetDecimal( VrDictionary.Tags.PositionerSecondaryAngle, value );
			}
		}

		/// <summary>
		/// Accesses the Positioner Primary Angle Increment.
		/// </summary>
		public DecimalList PositionerPrimaryAngleIncrement
		{
			get
			{

				// Reading adds an empty DS element when missing, so the returned list always has a
				// backing element.
				if( !this.elist.Exists( VrDictionary.Tags.PositionerPrimaryAngleIncrement ) )
				{
					this.elist.Add( new Element( VrDictionary.Tags.PositionerPrimaryAngleIncrement, VR.DS ) );
				}

				return new DecimalList( this.elist.Get(VrDictionary.Tags.PositionerPrimaryAngleIncrement) );
			}
		}

		/// <summary>
		/// Accesses the Positioner Secondary Angle Increment.
		/// </summary>
		public DecimalList PositionerSecondaryAngleIncrement
		{
			get
			{

				// The secondary increments are kept apart from the primary ones; nothing here
				// keeps their counts in step.
				if( !this.elist.Exists( VrDictionary.Tags.PositionerSecondaryAngleIncrement ) )
				{
					this.elist.Add( new Element( VrDictionary.Tags.PositionerSecondaryAngleIncrement, VR.DS ) );
				}

				return new DecimalList( this.elist.Get(VrDictionary.Tags.PositionerSecondaryAngleIncrement) );
			}
		}

		/// <summary>
		/// Accesses the Detector Primary Angle.
		/// </summary>
		public decimal DetectorPrimaryAngle
		{
			get
			{
				return this.GetDecimal( VrDictionary.Tags.DetectorPrimaryAngle);
			}
			set
			{
				this.SetDecimal( VrDictionary.Tags.DetectorPrimaryAngle, value );
			}
		}

		/// <summary>
		/// Accesses the Detector Secondary Angle.
		/// </summary>
		public decimal DetectorSecondaryAngle
		{
			get
			{
				return this.GetDecimal( VrDictionary.Tags.DetectorSecondaryAngle);
			}
			set
			{
				this.SetDecimal( VrDictionary.Tags.DetectorSecondaryAngle, value );
			}
		}
	}
}
