/*
 * Holds process-wide Direct3D 9 state for the viewer: one DeviceControl per adapter, a default
 * adapter, and a measured grayscale precision. The static constructor ignores DeviceLost results
 * and enumerates adapters, picking the one with the most available texture memory as the default.
 * It then renders a test ramp to find how many bits of an L16 texture reach the render target,
 * which sets CanDisplay16BitGrayScale and BitsSupported. Initialize records a texture-memory
 * baseline that VideoMemoryStatus compares against, and VideoMemory lazily asks WMI for the
 * default adapter's RAM. An exception in the static constructor surfaces as a
 * TypeInitializationException on first use of the class.
 */
using Meltavex.Applications.PacsViewer.DicomViewer;
using Meltavex.Instrumentation;
using static Meltavex.Instrumentation.MemoryMonitor;
using Meltavex.Pacs.ViewerDicomImaging;
using SlimDX;
using SlimDX.Direct3D9;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;
using System.Reflection;
using Meltavex.Applications.PacsViewer;

namespace Meltavex.Applications.PacsViewer.AppCore
{
	internal static class DirectXConfiguration
	{
		/// <summary>
		/// Bundles a texture with its size, source rectangle and pixel format so it can be passed
		/// to DrawImageParameters as one object.
		/// </summary>
		public class CustomTexture
		{
			public Texture ImageDisplayTexture;
			public System.Drawing.Size ImageTextureSize;
			public System.Drawing.Rectangle ImageRect;
			public Format Format;
		}

		public static readonly Direct3D Direct3D;

		/// <summary>
		/// Filled once by InitializeAdapterToDeviceList, and holds only adapters whose
		/// DeviceControl was built without throwing.
		/// </summary>
		private static Dictionary<AdapterInformation, DeviceControl> _adapterDeviceList;

		private static AdapterInformation _defaultAdapter;

		/// <summary>
		/// -1 marks that WMI has not been queried yet; VideoMemory replaces it with the found RAM
		/// or with 0.
		/// </summary>
		private static long _defaultAdapterRam = -1L;
		/// <summary>
		/// Stays 0 until Initialize runs, which makes the used-memory difference in
		/// VideoMemoryStatus negative, so neither usage flag can trip.
		/// </summary>
		private static long _initialAvailableMemory = 0L;
		private static object _lockObj = new object();

		static DirectXConfiguration()
		{
			SlimDX.Configuration.AddResultWatch(SlimDX.Direct3D9.ResultCode.DeviceLost, SlimDX.ResultWatchFlags.AlwaysIgnore);
			Direct3D = new Direct3D();
			// Must run before TestGrayscaleSupport, which reads _defaultAdapter and its device.
			InitializeAdapterToDeviceList();
			// Seeded before the test so that an early return from TestGrayscaleSupport leaves
			// BitsSupported at 16.
			BitsSupported = 16;
			CanDisplay16BitGrayScale = false;

			TestGrayscaleSupport();
		}
		private static void InitializeAdapterToDeviceList()
		{
			long memorySize = 0L;
			_adapterDeviceList = new Dictionary<AdapterInformation, DeviceControl>();
			Exception exception = null;

			// An adapter whose DeviceControl cannot be built is skipped, and only the last such
			// exception is kept. The first working adapter becomes the default. A later adapter
			// replaces it only if it has strictly more available texture memory, so ties keep the
			// earlier adapter.
			foreach (AdapterInformation x in Direct3D.Adapters)
			{
				try
				{
					DeviceControl deviceControl = new DeviceControl(Direct3D, x.Adapter);
					_adapterDeviceList.Add(x, deviceControl);
					if (_defaultAdapter == null || deviceControl.GetDevice(false).AvailableTextureMemory > memorySize)
					{
						_defaultAdapter = x;
						memorySize = deviceControl.GetDevice(false).AvailableTextureMemory;
					}
				}
				catch (Exception ex)
				{
					exception = ex;
				}
			}
			// With no usable adapter, the last adapter error is rethrown, or a generic exception
			// if no adapter was enumerated at all.
			if (!_adapterDeviceList.Any())
			{
				if (exception != null)
				{
					throw exception;
				}
				throw new Exception("Unable to find any DirectX Adapters");
			}
		}

		public static Dictionary<AdapterInformation, DeviceControl> Adapters
		{
			get
			{
				return _adapterDeviceList;
			}
		}

