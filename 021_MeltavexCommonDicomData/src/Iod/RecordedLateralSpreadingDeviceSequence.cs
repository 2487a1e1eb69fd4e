using System;

namespace Meltavex.Common.DicomData.Iod
{
	/// <summary>
	/// Module used for recording lateral spreading devices in patient prescriptions and patient records.
	/// </summary>
	public sealed class RecordedLateralSpreadingDeviceSequenceIOD : SQIOD
	{
		/// <summary>
		/// Constructor (for new object)
		/// </summary>
		public RecordedLateralSpreadingDeviceSequenceIOD() : base(VrDictionary.Tags.RecordedLateralSpreadingDeviceSequence)
		{
		}

		/// <summary>
		/// Constructor (for existing object)
		/// </summary>
		public RecordedLateralSpreadingDeviceSequenceIOD(Element e) : base(e)
		{
			if (e == null)
				throw new ArgumentNullException("e");

			if (e.Tag != VrDictionary.Tags.RecordedLateralSpreadingDeviceSequence)
				throw new ApplicationException("Invalid Element for Recorded_Lateral_Spreading_Device_Sequence");
		}


		public string ReferencedLateralSpreadingDeviceNumber
		{
			get { return GetString(VrDictionary.Tags.ReferencedLateralSpreadingDeviceNumber); }
			set
			{
				if (value == null)
					throw new ArgumentNullException("value");

				SetString(VrDictionary.Tags.ReferencedLateralSpreadingDeviceNumber, VR.IS, value);
			}
		}


