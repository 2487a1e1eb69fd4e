using System;

namespace Meltavex.Common.DicomData.Iod
{
	/// <summary>
	/// Wrapper class around the Waveform Reference Macro.
	/// </summary>
	public sealed class WaveformReferenceMacroIOD : IODLegacy
	{
		/// <summary>
		/// Creates the Waveform Reference Macro.
		/// </summary>
		public WaveformReferenceMacroIOD()
		{
		}

		/// <summary>
		/// Creates the Waveform Reference Macro with the given ElementList instance.
		/// </summary>
		/// <param name="elist"> The specified ElementList instance.</param>
		public WaveformReferenceMacroIOD(ElementList elist) : base(elist)
		{
		}

		/// <summary>
		/// Accesses the Composite Object Reference Macro.
		/// </summary>
		public CompositeObjectReferenceMacroIOD CompositeObjectReferenceMacro
		{
			get
			{
				// The macro shares this element list rather than a nested item, so its attributes
				// sit at the same level as this macro's.
				return new CompositeObjectReferenceMacroIOD(this.elist);
			}
		}
	}
}
