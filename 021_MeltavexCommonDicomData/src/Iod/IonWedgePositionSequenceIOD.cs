/*
 * Wraps one item of a DICOM Ion Wedge Position Sequence over the inherited element e. The wedge
 * reference is IS text and the position is CS text, both written through null-rejecting setters.
 * The thin-edge position is a float reached by adding an empty FL element to e when absent.
 */
using System;

using Tags = Meltavex.Common.DicomData.VrDictionary.Tags;

namespace Meltavex.Common.DicomData.Iod {
    public sealed class IonWedgePositionSequenceIOD : SQIOD {
        public IonWedgePositionSequenceIOD() : base(Tags.IonWedgePositionSequence) {
        }

        /// <summary>
        /// Wraps an existing element. Null throws ArgumentNullException and a mismatched tag throws
        /// ApplicationException.
        /// </summary>
        public IonWedgePositionSequenceIOD(Element e) : base(e) {
            if (e == null) {
                throw new ArgumentNullException("e");
            }
            if (e.Tag != Tags.IonWedgePositionSequence) {
                throw new ApplicationException("Invalid Element for Ion_Wedge_Position_Sequence");
            }
        }

        #region Properties

        /// <summary>
        /// IS text. Nothing here checks that a wedge with this number exists in an Ion Wedge
        /// Sequence.
        /// </summary>
        public string ReferencedWedgeNumber {
            get { return GetString(Tags.ReferencedWedgeNumber); }
            set {
                if (value == null) {
                    throw new ArgumentNullException("value");
                }
                SetString(Tags.ReferencedWedgeNumber, VR.IS, value);
            }
        }

        public string WedgePosition {
            get { return GetString(Tags.WedgePosition); }
            set {
                if (value == null) {
                    throw new ArgumentNullException("value");
                }
                SetString(Tags.WedgePosition, VR.CS, value);
            }
        }

        /// <summary>
        /// The first read adds an empty FL element to e when the tag is missing.
        /// </summary>
        public FloatList WedgeThinEdgePosition {
            get {
                if (!e.Exists(Tags.WedgeThinEdgePosition)) {
                    e.Add(new Element(Tags.WedgeThinEdgePosition, VR.FL));
                }
                return new FloatList(e.GetSequenceElement(Tags.WedgeThinEdgePosition));
            }
        }
        #endregion
    }
}
