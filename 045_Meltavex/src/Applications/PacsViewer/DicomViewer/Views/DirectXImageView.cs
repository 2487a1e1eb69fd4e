/*
 * Shows a DICOM image through a SlimDX Direct3D 9 texture. PreloadDisplayData drives the pipeline.
 * It picks a destination size capped by the device's texture limits, then fetches display data.
 * AllocateResources creates or re-creates the texture, and FillResourcePixels copies pixels into
 * it and releases the source data. DoDraw passes the texture plus any colorization or highlight
 * map to the renderer. Work on the texture is serialized by locking on the view instance. A lost
 * device drops the texture, and a reset reloads it only when video memory status is green.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using SlimDX.Direct3D9;
using Meltavex.PACS.Graphics;
using Meltavex.Pacs.Documents;
using Meltavex.Pacs.ViewerDicomImaging;
using Meltavex.Applications.PacsViewer.AppCore;
using CustomTexture = Meltavex.Applications.PacsViewer.AppCore.DirectXConfiguration.CustomTexture;
using Meltavex.Instrumentation;
using Matrix = System.Drawing.Drawing2D.Matrix;

namespace Meltavex.Applications.PacsViewer.DicomViewer.Views
{
    public class DirectXImageView : DicomImageView
    {
        /// <summary>
        /// Wraps the texture together with its allocated size, pixel format and the rectangle of
        /// valid image data inside it.
        /// </summary>
        CustomTexture _displayTexture;
        /// <summary>
        /// Supplies the device and its capabilities. Dispose sets it to null after detaching the
        /// device event handlers.
        /// </summary>
        DeviceControl _device;

        /// <summary>
        /// Win32 import that copies length bytes from src to dest.
        /// </summary>
        [DllImport("kernel32.dll", EntryPoint = "RtlMoveMemory", SetLastError = false)]
        static extern void CopyMemory(IntPtr dest, IntPtr src, uint length);

        /// <summary>
        /// Multi-frame images have decompression turned off. Interpolation limits come from the
        /// device's maximum texture width and height, so an image never needs a texture larger than
        /// the hardware allows.
        /// </summary>
        public DirectXImageView(ImageDicomFileDocumentViewModel image, int frameNumber, bool throwException)
            : base(image, frameNumber, throwException)
        {
            _device = DirectXConfiguration.GetDefaultDeviceControl();
            if (DicomImage.Model.GetIOD<Meltavex.Common.DicomData.Iod.MultiFrameModuleIOD>().NumberOfFrames > 1)
            {
                DoDecompression = false;
            }

            _minSizeForInterpolation = _device.DeviceCapabilities.MaxTextureWidth;
            UpdateMaxInterpolationSize<DirectXImageView>(new Size(_device.DeviceCapabilities.MaxTextureWidth, _device.DeviceCapabilities.MaxTextureHeight), new Size(0,0));

            // Stays at 0 until ProcessDicomIntensities computes a normalized threshold.
            HighlightThreshold = 0f;
        }

        /// <summary>
        /// DisposeTexture keeps the wrapper but clears its inner texture, so this also reports
        /// false after a device loss.
        /// </summary>
        protected override bool DisplaySurfaceLoaded
        {
            get
            {
                return _displayTexture != null && _displayTexture.ImageDisplayTexture != null;
            }
        }

        /// <summary>
        /// Holds the highlight threshold as a fraction between the minimum and maximum stored
        /// intensities, in the form DoDraw passes to the renderer.
        /// </summary>
        float HighlightThreshold
        {
            get;
            set;
        }

        /// <summary>
        /// Releases the texture and base display data under the instance lock, then detaches the
        /// device events before base disposal.
        /// </summary>
        public override void Dispose()
        {
            lock (this)
            {
                DisposeDisplayData();
                if (_device != null)
                {
                    _device.DeviceLostEvent -= OnDeviceLost;
                    _device.DeviceResetEvent -= OnDeviceReset;
                    _device = null;
                }
                base.Dispose();
            }
        }

        public override void PreloadDisplayData()
        {
            // Nothing is loaded when there is no image or its model failed to load.
            if (DicomImage == null || DicomImage.Model == null || DicomImage.Model.LoadException != null)
            {
                return;
            }

            lock (this)
            {
                System.Diagnostics.Stopwatch timer = new System.Diagnostics.Stopwatch();
                timer.Start();

                //This section is for image interpolation
                Rectangle destRect = new Rectangle(0, 0, DicomImage.Width, DicomImage.Height);
                
                // If either dimension is too large, both are replaced by the maximum. For example,
                // a 4096x1000 image with a 2048x2048 limit gets a 2048x2048 destination.
                if (DicomImage.Width > _maxInterpolationSize.Width || DicomImage.Height > _maxInterpolationSize.Height)
                {
                    destRect = new Rectangle(new Point(0, 0), _maxInterpolationSize);
                }

                // The last argument is true when no texture is loaded.
                DisplayImage imageDisplayData = GetDisplayImageDataIfChanged(SourceRect, destRect, !DisplaySurfaceLoaded);

                bool needToUpdateInSysMem;
                if (imageDisplayData.ImageData != null)
                {
                    // With no image bytes, no texture is allocated and the pixel flag is left as
                    // it was.
                    AllocateResources(null, imageDisplayData, out needToUpdateInSysMem);
                }
                else
                {
                    needToUpdateInSysMem = false;
                }

                if (needToUpdateInSysMem)
                {
                    // A newly created texture is empty, so pixels must be written even if
                    // _needToUpdatePixels was false before.
                    _needToUpdatePixels = true;
                }

                // The flag is cleared only after a fill, so a fill skipped for lack of a texture
                // is retried on the next preload.
                if (_needToUpdatePixels && _displayTexture != null)
                {
                    FillResourcePixels(imageDisplayData);
                    _needToUpdatePixels = false;
                }

                // The render rectangle and center change flags are reset, since the loaded data
                // now matches the current view.
                _renderRectSizeChanged = _renderCenterChanged = false;

                PrepareResourceForDrawing(null, destRect.Size);
                timer.Stop();
            }
        }

        /// <summary>
        /// Only DicomImageView references are subtracted; any other IDicomImageView is ignored.
        /// </summary>
        public override void Subtract(IDicomImageView reference)
        {
            if (reference is DicomImageView)
            {
                Subtract_Obsolete(reference as DicomImageView);
            }
        }

        /// <summary>
        /// Drops only the inner texture. The next PreloadDisplayData allocates a new one.
        /// </summary>
        void OnDeviceLost(object o, EventArgs e)
        {
            DisposeTexture();
        }

        /// <summary>
        /// Under any other memory status the view stays without a texture and only a verbose log
        /// entry is written.
        /// </summary>
        void OnDeviceReset(object o, EventArgs e)
        {
            if (DirectXConfiguration.VideoMemoryStatus == MemoryMonitor.MemoryStatus.VmeGreen)
            {
                PreloadDisplayData();
            }
            else
            {
                Logging.Default.Verbose(String.Format("Unable to pre-load image data.  Video Memory status: {0}", DirectXConfiguration.VideoMemoryStatus.ToString()));
            }
        }

        /// <summary>
        /// Returns with dataChanged false when the device reports DeviceNotReset. Otherwise each
        /// dimension goes through DirectXConfiguration.NormalizeInt when the device needs
        /// power-of-two textures, and is used as-is when it does not. For example, a 500x300 data
        /// rectangle on a device without that restriction gets a 500x300 texture. The texture is
        /// rebuilt only if it is missing or its size differs, and dataChanged becomes true exactly
        /// in that case. ImageRect is refreshed on every call that gets past the device check.
        /// </summary>
        protected override void AllocateResources(IGraphicsRenderer renderer, DisplayImage imageDisplayData, out bool dataChanged)
        {
            dataChanged = false;

            if (_device.GetDevice(false).TestCooperativeLevel() == ResultCode.DeviceNotReset)
            {
                return;
            }
            bool isPowerOfTwo = (_device.DeviceCapabilities.TextureCaps & TextureCaps.Pow2) == TextureCaps.Pow2;

            int width = isPowerOfTwo ? DirectXConfiguration.NormalizeInt(imageDisplayData.DataRect.Width) : imageDisplayData.DataRect.Width;
            int height = isPowerOfTwo ? DirectXConfiguration.NormalizeInt(imageDisplayData.DataRect.Height) : imageDisplayData.DataRect.Height;

            if (_displayTexture == null || _displayTexture.ImageDisplayTexture == null || _displayTexture.ImageTextureSize.Width != width || _displayTexture.ImageTextureSize.Height != height)
            {
                if (_displayTexture != null)
                {
                    DisposeTexture();
                }

                _displayTexture = new CustomTexture();
                _displayTexture.ImageTextureSize = new System.Drawing.Size(width, height);

                SlimDX.Direct3D9.Format format;

                // Color images use 32-bit XRGB. Grayscale images use 16-bit luminance when more
                // than 8 bits are allocated per sample, and 8-bit luminance otherwise.
                if (DicomImage.IsColorImage)
                {
                    format = SlimDX.Direct3D9.Format.X8R8G8B8;
                }
                else if (DicomImage.Model.GetIOD<Meltavex.Common.DicomData.Iod.ImagePixelModuleIOD>().BitsAllocated > 8)
                {
                    format = SlimDX.Direct3D9.Format.L16;
                }
                else
                {
                    format = SlimDX.Direct3D9.Format.L8;
                }
                _displayTexture.Format = format;

                // Without bitmap manipulation no texture is created here; CopyPixelData builds it
                // later from the byte array.
                if (_allowBitmapManipulation)
                {
                    _displayTexture.ImageDisplayTexture = DirectXConfiguration.CreateTexture(_device,
                        _displayTexture.ImageTextureSize, 1, Usage.Dynamic, _displayTexture.Format, Pool.SystemMemory
                        );
                }

                dataChanged = true;
            }
            _displayTexture.ImageRect = new Rectangle(0, 0, imageDisplayData.DataRect.Width, imageDisplayData.DataRect.Height);
        }

        /// <summary>
        /// The display data is released right after the copy. Any later refill has to get fresh
        /// data through GetDisplayImageDataIfChanged.
        /// </summary>
        protected override void FillResourcePixels(DisplayImage imageDisplayData)
        {
            CopyPixelData(imageDisplayData, _displayTexture);
            DeallocateDisplayData();
        }

        protected override void PrepareResourceForDrawing(IGraphicsRenderer renderer, Size destinationSize)
        {
            //No preparation is needed for this rendering method.
        }

        /// <summary>
        /// Converts the threshold from rescaled units back to a stored value with (threshold -
        /// intercept) / slope, truncated to int. It then places that value between min and max. For
        /// example, threshold 100, intercept -1024, slope 1, min 0 and max 4095 give stored value
        /// 1124 and fraction about 0.274. Both need flags are cleared here, so an intensity change
        /// alone does not trigger a pixel refill.
        /// </summary>
        protected override void ProcessDicomIntensities()
        {
            if (_highlightThreshold != null)
            {
                int min;
                int max;
                int stored;
                CalculateMinMaxIntensities(out min, out max, out stored);
                int intensity = (int)((_highlightThreshold - _intercept) / _slope);
                HighlightThreshold = (float)(intensity - min) / (float)(max - min);
            }

            _needToProcessIntensities = false;
            _needToUpdatePixels = false;
        }

        /// <summary>
        /// A colorization map wins over the highlight map. With a threshold set, MaxIntensity is 0
        /// for inverted display and 1 otherwise. With neither map, ColorMap stays null.
        /// </summary>
        protected override void DoDraw(IGraphicsRenderer renderer, Rectangle destinationRect, Rectangle sourceRect, Matrix renderTransformer)
        {
            bool shouldColorize = false;
            ColorMap[] colorizationMap = null;
            
            if (SettingsProvider != null)
            {
                shouldColorize = SettingsProvider.ShouldColorize(!String.IsNullOrWhiteSpace(_colorMapName));
                colorizationMap = SettingsProvider.GetColorMap(_colorMapName);
            }

            DrawImageParameters parameters = new DrawImageParameters(_displayTexture,
                    destinationRect, 
                    sourceRect,
                    GraphicsUnit.Pixel, 
                    renderTransformer, 
                    PixelPadding,
                    null);

            if (shouldColorize && colorizationMap != null)
            {
                parameters.ColorMap = colorizationMap;
            }
            else if (_highlightMap != null)
            {
                parameters.ColorMap = _highlightMap;
                if (_highlightThreshold != null)
                {
                    parameters.HasHighlightThreshold = true;
                    parameters.HighlightThreshold = HighlightThreshold;
                    if (Inverted)
                    {
                        parameters.MaxIntensity = 0;
                    }
                    else
                    {
                        parameters.MaxIntensity = 1;
                    }
                }
            }

            renderer.DrawImage(parameters);
        }

        /// <summary>
        /// DisposeTexture takes the same lock again. Monitor locks are reentrant, so nesting on the
        /// same thread does not block.
        /// </summary>
        protected override void DisposeDisplayData()
        {
            lock (this)
            {
                DisposeTexture();
                base.DisposeDisplayData();
            }
        }

        /// <summary>
        /// Keeps the wrapper with its size and format and nulls only the texture, which makes
        /// DisplaySurfaceLoaded false and makes AllocateResources create a new one.
        /// </summary>
        public void DisposeTexture()
        {
            lock (this)
            {
                if (_displayTexture != null && _displayTexture.ImageDisplayTexture != null)
                {
                    _displayTexture.ImageDisplayTexture.Dispose();
                    _displayTexture.ImageDisplayTexture = null;
                }
            }
        }

        unsafe void CopyPixelData(DisplayImage imageDisplayData, CustomTexture texture)
        {
            byte[] pixelData = imageDisplayData.ImageData;
            // Here the texture is made straight from the byte array at the full image size, and
            // the wrapper's size is set to match.
            if (!_allowBitmapManipulation)
            {
                _displayTexture.ImageDisplayTexture = Texture.FromStream(_device.GetDevice(false),
                    new System.IO.MemoryStream(pixelData),
                    imageDisplayData.ImageSize.Width,
                    imageDisplayData.ImageSize.Height,
                    1,
                    Usage.Dynamic,
                    _displayTexture.Format,
                    Pool.SystemMemory,
                    SlimDX.Direct3D9.Filter.Default,
                    SlimDX.Direct3D9.Filter.Default,
                    0
                    );
                _displayTexture.ImageTextureSize = imageDisplayData.ImageSize;
            }
            else
            {
                // Discard gives the whole level for writing without keeping old contents. The
                // finally block unlocks it on every exit from the try.
                SlimDX.DataRectangle dead = texture.ImageDisplayTexture.LockRectangle(0, SlimDX.Direct3D9.LockFlags.Discard);
                try
                {
                    // These are exclusive bounds in source coordinates. The texture is always
                    // written from its own (0,0), so the data rectangle's origin maps to the
                    // texture's top-left.
                    int rectRight = imageDisplayData.DataRect.X + imageDisplayData.DataRect.Width;
                    int rectBottom = imageDisplayData.DataRect.Y + imageDisplayData.DataRect.Height;
                    //This is the number of pixels across each line in the texture
                    int texWidth = texture.ImageTextureSize.Width;
                    int imageDisplayDataWidth = imageDisplayData.ImageSize.Width;
                    // Source color pixels take 3 bytes and rows take width*3 bytes. Destination
                    // pixels take 4 bytes and rows take Pitch bytes, which may exceed width*4.
                    if (DicomImage.IsColorImage)
                    {
                        unsafe
                        {
                            //This function assumes the chosen texture format is D3DFMT_X8R8G8B8
                            byte* texturePixels = (byte*)(void*)dead.Data.DataPointer;
                            int destPitch = dead.Pitch;
                            fixed (byte* pixelData_pin = pixelData)
                            {
                                byte* DataPixels = pixelData_pin;

                                int sourceOffset = 0;
                                int destOffset = 0;
                                int dataY = imageDisplayData.DataRect.Y;
                                int texY = 0;
                                while (dataY < rectBottom)
                                {
                                    // Example: width 10 and dataY 1 give a row offset of 30, so
                                    // dataX 2 reads bytes 36 to 38.
                                    sourceOffset = ((dataY * imageDisplayDataWidth) * 3) + 0;
                                    destOffset = texY * destPitch;
                                    int dataX = imageDisplayData.DataRect.X;
                                    int texX = 0;
                                    while (dataX < rectRight)
                                    {
                                        int destX = texX * 4;
                                        int sourceX = dataX * 3;
                                        // In memory, X8R8G8B8 is ordered blue, green, red, unused.
                                        // Source bytes 0, 1 and 2 therefore land as red, green and
                                        // blue, and the unused byte is not written.
                                        texturePixels[destOffset + destX + 2] = DataPixels[sourceOffset + sourceX];
                                        texturePixels[destOffset + destX + 1] = DataPixels[sourceOffset + sourceX + 1];
                                        texturePixels[destOffset + destX + 0] = DataPixels[sourceOffset + sourceX + 2];
                                        dataX++;
                                        texX++;
                                    }
                                    dataY++;
                                    texY++;
                                }
                            }
                        }
                    }
                    else
                    {
                        bool usePixelPadding = PixelPadding.HasPixelPadding;
                        int pixelPaddingMinValue = PixelPadding.MinValue;
                        int pixelPaddingMaxValue = PixelPadding.MaxValue;
                        // The padding mask is cleared and rebuilt from scratch on each fill. With
                        // no padding, a 1x1x1 BitStream stands in and is never written, because
                        // every write checks usePixelPadding.
                        if (usePixelPadding && PixelPadding.Mask != null)
                        {
                            PixelPadding.Mask.ClearAll();
                        }
                        BitStream pixelPaddingMask = usePixelPadding ? PixelPadding.Mask : new BitStream(1, 1, 1);

                        int texPitch = dead.Pitch;
                        fixed (byte* pixelData_pin = pixelData)
                        {
                            byte* DataPixels = pixelData_pin;
                            int bitsStored = DicomImage.Model.GetIOD<Meltavex.Common.DicomData.Iod.ImagePixelModuleIOD>().BitsStored;
                            // Signed data is shifted up by half the stored range. For example, 12
                            // bits stored gives 2048, moving -2048..2047 to 0..4095. Unsigned data
                            // is not shifted.
                            int pixelPaddingOffset = PixelRepresentation > 0 ? 1 << (bitsStored - 1) : 0;
                            if (DicomImage.Model.GetIOD<Meltavex.Common.DicomData.Iod.ImagePixelModuleIOD>().BitsAllocated > 8)
                            {
                                ushort* texturePixels = (ushort*)(void*)dead.Data.DataPointer;
                                // Pitch is in bytes, so the ushort row stride used below is
                                // texPitch / 2.
                                short* dataShortBuffer = (short*)DataPixels;
                                int y = imageDisplayData.DataRect.Y;
                                int texY = 0;
                                while (y < rectBottom)
                                {
                                    int x = imageDisplayData.DataRect.X;
                                    int texX = 0;

                                    while (x < rectRight)
                                    {
                                        ushort value;

                                        if (PixelRepresentation == 0)
                                        {
                                            // Unsigned samples are reinterpreted bit for bit as
                                            // ushort.
                                            value = *(ushort*)(dataShortBuffer + ((y * imageDisplayDataWidth) + x));
                                        }
                                        else
                                        {
                                            value = (ushort)(dataShortBuffer[(y * imageDisplayDataWidth) + x] + pixelPaddingOffset);
                                        }
                                        texturePixels[(texY * texPitch / 2) + texX] = value;
                                        if (usePixelPadding)
                                        {
                                            // Padding bounds are compared with the shifted value.
                                            // The mask is marked in source coordinates (x, y), not
                                            // texture coordinates.
                                            if (value < pixelPaddingMinValue || value > pixelPaddingMaxValue)
                                            {
                                                pixelPaddingMask.SetAbsolute(x, y, true);
                                            }
                                        }
                                        x++;
                                        texX++;
                                    }
                                    y++;
                                    texY++;
                                }
                                if (PixelPadding.HasPixelPadding)
                                {
                                    PixelPadding.CleanupMask();
                                }
                            }
                            else
                            {
                                byte* texturePixels = (byte*)(void*)dead.Data.DataPointer;
                                int y = imageDisplayData.DataRect.Y;
                                int texY = 0;
                                while (y < rectBottom)
                                {
                                    int x = imageDisplayData.DataRect.X;
                                    int texX = 0;
                                    while (x < rectRight)
                                    {
                                        // For signed 8-bit data the offset is 128, and the cast
                                        // back to byte wraps. This flips the top bit, so raw 0x80
                                        // (-128) becomes 0 and 0x7F becomes 255.
                                        byte value = (byte)(DataPixels[(y * imageDisplayDataWidth) + x] + pixelPaddingOffset);
                                        texturePixels[(texY * texPitch) + texX] = value;
                                        if (usePixelPadding)
                                        {
                                            if (value < pixelPaddingMinValue || value > pixelPaddingMaxValue)
                                            {
                                                pixelPaddingMask.SetAbsolute(x, y, true);
                                            }
                                        }
                                        x++;
                                        texX++;
                                    }
                                    y++;
                                    texY++;
                                }
                                if (PixelPadding.HasPixelPadding)
                                {
                                    PixelPadding.CleanupMask();
                                }
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    // Notes in the exception's Data which input was null, then rethrows with the
                    // original stack.
                    if (texture == null)
                    {
                        e.Data["NullTexture"] = "texture is null";
                    }
                    else if (texture.ImageDisplayTexture == null)
                    {
                        e.Data["NullTexture"] = "texture.ImageDisplayTexture is null";
                    }
                    if (pixelData == null)
                    {
                        e.Data["NullPixelData"] = "pixelData is null";
                    }
                    throw;
                }
                finally
                {
                    texture.ImageDisplayTexture.UnlockRectangle(0);
                }
            }
        }

        public override PointF GetRendererOffset()
        {
            // Shifts drawing by half a pixel on each axis, matching how Direct3D 9 maps texel
            // centers to screen pixels.
            return new PointF(-.5f, -.5f);
        }
    }
}
