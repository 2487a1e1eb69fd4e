/*
 * Creates one Direct3D 9 device for a given adapter, bound to a hidden 1x1 control, and resets it
 * after it has been lost. The constructor only fills in the presentation parameters. GetDevice
 * creates the device on its first call and, when the caller reports a loss, calls Reset, which
 * raises DeviceLostEvent before the device reset and DeviceResetEvent after it. The static members
 * find a DirectX folder beside the executing assembly that matches the process bitness. They put
 * that folder at the front of the process Path and load unresolved assemblies from it.
 */
using System;
using System.Linq;
using SlimDX.Direct3D9;
using System.Windows.Forms;
using System.Reflection;
using System.IO;
using System.Diagnostics;

namespace Meltavex.Applications.PacsViewer.DicomViewer
{
    public class DeviceControl
    {
        private Control _control;
        private Device _device;
        private PresentParameters _deviceParams;
        private Capabilities _deviceCapabilities;
        private int _adapter;
        private Direct3D _direct3D;
        public EventHandler DeviceLostEvent;
        public EventHandler DeviceResetEvent;


        public DeviceControl(Direct3D direct3D, int adapter)
        {
            // The device needs a window handle; this parentless 1x1 control supplies it, and its
            // 1x1 size becomes the back buffer size below.
            _control = new Control("", 0, 0, 1, 1);
            _direct3D = direct3D;
            _adapter = adapter;

            _deviceParams = new PresentParameters();
            _deviceParams.Windowed = true;
            _deviceParams.DeviceWindowHandle = _control.Handle;
            _deviceParams.SwapEffect = SwapEffect.Discard;
            _deviceParams.BackBufferFormat = Format.X8R8G8B8;
            _deviceParams.BackBufferWidth = _control.Width;
            _deviceParams.BackBufferHeight = _control.Height;
            // Immediate presentation does not wait for the vertical retrace.
            _deviceParams.PresentationInterval = PresentInterval.Immediate;
            // No depth or stencil buffer is created along with the device.
            _deviceParams.EnableAutoDepthStencil = false;
        }

        public Device GetDevice(bool deviceLost)
        {
            if (_device == null)
            {
                CreateDevice();
                // A device that was just created is not lost, so the caller's flag is cleared and
                // Reset is skipped.
                deviceLost = false;
            }

            if (deviceLost)
            {
                Reset();
            }

            return _device;
        }

        public void Reset()
        {
            // Only a device that reports DeviceNotReset is reset and raises the events; a device
            // that is still lost or already working is left as it is.
            if (_device.TestCooperativeLevel() == ResultCode.DeviceNotReset)
            {

                // Subscribers hear of the loss before Reset, because Direct3D 9 requires
                // default-pool resources to be released before a device can be reset.
                if (DeviceLostEvent != null)
                {
                    DeviceLostEvent(this, EventArgs.Empty);
                }

                _device.Reset(_deviceParams);

                if (DeviceResetEvent != null)
                {
                    DeviceResetEvent(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Null until GetDevice first creates the device.
        /// </summary>
        public Capabilities DeviceCapabilities
        {
            get
            {
                return _deviceCapabilities;

            }
        }

        private void CreateDevice()
        {
            _deviceCapabilities = _direct3D.GetDeviceCaps(_adapter, DeviceType.Hardware);

            // Software vertex processing is the fallback; the hardware caps of the adapter can
            // raise it below.
            CreateFlags createFlags = CreateFlags.SoftwareVertexProcessing; // Set default settings
            if ((_deviceCapabilities.DeviceCaps & DeviceCaps.HWTransformAndLight) != 0)
            {
                createFlags = CreateFlags.HardwareVertexProcessing;
                System.Diagnostics.Trace.WriteLine("Using Hardware Vertex Processing");
            }

            if ((_deviceCapabilities.DeviceCaps & DeviceCaps.PureDevice) != 0)
            {
                createFlags = createFlags | CreateFlags.PureDevice;
                System.Diagnostics.Trace.WriteLine("Using Pure Device");
            }

            // Multithreaded makes Direct3D guard the device against calls from several threads.
            createFlags = createFlags | CreateFlags.Multithreaded;
            _device = new Device(_direct3D, _adapter, DeviceType.Hardware, _control.Handle, createFlags, _deviceParams);
        }

        public static string DirectXDir
        {
            get
            {
                // IntPtr.Size is 8 in a 64-bit process and 4 in a 32-bit one, so a 64-bit process
                // gets DirectX\x64 next to the executing assembly.
                string subFolder = IntPtr.Size == 8 ? @"DirectX\x64" : @"DirectX\x86";
                return Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), subFolder);
            }
        }

        public static void SetupDirectXPath()
        {

            // Removing the handler before adding it keeps it registered only once, even when this
            // method runs several times.
            AppDomain.CurrentDomain.AssemblyResolve -= CurrentDomain_AssemblyResolve;
            AppDomain.CurrentDomain.AssemblyResolve += CurrentDomain_AssemblyResolve;

            string path = Environment.GetEnvironmentVariable("Path");
            // The folder is prepended only when its text is not already in Path, so repeated calls
            // do not grow the variable; only this process's environment changes.
            if (!path.Contains(DirectXDir))
            {
                Environment.SetEnvironmentVariable("Path", DirectXDir + ";" + path);
            }
        }
        static Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args)
        {
            AssemblyName assemblyName = new AssemblyName(args.Name);
            // Only the simple name from the display name is used, so for example a request for
            // SlimDX looks for SlimDX.dll in DirectXDir, whatever version was asked for.
            string path = Path.Combine(DirectXDir, assemblyName.Name + ".dll");

            if (File.Exists(path))
            {
                Trace.Write("Loading Assembly: " + path);
                return Assembly.LoadFile(path);
            }
            else
            {
                Trace.Write("Unable to Find Assembly: " + path);
                // Returning null lets the runtime go on to report the load failure in the usual
                // way.
                return null;
            }
        }

    }
}
