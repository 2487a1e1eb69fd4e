/*
 * Wraps one item of a DICOM Ion Control Point Sequence and exposes its attributes as properties
 * over the inherited element e. Text attributes go through GetString and SetString. Each setter
 * rejects null, then passes the DICOM value representation to store, such as IS for integer text,
 * DS for decimal text and CS for code strings. Nested sequences and float attributes use getters
 * that first add an empty element to e when the tag is missing, then wrap it in a typed object, so
 * merely reading such a property changes the data. Values are never parsed or range-checked here;
 * callers supply the exact text to store.
 */
using System;

using Tags = Meltavex.Common.DicomData.VrDictionary.Tags;

namespace Meltavex.Common.DicomData.Iod {
    /// <summary>
    /// Holds no state of its own beyond what the base keeps. An instance either builds a fresh
    /// element or wraps an existing one, and every property reads or writes through e.
    /// </summary>
    public sealed class IonControlPointSequenceIOD : SQIOD {
        /// <summary>
        /// Starts a new element tagged Ion Control Point Sequence, for building data from scratch
        /// rather than wrapping parsed data.
        /// </summary>
        public IonControlPointSequenceIOD()
            : base(Tags.IonControlPointSequence) {
        }

        /// <summary>
        /// Wraps an element that already exists. The null and tag checks run only after base(e) has
        /// received it. Passing, for example, a Range Shifter Settings element throws
        /// ApplicationException instead of yielding a wrapper whose properties would look up tags
        /// that element does not hold.
        /// </summary>
        public IonControlPointSequenceIOD(Element e)
            : base(e) {
            if (e == null) {
                throw new ArgumentNullException("e");
            }
            if (e.Tag != Tags.IonControlPointSequence) {
                throw new ApplicationException("Invalid Element for Ion_Control_Point_Sequence");
            }
        }

        #region Properties

        /// <summary>
        /// Kept as IS text, so "0" is stored exactly as written. The setter does not check that the
        /// text parses as an integer or that indices run in order across items.
        /// </summary>
        public string ControlPointIndex {
            get { return GetString(Tags.ControlPointIndex); }
            set {
                if (value == null) {
                    throw new ArgumentNullException("value");
                }
                SetString(Tags.ControlPointIndex, VR.IS, value);
            }
        }

        /// <summary>
        /// DS text: setting "0.5" stores the characters 0.5, and the getter returns the same
        /// string, with no numeric conversion either way.
        /// </summary>
        public string CumulativeMetersetWeight {
            get { return GetString(Tags.CumulativeMetersetWeight); }
            set {
                if (value == null) {
                    throw new ArgumentNullException("value");
                }
                SetString(Tags.CumulativeMetersetWeight, VR.DS, value);
            }
        }

        /// <summary>
        /// When the tag is absent, an empty SQ element is added to e before wrapping, so the
        /// returned object is always attached to e and items added through it land in this control
        /// point. The cost is that a read on data lacking the sequence leaves an empty one behind.
        /// The wrapper's own constructor checks the tag again.
        /// </summary>
        public ReferencedDoseReferenceSequenceIOD ReferencedDoseReferenceSequence {
            get {
                if (!e.Exists(Tags.ReferencedDoseReferenceSequence)) {
                    e.Add(new Element(Tags.ReferencedDoseReferenceSequence, VR.SQ));
                }
                return new ReferencedDoseReferenceSequenceIOD(e.GetSequenceElement(Tags.ReferencedDoseReferenceSequence));
            }
        }

        public string NominalBeamEnergy {
            get { return GetString(Tags.NominalBeamEnergy); }
            set {
                if (value == null) {
                    throw new ArgumentNullException("value");
                }
                SetString(Tags.NominalBeamEnergy, VR.DS, value);
            }
        }

        public string Kvp {
            get { return GetString(Tags.Kvp); }
            set {
                if (value == null) {
                    throw new ArgumentNullException("value");
                }
                SetString(Tags.Kvp, VR.DS, value);
            }
        }

