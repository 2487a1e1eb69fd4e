/*
 * Fills enclosed holes: a copy is inverted, the part SegmentBorder returns is removed from it, and
 * the rest is ORed into the bits.
 */
using Meltavex.PACS.Graphics;

namespace Meltavex.PACS.Graphics.Drawing.Modules.Highlighting {
	public class FillHoles : HighlightSingleBitStream {
		public override string Name { get { return "Fill Holes"; } }

		protected override void DoOperationOnBitStream(BitStream bits, IProgressTracker tracker) {
			var invert = bits.Copy();
			invert.InvertAll();
			var border = invert.SegmentBorder(tracker);
			invert.AndNotBits(border);
			bits.OrBits(invert);
		}
	}
}
