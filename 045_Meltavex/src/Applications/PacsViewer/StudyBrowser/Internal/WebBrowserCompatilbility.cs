/*
 * Adds and removes a per-user registry value that sets browser emulation for the running program,
 * keyed by the process name plus ".exe". CheckBrowserEmulation writes the value under
 * HKEY_CURRENT_USER. RemoveBrowserKey deletes it from the path chosen by GetBrowserKeyPath, which
 * depends on the process bitness and on whether kernel32 exports IsWow64Process. The two imported
 * kernel32 functions serve only that export check.
 */
using System;
using System.Runtime.InteropServices;
using System.Diagnostics;
using Microsoft.Win32;

namespace Meltavex.Applications.PacsViewer.StudyBrowser.Internal
{
    class WebBrowserCompatilbility
    {
        [DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Ansi)]
        private static extern IntPtr GetProcAddress(IntPtr hModule, String methodName);

        [DllImport("kernel32.dll", CharSet = CharSet.Auto)]
        static extern IntPtr GetModuleHandle(String moduleName);

        // Configure the Registry Keys for Browser Emulation to tell IE that we want a higher version than IE 7

        public static void CheckBrowserEmulation()
        {
            // Registry.SetValue takes a full path that begins with the root name, so the root
            // key's name is put in front. It creates the key if it is missing and stores 11000 as
            // a DWORD under the executable's file name, e.g. "App.exe" for a process named App.
            Registry.SetValue(Registry.CurrentUser.ToString() + "\\SOFTWARE\\Microsoft\\Internet Explorer\\MAIN\\FeatureControl\\FEATURE_BROWSER_EMULATION",
            Process.GetCurrentProcess().ProcessName + ".exe", 11000, RegistryValueKind.DWord);
        }

        // Removes the value we added in the Registry

        public static void RemoveBrowserKey()
        {
            string keyPath = GetBrowserKeyPath();
            // The stored paths begin with a backslash, which Substring(1) removes because
            // OpenSubKey expects a path relative to the root. The key is opened writable so the
            // value can be deleted, and a null result means the key is absent, so nothing is done.
            RegistryKey rk = Registry.CurrentUser.OpenSubKey(keyPath.Substring(1), true);
            if (rk != null)
            {
                // Passing false means no exception is thrown when the value does not exist.
                rk.DeleteValue(Process.GetCurrentProcess().ProcessName + ".exe", false);
            }
        }


        public static string GetBrowserKeyPath()
        {
            string result;
            // IntPtr.Size is 8 only in a 64-bit process, which gets the plain path. A 32-bit
            // process gets the Wow6432Node path if kernel32 exports IsWow64Process, and otherwise
            // the plain path in different letter case.
            if (IntPtr.Size == 8)
            {
                result = "\\SOFTWARE\\Microsoft\\Internet Explorer\\MAIN\\FeatureControl\\FEATURE_BROWSER_EMULATION";
            }
            else
            {
                if (ModuleContainsFunction("kernel32.dll", "IsWow64Process"))
                {
                    result =
                        "\\SOFTWARE\\Wow6432Node\\Microsoft\\Internet Explorer\\MAIN\\FeatureControl\\FEATURE_BROWSER_EMULATION";
                }
                else
                {
                    result =
                        "\\Software\\Microsoft\\Internet Explorer\\Main\\FeatureControl\\FEATURE_BROWSER_EMULATION";
                }
            }
            return result;
        }

        private static bool ModuleContainsFunction(string moduleName, string methodName)
        {
            // GetModuleHandle does not load the module; it returns zero when the module is not
            // already in the process, and the result is then false.
            IntPtr hModule = GetModuleHandle(moduleName);
            if (hModule != IntPtr.Zero)
            {
                return GetProcAddress(hModule, methodName) != IntPtr.Zero;
            }
            return false;
        }
    }
}
