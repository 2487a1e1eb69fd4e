/*
 * Typed access to the Snout Sequence. The element constructor rejects null and requires the
 * SnoutSequence tag, and the two text attributes are read with GetString and written after a null
 * check, SnoutID as SH and AccessoryCode as LO.
 */
using System;
using Meltavex.Common.DicomData.Iod;
using Meltavex.Common.DicomData;

namespace Meltavex.Common.DicomData.Iod
{
    //PS 3.3 A.13.5.9 Snout Sequence
    public sealed class SnoutSequenceIOD : SQIOD
    { 
        //PS3.3 A.13.5.9
        public SnoutSequenceIOD() : base(VrDictionary.Tags.SnoutSequence)
        {
        }
        public SnoutSequenceIOD(Element e) : base(e)
        {
            if (e == null)
            {
                throw new ArgumentNullException("e");
            }
            // The tag check runs after the base constructor and throws an ApplicationException on
            // mismatch.
            if (e.Tag != VrDictionary.Tags.SnoutSequence)
            {
                throw new ApplicationException("Invalid Element for Snout_Sequence");
            }
        }
        public string SnoutID
        {
            get
            {
                return GetString(VrDictionary.Tags.SnoutID);
            }
            set
            {
                if (value == null) throw new ArgumentNullException("value");
                SetString(VrDictionary.Tags.SnoutID, VR.SH, value);
            }
        }
        /// <summary>
        /// Stored as LO, which allows longer text than the SH SnoutID.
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
                SetString(VrDictionary.Tags.AccessoryCode, VR.LO, value);
            }
        }
    }
}