        /// <summary>
        /// Follows the same add-if-missing pattern as the nested sequences, but with an FL element;
        /// the FloatList wraps whatever GetSequenceElement returns for this tag.
        /// </summary>
        public FloatList MetersetRate {
            get {
                if (!e.Exists(Tags.MetersetRate)) {
                    e.Add(new Element(Tags.MetersetRate, VR.FL));
                }
                return new FloatList(e.GetSequenceElement(Tags.MetersetRate));
            }
        }

        /// <summary>
        /// Add-if-missing SQ element, wrapped in the typed sequence class, so wedge positions
        /// written through it are stored under this control point.
        /// </summary>
        public IonWedgePositionSequenceIOD IonWedgePositionSequence {
            get {
                if (!e.Exists(Tags.IonWedgePositionSequence)) {
                    e.Add(new Element(Tags.IonWedgePositionSequence, VR.SQ));
                }
                return new IonWedgePositionSequenceIOD(e.GetSequenceElement(Tags.IonWedgePositionSequence));
            }
        }

        /// <summary>
        /// Same lazy creation as the other sequences; reading it on data without range shifter
        /// settings adds an empty sequence to e.
        /// </summary>
        public RangeShifterSettingsSequenceIOD RangeShifterSettingsSequence {
            get {
                if (!e.Exists(Tags.RangeShifterSettingsSequence)) {
                    e.Add(new Element(Tags.RangeShifterSettingsSequence, VR.SQ));
                }
                return new RangeShifterSettingsSequenceIOD(e.GetSequenceElement(Tags.RangeShifterSettingsSequence));
            }
        }

        public LateralSpreadingDeviceSettingsSequenceIOD LateralSpreadingDeviceSettingsSequence {
            get {
                if (!e.Exists(Tags.LateralSpreadingDeviceSettingsSequence)) {
                    e.Add(new Element(Tags.LateralSpreadingDeviceSettingsSequence, VR.SQ));
                }
                return new LateralSpreadingDeviceSettingsSequenceIOD(e.GetSequenceElement(Tags.LateralSpreadingDeviceSettingsSequence));
            }
        }

        public RangeModulatorSettingsSequenceIOD RangeModulatorSettingsSequence {
            get {
                if (!e.Exists(Tags.RangeModulatorSettingsSequence)) {
                    e.Add(new Element(Tags.RangeModulatorSettingsSequence, VR.SQ));
                }
                return new RangeModulatorSettingsSequenceIOD(e.GetSequenceElement(Tags.RangeModulatorSettingsSequence));
            }
        }

        /// <summary>
        /// Unlike the other nested properties, this getter neither reads nor adds anything in e.
        /// Each call returns a new object from the parameterless constructor, so two reads give two
        /// distinct instances.
        /// </summary>
        public BeamLimitingDevicePositionMacroIOD BeamLimitingDevicePositionMacro {
            get {
                return new BeamLimitingDevicePositionMacroIOD();
            }
        }

        /// <summary>
        /// Decimal-string angle stored verbatim, e.g. "90" or "270.0"; the setter adds no
        /// normalisation or range limit.
        /// </summary>
        public string GantryAngle {
            get { return GetString(Tags.GantryAngle); }
            set {
                if (value == null) {
                    throw new ArgumentNullException("value");
                }
                SetString(Tags.GantryAngle, VR.DS, value);
            }
        }

        /// <summary>
        /// CS code string; any non-null text is accepted, with no check against a set of allowed
        /// codes.
        /// </summary>
        public string GantryRotationDirection {
            get { return GetString(Tags.GantryRotationDirection); }
            set {
                if (value == null) {
                    throw new ArgumentNullException("value");
                }
                SetString(Tags.GantryRotationDirection, VR.CS, value);
            }
        }

        /// <summary>
        /// Float attribute reached by add-if-missing, like MetersetRate, so a read creates the
        /// element when it is absent.
        /// </summary>
        public FloatList GantryPitchAngle {
            get {
                if (!e.Exists(Tags.GantryPitchAngle)) {
                    e.Add(new Element(Tags.GantryPitchAngle, VR.FL));
                }
                return new FloatList(e.GetSequenceElement(Tags.GantryPitchAngle));
            }
        }

