using System;
using System.ComponentModel;

namespace Meltavex.Common.DicomData.Iod
{
	/// <summary>
	/// Recorded_Wedge_Sequence
	/// </summary>
	/// <remarks>
	/// Module used for recording wedges in patient prescriptions and patient records.
	/// </remarks>
	public sealed class RecordedWedgeSequenceIOD : SQIOD
	{
		/// <summary>
		/// Constructor(for new object)
		/// </summary>
		public RecordedWedgeSequenceIOD() : base(VrDictionary.Tags.RecordedWedgeSequence)
		{
		}

		/// <summary>
		/// Constructor(for existing object)
		/// </summary>
		public RecordedWedgeSequenceIOD(Element e) : base(e)
		{
			if (e == null)
				throw new ArgumentNullException("e");

			if (e.Tag != VrDictionary.Tags.RecordedWedgeSequence)
				throw new ApplicationException("Invalid element for Recorded_Wedge_Sequence");
		}


		public string WedgeNumber
		{
			get { return GetString(VrDictionary.Tags.WedgeNumber); }
			set
			{
				if (value == null)
					throw new ArgumentNullException("value");

				SetString(VrDictionary.Tags.WedgeNumber, VR.IS, value);
			}
		}


		public string WedgeType
		{
			get { return GetString(VrDictionary.Tags.WedgeType); }
			set
			{
				if (value == null)
					throw new ArgumentNullException("value");

				SetString(VrDictionary.Tags.WedgeType, VR.CS, value);
			}
		}


		public string WedgeID
		{
			get { return GetString(VrDictionary.Tags.WedgeId); }
			set
			{
				if (value == null)
					throw new ArgumentNullException("value");

				SetString(VrDictionary.Tags.WedgeId, VR.SH, value);
			}
		}


		public string AccessoryCode
		{
			get { return GetString(VrDictionary.Tags.AccessoryCode); }
			set
			{
				if (value == null)
					throw new ArgumentNullException("value");

				SetString(VrDictionary.Tags.AccessoryCode, VR.LO, value);
			}
		}


		public string WedgeAngle
		{
			get { return GetString(VrDictionary.Tags.WedgeAngle); }
			set
			{
				if (value == null)
					throw new ArgumentNullException("value");

				SetString(VrDictionary.Tags.WedgeAngle, VR.IS, value);
			}
		}


		public string WedgeOrientation
		{
			get { return GetString(VrDictionary.Tags.WedgeOrientation); }
			set
			{
				if (value == null)
					throw new ArgumentNullException("value");

				SetString(VrDictionary.Tags.WedgeOrientation, VR.DS, value);
			}
		}
	}


	/// <summary>
	/// Patient's Treatment Plan (or Prescription).
	/// </summary>
	/// <remarks>
	/// This module provides the data of the dosimetrical subset of the patient's treatment plan.
	/// It reflects the state of the patient's treatment at the time of the transfer of this data.
	/// </remarks>
	public sealed class ReferencedBeamSequenceIOD : SQIOD
	{
		/// <summary>
		/// Constructor
		/// </summary>
		public ReferencedBeamSequenceIOD() : base(VrDictionary.Tags.ReferencedBeamSequence)
		{ }


		/// <summary>
		/// Constructor
		/// </summary>
		public ReferencedBeamSequenceIOD(Element e) : base(e)
		{
			if (e == null)
				throw new ArgumentNullException("e");

			if (e.Tag != VrDictionary.Tags.ReferencedBeamSequence)
				throw new ApplicationException("Invalid Element for Referenced_Beam_Sequence");
		}


		/// <summary>
		/// Gets/Sets the Beam Number attribute (300A,00C0). Type 2
		/// The integer identification number of the Referenced Radiation Beam within the Reference Fraction Group. Unique within Reference Fraction Group.
		/// Beam numbers shall be numerical from 1 to N where N is the number of Radiation Beams in the Radiation Beam Sequence (300A,00B0).
		/// </summary>
		public string ReferencedBeamNumber
		{
			get { return GetString(VrDictionary.Tags.ReferencedBeamNumber); }
			set
			{
				if (value == null)
					throw new ArgumentNullException("value");

				SetString(VrDictionary.Tags.ReferencedBeamNumber, VR.IS, value);
			}
		}


