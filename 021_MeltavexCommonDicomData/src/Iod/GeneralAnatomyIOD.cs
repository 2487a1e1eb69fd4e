/*
 * Wraps the anatomy-related sequences of an element list in three IODLegacy views. Every sequence
 * getter follows the same order: check whether the tag exists, add an empty SQ element if it does
 * not, then build a wrapper around the stored element. Reading a getter can therefore change the
 * list. The first class pairs its two getters with Has... checks and returns generic SequenceIOD
 * wrappers. The mandatory macro returns dedicated sequence types, and the optional macro returns
 * CodeSequenceMacroIOD for the region, the structure and both modifier sequences.
 */
using Meltavex.Common.DicomData.Iod;

namespace Meltavex.Common.DicomData.Iod
{

    public sealed class GeneralAnatomyIOD : IODLegacy
    {
        public GeneralAnatomyIOD() : base() { }
        public GeneralAnatomyIOD(ElementList e) : base(e) { }
        #region Patient Attributes
        /// <summary>
        /// This is only a presence test and never adds the tag, so call it before the getter when
        /// an absent sequence must stay absent.
        /// </summary>
        public bool HasAnatomicRegionSequence
        {
            get { return this.BaseElementList.Exists(VrDictionary.Tags.AnatomicRegionSequence); }
        }
        public SequenceIOD<AnatomicRegionIOD> AnatomicRegionSequence
        {
            // NOTE : Lazy Creation does occur here.
            get
            {
                // Exists, Add and Get all act on BaseElementList, so once this getter has run,
                // HasAnatomicRegionSequence reports true even if no item is ever put in the
                // sequence.
                if (!this.BaseElementList.Exists(VrDictionary.Tags.AnatomicRegionSequence))
                {
                    this.BaseElementList.Add(new Element(VrDictionary.Tags.AnatomicRegionSequence, VR.SQ));
                }
                // The second argument goes straight to SequenceIOD; it is 1u here and 0u for the
                // primary structure sequence, and apart from the item type that is the only
                // difference between the two getters.
                return new SequenceIOD<AnatomicRegionIOD>(this.BaseElementList.Get(VrDictionary.Tags.AnatomicRegionSequence), 1u);
            }
        }
        public bool HasPrimaryAnatomicStructureSequence
        {
            get { return this.Exists(VrDictionary.Tags.PrimaryAnatomicStructureSequence); }
        }
        public SequenceIOD<CodeMacroIod> PrimaryAnatomicStructureSequence
        {
            // NOTE : Lazy Creation does occur here.
            get
            {
                // This uses the inherited Exists, the same check
                // HasPrimaryAnatomicStructureSequence makes, while the new SQ element is added to
                // and fetched from BaseElementList.
                if (!Exists(VrDictionary.Tags.PrimaryAnatomicStructureSequence))
                {
                    this.BaseElementList.Add(new Element(VrDictionary.Tags.PrimaryAnatomicStructureSequence, VR.SQ));
                }
                return new SequenceIOD<CodeMacroIod>(this.BaseElementList.Get(VrDictionary.Tags.PrimaryAnatomicStructureSequence), 0u);
            }
        }
        #endregion
    }



    /// <summary>
    /// This class uses the same lazy-add pattern through elist but has no Has... checks, so the
    /// only way to reach either sequence is a getter that creates it when it is absent.
    /// </summary>
    public sealed class GeneralAnatomyMandatoryMacroIOD : IODLegacy
    {
        public GeneralAnatomyMandatoryMacroIOD() : base() { }
        public GeneralAnatomyMandatoryMacroIOD(ElementList elist) : base(elist) { }
        #region Patient Attributes
        public AnatomicRegionSequenceIOD AnatomicRegionSequence
        {
            // NOTE : Lazy Creation does occur here.
            get
            {
                if (!elist.Exists(VrDictionary.Tags.AnatomicRegionSequence))
                {
                    this.elist.Add(new Element(VrDictionary.Tags.AnatomicRegionSequence, VR.SQ));
                }
                return new AnatomicRegionSequenceIOD(elist.Get(VrDictionary.Tags.AnatomicRegionSequence));
            }
        }
        public PrimaryAnatomicStructureSequenceIOD PrimaryAnatomicStructureSequence
        {
            // NOTE : Lazy Creation does occur here.
            get
            {
                if (!elist.Exists(VrDictionary.Tags.PrimaryAnatomicStructureSequence))
                {
                    elist.Add(new Element(VrDictionary.Tags.PrimaryAnatomicStructureSequence, VR.SQ));
                }
                return new PrimaryAnatomicStructureSequenceIOD(elist.Get(VrDictionary.Tags.PrimaryAnatomicStructureSequence));
            }
        }
        #endregion

    }



    /// <summary>
    /// All four getters return a CodeSequenceMacroIOD whichever tag they wrap, so callers tell the
    /// sequences apart only by the property they used. Each getter creates its SQ element on first
    /// read, like the other classes.
    /// </summary>
    public sealed class GeneralAnatomyOptionalMacroIOD : IODLegacy
    {
        public GeneralAnatomyOptionalMacroIOD() : base() { }
        public GeneralAnatomyOptionalMacroIOD(ElementList elist) : base(elist) { }
        #region Patient Attributes
        public CodeSequenceMacroIOD AnatomicRegionSequence
        {
            // NOTE : Lazy Creation does occur here.
            get
            {
                if (!elist.Exists(VrDictionary.Tags.AnatomicRegionSequence))
                {
                    this.elist.Add(new Element(VrDictionary.Tags.AnatomicRegionSequence, VR.SQ));
                }
                return new CodeSequenceMacroIOD(elist.Get(VrDictionary.Tags.AnatomicRegionSequence));
            }
        }

        public CodeSequenceMacroIOD AnatomicRegionModifierSequence
        {
            // NOTE : Lazy Creation does occur here.
            get
            {
                if (!elist.Exists(VrDictionary.Tags.AnatomicRegionModifierSequence))
                {
                    this.elist.Add(new Element(VrDictionary.Tags.AnatomicRegionModifierSequence, VR.SQ));
                }
                return new CodeSequenceMacroIOD(elist.Get(VrDictionary.Tags.AnatomicRegionModifierSequence));
            }
        }

        public CodeSequenceMacroIOD PrimaryAnatomicStructureSequence
        {
            // NOTE : Lazy Creation does occur here.
            get
            {
                if (!elist.Exists(VrDictionary.Tags.PrimaryAnatomicStructureSequence))
                {
                    elist.Add(new Element(VrDictionary.Tags.PrimaryAnatomicStructureSequence, VR.SQ));
                }
                return new CodeSequenceMacroIOD(elist.Get(VrDictionary.Tags.PrimaryAnatomicStructureSequence));
            }
        }

        public CodeSequenceMacroIOD PrimaryAnatomicStructureModifierSequence
        {
            // NOTE : Lazy Creation does occur here.
            get
            {
                if (!elist.Exists(VrDictionary.Tags.PrimaryAnatomicStructureModifierSequence))
                {
                    elist.Add(new Element(VrDictionary.Tags.PrimaryAnatomicStructureModifierSequence, VR.SQ));
                }
                return new CodeSequenceMacroIOD(elist.Get(VrDictionary.Tags.PrimaryAnatomicStructureModifierSequence));
            }
        }
        #endregion

    }
}
