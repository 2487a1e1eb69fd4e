/*
 * Wraps a primary anatomic structure item. Its code fields are exposed through a CodeMacroIod over
 * the same element list, and its modifier sequence is created as an SQ element on first read.
 */
using System;

namespace Meltavex.Common.DicomData.Iod
{
	public sealed class PrimaryAnatomicStructureIOD : IODLegacy
	{
		public PrimaryAnatomicStructureIOD()
			: base()
		{
		}

		public PrimaryAnatomicStructureIOD(ElementList e)
			: base(e)
		{
			if (e == null)
			{
				throw new ArgumentNullException("e");
			}
		}

		public CodeMacroIod CodeMacro
		{
			get
			{
				return new CodeMacroIod(elist);
			}
		}

		public SequenceIOD<CodeMacroIod> PrimaryAnatomicStructureModifierSequence
		{
			get
			{
				if (!Exists(VrDictionary.Tags.PrimaryAnatomicStructureModifierSequence))
				{
					BaseElementList.Add(new Element(VrDictionary.Tags.PrimaryAnatomicStructureModifierSequence, VR.SQ));
				}

				// A new sequence wrapper is built on every read; none is cached.
				return new SequenceIOD<CodeMacroIod>(BaseElementList.Get(VrDictionary.Tags.PrimaryAnatomicStructureModifierSequence), 0);
			}
		}
	}
}
