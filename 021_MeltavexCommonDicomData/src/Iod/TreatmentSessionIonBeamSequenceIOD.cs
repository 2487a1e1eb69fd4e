using System;

namespace Meltavex.Common.DicomData.Iod
{
	/// <summary>
	///Provides an interface to a DICOM Treatment_Session_Ion_Beam_Sequence.
	/// </summary>
	public sealed class TreatmentSessionIonBeamSequenceIOD : SQIOD
	{
		/// <summary>
		///Create a new instance of a TreatmentSessionIonBeamSequenceIOD
		/// </summary>
		public TreatmentSessionIonBeamSequenceIOD() : base(VrDictionary.Tags.TreatmentSessionIonBeamSequence)
		{
		}

		/// <summary>
		///Constructor that takes a generic DICOM element
		/// </summary>
		/// <param name="e">Element to create TreatmentSessionIonBeamSequenceIOD from</param>
		public TreatmentSessionIonBeamSequenceIOD(Element e) : base(e)
		{
			// A null element is rejected here, but only after the base constructor has already
			// been given it.
			if(e == (Element)null)
			{
				throw new System.ArgumentNullException("e");
			}
			// The element must carry the ion beam session tag, so a wrapper is never built over a
			// different sequence.
			if(e.Tag != VrDictionary.Tags.TreatmentSessionIonBeamSequence)
			{
				throw new System.ApplicationException("Invalid Element for Treatment_Session_Ion_Beam_Sequence");
			}
		}
		/// <summary>
		///Provides access to the Referenced_Beam_Number element. This attribute is accessed via a string.
		/// </summary>
		public string ReferencedBeamNumber
		{
			// A getter reads the stored text as it is; the IS type applies only when the setter
			// writes.
			get
			{
				return GetString(VrDictionary.Tags.ReferencedBeamNumber);
			}
			set
			{
				// Null is refused here, so clearing this field means removing the element rather
				// than setting it to null.
				if(value == (string)null)
				{
					throw new System.ArgumentNullException("value");
				}
				SetString(VrDictionary.Tags.ReferencedBeamNumber, VR.IS, value);
			}
		}
		/// <summary>
		///Provides access to the Beam_Name element. This attribute is accessed via a string.
		/// </summary>
		public string BeamName
		{
			get
			{
				return GetString(VrDictionary.Tags.BeamName);
			}
			set
			{
				if(value == (string)null)
				{
					throw new System.ArgumentNullException("value");
				}
				SetString(VrDictionary.Tags.BeamName, VR.LO, value);
			}
		}
		/// <summary>
		///Provides access to the Beam_Description element. This attribute is accessed via a string.
		/// </summary>
		public string BeamDescription
		{
			get
			{
				return GetString(VrDictionary.Tags.BeamDescription);
			}
			set
			{
				if(value == (string)null)
				{
					throw new System.ArgumentNullException("value");
				}
				SetString(VrDictionary.Tags.BeamDescription, VR.ST, value);
			}
		}
		/// <summary>
		///Provides access to the Beam_Type element. This attribute is accessed via a string.
		/// </summary>
		public string BeamType
		{
			get
			{
				return GetString(VrDictionary.Tags.BeamType);
			}
			set
			{
				if(value == (string)null)
				{
					throw new System.ArgumentNullException("value");
				}
				SetString(VrDictionary.Tags.BeamType, VR.CS, value);
			}
		}
		/// <summary>
		///Provides access to the Radiation_Type element. This attribute is accessed via a string.
		/// </summary>
		public string RadiationType
		{
			get
			{
				return GetString(VrDictionary.Tags.RadiationType);
			}
			set
			{
				if(value == (string)null)
				{
					throw new System.ArgumentNullException("value");
				}
				SetString(VrDictionary.Tags.RadiationType, VR.CS, value);
			}
		}
		/// <summary>
		///Provides access to the Radiation_Mass_Number element. This attribute is accessed via a string.
		/// </summary>
		public string RadiationMassNumber
		{
			get
			{
				return GetString(VrDictionary.Tags.RadiationMassNumber);
			}
			set
			{
				if(value == (string)null)
				{
					throw new System.ArgumentNullException("value");
				}
				SetString(VrDictionary.Tags.RadiationMassNumber, VR.IS, value);
			}
		}
		/// <summary>
		///Provides access to the Radiation_Atomic_Number element. This attribute is accessed via a string.
		/// </summary>
		public string RadiationAtomicNumber
		{
			get
			{
				return GetString(VrDictionary.Tags.RadiationAtomicNumber);
			}
			set
			{
				if(value == (string)null)
				{
					throw new System.ArgumentNullException("value");
				}
				SetString(VrDictionary.Tags.RadiationAtomicNumber, VR.IS, value);
			}
		}
		/// <summary>
		///Provides access to the Radiation_Charge_State element. This attribute is accessed via a short.
		/// </summary>
		public int RadiationChargeState
		{
			get
			{
				// A missing element or one with no values reads as 0, so a stored 0 and an absent
				// value look the same to callers.
				if(e.Exists(VrDictionary.Tags.RadiationChargeState))
				{
					Element eElem = e.GetSequenceElement(VrDictionary.Tags.RadiationChargeState);
					if(eElem.VM > 0)
					{
						// The stored value is read as a short and widened to int on return.
						return (short)eElem.GetValue(0);
					}
				}
				return (int)0;
			}
			set
			{
				// The cast keeps only the low 16 bits, so values outside -32768..32767 wrap
				// silently; for example 40000 is stored as -25536.
				short tmpVal = (short)value;
				// The element is created on first write so that it is stored with the SS type the
				// getter expects.
				if(!e.Exists(VrDictionary.Tags.RadiationChargeState))
				{
					e.Add(new Element(VrDictionary.Tags.RadiationChargeState, VR.SS, tmpVal));
				}
				else
				{
					Element eElem = e.GetSequenceElement(VrDictionary.Tags.RadiationChargeState);
					// An element that exists with no values gets one appended, since position 0
					// cannot be set before a value is there.
					if(eElem.VM == 0)
					{
						eElem.Add(tmpVal);
					}
					else
					{
						// Only the first value is replaced; any further values in the element stay
						// as they were.
						eElem.SetValue(0, tmpVal);
					}
				}
			}
		}
		/// <summary>
		///Provides access to the Scan_Mode element. This attribute is accessed via a string.
		/// </summary>
		public string ScanMode
		{
			get
			{
				return GetString(VrDictionary.Tags.ScanMode);
			}
			set
			{
				if(value == (string)null)
				{
					throw new System.ArgumentNullException("value");
				}
				SetString(VrDictionary.Tags.ScanMode, VR.CS, value);
			}
		}
		/// <summary>
		///Provides access to the Referenced_Tolerance_Table_Number element. This attribute is accessed via a string.
		/// </summary>
		public string ReferencedToleranceTableNumber
		{
			get
			{
				return GetString(VrDictionary.Tags.ReferencedToleranceTableNumber);
			}
			set
			{
				if(value == (string)null)
				{
					throw new System.ArgumentNullException("value");
				}
				SetString(VrDictionary.Tags.ReferencedToleranceTableNumber, VR.IS, value);
			}
		}
		/// <summary>
		///Provides access to the Beam_Limiting_Device_Leaf_Pairs_Sequence
		/// </summary>
		public BeamLimitingDeviceLeafPairsSequenceIOD BeamLimitingDeviceLeafPairsSequence
		{
			get
			{
				// Reading this property adds an empty SQ element when none exists, so even a
				// read-only caller changes the dataset.
				if(!e.Exists(VrDictionary.Tags.BeamLimitingDeviceLeafPairsSequence))
				{
					e.Add(new Element(VrDictionary.Tags.BeamLimitingDeviceLeafPairsSequence, VR.SQ));
				}
				// The wrapper is built fresh on each read over the same element, so items added
				// through one wrapper are seen by the next.
				return new BeamLimitingDeviceLeafPairsSequenceIOD(e.GetSequenceElement(VrDictionary.Tags.BeamLimitingDeviceLeafPairsSequence));
			}
		}
		/// <summary>
		///Provides access to the Referenced_Patient_Setup_Number element. This attribute is accessed via a string.
		/// </summary>
		public string ReferencedPatientSetupNumber
		{
			get
			{
				return GetString(VrDictionary.Tags.ReferencedPatientSetupNumber);
			}
			set
			{
				if(value == (string)null)
				{
					throw new System.ArgumentNullException("value");
				}
				SetString(VrDictionary.Tags.ReferencedPatientSetupNumber, VR.IS, value);
			}
		}
		/// <summary>
		///Provides access to the Referenced_Verification_Image_Sequence
		/// </summary>
		public ReferencedVerificationImageSequenceIOD ReferencedVerificationImageSequence
		{
			get
			{
				// This read also creates an empty sequence as a side effect, as in the other
				// sequence getters.
				if(!e.Exists(VrDictionary.Tags.ReferencedVerificationImageSequence))
				{
					e.Add(new Element(VrDictionary.Tags.ReferencedVerificationImageSequence, VR.SQ));
				}
				return new ReferencedVerificationImageSequenceIOD(e.GetSequenceElement(VrDictionary.Tags.ReferencedVerificationImageSequence));
			}
		}
		/// <summary>
		///Provides access to the Referenced_Measured_Dose_Reference_Sequence
		/// </summary>
		public ReferencedMeasuredDoseReferenceSequenceIOD ReferencedMeasuredDoseReferenceSequence
		{
			get
			{
				if(!e.Exists(VrDictionary.Tags.ReferencedMeasuredDoseReferenceSequence))
				{
					e.Add(new Element(VrDictionary.Tags.ReferencedMeasuredDoseReferenceSequence, VR.SQ));
				}
				return new ReferencedMeasuredDoseReferenceSequenceIOD(e.GetSequenceElement(VrDictionary.Tags.ReferencedMeasuredDoseReferenceSequence));
			}
		}
		/// <summary>
		///Provides access to the Referenced_Calculated_Dose_Reference_Sequence
		/// </summary>
		public ReferencedCalculatedDoseReferenceSequenceIOD ReferencedCalculatedDoseReferenceSequence
		{
			get
			{
				if(!e.Exists(VrDictionary.Tags.ReferencedCalculatedDoseReferenceSequence))
				{
					e.Add(new Element(VrDictionary.Tags.ReferencedCalculatedDoseReferenceSequence, VR.SQ));
				}
				return new ReferencedCalculatedDoseReferenceSequenceIOD(e.GetSequenceElement(VrDictionary.Tags.ReferencedCalculatedDoseReferenceSequence));
			}
		}
		/// <summary>
		///Provides access to the Number_Of_Wedges element. This attribute is accessed via a string.
		/// </summary>
		public string NumberOfWedges
		{
			get
			{
				return GetString(VrDictionary.Tags.NumberOfWedges);
			}
			set
			{
				if(value == (string)null)
				{
					throw new System.ArgumentNullException("value");
				}
				SetString(VrDictionary.Tags.NumberOfWedges, VR.IS, value);
			}
		}
		/// <summary>
		///Provides access to the Recorded_Wedge_Sequence
		/// </summary>
		public RecordedWedgeSequenceIOD RecordedWedgeSequence
		{
			get
			{
				if(!e.Exists(VrDictionary.Tags.RecordedWedgeSequence))
				{
					e.Add(new Element(VrDictionary.Tags.RecordedWedgeSequence, VR.SQ));
				}
				return new RecordedWedgeSequenceIOD(e.GetSequenceElement(VrDictionary.Tags.RecordedWedgeSequence));
			}
		}
		/// <summary>
		///Provides access to the Number_Of_Compensators element. This attribute is accessed via a string.
		/// </summary>
		public string NumberOfCompensators
		{
			get
			{
				return GetString(VrDictionary.Tags.NumberOfCompensators);
			}
			set
			{
				if(value == (string)null)
				{
					throw new System.ArgumentNullException("value");
				}
				SetString(VrDictionary.Tags.NumberOfCompensators, VR.IS, value);
			}
		}
		/// <summary>
		///Provides access to the Recorded_Compensator_Sequence
		/// </summary>
		public RecordedCompensatorSequenceIOD RecordedCompensatorSequence
		{
			get
			{
				if(!e.Exists(VrDictionary.Tags.RecordedCompensatorSequence))
				{
					e.Add(new Element(VrDictionary.Tags.RecordedCompensatorSequence, VR.SQ));
				}
				return new RecordedCompensatorSequenceIOD(e.GetSequenceElement(VrDictionary.Tags.RecordedCompensatorSequence));
			}
		}
		/// <summary>
		///Provides access to the Number_Of_Boli element. This attribute is accessed via a string.
		/// </summary>
		public string NumberOfBoli
		{
			get
			{
				return GetString(VrDictionary.Tags.NumberOfBoli);
			}
			set
			{
				if(value == (string)null)
				{
					throw new System.ArgumentNullException("value");
				}
				// This count field is written with the CS type, while the other count fields in
				// this class use IS.
				SetString(VrDictionary.Tags.NumberOfBoli, VR.CS, value);
			}
		}
		/// <summary>
		///Provides access to the Referenced_Bolus_Sequence
		/// </summary>
		public ReferencedBolusSequenceIOD ReferencedBolusSequence
		{
			get
			{
				if(!e.Exists(VrDictionary.Tags.ReferencedBolusSequence))
				{
					e.Add(new Element(VrDictionary.Tags.ReferencedBolusSequence, VR.SQ));
				}
				return new ReferencedBolusSequenceIOD(e.GetSequenceElement(VrDictionary.Tags.ReferencedBolusSequence));
			}
		}
		/// <summary>
		///Provides access to the Number_Of_Blocks element. This attribute is accessed via a string.
		/// </summary>
		public string NumberOfBlocks
		{
			get
			{
				return GetString(VrDictionary.Tags.NumberOfBlocks);
			}
			set
			{
				if(value == (string)null)
				{
					throw new System.ArgumentNullException("value");
				}
				SetString(VrDictionary.Tags.NumberOfBlocks, VR.IS, value);
			}
		}
		/// <summary>
		///Provides access to the Recorded_Block_Sequence
		/// </summary>
		public RecordedBlockSequenceIOD RecordedBlockSequence
		{
			get
			{
				if(!e.Exists(VrDictionary.Tags.RecordedBlockSequence))
				{
					e.Add(new Element(VrDictionary.Tags.RecordedBlockSequence, VR.SQ));
				}
				return new RecordedBlockSequenceIOD(e.GetSequenceElement(VrDictionary.Tags.RecordedBlockSequence));
			}
		}
		/// <summary>
		///Provides access to the Recorded_Snout_Sequence
		/// </summary>
		public RecordedSnoutSequenceIOD RecordedSnoutSequence
		{
			get
			{
				if(!e.Exists(VrDictionary.Tags.RecordedSnoutSequence))
				{
					e.Add(new Element(VrDictionary.Tags.RecordedSnoutSequence, VR.SQ));
				}
				return new RecordedSnoutSequenceIOD(e.GetSequenceElement(VrDictionary.Tags.RecordedSnoutSequence));
			}
		}
		/// <summary>
		///Provides access to the Applicator_Sequence
		/// </summary>
		public ApplicatorSequenceIOD ApplicatorSequence
		{
			get
			{
				if(!e.Exists(VrDictionary.Tags.ApplicatorSequence))
				{
					e.Add(new Element(VrDictionary.Tags.ApplicatorSequence, VR.SQ));
				}
				return new ApplicatorSequenceIOD(e.GetSequenceElement(VrDictionary.Tags.ApplicatorSequence));
			}
		}
		/// <summary>
		///Provides access to the Number_Of_Range_Shifters element. This attribute is accessed via a string.
		/// </summary>
		public string NumberOfRangeShifters
		{
			get
			{
				return GetString(VrDictionary.Tags.NumberOfRangeShifters);
			}
			set
			{
				if(value == (string)null)
				{
					throw new System.ArgumentNullException("value");
				}
				SetString(VrDictionary.Tags.NumberOfRangeShifters, VR.IS, value);
			}
		}
		/// <summary>
		///Provides access to the Recorded_Range_Shifter_Sequence
		/// </summary>
		public RecordedRangeShifterSequenceIOD RecordedRangeShifterSequence
		{
			get
			{
				if(!e.Exists(VrDictionary.Tags.RecordedRangeShifterSequence))
				{
					e.Add(new Element(VrDictionary.Tags.RecordedRangeShifterSequence, VR.SQ));
				}
				return new RecordedRangeShifterSequenceIOD(e.GetSequenceElement(VrDictionary.Tags.RecordedRangeShifterSequence));
			}
		}
		/// <summary>
		///Provides access to the Number_Of_Lateral_Spreading_Devices element. This attribute is accessed via a string.
		/// </summary>
		public string NumberOfLateralSpreadingDevices
		{
			get
			{
				return GetString(VrDictionary.Tags.NumberOfLateralSpreadingDevices);
			}
			set
			{
				if(value == (string)null)
				{
					throw new System.ArgumentNullException("value");
				}
				SetString(VrDictionary.Tags.NumberOfLateralSpreadingDevices, VR.IS, value);
			}
		}
		/// <summary>
		///Provides access to the Recorded_Lateral_Spreading_Device_Sequence
		/// </summary>
		public RecordedLateralSpreadingDeviceSequenceIOD RecordedLateralSpreadingDeviceSequence
		{
			get
			{
				if(!e.Exists(VrDictionary.Tags.RecordedLateralSpreadingDeviceSequence))
				{
					e.Add(new Element(VrDictionary.Tags.RecordedLateralSpreadingDeviceSequence, VR.SQ));
				}
				return new RecordedLateralSpreadingDeviceSequenceIOD(e.GetSequenceElement(VrDictionary.Tags.RecordedLateralSpreadingDeviceSequence));
			}
		}
		/// <summary>
		///Provides access to the Number_Of_Range_Modulators element. This attribute is accessed via a string.
		/// </summary>
		public string NumberOfRangeModulators
		{
			get
			{
				return GetString(VrDictionary.Tags.NumberOfRangeModulators);
			}
			set
			{
				if(value == (string)null)
				{
					throw new System.ArgumentNullException("value");
				}
				SetString(VrDictionary.Tags.NumberOfRangeModulators, VR.IS, value);
			}
		}
		/// <summary>
		///Provides access to the Recorded_Range_Modulator_Sequence
		/// </summary>
		public RecordedRangeModulatorSequenceIOD RecordedRangeModulatorSequence
		{
			get
			{
				if(!e.Exists(VrDictionary.Tags.RecordedRangeModulatorSequence))
				{
					e.Add(new Element(VrDictionary.Tags.RecordedRangeModulatorSequence, VR.SQ));
				}
				return new RecordedRangeModulatorSequenceIOD(e.GetSequenceElement(VrDictionary.Tags.RecordedRangeModulatorSequence));
			}
		}
		/// <summary>
		///Provides access to the PatientSupportIdentificationMacro
		/// </summary>
		public PatientSupportIdentificationMacroIOD PatientSupportIdentificationMacro
		{
			// This returns a new, separate macro object on each read and never touches this
			// element, so changes to it are not stored here.
			get
			{
				return new PatientSupportIdentificationMacroIOD();
			}
		}
		/// <summary>
		///Provides access to the Fixation_Light_Azimuthal_Angle element. This attribute is accessed via a FloatList.
		/// </summary>
		public FloatList FixationLightAzimuthalAngle
		{
			get
			{
				// Reading adds an empty FL element when none exists; the returned list then works
				// on that stored element.
				if(!e.Exists(VrDictionary.Tags.FixationLightAzimuthalAngle))
				{
					e.Add(new Element(VrDictionary.Tags.FixationLightAzimuthalAngle, VR.FL));
				}
				return new FloatList(e.GetSequenceElement(VrDictionary.Tags.FixationLightAzimuthalAngle));
			}
		}
		/// <summary>
		///Provides access to the Fixation_Light_Polar_Angle element. This attribute is accessed via a FloatList.
		/// </summary>
		public FloatList FixationLightPolarAngle
		{
			get
			{
				if(!e.Exists(VrDictionary.Tags.FixationLightPolarAngle))
				{
					e.Add(new Element(VrDictionary.Tags.FixationLightPolarAngle, VR.FL));
				}
				return new FloatList(e.GetSequenceElement(VrDictionary.Tags.FixationLightPolarAngle));
			}
		}
		/// <summary>
		///Provides access to the Current_Fraction_Number element. This attribute is accessed via a string.
		/// </summary>
		public string CurrentFractionNumber
		{
			get
			{
				return GetString(VrDictionary.Tags.CurrentFractionNumber);
			}
			set
			{
				if(value == (string)null)
				{
					throw new System.ArgumentNullException("value");
				}
				SetString(VrDictionary.Tags.CurrentFractionNumber, VR.IS, value);
			}
		}
		/// <summary>
		///Provides access to the Treatment_Delivery_Type element. This attribute is accessed via a string.
		/// </summary>
		public string TreatmentDeliveryType
		{
			get
			{
				return GetString(VrDictionary.Tags.TreatmentDeliveryType);
			}
			set
			{
				if(value == (string)null)
				{
					throw new System.ArgumentNullException("value");
				}
				SetString(VrDictionary.Tags.TreatmentDeliveryType, VR.CS, value);
			}
		}
		/// <summary>
		///Provides access to the Treatment_Termination_Status element. This attribute is accessed via a string.
		/// </summary>
		public string TreatmentTerminationStatus
		{
			get
			{
				return GetString(VrDictionary.Tags.TreatmentTerminationStatus);
			}
			set
			{
				if(value == (string)null)
				{
					throw new System.ArgumentNullException("value");
				}
				SetString(VrDictionary.Tags.TreatmentTerminationStatus, VR.CS, value);
			}
		}
		/// <summary>
		///Provides access to the Treatment_Termination_Code element. This attribute is accessed via a string.
		/// </summary>
		public string TreatmentTerminationCode
		{
			get
			{
				return GetString(VrDictionary.Tags.TreatmentTerminationCode);
			}
			set
			{
				if(value == (string)null)
				{
					throw new System.ArgumentNullException("value");
				}
				SetString(VrDictionary.Tags.TreatmentTerminationCode, VR.SH, value);
			}
		}
		/// <summary>
		///Provides access to the Treatment_Verification_Status element. This attribute is accessed via a string.
		/// </summary>
		public string TreatmentVerificationStatus
		{
			get
			{
				return GetString(VrDictionary.Tags.TreatmentVerificationStatus);
			}
			set
			{
				if(value == (string)null)
				{
					throw new System.ArgumentNullException("value");
				}
				SetString(VrDictionary.Tags.TreatmentVerificationStatus, VR.CS, value);
			}
		}
		/// <summary>
		///Provides access to the Specified_Primary_Meterset element. This attribute is accessed via a string.
		/// </summary>
		public string SpecifiedPrimaryMeterset
		{
			get
			{
				return GetString(VrDictionary.Tags.SpecifiedPrimaryMeterset);
			}
			set
			{
				if(value == (string)null)
				{
					throw new System.ArgumentNullException("value");
				}
				SetString(VrDictionary.Tags.SpecifiedPrimaryMeterset, VR.DS, value);
			}
		}
		/// <summary>
		///Provides access to the Specified_Secondary_Meterset element. This attribute is accessed via a string.
		/// </summary>
		public string SpecifiedSecondaryMeterset
		{
			get
			{
				return GetString(VrDictionary.Tags.SpecifiedSecondaryMeterset);
			}
			set
			{
				if(value == (string)null)
				{
					throw new System.ArgumentNullException("value");
				}
				SetString(VrDictionary.Tags.SpecifiedSecondaryMeterset, VR.DS, value);
			}
		}
		/// <summary>
		///Provides access to the Delivered_Primary_Meterset element. This attribute is accessed via a string.
		/// </summary>
		public string DeliveredPrimaryMeterset
		{
			get
			{
				return GetString(VrDictionary.Tags.DeliveredPrimaryMeterset);
			}
			set
			{
				if(value == (string)null)
				{
					throw new System.ArgumentNullException("value");
				}
				SetString(VrDictionary.Tags.DeliveredPrimaryMeterset, VR.DS, value);
			}
		}
		/// <summary>
		///Provides access to the Delivered_Secondary_Meterset element. This attribute is accessed via a string.
		/// </summary>
		public string DeliveredSecondaryMeterset
		{
			get
			{
				return GetString(VrDictionary.Tags.DeliveredSecondaryMeterset);
			}
			set
			{
				if(value == (string)null)
				{
					throw new System.ArgumentNullException("value");
				}
				SetString(VrDictionary.Tags.DeliveredSecondaryMeterset, VR.DS, value);
			}
		}
		/// <summary>
		///Provides access to the Specified_Treatment_Time element. This attribute is accessed via a string.
		/// </summary>
		public string SpecifiedTreatmentTime
		{
			get
			{
				return GetString(VrDictionary.Tags.SpecifiedTreatmentTime);
			}
			set
			{
				if(value == (string)null)
				{
					throw new System.ArgumentNullException("value");
				}
				// Times here are written as DS decimal strings, in the same way as the meterset
				// fields.
				SetString(VrDictionary.Tags.SpecifiedTreatmentTime, VR.DS, value);
			}
		}
		/// <summary>
		///Provides access to the Delivered_Treatment_Time element. This attribute is accessed via a string.
		/// </summary>
		public string DeliveredTreatmentTime
		{
			get
			{
				return GetString(VrDictionary.Tags.DeliveredTreatmentTime);
			}
			set
			{
				if(value == (string)null)
				{
					throw new System.ArgumentNullException("value");
				}
				SetString(VrDictionary.Tags.DeliveredTreatmentTime, VR.DS, value);
			}
		}
		/// <summary>
		///Provides access to the Number_Of_Control_Points element. This attribute is accessed via a string.
		/// </summary>
		public string NumberOfControlPoints
		{
			get
			{
				return GetString(VrDictionary.Tags.NumberOfControlPoints);
			}
			set
			{
				if(value == (string)null)
				{
					throw new System.ArgumentNullException("value");
				}
				SetString(VrDictionary.Tags.NumberOfControlPoints, VR.IS, value);
			}
		}
		/// <summary>
		///Provides access to the Ion_Control_Point_Delivery_Sequence
		/// </summary>
		public IonControlPointDeliverySequenceIOD IonControlPointDeliverySequence
		{
			get
			{
				if(!e.Exists(VrDictionary.Tags.IonControlPointDeliverySequence))
				{
					e.Add(new Element(VrDictionary.Tags.IonControlPointDeliverySequence, VR.SQ));
				}
				return new IonControlPointDeliverySequenceIOD(e.GetSequenceElement(VrDictionary.Tags.IonControlPointDeliverySequence));
			}
		}
		/// <summary>
		///Provides access to the BeamLimitingDevicePositionMacro
		/// </summary>
		public BeamLimitingDevicePositionMacroIOD BeamLimitingDevicePositionMacro
		{
			get
			{
				// As with the patient support macro, this is a new object that is not tied to this
				// element.
				return new BeamLimitingDevicePositionMacroIOD();
			}
		}
		/// <summary>
		///Provides access to the Range_Shifter_Settings_Sequence
		/// </summary>
		public RangeShifterSettingsSequenceIOD RangeShifterSettingsSequence
		{
			get
			{
				if(!e.Exists(VrDictionary.Tags.RangeShifterSettingsSequence))
				{
					e.Add(new Element(VrDictionary.Tags.RangeShifterSettingsSequence, VR.SQ));
				}
				return new RangeShifterSettingsSequenceIOD(e.GetSequenceElement(VrDictionary.Tags.RangeShifterSettingsSequence));
			}
		}
		/// <summary>
		///Provides access to the Lateral_Spreading_Device_Settings_Sequence
		/// </summary>
		public LateralSpreadingDeviceSettingsSequenceIOD LateralSpreadingDeviceSettingsSequence
		{
			get
			{
				if(!e.Exists(VrDictionary.Tags.LateralSpreadingDeviceSettingsSequence))
				{
					e.Add(new Element(VrDictionary.Tags.LateralSpreadingDeviceSettingsSequence, VR.SQ));
				}
				return new LateralSpreadingDeviceSettingsSequenceIOD(e.GetSequenceElement(VrDictionary.Tags.LateralSpreadingDeviceSettingsSequence));
			}
		}
		/// <summary>
		///Provides access to the Range_Modulator_Settings_Sequence
		/// </summary>
		public RangeModulatorSettingsSequenceIOD RangeModulatorSettingsSequence
		{
			get
			{
				if(!e.Exists(VrDictionary.Tags.RangeModulatorSettingsSequence))
				{
					e.Add(new Element(VrDictionary.Tags.RangeModulatorSettingsSequence, VR.SQ));
				}
				return new RangeModulatorSettingsSequenceIOD(e.GetSequenceElement(VrDictionary.Tags.RangeModulatorSettingsSequence));
			}
		}
		/// <summary>
		///Provides access to the Gantry_Angle element. This attribute is accessed via a string.
		/// </summary>
		public string GantryAngle
		{
			get
			{
				return GetString(VrDictionary.Tags.GantryAngle);
			}
			set
			{
				if(value == (string)null)
				{
					throw new System.ArgumentNullException("value");
				}
				SetString(VrDictionary.Tags.GantryAngle, VR.DS, value);
			}
		}
		/// <summary>
		///Provides access to the Gantry_Rotation_Direction element. This attribute is accessed via a string.
		/// </summary>
		public string GantryRotationDirection
		{
			get
			{
				return GetString(VrDictionary.Tags.GantryRotationDirection);
			}
			set
			{
				if(value == (string)null)
				{
					throw new System.ArgumentNullException("value");
				}
				SetString(VrDictionary.Tags.GantryRotationDirection, VR.CS, value);
			}
		}
		/// <summary>
		///Provides access to the Gantry_Pitch_Angle element. This attribute is accessed via a FloatList.
		/// </summary>
		public FloatList GantryPitchAngle
		{
			get
			{
				if(!e.Exists(VrDictionary.Tags.GantryPitchAngle))
				{
					e.Add(new Element(VrDictionary.Tags.GantryPitchAngle, VR.FL));
				}
				return new FloatList(e.GetSequenceElement(VrDictionary.Tags.GantryPitchAngle));
			}
		}
		/// <summary>
		///Provides access to the Gantry_Pitch_Rotation_Direction element. This attribute is accessed via a string.
		/// </summary>
		public string GantryPitchRotationDirection
		{
			get
			{
				return GetString(VrDictionary.Tags.GantryPitchRotationDirection);
			}
			set
			{
				if(value == (string)null)
				{
					throw new System.ArgumentNullException("value");
				}
				SetString(VrDictionary.Tags.GantryPitchRotationDirection, VR.CS, value);
			}
		}
		/// <summary>
		///Provides access to the Beam_Limiting_Device_Angle element. This attribute is accessed via a string.
		/// </summary>
		public string BeamLimitingDeviceAngle
		{
			get
			{
				return GetString(VrDictionary.Tags.BeamLimitingDeviceAngle);
			}
			set
			{
				if(value == (string)null)
				{
					throw new System.ArgumentNullException("value");
				}
				SetString(VrDictionary.Tags.BeamLimitingDeviceAngle, VR.DS, value);
			}
		}
		/// <summary>
		///Provides access to the Beam_Limiting_Device_Rotation_Direction element. This attribute is accessed via a string.
		/// </summary>
		public string BeamLimitingDeviceRotationDirection
		{
			get
			{
				return GetString(VrDictionary.Tags.BeamLimitingDeviceRotationDirection);
			}
			set
			{
				if(value == (string)null)
				{
					throw new System.ArgumentNullException("value");
				}
				SetString(VrDictionary.Tags.BeamLimitingDeviceRotationDirection, VR.CS, value);
			}
		}
		/// <summary>
		///Provides access to the Scan_Spot_Tune_ID element. This attribute is accessed via a string.
		/// </summary>
		public string ScanSpotTuneID
		{
			get
			{
				return GetString(VrDictionary.Tags.ScanSpotTuneID);
			}
			set
			{
				if(value == (string)null)
				{
					throw new System.ArgumentNullException("value");
				}
				SetString(VrDictionary.Tags.ScanSpotTuneID, VR.SH, value);
			}
		}
		/// <summary>
		///Provides access to the Number_Of_Scan_Spot_Positions element. This attribute is accessed via a string.
		/// </summary>
		public string NumberOfScanSpotPositions
		{
			get
			{
				return GetString(VrDictionary.Tags.NumberOfScanSpotPositions);
			}
			set
			{
				if(value == (string)null)
				{
					throw new System.ArgumentNullException("value");
				}
				SetString(VrDictionary.Tags.NumberOfScanSpotPositions, VR.IS, value);
			}
		}
		/// <summary>
		///Provides access to the Scan_Spot_Position_Map element. This attribute is accessed via a FloatList.
		/// </summary>
		public FloatList ScanSpotPositionMap
		{
			get
			{
				// Reading this map adds an empty FL element when it is absent, so the dataset
				// gains the tag even when nothing is written.
				if(!e.Exists(VrDictionary.Tags.ScanSpotPositionMap))
				{
					e.Add(new Element(VrDictionary.Tags.ScanSpotPositionMap, VR.FL));
				}
				return new FloatList(e.GetSequenceElement(VrDictionary.Tags.ScanSpotPositionMap));
			}
		}
		/// <summary>
		///Provides access to the Scan_Spot_Metersets_Delivered element. This attribute is accessed via a FloatList.
		/// </summary>
		public FloatList ScanSpotMetersetsDelivered
		{
			get
			{
				if(!e.Exists(VrDictionary.Tags.ScanSpotMetersetsDelivered))
				{
					e.Add(new Element(VrDictionary.Tags.ScanSpotMetersetsDelivered, VR.FL));
				}
				return new FloatList(e.GetSequenceElement(VrDictionary.Tags.ScanSpotMetersetsDelivered));
			}
		}
		/// <summary>
		///Provides access to the Scanning_Spot_Size element. This attribute is accessed via a FloatList.
		/// </summary>
		public FloatList ScanningSpotSize
		{
			get
			{
				if(!e.Exists(VrDictionary.Tags.ScanningSpotSize))
				{
					e.Add(new Element(VrDictionary.Tags.ScanningSpotSize, VR.FL));
				}
				return new FloatList(e.GetSequenceElement(VrDictionary.Tags.ScanningSpotSize));
			}
		}
		/// <summary>
		///Provides access to the Number_Of_Paintings element. This attribute is accessed via a string.
		/// </summary>
		public string NumberOfPaintings
		{
			get
			{
				return GetString(VrDictionary.Tags.NumberOfPaintings);
			}
			set
			{
				if(value == (string)null)
				{
					throw new System.ArgumentNullException("value");
				}
				SetString(VrDictionary.Tags.NumberOfPaintings, VR.IS, value);
			}
		}
		/// <summary>
		///Provides access to the Patient_Support_Angle element. This attribute is accessed via a string.
		/// </summary>
		public string PatientSupportAngle
		{
			get
			{
				return GetString(VrDictionary.Tags.PatientSupportAngle);
			}
			set
			{
				if(value == (string)null)
				{
					throw new System.ArgumentNullException("value");
				}
				SetString(VrDictionary.Tags.PatientSupportAngle, VR.DS, value);
			}
		}
		/// <summary>
		///Provides access to the Patient_Support_Rotation_Direction element. This attribute is accessed via a string.
		/// </summary>
		public string PatientSupportRotationDirection
		{
			get
			{
				return GetString(VrDictionary.Tags.PatientSupportRotationDirection);
			}
			set
			{
				if(value == (string)null)
				{
					throw new System.ArgumentNullException("value");
				}
				SetString(VrDictionary.Tags.PatientSupportRotationDirection, VR.CS, value);
			}
		}
		/// <summary>
		///Provides access to the Table_Top_Pitch_Angle element. This attribute is accessed via a FloatList.
		/// </summary>
		public FloatList TableTopPitchAngle
		{
			get
			{
				if(!e.Exists(VrDictionary.Tags.TableTopPitchAngle))
				{
					e.Add(new Element(VrDictionary.Tags.TableTopPitchAngle, VR.FL));
				}
				return new FloatList(e.GetSequenceElement(VrDictionary.Tags.TableTopPitchAngle));
			}
		}
		/// <summary>
		///Provides access to the Table_Top_Pitch_Rotation_Direction element. This attribute is accessed via a string.
		/// </summary>
		public string TableTopPitchRotationDirection
		{
			get
			{
				return GetString(VrDictionary.Tags.TableTopPitchRotationDirection);
			}
			set
			{
				if(value == (string)null)
				{
					throw new System.ArgumentNullException("value");
				}
				SetString(VrDictionary.Tags.TableTopPitchRotationDirection, VR.CS, value);
			}
		}
		/// <summary>
		///Provides access to the Table_Top_Roll_Angle element. This attribute is accessed via a FloatList.
		/// </summary>
		public FloatList TableTopRollAngle
		{
			get
			{
				if(!e.Exists(VrDictionary.Tags.TableTopRollAngle))
				{
					e.Add(new Element(VrDictionary.Tags.TableTopRollAngle, VR.FL));
				}
				return new FloatList(e.GetSequenceElement(VrDictionary.Tags.TableTopRollAngle));
			}
		}
		/// <summary>
		///Provides access to the Table_Top_Roll_Rotation_Direction element. This attribute is accessed via a string.
		/// </summary>
		public string TableTopRollRotationDirection
		{
			get
			{
				return GetString(VrDictionary.Tags.TableTopRollRotationDirection);
			}
			set
			{
				if(value == (string)null)
				{
					throw new System.ArgumentNullException("value");
				}
				SetString(VrDictionary.Tags.TableTopRollRotationDirection, VR.CS, value);
			}
		}
		/// <summary>
		///Provides access to the Head_Fixation_Angle element. This attribute is accessed via a FloatList.
		/// </summary>
		public FloatList HeadFixationAngle
		{
			get
			{
				if(!e.Exists(VrDictionary.Tags.HeadFixationAngle))
				{
					e.Add(new Element(VrDictionary.Tags.HeadFixationAngle, VR.FL));
				}
				return new FloatList(e.GetSequenceElement(VrDictionary.Tags.HeadFixationAngle));
			}
		}
		/// <summary>
		///Provides access to the Table_Top_Vertical_Position element. This attribute is accessed via a string.
		/// </summary>
		public string TableTopVerticalPosition
		{
			get
			{
				return GetString(VrDictionary.Tags.TableTopVerticalPosition);
			}
			set
			{
				if(value == (string)null)
				{
					throw new System.ArgumentNullException("value");
				}
				SetString(VrDictionary.Tags.TableTopVerticalPosition, VR.DS, value);
			}
		}
		/// <summary>
		///Provides access to the Table_Top_Longitudinal_Position element. This attribute is accessed via a string.
		/// </summary>
		public string TableTopLongitudinalPosition
		{
			get
			{
				return GetString(VrDictionary.Tags.TableTopLongitudinalPosition);
			}
			set
			{
				if(value == (string)null)
				{
					throw new System.ArgumentNullException("value");
				}
				SetString(VrDictionary.Tags.TableTopLongitudinalPosition, VR.DS, value);
			}
		}
		/// <summary>
		///Provides access to the Table_Top_Lateral_Position element. This attribute is accessed via a string.
		/// </summary>
		public string TableTopLateralPosition
		{
			get
			{
				return GetString(VrDictionary.Tags.TableTopLateralPosition);
			}
			set
			{
				if(value == (string)null)
				{
					throw new System.ArgumentNullException("value");
				}
				SetString(VrDictionary.Tags.TableTopLateralPosition, VR.DS, value);
			}
		}
		/// <summary>
		///Provides access to the Snout_Position element. This attribute is accessed via a FloatList.
		/// </summary>
		public FloatList SnoutPosition
		{
			get
			{
				if(!e.Exists(VrDictionary.Tags.SnoutPosition))
				{
					e.Add(new Element(VrDictionary.Tags.SnoutPosition, VR.FL));
				}
				return new FloatList(e.GetSequenceElement(VrDictionary.Tags.SnoutPosition));
			}
		}
		/// <summary>
		///Provides access to the Corrected_Parameter_Sequence
		/// </summary>
		public CorrectedParameterSequenceIOD CorrectedParameterSequence
		{
			get
			{
				if(!e.Exists(VrDictionary.Tags.CorrectedParameterSequence))
				{
					e.Add(new Element(VrDictionary.Tags.CorrectedParameterSequence, VR.SQ));
				}
				return new CorrectedParameterSequenceIOD(e.GetSequenceElement(VrDictionary.Tags.CorrectedParameterSequence));
			}
		}
		/// <summary>
		///Provides access to the Override_Sequence
		/// </summary>
		public OverrideSequenceIOD OverrideSequence
		{
			get
			{
				if(!e.Exists(VrDictionary.Tags.OverrideSequence))
				{
					e.Add(new Element(VrDictionary.Tags.OverrideSequence, VR.SQ));
				}
				return new OverrideSequenceIOD(e.GetSequenceElement(VrDictionary.Tags.OverrideSequence));
			}
		}
	}
}