		/// <summary>
		/// Gets Referenced Control Point Sequence attribute (300A,00E0). Type 1C
		/// Sequence that references Control Point Sequence (300A,0111) that specifies the corresponding Control Point Delivery parameters in the specified Referenced Radiation Beam. Required if Patient Setup may change during course of treatment. 
		/// </summary>
		public ReferencedControlPointSequenceIOD ReferencedControlPointSequence
		{
			get
			{
				if (!e.Exists(VrDictionary.Tags.ReferencedControlPointSequence))
					e.Add(new Element(VrDictionary.Tags.ReferencedControlPointSequence, VR.SQ));

				return new ReferencedControlPointSequenceIOD(e.GetSequenceElement(VrDictionary.Tags.ReferencedControlPointSequence));
			}
		}
	}


	/// <summary>
	/// Referenced Bolus Sequence Macro IOD Definition
	/// </summary>
	public sealed class ReferencedBolusSequenceIOD : SQIOD
	{
		/// <summary>
		/// Constructor
		/// </summary>
		public ReferencedBolusSequenceIOD() : base(VrDictionary.Tags.ReferencedBolusSequence)
		{ }


		/// <summary>
		/// Constructor
		/// </summary>
		public ReferencedBolusSequenceIOD(Element e) : base(e)
		{
			if (e == null)
				throw new ArgumentNullException("e");

			if (e.Tag != VrDictionary.Tags.ReferencedBolusSequence)
				throw new ApplicationException("Invalid Element for Referenced_Bolus_Sequence");
		}


		/// <summary>
		/// Gets/Sets the Referenced ROI Number attribute (3006,0084)
		/// Referenced ROI Number in Structure Set Module
		/// </summary>
		public string ReferencedRoiNumber
		{
			get { return GetString(VrDictionary.Tags.ReferencedRoiNumber); }
			set
			{
				if (value == null)
					throw new ArgumentNullException("value");

				SetString(VrDictionary.Tags.ReferencedRoiNumber, VR.IS, value);
			}
		}


		/// <summary>
		/// Gets/Sets the Bolus ID attribute (300A,00DC). Type 1
		/// A user supplied identifier of this Bolus Type 1
		/// Enumerated Values: USER or MANUFACTURER
		/// </summary>
		public string BolusID
		{
			get { return GetString(VrDictionary.Tags.BolusID); }
			set
			{
				if (value == null)
					throw new ArgumentNullException("value");

				SetString(VrDictionary.Tags.BolusID, VR.SH, value);
			}
		}


		/// <summary>
		/// Gets/Sets the Bolus Description attribute (300A,00DD). Type 2
		/// Vendor supplied description (e.g., "compensator", "aperture block", etc.) Normally a Type 1.
		/// </summary>
		public string BolusDescription
		{
			get { return GetString(VrDictionary.Tags.BolusDescription); }
			set
			{
				if (value == null)
					throw new ArgumentNullException("value");

				SetString(VrDictionary.Tags.BolusDescription, VR.ST, value);
			}
		}


		/// <summary>
		/// Gets/Sets the Accessory Code attribute (300A,00DE). Type 1
		/// Vendor supplied code that consecutively orders accessories within a treatment site.
		/// </summary>
		public string AccessoryCode
		{
			get { return GetString(VrDictionary.Tags.AccessoryCode); }
			set
			{
				if (value == null)
					throw new ArgumentNullException("value");

				SetString(VrDictionary.Tags.AccessoryCode, VR.LO, value);
			}
		}
	}


	/// <summary>
	/// Referenced Brachy Application Setup Sequence
	/// </summary>
	public sealed class ReferencedBrachyApplicationSetupSequenceIOD : SQIOD
	{
		/// <summary>
		/// Constructor
		/// </summary>
		public ReferencedBrachyApplicationSetupSequenceIOD() : base(VrDictionary.Tags.ReferencedBrachyApplicationSetupSequence)
		{
		}


		/// <summary>
		/// Constructor
		/// </summary>
		public ReferencedBrachyApplicationSetupSequenceIOD(Element e) : base(e)
		{
			if (e == null)
				throw new ArgumentNullException("e");

			if (e.Tag != VrDictionary.Tags.ReferencedBrachyApplicationSetupSequence)
				throw new ApplicationException("Invalid Element for Referenced_Brachy_Application_Setup_Sequence");
		}


