/*
 * Wraps one delivered brachytherapy control point item over the SQIOD element. It records a
 * control point index, the delivery date and time, and a relative position. It also gives access
 * to a nested override sequence created on first read. Date and time live in two tags, and
 * TreatmentControlPointDateTime reads or writes both at once.
 */
using System;
using Meltavex.Common.DicomData.Iod;
using Meltavex.Common.DicomData;

namespace Meltavex.Common.DicomData.Iod
{
        public sealed class BrachyControlPointDeliveredSequenceIOD : SQIOD
    {
        public BrachyControlPointDeliveredSequenceIOD ():base (VrDictionary.Tags.BrachyControlPointDeliveredSequence){}

        /// <summary>
        /// The element must be non-null and tagged as the delivered control point sequence;
        /// otherwise ArgumentNullException or ApplicationException is thrown.
        /// </summary>
        public BrachyControlPointDeliveredSequenceIOD (Element e):base(e)
        {
            if (e==null){throw new ArgumentNullException("e");}
            if (e.Tag != VrDictionary.Tags.BrachyControlPointDeliveredSequence){throw new ApplicationException("Invalid element for Brachy_Control_Point_Delivered_Sequence");}
        }
                public string ReferencedControlPointIndex
        {
            get {return GetString(VrDictionary.Tags.ReferencedControlPointIndex);}
            set {if (value==null){throw new ArgumentNullException("value");}
                SetString(VrDictionary.Tags.ReferencedControlPointIndex,VR.IS,value);}
        }
                public System.DateTime TreatmentControlPointDate
        {
            get {return GetDate(VrDictionary.Tags.TreatmentControlPointDate);}
            // Writes only the date tag, so setting this alone leaves any stored time unchanged.
            set {SetDate(VrDictionary.Tags.TreatmentControlPointDate,value);}
        }
                public System.DateTime TreatmentControlPointTime
        {
            get {return GetTime(VrDictionary.Tags.TreatmentControlPointTime);}
            // Writes only the time tag, so setting this alone leaves any stored date unchanged.
            set {SetTime(VrDictionary.Tags.TreatmentControlPointTime,value);}
        }
                public System.DateTime TreatmentControlPointDateTime
        {
            // Builds one DateTime from the separate date and time tags; how a missing part is
            // treated is up to GetCombinedDateTime.
            get {return GetCombinedDateTime(VrDictionary.Tags.TreatmentControlPointDate,VrDictionary.Tags.TreatmentControlPointTime);}
            // Passes the same value to SetDate and SetTime, so both tags update together from one
            // DateTime.
            set {SetDate(VrDictionary.Tags.TreatmentControlPointDate,value); SetTime(VrDictionary.Tags.TreatmentControlPointTime,value); }
        }
                public decimal ControlPointRelativePosition
        {
            get {return GetDecimal(VrDictionary.Tags.ControlPointRelativePosition);}
            set {SetDecimal(VrDictionary.Tags.ControlPointRelativePosition,value);}
        }
                public OverrideSequenceIOD OverrideSequence
        {
            // Reading adds an empty SQ override sequence if none exists, so even a read-only check
            // creates the attribute.
            get{ if(!this.e.Exists(VrDictionary.Tags.OverrideSequence)){this.e.Add(new Element(VrDictionary.Tags.OverrideSequence,  VR.SQ));} return  new OverrideSequenceIOD (this.e.GetSequenceElement(VrDictionary.Tags.OverrideSequence));}
        }
    }
}
