/*
 * Holds one Direct3D adapter's information and lazily creates both its device, wrapped in a
 * DriverRenderer, and its default present parameters. A hidden 1x1 control placed just inside the
 * adapter's screen serves as the device window, so the device exists without any visible window.
 * GraphicsProvider keeps one instance per screen, chooses among them, and asks them for video
 * memory figures.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows.Forms;
using Meltavex.PACS.Graphics.Hardware;
using Meltavex.PACS.Graphics.Win32;
using SlimDX;
using SlimDX.Direct3D9;
using Device = SlimDX.Direct3D9.Device;

namespace Meltavex.PACS.Graphics.DirectX9
{
	class RendererInfo : ObjectBase
	{
		private bool _software;
		private AdapterInformation _adapterInfo;
		private DriverRenderer _renderer;
		private PresentParameters _presentParameters;
		private Control _deviceControl;

		internal RendererInfo(AdapterInformation adapterInfo, bool software = false)
		{
			if (adapterInfo == null)
			{
				throw new ArgumentNullException("adapterInfo");
			}

			_software = software;
			_adapterInfo = adapterInfo;

			var screen = DriverRenderer.ScreenFromAdapterInformation(this.AdapterInformation);
			// The control sits one pixel inside the screen's top-left corner: a screen at (1920,0)
			// gives a 1x1 control at (1921,1).
			_deviceControl = new Control("", screen.Bounds.X+1, screen.Bounds.Y + 1, 1, 1);
		}

		internal AdapterInformation AdapterInformation
		{
			get
			{
				ValidateNotDisposed();
				return _adapterInfo;
			}
		}

		/// <summary>
		/// The device is created on first read, and the same wrapper is returned after that until
		/// disposal.
		/// </summary>
		internal DriverRenderer Renderer
		{
			get
			{
				ValidateNotDisposed();

				if (_renderer == null)
				{
					_renderer = CreateRenderer();
				}

				return _renderer;
			}
		}

		internal PresentParameters PresentParameters
		{
			get
			{
				ValidateNotDisposed();

				if (_presentParameters == null)
				{
					_presentParameters = CreateDefaultPresentParameters();
				}

				return _presentParameters;
			}
			// Replaced parameters are used by the next Reset; null is refused.
			set
			{
				ValidateNotDisposed();

				if (value == null)
				{
					throw new ArgumentNullException("value");
				}

				_presentParameters = value;
			}
		}

		/// <summary>
		/// The device is disposed before the control whose handle serves as its window.
		/// </summary>
		protected override void DisposeManaged()
		{
			if (_renderer != null)
			{
				_renderer.Dispose();
				_renderer = null;
			}

			if (_deviceControl != null)
			{
				_deviceControl.Dispose();
				_deviceControl = null;
			}

			base.DisposeManaged();
		}

		/// <summary>
		/// The back buffer matches the hidden control, 1x1 pixels; GraphicsProvider draws to
		/// windows through separate swap chains.
		/// </summary>
		private PresentParameters CreateDefaultPresentParameters()
		{
			var parameters = new PresentParameters
			                 {
				                 Windowed = true,
				                 DeviceWindowHandle = _deviceControl.Handle,
				                 SwapEffect = SwapEffect.Discard,
				                 BackBufferFormat = Format.X8R8G8B8,
				                 BackBufferWidth = _deviceControl.Width,
				                 BackBufferHeight = _deviceControl.Height,
				                 PresentationInterval = PresentInterval.Immediate,
				                 EnableAutoDepthStencil = false,
			                 };

			return parameters;
		}

		/// <summary>
		/// A software provider uses the Reference device type. Vertex processing is hardware when
		/// the caps report hardware transform and lighting, otherwise software. PureDevice is added
		/// when reported, and Multithreaded is always added.
		/// </summary>
		private DriverRenderer CreateRenderer()
		{
			var deviceType = this._software ? DeviceType.Reference : DeviceType.Hardware;
			var ordinal = AdapterInformation.Adapter;
			var d3d = DriverRenderer.Direct3D;

			var devicecaps = d3d.GetDeviceCaps(ordinal, deviceType);
			var createFlags = CreateFlags.SoftwareVertexProcessing;
			if ((devicecaps.DeviceCaps & DeviceCaps.HWTransformAndLight) != 0)
			{
				createFlags = CreateFlags.HardwareVertexProcessing;
				Trace.WriteLine("Using Hardware Vertex Processing");
			}

			if ((devicecaps.DeviceCaps & DeviceCaps.PureDevice) != 0)
			{
				createFlags |= CreateFlags.PureDevice;
				Trace.WriteLine("Using Pure Device");
			}

			createFlags |= CreateFlags.Multithreaded;

			// Reading PresentParameters here creates the defaults if none have been set.
			var device = new Device(d3d, ordinal, deviceType, _deviceControl.Handle, createFlags, new[] { PresentParameters });
			return new DriverRenderer(device);
		}

		/// <summary>
		/// Does nothing until the device has been created.
		/// </summary>
		public void Reset()
		{
			if (_renderer != null)
			{
				_renderer.Device.Reset(new[] { this.PresentParameters });
			}
		}

		/// <summary>
		/// Starts from the device's texture-memory figure and replaces it with the memory of any
		/// card whose name and driver version match this adapter; if several match, the last one
		/// wins. Example: a matching card with 2147483648 bytes yields 2048.
		/// </summary>
		public UInt32 GetVideoMemory(List<GraphicsCard> gfxCards)
		{
			uint mem = (UInt32) this.Renderer.AvailableTextureMemoryMB;

			var adapterDetails = this.AdapterInformation.Details;
			gfxCards.ForEach(delegate(GraphicsCard card)
			{
				if (card.Name == adapterDetails.Description  &&  card.DriverVersion == adapterDetails.DriverVersion.ToString())
				{
					mem = card.Memory;
				}
			});

			return mem / 1024 / 1024; // convert to MB
		}
	}
}
