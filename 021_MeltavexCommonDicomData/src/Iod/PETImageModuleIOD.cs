/*
 * Maps the PET Image module's attributes onto typed properties over the inherited element list.
 * Simple values go through the base Get/Set helpers (ushort, decimal, integer, string, date and
 * time). A property that returns a nested object, such as a code sequence, integer list or image
 * type, first adds an empty element of the right VR if the tag is missing. Reading one of those
 * properties can therefore change elist. BitsAllocated is the one setter that checks its value and
 * then calls UpdatePixelDataVr.
 */
using System;
using System.Text;
using Meltavex.Common.ComponentModel;
using Meltavex.Common.DicomData;
using Meltavex.Common.DicomData.Iod;

namespace Meltavex.Common.DicomData.Iod 
{
	/// <summary>
	/// Module view for PET image attributes; it keeps no data of its own and reads and writes
	/// elist.
	/// </summary>
	public sealed class PETImageModuleIOD : IODLegacy
	{


		#region Constructors
		public PETImageModuleIOD()
		{
		}

		public PETImageModuleIOD ( ElementList el )
			:base(el)
		{
		}
		#endregion

		#region Image Instance Attributes
		/// <summary>
		/// A getter with a side effect: if the tag is absent, an empty CS element is added before
		/// it is wrapped, so later writes through ImageTypeIOD have an element to land in.
		/// </summary>
		public ImageTypeIOD ImageType
		{
			get 
			{ 
				if ( !elist.Exists ( VrDictionary.Tags.ImageType ))
				{
					// force the public tags into the element list so the encapsulation
					// can be maintained
					elist.Add (new Element ( VrDictionary.Tags.ImageType, VR.CS )); 
				}

				return new ImageTypeIOD ( elist.Get ( VrDictionary.Tags.ImageType ) ); }
		}

		/// <summary>
		/// Stored as an unsigned short through SetUShort, although the property type is int.
		/// </summary>
		public int SamplesPerPixel
		{
			get { return this.GetUShort ( VrDictionary.Tags.SamplesPerPixel ); }
			set { SetUShort ( VrDictionary.Tags.SamplesPerPixel, value ); }
		}

		public string PhotometricInterpretation
		{
			get { return GetString ( VrDictionary.Tags.PhotometricInterpretation ); }
			set 
			{
				// Null is rejected before anything is written, so the existing element stays
				// unchanged.
				if ( value == null ) throw new  ArgumentNullException ( "value" );
				SetString ( VrDictionary.Tags.PhotometricInterpretation, VR.CS, value ); 
			}
		}


		public int BitsAllocated
		{
			get { return GetUShort ( VrDictionary.Tags.BitsAllocated ); }
			set
			{
				// Only 8, 16 and 32 pass. UpdatePixelDataVr runs after the new value is stored, so
				// it sees the updated BitsAllocated. Any other value, for example 12, throws
				// before the element is touched.
				switch(value)
				{
					case 8:
					case 16:
					case 32:
						SetUShort(VrDictionary.Tags.BitsAllocated, value); 
						UpdatePixelDataVr();
						break;
					default: throw new ArgumentException(" Invalid argument");
				}
			}
		}

		/// <summary>
		/// Unlike BitsAllocated, this setter and the HighBit setter store any value without
		/// checking it.
		/// </summary>
		public int BitsStored
		{
			get { return GetUShort ( VrDictionary.Tags.BitsStored ); }
			set { SetUShort ( VrDictionary.Tags.BitsStored, value );  }
		}

		public int HighBit
		{
			get { return GetUShort ( VrDictionary.Tags.HighBit ); }
			set { SetUShort ( VrDictionary.Tags.HighBit, value ); }
		}

		public decimal RescaleIntercept
		{
			get { return GetDecimal ( VrDictionary.Tags.RescaleIntercept ); }
			set { SetDecimal ( VrDictionary.Tags.RescaleIntercept, value ); }
		}

		public decimal RescaleSlope
		{
			get { return GetDecimal ( VrDictionary.Tags.RescaleSlope ); }
			set { SetDecimal ( VrDictionary.Tags.RescaleSlope, value ); }
		}

		public decimal FrameReferenceTime
		{
			get { return GetDecimal ( VrDictionary.Tags.FrameReferenceTime ); }
			set { SetDecimal ( VrDictionary.Tags.FrameReferenceTime, value ); }
		}

		public decimal TriggerTime
		{
			get { return GetDecimal ( VrDictionary.Tags.TriggerTime ); }
			set { SetDecimal ( VrDictionary.Tags.TriggerTime, value ); }
		}