		public static DeviceControl GetDeviceControl(AdapterInformation adapter)
		{
			// Dictionary indexer: an adapter that is not in the list throws KeyNotFoundException.
			return _adapterDeviceList[adapter];
		}

		public static DeviceControl GetDefaultDeviceControl()
		{
			return _adapterDeviceList[_defaultAdapter];
		}

		public static AdapterInformation DefaultAdapter
		{
			get
			{
				return _defaultAdapter;
			}
		}

		public static bool CanDisplay16BitGrayScale
		{
			get;
			private set;
		}

		public static int BitsSupported
		{
			get;
			private set;
		}

		public static long VideoMemory
		{
			get
			{
				if (_defaultAdapterRam < 0)
				{
					ManagementObjectSearcher searcher = new ManagementObjectSearcher(@"root\CIMV2", "SELECT * FROM Win32_VideoController");
					int numFoundAdapters = 0;

					// A controller with a non-empty VideoProcessor matches if its VideoProcessor,
					// Description, Name or Caption equals the DirectX description of the default
					// adapter. If several controllers match, the AdapterRAM of the last one is
					// kept.
					foreach (ManagementObject device in searcher.Get())
					{
						//We need to take the found adapter and then try to match it up against the properties we know from DirectX
						//This is the most reliable since Vista and Win7 can lie about what device is the default device being displayed
						if (string.Concat(device["VideoProcessor"]) != "")
						{
							// Trim(), because some devices return name with trailing spaces.
							string winVideo = ((string)device["VideoProcessor"]).Trim();
							string winCaption = ((string)device["Caption"]).Trim();
							string winDescription = ((string)device["Description"]).Trim();
							string winName = ((string)device["Name"]).Trim();

							if (string.Compare(DefaultAdapter.Details.Description, winVideo) == 0 ||
								string.Compare(DefaultAdapter.Details.Description, winDescription) == 0 ||
								string.Compare(DefaultAdapter.Details.Description, winName) == 0 ||
								string.Compare(DefaultAdapter.Details.Description, winCaption) == 0)
							{
								_defaultAdapterRam = long.Parse(string.Concat(device["AdapterRAM"]).Trim());
								numFoundAdapters++;
							}
						}
					}

					// No match leaves 0, which stops the WMI query from running again and disables
					// the usage checks in VideoMemoryStatus.
					if (_defaultAdapterRam < 0)
					{
						_defaultAdapterRam = 0;
					}
				}
				return _defaultAdapterRam;
			}
		}

		public static MemoryStatus VideoMemoryStatus
		{
			get
			{
				long totalFreeMemory = GetDefaultDeviceControl().GetDevice(false).AvailableTextureMemory;

				bool highVideoMemoryUsage = false;
				bool veryHighVideoMemoryUsage = false;
				if (VideoMemory > 0)
				{
					// Example with VideoMemory 512 MB, a baseline of 2048 MB and 1000 MB free: the
					// 1048 MB used exceeds 512 MB, so veryHigh is true. It does not exceed 1536
					// MB, so high is false, and the result is Warning.
					highVideoMemoryUsage = (_initialAvailableMemory - totalFreeMemory) > (3 * VideoMemory);
					veryHighVideoMemoryUsage = (_initialAvailableMemory - totalFreeMemory) > (VideoMemory);
				}

				// Critical < 30MB.
				if ((totalFreeMemory < 30 * 1024 * 1024) || highVideoMemoryUsage)
				{
					return MemoryStatus.Critical;
				}
				else
				{
					// Warning < 100MB.
					if ((totalFreeMemory < 100 * 1024 * 1024) || veryHighVideoMemoryUsage)
					{
						return MemoryStatus.Warning;
					}
					else
					{
						return MemoryStatus.Good;
					}
				}
			}
		}

		/// <summary>
		/// Returns the smallest power of two not less than n: 300 gives 512, 256 gives 256, and n
		/// of 1 or less gives 1.
		/// </summary>
		public static int NormalizeInt(int n)
		{
			int powerOfTwo = 1;
			while (powerOfTwo < n)
			{
				powerOfTwo = powerOfTwo << 1;
			}

			return powerOfTwo;
		}

		public static Texture CreateTexture(DeviceControl device, System.Drawing.Size textureSize, int levelCount, Usage usage, Format format, Pool pool)
		{
			return (new Texture(device.GetDevice(false), textureSize.Width, textureSize.Height, levelCount, usage, format, pool));
		}

