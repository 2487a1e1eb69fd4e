/*
 * Provides DirectX 9 rendering through SlimDX: each Direct3D adapter is mapped to a Windows
 * screen, one adapter is chosen per instance, and renderers, window swap chains and textures are
 * built on its device. Adapter data, the card list and the Direct3D object are static and shared
 * by all instances, and a reference count lets the last disposed instance release them.
 * GetRenderer(IntPtr) records the window's swap chain on the renderer and Present later shows it.
 * A lost device during Present tears down the swap chains and resets the device. Static setup
 * points assembly and native library lookup at a DirectX folder beside this assembly.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using Meltavex.PACS.Graphics.Hardware;
using Meltavex.PACS.Graphics.Win32;
using SlimDX;
using SlimDX.Direct3D9;

namespace Meltavex.PACS.Graphics.DirectX9
{
	public class GraphicsProvider : GraphicsProviderBase
	{
		private Guid _instanceGuid = Guid.NewGuid();
		private Boolean _software;
		private RendererInfo _rendererInfo;
		/// <summary>
		/// When true, which is the value set here, every window shares one swap chain sized to the
		/// largest client area seen so far. When false, GetRenderTarget keeps one swap chain per
		/// control in _renderTargets.
		/// </summary>
		private Boolean _shareRenderTarget = true;
		private Dictionary<Control, RenderTarget> _renderTargets;
		private RenderTarget _renderTarget;
		private GraphicsCaps _caps;
		/// <summary>
		/// Screen id from the second constructor; when it names a screen that has a known adapter,
		/// RendererInfo uses that adapter instead of ChooseBestDevice.
		/// </summary>
		private String _overrideScreenId;
		/// <summary>
		/// Cached result of VideoMemory; zero means not yet computed, so the value is worked out
		/// again on the next read.
		/// </summary>
		private UInt32 _videoMemory;

		/// <summary>
		/// Count of live instances, changed only through Interlocked; the instance that brings it
		/// to zero disposes the shared adapter collection and the Direct3D object.
		/// </summary>
		private static Int64 _refCount;

		static object _direct3D;
		private static Dictionary<Screen, RendererInfo> _adapterDeviceCollection;
		private static List<GraphicsCard> _gfxCards;

		private uint TexBlockSizeMin = 64;

		public GraphicsProvider(bool software = false)
		{
			_software = software;

			_renderTargets = new Dictionary<Control, RenderTarget>();

			// The adapter collection is built only by the first instance, or by the first one
			// after the last disposal set it to null; later instances reuse it.
			Interlocked.Increment(ref _refCount);

			if (_adapterDeviceCollection == null)
			{
				_adapterDeviceCollection = new Dictionary<Screen, RendererInfo>();
				LoadDeviceInfo(_software);
			}
		}

		public GraphicsProvider(string screenId, bool software = false)
			: this(software)
		{
			_overrideScreenId = screenId;
		}

		/// <summary>
		/// Registers the DirectX lookup once per AppDomain, before the first instance or static
		/// member of this class is used.
		/// </summary>
		static GraphicsProvider()
		{
			SetupDirectXPath();
		}

		#region Renderer
		/// <summary>
		/// Resolves the adapter lazily on first read: the override screen if it maps to a known
		/// adapter, otherwise ChooseBestDevice, which may return null. _rendererInfo must be
		/// assigned before VideoMemory is read, because VideoMemory returns 0 while it is null.
		/// VideoMemory's fallback through AvailableTextureMemoryMB re-enters this getter and then
		/// simply gets the cached value.
		/// </summary>
		private RendererInfo RendererInfo
		{
			get
			{
				ValidateNotDisposed();

				if (_rendererInfo == null)
				{
					if (_overrideScreenId != null)
					{
						var screen = Display.ScreenFromId(_overrideScreenId);
						if (screen != null && _adapterDeviceCollection.ContainsKey(screen))
						{
							_rendererInfo = _adapterDeviceCollection[screen];
						}
					}

					if (_rendererInfo == null)
					{
						_rendererInfo = ChooseBestDevice();
					}

					GraphicsRuntime.InitialVideoMemory = VideoMemory;
				}

				return _rendererInfo;
			}
		}

		/// <summary>
		/// Swap chains are disposed before the shared adapter devices, and those devices before the
		/// Direct3D object they came from; the shared teardown runs only for the last instance.
		/// </summary>
		protected override void DisposeManaged()
		{
			if (_renderTargets != null)
			{
				foreach (var rtv in _renderTargets.Values)
				{
					rtv.Dispose();
				}
				_renderTargets = null;
			}

			if (_renderTarget != null)
			{
				_renderTarget.Dispose();
				_renderTarget = null;
			}

			var refCount = Interlocked.Decrement(ref _refCount);
			Trace.WriteLine("Rem DirectX GraphicsProviders: " + refCount);
			if (refCount == 0)
			{
				foreach (var device in _adapterDeviceCollection.Values)
				{
					device.Dispose();
				}
				_adapterDeviceCollection.Clear();
				_adapterDeviceCollection = null;

				if (_direct3D != null)
				{
					((Direct3D) _direct3D).Dispose();
					_direct3D = null;
				}
			}

			base.DisposeManaged();
		}

		/// <summary>
		/// Returns the chosen adapter's device wrapper, creating the device on first use through
		/// RendererInfo.Renderer, or null when no adapter was chosen.
		/// </summary>
		private DriverRenderer GetRenderer()
		{
			ValidateNotDisposed();
			var renderer = RendererInfo;
			if (renderer != null)
			{
				return renderer.Renderer;
			}

			return null;
		}


		/// <summary>
		/// Created on first access and held in a static field until the last provider is disposed.
		/// </summary>
		internal static Direct3D Direct3D
		{
			get
			{
				if (_direct3D == null)
				{
					_direct3D = new Direct3D();
				}

				return (Direct3D) _direct3D;
			}
		}

		/// <summary>
		/// Among adapters that support L16 volume textures, picks the one with the most memory. The
		/// strict comparison keeps the earlier adapter on a tie, and null is returned when none
		/// qualifies. Example: adapters reporting 512 and 1024 MB, both with L16, yield the 1024 MB
		/// one.
		/// </summary>
		private RendererInfo ChooseBestDevice()
		{
			if (_adapterDeviceCollection == null)
			{
				LoadDeviceInfo(_software);
			}

			RendererInfo bestDevice = null;
			uint maxMemory = 0;

			foreach (var deviceInfo in _adapterDeviceCollection.Values)
			{
				// Reading Renderer here creates a device on every adapter, not just on the one
				// finally chosen.
				var supportsL16 = DeviceSupportL16(deviceInfo.Renderer);

				// First we see if we can get better information about the card. This gives us very accurate card memory results
				UInt32 availableMemory;
				if (_gfxCards != null)
				{
					availableMemory = deviceInfo.GetVideoMemory(_gfxCards);
					// A zero result falls back to the driver's texture-memory figure.
					if (availableMemory <= 0)
					{
						availableMemory = deviceInfo.Renderer.AvailableTextureMemoryMB;
					}
				}
				else
				{
					availableMemory = deviceInfo.Renderer.AvailableTextureMemoryMB;
				}

				Trace.Write(String.Format("Adapter#{0} {1}  Available Texture Memory: {2}MB  Video Memory: {3}MB L16-Supported: {4}", deviceInfo.AdapterInformation.Adapter, deviceInfo.AdapterInformation.Details.Description, deviceInfo.Renderer.AvailableTextureMemoryMB, availableMemory, supportsL16));

				if (supportsL16 && availableMemory > maxMemory)
				{
					bestDevice = deviceInfo;
					maxMemory = availableMemory;
				}
			}

			if (bestDevice == null)
			{
				Trace.Write("Adapter not chosen!");
			}
			else
			{
				Trace.Write(String.Format("Adapter#{0} chosen.", bestDevice.AdapterInformation.Adapter));
			}

			return bestDevice;
		}

		/// <summary>
		/// Adapters whose monitor matches no Screen are left out, so the collection holds at most
		/// one entry per screen; a later adapter on the same screen replaces an earlier one. The
		/// card list is read afterwards.
		/// </summary>
		private static void LoadDeviceInfo(Boolean software)
		{
			_adapterDeviceCollection.Clear();

			foreach (var adapterInfo in Direct3D.Adapters)
			{
				var screen = ScreenFromAdapterInformation(adapterInfo);
				if (screen != null)
				{
					_adapterDeviceCollection[screen] = new RendererInfo(adapterInfo, software);
				}
			}
			_gfxCards = GraphicsCard.FromRuntime();
		}

		/// <summary>
		/// Finds the screen whose bounds, shrunk by one pixel on each side, lie inside the
		/// adapter's monitor rectangle. The first such screen wins, and null is returned when
		/// GetMonitorInfo fails or nothing fits. Example: a 1920x1080 screen at (1920,0) is tested
		/// as (1921,1,1918,1078).
		/// </summary>
		public static Screen ScreenFromAdapterInformation(AdapterInformation adapterInfo)
		{
			Screen screen = null;

			var monitorInfo = new MONITORINFO();
			// GetMonitorInfo requires cbSize to hold the structure size before the call.
			monitorInfo.cbSize = MONITORINFO.Length;
			if (NativeMethods.GetMonitorInfo(adapterInfo.Monitor, ref monitorInfo))
			{
				Rectangle rectMonitor = monitorInfo.rcMonitor.ToRectangle();

				foreach (Screen candidateScreen in Screen.AllScreens)
				{
					Rectangle candidateRect = candidateScreen.Bounds;
					candidateRect.Inflate(-1, -1);

					if (rectMonitor.Contains(candidateRect))
					{
						screen = candidateScreen;
						break;
					}
				}
			}

			return screen;
		}

		/// <summary>
		/// Asks Direct3D whether the hardware adapter can create L16 volume textures while the
		/// display uses X8R8G8B8. ObjectBase.Convert maps both 16-bit short pixel types to L16, and
		/// ChooseBestDevice skips adapters that fail this check.
		/// </summary>
		private static bool DeviceSupportL16(DriverRenderer renderer)
		{
			return Direct3D.CheckDeviceFormat(renderer.Device.Capabilities.AdapterOrdinal, DeviceType.Hardware,
				Format.X8R8G8B8, Usage.None, ResourceType.VolumeTexture, Format.L16);
		}
		#endregion

		#region XNA Setup
		/// <summary>
		/// Removing the handler before adding it keeps repeated calls from registering it twice.
		/// The DirectX folder is prepended to the process Path only when absent, so native
		/// libraries there can be located. Creating SlimDX.Result makes the runtime load SlimDX
		/// now, through the resolver if needed, and any failure here is ignored.
		/// </summary>
		public static void SetupDirectXPath()
		{
			AppDomain.CurrentDomain.AssemblyResolve -= CurrentDomain_AssemblyResolve;
			AppDomain.CurrentDomain.AssemblyResolve += CurrentDomain_AssemblyResolve;

			string path = Environment.GetEnvironmentVariable("Path");
			string baseDir = DirectXDir;
			if (!path.Contains(baseDir))
			{
				Environment.SetEnvironmentVariable("Path", baseDir + Path.PathSeparator + path);
			}

			try
			{
				AppDomain.CurrentDomain.CreateInstance("SlimDX", "SlimDX.Result");
			}
			catch (Exception)
			{}
		}

		/// <summary>
		/// Selects the x64 folder in a 64-bit process, where pointers are 8 bytes, and x86
		/// otherwise, under the folder of the assembly holding this code.
		/// </summary>
		public static string DirectXDir
		{
			get
			{
				string directory = IntPtr.Size == 8 ? @"DirectX\x64" : @"DirectX\x86";
				string path = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), directory);
				return path;
			}
		}

		/// <summary>
		/// Serves any assembly whose simple name has a matching .dll in DirectXDir, ignoring the
		/// version and culture in the request; returning null lets the normal load failure proceed.
		/// </summary>
		private static Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args)
		{
			var assemName = new AssemblyName(args.Name);
			string assemblyPath = Path.Combine(DirectXDir, assemName.Name + ".dll");
			if (File.Exists(assemblyPath))
			{
				Trace.Write("Loading Assembly: " + assemblyPath);
				return Assembly.LoadFile(assemblyPath);
			}
			return null;
		}
		#endregion

		#region IGraphicsProvider
		public override string Description
		{
			get { return "DirectX 9"; }
		}

		public override Int64 AvailableTextureMemory
		{
			get { return GetRenderer().Device.AvailableTextureMemory; }
		}

		public override Int64 AvailableTextureMemoryMB
		{
			get { return GetRenderer().AvailableTextureMemoryMB; }
		}

		/// <summary>
		/// Takes the card list's figure for the chosen adapter, or the device's texture memory when
		/// that is zero, and halves it, so 2048 becomes 1024. The value is cached once nonzero;
		/// before an adapter is chosen, or without a card list, 0 is returned and nothing is
		/// cached.
		/// </summary>
		private UInt32 VideoMemory
		{
			get
			{
				if (_videoMemory > 0)
				{
					return _videoMemory;
				}

				const uint onGPU = 2;
				if (_rendererInfo != null && _gfxCards != null)
				{
					_videoMemory = _rendererInfo.GetVideoMemory(_gfxCards);
					if (_videoMemory <= 0)
					{
						_videoMemory = (UInt32) AvailableTextureMemoryMB;
					}
					_videoMemory /= onGPU;

					return _videoMemory;
				}
				else
				{
					return 0;
				}
			}
		}

		/// <summary>
		/// Built once from the chosen adapter's device, then reused.
		/// </summary>
		public override GraphicsCaps GraphicsCaps
		{
			get { return _caps ?? (_caps = GraphicsCapsDX.FromDevice(RendererInfo.Renderer, _direct3D as Direct3D)); }
		}

		/// <summary>
		/// Binds the chosen device to this window: the window's swap chain becomes render target 0,
		/// and the viewport covers only the client area even when the shared back buffer is larger.
		/// The render target is stored on the renderer for Present. Each call wraps the same device
		/// in a new Renderer.
		/// </summary>
		public override IRenderer GetRenderer(IntPtr Hwnd)
		{
			DriverRenderer renderer = GetRenderer();
			Control control = Control.FromHandle(Hwnd);

			if (renderer != null)
			{
				RenderTarget rtv = GetRenderTarget(control);
				renderer._deviceRenderTarget = rtv;

				renderer.Device.SetRenderTarget(0, rtv.BackBuffer);
				renderer.Viewport = new Viewport(0, 0, control.ClientRectangle.Width, control.ClientRectangle.Height);
			}

			renderer.GraphicsProvider = this;
			return new Renderer(renderer);
		}

		/// <summary>
		/// Directs drawing into a texture instead of a window, so no swap chain is involved.
		/// </summary>
		public override IRenderer GetRenderer(ITexture2D renderTarget)
		{
			DriverRenderer renderer = GetRenderer();
			if (renderer != null)
			{
				renderer.SetRenderTarget(renderTarget);
			}

			renderer.GraphicsProvider = this;
			return new Renderer(renderer);
		}

		/// <summary>
		/// In shared mode the single swap chain only grows: after 800x600, a 1024x500 client area
		/// gives 1024x600, and smaller windows reuse it. In per-control mode each control gets its
		/// own swap chain, recreated whenever its stored size differs from the control's Width and
		/// Height.
		/// </summary>
		private RenderTarget GetRenderTarget(Control control)
		{
			ValidateNotDisposed();

			if (_shareRenderTarget)
			{
				if (_renderTarget == null)
				{
					_renderTarget = new RenderTarget(CreateSwapChain(control));
				}
				else
				{
					SurfaceDescription desc = _renderTarget.Description;
					if (desc.Width < control.ClientRectangle.Width || desc.Height < control.ClientRectangle.Height)
					{
						_renderTarget.Dispose();
						_renderTarget = new RenderTarget(CreateSwapChain(control, Math.Max(desc.Width, control.ClientRectangle.Width), Math.Max(desc.Height, control.ClientRectangle.Height)));
					}
				}

				return _renderTarget;
			}

			if (!_renderTargets.ContainsKey(control))
			{
				_renderTargets.Add(control, new RenderTarget(CreateSwapChain(control)));
			}

			SurfaceDescription targetDesc = _renderTargets[control].Description;
			if (targetDesc.Width != control.Width || targetDesc.Height != control.Height)
			{
				_renderTargets[control].Dispose();
				_renderTargets[control] = new RenderTarget(CreateSwapChain(control));
			}

			return _renderTargets[control];
		}

		private SwapChain CreateSwapChain(Control owner)
		{
			return CreateSwapChain(owner, owner.ClientRectangle.Width, owner.ClientRectangle.Height);
		}

		/// <summary>
		/// Windowed swap chain on the shared device with one X8R8G8B8 back buffer, no depth buffer,
		/// the Discard swap effect and immediate presentation that does not wait for vertical sync.
		/// </summary>
		private SwapChain CreateSwapChain(Control owner, int width, int height)
		{
			PresentParameters presentParameters = new PresentParameters();
			presentParameters.Windowed = true;
			presentParameters.DeviceWindowHandle = owner.Handle;
			presentParameters.SwapEffect = SwapEffect.Discard;
			presentParameters.BackBufferFormat = Format.X8R8G8B8;
			presentParameters.BackBufferWidth = width;
			presentParameters.BackBufferHeight = height;
			presentParameters.PresentationInterval = PresentInterval.Immediate;
			presentParameters.EnableAutoDepthStencil = false;
			presentParameters.BackBufferCount = 1;

			return new SwapChain(GetRenderer().Device, presentParameters);
		}

		public override IVertexList3D CreateVertexList3D(DrawingType type)
		{
			return new VertexList3D { DrawingType = type };
		}

		public override IVertexList4D CreateVertexList4D(DrawingType type)
		{
			return new VertexList4D { DrawingType = type };
		}

		public override IVertexList6D CreateVertexList6D(DrawingType type)
		{
			return new VertexList6D { DrawingType = type };
		}

		public override ITexture2D CreateSingleTexture2D(PixelRegion block, int levelCount)
		{
			return new Texture2D(block, GetRenderer().Device, GraphicsCaps, levelCount);
		}

		/// <summary>
		/// Splits the region into pieces the device caps allow and builds one texture per piece, in
		/// the order Divide returns them.
		/// </summary>
		public override IEnumerable<ITexture2D> CreateTextures2D(PixelRegion block, Int32 levelCount)
		{
			List<ITexture2D> results = new List<ITexture2D>();

			foreach (var region in block.Divide(GraphicsCaps))
			{
				results.Add(new Texture2D(region, GetRenderer().Device, GraphicsCaps, levelCount));
			}

			return results;
		}

		public override ITexture3D CreateSingleTexture3D(PixelRegion block, int levelCount)
		{
			return new Texture3D(block, GetRenderer().Device, GraphicsCaps, levelCount);
		}

		/// <summary>
		/// Splits the volume so that each piece fits the memory limit as well as the caps, then
		/// builds one texture per piece.
		/// </summary>
		public override IEnumerable<ITexture3D> CreateTextures3D (PixelRegion regionblock, int levelCount)
		{
			var results = new List<ITexture3D>();

			// If the calling code is requesting a maximum size, calling GraphicsRuntime.FreeVideoMemory may return
			// very small values which will make it impossible to create a Texture3D. If there is not enough memory
			// to create a Texture3D, we will let it blow up. So to prevent that from happening, we'll ensure the
			// value given for if the region is too big is at least 64 MB.
			UInt32 max = Math.Max(GraphicsRuntime.FreeVideoMemory, TexBlockSizeMin);

			var regions = (max > 0) ?
					regionblock.Divide(this.GraphicsCaps, max) :
					regionblock.Divide(this.GraphicsCaps);
			foreach (var block in regions)
			{
				results.Add(new Texture3D(block, GetRenderer().Device, GraphicsCaps, levelCount));
			}

			return results;
		}
		#endregion

		/// <summary>
		/// Copies the top-left, client-sized part of the swap chain recorded by the last
		/// GetRenderer(IntPtr) call onto the window, clipped to the control's Region when it has
		/// one. Only a device-lost result starts recovery; other Direct3D9 errors are caught and
		/// dropped.
		/// </summary>
		public override void Present(IntPtr Hwnd)
		{
			try
			{
				Control control = Control.FromHandle(Hwnd);
				SwapChain chain = GetRenderer()._deviceRenderTarget.SwapChain;
				Rectangle destArea = control.ClientRectangle;
				Rectangle sourceArea = new Rectangle(0, 0, destArea.Width, destArea.Height);

				if (control.Region == null)
				{
					chain.Present(SlimDX.Direct3D9.Present.None, sourceArea, destArea, control.Handle);
				}
				else
				{
					chain.Present(SlimDX.Direct3D9.Present.None, sourceArea, destArea, control.Handle, control.Region);
				}
			}
			catch (Direct3D9Exception ex)
			{
				if (ex.ResultCode == ResultCode.DeviceLost)
				{
					HandleDeviceLoss();
				}
			}
		}

		/// <summary>
		/// All swap chains are released first, because Direct3D 9 will not reset a device while
		/// additional swap chains exist; new ones are made on the next GetRenderer(IntPtr). Reset
		/// is tried only when the device reports DeviceNotReset, and a failed reset is ignored.
		/// OnResetDevice runs either way, so recovery may repeat on a later Present.
		/// </summary>
		private void HandleDeviceLoss()
		{
			foreach (var rtv in _renderTargets.Values)
			{
				rtv.Dispose();
			}
			_renderTargets.Clear();

			if (_renderTarget != null)
			{
				_renderTarget.Dispose();
				_renderTarget = null;
			}

			OnLostDevice();

			DriverRenderer renderer = GetRenderer();
			if (renderer != null && renderer.Device.TestCooperativeLevel() == ResultCode.DeviceNotReset)
			{
				try
				{
					renderer.Reset(RendererInfo.PresentParameters);
				}
				catch (Direct3D9Exception)
				{
				}
			}

			OnResetDevice();
		}

		/// <summary>
		/// Forwards the notice to the device wrapper before the base class handles it.
		/// </summary>
		protected override void OnLostDevice()
		{
			GetRenderer().OnLostDevice();
			base.OnLostDevice();
		}

		protected override void OnResetDevice()
		{
			GetRenderer().OnResetDevice();
			base.OnResetDevice();
		}

		public override String WrapperName
		{
			get { return Assembly.GetAssembly(typeof(Direct3D)).GetName().Name; }
		}

		public override String WrapperVersion
		{
			get { return Assembly.GetAssembly(typeof(Direct3D)).GetName().Version.ToString(); }
		}

		public override String UnmanagedName
		{
			get { return "Microsoft DirectX 9"; }
		}

		/// <summary>
		/// Reads the DirectX version string from the local machine registry and maps known strings
		/// to release names; several releases appear under two string forms. An unknown string is
		/// returned unchanged, and a missing key or value gives an empty string.
		/// </summary>
		public override String UnmanagedVersion
		{
			get
			{
				RegistryKey LocalMachine = Registry.LocalMachine;
				LocalMachine = LocalMachine.OpenSubKey("Software\\Microsoft\\DirectX");
				if (LocalMachine != null)
				{
					String verStr = (String)LocalMachine.GetValue("Version");
					if (verStr != null)
					{
						switch (verStr)
						{
							case "4.02.0095":
								return "1.0";
							case "4.03.00.1096":
								return "2.0";
							case "4.04.0068":
							case "4.04.0069":
								return "3.0";
							case "4.05.00.0155":
							case "4.05.01.1721":
							case "4.05.01.1998":
								return "5.0";
							case "4.06.02.0436":
								return "6.0";
							case "4.07.00.0700":
								return "7.0";
							case "4.07.00.0716":
								return "7.0a";
							case "4.08.00.0400":
								return "8.0";
							case "4.08.01.0881":
							case "4.08.01.0810":
								return "8.1";
							case "4.09.0000.0900":
							case "4.09.00.0900":
								return "9.0";
							case "4.09.0000.0901":
							case "4.09.00.0901":
								return "9.0a";
							case "4.09.0000.0902":
							case "4.09.00.0902":
								return "9.0b";
							case "4.09.00.0904":
							case "4.09.0000.0904":
								return "9.0c";
							default:
								return verStr;
						}
					}
				}
				return "";
			}
		}

		/// <summary>
		/// Emits a named white marker for graphics profiling tools through SlimDX's Performance
		/// class.
		/// </summary>
		public static void SetMarker(String name)
		{
			Performance.SetMarker(new Color4(1.0f, 1.0f, 1.0f, 1.0f), name);
		}
	}
}
