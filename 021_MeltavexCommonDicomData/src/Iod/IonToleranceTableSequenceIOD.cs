/*
 * Wraps one item of a DICOM Ion Tolerance Table Sequence over the inherited element e. Every
 * tolerance is a DS decimal string set through SetString, and the number and label use IS and SH.
 * Each setter rejects null before writing. The one nested sequence is reached through a getter
 * that adds an empty SQ element to e when missing, then wraps it.
 */
using System;

using Tags = Meltavex.Common.DicomData.VrDictionary.Tags;

namespace Meltavex.Common.DicomData.Iod {
    public sealed class IonToleranceTableSequenceIOD : SQIOD {
        /// <summary>
        /// Starts a new element tagged Ion Tolerance Table Sequence.
        /// </summary>
        public IonToleranceTableSequenceIOD()
            : base(Tags.IonToleranceTableSequence) {
        }

        /// <summary>
        /// Wraps an existing element. Null throws ArgumentNullException; any tag other than Ion
        /// Tolerance Table Sequence throws ApplicationException.
        /// </summary>
        public IonToleranceTableSequenceIOD(Element e)
            : base(e) {
            if (e == null) {
                throw new ArgumentNullException("e");
            }
            if (e.Tag != Tags.IonToleranceTableSequence) {
                throw new ApplicationException("Invalid Element for Ion_Tolerance_Table_Sequence");
            }
        }

        #region Properties

        /// <summary>
        /// IS text, stored as written.
        /// </summary>
        public string ToleranceTableNumber {
            get { return GetString(Tags.ToleranceTableNumber); }
            set {
                if (value == null) {
                    throw new ArgumentNullException("value");
                }
                SetString(Tags.ToleranceTableNumber, VR.IS, value);
            }
        }

        public string ToleranceTableLabel {
            get { return GetString(Tags.ToleranceTableLabel); }
            set {
                if (value == null) {
                    throw new ArgumentNullException("value");
                }
                SetString(Tags.ToleranceTableLabel, VR.SH, value);
            }
        }

        /// <summary>
        /// DS text, e.g. "0.5". No sign or range check is made, so any non-null text is stored.
        /// </summary>
        public string GantryAngleTolerance {
            get { return GetString(Tags.GantryAngleTolerance); }
            set {
                if (value == null) {
                    throw new ArgumentNullException("value");
                }
                SetString(Tags.GantryAngleTolerance, VR.DS, value);
            }
        }

        public string BeamLimitingDeviceAngleTolerance {
            get { return GetString(Tags.BeamLimitingDeviceAngleTolerance); }
            set {
                if (value == null) {
                    throw new ArgumentNullException("value");
                }
                SetString(Tags.BeamLimitingDeviceAngleTolerance, VR.DS, value);
            }
        }

        /// <summary>
        /// Adds an empty SQ element when the tag is missing, so the returned wrapper stays attached
        /// to e and a plain read can change the data.
        /// </summary>
        public BeamLimitingDeviceToleranceSequenceIOD BeamLimitingDeviceToleranceSequence {
            get {
                if (!e.Exists(Tags.BeamLimitingDeviceToleranceSequence)) {
                    e.Add(new Element(Tags.BeamLimitingDeviceToleranceSequence, VR.SQ));
                }
                return new BeamLimitingDeviceToleranceSequenceIOD(e.GetSequenceElement(Tags.BeamLimitingDeviceToleranceSequence));
            }
        }

        public string PatientSupportAngleTolerance {
            get { return GetString(Tags.PatientSupportAngleTolerance); }
            set {
                if (value == null) {
                    throw new ArgumentNullException("value");
                }
                SetString(Tags.PatientSupportAngleTolerance, VR.DS, value);
            }
        }

        /// <summary>
        /// The property is spelt TableTop but the tag constant is spelt Tabletop. Both getter and
        /// setter use that same constant, so renaming one leaves the other as it is.
        /// </summary>
        public string TableTopVerticalPositionTolerance {
            get { return GetString(Tags.TabletopVerticalPositionTolerance); }
            set {
                if (value == null) {
                    throw new ArgumentNullException("value");
                }
                SetString(Tags.TabletopVerticalPositionTolerance, VR.DS, value);
            }
        }

        public string TableTopLongitudinalPositionTolerance {
            get { return GetString(Tags.TabletopLongitudinalPositionTolerance); }
            set {
                if (value == null) {
                    throw new ArgumentNullException("value");
                }
                SetString(Tags.TabletopLongitudinalPositionTolerance, VR.DS, value);
            }
        }

        public string TableTopLateralPositionTolerance {
            get { return GetString(Tags.TableTopLateralPositionTolerance); }
            set {
                if (value == null) {
                    throw new ArgumentNullException("value");
                }
                SetString(Tags.TableTopLateralPositionTolerance, VR.DS, value);
            }
        }

        /// <summary>
        /// DS text for a table-top angle tolerance, stored verbatim like the position tolerances.
        /// </summary>
        public string TableTopPitchAngleTolerance {
            get { return GetString(Tags.TableTopPitchAngleTolerance); }
            set {
                if (value == null) {
                    throw new ArgumentNullException("value");
                }
                SetString(Tags.TableTopPitchAngleTolerance, VR.DS, value);
            }
        }

        public string TableTopRollAngleTolerance {
            get { return GetString(Tags.TableTopRollAngleTolerance); }
            set {
                if (value == null) {
                    throw new ArgumentNullException("value");
                }
                SetString(Tags.TableTopRollAngleTolerance, VR.DS, value);
            }
        }

        /// <summary>
        /// DS text, stored verbatim.
        /// </summary>
        public string SnoutPositionTolerance {
            get { return GetString(Tags.SnoutPositionTolerance); }
            set {
                if (value == null) {
                    throw new ArgumentNullException("value");
                }
                SetString(Tags.SnoutPositionTolerance, VR.DS, value);
            }
        }
        #endregion
    }
}
