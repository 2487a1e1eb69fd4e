using System;

namespace Meltavex.Common.DicomData.Iod
{
	/// <summary>
	/// Wrapper class around the XAXRF Acquisition Module.
	/// </summary>
	public sealed class XAXRFAcquisitionModuleIOD : IODLegacy
	{
		/// <summary>
		/// Creates the XAXRF Acquisition Module.
		/// </summary>
		public XAXRFAcquisitionModuleIOD()
		{
		}

		/// <summary>
		/// Creates the XAXRF Acquisition Module with the given ElementList instance.
		/// </summary>
		/// <param name="el"> The specified ElementList instance.</param>
		public XAXRFAcquisitionModuleIOD(ElementList el) : base(el)
		{
		}	

		/// <summary>
		/// Accesses the KVP.
		/// </summary>
		public decimal KVP
		{
			get
			{
				return this.GetDecimal( VrDictionary.Tags.Kvp );
			}
			set
			{
				this.SetDecimal( VrDictionary.Tags.Kvp, value );
			}
		}

		/// <summary>
		/// Accesses the Radiation Setting.
		/// </summary>
		public string RadiationSetting
		{
			get
			{
				return this.GetString( VrDictionary.Tags.RadiationSetting );
			}
			set
			{
				if( value == null )
					throw( new ArgumentNullException( "value" ) );

				this.SetString( VrDictionary.Tags.RadiationSetting, VR.CS, value );
			}
		}

		/// <summary>
		/// Accesses the XRay Tube Current In mA.
		/// </summary>
		public DoubleList XRayTubeCurrentInMA
		{
			get
			{

				// An empty FD element is created on read when the attribute is missing.
				if( !this.elist.Exists( VrDictionary.Tags.XRayTubeCurrentInMA ) )
				{
					this.elist.Add( new Element( VrDictionary.Tags.XRayTubeCurrentInMA, VR.FD ) );
				}

				return new DoubleList( this.elist.Get(VrDictionary.Tags.XRayTubeCurrentInMA) );
			}
		}

		/// <summary>
		/// Accesses the Exposure Time mA In S.
		/// </summary>
		public DoubleList ExposureTimeInMS
		{
			get
			{

				// Same add-on-read rule as the tube current list.
				if( !this.elist.Exists( VrDictionary.Tags.ExposureTimeInMS ) )
				{
					this.elist.Add( new Element( VrDictionary.Tags.ExposureTimeInMS, VR.FD ) );
				}

				return new DoubleList( this.elist.Get(VrDictionary.Tags.ExposureTimeInMS) );
			}
		}

		/// <summary>
		/// Accesses the Exposure In mAs.
		/// </summary>
		public DoubleList ExposureInMas
		{
			get
			{

				if( !this.elist.Exists( VrDictionary.Tags.ExposureInMas ) )
				{
					this.elist.Add( new Element( VrDictionary.Tags.ExposureInMas, VR.FD ) );
				}

				return new DoubleList( this.elist.Get(VrDictionary.Tags.ExposureInMas) );
			}
		}

		/// <summary>
		/// Accesses the Average Pulse Width.
		/// </summary>
		public decimal AveragePulseWidth
		{
			get
			{
				return this.GetDecimal( VrDictionary.Tags.AveragePulseWidth );
			}
			set
			{
				this.SetDecimal( VrDictionary.Tags.AveragePulseWidth, value );
			}
		}

		/// <summary>
		/// Accesses the Acquisition Duration.
		/// </summary>
		public double AcquisitionDuration
		{
			get
			{
				return this.GetDouble(VrDictionary.Tags.AcquisitionDuration);
			}
			set
			{
				this.SetDouble(VrDictionary.Tags.AcquisitionDuration, value);
			}
		}

		/// <summary>
		/// Accesses the Radiation Mode.
		/// </summary>
		public string RadiationMode
		{
			get
			{
				return this.GetString( VrDictionary.Tags.RadiationMode );
			}
			set
			{
				if( value == null )
					throw( new ArgumentNullException( "value" ) );

				this.SetString( VrDictionary.Tags.RadiationMode, VR.CS, value );
			}
		}

		/// <summary>
		/// Accesses the Focal Spot
		/// </summary>
		public DecimalList FocalSpot
		{
			get
			{

				// The list reads the focal spots attribute, plural, although the property is
				// singular.
				if( !this.elist.Exists( VrDictionary.Tags.FocalSpots ) )
				{
					this.elist.Add( new Element( VrDictionary.Tags.FocalSpots, VR.DS ) );
				}

				return new DecimalList( this.elist.Get(VrDictionary.Tags.FocalSpots) );
			}
		}

