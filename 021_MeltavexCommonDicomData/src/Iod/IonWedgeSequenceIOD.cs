/*
 * Wraps one item of a DICOM Ion Wedge Sequence over the inherited element e. Number, type, ID,
 * accessory code, angle and orientation are strings written with SetString, each under its DICOM
 * value representation, and every setter rejects null. The tray distance is a float reached by
 * add-if-missing, so reading it can add an element to e.
 */
using System;

using Tags = Meltavex.Common.DicomData.VrDictionary.Tags;

namespace Meltavex.Common.DicomData.Iod {
    public sealed class IonWedgeSequenceIOD : SQIOD {
        /// <summary>
        /// Starts a new element tagged Ion Wedge Sequence.
        /// </summary>
        public IonWedgeSequenceIOD() : base(Tags.IonWedgeSequence) {
        }

        /// <summary>
        /// Wraps an existing element. Null throws ArgumentNullException and any other tag throws
        /// ApplicationException.
        /// </summary>
        public IonWedgeSequenceIOD(Element e) : base(e) {
            if (e == null) {
                throw new ArgumentNullException("e");
            }
            if (e.Tag != Tags.IonWedgeSequence) {
                throw new ApplicationException("Invalid Element for Ion_Wedge_Sequence");
            }
        }

        #region Properties

        /// <summary>
        /// IS text, stored as written.
        /// </summary>
        public string WedgeNumber {
            get { return GetString(Tags.WedgeNumber); }
            set {
                if (value == null) {
                    throw new ArgumentNullException("value");
                }
                SetString(Tags.WedgeNumber, VR.IS, value);
            }
        }

        public string WedgeType {
            get { return GetString(Tags.WedgeType); }
            set {
                if (value == null) {
                    throw new ArgumentNullException("value");
                }
                SetString(Tags.WedgeType, VR.CS, value);
            }
        }

        /// <summary>
        /// SH text stored under the tag constant WedgeId, while the property itself is spelt
        /// WedgeID.
        /// </summary>
        public string WedgeID {
            get { return GetString(Tags.WedgeId); }
            set {
                if (value == null) {
                    throw new ArgumentNullException("value");
                }
                SetString(Tags.WedgeId, VR.SH, value);
            }
        }

        /// <summary>
        /// LO long string, which allows more characters than the SH identifiers beside it; length
        /// is not checked here.
        /// </summary>
        public string AccessoryCode {
            get { return GetString(Tags.AccessoryCode); }
            set {
                if (value == null) {
                    throw new ArgumentNullException("value");
                }
                SetString(Tags.AccessoryCode, VR.LO, value);
            }
        }

        /// <summary>
        /// IS integer text, e.g. "15", so a fractional angle written as "15.5" is stored as given,
        /// with no check.
        /// </summary>
        public string WedgeAngle {
            get { return GetString(Tags.WedgeAngle); }
            set {
                if (value == null) {
                    throw new ArgumentNullException("value");
                }
                SetString(Tags.WedgeAngle, VR.IS, value);
            }
        }

        /// <summary>
        /// DS text stored verbatim.
        /// </summary>
        public string WedgeOrientation {
            get { return GetString(Tags.WedgeOrientation); }
            set {
                if (value == null) {
                    throw new ArgumentNullException("value");
                }
                SetString(Tags.WedgeOrientation, VR.DS, value);
            }
        }

        /// <summary>
        /// Add-if-missing FL element, so a read on data without it leaves an empty one in e.
        /// </summary>
        public FloatList IsocenterToWedgeTrayDistance {
            get {
                if (!e.Exists(Tags.IsocenterToWedgeTrayDistance)) {
                    e.Add(new Element(Tags.IsocenterToWedgeTrayDistance, VR.FL));
                }
                return new FloatList(e.GetSequenceElement(Tags.IsocenterToWedgeTrayDistance));
            }
        }
        #endregion
    }
}
