using System;
using System.Collections.Generic;
using System.Management;
using System.Xml.Serialization;
using Microsoft.Win32;
using Meltavex.PACS.Graphics.Win32;

namespace Meltavex.PACS.Graphics.Hardware
{
    /// <summary>
    /// A snapshot of this machine's hardware. It is XML-serializable, and the list properties are
    /// read-only and filled in place.
    /// </summary>
    [Serializable]
    public class Computer
    {
        /// <summary>
        /// Gets or sets the machine's full name.
        /// </summary>
        /// <value>The machine's full name.</value>
        [XmlAttribute]
        public string Name { get; set; }

        // ///////////////////////////////////////////////////////////////////
        /// <summary>
        /// The processor's listed name.
        /// </summary>
        [XmlAttribute]
        public string Cpu { get; set; }

        // ///////////////////////////////////////////////////////////////////
        /// <summary>
        /// The MHz of the processor as reported by Windows.
        /// </summary>
        [XmlAttribute]
        public int MHz { get; set; }

        // ///////////////////////////////////////////////////////////////////
        /// <summary>
        /// The number of CPUs that the machine has.
        /// </summary>
        [XmlAttribute]
        public int CpuCount { get; set; }

        // ///////////////////////////////////////////////////////////////////
        /// <summary>
        /// Total number of bytes of RAM on the machine.
        /// </summary>
        [XmlAttribute]
        public ulong MemoryBytes { get; set; }

        /// <summary>
        /// The operating system version.
        /// </summary>
        /// <value>The operating system version.</value>
        [XmlAttribute]
        public string Os { get; set; }

        /// <summary>
        /// The OS bitness.
        /// </summary>
        /// <value>The OS bitness.</value>
        [XmlAttribute]
        public bool Os64 { get; set; }

        // ///////////////////////////////////////////////////////////////////
        /// <summary>
        /// The application bitness.
        /// </summary>
        /// <value>The application bitness.</value>
        [XmlAttribute]
        public bool App64 { get; set; }

        /// <summary>
        /// The DotNet version.
        /// </summary>
        /// <value>The DotNet version.</value>
        [XmlAttribute]
        public string DotNet { get; set; }

        /// <summary>
        /// Displays are not serialized here. They appear in XML nested under each GraphicsCard.
        /// </summary>
        private List<Display> _displays = new List<Display>();
        /// <summary>
        /// A list of attached displays that our engine supports.
        /// </summary>
        /// <value>A list of attached displays that our engine supports.</value>
        [XmlIgnore]
        public List<Display> Displays {
            get {
                return _displays;
            }
        }

        private List<GraphicsCard> _graphicsCards = new List<GraphicsCard>();
        /// <summary>
        /// List of graphics cards.
        /// </summary>
        /// <value>List of graphics cards.</value>
        [XmlElement("GraphicsCard")]
        public List<GraphicsCard> GraphicsCards {
            get {
                return _graphicsCards;
            }
        }

        private List<RendererLibrary> _renderers = new List<RendererLibrary>();
        /// <summary>
        /// List of supported renderers
        /// </summary>
        /// <value>List of supported renderers</value>
        [XmlElement("Renderer")]
        public List<RendererLibrary> Renderers {
            get {
                return _renderers;
            }
        }

        /// <summary>
        /// Create this object for this machine.
        /// </summary>
        /// <returns>The runtime.</returns>
        public static Computer FromRuntime(bool loadRenderers = true, bool forceSoftware = false) {
            Computer result = new Computer();

            result.Name = System.Environment.MachineName;

            result.Os = System.Environment.OSVersion.ToString();

            result.App64 = System.IntPtr.Size == 8;
            // A 64-bit process implies a 64-bit OS. A 32-bit process on a 64-bit OS runs under
            // WOW64, which IsWow64Process reports.
            if (result.App64) {
                result.Os64 = true;
            }
            else {
                bool isWow64 = false;
                NativeMethods.IsWow64Process(System.Diagnostics.Process.GetCurrentProcess().Handle, out isWow64);
                result.Os64 = isWow64;
            }

            result.DotNet = System.Environment.Version.ToString();

            result.CpuCount = System.Environment.ProcessorCount;

            RegistryKey key = Registry.LocalMachine;
            // Only the first processor's entry is read. Name and speed are taken to be the same
            // for all processors.
            key = key.OpenSubKey("HARDWARE\\DESCRIPTION\\System\\CentralProcessor\\0");
            result.Cpu = (string)key.GetValue("ProcessorNameString");
            // ~MHz is stored as a DWORD, so the value unboxes as int.
            result.MHz = (int)key.GetValue("~MHz");

            MEMORYSTATUSEX ms = NativeMethods.GetMemoryStatusEx();
            result.MemoryBytes = ms.ullTotalPhys;

            // Load the graphics cards
            result.GraphicsCards.AddRange(GraphicsCard.FromRuntime());

            // Load the displays
            result.Displays.AddRange(Display.FromRuntime());

            // Connect displays with graphics cards
            foreach (Display display in result.Displays) {
                foreach (GraphicsCard gc in result.GraphicsCards) {
                    // A display with no PnpId is never linked to a card.
                    if (!string.IsNullOrEmpty(display.PnpId)) {
                        // A display belongs to the card whose PnpId begins with the display's
                        // PnpId. The break links each display to the first matching card only.
                        if (gc.PnpId.StartsWith(display.PnpId)) {
                            gc.Displays.Add(display);
                            break;
                        }
                    }
                }
            }

            // Renderers
            RendererLibrary rl;

            // Renderer libraries are probed in this order, and a library that yields null is left
            // out.
            rl = RendererLibrary.FromAssembly("NovaPacs.Graphics.DirectX11", loadRenderers, forceSoftware);
            if (rl != null) {
                result.Renderers.Add(rl);
            }

            rl = RendererLibrary.FromAssembly("NovaPacs.Graphics.OpenGL2", loadRenderers, forceSoftware);
            if (rl != null) {
                result.Renderers.Add(rl);
            }

            rl = RendererLibrary.FromAssembly("NovaPacs.Graphics.OpenGLtk", loadRenderers, forceSoftware);
            if (rl != null) {
                result.Renderers.Add(rl);
            }

            result.Renderers.Add(RendererLibrary.FromAssembly("NovaPacs.Graphics.DirectX9", loadRenderers, forceSoftware));

            return result;
        }

        /// <summary>
        /// Gets the total number of graphics cards for this computer.
        /// </summary>
        /// <returns>The total number of graphics card.</returns>
        public int GetTotalCards() {
            // Only cards driving at least one display are counted.
            int result = 0;

            foreach (GraphicsCard gc in GraphicsCards) {
                if (gc.Displays.Count > 0) {
                    result++;
                }
            }

            return result;
        }
    }
}
