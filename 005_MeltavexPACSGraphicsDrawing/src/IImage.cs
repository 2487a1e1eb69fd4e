/*
 * Describes one image: pixel info, orientation, region and distributer, memory control, loading,
 * slope and intercept adjustment, and a pixel stream.
 */
namespace Meltavex.PACS.Graphics.Drawing
{
	public interface IImage
	{
		PixelInfo PixelInfo { get; }
		PixelOrientation PixelOrientation { get; }
		PixelRegion PixelRegion { get; }
		PixelDistributer PixelDistributer { get; }
		void KeepInMemory();
		void ReleaseMemory();
		bool Load();
		long GetMemorySize();
		void AdjustSlopeIntercept( float newSlope, float newIntercept );
		PixelStream GetPixelStream();
	}
}
