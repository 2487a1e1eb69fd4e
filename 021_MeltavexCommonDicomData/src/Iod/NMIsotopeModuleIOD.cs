namespace Meltavex.Common.DicomData.Iod
{
	using System;
    using System.Diagnostics.CodeAnalysis;

	/// <summary>
	/// <para>(from Part 3: Annex C.8.9.1 NM Isotope Module)</para>
	/// <para>
	/// <para>
	/// Describes the NM acquisition/image relative to radioisotopes including 
	/// radiopharmaceutical administration information.</para>
	/// </para>
	/// </summary>
	public sealed class NMIsotopeModuleIOD : IODLegacy
	{

		/// <summary>
		/// Initializes a new instance of the NMIsotopeModuleIOD
		/// class.  You never need to explicitly use this constructor. 
		/// It is only provided for error checking.
		/// </summary>
		public NMIsotopeModuleIOD() :base()
		{
		}

		/// <summary>
		/// Constructor for DICOM.
		/// Once we Read an IOD, it is converted into an element list 
		/// tree structure.  The user usually does not need to use this 
		/// constructor.
		/// </summary>
		/// <param name="el">element list</param>
		public NMIsotopeModuleIOD(ElementList el) : base(el)
		{
		}


		/// <summary>
		/// The content of the sequence may define the energy and/or RR interval 
		/// window(s), or may alternatively be used to identify the SOP Instance(s) that 
		/// contain/describe the energy and/or RR windows used to form this image.
		/// </summary>
		/// <returns>value</returns>
		public ReferencedInstanceIOD EnergyWindowInformationSequence
		{
			// This property is backed by the ReferencedInstanceSequence tag, not by a dedicated
			// energy-window tag.
			get 
			{
				return GetReferencedInstanceIOD(VrDictionary.Tags.ReferencedInstanceSequence);
							}
		}
		
		
		/// <summary>
		/// The manufacturer's label of the energy window used to form this
		/// ///         image.
		/// </summary>
		/// <returns>value</returns>
		public string EnergyWindowName
		{
			get 
			{
								return GetString(VrDictionary.Tags.EnergyWindowName);
			}
			set 
			{
				if (value == null)
				{
										throw new ArgumentNullException("value");
								}
				SetString(VrDictionary.Tags.EnergyWindowName, VR.SH, (string)value);
			}
		}
		
		
		/// <summary>
		/// Start of attributes copied from Device Macro
		/// Device related information.
		/// The content of the sequence defines the energy window range
		/// to use for image formation.
		/// Exactly one item is permitted in this sequence.
		/// </summary>
		/// <returns>value</returns>
		public ReferencedInstanceIOD EnergyWindowRangeSequence
		{
			get 
			{
				return GetReferencedInstanceIOD(VrDictionary.Tags.EnergyWindowRangeSequence);
							}
		}
		
		
		/// <summary>
		/// The lower limit of the energy window in KeV.  One Item shall be
		/// ///             permitted in this sequence.
		/// </summary>
		/// <returns>value</returns>
		public decimal EnergyWindowLowerLimit
		{
			get 
			{
								return GetDecimal(VrDictionary.Tags.EnergyWindowLowerLimit);
			}
			set 
			{
				SetDecimal(VrDictionary.Tags.EnergyWindowLowerLimit, (decimal)value);
			}
		}
		
		
		/// <summary>
		/// The upper limit of the energy window in KeV.  One Item shall be
		/// ///             permitted in this sequence.
		/// </summary>
		/// <returns>value</returns>
		public decimal EnergyWindowUpperLimit
		{
			get 
			{
								return GetDecimal(VrDictionary.Tags.EnergyWindowUpperLimit);
			}
			set 
			{
				SetDecimal(VrDictionary.Tags.EnergyWindowUpperLimit, (decimal)value);
			}
		}
		
		
		/// <summary>
		/// The content of the sequence describes the radiopharmaceutical name
		/// ///         administration and residual syringe counts.
        /// If the administration was deferred, timing may be 
        /// approximately described with the attribute RadionuclideTotalDose.
		/// Exactly one item is permitted in this sequence.
		/// </summary>
		/// <returns>value</returns>
		public ReferencedInstanceIOD RadiopharmaceuticalInformationSequence
		{
			get 
			{
				return GetReferencedInstanceIOD(VrDictionary.Tags.RadiopharmaceuticalInformationSequence);
							}
		}
		
		
		/// <summary>
		/// On first read, an empty SQ element is added if the sequence is absent. The returned
		/// macro wraps that element.
		/// </summary>
		public CodeSequenceMacroIOD RadionuclideCodeSequence
		{
			get 
			{
            if (elist.Exists(VrDictionary.Tags.RadionuclideCodeSequence) == false)
            {
               elist.Add(new Element(VrDictionary.Tags.RadionuclideCodeSequence, VR.SQ));
            }
            return new CodeSequenceMacroIOD(elist.Get(VrDictionary.Tags.RadionuclideCodeSequence));	
			}
		}
		
		
		/// <summary>
		/// See Section C.8.9.1.1.4
		/// ///         Required if staff with appropriate authority ie.
		/// the staff who administered or prepared/verified the administration 
		/// of the radiopharmaceutical
		/// ///         felt a need to record the route of administration
		/// and did not find an appropriate Code in the Administration
		/// ///         Route Code Sequence.
		/// Absence may indicate
		/// ///         that administration route was not recorded.
		/// </summary>
		/// <returns>value</returns>
		public string RadiopharmaceuticalRoute
		{
			get 
			{
								return GetString(VrDictionary.Tags.RadiopharmaceuticalRoute);
			}
			set 
			{
				if (value == null)
				{
										throw new ArgumentNullException("value");
								}
				SetString(VrDictionary.Tags.RadiopharmaceuticalRoute, VR.LO, (string)value);
			}
		}
		
		
		/// <summary>
		/// This creates an empty SQ element when the sequence is missing, the same way
		/// RadionuclideCodeSequence does.
		/// </summary>
		public CodeSequenceMacroIOD AdministrationRouteCodeSequence
		{
			get 
			{
            if (elist.Exists(VrDictionary.Tags.AdministrationRouteCodeSequence) == false)
            {
               elist.Add(new Element(VrDictionary.Tags.AdministrationRouteCodeSequence, VR.SQ));
            }
            return new CodeSequenceMacroIOD(elist.Get(VrDictionary.Tags.AdministrationRouteCodeSequence));	
			}
		}
		
		
		/// <summary>
		/// The volume of radiopharmaceutical administered in cubic centimeters (ml).
		/// </summary>
		/// <returns>value</returns>
		public decimal RadiopharmaceuticalVolume
		{
			get 
			{
								return GetDecimal(VrDictionary.Tags.RadiopharmaceuticalVolume);
			}
			set 
			{
				SetDecimal(VrDictionary.Tags.RadiopharmaceuticalVolume, (decimal)value);
			}
		}
		
		
		/// <summary>
		/// Time of start of administration of the radiopharmaceutical 
		/// ///         (injection etc.).  May be the time compensated to the Series
		/// Reference Time or complete DateTime in UTC offset time.
		/// </summary>
		/// <returns>value</returns>
		public System.DateTime RadiopharmaceuticalStartTime
		{
			// Only the time part is meant to matter. Any date on the returned DateTime comes from
			// GetTime.
			get 
			{
								return GetTime(VrDictionary.Tags.RadiopharmaceuticalStartTime);
			}
			set 
			{
				SetTime(VrDictionary.Tags.RadiopharmaceuticalStartTime, value);
			}
		}
		
		
		/// <summary>
		/// Time of end of administration of the radiopharmaceutical (injection
		/// ///         etc.).  May be the time compensated to the Series Reference Time
		/// or complete DateTime in UTC offset time.
		/// </summary>
		/// <returns>value</returns>
		public System.DateTime RadiopharmaceuticalStopTime
		{
			get 
			{
								return GetTime(VrDictionary.Tags.RadiopharmaceuticalStopTime);
			}
			set 
			{
				SetTime(VrDictionary.Tags.RadiopharmaceuticalStopTime, value);
			}
		}
		
		
		/// <summary>
		/// Total dose administered to the patient, in Becquerels (Bq).
		/// ///         May be used in lieu of a full dose measurement made via a dose
		/// calibrator.
		/// Note: An approximate dose, is sufficient.
		/// ///         The amount administered is measured at administration time 
		/// (Radiopharmaceutical Start Time) if the Isotope Total Dose is populated.
		/// </summary>
		/// <returns>value</returns>
		public decimal RadionuclideTotalDose
		{
			get 
			{
								return GetDecimal(VrDictionary.Tags.RadionuclideTotalDose);
			}
			set 
			{
				SetDecimal(VrDictionary.Tags.RadionuclideTotalDose, (decimal)value);
			}
		}
		
		
		/// <summary>
		/// This creates an empty SQ element on first access.
		/// </summary>
		public CodeSequenceMacroIOD CalibrationDataSequence
		{
			get 
			{
            if (elist.Exists(VrDictionary.Tags.CalibrationDataSequence) == false)
            {
               elist.Add(new Element(VrDictionary.Tags.CalibrationDataSequence, VR.SQ));
            }
            return new CodeSequenceMacroIOD(elist.Get(VrDictionary.Tags.CalibrationDataSequence));	
			}
		}
		
		
		/// <summary>
		/// Identification number of the Energy Window used to create this image.  
		/// ///         The first energy window shall have energy window number 1.
		/// </summary>
		/// <returns>value</returns>
		public int EnergyWindowNumber
		{
			// The setter casts to short. Window numbers above 32767 become negative before they
			// reach SetUShort.
			get 
			{
								return GetUShort(VrDictionary.Tags.EnergyWindowNumber);
			}
			set 
			{
				SetUShort(VrDictionary.Tags.EnergyWindowNumber, (short)value);
			}
		}
		
		
		/// <summary>
		/// The number of counts recorded by the administration activity
		/// ///         meter immediately before administration to the patient.
		/// </summary>
		/// <returns>value</returns>
		public int SyringeCounts
		{
			// The value is stored as an integer. Nothing checks it against ResidualSyringeCounts.
			get 
			{
								return GetInteger(VrDictionary.Tags.SyringeCounts);
			}
			set 
			{
				SetInteger(VrDictionary.Tags.SyringeCounts, (int)value);
			}
		}
		
		
		/// <summary>
		/// The number of counts recorded by the administration activity meter
		/// ///         of the administration unit (e.g. syringe, vial) after administration
		/// to the patient.
		/// </summary>
		/// <returns>value</returns>
		public int ResidualSyringeCounts
		{
			get 
			{
								return GetInteger(VrDictionary.Tags.ResidualSyringeCounts);
			}
			set 
			{
				SetInteger(VrDictionary.Tags.ResidualSyringeCounts, (int)value);
			}
		}
		
		
		public string Radiopharmaceutical
		{
			get 
			{
								return GetString(VrDictionary.Tags.RadioPharmaceutical);
			}
			set 
			{
				if (value == null)
				{
										throw new ArgumentNullException("value");
								}
				SetString(VrDictionary.Tags.RadioPharmaceutical, VR.LO, (string)value);
			}
		}
		
		
		/// <summary>
		/// This adds an empty SQ element when the sequence is absent.
		/// </summary>
		public CodeSequenceMacroIOD RadiopharmaceuticalCodeSequence
		{
			get 
			{
            if (elist.Exists(VrDictionary.Tags.RadiopharmaceuticalCodeSequence) == false)
            {
               elist.Add(new Element(VrDictionary.Tags.RadiopharmaceuticalCodeSequence, VR.SQ));
            }
            return new CodeSequenceMacroIOD(elist.Get(VrDictionary.Tags.RadiopharmaceuticalCodeSequence));	
			}
		}
		
		
		/// <summary>
		/// Describes the intervention drug administered intravenously to the
		/// ///         patient.
		/// One optional instance of the sequence may be included.
		/// </summary>
		/// <returns>value</returns>
		public ReferencedInstanceIOD InterventionDrugInformationSequence
		{
			get 
			{
				return GetReferencedInstanceIOD(VrDictionary.Tags.InterventionDrugInformationSequence);
							}
		}
		
		
		/// <summary>
		/// Name of the intervention drug administered to the patient.
		/// </summary>
		/// <returns>value</returns>
		public string InterventionDrugName
		{
			get 
			{
								return GetString(VrDictionary.Tags.InterventionDrugName);
			}
			set 
			{
				if (value == null)
				{
										throw new ArgumentNullException("value");
								}
				SetString(VrDictionary.Tags.InterventionDrugName, VR.LO, (string)value);
			}
		}
		
		
		/// <summary>
		/// This adds an empty SQ element when the sequence is absent, so the returned macro is
		/// always backed by the list.
		/// </summary>
		public CodeSequenceMacroIOD InterventionDrugCodeSequence
		{
			get 
			{
            if (elist.Exists(VrDictionary.Tags.InterventionDrugCodeSequence) == false)
            {
               elist.Add(new Element(VrDictionary.Tags.InterventionDrugCodeSequence, VR.SQ));
            }
            return new CodeSequenceMacroIOD(elist.Get(VrDictionary.Tags.InterventionDrugCodeSequence));	
			}
		}
		
		
		/// <summary>
		/// Time of start of intravenous administration of the intervention
		/// drug.  May be the time compensated to the Series Reference Time or
		/// ///         complete DateTime in UTC offset time.
		/// </summary>
		/// <returns>value</returns>
		public System.DateTime InterventionDrugStartTime
		{
			get 
			{
								return GetTime(VrDictionary.Tags.InterventionDrugStartTime);
			}
			set 
			{
				SetTime(VrDictionary.Tags.InterventionDrugStartTime, value);
			}
		}
		
		
		/// <summary>
		/// Time of end of the intravenous administration of the intervention
		/// ///         drug.  May be the time compensated to the Series Reference Time
		/// or complete DateTime in UTC offset time.
		/// </summary>
		/// <returns>value</returns>
		public System.DateTime InterventionDrugStopTime
		{
			get 
			{
								return GetTime(VrDictionary.Tags.InterventionDrugStopTime);
			}
			set 
			{
				SetTime(VrDictionary.Tags.InterventionDrugStopTime, value);
			}
		}
		
		
		/// <summary>
		/// Total dose of the intervention drug administered to the patient, in
		/// grams.
		/// </summary>
		/// <returns>value</returns>
		public decimal InterventionDrugDose
		{
			// This value is stored as a decimal, with no range check.
			get 
			{
								return GetDecimal(VrDictionary.Tags.InterventionDrugDose);
			}
			set 
			{
				SetDecimal(VrDictionary.Tags.InterventionDrugDose, (decimal)value);
			}
		}
		
	}
}
