using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;

namespace Meltavex.Instrumentation
{
    /// <summary>
    /// Watches the memory of the machine and of this process on a timer and raises
    /// MemoryStatusUpdated whenever the status changes. The status is Critical or Warning when
    /// the machine's memory load or the share of the process's address space in use passes the
    /// thresholds below, and Normal otherwise.
    /// </summary>
    public class MemoryMonitor : IDisposable
    {
        /// <summary>
        /// Every "all is well" name the callers use stands for the same value.
        /// </summary>
        public enum MemoryStatus
        {
            Normal = 0,
            Good = Normal,
            Ok = Normal,
            VmeGreen = Normal,
            Warning,
            Critical
        }

        /// <summary>
        /// How well the machine is equipped to hold images; Good is High.
        /// </summary>
        public enum SystemQuality
        {
            Unknown = 0,
            Low,
            Medium,
            High,
            Good = High
        }

        public delegate void MemoryStatusUpdatedHandler(MemoryMonitor sender, MemoryStatus status);

        private const int WarningLoadPercent = 85;
        private const int CriticalLoadPercent = 95;
        private const int WarningVirtualPercent = 75;
        private const int CriticalVirtualPercent = 90;
        private static readonly TimeSpan CheckInterval = TimeSpan.FromSeconds(1);

        private readonly Timer _timer;
        private MemoryStatus _currentMemoryStatus = MemoryStatus.Normal;

        public event MemoryStatusUpdatedHandler MemoryStatusUpdated;

        public MemoryMonitor()
        {
            _timer = new Timer(OnCheck, null, TimeSpan.Zero, CheckInterval);
        }

        public MemoryStatus CurrentMemoryStatus
        {
            get { return _currentMemoryStatus; }
        }

        /// <summary>
        /// Bytes of physical memory this process uses.
        /// </summary>
        public long WorkingSet
        {
            get
            {
                using (Process process = Process.GetCurrentProcess())
                {
                    return process.WorkingSet64;
                }
            }
        }

        /// <summary>
        /// Bytes of address space this process uses.
        /// </summary>
        public long VirtualMemorySize
        {
            get
            {
                using (Process process = Process.GetCurrentProcess())
                {
                    return process.VirtualMemorySize64;
                }
            }
        }

        /// <summary>
        /// Percent of the machine's physical memory in use.
        /// </summary>
        public static int MemoryLoad
        {
            get { return (int)ReadStatus().MemoryLoad; }
        }

        public static ulong TotalPhysicalMemory
        {
            get { return ReadStatus().TotalPhys; }
        }

        /// <summary>
        /// Size of the address space a process may use.
        /// </summary>
        public static ulong TotalVirtualMemory
        {
            get { return ReadStatus().TotalVirtual; }
        }

        public void Dispose()
        {
            _timer.Dispose();
        }

        private void OnCheck(object state)
        {
            MemoryStatus status = ComputeStatus();
            if (status != _currentMemoryStatus)
            {
                _currentMemoryStatus = status;
                MemoryStatusUpdatedHandler handler = MemoryStatusUpdated;
                if (handler != null)
                {
                    handler(this, status);
                }
            }
        }

        private MemoryStatus ComputeStatus()
        {
            MemoryStatusEx memory = ReadStatus();
            double virtualPercent = memory.TotalVirtual == 0 ? 0 : 100.0 * VirtualMemorySize / memory.TotalVirtual;

            if (memory.MemoryLoad >= CriticalLoadPercent || virtualPercent >= CriticalVirtualPercent)
            {
                return MemoryStatus.Critical;
            }
            if (memory.MemoryLoad >= WarningLoadPercent || virtualPercent >= WarningVirtualPercent)
            {
                return MemoryStatus.Warning;
            }
            return MemoryStatus.Normal;
        }

        /// <summary>
        /// Asks Windows for the memory figures; where kernel32 is absent (Mono on Linux) they are
        /// read from /proc/meminfo, with the address space of the process's word size.
        /// </summary>
        private static MemoryStatusEx ReadStatus()
        {
            MemoryStatusEx memory = new MemoryStatusEx();
            memory.Length = (uint)Marshal.SizeOf(typeof(MemoryStatusEx));
            try
            {
                if (GlobalMemoryStatusEx(ref memory))
                {
                    return memory;
                }
            }
            catch (DllNotFoundException)
            {
            }
            catch (EntryPointNotFoundException)
            {
            }

            memory = new MemoryStatusEx();
            ulong total = 0;
            ulong available = 0;
            foreach (string line in File.ReadAllLines("/proc/meminfo"))
            {
                string[] parts = line.Split(new[] { ' ', ':' }, StringSplitOptions.RemoveEmptyEntries);
                if (parts.Length >= 2 && parts[0] == "MemTotal")
                {
                    total = ulong.Parse(parts[1]) * 1024;
                }
                else if (parts.Length >= 2 && parts[0] == "MemAvailable")
                {
                    available = ulong.Parse(parts[1]) * 1024;
                }
            }
            memory.TotalPhys = total;
            memory.AvailPhys = available;
            memory.MemoryLoad = total == 0 ? 0 : (uint)(100 * (total - available) / total);
            memory.TotalVirtual = IntPtr.Size == 8 ? 1UL << 47 : 1UL << 31;
            return memory;
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct MemoryStatusEx
        {
            public uint Length;
            public uint MemoryLoad;
            public ulong TotalPhys;
            public ulong AvailPhys;
            public ulong TotalPageFile;
            public ulong AvailPageFile;
            public ulong TotalVirtual;
            public ulong AvailVirtual;
            public ulong AvailExtendedVirtual;
        }

        [DllImport("kernel32.dll", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool GlobalMemoryStatusEx(ref MemoryStatusEx buffer);
    }
}
