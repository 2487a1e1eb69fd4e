using System;

namespace Meltavex.PACS.Graphics {
	/// <summary>
	/// A texture held by a graphics back end: its pixels are written or read through a lock.
	/// </summary>
	public interface ITexture : IDisposable {
		PixelRegion PixelRegion { get; }

		/// <summary>
		/// Maps the region's coordinates to texture coordinates.
		/// </summary>
		Matrix TextureTransform { get; }

		IPixelDestination LockForWriting();

		IPixelSource LockForReading(int level = 0);

		/// <summary>
		/// Ends every lock, sending written pixels to the device.
		/// </summary>
		void UnlockAll();
	}
}