		/// <summary>
		/// Reference Brachy Application Setup Number (300A,0222)
		/// Type 2
		/// </summary>
		public string ReferencedBrachyApplicationSetupNumber
		{
			get { return GetString(VrDictionary.Tags.ReferencedBrachyApplicationSetupNumber); }
			set
			{
				if (value == null)
					throw new ArgumentNullException("value");

				SetString(VrDictionary.Tags.ReferencedBrachyApplicationSetupNumber, VR.IS, value);
			}
		}
	}


	/// <summary>
	/// Referenced Calculated Dose Reference Sequence Macro IOD Definition
	///
	/// This module is analogous to the Referenced Dose Reference Sequence, except that the dose point indicated
	/// by a Dose Reference of this sequence is the dose point that has been computed using two or more Dose
	/// References with 'Combination' Delivery Purpose.
	/// Only one such dose point is expected for each Dose Reference in Dose Reference Sequence, although this is
	/// not a DICOM constraint that is enforced.
	/// Unique Identifier is provided to help generalize this structure to cover hierarchical structures with multiple
	/// layers of computed points.
	/// </summary>
	public sealed class ReferencedCalculatedDoseReferenceSequenceIOD : SQIOD
	{
		/// <summary>
		/// Constructor
		/// </summary>
		public ReferencedCalculatedDoseReferenceSequenceIOD() : base(VrDictionary.Tags.ReferencedCalculatedDoseReferenceSequence)
		{ }


		/// <summary>
		/// Constructor
		/// </summary>
		public ReferencedCalculatedDoseReferenceSequenceIOD(Element e) : base(e)
		{
			if (e == null)
				throw new ArgumentNullException("e");

			if (e.Tag != VrDictionary.Tags.ReferencedCalculatedDoseReferenceSequence)
				throw new ApplicationException("Invalid element for Referenced_Calculated_Dose_Reference_Sequence");
		}


		/// <summary>
		/// Gets/Sets the Referenced Dose Reference Number attribute (300C,0051)
		/// Type 1
		/// Reference number in parent Dose Reference Sequence (300A) item
		/// </summary>
		public string ReferencedDoseReferenceNumber
		{
			get { return GetString(VrDictionary.Tags.ReferencedDoseReferenceNumber); }
			set
			{
				if (value == null)
					throw new ArgumentNullException("value");

				SetString(VrDictionary.Tags.ReferencedDoseReferenceNumber, VR.IS, value);
			}
		}


		/// <summary>
		/// Gets/Sets the Referenced Calculated Dose Reference Number attribute (300C,0055)
		/// Type 1
		/// Reference number of Calculated Dose Reference in parent Calculated Dose Reference Sequence item.
		/// </summary>
		public string ReferencedCalculatedDoseReferenceNumber
		{
			get { return GetString(VrDictionary.Tags.ReferencedCalculatedDoseReferenceNumber); }
			set
			{
				if (value == null)
					throw new ArgumentNullException("value");

				SetString(VrDictionary.Tags.ReferencedCalculatedDoseReferenceNumber, VR.IS, value);
			}
		}


		/// <summary>
		/// Gets/Sets the Calculated Dose Reference Dose Value attribute (300C,0057). Type 2
		/// Defined values of Dose Reference at this point (in Gray)
		/// </summary>
		public string CalculatedDoseReferenceDoseValue
		{
			get { return GetString(VrDictionary.Tags.CalculatedDoseReferenceDoseValue); }
			set
			{
				if (value == null)
					throw new ArgumentNullException("value");

				SetString(VrDictionary.Tags.CalculatedDoseReferenceDoseValue, VR.DS, value);
			}
		}
	}


	/// <summary>
	/// Referenced Control Point Sequence Macro IOD Definition
	/// </summary>
	public sealed class ReferencedControlPointSequenceIOD : SQIOD
	{
		/// <summary>
		/// Constructor
		/// </summary>
		public ReferencedControlPointSequenceIOD() : base(VrDictionary.Tags.ReferencedControlPointSequence)
		{ }


		/// <summary>
		/// Constructor
		/// </summary>
		public ReferencedControlPointSequenceIOD(Element e) : base(e)
		{
			if (e == null)
				throw new ArgumentNullException("e");

			if (e.Tag != VrDictionary.Tags.ReferencedControlPointSequence)
				throw new ApplicationException("Invalid Element for Referenced_Control_Point_Sequence");
		}