		/// <summary>
		/// Accesses the Anode Target Material.
		/// </summary>
		public string AnodeTargetMaterial
		{
			get
			{
				return this.GetString( VrDictionary.Tags.AnodeTargetMaterial );
			}
			set
			{
				if( value == null )
					throw( new ArgumentNullException( "value" ) );

				this.SetString( VrDictionary.Tags.AnodeTargetMaterial, VR.CS, value );
			}
		}

		/// <summary>
		/// Accesses the Rectification Type.
		/// </summary>
		public string RectificationType
		{
			get
			{
				return this.GetString( VrDictionary.Tags.RectificationType );
			}
			set
			{
				if( value == null )
					throw( new ArgumentNullException( "value" ) );

				this.SetString( VrDictionary.Tags.RectificationType, VR.CS, value );
			}
		}

		/// <summary>
		/// Accesses the XRay Receptor Type.
		/// </summary>
		public string XRayReceptorType
		{
			get
			{
				return this.GetString( VrDictionary.Tags.XRayReceptorType );
			}
			set
			{
				if( value == null )
					throw( new ArgumentNullException( "value" ) );

				this.SetString( VrDictionary.Tags.XRayReceptorType, VR.CS, value );
			}
		}

		/// <summary>
		/// Accesses the Imager Pixel Spacing.
		/// </summary>
		public DecimalList ImagerPixelSpacing
		{
			get
			{

				if( !this.elist.Exists( VrDictionary.Tags.ImagerPixelSpacing ) )
				{
					this.elist.Add( new Element( VrDictionary.Tags.ImagerPixelSpacing, VR.DS ) );
				}

				return new DecimalList( this.elist.Get(VrDictionary.Tags.ImagerPixelSpacing) );
			}
		}

		/// <summary>
		/// Accesses the Distance Receptor Plane to Detector Housing.
		/// </summary>
		public FloatList DistanceReceptorPlaneToDetectorHousing
		{
			get
			{

				if( !this.elist.Exists( VrDictionary.Tags.DistanceReceptorPlaneToDetectorHousing ) )
				{
					this.elist.Add( new Element( VrDictionary.Tags.DistanceReceptorPlaneToDetectorHousing, VR.FL ) );
				}

				return new FloatList( this.elist.Get(VrDictionary.Tags.DistanceReceptorPlaneToDetectorHousing) );
			}
		}

		/// <summary>
		/// Accesses the Positioner Type.
		/// </summary>
		public string PositionerType
		{
			get
			{
				return this.GetString( VrDictionary.Tags.PositionerType );
			}
			set
			{
				if( value == null )
					throw( new ArgumentNullException( "value" ) );

				this.SetString( VrDictionary.Tags.PositionerType, VR.CS, value );
			}
		}

		/// <summary>
		/// Accesses the C Arm Positioner Tabletop Relationship.
		/// </summary>
		public bool CArmPositionerTabletopRelationship
		{
			get
			{
				// Only a trimmed, case-insensitive YES gives true; NO, any other text or an empty
				// value gives false.
				if( this.GetString(VrDictionary.Tags.C_armPositionerTabletopRelationship).Trim().ToUpper() == "YES" )
				{
					return true;
				}
				else
				{
					return false;
				}

			}
			set
			{
				string s;
				// Writes YES or NO, the two values the getter tells apart.
				if( value )
				{
					s = "YES";
				}
				else
				{
					s = "NO";
				}
				
				// Adds a new element on every set instead of updating the existing one.
				this.elist.Add( new Element( VrDictionary.Tags.C_armPositionerTabletopRelationship, VR.CS, s ) );
			}
		}

		/// <summary>
		/// Accesses the Acquired Image Area Dose Product
		/// </summary>
		public FloatList AcquiredImageAreaDoseProduct
		{
			get
			{

				// A missing dose product is added as an empty FL element on read.
				if( !this.elist.Exists( VrDictionary.Tags.AcquiredImageAreaDoseProduct ) )
				{
					this.elist.Add( new Element( VrDictionary.Tags.AcquiredImageAreaDoseProduct, VR.FL ) );
				}

				return new FloatList( this.elist.Get(VrDictionary.Tags.AcquiredImageAreaDoseProduct) );
			}
		}
	}
}
