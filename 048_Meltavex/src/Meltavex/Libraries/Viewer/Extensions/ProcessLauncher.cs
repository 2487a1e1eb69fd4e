/*
 * Starts an executable through the Win32 CreateProcess call with no console window and at normal
 * priority. StartProcess quotes the executable path, appends the parameters, prepares startup info
 * and two security attribute blocks, then calls CreateProcess. If the call fails, the last Win32
 * error code becomes a Win32Exception.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace Meltavex.Libraries.Viewer.Extensions
{
    public static class ProcessLauncher
    {
        /// <summary>
        /// SetLastError lets Marshal.GetLastWin32Error read the failure code after this returns
        /// false.
        /// </summary>
        [DllImport("kernel32.dll", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool CreateProcess(
           string lpApplicationName,
           string lpCommandLine,
           ref SECURITY_ATTRIBUTES lpProcessAttributes,
           ref SECURITY_ATTRIBUTES lpThreadAttributes,
           [MarshalAs(UnmanagedType.Bool)]
             bool bInheritHandles,
           uint dwCreationFlags,
           IntPtr lpEnvironment,
           string lpCurrentDirectory,
           [In] ref STARTUPINFO lpStartupInfo,
           out PROCESS_INFORMATION lpProcessInformation);

        public static void StartProcess(string executable, string commandLineParams)
        {
            // Quoting keeps an executable path with spaces as one token, while the parameters
            // follow unquoted after one space; for example C:\My App\x.exe with -a becomes "C:\My
            // App\x.exe" -a.
            string lpCommandLine = "\"" + executable + "\"" + " " + commandLineParams;
            PROCESS_INFORMATION pi = new PROCESS_INFORMATION();
            STARTUPINFO si = new STARTUPINFO();
            SECURITY_ATTRIBUTES sa = new SECURITY_ATTRIBUTES();
            SECURITY_ATTRIBUTES sa2 = new SECURITY_ATTRIBUTES();
                      
            // Only the length is set, so there is no security descriptor and the handles are not
            // inheritable.
            sa.nLength = Marshal.SizeOf(sa);
            sa2.nLength = Marshal.SizeOf(sa2);

            // CREATE_NO_WINDOW | NORMAL_PRIORITY_CLASS
            if (!CreateProcess(null, lpCommandLine, ref sa, ref sa2, false,
                               0x08000000u | 0x00000020u,
                               IntPtr.Zero, null, ref si, out pi))
            {
                // The exception carries the Win32 error code saved by the failed CreateProcess
                // call.
                throw new Win32Exception(Marshal.GetLastWin32Error());
            }
           
            return;
        }


        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct STARTUPINFO
        {
            int cb;
            string lpReserved;
            string lpDesktop;
            string lpTitle;
            int dwX;
            int dwY;
            int dwXSize;
            int dwYSize;
            int dwXCountChars;
            int dwYCountChars;
            int dwFillAttribute;
            int dwFlags;
            short wShowWindow;
            short cbReserved2;
            IntPtr lpReserved2;
            IntPtr hStdInput;
            IntPtr hStdOutput;
            IntPtr hStdError;
        }

        public struct SECURITY_ATTRIBUTES
        {
            public int nLength;
            public IntPtr lpSecurityDescriptor;
            public int bInheritHandle;
        }

        /// <summary>
        /// CreateProcess fills this with the new process and thread handles and ids, but
        /// StartProcess does not read them.
        /// </summary>
        internal struct PROCESS_INFORMATION
        {
            IntPtr hProcess;
            IntPtr hThread;
            int dwProcessId;
            int dwThreadId;
        }
    }
}
