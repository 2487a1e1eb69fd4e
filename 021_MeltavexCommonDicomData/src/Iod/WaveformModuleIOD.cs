/*
 * Exposes the waveform sequence as a WaveformSequenceIOD for each item, or as no items when the
 * element is absent.
 */
using System.Collections.Generic;

namespace Meltavex.Common.DicomData.Iod
{
	public sealed class WaveformModuleIOD : IODLegacy
	{
		public WaveformModuleIOD()
			: base()
		{

		}

		public WaveformModuleIOD(ElementList el)
			: base(el)
		{

		}

		public bool HasWaveformSequence
		{
			get
			{
				return BaseElementList.Exists(VrDictionary.Tags.WaveformSequence);
			}
		}

		public IEnumerable<WaveformSequenceIOD> WaveformSequence
		{
			get
			{
				// The getter is an iterator, so this test runs when enumeration starts, not when
				// the property is read.
				if (HasWaveformSequence)
				{
					Element seq = elist.Get(VrDictionary.Tags.WaveformSequence);
					for (int i = 0; i < seq.SequenceItemCount; ++i)
						yield return new WaveformSequenceIOD(seq.GetSequenceItem(i));
				}
			}
		}
	}
}
