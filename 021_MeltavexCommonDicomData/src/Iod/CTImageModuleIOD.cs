namespace Meltavex.Common.DicomData.Iod
{
	/// <summary>
	///     <b>CT Image IOD Module</b>
	///     <para>
	///     Used in CT Images
	///     </para>
	/// </summary>
	public sealed class CTImageModuleIOD : IODLegacy
	{
		/// <summary> Default constructor (required for serialization) </summary>
		public CTImageModuleIOD() {}

		/// <summary> C'tor assuming existing formatted data (used when wrapping datasets) </summary>
		public CTImageModuleIOD( ElementList el ) : base( el ) {}

		/// <summary> Image Type </summary>
		public ImageTypeIOD ImageType
		{
			// Getting the image type creates an empty CS element when none exists, so even a read
			// adds the tag to the dataset. The returned wrapper sits over that stored element, and
			// changes made through it land in the dataset.
			get
			{
				if(!elist.Exists( VrDictionary.Tags.ImageType ))
					elist.Add( new Element( VrDictionary.Tags.ImageType, VR.CS ) );

				// Every call builds a new wrapper, but all of them share the one stored element.
				return new ImageTypeIOD( elist.Get( VrDictionary.Tags.ImageType ) );
			}
		}

		/// <summary> Samples Per Pixel </summary>
		public int SamplesPerPixel
		{
			get { return GetUShort( VrDictionary.Tags.SamplesPerPixel ); }
			// The value is stored through the unsigned-short setter, so it is meant to fit in 0 to
			// 65535.
			set { SetUShort( VrDictionary.Tags.SamplesPerPixel, value ); }
		}

		/// <summary> Photometric Interpretation </summary>
		public string PhotometricInterpretation
		{
			get { return GetString( VrDictionary.Tags.PhotometricInterpretation ); }

			set
			{
				// A null string is refused here and not written as an empty value. The same rule
				// holds for every string setter in this module.
				if(value == null)
					throw new System.ArgumentNullException( "value" );

				SetString( VrDictionary.Tags.PhotometricInterpretation, VR.CS, value );
			}
		}

		/// <summary> Bits Allocated. Valid values are 8, 16, and 32. </summary>
		public int BitsAllocated
		{
			get { return GetUShort( VrDictionary.Tags.BitsAllocated ); }

			set
			{
				// Only 8, 16 and 32 get past this check. Any other value throws before anything is
				// written, so the stored tag and the pixel data VR stay as they were.
				if(value != 8 && value != 16 && value != 32)
					throw new System.ArgumentException( " Invalid argument" );

				SetUShort( VrDictionary.Tags.BitsAllocated, value );
				// This must run after the new bits-allocated value is stored, so the pixel data VR
				// is worked out from the updated width.
				UpdatePixelDataVr();
			}
		}

		/// <summary> Bits Stored </summary>
		public int BitsStored
		{
			get { return GetUShort( VrDictionary.Tags.BitsStored ); }
			set { SetUShort( VrDictionary.Tags.BitsStored, value ); }
		}

		/// <summary> High Bit </summary>
		public int HighBit
		{
			get { return GetUShort( VrDictionary.Tags.HighBit ); }
			set { SetUShort( VrDictionary.Tags.HighBit, value ); }
		}

		/// <summary> Rescale Intercept </summary>
		public decimal RescaleIntercept
		{
			get { return GetDecimal( VrDictionary.Tags.RescaleIntercept ); }
			set { SetDecimal( VrDictionary.Tags.RescaleIntercept, value ); }
		}

		/// <summary> Rescale Slope</summary>
		public decimal RescaleSlope
		{
			get { return GetDecimal( VrDictionary.Tags.RescaleSlope ); }
			set { SetDecimal( VrDictionary.Tags.RescaleSlope, value ); }
		}

		/// <summary> KVP </summary>
		public decimal KVP
		{
			get { return GetDecimal( VrDictionary.Tags.Kvp ); }
			set { SetDecimal( VrDictionary.Tags.Kvp, value ); }
		}

		/// <summary> Acquisition Number </summary>
		public int AcquisitionNumber
		{
			get { return GetInteger( VrDictionary.Tags.AcquisitionNumber ); }
			set { SetInteger( VrDictionary.Tags.AcquisitionNumber, value ); }
		}

		/// <summary> Scan Options </summary>
		public StringList ScanOptions
		{
			get
			{
				// Like ImageType, this getter adds an empty CS element on first read, so just
				// looking at the value adds the tag.
				if(!elist.Exists( VrDictionary.Tags.ScanOptions ))
					elist.Add( new Element( VrDictionary.Tags.ScanOptions, VR.CS ) );

				return new StringList( elist.Get( VrDictionary.Tags.ScanOptions ) );
			}
		}

		/// <summary> Data Collection Diameter </summary>
		public decimal DataCollectionDiameter
		{
			get { return GetDecimal( VrDictionary.Tags.DataCollectionDiameter ); }
			set { SetDecimal( VrDictionary.Tags.DataCollectionDiameter, value ); }
		}

		/// <summary> Reconstruction Diameter </summary>
		public decimal ReconstructionDiameter
		{
			get { return GetDecimal( VrDictionary.Tags.ReconstructionDiameter ); }
			set { SetDecimal( VrDictionary.Tags.ReconstructionDiameter, value ); }
		}

		/// <summary> Distance Source To Detector </summary>
		public decimal DistanceSourceToDetector
		{
			get { return GetDecimal( VrDictionary.Tags.DistanceSourceToDetector ); }
			set { SetDecimal( VrDictionary.Tags.DistanceSourceToDetector, value ); }
		}

		/// <summary> Distance Source To Patient </summary>
		public decimal DistanceSourceToPatient
		{
			get { return GetDecimal( VrDictionary.Tags.DistanceSourceToPatient ); }
			set { SetDecimal( VrDictionary.Tags.DistanceSourceToPatient, value ); }
		}

		/// <summary> Gantry Detector Tilt </summary>
		public decimal GantryDetectorTilt
		{
			get { return GetDecimal( VrDictionary.Tags.GantryDetectorTilt ); }
			set { SetDecimal( VrDictionary.Tags.GantryDetectorTilt, value ); }
		}

		/// <summary> Table Height </summary>
		public decimal TableHeight
		{
			get { return GetDecimal( VrDictionary.Tags.TableHeight ); }
			set { SetDecimal( VrDictionary.Tags.TableHeight, value ); }
		}

		/// <summary> Rotation Direction </summary>
		public string RotationDirection
		{
			get { return GetString( VrDictionary.Tags.RotationDirection ); }

			set
			{
				if(value == null)
					throw new System.ArgumentNullException( "value" );

				SetString( VrDictionary.Tags.RotationDirection, VR.CS, value );
			}
		}

		/// <summary> Exposure Time </summary>
		public int ExposureTime
		{
			get { return GetUShort( VrDictionary.Tags.ExposureTime ); }
			set { SetUShort( VrDictionary.Tags.ExposureTime, value ); }
		}

		/// <summary> X-Ray Tube Current </summary>
		public int XRayTubeCurrent
		{
			get { return GetUShort( VrDictionary.Tags.XrayTubeCurrent ); }
			set { SetUShort( VrDictionary.Tags.XrayTubeCurrent, value ); }
		}

		/// <summary> Exposure </summary>
		public int Exposure
		{
			get { return GetUShort( VrDictionary.Tags.Exposure ); }
			set { SetUShort( VrDictionary.Tags.Exposure, value ); }
		}

		/// <summary> Exposure In uAs </summary>
		public int ExposureInUAS
		{
			get { return GetUShort( VrDictionary.Tags.ExposureInUas ); }
			set { SetUShort( VrDictionary.Tags.ExposureInUas, value ); }
		}

		/// <summary> Filter Type  </summary>
		public string FilterType
		{
			get { return GetString( VrDictionary.Tags.FilterType ); }

			set
			{
				if(value == null)
					throw new System.ArgumentNullException( "value" );

				// Filter type is written as SH, while the other string setters in this module use
				// CS.
				SetString( VrDictionary.Tags.FilterType, VR.SH, value );
			}
		}

		/// <summary> Generator Power </summary>
		public int GeneratorPower
		{
			get { return GetUShort( VrDictionary.Tags.GeneratorPower ); }
			set { SetUShort( VrDictionary.Tags.GeneratorPower, value ); }
		}

		/// <summary> Focal Spots </summary>
		public DecimalList FocalSpots
		{
			get
			{
				// The focal spots element is created with VR DS, and DecimalList reads it through
				// that VR.
				if(!elist.Exists( VrDictionary.Tags.FocalSpots ))
					elist.Add( new Element( VrDictionary.Tags.FocalSpots, VR.DS ) );

				return new DecimalList( elist.Get( VrDictionary.Tags.FocalSpots ) );
			}
		}

		/// <summary> Convolution Kernel </summary>
		public StringList ConvolutionKernel
		{
			get
			{
				// Convolution kernel values are SH, not CS, so the element is created with the VR
				// that matches the tag.
				if(!elist.Exists( VrDictionary.Tags.ConvolutionKernel ))
					elist.Add( new Element( VrDictionary.Tags.ConvolutionKernel, VR.SH ) );

				return new StringList( elist.Get( VrDictionary.Tags.ConvolutionKernel ) );
			}
		}

		/// <summary> Revolution Time </summary>
		public double RevolutionTime
		{
			get { return GetDouble( VrDictionary.Tags.RevolutionTime ); }
			set { SetDouble( VrDictionary.Tags.RevolutionTime, value ); }
		}

		/// <summary> Single Collimation Width </summary>
		public double SingleCollimationWidth
		{
			get { return GetDouble( VrDictionary.Tags.SingleCollimationWidth ); }
			set { SetDouble( VrDictionary.Tags.SingleCollimationWidth, value ); }
		}

		/// <summary> Total Collimation Width </summary>
		public double TotalCollimationWidth
		{
			get { return GetDouble( VrDictionary.Tags.TotalCollimationWidth ); }
			set { SetDouble( VrDictionary.Tags.TotalCollimationWidth, value ); }
		}

		/// <summary> Table Speed </summary>
		public double TableSpeed
		{
			get { return GetDouble( VrDictionary.Tags.TableSpeed ); }
			set { SetDouble( VrDictionary.Tags.TableSpeed, value ); }
		}

		/// <summary> Table Feed Per Rotation </summary>
		public double TableFeedPerRotation
		{
			get { return GetDouble( VrDictionary.Tags.TableFeedPerRotation ); }
			set { SetDouble( VrDictionary.Tags.TableFeedPerRotation, value ); }
		}

		/// <summary> Spiral Pitch Factor </summary>
		public double SpiralPitchFactor
		{
			get { return GetDouble( VrDictionary.Tags.SpiralPitchFactor ); }
			set { SetDouble( VrDictionary.Tags.SpiralPitchFactor, value ); }
		}

		/// <summary> Exposure Modulation Type </summary>
		public string ExposureModulationType
		{
			get { return GetString( VrDictionary.Tags.ExposureModulationType ); }

			set
			{
				if(value == null)
					throw new System.ArgumentNullException( "value" );

				SetString( VrDictionary.Tags.ExposureModulationType, VR.CS, value );
			}
		}

		/// <summary> Estimated Dose Saving </summary>
		public DoubleList EstimatedDoseSaving
		{
			get
			{
				// The element is created as FD, so values are binary doubles and not decimal
				// strings, unlike the DS lists.
				if(!elist.Exists( VrDictionary.Tags.EstimatedDoseSaving ))
					elist.Add( new Element( VrDictionary.Tags.EstimatedDoseSaving, VR.FD ) );

				return new DoubleList( elist.Get( VrDictionary.Tags.EstimatedDoseSaving ) );
			}
		}

		/// <summary> CTDI Vol </summary>
		public DoubleList CtdiVol
		{
			get
			{
				if(!elist.Exists( VrDictionary.Tags.CtdiVol ))
					elist.Add( new Element( VrDictionary.Tags.CtdiVol, VR.FD ) );

				return new DoubleList( elist.Get( VrDictionary.Tags.CtdiVol ) );
			}
		}
	}
}
