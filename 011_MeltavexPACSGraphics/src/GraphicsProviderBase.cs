/*
 * Abstract base for graphics backends. Subclasses supply the device-specific parts: renderers,
 * vertex lists, textures, presentation and version strings. The base class builds textures from
 * GDI+ bitmaps and text on top of those parts. Each texture is created at the bitmap's size,
 * locked for writing, filled from a PixelStream and then unlocked. It also measures strings, lets
 * subclasses raise lost-device and reset-device events, and lazily builds a shared unit-square
 * vertex list that it registers for disposal.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace Meltavex.PACS.Graphics
{
	/// <summary>
	/// Disposal comes from DisposableBase, and objects passed to TrackDisposable are handed to it.
	/// </summary>
	public abstract class GraphicsProviderBase : DisposableBase, IGraphicsProvider
	{
		#region Abstract

        public abstract String Description { get; }
        public abstract long AvailableTextureMemory { get; }
        public abstract long AvailableTextureMemoryMB { get; }

        public abstract GraphicsCaps GraphicsCaps { get; }

        public abstract IRenderer GetRenderer(IntPtr Hwnd);
        public abstract IRenderer GetRenderer(ITexture2D renderTarget);

        public abstract IVertexList3D CreateVertexList3D(DrawingType type);
        public abstract IVertexList4D CreateVertexList4D(DrawingType type);
        public abstract IVertexList6D CreateVertexList6D(DrawingType type);

		/// <summary>Will return one new texture each time it is called.  For Direct3D, mipmap levels are stored in the same texture</summary>
		/// <param name="block">The base width/height of the new texture</param>
		/// <param name="levelCount">The number of mip map levels that this texture has</param>
		public abstract ITexture2D CreateSingleTexture2D(PixelRegion block, int levelCount);

		/// <summary>
		/// Returns a sequence of Texture objects, each containing texture data for a specific
		/// pixel format
		/// </summary>
		public abstract IEnumerable<ITexture2D> CreateTextures2D(PixelRegion block, int levelCount);

		/// <summary>Creates a single 3D texture, view</summary>
		public abstract ITexture3D CreateSingleTexture3D(PixelRegion block, int levelCount);

		public abstract IEnumerable<ITexture3D> CreateTextures3D(PixelRegion block, int levelCount);

		/// <summary>Copies the backbuffer to the front, making the last rendered frame available on-screen.</summary>
		public abstract void Present(IntPtr Hwnd);

		public abstract String WrapperName { get; }
		public abstract String WrapperVersion { get; }
		public abstract String UnmanagedName { get; }
		public abstract String UnmanagedVersion { get; }

		#endregion

		/// <summary>
		/// Draws the text in white onto a transparent ARGB bitmap and turns it into a single-level
		/// grayscale texture. The bitmap's width and height come from Util.Ceiling of the measured
		/// right and bottom edges plus one, so any offset that MeasureText reports from the origin
		/// is kept inside the image.
		/// </summary>
		public ITexture2D CreateTextureWithText(string text, Font font) {
			RectangleF rect = MeasureText(text, font);

			using (Bitmap bitmap = new Bitmap(Util.Ceiling(rect.Right) + 1, Util.Ceiling(rect.Bottom) + 1, PixelFormat.Format32bppArgb))
			{
				using (System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(bitmap))
				{
					System.Drawing.Brush brush = new SolidBrush(System.Drawing.Color.White);
					g.DrawString(text, font, brush, 0, 0);
                    // The return happens inside both using blocks, so the bitmap is read into the
                    // texture before g and bitmap are disposed.
                    return CreateTextureWithBitmapGrayscale(bitmap, 1);
				}
			}
		}

		/// <summary>
		/// The texture size comes from the stream's region, not from the bitmap, and every texture
		/// made here uses PixelType.ARGB.
		/// </summary>
		public ITexture2D CreateTextureWithBitmap(Bitmap bitmap, int levels) {
			PixelStream stream = PixelStream.FromBitmap(bitmap);
			var texture = CreateSingleTexture2D(new PixelRegion(stream.PixelRegion.Width, stream.PixelRegion.Height, PixelType.ARGB),
									  levels);

			// Fill may only run between LockForWriting and UnlockAll; the texture is returned
			// unlocked.
			var surfaceStream = texture.LockForWriting();
			stream.Fill(surfaceStream);
			texture.UnlockAll();
			return texture;
		}

		/// <summary>
		/// Same lock, fill and unlock sequence as CreateTextureWithBitmap, but with a grayscale
		/// stream and PixelType.UnsignedByte, sized from the bitmap itself.
		/// </summary>
		public ITexture2D CreateTextureWithBitmapGrayscale(Bitmap bitmap, int levels) {
			PixelStream stream = PixelStream.FromBitmapGrayscale(bitmap);
			var texture = CreateSingleTexture2D(new PixelRegion(bitmap.Width, bitmap.Height, PixelType.UnsignedByte),
									  levels);

			var surfaceStream = texture.LockForWriting();
			stream.Fill(surfaceStream);
			texture.UnlockAll();
			return texture;
		}

		/// <summary>Returns the measurements of a string drawn with the given font and size</summary>
		public RectangleF MeasureText(string text, System.Drawing.Font font) {
			// Null, empty or whitespace-only text returns RectangleF.Empty, with zero position and
			// size.
			if (String.IsNullOrWhiteSpace(text)) {
                return RectangleF.Empty;
			}
			// The 1x1 bitmap only exists to provide a Graphics context for measuring; nothing is
			// drawn on it.
			using (Image fakeImage = new Bitmap(1, 1))
			{
				using (System.Drawing.Graphics graphics = System.Drawing.Graphics.FromImage(fakeImage))
				{
					StringFormat format = StringFormat.GenericDefault;
					RectangleF rect = new RectangleF(0, 0, 1000, 1000);

					// A single character range covering the whole string, so regions[0] is the
					// bounds of all the text, laid out inside a 1000 by 1000 box.
					CharacterRange[] ranges = {new CharacterRange(0, text.Length)};
					Region[] regions = new Region[1];

					format.SetMeasurableCharacterRanges(ranges);
					regions = graphics.MeasureCharacterRanges(text, font, rect, format);
					rect = regions[0].GetBounds(graphics);
					// GetBounds has already copied the bounds into rect, so the region can be
					// released before returning.
					regions[0].Dispose();

					return rect;
				}
			}
		}

		#region Events

		/// <summary>
		/// Subclasses raise these through OnLostDevice and OnResetDevice, always with an empty
		/// EventArgs.
		/// </summary>
		public event EventHandler LostDevice, ResetDevice;

		protected virtual void OnLostDevice() {
			if (LostDevice != null) {
                LostDevice(this, new EventArgs());
			}
		}

		protected virtual void OnResetDevice() {
			if (ResetDevice != null) {
                ResetDevice(this, new EventArgs());
			}
		}

		#endregion

        /// <summary>
        /// A new GUID is made for each provider instance when it is constructed, so two providers
        /// never share an InstanceGuid.
        /// </summary>
        Guid instanceGuid = Guid.NewGuid();
        public Guid InstanceGuid
        {
            get { return instanceGuid; }
        }

		IVertexList3D unitRectangle = null;
		/// <summary>
		/// Built on the first get and reused afterwards. The four corners (0,0), (1,0), (0,1),
		/// (1,1) at z = 0 are added in triangle-strip order, so the strip forms two triangles
		/// covering the unit square.
		/// </summary>
		public IVertexList3D UnitRectangle {
			get {
				if (unitRectangle == null) {
					unitRectangle = CreateVertexList3D(DrawingType.TriangleStrip);
					unitRectangle.AddVertex(new Vector3(0, 0, 0));
					unitRectangle.AddVertex(new Vector3(1, 0, 0));
					unitRectangle.AddVertex(new Vector3(0, 1, 0));
					unitRectangle.AddVertex(new Vector3(1, 1, 0));
					TrackDisposable(unitRectangle);
				}
				return unitRectangle;
			}
		}
	}
}
