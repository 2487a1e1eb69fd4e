using System;
using System.Reflection;

namespace Meltavex.Common.CrashLogger
{
    /// <summary>
    /// Interface to the BugTrap .NET wrapper assembly, which is a custom build of the
    /// open source BugTrap project following the instructions in the BugTrap readme.txt file
    /// "BugTrap.NET wrapper". So the BugTrap CrashLogger .NET wrapper is a BugTrap .NET
    /// wrapper. We could rename this file BugTrapAssembly.cs if desired.
    /// </summary>
    internal static class CrashLoggerAssembly
    {
        /// <summary>
        /// Set once by the static constructor. Every reflection lookup in this library resolves
        /// BugTrap types from this assembly.
        /// </summary>
        private static Assembly BugTrapAssembly { get; set; }

        /// <summary>
        /// IntPtr.Size is 8 in a 64-bit process and 4 in a 32-bit one, so the loaded wrapper
        /// matches the process bitness. A load failure surfaces as a TypeInitializationException on
        /// first use.
        /// </summary>
        static CrashLoggerAssembly()
        {
            // Look for assemblies where they obviously are, in the folder of the running
            // executable. This is the default path, for some reason the GetEntryAssembly
            // method causes problems in a web application.
            // The correct DLL depends on the architecture of the caller
            BugTrapAssembly = Assembly.Load(IntPtr.Size == 8 ? "BugTrapN-x64" : "BugTrapN");
        }

        public static Assembly Assembly
        {
            get
            {
                return BugTrapAssembly;
            }
        }
    }
}
