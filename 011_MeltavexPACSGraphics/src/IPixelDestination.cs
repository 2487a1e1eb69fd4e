/*
 * Pixel sink over a PixelRegion, written either as raw bytes after Seek or pixel by pixel in 2D or
 * 3D.
 */
namespace Meltavex.PACS.Graphics {
	public interface IPixelDestination {
		PixelRegion PixelRegion { get; }

		void Seek(int x, int y, int z);
		void Seek(int x, int y);

		void Write(byte[] buffer, int offset, int bytes);

		void SetPixelValue(PixelValue v, int x, int y, int z);
		void SetPixelValue(PixelValue v, int x, int y);
	}

}