		public static void Initialize()
		{
			// Usage in VideoMemoryStatus is measured from the free texture memory at the moment of
			// this call.
			_initialAvailableMemory = GetDefaultDeviceControl().GetDevice(false).AvailableTextureMemory;
		}

		public static void EnforceMinimumRequirements()
		{
			// If the hardware caps cannot be read, an ApplicationException is thrown. Missing
			// linear min or mag StretchRect filtering, or a pixel shader version below 2.0, raises
			// NotSupportedException, and the outer catch wraps it with a message naming the
			// adapter.
			Capabilities originalDeviceCaps;
			try
			{
				originalDeviceCaps = Direct3D.GetDeviceCaps(_defaultAdapter.Adapter, DeviceType.Hardware);
			}
			catch (Exception exception)
			{
				throw new ApplicationException("DirectX is not available.", exception);
			}

			// Throw if something isn't supported on the filter caps.
			try
			{
				if ((originalDeviceCaps.StretchRectFilterCaps & FilterCaps.MinLinear) == 0)
				{
					throw new NotSupportedException(FilterCaps.MinLinear.ToString());
				}
				if ((originalDeviceCaps.StretchRectFilterCaps & FilterCaps.MagLinear) == 0)
				{
					throw new NotSupportedException(FilterCaps.MagLinear.ToString());
				}

				// Notify user that some shaders are not supported.
				if (originalDeviceCaps.PixelShaderVersion < new Version(2, 0))
				{
					throw new NotSupportedException(string.Format(Strings.R_DeviceControl0001, originalDeviceCaps.PixelShaderVersion.ToString()));
				}
			}
			catch (NotSupportedException nsException)
			{
				throw new NotSupportedException(string.Format(Strings.R_DeviceControl0002, _defaultAdapter.Adapter), nsException);
			}
		}

		/// <summary>
		/// Gives bits per pixel for the three formats listed; any other format yields 1.
		/// </summary>
		private static int GetFormatSize(Format format)
		{
			switch (format)
			{
				case Format.A8B8G8R8:
					{
						return 32;
					}
				case Format.L16:
					{
						return 16;
					}
				case Format.L8:
					{
						return 8;
					}
			}
			return 1;
		}

		private static void TestGrayscaleSupport()
		{
			// First asks whether an L16 texture can be used with an X8R8G8B8 display format;
			// without that, no render test runs.
			CanDisplay16BitGrayScale = Direct3D.CheckDeviceFormat(_defaultAdapter.Adapter, DeviceType.Hardware, 
				Format.X8R8G8B8, Usage.Dynamic, ResourceType.Texture, Format.L16);

			if (!CanDisplay16BitGrayScale)
			{
				Logging.Default.Notify("L16 texture not supported. Cannot use fast directx.");
				return;
			}

			Device device = GetDefaultDeviceControl().GetDevice(false);
			// The effect is loaded from the embedded HLSL resource and handed to the same renderer
			// type that draws images.
			System.IO.Stream effectStream = Assembly.GetExecutingAssembly().GetManifestResourceStream("Meltavex.Applications.PacsViewer.DirectXHLSL.fx");
			ShaderFlags shaderFlags = 0;
			Effect effect = Effect.FromStream(device, effectStream, shaderFlags);
			Sprite sprite = new Sprite(device);
			DirectXGraphicsRenderer overlayRenderer = new DirectXGraphicsRenderer();

			overlayRenderer.SetGraphics(sprite, _defaultAdapter, effect);

			// A 256 by 1 render target and a matching 256 by 1 L16 texture in system memory hold
			// one row of test values.
			Surface surface = Surface.CreateRenderTarget(device, 256, 1, Format.X8R8G8B8, MultisampleType.None, 0, true);
			CustomTexture texture = new CustomTexture();
			texture.ImageDisplayTexture = new Texture(device, 256, 1, 1, Usage.Dynamic, Format.L16, Pool.SystemMemory);
			texture.ImageRect = new System.Drawing.Rectangle(0, 0, 256, 1);
			texture.ImageTextureSize = new System.Drawing.Size(256, 1);
		texture.Format = Format.L16;
			overlayRenderer.CreateImageDisplayTexture(256, 1, texture.Format);

			try
			{
				int supportedBpp = 16;
				bool supportsGrayscale = false;
				// Starting at 16, each failed TestData lowers supportedBpp by one, so the loop
				// tries 16, 15 and so on down to 11, stopping at the first pass. Example: 16 and
				// 15 fail and 14 passes, so BitsSupported becomes 14 and the flag stays true. If
				// 11 also fails, supportedBpp is 10 and 16-bit grayscale is turned off.
				while (!supportsGrayscale && (supportedBpp > 10))
				{
					supportsGrayscale = TestData(texture, surface, device, overlayRenderer, supportedBpp, out supportedBpp);
				}

				if (supportedBpp <= 10)
				{
					CanDisplay16BitGrayScale = false;
				}

				BitsSupported = supportedBpp;

				if (!supportsGrayscale)
				{
					Logging.Default.Notify(string.Format("L16 supported but precision is below 16 bits. Precision is {0} bits.", supportedBpp));
				}
                
			}
			finally
			{
				// Every test resource is disposed, even when a test throws.
				surface.Dispose();
				texture.ImageDisplayTexture.Dispose();
				sprite.Dispose();
				effect.Dispose();
				overlayRenderer.Dispose();
			}
		}

