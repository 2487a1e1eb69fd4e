/*
 * Disposable factory tied to one graphics device, identified by InstanceGuid. It reports
 * capabilities, texture memory and descriptive strings, and raises LostDevice and ResetDevice. It
 * hands out renderers for a window handle or a render target texture, and presents to a window. It
 * creates vertex lists per DrawingType, measures text and renders it to textures, and builds 2D or
 * 3D textures from bitmaps or pixel regions; the plural methods return a sequence of textures for
 * one region.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

namespace Meltavex.PACS.Graphics {
	public interface IGraphicsProvider : IDisposable {
		Guid InstanceGuid { get; }

		long AvailableTextureMemory { get; }
		long AvailableTextureMemoryMB { get; }

		event EventHandler LostDevice;
		event EventHandler ResetDevice;

		GraphicsCaps GraphicsCaps { get; }

		IRenderer GetRenderer(IntPtr Hwnd);
		IRenderer GetRenderer(ITexture2D renderTarget);

		void       Present(IntPtr Hwnd);

		IVertexList3D CreateVertexList3D(DrawingType type);
		IVertexList4D CreateVertexList4D(DrawingType type);
		IVertexList6D CreateVertexList6D(DrawingType type);

		IVertexList3D UnitRectangle { get; }

		RectangleF MeasureText(string text, Font font);
		ITexture2D CreateTextureWithText(string text, Font font);

		ITexture2D CreateTextureWithBitmap(Bitmap bitmap, int levels);
		ITexture2D CreateTextureWithBitmapGrayscale(Bitmap bitmap, int levels);

		ITexture2D CreateSingleTexture2D(PixelRegion block, int levelCount);
		IEnumerable<ITexture2D> CreateTextures2D(PixelRegion block, int levelCount);

		ITexture3D CreateSingleTexture3D(PixelRegion block, int levelCount);
		IEnumerable<ITexture3D> CreateTextures3D(PixelRegion block, int levelCount);

		string Description { get; }
		string WrapperName { get; }
		string WrapperVersion { get; }
		string UnmanagedName { get; }
		string UnmanagedVersion { get; }
	}
}
