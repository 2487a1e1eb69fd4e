/*
 * Wraps one item of a beam sequence as typed properties over a DICOM element held by the SQIOD
 * base. Scalar properties read or write one tag through the base's GetString/SetString, GetInteger
 * and GetDecimal helpers, and each string setter names the value representation to write with.
 * Nested-sequence and multi-valued decimal properties have only a getter. That getter creates its
 * element on first read and then wraps it in another IOD class or a DecimalList. Walking down from
 * a beam into its control points, wedges or blocks therefore builds the element tree as it goes.
 */
using System;
using Meltavex.Common.DicomData.Iod;
using Meltavex.Common.DicomData;

namespace Meltavex.Common.DicomData.Iod
{
        /// <summary>
        /// Sealed and without fields of its own: all storage is the element managed by SQIOD, so
        /// two wrappers over the same element see each other's writes.
        /// </summary>
        public sealed class BeamSequenceIOD : SQIOD
    {
        /// <summary>
        /// Starts an item keyed to the beam sequence tag with no attributes set. Each property adds
        /// its own tag when first written, or for the sequence-typed ones when first read.
        /// </summary>
        public BeamSequenceIOD ():base (VrDictionary.Tags.BeamSequence){}

        /// <summary>
        /// Wraps an existing element, such as one obtained from a parent's GetSequenceElement. C#
        /// runs base(e) before this body, so both checks below happen after the base constructor
        /// has already been handed e.
        /// </summary>
        public BeamSequenceIOD (Element e):base(e)
        {
            if (e==null){throw new ArgumentNullException("e");}
            // Rejects an element with any other tag, so this wrapper cannot be laid over the wrong
            // attribute. ApplicationException is thrown here, so a caller catching only
            // ArgumentException will not see this case.
            if (e.Tag != VrDictionary.Tags.BeamSequence){throw new ApplicationException("Invalid Element for Beam_Sequence");}
        }
                /// <summary>
                /// Typed as int, unlike the IS attributes further down that are kept as strings;
                /// any conversion is left to GetInteger/SetInteger.
                /// </summary>
                public int BeamNumber
        {
            get {return GetInteger(VrDictionary.Tags.BeamNumber);}
            set {SetInteger(VrDictionary.Tags.BeamNumber,value);}
        }
                public string BeamName
        {
            get {return GetString(VrDictionary.Tags.BeamName);}
            // Every string setter in this class throws ArgumentNullException on null before
            // touching the element, so a null never reaches SetString.
            set {if (value==null){throw new ArgumentNullException("value");}
                // Each setter hard-codes its own VR (LO here, ST, CS, SH, IS or DS elsewhere),
                // which is passed to SetString along with the value on every write.
                SetString(VrDictionary.Tags.BeamName,VR.LO,value);}
        }
                public string BeamDescription
        {
            get {return GetString(VrDictionary.Tags.BeamDescription);}
            set {if (value==null){throw new ArgumentNullException("value");}
                SetString(VrDictionary.Tags.BeamDescription,VR.ST,value);}
        }
                public string BeamType
        {
            get {return GetString(VrDictionary.Tags.BeamType);}
            set {if (value==null){throw new ArgumentNullException("value");}
                SetString(VrDictionary.Tags.BeamType,VR.CS,value);}
        }
                public string RadiationType
        {
            get {return GetString(VrDictionary.Tags.RadiationType);}
            set {if (value==null){throw new ArgumentNullException("value");}
                SetString(VrDictionary.Tags.RadiationType,VR.CS,value);}
        }
                public string HighDoseTechniqueType
        {
            get {return GetString(VrDictionary.Tags.HighDoseTechniqueType);}
            set {if (value==null){throw new ArgumentNullException("value");}
                SetString(VrDictionary.Tags.HighDoseTechniqueType,VR.CS,value);}
        }
                public string TreatmentMachineName
        {
            get {return GetString(VrDictionary.Tags.TreatmentMachineName);}
            set {if (value==null){throw new ArgumentNullException("value");}
                SetString(VrDictionary.Tags.TreatmentMachineName,VR.SH,value);}
        }
                public string Manufacturer
        {
            get {return GetString(VrDictionary.Tags.Manufacturer);}
            set {if (value==null){throw new ArgumentNullException("value");}
                SetString(VrDictionary.Tags.Manufacturer,VR.LO,value);}
        }
                public string InstitutionName
        {
            get {return GetString(VrDictionary.Tags.InstitutionName);}
            set {if (value==null){throw new ArgumentNullException("value");}
                SetString(VrDictionary.Tags.InstitutionName,VR.LO,value);}
        }
                public string InstitutionAddress
        {
            get {return GetString(VrDictionary.Tags.InstitutionAddress);}
            set {if (value==null){throw new ArgumentNullException("value");}
                SetString(VrDictionary.Tags.InstitutionAddress,VR.ST,value);}
        }
                public string InstitutionalDepartmentName
        {
            get {return GetString(VrDictionary.Tags.InstitutionalDepartmentName);}
            set {if (value==null){throw new ArgumentNullException("value");}
                SetString(VrDictionary.Tags.InstitutionalDepartmentName,VR.LO,value);}
        }
                public string ManufacturersModelName
        {
            get {return GetString(VrDictionary.Tags.ManufacturersModelName);}
            set {if (value==null){throw new ArgumentNullException("value");}
                SetString(VrDictionary.Tags.ManufacturersModelName,VR.LO,value);}
        }
                public string DeviceSerialNumber
        {
            get {return GetString(VrDictionary.Tags.DeviceSerialNumber);}
            set {if (value==null){throw new ArgumentNullException("value");}
                SetString(VrDictionary.Tags.DeviceSerialNumber,VR.LO,value);}
        }
                public string PrimaryDosimeterUnit
        {
            get {return GetString(VrDictionary.Tags.PrimaryDosimeterUnit);}
            set {if (value==null){throw new ArgumentNullException("value");}
                SetString(VrDictionary.Tags.PrimaryDosimeterUnit,VR.CS,value);}
        }
                public string ReferencedToleranceTableNumber
        {
            get {return GetString(VrDictionary.Tags.ReferencedToleranceTableNumber);}
            set {if (value==null){throw new ArgumentNullException("value");}
                // IS attributes such as this one are exposed as plain strings, so the caller
                // supplies the integer text, for example "3", and nothing here parses or checks
                // it.
                SetString(VrDictionary.Tags.ReferencedToleranceTableNumber,VR.IS,value);}
        }
                public DecimalList SourceAxisDistance
        {
            // Reading has a side effect: if the tag is absent, an empty DS element is added to the
            // item before the DecimalList is built. A plain read can therefore leave a new
            // attribute in the dataset. There is no setter, so values change only through the
            // returned list.
            get{ if(!this.e.Exists(VrDictionary.Tags.SourceAxisDistance)){this.e.Add(new Element(VrDictionary.Tags.SourceAxisDistance,  VR.DS));} return  new DecimalList (this.e.GetSequenceElement(VrDictionary.Tags.SourceAxisDistance));}
        }
                public BeamLimitingDeviceSequenceIOD BeamLimitingDeviceSequence
        {
            // Uses the same create-on-read pattern with an SQ element. The first read adds an
            // empty sequence, and later reads find it via Exists and skip the Add. Every read
            // constructs a new BeamLimitingDeviceSequenceIOD over the element returned by
            // GetSequenceElement.
            get{ if(!this.e.Exists(VrDictionary.Tags.BeamLimitingDeviceSequence)){this.e.Add(new Element(VrDictionary.Tags.BeamLimitingDeviceSequence,  VR.SQ));} return  new BeamLimitingDeviceSequenceIOD (this.e.GetSequenceElement(VrDictionary.Tags.BeamLimitingDeviceSequence));}
        }
                public string ReferencedPatientSetupNumber
        {
            get {return GetString(VrDictionary.Tags.ReferencedPatientSetupNumber);}
            set {if (value==null){throw new ArgumentNullException("value");}
                SetString(VrDictionary.Tags.ReferencedPatientSetupNumber,VR.IS,value);}
        }
                public ReferencedReferenceImageSequenceIOD ReferencedReferenceImageSequence
        {
            get{ if(!this.e.Exists(VrDictionary.Tags.ReferencedReferenceImageSequence)){this.e.Add(new Element(VrDictionary.Tags.ReferencedReferenceImageSequence,  VR.SQ));} return  new ReferencedReferenceImageSequenceIOD (this.e.GetSequenceElement(VrDictionary.Tags.ReferencedReferenceImageSequence));}
        }
                /// <summary>
                /// Decimal-typed through GetDecimal/SetDecimal, unlike
                /// FinalCumulativeMetersetWeight below, which is handled as a string written with
                /// VR.DS.
                /// </summary>
                public decimal StartCumulativeMetersetWeight
        {
            get {return GetDecimal(VrDictionary.Tags.StartCumulativeMetersetWeight);}
            set {SetDecimal(VrDictionary.Tags.StartCumulativeMetersetWeight,value);}
        }
                public DecimalList MetersetExposure
        {
            // Multi-valued DS list, created on read in the same way as SourceAxisDistance.
            get{ if(!this.e.Exists(VrDictionary.Tags.MetersetExposure)){this.e.Add(new Element(VrDictionary.Tags.MetersetExposure,  VR.DS));} return  new DecimalList (this.e.GetSequenceElement(VrDictionary.Tags.MetersetExposure));}
        }
                public decimal EndCumulativeMetersetWeight
        {
            get {return GetDecimal(VrDictionary.Tags.EndCumulativeMetersetWeight);}
            set {SetDecimal(VrDictionary.Tags.EndCumulativeMetersetWeight,value);}
        }
                public PlannedVerificationImageSequenceIOD PlannedVerificationImageSequence
        {
            get{ if(!this.e.Exists(VrDictionary.Tags.PlannedVerificationImageSequence)){this.e.Add(new Element(VrDictionary.Tags.PlannedVerificationImageSequence,  VR.SQ));} return  new PlannedVerificationImageSequenceIOD (this.e.GetSequenceElement(VrDictionary.Tags.PlannedVerificationImageSequence));}
        }
                public string TreatmentDeliveryType
        {
            get {return GetString(VrDictionary.Tags.TreatmentDeliveryType);}
            set {if (value==null){throw new ArgumentNullException("value");}
                SetString(VrDictionary.Tags.TreatmentDeliveryType,VR.CS,value);}
        }
                public ReferencedInstanceIOD ReferencedInstanceSequence
        {
            // The property is named for the sequence, but the wrapper type is
            // ReferencedInstanceIOD; it receives the element stored under
            // ReferencedInstanceSequence.
            get{ if(!this.e.Exists(VrDictionary.Tags.ReferencedInstanceSequence)){this.e.Add(new Element(VrDictionary.Tags.ReferencedInstanceSequence,  VR.SQ));} return  new ReferencedInstanceIOD (this.e.GetSequenceElement(VrDictionary.Tags.ReferencedInstanceSequence));}
        }
                /// <summary>
                /// NumberOfWedges is only a string tag, and nothing here keeps it in step with the
                /// number of items in WedgeSequence; the same holds for the other NumberOf
                /// properties and their sequences.
                /// </summary>
                public string NumberOfWedges
        {
            get {return GetString(VrDictionary.Tags.NumberOfWedges);}
            set {if (value==null){throw new ArgumentNullException("value");}
                SetString(VrDictionary.Tags.NumberOfWedges,VR.IS,value);}
        }
                public WedgeSequenceIOD WedgeSequence
        {
            get{ if(!this.e.Exists(VrDictionary.Tags.WedgeSequence)){this.e.Add(new Element(VrDictionary.Tags.WedgeSequence,  VR.SQ));} return  new WedgeSequenceIOD (this.e.GetSequenceElement(VrDictionary.Tags.WedgeSequence));}
        }
                public string NumberOfCompensators
        {
            get {return GetString(VrDictionary.Tags.NumberOfCompensators);}
            set {if (value==null){throw new ArgumentNullException("value");}
                SetString(VrDictionary.Tags.NumberOfCompensators,VR.IS,value);}
        }
                public DecimalList TotalCompensatorTrayFactor
        {
            // Another DecimalList created on first read; like the other list properties it has no
            // setter.
            get{ if(!this.e.Exists(VrDictionary.Tags.TotalCompensatorTrayFactor)){this.e.Add(new Element(VrDictionary.Tags.TotalCompensatorTrayFactor,  VR.DS));} return  new DecimalList (this.e.GetSequenceElement(VrDictionary.Tags.TotalCompensatorTrayFactor));}
        }
                public CompensatorSequenceIOD CompensatorSequence
        {
            get{ if(!this.e.Exists(VrDictionary.Tags.CompensatorSequence)){this.e.Add(new Element(VrDictionary.Tags.CompensatorSequence,  VR.SQ));} return  new CompensatorSequenceIOD (this.e.GetSequenceElement(VrDictionary.Tags.CompensatorSequence));}
        }
                public string NumberOfBoli
        {
            get {return GetString(VrDictionary.Tags.NumberOfBoli);}
            set {if (value==null){throw new ArgumentNullException("value");}
                SetString(VrDictionary.Tags.NumberOfBoli,VR.CS,value);}
        }
                public ReferencedBolusSequenceIOD ReferencedBolusSequence
        {
            get{ if(!this.e.Exists(VrDictionary.Tags.ReferencedBolusSequence)){this.e.Add(new Element(VrDictionary.Tags.ReferencedBolusSequence,  VR.SQ));} return  new ReferencedBolusSequenceIOD (this.e.GetSequenceElement(VrDictionary.Tags.ReferencedBolusSequence));}
        }
                public string NumberOfBlocks
        {
            get {return GetString(VrDictionary.Tags.NumberOfBlocks);}
            set {if (value==null){throw new ArgumentNullException("value");}
                SetString(VrDictionary.Tags.NumberOfBlocks,VR.IS,value);}
        }
                public decimal TotalBlockTrayFactor
        {
            get {return GetDecimal(VrDictionary.Tags.TotalBlockTrayFactor);}
            set {SetDecimal(VrDictionary.Tags.TotalBlockTrayFactor,value);}
        }
                public BlockSequenceIOD BlockSequence
        {
            // Reading BlockSequence on a beam that has no blocks adds an empty SQ element. Code
            // that only wants to test for blocks should be aware that it changes the item.
            get{ if(!this.e.Exists(VrDictionary.Tags.BlockSequence)){this.e.Add(new Element(VrDictionary.Tags.BlockSequence,  VR.SQ));} return  new BlockSequenceIOD (this.e.GetSequenceElement(VrDictionary.Tags.BlockSequence));}
        }
                public ApplicatorSequenceIOD ApplicatorSequence
        {
            get{ if(!this.e.Exists(VrDictionary.Tags.ApplicatorSequence)){this.e.Add(new Element(VrDictionary.Tags.ApplicatorSequence,  VR.SQ));} return  new ApplicatorSequenceIOD (this.e.GetSequenceElement(VrDictionary.Tags.ApplicatorSequence));}
        }
                public string FinalCumulativeMetersetWeight
        {
            // Stored as DS text, so the caller formats the number itself, for example "1.0",
            // before assigning.
            get {return GetString(VrDictionary.Tags.FinalCumulativeMetersetWeight);}
            set {if (value==null){throw new ArgumentNullException("value");}
                SetString(VrDictionary.Tags.FinalCumulativeMetersetWeight,VR.DS,value);}
        }
                public string NumberOfControlPoints
        {
            get {return GetString(VrDictionary.Tags.NumberOfControlPoints);}
            set {if (value==null){throw new ArgumentNullException("value");}
                // Setting this count does not create, remove or reorder any items in
                // ControlPointSequence.
                SetString(VrDictionary.Tags.NumberOfControlPoints,VR.IS,value);}
        }
                public ControlPointSequenceIOD ControlPointSequence
        {
            // The element fetched here is the whole control point sequence for this beam, created
            // empty if it was missing.
            get{ if(!this.e.Exists(VrDictionary.Tags.ControlPointSequence)){this.e.Add(new Element(VrDictionary.Tags.ControlPointSequence,  VR.SQ));} return  new ControlPointSequenceIOD (this.e.GetSequenceElement(VrDictionary.Tags.ControlPointSequence));}
        }
    }
}
