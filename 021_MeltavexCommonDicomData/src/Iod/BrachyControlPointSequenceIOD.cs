/*
 * Wraps one brachytherapy control point item over the SQIOD element. It holds an index stored as
 * IS text and three decimal values read and written through GetDecimal/SetDecimal. It has no
 * nested sequences, so reads never add elements.
 */
using System;
using Meltavex.Common.DicomData.Iod;
using Meltavex.Common.DicomData;

namespace Meltavex.Common.DicomData.Iod
{
        public sealed class BrachyControlPointSequenceIOD : SQIOD
    {
        public BrachyControlPointSequenceIOD ():base (VrDictionary.Tags.BrachyControlPointSequence){}

        public BrachyControlPointSequenceIOD (Element e):base(e)
        {
            // Null or wrongly tagged elements are rejected here, after the base constructor has
            // already received e.
            if (e==null){throw new ArgumentNullException("e");}
            if (e.Tag != VrDictionary.Tags.BrachyControlPointSequence){throw new ApplicationException("Invalid Element for Brachy_Control_Point_Sequence");}
        }
                public string ControlPointIndex
        {
            // Index is IS text, for example "0"; nothing here checks ordering against other
            // control points.
            get {return GetString(VrDictionary.Tags.ControlPointIndex);}
            set {if (value==null){throw new ArgumentNullException("value");}
                SetString(VrDictionary.Tags.ControlPointIndex,VR.IS,value);}
        }
                public decimal CumulativeTimeWeight
        {
            get {return GetDecimal(VrDictionary.Tags.CumulativeTimeWeight);}
            set {SetDecimal(VrDictionary.Tags.CumulativeTimeWeight,value);}
        }
                public decimal ControlPointRelativePosition
        {
            get {return GetDecimal(VrDictionary.Tags.ControlPointRelativePosition);}
            set {SetDecimal(VrDictionary.Tags.ControlPointRelativePosition,value);}
        }
                public decimal ControlPoint3DPosition
        {
            // Handled as one decimal through GetDecimal/SetDecimal, so this property reads and
            // writes a single value.
            get {return GetDecimal(VrDictionary.Tags.ControlPoint3DPosition);}
            set {SetDecimal(VrDictionary.Tags.ControlPoint3DPosition,value);}
        }
    }
}
