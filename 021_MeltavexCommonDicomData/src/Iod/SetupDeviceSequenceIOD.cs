/*
 * Typed accessors for the Setup Device Sequence over the SQIOD base. The element constructor
 * rejects null and any element not tagged SetupDeviceSequence. Text attributes are read with
 * GetString and written with a fixed VR after a null check. SetupDeviceParameter is exposed as a
 * DecimalList over a DS element that is added when missing.
 */
using System;
using Meltavex.Common.DicomData.Iod;
using Meltavex.Common.DicomData;

namespace Meltavex.Common.DicomData.Iod
{
    //PS 3.3 A.17.5 Setup Device Sequence
    public sealed class SetupDeviceSequenceIOD : SQIOD
    { 
        //PS 3.3 A.17.5  Table A.17-1
    
        public SetupDeviceSequenceIOD() : base(VrDictionary.Tags.SetupDeviceSequence)
        {
        }
        public SetupDeviceSequenceIOD(Element e) : base(e)
        {
            if (e == null)
            {
                throw new ArgumentNullException("e");
            }
            // The base constructor has already taken e; this check then throws an
            // ApplicationException for any other tag.
            if (e.Tag != VrDictionary.Tags.SetupDeviceSequence)
            {
                throw new ApplicationException("Invalid Element for Setup_Device_Sequence");
            }
        }
        /// <summary>
        /// Written as CS. A null value throws ArgumentNullException before SetString runs.
        /// </summary>
        public string SetupDeviceType
        {
            get
            {
                return GetString(VrDictionary.Tags.SetupDeviceType);
            }
            set
            {
                if (value == null) throw new ArgumentNullException("value");
                SetString(VrDictionary.Tags.SetupDeviceType, VR.CS, value);
            }
        }
        /// <summary>
        /// Written as SH after the null check.
        /// </summary>
        public string SetupDeviceLabel
        {
            get
            {
                return GetString(VrDictionary.Tags.SetupDeviceLabel);
            }
            set
            {
                if (value == null) throw new ArgumentNullException("value");
                SetString(VrDictionary.Tags.SetupDeviceLabel, VR.SH, value);
            }
        }
        /// <summary>
        /// Written as ST, which allows longer text than the SH label.
        /// </summary>
        public string SetupDeviceDescription
        {
            get
            {
                return GetString(VrDictionary.Tags.SetupDeviceDescription);
            }
            set
            {
                if (value == null) throw new ArgumentNullException("value");
                SetString(VrDictionary.Tags.SetupDeviceDescription, VR.ST, value);
            }
        }
        /// <summary>
        /// Reading adds an empty DS element if none exists and then wraps it. Values are changed
        /// through the DecimalList, since there is no setter.
        /// </summary>
        public DecimalList SetupDeviceParameter
        {
            get
            {
                if(!e.Exists(VrDictionary.Tags.SetupDeviceParameter)){
                    e.Add(new Element(VrDictionary.Tags.SetupDeviceParameter, VR.DS));
                }
                return new DecimalList(e.GetSequenceElement(VrDictionary.Tags.SetupDeviceParameter));
            }
        }
        /// <summary>
        /// Stored as ST, like SetupDeviceDescription, after a null check.
        /// </summary>
        public string SetupReferenceDescription
        {
            get
            {
                return GetString(VrDictionary.Tags.SetupReferenceDescription);
            }
            set
            {
                if (value == null) throw new ArgumentNullException("value");
                SetString(VrDictionary.Tags.SetupReferenceDescription, VR.ST, value);
            }
        }
    }
}