		public string LateralSpreadingDeviceID
		{
			get { return GetString(VrDictionary.Tags.LateralSpreadingDeviceID); }
			set
			{
				if (value == null)
					throw new ArgumentNullException("value");

				SetString(VrDictionary.Tags.LateralSpreadingDeviceID, VR.SH, value);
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
	}




	public sealed class RecordedRangeModulatorSequenceIOD : SQIOD
	{
		/// <summary>
		/// Constructor (for new object)
		/// </summary>
		public RecordedRangeModulatorSequenceIOD() : base(VrDictionary.Tags.RecordedRangeModulatorSequence)
		{
		}

		/// <summary>
		/// Constructor (for existing object)
		/// </summary>
		public RecordedRangeModulatorSequenceIOD(Element e) : base(e)
		{
			if (e == null)
				throw new ArgumentNullException("e");

			if (e.Tag != VrDictionary.Tags.RecordedRangeModulatorSequence)
				throw new ApplicationException("Invalid Element for Recorded_Range_Modulator_Sequence");
		}


		public string ReferencedRangeModulatorNumber
		{
			get { return GetString(VrDictionary.Tags.ReferencedRangeModulatorNumber); }
			set
			{
				if (value == null)
					throw new ArgumentNullException("value");

				SetString(VrDictionary.Tags.ReferencedRangeModulatorNumber, VR.IS, value);
			}
		}


		public string RangeModulatorID
		{
			get { return GetString(VrDictionary.Tags.RangeModulatorID); }
			set
			{
				if (value == null)
					throw new ArgumentNullException("value");

				SetString(VrDictionary.Tags.RangeModulatorID, VR.SH, value);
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


		public string RangeModulatorType
		{
			get { return GetString(VrDictionary.Tags.RangeModulatorType); }
			set
			{
				if (value == null)
					throw new ArgumentNullException("value");

				SetString(VrDictionary.Tags.RangeModulatorType, VR.CS, value);
			}
		}


		public string BeamCurrentModulationID
		{
			get { return GetString(VrDictionary.Tags.BeamCurrentModulationID); }
			set
			{
				if (value == null)
					throw new ArgumentNullException("value");

				SetString(VrDictionary.Tags.BeamCurrentModulationID, VR.SH, value);
			}
		}
	}



	/// <summary>
	/// Module used for recording range shifters in patient prescriptions and patient records.
	/// </summary>
	public sealed class RecordedRangeShifterSequenceIOD : SQIOD
	{
		/// <summary>
		/// Constructor (for new object)
		/// </summary>
		public RecordedRangeShifterSequenceIOD() : base(VrDictionary.Tags.RecordedRangeShifterSequence)
		{
		}

		/// <summary>
		/// Constructor (for existing object)
		/// </summary>
		public RecordedRangeShifterSequenceIOD(Element e) : base(e)
		{
			if (e == null)
				throw new ArgumentNullException("e");

			if (e.Tag != VrDictionary.Tags.RecordedRangeShifterSequence)
				throw new ApplicationException("Invalid Element for Recorded_Range_Shifter_Sequence");
		}


		public string ReferencedRangeShifterNumber
		{
			get { return GetString(VrDictionary.Tags.ReferencedRangeShifterNumber); }
			set
			{
				if (value == null)
					throw new ArgumentNullException("value");

				SetString(VrDictionary.Tags.ReferencedRangeShifterNumber, VR.IS, value);
			}
		}


		public string RangeShifterID
		{
			get { return GetString(VrDictionary.Tags.RangeShifterID); }
			set
			{
				if (value == null)
					throw new ArgumentNullException("value");

				SetString(VrDictionary.Tags.RangeShifterID, VR.SH, value);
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
	}


	/// <summary>
	/// Module used for recording snout devices in patient prescriptions and patient records.
	/// </summary>
	public sealed class RecordedSnoutSequenceIOD : SQIOD
	{
		/// <summary>
		/// Constructor (for new object)
		/// </summary>
		public RecordedSnoutSequenceIOD() : base(VrDictionary.Tags.RecordedSnoutSequence)
		{
		}

		/// <summary>
		/// Constructor (for existing object)
		/// </summary>
		public RecordedSnoutSequenceIOD(Element e) : base(e)
		{
			if (e == null)
				throw new ArgumentNullException("e");

			if (e.Tag != VrDictionary.Tags.RecordedSnoutSequence)
				throw new ApplicationException("Invalid Element for Recorded_Snout_Sequence");
		}


		public string SnoutID
		{
			get { return GetString(VrDictionary.Tags.SnoutID); }
			set
			{
				if (value == null)
					throw new ArgumentNullException("value");

				SetString(VrDictionary.Tags.SnoutID, VR.SH, value);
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
	}




	/// <summary>
	/// Module used for recording Source Applicator Sequences in patient prescriptions and patient records.
	/// </summary>
	public sealed class RecordedSourceApplicatorSequenceIOD : SQIOD
	{
		/// <summary>
		/// Constructor (for new object)
		/// </summary>
		public RecordedSourceApplicatorSequenceIOD() : base(VrDictionary.Tags.RecordedSourceApplicatorSequence)
		{
		}

		/// <summary>
		/// Constructor (for existing object)
		/// </summary>
		public RecordedSourceApplicatorSequenceIOD(Element e) : base(e)
		{
			if (e == null)
				throw new ArgumentNullException("e");

			if (e.Tag != VrDictionary.Tags.RecordedSourceApplicatorSequence)
				throw new ApplicationException("Invalid element for Referenced_Source_Applicator_Sequence");
		}


		public string ReferencedSourceApplicatorNumber
		{
			get { return GetString(VrDictionary.Tags.ReferencedSourceApplicatorNumber); }
			set
			{
				if (value == null)
					throw new ArgumentNullException("value");

				SetString(VrDictionary.Tags.ReferencedSourceApplicatorNumber, VR.IS, value);
			}
		}


		public string SourceApplicatorID
		{
			get { return GetString(VrDictionary.Tags.SourceApplicatorId); }
			set
			{
				if (value == null)
					throw new ArgumentNullException("value");

				SetString(VrDictionary.Tags.SourceApplicatorId, VR.SH, value);
			}
		}


		public string SourceApplicatorType
		{
			get { return GetString(VrDictionary.Tags.SourceApplicatorType); }
			set
			{
				if (value == null)
					throw new ArgumentNullException("value");

				SetString(VrDictionary.Tags.SourceApplicatorType, VR.CS, value);
			}
		}


		public string SourceApplicatorName
		{
			get { return GetString(VrDictionary.Tags.SourceApplicatorName); }
			set
			{
				if (value == null)
					throw new ArgumentNullException("value");

				SetString(VrDictionary.Tags.SourceApplicatorName, VR.LO, value);
			}
		}


		public decimal SourceApplicatorLength
		{
			get { return GetDecimal(VrDictionary.Tags.SourceApplicatorLength); }
			set { SetDecimal(VrDictionary.Tags.SourceApplicatorLength, value); }
		}


		public string SourceApplicatorManufacturer
		{
			get { return GetString(VrDictionary.Tags.SourceApplicatorManufacturer); }
			set
			{
				if (value == null)
					throw new ArgumentNullException("value");

				SetString(VrDictionary.Tags.SourceApplicatorManufacturer, VR.LO, value);
			}
		}


		public decimal SourceApplicatorStepSize
		{
			get { return GetDecimal(VrDictionary.Tags.SourceApplicatorStepSize); }
			set { SetDecimal(VrDictionary.Tags.SourceApplicatorStepSize, value); }
		}


		public string TransferTubeNumber
		{
			get { return GetString(VrDictionary.Tags.TransferTubeNumber); }
			set
			{
				if (value == null)
					throw new ArgumentNullException("value");

				SetString(VrDictionary.Tags.TransferTubeNumber, VR.IS, value);
			}
		}


		public decimal TransferTubeLength
		{
			get { return GetDecimal(VrDictionary.Tags.TransferTubeLength); }
			set { SetDecimal(VrDictionary.Tags.TransferTubeLength, value); }
		}
	}




	/// <summary>
	/// Recorded source sequence IOD implementation
	/// </summary>
	public sealed class RecordedSourceSequenceIOD : SQIOD
	{
		/// <summary>
		/// Constructor(for new object)
		/// </summary>
		public RecordedSourceSequenceIOD() : base(VrDictionary.Tags.RecordedSourceSequence)
		{
		}

		/// <summary>
		/// Constructor(for existing object)
		/// </summary>
		public RecordedSourceSequenceIOD(Element e) : base(e)
		{
			if (e == null)
				throw new ArgumentNullException("e");

			if (e.Tag != VrDictionary.Tags.RecordedSourceSequence)
				throw new ApplicationException("Invalid Element for Recorded_Source_Sequence");
		}


		/// <summary>
		/// Source Number (300A,0212). Type 1. An integer identification number of the Source that is unique within the Referenced Brachy Application Setup.
		/// N.B. Sources numbered (order?) from 1 to accommodate multiple source types.
		/// </summary>
		public string SourceNumber
		{
			get { return GetString(VrDictionary.Tags.SourceNumber); }
			set
			{
				if (value == null)
					throw new ArgumentNullException("Invalid argument!");

				SetString(VrDictionary.Tags.SourceNumber, VR.IS, value);
			}
		}


		/// <summary>
		/// Source Type (300A,0214). Type 1. Enumerated Values: SEALED_SOURCE or DIFFUSE_SOURCE. Identifies the class of Source (e.g., single Source, or wire of diffuse emitters).
		/// </summary>
		public string SourceType
		{
			get { return GetString(VrDictionary.Tags.SourceType); }
			set
			{
				if (value == null)
					throw new ArgumentNullException("Invalid argument!");

				SetString(VrDictionary.Tags.SourceType, VR.CS, value);
			}
		}


		/// <summary>
		/// Source Manufacturer (300A,0216). Type 1. Indicates the manufacturer of the source. 
		/// </summary>
		public string SourceManufacturer
		{
			get { return GetString(VrDictionary.Tags.SourceManufacturer); }
			set
			{
				if (value == null)
					throw new ArgumentNullException("Invalid argument!");

				SetString(VrDictionary.Tags.SourceManufacturer, VR.LO, value);
			}
		}


		/// <summary>
		/// Source Serial Number (300A,022A). Type 1. Serial number of the Source. 
		/// </summary>
		public string SourceSerialNumber
		{
			get { return GetString(VrDictionary.Tags.SourceSerialNumber); }
			set
			{
				if (value == null)
					throw new ArgumentNullException("Invalid argument!");

				SetString(VrDictionary.Tags.SourceSerialNumber, VR.LO, value);
			}
		}


		/// <summary>
		/// Source Isotope Name (300A,022C). Type 2. Name used to identify the radionuclide.
		/// </summary>
		public string SourceIsotopeName
		{
			get { return GetString(VrDictionary.Tags.SourceIsotopeName); }
			set
			{
				if (value == null)
					throw new ArgumentNullException("Invalid argument!");

				SetString(VrDictionary.Tags.SourceIsotopeName, VR.LO, value);
			}
		}


		/// <summary>
		/// Source Isotope Half Life (300A,022E). Type 2. The half-life of the isotope in seconds
		/// </summary>
		public decimal SourceIsotopeHalfLife
		{
			get { return GetDecimal(VrDictionary.Tags.SourceIsotopeHalfLife); }
			set { SetDecimal(VrDictionary.Tags.SourceIsotopeHalfLife, value); }
		}


		/// <summary>
		/// Source Strength Units (300A,0232). Type 1. Specifies the units in which Source Strength is specified. 
		/// CGy/h when unit is Seeds or Individually Shielded Sources. mGy/h (at the Reference Air Kerma Rate Reference Point), or cGy/h (at the dose reference point of HDR sources, using ABS_DOSE for intrinsic activity-based source strength units)
		/// </summary>
		public string SourceStrengthUnits
		{
			get { return GetString(VrDictionary.Tags.SourceStrengthUnits); }
			set
			{
				if (value == null)
					throw new ArgumentNullException("Invalid argument!");

				SetString(VrDictionary.Tags.SourceStrengthUnits, VR.CS, value);
			}
		}


		/// <summary>
		/// Reference Air Kerma Rate (300A,0234). Type 2. The reference air kerma rate (RAKR) of the source at the
		/// Reference Point, in "per second" units corresponding to the value encoded in Source Strength Units (300A,0232).
		/// Note Dwell times must always be in seconds regardless of the units of RAKR.
		/// </summary>
		public decimal ReferenceAirKermaRate
		{
			get { return GetDecimal(VrDictionary.Tags.ReferenceAirKermaRate); }
			set { SetDecimal(VrDictionary.Tags.ReferenceAirKermaRate, value); }
		}


		/// <summary>
		/// Source Strength (300A,0250). Type 3. Source Strength.
		/// </summary>
		public string SourceStrength
		{
			get { return GetString(VrDictionary.Tags.SourceStrength); }
			set
			{
				if (value == null)
					throw new ArgumentNullException("value");

				SetString(VrDictionary.Tags.SourceStrength, VR.DS, value);
			}
		}


		/// <summary>
		/// Source Strength Reference Date (300A,0252). Type 3. Date for which the Source Strength in Source Strength (300A,0250) is valid.
		/// </summary>
		public DateTime SourceStrengthReferenceDate
		{
			get { return GetDate(VrDictionary.Tags.SourceStrengthReferenceDate); }
			set { SetDate(VrDictionary.Tags.SourceStrengthReferenceDate, value); }
		}


		/// <summary>
		/// Source Strength Reference Time (300A,0254). Type 2. Time for which the Source Strength in
		/// Source Strength (300A,0250) is valid.
		/// </summary>
		public DateTime SourceStrengthReferenceTime
		{
			get { return GetTime(VrDictionary.Tags.SourceStrengthReferenceTime); }
			set { SetTime(VrDictionary.Tags.SourceStrengthReferenceTime, value); }
		}


		/// <summary>
		/// Source Strength Rate Reference Date Time (300A,025A). Type 1C. Date and time for which the Source
		/// Strengths in Source Strength (300A,0250) are valid. Required if the modality performing
		/// brachytherapy delivery is able to use this timing in calculating the radioactive decay correction of Source
		/// Strength.
		/// </summary>
		public DateTime SourceStrengthRateReferenceDateTime
		{
			get { return GetCombinedDateTime(VrDictionary.Tags.SourceStrengthReferenceDate, VrDictionary.Tags.SourceStrengthReferenceTime); }
			set
			{
				SetDate(VrDictionary.Tags.SourceStrengthReferenceDate, value);
				SetTime(VrDictionary.Tags.SourceStrengthReferenceTime, value);
			}
		}
	}
}