		unsafe private static bool TestData(CustomTexture texture, Surface surface, Device device, 
			DirectXGraphicsRenderer overlayRenderer, int bpp, out int supportedBpp)
		{
			// Lock surface
			DataRectangle textureRectangle = texture.ImageDisplayTexture.LockRectangle(0, LockFlags.None);
			// offset is 2 to the power bpp-1, so at 16 bits the texels hold 32768 through 33023:
			// 256 consecutive values starting at the top bit of the tested precision.
			int offset = 1 << ((bpp - 1));
			ushort* textureData = (ushort*)textureRectangle.Data.DataPointer;
			for (int x = 0; x < 256; x++)
			{
				textureData[x] = (ushort)(offset + x);
			}

			texture.ImageDisplayTexture.UnlockRectangle(0);

			device.SetRenderTarget(0, surface);

			try
			{
				device.Clear(ClearFlags.Target, new Color4(0), 0.0f, 0);
				device.BeginScene();

				float slope = 1;
				float intercept = 0;
				float requestW = 128;
				// The requestW terms cancel, so intercept is -offset/256; at 16 bits that is -128,
				// paired with a slope of 256.
				intercept = -0.00390625f * (offset + (requestW * 0.5f) - (requestW * 0.5f));
				slope = 256;

				overlayRenderer.Slope = slope;
				overlayRenderer.Intercept = intercept;
				var parameters = new
					DrawImageParameters(texture,
					new System.Drawing.Rectangle(0, 0, 256, 1),
					new System.Drawing.Rectangle(0, 0, 256, 1),
					System.Drawing.GraphicsUnit.Pixel,
					new System.Drawing.Drawing2D.Matrix(),
					null,
					null);

				overlayRenderer.DrawImage(parameters);

			}
			catch (Exception ex)
			{
				// Render errors are only logged; EndScene still runs, and the readback below
				// judges whatever reached the surface.
				Logging.Default.Verbose("Error when attempting render test", ex);
			}
			finally
			{
				device.EndScene();
			}

			bool isValid = true;
			byte[] count = new byte[256];
			string results = "DirectX Test Results: ";

			// Checks surface for data.
			DataRectangle textureRect = surface.LockRectangle(LockFlags.None);

			try
			{
				byte* data = (byte*)textureRect.Data.DataPointer;
				for (int x = 0; x < 256; x++)
				{
					// Each X8R8G8B8 pixel is 4 bytes and byte 1 is green, so count becomes a
					// histogram of the green values across the 256 pixels.
					count[data[(x * 4) + 1]]++;
					results += count[x].ToString() + " ";
				}
			}
			finally
			{
				surface.UnlockRectangle();
			}


			// Counts how many distinct green levels appeared out of 256; fewer than 240 fails the
			// test.
			int numberOfValuesFound = 0;
			for (int x = 0; x < 256; x++)
			{
				if (count[x] >= 1)
				{
					numberOfValuesFound++;
				}
			}

			if (numberOfValuesFound < 240) //If not all of the test values show up, there is an error
			{
				isValid = false;
			}

			Logging.Default.Verbose(results);

			if (!isValid)
			{
				// A failure reports one bit fewer, and TestGrayscaleSupport uses that as the next
				// bpp to try.
				supportedBpp = bpp - 1;
			}
			else
			{
				supportedBpp = bpp;
			}
			return isValid;
		}
	}
}
