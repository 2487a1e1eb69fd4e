/*
 * Wraps one brachytherapy accessory device item over the element managed by SQIOD. Identifiers,
 * names and IS numbers are strings written with a fixed VR and guarded against null. The nominal
 * thickness and transmission use GetDecimal/SetDecimal. There are no nested sequences, so reading
 * a property here never adds an element.
 */
using System;
using Meltavex.Common.DicomData.Iod;
using Meltavex.Common.DicomData;

namespace Meltavex.Common.DicomData.Iod
{
        public sealed class BrachyAccessoryDeviceSequenceIOD : SQIOD
    {
        /// <summary>
        /// Starts an empty item tagged as the accessory device sequence.
        /// </summary>
        public BrachyAccessoryDeviceSequenceIOD ():base (VrDictionary.Tags.BrachyAccessoryDeviceSequence){}

        /// <summary>
        /// Wraps an existing element. C# runs base(e) first, so the checks below apply after the
        /// base constructor has received e.
        /// </summary>
        public BrachyAccessoryDeviceSequenceIOD (Element e):base(e)
        {
            if (e==null){throw new ArgumentNullException("e");}
            // Rejects any element not tagged as the accessory device sequence, so the wrapper
            // cannot be laid over another attribute.
            if (e.Tag != VrDictionary.Tags.BrachyAccessoryDeviceSequence){throw new ApplicationException("Invalid Element for Brachy_Accessory_Device_Sequence");}
        }
                public string BrachyAccessoryDeviceNumber
        {
            // Device number is IS text supplied by the caller, for example "1"; it is not parsed
            // here.
            get {return GetString(VrDictionary.Tags.BrachyAccessoryDeviceNumber);}
            set {if (value==null){throw new ArgumentNullException("value");}
                SetString(VrDictionary.Tags.BrachyAccessoryDeviceNumber,VR.IS,value);}
        }
                public string BrachyAccessoryDeviceID
        {
            get {return GetString(VrDictionary.Tags.BrachyAccessoryDeviceId);}
            set {if (value==null){throw new ArgumentNullException("value");}
                SetString(VrDictionary.Tags.BrachyAccessoryDeviceId,VR.SH,value);}
        }
                public string BrachyAccessoryDeviceType
        {
            get {return GetString(VrDictionary.Tags.BrachyAccessoryDeviceType);}
            set {if (value==null){throw new ArgumentNullException("value");}
                SetString(VrDictionary.Tags.BrachyAccessoryDeviceType,VR.CS,value);}
        }
                public string BrachyAccessoryDeviceName
        {
            get {return GetString(VrDictionary.Tags.BrachyAccessoryDeviceName);}
            set {if (value==null){throw new ArgumentNullException("value");}
                SetString(VrDictionary.Tags.BrachyAccessoryDeviceName,VR.LO,value);}
        }
                public string MaterialId
        {
            get {return GetString(VrDictionary.Tags.MaterialId);}
            set {if (value==null){throw new ArgumentNullException("value");}
                SetString(VrDictionary.Tags.MaterialId,VR.SH,value);}
        }
                /// <summary>
                /// Decimal-typed, so the base helpers handle conversion to and from the stored
                /// value, unlike the string-typed numeric fields in this class.
                /// </summary>
                public decimal BrachyAccessoryDeviceNominalThickness
        {
            get {return GetDecimal(VrDictionary.Tags.BrachyAccessoryDeviceNominalThickness);}
            set {SetDecimal(VrDictionary.Tags.BrachyAccessoryDeviceNominalThickness,value);}
        }
                public decimal BrachyAccessoryDeviceNominalTransmission
        {
            get {return GetDecimal(VrDictionary.Tags.BrachyAccessoryDeviceNominalTransmission);}
            set {SetDecimal(VrDictionary.Tags.BrachyAccessoryDeviceNominalTransmission,value);}
        }
                public string ReferencedRoiNumber
        {
            // Holds only the referenced ROI number as IS text; nothing here checks that such an
            // ROI exists.
            get {return GetString(VrDictionary.Tags.ReferencedRoiNumber);}
            set {if (value==null){throw new ArgumentNullException("value");}
                SetString(VrDictionary.Tags.ReferencedRoiNumber,VR.IS,value);}
        }
    }
}
