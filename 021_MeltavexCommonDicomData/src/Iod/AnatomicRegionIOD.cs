/*
 * Wraps an element list as an anatomic region entry, with its code fields read through
 * CodeMacroIod and its modifier codes exposed as a sequence wrapper.
 */
using System;
using Meltavex.Common.DicomData;

namespace Meltavex.Common.DicomData.Iod
{
    public sealed class AnatomicRegionIOD : IODLegacy
    {
        public AnatomicRegionIOD() { }

        public AnatomicRegionIOD(ElementList e) : base(e)
        {
            // The null check runs only after base(e) has already been called, so the base
            // constructor receives the null list before this throws.
            if (e == null) { throw new ArgumentNullException("e"); }
        }

        public CodeMacroIod CodeMacro { get { return new CodeMacroIod(elist); } }

        public bool HasAnatomicRegionModifierSequence { get { return Exists(VrDictionary.Tags.AnatomicRegionModifierSequence); } }
        /// <summary>
        /// Reading this property adds an empty SQ element when the tag is missing, so
        /// HasAnatomicRegionModifierSequence is the only way to test for the tag without changing
        /// the list.
        /// </summary>
        public SequenceIOD<CodeMacroIod> AnatomicRegionModifierSequence
        {
            get
            {
                if (!Exists(VrDictionary.Tags.AnatomicRegionModifierSequence))
                    BaseElementList.Add(new Element(VrDictionary.Tags.AnatomicRegionModifierSequence, VR.SQ));
                return new SequenceIOD<CodeMacroIod>(BaseElementList.Get(VrDictionary.Tags.AnatomicRegionModifierSequence), 0);
            }
        }
    }
}