		/// <summary>
		/// Gets/Sets the Referenced Start Control Point Index attribute (300C,00F2) Type 3
		/// Start Control Point of an interval of delivery. 
		/// The ith Control Point described in the Control Point Sequence (300A,0111) (e.g., value zero references first Control Point) 
		/// </summary>
		public string ReferencedStartControlPointIndex
		{
			get { return GetString(VrDictionary.Tags.ReferencedStartControlPointIndex); }
			set
			{
				if (value == null)
					throw new ArgumentNullException("value");

				SetString(VrDictionary.Tags.ReferencedStartControlPointIndex, VR.IS, value);
			}
		}


		/// <summary>
		/// Gets/Sets the Referenced Stop Control Point Index attribute (300C,00F4) Type 3
		/// Stop Control Point of an interval of delivery. 
		/// The ith Control Point described in the Control Point Sequence (300A,0111) (e.g., value zero references first Control Point) 
		/// </summary>
		public string ReferencedStopControlPointIndex
		{
			get { return GetString(VrDictionary.Tags.ReferencedStopControlPointIndex); }
			set
			{
				if (value == null)
					throw new ArgumentNullException("value");

				SetString(VrDictionary.Tags.ReferencedStopControlPointIndex, VR.IS, value);
			}
		}
	}


	/// <summary>
	/// Referenced Dose Reference Sequence Macro IOD Definition
	/// </summary>
	public sealed class ReferencedDoseReferenceSequenceIOD : SQIOD
	{
		/// <summary>
		/// Constructor
		/// </summary>
		public ReferencedDoseReferenceSequenceIOD() : base(VrDictionary.Tags.ReferencedDoseReferenceSequence)
		{
		}


		/// <summary>
		/// Constructor
		/// </summary>
		public ReferencedDoseReferenceSequenceIOD(Element e) : base(e)
		{
			if (e == null)
				throw new ArgumentNullException("e");

			if (e.Tag != VrDictionary.Tags.ReferencedDoseReferenceSequence)
				throw new ApplicationException("Invalid Element for Referenced_Dose_Reference_Sequence");
		}


		/// <summary>
		/// Gets/Sets the Referenced Dose Reference Number attribute (300C,0051). Type 1
		/// Reference number in parent Dose Reference Sequence(300A,0010) item.
		/// </summary>
		public string ReferencedDoseReferenceNumber
		{
			get { return GetString(VrDictionary.Tags.ReferencedDoseReferenceNumber); }
			set
			{
				if (value == null)
					throw new ArgumentNullException("value");

				SetString(VrDictionary.Tags.ReferencedDoseReferenceNumber, VR.IS, value);
			}
		}


		/// <summary>
		/// Gets/Sets the Cumulative Dose Reference Coefficient attribute (300A,010E) Type 3
		/// Factor by which the reference dose (300A,0026) is multiplied to compare against Brachy Control Point cumulative doses. (In Gray).
		/// </summary>
		public string CumulativeDoseReferenceCoefficient
		{
			get { return GetString(VrDictionary.Tags.CumulativeDoseReferenceCoefficient); }
			set
			{
				if (value == null)
					throw new ArgumentNullException("value");

				SetString(VrDictionary.Tags.CumulativeDoseReferenceCoefficient, VR.DS, value);
			}
		}
	}


	/// <summary>
	/// Referenced Fraction Group Sequence Macro IOD Definition
	/// </summary>
	public sealed class ReferencedFractionGroupSequenceIOD : SQIOD
	{
		/// <summary>
		/// Constructor
		/// </summary>
		public ReferencedFractionGroupSequenceIOD() : base(VrDictionary.Tags.ReferencedFractionGroupSequence)
		{ }


		/// <summary>
		/// Constructor
		/// </summary>
		public ReferencedFractionGroupSequenceIOD(Element e) : base(e)
		{
			if (e == null)
				throw new ArgumentNullException("e");

			if (e.Tag != VrDictionary.Tags.ReferencedFractionGroupSequence)
				throw new ApplicationException("Invalid Element for Referenced_Fraction_Group_Sequence");
		}


		/// <summary>
		/// Gets/Sets the Referenced Fraction Group Number attribute (300C,0022)
		/// Type 1 Reference number in parent Fraction Group Sequence (300A,0070) item
		/// </summary>
		public string ReferencedFractionGroupNumber
		{
			get { return GetString(VrDictionary.Tags.ReferencedFractionGroupNumber); }
			set
			{
				if (value == null)
					throw new ArgumentNullException("value");

				SetString(VrDictionary.Tags.ReferencedFractionGroupNumber, VR.IS, value);
			}
		}


