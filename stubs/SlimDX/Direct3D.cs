// Stand-in for SlimDX (Direct3D 9 wrapper, not served by any registry): a plain in-memory
// stand-in that lets the DirectX 9 back end run without a GPU. It keeps data and states; it draws nothing.
using System;
using System.Collections.Generic;

namespace SlimDX.Direct3D9
{
    /// <summary>
    /// One stand-in adapter on the primary monitor; every format counts as supported.
    /// </summary>
    public class Direct3D : ComObject
    {
        private readonly List<AdapterInformation> _adapters = new List<AdapterInformation> { new AdapterInformation(0) };

        public IList<AdapterInformation> Adapters { get { return _adapters; } }

        public bool CheckDeviceFormat(int adapter, DeviceType deviceType, Format adapterFormat, Usage usage, ResourceType resourceType, Format checkFormat)
        {
            return true;
        }

        public bool CheckDeviceFormatConversion(int adapter, DeviceType deviceType, Format sourceFormat, Format targetFormat)
        {
            return true;
        }

        /// <summary>
        /// The device type is ignored, and the caps are fixed values (see Capabilities), where the
        /// library queries the driver for that adapter and device type.
        /// </summary>
        public Capabilities GetDeviceCaps(int adapter, DeviceType deviceType)
        {
            return new Capabilities(adapter);
        }
    }

    public class AdapterInformation
    {
        internal AdapterInformation(int adapter) { Adapter = adapter; Details = new AdapterDetails(); }

        public int Adapter { get; private set; }

        public AdapterDetails Details { get; private set; }

        /// <summary>
        /// The monitor handle; the stand-in names none.
        /// </summary>
        public IntPtr Monitor { get { return IntPtr.Zero; } }
    }

    public class AdapterDetails
    {
        /// <summary>
        /// Fixed text for every adapter, where the library reports what the driver gives.
        /// </summary>
        public string Description { get { return "Direct3D 9 stand-in"; } }
        public string DeviceName { get { return @"\\.\DISPLAY1"; } }
        public string DriverName { get { return "stand-in"; } }
        public Version DriverVersion { get { return new Version(0, 0); } }
    }

    public class Capabilities
    {
        internal Capabilities(int adapter) { AdapterOrdinal = adapter; }
        public int AdapterOrdinal { get; private set; }
        public int MaxTextureWidth { get { return 8192; } }
        public int MaxTextureHeight { get { return 8192; } }
        public int MaxVolumeExtent { get { return 2048; } }
        public TextureCaps TextureCaps { get { return TextureCaps.None; } }
        public DeviceCaps DeviceCaps { get { return DeviceCaps.HWTransformAndLight; } }
        public FilterCaps StretchRectFilterCaps { get { return FilterCaps.MinPoint | FilterCaps.MinLinear | FilterCaps.MagPoint | FilterCaps.MagLinear; } }
        public Version PixelShaderVersion { get { return new Version(3, 0); } }
    }

    public class PresentParameters
    {
        public bool Windowed { get; set; }
        public IntPtr DeviceWindowHandle { get; set; }
        public SwapEffect SwapEffect { get; set; }
        public Format BackBufferFormat { get; set; }
        public int BackBufferWidth { get; set; }
        public int BackBufferHeight { get; set; }
        public int BackBufferCount { get; set; }
        public PresentInterval PresentationInterval { get; set; }
        public bool EnableAutoDepthStencil { get; set; }
    }
}
