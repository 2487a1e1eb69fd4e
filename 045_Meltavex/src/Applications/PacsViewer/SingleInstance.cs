using System;
using System.Diagnostics;
using Meltavex.Instrumentation;
using Meltavex.Common.Remoting;
using System.Runtime.InteropServices;

#pragma warning disable 1591

namespace Meltavex.Applications.PacsViewer
{
    /// <summary>
    /// This class can be used to ensure only one instance of an application is running at a time,
    /// or to automatically launch the instance when one is already running.
    /// The executable must be marked with a STAThread attribute.
    /// You must also ensure all of the assemblies providing remote access can be loaded at all times
    /// or the remote process will not be able to report the instance active.  Ideally the primary class should
    /// be inside of the executable itself.
    /// </summary>
    public class SingleInstance : MarshalByRefObject 
    {
        static SingleInstance _instance = null;
        static ActivateSingleInstanceDelegate _activateSingleInstanceDelegate = null;
        static System.Threading.Mutex _mutex = null;

        [DllImportAttribute("kernel32.dll", EntryPoint = "ProcessIdToSessionId")]
        [return: MarshalAsAttribute(UnmanagedType.Bool)]
        public static extern bool ProcessIdToSessionId([InAttribute()] uint processId, [OutAttribute()] out uint sessionId);

        /// <summary>
        /// Used to determine if there were several instances of an application running at the same time
        /// </summary>
        /// <remarks>
        /// The handler module that will be run, should have a function like the following (where "args" were the initial parameters to
        /// the executable)
        /// <code>
        ///    public void ActivateSingleInstance(string[] args)
        ///    {
        ///        //Perform behavior here
        ///    }
        /// </code>
        /// </remarks>
        /// <param name="applicationName">This is used to identify the unique process name.  It should be unique among all processes in the system.  This value is case sensitive.</param>
        /// <param name="activateSingleInstanceDelegate">Delegate for activation</param>
        /// <param name="port">Port used for communications</param>
        /// <param name="args">The original program parameters</param>
        /// <returns>TRUE if and only if the instance was the only one running, FALSE if another instance of the program was started</returns>
        public static bool IsSingleInstance(string applicationName, ActivateSingleInstanceDelegate activateSingleInstanceDelegate, ushort port, string[] args)
        {
            if (_instance != null)
            {
                return true;
            }

            // modify port based on session - needed for terminal services support.
            try
            {
                uint sessionId;
                ProcessIdToSessionId((uint)Process.GetCurrentProcess().Id, out sessionId);
                port += (ushort)sessionId;
            }
            catch
            {
            }

            try
            {
                // Ensure environment is initialized to get environment variables that might be specified.
                System.Environment.GetEnvironmentVariables();

                new SingleInstance(applicationName, port, activateSingleInstanceDelegate, args);

            }
            catch (MultipleInstancesException)
            {
                return false;
            }

            return true;
        }

        public static void SignalInstanceExit()
        {
            try
            {
                if (_mutex != null)
                    _mutex.ReleaseMutex();
            }
            catch (Exception ex)
            {
                // Don't care - mutex might not be locked, or the app may be shutting down.
            }
        }

        internal SingleInstance(string applicationName, ushort port, ActivateSingleInstanceDelegate activateSingleInstanceDelegate,
                                string[] args)
        {
            bool hasMutex = false;

            bool keepTrying;
            do
            {
                keepTrying = false;

                _mutex = new System.Threading.Mutex(true, applicationName);

                try
                {
                    hasMutex = _mutex.WaitOne(0);
                }
                catch (System.Threading.AbandonedMutexException)
                {
                    hasMutex = true;
                }
                
                // If another instance holds the mutex, hand the arguments to it.  If it does not respond,
                // attempt to terminate it and try again.
                if (!hasMutex)
                {
                    try
                    {
                        RemotingHelper.GetRemoteObject<SingleInstance>(applicationName, "localhost", port).ActivateSingleInstance(args);
                        throw new MultipleInstancesException();
                    }
                    catch (MultipleInstancesException e)
                    {
                        throw;
                    }
                    catch(Exception e)
                    {
                        keepTrying = KillRunningViewerProcesses(e);

                        if (!keepTrying)
                        {
                            throw new ApplicationException(Strings.R_SingleInstance0002,e);
                        }
                        continue;
                    }
                }

                _instance = this;
                _activateSingleInstanceDelegate = activateSingleInstanceDelegate;
                RemotingHelper.PrepareHost(port, false);
                RemotingHelper.HostObjectForRemoteAccess(_instance, applicationName);

            } while (keepTrying);
        }

        private bool KillRunningViewerProcesses(Exception ex)
        {
            var killedProcess = false;

            Logging.Default.Verbose("Another instance of the application is running, but is not responsive.  Attempting to kill the process.");
            Process currentProcess = Process.GetCurrentProcess();

            try
            {
                var processes = Process.GetProcessesByName(currentProcess.ProcessName);
                var processesToKill = Array.FindAll(processes, process => process.Id != currentProcess.Id);

                foreach (Process runningProcess in processesToKill)
                {
                    try
                    {
                        runningProcess.Kill();
                        if (!runningProcess.WaitForExit(1000))
                            throw new ApplicationException(Strings.UnableToTerminateUnresponsiveProcess,ex);

                        killedProcess = true;
                    }
                    catch(System.ComponentModel.Win32Exception e)
                    {
                        throw new ApplicationException(Strings.UnableToTerminateUnresponsiveProcess,ex);
                    }
                    catch(InvalidOperationException ioe)
                    {
                        killedProcess = true;
                    }
                }
            }
            finally
            {
                if (currentProcess!=null)
                    currentProcess.Dispose();
            }

            return killedProcess;
        }

        /// <summary>
        /// The intended entry function of the application when a second instance starts running.  In .NET 2.0,
        /// this requires accessing the private properties.
        /// </summary>
        /// <param name="args">The original arguments passed into the application</param>
        public void ActivateSingleInstance(string[] args)
        {
            if (_activateSingleInstanceDelegate != null)
            {
                _activateSingleInstanceDelegate(args);
            }
        }

        /// <summary>
        /// No lifetime for a single instance object.
        /// </summary>
        /// <returns>returns null</returns>
        public override object InitializeLifetimeService()
        {
            return null;
        }

        public class MultipleInstancesException : Exception 
        {
            public MultipleInstancesException() : base("An instance of this application is already running.") { }
        }
    }
}

#pragma warning restore 1591