		/// <summary>
		/// Gets Referenced Beam Sequence attribute (300C,0004)
		/// Type 1C
		/// Sequence that references Radiation Beam Sequence that describes the radiation beams (if any) involved in the specified Fraction Group.
		/// </summary>
		public ReferencedBeamSequenceIOD ReferencedBeamSequence
		{
			get
			{
				if (!e.Exists(VrDictionary.Tags.ReferencedBeamSequence))
					e.Add(new Element(VrDictionary.Tags.ReferencedBeamSequence, VR.SQ));

				return new ReferencedBeamSequenceIOD(e.GetSequenceElement(VrDictionary.Tags.ReferencedBeamSequence));
			}
		}


		/// <summary>
		/// Gets Referenced Brachy Application Setup Sequence attribute (300C,000A)
		/// Type 1C
		/// Sequence that references Brachy Application Setup Sequence that describes the brachy applicator(s) involved in the specified Fraction Group.
		/// Required if brachy application setups are part of the fraction group.
		/// </summary>
		public ReferencedBrachyApplicationSetupSequenceIOD ReferencedBrachyApplicationSetupSequence
		{
			get
			{
				if (!e.Exists(VrDictionary.Tags.ReferencedBrachyApplicationSetupSequence))
					e.Add(new Element(VrDictionary.Tags.ReferencedBrachyApplicationSetupSequence, VR.SQ));

				return new ReferencedBrachyApplicationSetupSequenceIOD(e.GetSequenceElement(VrDictionary.Tags.ReferencedBrachyApplicationSetupSequence));
			}
		}
	}



	/// <summary>
	/// Referenced General Purpose Scheduled Procedure Step Sequence
	/// </summary>
	public sealed class ReferencedGeneralPurposeScheduledProcedureStepSequenceIOD : SQIOD
	{
		/// <summary>
		/// Constructor
		/// </summary>
		public ReferencedGeneralPurposeScheduledProcedureStepSequenceIOD(VrDictionary.Tags tag) : base(tag)
		{
		}


		/// <summary>
		/// Constructor
		/// </summary>
		public ReferencedGeneralPurposeScheduledProcedureStepSequenceIOD(Element e) : base(e)
		{
		}


		/// <summary>
		/// Gets/Sets the Referenced SOP Class UID attribute (0008,1150) - Type 1
		/// The UID of the Referenced SOP Class.
		/// </summary>
		public AbstractSyntax ReferencedSOPClassUID
		{
			get { return GetASN(VrDictionary.Tags.ReferencedSopClassUid, 0); }
			set { SetUid(VrDictionary.Tags.ReferencedSopClassUid, value, 0); }
		}


		/// <summary>
		/// Gets/Sets the Referenced SOP Instance UID attribute (0008,1155) - Type 1
		/// The UID of the Referenced SOP Instance.
		/// </summary>
		public Uid ReferencedSOPInstanceUID
		{
			get { return GetUid(VrDictionary.Tags.ReferencedSopInstanceUid, 0); }
			set { SetUid(VrDictionary.Tags.ReferencedSopInstanceUid, value, 0); }
		}


		/// <summary>
		/// Gets/Sets the Referenced General Purpose Scheduled Procedure Step Transaction UID attribute (0008,1160) Type 1
		/// Specifies the Transaction UID associated with the SOP Instance of the Unified Procedure Step as referenced by the SOP Instance UID.
		/// </summary>
		public Uid ReferencedGeneralPurposeScheduledProcedureStepTransactionUID
		{
			get { return GetUid(VrDictionary.Tags.ReferencedGeneralPurposeScheduledProcedureStepTransactionUid, 0); }
			set { SetUid(VrDictionary.Tags.ReferencedGeneralPurposeScheduledProcedureStepTransactionUid, value, 0); }
		}
	}

	/// <summary>
	/// Referenced Image Sequence Macro IOD Implementation
	/// From PS 3.3 - 2006
	/// Section: 10.17.1.4 Z Position Reference
	/// </summary>
	public sealed class ReferencedImageSequenceIOD : SQIOD
	{
		/// <summary>
		/// Constructor
		/// </summary>
		public ReferencedImageSequenceIOD() : base(VrDictionary.Tags.ReferencedImageSequence)
		{ }


