/*
 * Wraps one item of a DICOM Lateral Spreading Device Sequence over the inherited element e. Every
 * property is a string read with GetString and written with SetString, using IS for the number, SH
 * for the ID, CS for the type and LO for free text. Each setter throws on null, and none of them
 * parses or validates the text.
 */
using System;

using Tags = Meltavex.Common.DicomData.VrDictionary.Tags;

namespace Meltavex.Common.DicomData.Iod {
    public sealed class LateralSpreadingDeviceSequenceIOD : SQIOD {
        /// <summary>
        /// Starts a new element tagged Lateral Spreading Device Sequence.
        /// </summary>
        public LateralSpreadingDeviceSequenceIOD()
            : base(Tags.LateralSpreadingDeviceSequence) {
        }

        /// <summary>
        /// Wraps an existing element. Null throws ArgumentNullException; any other tag throws
        /// ApplicationException.
        /// </summary>
        public LateralSpreadingDeviceSequenceIOD(Element e)
            : base(e) {
            if (e == null) {
                throw new ArgumentNullException("e");
            }
            if (e.Tag != Tags.LateralSpreadingDeviceSequence) {
                throw new ApplicationException("Invalid Element for Lateral_Spreading_Device_Sequence");
            }
        }

        #region Properties

        /// <summary>
        /// IS text. By its name, settings items refer to a device through this number, but nothing
        /// here enforces a match.
        /// </summary>
        public string LateralSpreadingDeviceNumber {
            get { return GetString(Tags.LateralSpreadingDeviceNumber); }
            set {
                if (value == null) {
                    throw new ArgumentNullException("value");
                }
                SetString(Tags.LateralSpreadingDeviceNumber, VR.IS, value);
            }
        }

        public string LateralSpreadingDeviceID {
            get { return GetString(Tags.LateralSpreadingDeviceID); }
            set {
                if (value == null) {
                    throw new ArgumentNullException("value");
                }
                SetString(Tags.LateralSpreadingDeviceID, VR.SH, value);
            }
        }

        /// <summary>
        /// LO text, stored as written.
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
        /// CS code string; any non-null text is accepted.
        /// </summary>
        public string LateralSpreadingDeviceType {
            get { return GetString(Tags.LateralSpreadingDeviceType); }
            set {
                if (value == null) {
                    throw new ArgumentNullException("value");
                }
                SetString(Tags.LateralSpreadingDeviceType, VR.CS, value);
            }
        }

        /// <summary>
        /// LO text for a free description.
        /// </summary>
        public string LateralSpreadingDeviceDescription {
            get { return GetString(Tags.LateralSpreadingDeviceDescription); }
            set {
                if (value == null) {
                    throw new ArgumentNullException("value");
                }
                SetString(Tags.LateralSpreadingDeviceDescription, VR.LO, value);
            }
        }
        #endregion
    }
}
