/*
 * Declares a 3D bit set addressed by short voxel coordinates and readable as a pixel source. It
 * supports copying, range setting, enumeration, counting, and in-place boolean combination; the
 * combining methods take the concrete BitStream rather than IBitStream.
 */
using System.Collections.Generic;

namespace Meltavex.PACS.Graphics {
	public interface IBitStream : IIndexer<Vector3s,bool>, IPixelSource {
		bool this[short x, short y, short z] { get; set; }

		IBitStream Copy();

		void Fill(IPixelDestination destination, int bitPosition);

		void SetRange(Vector3s start, int length);

		/// <summary>
		/// enumerators
		/// </summary>
		/// <returns></returns>
		IEnumerable<Vector3s> GetBits();

		IEnumerable<BitStream> GetBitStreams();

		int Count();

		void AndBits(BitStream other);

		void OrBits(BitStream other);

		void XOrBits(BitStream other);

		void SetBits(BitStream other);

		bool EqualBits(BitStream other);

		long MemoryUsage { get; }
	}
}
