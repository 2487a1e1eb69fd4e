/*
 * Loads an assembly from the folder of the running executable and creates an instance of one of
 * its types. LoadHost picks the first type that reports an interface named IAutomationHost.
 * LoadClassFromAssembly picks the first type with a given short name. Both methods build the path
 * the same way and load through the file's assembly name. They return default (null for reference
 * types) when the file is missing, when loading throws, or when no type matches.
 */
using System;
using System.IO;
using System.Diagnostics;
using System.Reflection;

namespace Meltavex.Pacs.AutomationHost
{
    /// <summary>
    /// Loader classs to load automation specific dlls into the memory.
    /// </summary>
    public class AssemblyInterfaceLoader
    {
        /// <summary>
        /// Loads the host dlls
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="dllName"></param>
        /// <returns></returns>
        public static T LoadHost<T>(string dllName)
        {
            string FullPath = Process.GetCurrentProcess().MainModule.FileName;
            // Keeps everything before the last backslash, so C:\App\Viewer.exe becomes C:\App, and
            // then dllName is appended after a new backslash.
            FullPath = FullPath.Substring(0, FullPath.LastIndexOf('\\'));
            //look if the file exists or not first
            FullPath = FullPath + @"\" + dllName;
            string path = (FullPath);
            if (File.Exists(path))
            {
                AssemblyName hostName = AssemblyName.GetAssemblyName(path);
                Assembly hostDLL = null;
                try
                {
                    hostDLL = Assembly.Load(hostName);
                }
                catch (Exception e)
                {
                    Trace.WriteLine(e);
                    return default(T);
                }

                if (hostDLL != null)
                {
                    Type[] types = hostDLL.GetTypes();

                    foreach (Type type in types)
                    {
                        // The match is by the interface's short name only, and the first match
                        // ends the search. If construction fails or the object can't be cast to T,
                        // the exception is caught inside the try, and default is returned without
                        // trying any later types.
                        if (type.GetInterface(typeof(IAutomationHost).Name) != null)
                        {
                            try
                            {
                                return (T)Activator.CreateInstance(type);
                            }
                            catch (Exception e)
                            {
                                Trace.WriteLine(e);
                                return default(T);
                            }
                        }
                    }

                }
            }
            return default(T);
        }

        /// <summary>
        /// Loads an instance of the class of the given classname from the assembly.
        /// </summary>
        /// <typeparam name="TInterface"></typeparam>
        /// <param name="dllName"></param>
        /// <param name="className"></param>
        /// <returns></returns>
        public static TInterface LoadClassFromAssembly<TInterface>(string dllName, string className)
            where TInterface : class
        {
            string FullPath = Process.GetCurrentProcess().MainModule.FileName;
            FullPath = FullPath.Substring(0, FullPath.LastIndexOf('\\'));
            FullPath = FullPath + @"\" + dllName;
            if (File.Exists(FullPath))
            {
                AssemblyName hostName = AssemblyName.GetAssemblyName(FullPath);
                Assembly hostDLL = null;
                try
                {
                    hostDLL = Assembly.Load(hostName);
                }
                catch (Exception e)
                {
                    Trace.WriteLine(e);
                    return default(TInterface);
                }

                if (hostDLL != null)
                {
                    Type[] types = hostDLL.GetTypes();
                    foreach (Type type in types)
                    {
                        // The comparison is exact and case-sensitive, with no namespace. The
                        // as-cast yields null when the object isn't a TInterface, and exceptions
                        // from CreateInstance reach the caller.
                        if (type.Name == className)
                        {
                            return Activator.CreateInstance(type) as TInterface;
                        }
                    }
                }
            }
            return default(TInterface);
        }
    }
}
