/*
 * Exposes a billing and material management codes module as properties over the flat element list
 * held by IODLegacy. String setters write one tag with a fixed VR and reject null. Each
 * code-sequence getter checks elist for its tag and adds an empty SQ element when it is missing.
 * It then wraps the element from elist.Get in a CodeSequenceMacroIOD, so a read can grow the list.
 * FilmConsumptionSequence and QuantitySequence delegate that lookup to the base's
 * GetReferencedInstanceIOD helper instead.
 */
using System;
using Meltavex.Common.DicomData;
using Meltavex.Common.DicomData.Iod;

namespace Meltavex.Common.DicomData.Iod
{
        public sealed class BillingandMaterialManagementCodesModuleIOD: IODLegacy
    {
        /// <summary>
        /// Uses the base's default list; the ElementList overload wraps a list supplied by the
        /// caller, so every write lands in that shared list.
        /// </summary>
        public BillingandMaterialManagementCodesModuleIOD():base(){}
        public BillingandMaterialManagementCodesModuleIOD (ElementList el):base(el){}
                public CodeSequenceMacroIOD BillingProcedureStepSequence
        {
            // Unlike the SQIOD classes, which look up nested items with GetSequenceElement, this
            // module takes the element straight from elist.Get once its presence is ensured.
            get{if(!this.elist.Exists(VrDictionary.Tags.BillingProcedureStepSequence)){this.elist.Add(new Element (VrDictionary.Tags.BillingProcedureStepSequence,  VR.SQ));} return  new CodeSequenceMacroIOD  (this.elist.Get(VrDictionary.Tags.BillingProcedureStepSequence));}
        }
                public ReferencedInstanceIOD FilmConsumptionSequence
        {
            // The lookup, and whatever happens when the tag is missing, is left to
            // GetReferencedInstanceIOD rather than done inline as in the code-sequence getters.
            get{ return GetReferencedInstanceIOD(VrDictionary.Tags.FilmConsumptionSequence);}
        }
                public string NumberofFilms
        {
            // Held as IS text, for example "2"; nothing here parses it or ties it to
            // FilmConsumptionSequence.
            get {return GetString(VrDictionary.Tags.NumberOfFilms);}
            set {if (value==null){throw new ArgumentNullException("value");}
                SetString(VrDictionary.Tags.NumberOfFilms,VR.IS,value);}
        }
                public string MediumType
        {
            get {return GetString(VrDictionary.Tags.MediumType);}
            set {if (value==null){throw new ArgumentNullException("value");}
                SetString(VrDictionary.Tags.MediumType,VR.CS,value);}
        }
                public string FilmSizeID
        {
            get {return GetString(VrDictionary.Tags.FilmSizeId);}
            set {if (value==null){throw new ArgumentNullException("value");}
                SetString(VrDictionary.Tags.FilmSizeId,VR.CS,value);}
        }
                public CodeSequenceMacroIOD BillingSuppliesandDevicesSequence
        {
            get{if(!this.elist.Exists(VrDictionary.Tags.BillingSuppliesAndDevicesSequence)){this.elist.Add(new Element (VrDictionary.Tags.BillingSuppliesAndDevicesSequence,  VR.SQ));} return  new CodeSequenceMacroIOD  (this.elist.Get(VrDictionary.Tags.BillingSuppliesAndDevicesSequence));}
        }
                public CodeSequenceMacroIOD BillingItemSequence
        {
            get{if(!this.elist.Exists(VrDictionary.Tags.BillingItemSequence)){this.elist.Add(new Element (VrDictionary.Tags.BillingItemSequence,  VR.SQ));} return  new CodeSequenceMacroIOD  (this.elist.Get(VrDictionary.Tags.BillingItemSequence));}
        }
                public ReferencedInstanceIOD QuantitySequence
        {
            get{ return GetReferencedInstanceIOD(VrDictionary.Tags.QuantitySequence);}
        }
                public string Quantity
        {
            // Quantity is DS text written to its own tag; it is not read from or written into
            // QuantitySequence.
            get {return GetString(VrDictionary.Tags.Quantity);}
            set {if (value==null){throw new ArgumentNullException("value");}
                SetString(VrDictionary.Tags.Quantity,VR.DS,value);}
        }
                public CodeSequenceMacroIOD MeasuringUnitsSequence
        {
            get{if(!this.elist.Exists(VrDictionary.Tags.MeasuringUnitsSequence)){this.elist.Add(new Element (VrDictionary.Tags.MeasuringUnitsSequence,  VR.SQ));} return  new CodeSequenceMacroIOD  (this.elist.Get(VrDictionary.Tags.MeasuringUnitsSequence));}
        }
    }
}