        public string GantryPitchRotationDirection {
            get { return GetString(Tags.GantryPitchRotationDirection); }
            set {
                if (value == null) {
                    throw new ArgumentNullException("value");
                }
                SetString(Tags.GantryPitchRotationDirection, VR.CS, value);
            }
        }

        public string BeamLimitingDeviceAngle {
            get { return GetString(Tags.BeamLimitingDeviceAngle); }
            set {
                if (value == null) {
                    throw new ArgumentNullException("value");
                }
                SetString(Tags.BeamLimitingDeviceAngle, VR.DS, value);
            }
        }

        public string BeamLimitingDeviceRotationDirection {
            get { return GetString(Tags.BeamLimitingDeviceRotationDirection); }
            set {
                if (value == null) {
                    throw new ArgumentNullException("value");
                }
                SetString(Tags.BeamLimitingDeviceRotationDirection, VR.CS, value);
            }
        }

        /// <summary>
        /// SH short string; the setter does not check its length.
        /// </summary>
        public string ScanSpotTuneID {
            get { return GetString(Tags.ScanSpotTuneID); }
            set {
                if (value == null) {
                    throw new ArgumentNullException("value");
                }
                SetString(Tags.ScanSpotTuneID, VR.SH, value);
            }
        }

        /// <summary>
        /// IS text, e.g. "4" for four spots. Nothing here ties this count to the number of entries
        /// in ScanSpotPositionMap or ScanSpotMetersetWeights; keeping them consistent is left to
        /// callers.
        /// </summary>
        public string NumberOfScanSpotPositions {
            get { return GetString(Tags.NumberOfScanSpotPositions); }
            set {
                if (value == null) {
                    throw new ArgumentNullException("value");
                }
                SetString(Tags.NumberOfScanSpotPositions, VR.IS, value);
            }
        }

        /// <summary>
        /// Add-if-missing FL element; positions are appended through the returned FloatList, not
        /// through a setter.
        /// </summary>
        public FloatList ScanSpotPositionMap {
            get {
                if (!e.Exists(Tags.ScanSpotPositionMap)) {
                    e.Add(new Element(Tags.ScanSpotPositionMap, VR.FL));
                }
                return new FloatList(e.GetSequenceElement(Tags.ScanSpotPositionMap));
            }
        }

        /// <summary>
        /// Same lazy FL pattern; weights written here share e with the other scan-spot attributes
        /// of this control point.
        /// </summary>
        public FloatList ScanSpotMetersetWeights {
            get {
                if (!e.Exists(Tags.ScanSpotMetersetWeights)) {
                    e.Add(new Element(Tags.ScanSpotMetersetWeights, VR.FL));
                }
                return new FloatList(e.GetSequenceElement(Tags.ScanSpotMetersetWeights));
            }
        }

        public FloatList ScanningSpotSize {
            get {
                if (!e.Exists(Tags.ScanningSpotSize)) {
                    e.Add(new Element(Tags.ScanningSpotSize, VR.FL));
                }
                return new FloatList(e.GetSequenceElement(Tags.ScanningSpotSize));
            }
        }

        /// <summary>
        /// IS text, stored as given.
        /// </summary>
        public string NumberOfPaintings {
            get { return GetString(Tags.NumberOfPaintings); }
            set {
                if (value == null) {
                    throw new ArgumentNullException("value");
                }
                SetString(Tags.NumberOfPaintings, VR.IS, value);
            }
        }

        public string PatientSupportAngle {
            get { return GetString(Tags.PatientSupportAngle); }
            set {
                if (value == null) {
                    throw new ArgumentNullException("value");
                }
                SetString(Tags.PatientSupportAngle, VR.DS, value);
            }
        }