		public decimal FrameTime
		{
			get { return GetDecimal ( VrDictionary.Tags.FrameTime ); }
			set { SetDecimal ( VrDictionary.Tags.FrameTime, value ); }
		}

		/// <summary>
		/// LowRRValue and HighRRValue go through the integer helpers, not the ushort or decimal
		/// ones.
		/// </summary>
		public int LowRRValue
		{
			get { return GetInteger ( VrDictionary.Tags.LowRRValue ); }
			set { SetInteger ( VrDictionary.Tags.LowRRValue, value ); }
		}

		public int HighRRValue
		{
			get { return GetInteger ( VrDictionary.Tags.HighRRValue ); }
			set { SetInteger ( VrDictionary.Tags.HighRRValue, value ); }
		}

		public bool LossyImageCompression
		{
			get
			{
				// The stored text is trimmed and upper-cased, and the result is true only when it
				// ends in '1'. For example "01" and " 1 " give true, while "00" and "10" give
				// false. An empty value gives false.
				if(this.GetString ( VrDictionary.Tags.LossyImageCompression ).Trim().ToUpper().EndsWith("1")) return true;
				return false;
			}
			set
			{
				// Always writes the two-character codes "01" or "00", which the getter above reads
				// back as true or false.
				if(value)
					SetString ( VrDictionary.Tags.LossyImageCompression, VR.CS, "01" );
				else
					SetString ( VrDictionary.Tags.LossyImageCompression, VR.CS, "00" );
			}
		}

		public int ImageIndex
		{
			get { return GetUShort ( VrDictionary.Tags.ImageIndex ); }
			set { SetUShort ( VrDictionary.Tags.ImageIndex, value ); }
		}

		/// <summary>
		/// Date, time and combined date-time are three separate tags, each with its own Get/Set
		/// helper. Setting one does not update the others.
		/// </summary>
		public DateTime AcquisitionDate
		{
			get { return GetDate(Meltavex.Common.DicomData.VrDictionary.Tags.AcquisitionDate );  }
			set { SetDate(VrDictionary.Tags.AcquisitionDate, value); }
		}

		public DateTime AcquisitionTime
		{
			get { return GetTime(VrDictionary.Tags.AcquisitionTime );  }
			set { SetTime(VrDictionary.Tags.AcquisitionTime, value); }
		}

		public DateTime AcquisitionDateTime
		{
			get { return GetDateTime(VrDictionary.Tags.AcquisitionDateTime );  }
			set { SetDateTime(VrDictionary.Tags.AcquisitionDateTime, value); }
		}

		public int ActualFrameDuration
		{
			get { return GetInteger ( VrDictionary.Tags.ActualFrameDuration ); }
			set { SetInteger ( VrDictionary.Tags.ActualFrameDuration, value ); }
		}

		public int NominalInterval
		{
			get { return GetInteger ( VrDictionary.Tags.NominalInterval ); }
			set { SetInteger ( VrDictionary.Tags.NominalInterval, value ); }
		}

		public int IntervalsAcquired
		{
			get { return GetInteger ( VrDictionary.Tags.IntervalsAcquired ); }
			set { SetInteger ( VrDictionary.Tags.IntervalsAcquired, value ); }
		}

		public int IntervalsRejected
		{
			get { return GetInteger ( VrDictionary.Tags.IntervalsRejected ); }
			set { SetInteger ( VrDictionary.Tags.IntervalsRejected, value ); }
		}

		public int PrimaryPromptsCountsAccumulated
		{
			get { return GetInteger ( VrDictionary.Tags.PrimaryPromptsCountsAccumulated ); }
			set { SetInteger ( VrDictionary.Tags.PrimaryPromptsCountsAccumulated, value ); }
		}

		public IntegerList SecondaryCountsAccumulated
		{
			get 
			{ 
				// If the tag is missing, an empty IS element is created so the returned
				// IntegerList always wraps a real element in elist.
				if ( !elist.Exists ( VrDictionary.Tags.SecondaryCountsAccumulated ))
				{
					// force the public tags into the element list so the encapsulation
					// can be maintained
					elist.Add (new Element ( VrDictionary.Tags.SecondaryCountsAccumulated, VR.IS )); 
				}

				return new IntegerList(elist.Get ( VrDictionary.Tags.SecondaryCountsAccumulated ) ); }
		}

