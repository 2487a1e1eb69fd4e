/*
 * Describes an image stack with validity, pixel details, pixel distribution under progress
 * tracking, and a method releasing the distributer.
 */
namespace Meltavex.PACS.Graphics.Drawing
{
	public interface IImageStack
	{
		bool IsValid { get; }
		PixelInfo PixelInfo { get; }
		PixelOrientation PixelOrientation { get; }
		PixelRegion PixelRegion { get; }
		PixelDistributer PixelDistributer { get; }
		void DistributePixels( IProgressTracker progressTracker );
		void ReleaseDistributer();
	}
}
