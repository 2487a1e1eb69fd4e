/*
 * Wraps one item of a DICOM Lateral Spreading Device Settings Sequence over the inherited element
 * e. The device reference and setting are strings written through null-rejecting setters. The two
 * distances are floats reached by adding an empty FL element to e when absent, so reading them can
 * change the data.
 */
using System;

using Tags = Meltavex.Common.DicomData.VrDictionary.Tags;

namespace Meltavex.Common.DicomData.Iod {
    public sealed class LateralSpreadingDeviceSettingsSequenceIOD : SQIOD {
        public LateralSpreadingDeviceSettingsSequenceIOD()
            : base(Tags.LateralSpreadingDeviceSettingsSequence) {
        }

        /// <summary>
        /// Wraps an existing element. Null throws ArgumentNullException and a tag other than
        /// Lateral Spreading Device Settings Sequence throws ApplicationException.
        /// </summary>
        public LateralSpreadingDeviceSettingsSequenceIOD(Element e)
            : base(e) {
            if (e == null) {
                throw new ArgumentNullException("e");
            }
            if (e.Tag != Tags.LateralSpreadingDeviceSettingsSequence) {
                throw new ApplicationException("Invalid Element for Lateral_Spreading_Device_Settings_Sequence");
            }
        }

        #region Properties

        /// <summary>
        /// IS text, e.g. "1". No lookup confirms that a device with this number is present.
        /// </summary>
        public string ReferencedLateralSpreadingDeviceNumber {
            get { return GetString(Tags.ReferencedLateralSpreadingDeviceNumber); }
            set {
                if (value == null) {
                    throw new ArgumentNullException("value");
                }
                SetString(Tags.ReferencedLateralSpreadingDeviceNumber, VR.IS, value);
            }
        }

        /// <summary>
        /// LO text, stored verbatim.
        /// </summary>
        public string LateralSpreadingDeviceSetting {
            get { return GetString(Tags.LateralSpreadingDeviceSetting); }
            set {
                if (value == null) {
                    throw new ArgumentNullException("value");
                }
                SetString(Tags.LateralSpreadingDeviceSetting, VR.LO, value);
            }
        }

        /// <summary>
        /// The first read adds an empty FL element when the tag is missing; values are then
        /// appended through the returned FloatList.
        /// </summary>
        public FloatList IsocenterToLateralSpreadingDeviceDistance {
            get {
                if (!e.Exists(Tags.IsocenterToLateralSpreadingDeviceDistance)) {
                    e.Add(new Element(Tags.IsocenterToLateralSpreadingDeviceDistance, VR.FL));
                }
                return new FloatList(e.GetSequenceElement(Tags.IsocenterToLateralSpreadingDeviceDistance));
            }
        }

        /// <summary>
        /// Same lazy FL pattern; a read alone creates the element in e.
        /// </summary>
        public FloatList LateralSpreadingDeviceWaterEquivalentThickness {
            get {
                if (!e.Exists(Tags.LateralSpreadingDeviceWaterEquivalentThickness)) {
                    e.Add(new Element(Tags.LateralSpreadingDeviceWaterEquivalentThickness, VR.FL));
                }
                return new FloatList(e.GetSequenceElement(Tags.LateralSpreadingDeviceWaterEquivalentThickness));
            }
        }
        #endregion
    }
}
