/*
 * Wraps one item of the ion beam sequence element and exposes its attributes as typed properties
 * that read and write through the element e held by the SQIOD base. Text attributes go through
 * GetString and SetString, and each string setter refuses null and passes the value representation
 * that the tag is stored with. The charge state is the one scalar read and written directly on the
 * element, as a signed short. Float list and nested sequence properties first create an empty
 * element of the needed representation if the tag is absent, then return a new wrapper over it.
 * Reading any of those properties can therefore add an element to e.
 */
using System;
using Meltavex.Common.DicomData;

namespace Meltavex.Common.DicomData.Iod {

	public sealed class IonBeamSequenceIOD : SQIOD {
		/// <summary>
		/// Starts from a new element tagged as the ion beam sequence, for building an item from
		/// scratch.
		/// </summary>
		public IonBeamSequenceIOD() :
			base(VrDictionary.Tags.IonBeamSequence) { }
		/// <summary>
		/// Adopts an existing element. A null element is refused, and so is an element with any
		/// other tag, such as the ion block sequence, which raises an ApplicationException.
		/// </summary>
		public IonBeamSequenceIOD(Element e) :
			base(e) {
			if (e == null) {
				throw new ArgumentNullException("e");
			}
			if (e.Tag != VrDictionary.Tags.IonBeamSequence) {
				throw new ApplicationException("Invalid Element for Ion_Beam_Sequence");
			}
		}
		#region Beam Description Attributes
		/// <summary>
		/// Exposed as text although stored with the IS representation. This property hands the
		/// string on unchanged, with no parsing or range check, so "1" and "01" are both passed as
		/// given.
		/// </summary>
		public string BeamNumber {
			get {
				return GetString(VrDictionary.Tags.BeamNumber);
			}
			set {
				// Null is refused before any write is attempted. Every string setter in this class
				// carries the same guard.
				if (value == null) {
					throw new ArgumentNullException("value");
				}
				SetString(VrDictionary.Tags.BeamNumber, VR.IS, value);
			}
		}
		/// <summary>
		/// Stored with LO. As with every text property here, the string is not trimmed or
		/// length-checked in this class.
		/// </summary>
		public string BeamName {
			get {
				return GetString(VrDictionary.Tags.BeamName);
			}
			set {
				if (value == null) {
					throw new ArgumentNullException("value");
				}
				SetString(VrDictionary.Tags.BeamName, VR.LO, value);
			}
		}
		/// <summary>
		/// Uses ST rather than LO, so a description is passed to SetString under a different value
		/// representation than the beam name.
		/// </summary>
		public string BeamDescription {
			get {
				return GetString(VrDictionary.Tags.BeamDescription);
			}
			set {
				if (value == null) {
					throw new ArgumentNullException("value");
				}
				SetString(VrDictionary.Tags.BeamDescription, VR.ST, value);
			}
		}
		public string BeamType {
			get {
				return GetString(VrDictionary.Tags.BeamType);
			}
			set {
				if (value == null) {
					throw new ArgumentNullException("value");
				}
				SetString(VrDictionary.Tags.BeamType, VR.CS, value);
			}
		}
		public string RadiationType {
			get {
				return GetString(VrDictionary.Tags.RadiationType);
			}
			set {
				if (value == null) {
					throw new ArgumentNullException("value");
				}
				SetString(VrDictionary.Tags.RadiationType, VR.CS, value);
			}
		}
		public string RadiationMassNumber {
			get {
				return GetString(VrDictionary.Tags.RadiationMassNumber);
			}
			set {
				if (value == null) {
					throw new ArgumentNullException("value");
				}
				SetString(VrDictionary.Tags.RadiationMassNumber, VR.IS, value);
			}
		}
		public string RadiationAtomicNumber {
			get {
				return GetString(VrDictionary.Tags.RadiationAtomicNumber);
			}
			set {
				if (value == null) {
					throw new ArgumentNullException("value");
				}
				SetString(VrDictionary.Tags.RadiationAtomicNumber, VR.IS, value);
			}
		}
		/// <summary>
		/// Unlike the text attributes, the charge state is held as a signed short (SS) and surfaced
		/// as an int.
		/// </summary>
		public int RadiationChargeState {
			get {
				// A missing tag and a tag with no values both fall through to 0. This getter
				// therefore can't tell a stored charge state of 0 from an absent one.
				if (this.e.Exists(VrDictionary.Tags.RadiationChargeState)) {
					Element e = this.e.GetSequenceElement(VrDictionary.Tags.RadiationChargeState);
					// Only the first value is read, and any further values in the element are
					// ignored.
					if (e.VM > 0) {
						short val = (short)e.GetValue(0);
						return val;
					}
				}
				return 0;
			}
			set {
				// Narrowing to short happens before any write. In the default unchecked context an
				// out-of-range int wraps, so 40000 is stored as -25536.
				short val = (short)value;
				// With no element yet, a new one is created with VR SS that holds the value.
				if (!this.e.Exists(VrDictionary.Tags.RadiationChargeState)) {
					this.e.Add(new Element(VrDictionary.Tags.RadiationChargeState, VR.SS, val));
				} else {
					Element e = this.e.GetSequenceElement(VrDictionary.Tags.RadiationChargeState);
					// If an element exists but holds no values, the value is appended as the first
					// one.
					if (e.VM == 0) {
						e.Add(val);
					} else {
						// Otherwise only value 0 is overwritten, and any later values stay as they
						// were.
						e.SetValue(0, val);
					}
				}
			}
		}
		public string ScanMode {
			get {
				return GetString(VrDictionary.Tags.ScanMode);
			}
			set {
				if (value == null) {
					throw new ArgumentNullException("value");
				}
				SetString(VrDictionary.Tags.ScanMode, VR.CS, value);
			}
		}
		public string TreatmentMachineName {
			get {
				return GetString(VrDictionary.Tags.TreatmentMachineName);
			}
			set {
				if (value == null) {
					throw new ArgumentNullException("value");
				}
				SetString(VrDictionary.Tags.TreatmentMachineName, VR.SH, value);
			}
		}
		public string Manufacturer {
			get {
				return GetString(VrDictionary.Tags.Manufacturer);
			}
			set {
				if (value == null) {
					throw new ArgumentNullException("value");
				}
				SetString(VrDictionary.Tags.Manufacturer, VR.LO, value);
			}
		}
		public string InstitutionName {
			get {
				return GetString(VrDictionary.Tags.InstitutionName);
			}
			set {
				if (value == null) {
					throw new ArgumentNullException("value");
				}
				SetString(VrDictionary.Tags.InstitutionName, VR.LO, value);
			}
		}
		public string InstitutionAddress {
			get {
				return GetString(VrDictionary.Tags.InstitutionAddress);
			}
			set {
				if (value == null) {
					throw new ArgumentNullException("value");
				}
				SetString(VrDictionary.Tags.InstitutionAddress, VR.ST, value);
			}
		}
		public string InstitutionalDepartmentName {
			get {
				return GetString(VrDictionary.Tags.InstitutionalDepartmentName);
			}
			set {
				if (value == null) {
					throw new ArgumentNullException("value");
				}
				SetString(VrDictionary.Tags.InstitutionalDepartmentName, VR.LO, value);
			}
		}
		public string ManufacturersModelName {
			get {
				return GetString(VrDictionary.Tags.ManufacturersModelName);
			}
			set {
				if (value == null) {
					throw new ArgumentNullException("value");
				}
				SetString(VrDictionary.Tags.ManufacturersModelName, VR.LO, value);
			}
		}
		public string DeviceSerialNumber {
			get {
				return GetString(VrDictionary.Tags.DeviceSerialNumber);
			}
			set {
				if (value == null) {
					throw new ArgumentNullException("value");
				}
				SetString(VrDictionary.Tags.DeviceSerialNumber, VR.LO, value);
			}
		}
		public string PrimaryDosimeterUnit {
			get {
				return GetString(VrDictionary.Tags.PrimaryDosimeterUnit);
			}
			set {
				if (value == null) {
					throw new ArgumentNullException("value");
				}
				SetString(VrDictionary.Tags.PrimaryDosimeterUnit, VR.CS, value);
			}
		}
		public string ReferencedToleranceTableNumber {
			get {
				return GetString(VrDictionary.Tags.ReferencedToleranceTableNumber);
			}
			set {
				if (value == null) {
					throw new ArgumentNullException("value");
				}
				SetString(VrDictionary.Tags.ReferencedToleranceTableNumber, VR.IS, value);
			}
		}
		/// <summary>
		/// Reading this property adds an empty FL element when the tag is absent, so even a
		/// read-only caller changes e. Each read returns a new FloatList over the element that is
		/// now stored in e.
		/// </summary>
		public FloatList VirtualSourceAxisDistances {
			get {
				if (!e.Exists(VrDictionary.Tags.VirtualSourceAxisDistances)) {
					e.Add(new Element(VrDictionary.Tags.VirtualSourceAxisDistances, VR.FL));
				}
				return new FloatList(e.GetSequenceElement(VrDictionary.Tags.VirtualSourceAxisDistances));
			}
		}
		/// <summary>
		/// Same create-on-read pattern as the float lists, but with VR SQ. The new element carries
		/// the matching tag, so the nested IOD's constructor accepts it.
		/// </summary>
		public IonBeamLimitingDeviceSequenceIOD IonBeamLimitingDeviceSequence {
			get {
				if (!e.Exists(VrDictionary.Tags.IonBeamLimitingDeviceSequence)) {
					e.Add(new Element(VrDictionary.Tags.IonBeamLimitingDeviceSequence, VR.SQ));
				}
				return new IonBeamLimitingDeviceSequenceIOD(e.GetSequenceElement(VrDictionary.Tags.IonBeamLimitingDeviceSequence));
			}
		}
		public string ReferencedPatientSetupNumber {
			get {
				return GetString(VrDictionary.Tags.ReferencedPatientSetupNumber);
			}
			set {
				if (value == null) {
					throw new ArgumentNullException("value");
				}
				SetString(VrDictionary.Tags.ReferencedPatientSetupNumber, VR.IS, value);
			}
		}
		/// <summary>
		/// Each read builds a fresh ReferencedReferenceImageSequenceIOD over the same stored
		/// element, so two reads give two wrapper objects for one sequence.
		/// </summary>
		public ReferencedReferenceImageSequenceIOD ReferencedReferenceImageSequence {
			get {
				if (!e.Exists(VrDictionary.Tags.ReferencedReferenceImageSequence)) {
					e.Add(new Element(VrDictionary.Tags.ReferencedReferenceImageSequence, VR.SQ));
				}
				return new ReferencedReferenceImageSequenceIOD(e.GetSequenceElement(VrDictionary.Tags.ReferencedReferenceImageSequence));
			}
		}
		public string TreatmentDeliveryType {
			get {
				return GetString(VrDictionary.Tags.TreatmentDeliveryType);
			}
			set {
				if (value == null) {
					throw new ArgumentNullException("value");
				}
				SetString(VrDictionary.Tags.TreatmentDeliveryType, VR.CS, value);
			}
		}
		#endregion
		/// <summary>
		/// Uses the generic SequenceIOD wrapper with SOPInstanceReferenceMacroIOD items instead of
		/// a dedicated sequence type. The element is still created on first read, as for the other
		/// sequences.
		/// </summary>
		public SequenceIOD<SOPInstanceReferenceMacroIOD> ReferencedDoseSequence {
			get {
				if (!e.Exists(VrDictionary.Tags.ReferencedDoseSequence)) {
					e.Add(new Element(VrDictionary.Tags.ReferencedDoseSequence, VR.SQ));
				}
				return new SequenceIOD<SOPInstanceReferenceMacroIOD>(e.GetSequenceElement(VrDictionary.Tags.ReferencedDoseSequence), 0);
			}
		}
		#region Wedge Attributes
		/// <summary>
		/// This count, like every Number property in this class, is stored on its own. It is not
		/// derived from or checked against the items in IonWedgeSequence.
		/// </summary>
		public string NumberOfWedges {
			get {
				return GetString(VrDictionary.Tags.NumberOfWedges);
			}
			set {
				if (value == null) {
					throw new ArgumentNullException("value");
				}
				SetString(VrDictionary.Tags.NumberOfWedges, VR.IS, value);
			}
		}
		/// <summary>
		/// Creates an empty FL element on first read. The returned FloatList starts with no values
		/// until the caller adds some.
		/// </summary>
		public FloatList TotalWedgeTrayWaterEquivalentThickness {
			get {
				if (!e.Exists(VrDictionary.Tags.TotalWedgeTrayWaterEquivalentThickness)) {
					e.Add(new Element(VrDictionary.Tags.TotalWedgeTrayWaterEquivalentThickness, VR.FL));
				}
				return new FloatList(e.GetSequenceElement(VrDictionary.Tags.TotalWedgeTrayWaterEquivalentThickness));
			}
		}
		public IonWedgeSequenceIOD IonWedgeSequence {
			get {
				if (!e.Exists(VrDictionary.Tags.IonWedgeSequence)) {
					e.Add(new Element(VrDictionary.Tags.IonWedgeSequence, VR.SQ));
				}
				return new IonWedgeSequenceIOD(e.GetSequenceElement(VrDictionary.Tags.IonWedgeSequence));
			}
		}
		#endregion
		#region Compensator Attributes
		public string NumberOfCompensators {
			get {
				return GetString(VrDictionary.Tags.NumberOfCompensators);
			}
			set {
				if (value == null) {
					throw new ArgumentNullException("value");
				}
				SetString(VrDictionary.Tags.NumberOfCompensators, VR.IS, value);
			}
		}
		public FloatList TotalCompensatorTrayWaterEquivalentThickness {
			get {
				if (!e.Exists(VrDictionary.Tags.TotalCompensatorTrayWaterEquivalentThickness)) {
					e.Add(new Element(VrDictionary.Tags.TotalCompensatorTrayWaterEquivalentThickness, VR.FL));
				}
				return new FloatList(e.GetSequenceElement(VrDictionary.Tags.TotalCompensatorTrayWaterEquivalentThickness));
			}
		}
		/// <summary>
		/// Compensators follow the same pattern: the element is created empty on read and wrapped
		/// in its typed IOD.
		/// </summary>
		public IonRangeCompensatorSequenceIOD IonRangeCompensatorSequence {
			get {
				if (!e.Exists(VrDictionary.Tags.IonRangeCompensatorSequence)) {
					e.Add(new Element(VrDictionary.Tags.IonRangeCompensatorSequence, VR.SQ));
				}
				return new IonRangeCompensatorSequenceIOD(e.GetSequenceElement(VrDictionary.Tags.IonRangeCompensatorSequence));
			}
		}
		#endregion
		#region Block Attributes
		public string NumberOfBoli {
			get {
				return GetString(VrDictionary.Tags.NumberOfBoli);
			}
			set {
				if (value == null) {
					throw new ArgumentNullException("value");
				}
				SetString(VrDictionary.Tags.NumberOfBoli, VR.CS, value);
			}
		}
		/// <summary>
		/// The bolus references are a nested sequence created on first read. NumberOfBoli above is
		/// kept separately and is not updated when items are added here.
		/// </summary>
		public ReferencedBolusSequenceIOD ReferencedBolusSequence {
			get {
				if (!e.Exists(VrDictionary.Tags.ReferencedBolusSequence)) {
					e.Add(new Element(VrDictionary.Tags.ReferencedBolusSequence, VR.SQ));
				}
				return new ReferencedBolusSequenceIOD(e.GetSequenceElement(VrDictionary.Tags.ReferencedBolusSequence));
			}
		}
		public string NumberOfBlocks {
			get {
				return GetString(VrDictionary.Tags.NumberOfBlocks);
			}
			set {
				if (value == null) {
					throw new ArgumentNullException("value");
				}
				SetString(VrDictionary.Tags.NumberOfBlocks, VR.IS, value);
			}
		}
		public FloatList TotalBlockTrayWaterEquivalentThickness {
			get {
				if (!e.Exists(VrDictionary.Tags.TotalBlockTrayWaterEquivalentThickness)) {
					e.Add(new Element(VrDictionary.Tags.TotalBlockTrayWaterEquivalentThickness, VR.FL));
				}
				return new FloatList(e.GetSequenceElement(VrDictionary.Tags.TotalBlockTrayWaterEquivalentThickness));
			}
		}
		/// <summary>
		/// The block items are wrapped by IonBlockSequenceIOD, whose constructor accepts only the
		/// ion block sequence tag, and that tag is the one created here.
		/// </summary>
		public IonBlockSequenceIOD IonBlockSequence {
			get {
				if (!e.Exists(VrDictionary.Tags.IonBlockSequence)) {
					e.Add(new Element(VrDictionary.Tags.IonBlockSequence, VR.SQ));
				}
				return new IonBlockSequenceIOD(e.GetSequenceElement(VrDictionary.Tags.IonBlockSequence));
			}
		}
		/// <summary>
		/// The snout sequence sits in this block group but is not tied to any count property.
		/// </summary>
		public SnoutSequenceIOD SnoutSequence {
			get {
				if (!e.Exists(VrDictionary.Tags.SnoutSequence)) {
					e.Add(new Element(VrDictionary.Tags.SnoutSequence, VR.SQ));
				}
				return new SnoutSequenceIOD(e.GetSequenceElement(VrDictionary.Tags.SnoutSequence));
			}
		}
		#endregion
		#region Applicator Attributes
		/// <summary>
		/// The applicator sequence is created empty on first read, like the other nested sequences.
		/// </summary>
		public ApplicatorSequenceIOD ApplicatorSequence {
			get {
				if (!e.Exists(VrDictionary.Tags.ApplicatorSequence)) {
					e.Add(new Element(VrDictionary.Tags.ApplicatorSequence, VR.SQ));
				}
				return new ApplicatorSequenceIOD(e.GetSequenceElement(VrDictionary.Tags.ApplicatorSequence));
			}
		}
		#endregion
		#region Range Shifter Attributes
		public string NumberOfRangeShifters {
			get {
				return GetString(VrDictionary.Tags.NumberOfRangeShifters);
			}
			set {
				if (value == null) {
					throw new ArgumentNullException("value");
				}
				SetString(VrDictionary.Tags.NumberOfRangeShifters, VR.IS, value);
			}
		}
		/// <summary>
		/// NumberOfRangeShifters is not kept in step with the items of this sequence.
		/// </summary>
		public RangeShifterSequenceIOD RangeShifterSequence {
			get {
				if (!e.Exists(VrDictionary.Tags.RangeShifterSequence)) {
					e.Add(new Element(VrDictionary.Tags.RangeShifterSequence, VR.SQ));
				}
				return new RangeShifterSequenceIOD(e.GetSequenceElement(VrDictionary.Tags.RangeShifterSequence));
			}
		}
		#endregion
		#region Lateral Spreading Device Attributes
		public string NumberOfLateralSpreadingDevices {
			get {
				return GetString(VrDictionary.Tags.NumberOfLateralSpreadingDevices);
			}
			set {
				if (value == null) {
					throw new ArgumentNullException("value");
				}
				SetString(VrDictionary.Tags.NumberOfLateralSpreadingDevices, VR.IS, value);
			}
		}
		/// <summary>
		/// Lateral spreading devices follow the same rule: the count and the sequence are
		/// independent.
		/// </summary>
		public LateralSpreadingDeviceSequenceIOD LateralSpreadingDeviceSequence {
			get {
				if (!e.Exists(VrDictionary.Tags.LateralSpreadingDeviceSequence)) {
					e.Add(new Element(VrDictionary.Tags.LateralSpreadingDeviceSequence, VR.SQ));
				}
				return new LateralSpreadingDeviceSequenceIOD(e.GetSequenceElement(VrDictionary.Tags.LateralSpreadingDeviceSequence));
			}
		}
		#endregion
		#region Range Modulator Attributes
		public string NumberOfRangeModulators {
			get {
				return GetString(VrDictionary.Tags.NumberOfRangeModulators);
			}
			set {
				if (value == null) {
					throw new ArgumentNullException("value");
				}
				SetString(VrDictionary.Tags.NumberOfRangeModulators, VR.IS, value);
			}
		}
		/// <summary>
		/// Range modulators likewise: reading this property creates the element, and the count
		/// above is not touched.
		/// </summary>
		public RangeModulatorSequenceIOD RangeModulatorSequence {
			get {
				if (!e.Exists(VrDictionary.Tags.RangeModulatorSequence)) {
					e.Add(new Element(VrDictionary.Tags.RangeModulatorSequence, VR.SQ));
				}
				return new RangeModulatorSequenceIOD(e.GetSequenceElement(VrDictionary.Tags.RangeModulatorSequence));
			}
		}
		#endregion
		/// <summary>
		/// Returns a new macro object on every read, created without e. Unlike the other accessors,
		/// it neither reads from nor adds to this item's element.
		/// </summary>
		public PatientSupportIdentificationMacroIOD PatientSupportIdentificationMacro {
			get {
				return new PatientSupportIdentificationMacroIOD();
			}
		}
		/// <summary>
		/// The azimuthal and polar fixation light angles are separate FL elements, each created on
		/// first read.
		/// </summary>
		public FloatList FixationLightAzimuthalAngle {
			get {
				if (!e.Exists(VrDictionary.Tags.FixationLightAzimuthalAngle)) {
					e.Add(new Element(VrDictionary.Tags.FixationLightAzimuthalAngle, VR.FL));
				}
				return new FloatList(e.GetSequenceElement(VrDictionary.Tags.FixationLightAzimuthalAngle));
			}
		}
		public FloatList FixationLightPolarAngle {
			get {
				if (!e.Exists(VrDictionary.Tags.FixationLightPolarAngle)) {
					e.Add(new Element(VrDictionary.Tags.FixationLightPolarAngle, VR.FL));
				}
				return new FloatList(e.GetSequenceElement(VrDictionary.Tags.FixationLightPolarAngle));
			}
		}
		/// <summary>
		/// Stored as DS text, with no numeric check in this class.
		/// </summary>
		public string FinalCumulativeMetersetWeight {
			get {
				return GetString(VrDictionary.Tags.FinalCumulativeMetersetWeight);
			}
			set {
				if (value == null) {
					throw new ArgumentNullException("value");
				}
				SetString(VrDictionary.Tags.FinalCumulativeMetersetWeight, VR.DS, value);
			}
		}
		/// <summary>
		/// Kept independent of IonControlPointSequence. Adding control point items does not change
		/// this value, and setting it does not add items.
		/// </summary>
		public string NumberOfControlPoints {
			get {
				return GetString(VrDictionary.Tags.NumberOfControlPoints);
			}
			set {
				if (value == null) {
					throw new ArgumentNullException("value");
				}
				SetString(VrDictionary.Tags.NumberOfControlPoints, VR.IS, value);
			}
		}
		/// <summary>
		/// The last of the create-on-read sequences. Each control point item is reached through the
		/// returned IonControlPointSequenceIOD.
		/// </summary>
		public IonControlPointSequenceIOD IonControlPointSequence {
			get {
				if (!e.Exists(VrDictionary.Tags.IonControlPointSequence)) {
					e.Add(new Element(VrDictionary.Tags.IonControlPointSequence, VR.SQ));
				}
				return new IonControlPointSequenceIOD(e.GetSequenceElement(VrDictionary.Tags.IonControlPointSequence));
			}
		}
	}
}