		public decimal SliceSensitivityFactor
		{
			get { return GetDecimal ( VrDictionary.Tags.SliceSensitivityFactor ); }
			set { SetDecimal ( VrDictionary.Tags.SliceSensitivityFactor, value ); }
		}

		public decimal DecayFactor
		{
			get { return GetDecimal ( VrDictionary.Tags.DecayFactor ); }
			set { SetDecimal ( VrDictionary.Tags.DecayFactor, value ); }
		}

		public decimal DoseCalibrationFactor
		{
			get { return GetDecimal ( VrDictionary.Tags.DoseCalibrationFactor ); }
			set { SetDecimal ( VrDictionary.Tags.DoseCalibrationFactor, value ); }
		}

		public decimal ScatterFractionFactor
		{
			get { return GetDecimal ( VrDictionary.Tags.ScatterFractionFactor ); }
			set { SetDecimal ( VrDictionary.Tags.ScatterFractionFactor, value ); }
		}


		public decimal DeadTimeFactor
		{
			get { return GetDecimal ( VrDictionary.Tags.DeadTimeFactor ); }
			set { SetDecimal ( VrDictionary.Tags.DeadTimeFactor, value ); }
		}
		
		public ReferencedInstanceIOD ReferencedOverlaySequence
		{
			get 
			{ 
				// Uses the retired overlay-sequence tag, and adds an empty SQ element when it is
				// absent, so the reference wrapper can be filled in.
				if ( !elist.Exists ( VrDictionary.Tags.ReferencedOverlaySequenceRetired ))
				{
					// force the tags into the element list so the encapsulation
					// can be maintained
					elist.Add ( new Element ( VrDictionary.Tags.ReferencedOverlaySequenceRetired, VR.SQ ));
				} 

				return new ReferencedInstanceIOD ( elist.Get ( VrDictionary.Tags.ReferencedOverlaySequenceRetired ));

			}
		}

		/// <summary>
		/// The getter returns the UID as an AbstractSyntax via GetASN. The setter stores it through
		/// the general SetUid helper.
		/// </summary>
		public AbstractSyntax ReferencedSOPClassUID
		{
			get { return GetASN(VrDictionary.Tags.ReferencedSopClassUid); }
			set { SetUid(VrDictionary.Tags.ReferencedSopClassUid, value); }
		}

		public Uid ReferencedSOPInstanceUID
		{
			get { return GetUid(VrDictionary.Tags.ReferencedSopInstanceUid); }
			set { SetUid(VrDictionary.Tags.ReferencedSopInstanceUid, value); }
		}

		public ReferencedInstanceIOD ReferencedCurveSequence
		{
			get
			{
				// Relies on the base GetReferencedInstanceIOD helper rather than the inline
				// Exists/Add pattern used by the overlay sequence above.
				return GetReferencedInstanceIOD ( VrDictionary.Tags.ReferencedCurveSequenceRetired );
			}
		}

		public string SliceProgressionDirection
		{
			get { return GetString ( VrDictionary.Tags.SliceProgressionDirection ); }
			set 
			{
				// Null is refused; an empty string is passed on to SetString.
				if ( value == null ) throw new ArgumentNullException ( "value" );
				SetString ( VrDictionary.Tags.SliceProgressionDirection, VR.CS, value ); 
			}
		}
		
		public CodeSequenceMacroIOD ViewCodeSequence
		{
			get 			
			{ 
				// Missing view code sequences are created as empty SQ elements so the
				// CodeSequenceMacroIOD always has a backing element.
				if ( !elist.Exists ( VrDictionary.Tags.ViewCodeSequence ))
				{
					// force the public tags into the element list so the encapsulation
					// can be maintained
					elist.Add (new Element ( VrDictionary.Tags.ViewCodeSequence, VR.SQ )); 
				}

				return new CodeSequenceMacroIOD ( elist.Get ( VrDictionary.Tags.ViewCodeSequence ) );
			}
		}

		public CodeSequenceMacroIOD ViewModifierCodeSequence
		{
			get 	
			{ 
				// Same create-if-missing step as ViewCodeSequence, for the modifier tag.
				if ( !elist.Exists ( VrDictionary.Tags.ViewModifierCodeSequence ))
				{
					// force the public tags into the element list so the encapsulation
					// can be maintained
					elist.Add (new Element ( VrDictionary.Tags.ViewModifierCodeSequence, VR.SQ )); 
				}

				return new CodeSequenceMacroIOD ( elist.Get ( VrDictionary.Tags.ViewModifierCodeSequence ) ); 
			}
		}

		#endregion


	}

}
