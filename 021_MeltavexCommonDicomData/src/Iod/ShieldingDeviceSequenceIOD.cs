/*
 * Typed accessors for the Shielding Device Sequence over the SQIOD base. The element constructor
 * rejects null and any element whose tag is not ShieldingDeviceSequence. Each property reads text
 * with GetString and writes it with a fixed VR after a null check: CS for the type, SH for the
 * label and position, ST for the description and LO for the accessory code.
 */
using System;
using Meltavex.Common.DicomData.Iod;
using Meltavex.Common.DicomData;

namespace Meltavex.Common.DicomData.Iod
{
    //PS 3.3 A.13.5.9 Shielding Device Sequence
    public sealed class ShieldingDeviceSequenceIOD : SQIOD
    { 
        //PS3.3 A.13.5.5.9
        public ShieldingDeviceSequenceIOD() : base(VrDictionary.Tags.ShieldingDeviceSequence)
        {
        }
        public ShieldingDeviceSequenceIOD(Element e) : base(e)
        {
            if (e == null)
            {
                throw new ArgumentNullException("e");
            }
            // Any other tag causes an ApplicationException after the base constructor has run.
            if (e.Tag != VrDictionary.Tags.ShieldingDeviceSequence)
            {
                throw new ApplicationException("Invalid Element for Shielding_Device_Sequence");
            }
        }
        /// <summary>
        /// A null value throws ArgumentNullException; otherwise the text is stored as CS.
        /// </summary>
        public string ShieldingDeviceType
        {
            get
            {
                return GetString(VrDictionary.Tags.ShieldingDeviceType);
            }
            set
            {
                if (value == null) throw new ArgumentNullException("value");
                SetString(VrDictionary.Tags.ShieldingDeviceType, VR.CS, value);
            }
        }
        public string ShieldingDeviceLabel
        {
            get
            {
                return GetString(VrDictionary.Tags.ShieldingDeviceLabel);
            }
            set
            {
                if (value == null) throw new ArgumentNullException("value");
                SetString(VrDictionary.Tags.ShieldingDeviceLabel, VR.SH, value);
            }
        }
        /// <summary>
        /// ST allows a longer description than the SH label.
        /// </summary>
        public string ShieldingDeviceDescription
        {
            get
            {
                return GetString(VrDictionary.Tags.ShieldingDeviceDescription);
            }
            set
            {
                if (value == null) throw new ArgumentNullException("value");
                SetString(VrDictionary.Tags.ShieldingDeviceDescription, VR.ST, value);
            }
        }
        /// <summary>
        /// The fully qualified tag name refers to the same VrDictionary constant used in the
        /// getter.
        /// </summary>
        public string ShieldingDevicePosition
        {
            get
            {
                return GetString(VrDictionary.Tags.ShieldingDevicePosition);
            }
            set
            {
                if (value == null) throw new ArgumentNullException("value");
                SetString(Meltavex.Common.DicomData.VrDictionary.Tags.ShieldingDevicePosition, VR.SH, value);
            }
        }
        /// <summary>
        /// Stored as LO after the null check.
        /// </summary>
        public string AccessoryCode
        {
            get
            {
                return GetString(VrDictionary.Tags.AccessoryCode);
            }
            set
            {
                if (value == null) throw new ArgumentNullException("value");
                SetString(Meltavex.Common.DicomData.VrDictionary.Tags.AccessoryCode, VR.LO, value);
            }
        }
    }
}
