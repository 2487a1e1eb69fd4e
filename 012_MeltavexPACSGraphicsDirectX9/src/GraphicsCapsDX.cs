/*
 * Fills a GraphicsCaps from the renderer's device. It records the maximum texture width and
 * height, the maximum volume extent, and whether textures must have power-of-two sizes.
 */
using SlimDX.Direct3D9;

namespace Meltavex.PACS.Graphics.DirectX9
{
    internal class GraphicsCapsDX : GraphicsCaps
    {
	    public static GraphicsCaps FromDevice( DriverRenderer renderer, Direct3D d3d )
	    {
	        GraphicsCaps caps = new GraphicsCaps();
	        Device device  = renderer.Device;
	        caps.MaxHeight = device.Capabilities.MaxTextureHeight;
	        caps.MaxWidth  = device.Capabilities.MaxTextureWidth;
	        caps.MaxVolume = device.Capabilities.MaxVolumeExtent;
	        caps.Pow2      = ( device.Capabilities.TextureCaps & TextureCaps.Pow2 ) != 0;
            // Checks whether the hardware device on this adapter, with an X8R8G8B8 display format
            // and no usage flags, accepts L16 volume textures.
            caps.L16 = d3d.CheckDeviceFormat( device.Capabilities.AdapterOrdinal,
                                              DeviceType.Hardware,
                                              Format.X8R8G8B8,
                                              Usage.None,
                                              ResourceType.VolumeTexture,
                                              Format.L16 );
		    return caps;
	    }
    }
}
