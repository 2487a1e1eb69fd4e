/*
 * Read-side counterpart of IPixelDestination: reads single pixels or fills a destination in one
 * call.
 */
namespace Meltavex.PACS.Graphics {
	public interface IPixelSource {
		PixelRegion PixelRegion { get; }

		void Fill(IPixelDestination destination);
		void GetPixelValue(int x, int y, int z, out PixelValue pv);
		void GetPixelValue(int x, int y, out PixelValue pv);
	}
}