		/// <summary>
		/// Constructor
		/// </summary>
		public ReferencedImageSequenceIOD(Element e) : base(e)
		{
			if (e == null)
				throw new ArgumentNullException("e");

			if (e.Tag != VrDictionary.Tags.ReferencedImageSequence)
				throw new ApplicationException("Invalid Element for Referenced Image Sequence");
		}


		/// <summary>
		/// Gets/Sets the Retrieve AE Title attribute (0008,0054)
		/// </summary>
		public string RetrieveAETitle
		{
			get { return GetString(VrDictionary.Tags.RetrieveAETitle); }
			set
			{
				if (value == null)
					throw new ArgumentNullException("value");

				SetString(VrDictionary.Tags.RetrieveAETitle, VR.AE, value);
			}
		}


		/// <summary>
		/// Gets/Sets the Referenced SOP Class UID attribute (0008,1150)
		/// </summary>
		public AbstractSyntax ReferencedSOPClassUID
		{
			get { return GetASN(VrDictionary.Tags.ReferencedSopClassUid, 0); }
			set { SetUid(VrDictionary.Tags.ReferencedSopClassUid, value, 0); }
		}


		/// <summary>
		/// Gets/Sets the Referenced SOP Instance UID attribute (0008,1155)
		/// </summary>
		public Uid ReferencedSOPInstanceUID
		{
			get { return GetUid(VrDictionary.Tags.ReferencedSopInstanceUid, 0); }
			set { SetUid(VrDictionary.Tags.ReferencedSopInstanceUid, value, 0); }
		}


		/// <summary>
		/// Gets/Sets the Study Instance UID attribute (0020,000D) Type 3
		/// </summary>
		public Uid StudyInstanceUID
		{
			get { return GetUid(VrDictionary.Tags.StudyInstanceUid, 0); }
			set { SetUid(VrDictionary.Tags.StudyInstanceUid, value, 0); }
		}


		/// <summary>
		/// Gets/Sets the Series Instance UID attribute (0020,000E) Type 3
		/// </summary>
		public Uid SeriesInstanceUID
		{
			get { return GetUid(VrDictionary.Tags.SeriesInstanceUid, 0); }
			set { SetUid(VrDictionary.Tags.SeriesInstanceUid, value, 0); }
		}


		/// <summary>
		/// Gets/Sets the Referenced Frame Number attribute (0008,1160) Type 3
		/// In case of Multiframe images, this shall reference the Frame of the referenced SOP Instance. (Note: The first frame is referenced as frame number 1.) 
		/// Only one of the Items of this Sequence may be absent of a Frame Number.
		/// </summary>
		public IntegerList ReferencedFrameNumber
		{
			get
			{
				if (!e.Exists(VrDictionary.Tags.ReferencedFrameNumber))
					e.Add(new Element(VrDictionary.Tags.ReferencedFrameNumber, VR.IS));

				return new IntegerList(e.GetSequenceElement(VrDictionary.Tags.ReferencedFrameNumber));
			}
		}


		/// <summary>
		/// Gets/Sets the Patient ID attribute (0010,0020) Type 3
		/// Primary hospital identification number or code for the patient
		/// </summary>
		public string PatientID
		{
			get { return GetString(VrDictionary.Tags.PatientId); }
			set
			{
				if (value == null)
					throw new ArgumentNullException("value");

				SetString(VrDictionary.Tags.PatientId, VR.LO, value);
			}
		}


		/// <summary>
		/// Gets/Sets the Purpose of Reference Code Sequence attribute (0040,A170) Type 2
		/// Zero or more code sequence items to provide additional context to the reference relationship between
		/// the current SOP Instance and the SOP Instance defined in this SQ return Defined CID 7006 "Reference Relationship"
		/// </summary>
		public CodeSequenceMacroIOD PurposeofReferenceCodeSequence
		{
			get
			{
				if (!e.Exists(VrDictionary.Tags.PurposeOfReferenceCodeSequence))
					e.Add(VrDictionary.Tags.PurposeOfReferenceCodeSequence);

				return new CodeSequenceMacroIOD(e.GetSequenceElement(VrDictionary.Tags.PurposeOfReferenceCodeSequence));
			}
		}
	}
}