        public string PatientSupportRotationDirection {
            get { return GetString(Tags.PatientSupportRotationDirection); }
            set {
                if (value == null) {
                    throw new ArgumentNullException("value");
                }
                SetString(Tags.PatientSupportRotationDirection, VR.DS, value);
            }
        }

        /// <summary>
        /// Table-top angles use FL elements reached by add-if-missing, while their rotation
        /// directions below use CS string setters.
        /// </summary>
        public FloatList TableTopPitchAngle {
            get {
                if (!e.Exists(Tags.TableTopPitchAngle)) {
                    e.Add(new Element(Tags.TableTopPitchAngle, VR.FL));
                }
                return new FloatList(e.GetSequenceElement(Tags.TableTopPitchAngle));
            }
        }

        public string TableTopPitchRotationDirection {
            get { return GetString(Tags.TableTopPitchRotationDirection); }
            set {
                if (value == null) {
                    throw new ArgumentNullException("value");
                }
                SetString(Tags.TableTopPitchRotationDirection, VR.CS, value);
            }
        }

        public FloatList TableTopRollAngle {
            get {
                if (!e.Exists(Tags.TableTopRollAngle)) {
                    e.Add(new Element(Tags.TableTopRollAngle, VR.FL));
                }
                return new FloatList(e.GetSequenceElement(Tags.TableTopRollAngle));
            }
        }

        public string TableTopRollRotationDirection {
            get { return GetString(Tags.TableTopRollRotationDirection); }
            set {
                if (value == null) {
                    throw new ArgumentNullException("value");
                }
                SetString(Tags.TableTopRollRotationDirection, VR.CS, value);
            }
        }

        public FloatList HeadFixationAngle {
            get {
                if (!e.Exists(Tags.HeadFixationAngle)) {
                    e.Add(new Element(Tags.HeadFixationAngle, VR.FL));
                }
                return new FloatList(e.GetSequenceElement(Tags.HeadFixationAngle));
            }
        }

        /// <summary>
        /// DS text for one table-top coordinate; the vertical, longitudinal and lateral positions
        /// are three separate attributes, each set on its own.
        /// </summary>
        public string TableTopVerticalPosition {
            get { return GetString(Tags.TableTopVerticalPosition); }
            set {
                if (value == null) {
                    throw new ArgumentNullException("value");
                }
                SetString(Tags.TableTopVerticalPosition, VR.DS, value);
            }
        }

        public string TableTopLongitudinalPosition {
            get { return GetString(Tags.TableTopLongitudinalPosition); }
            set {
                if (value == null) {
                    throw new ArgumentNullException("value");
                }
                SetString(Tags.TableTopLongitudinalPosition, VR.DS, value);
            }
        }

        public string TableTopLateralPosition {
            get { return GetString(Tags.TableTopLateralPosition); }
            set {
                if (value == null) {
                    throw new ArgumentNullException("value");
                }
                SetString(Tags.TableTopLateralPosition, VR.DS, value);
            }
        }

        /// <summary>
        /// Add-if-missing FL element, like the other float attributes.
        /// </summary>
        public FloatList SnoutPosition {
            get {
                if (!e.Exists(Tags.SnoutPosition)) {
                    e.Add(new Element(Tags.SnoutPosition, VR.FL));
                }
                return new FloatList(e.GetSequenceElement(Tags.SnoutPosition));
            }
        }

        /// <summary>
        /// DS text. Several coordinates go in one string, in DICOM separated by backslashes, e.g.
        /// "0\0\0", and the setter stores that string unchanged.
        /// </summary>
        public string IsocenterPosition {
            get { return GetString(Tags.IsocenterPosition); }
            set {
                if (value == null) {
                    throw new ArgumentNullException("value");
                }
                SetString(Tags.IsocenterPosition, VR.DS, value);
            }
        }

        public string SurfaceEntryPoint {
            get { return GetString(Tags.SurfaceEntryPoint); }
            set {
                if (value == null) {
                    throw new ArgumentNullException("value");
                }
                SetString(Tags.SurfaceEntryPoint, VR.DS, value);
            }
        }
        #endregion
    }
}
