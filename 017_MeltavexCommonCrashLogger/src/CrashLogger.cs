using System;
using System.Reflection;

namespace Meltavex.Common.CrashLogger
{
    /// <summary>
    /// Crash Logger lets you to create user friendly software crash and error reports, send email 
    /// messages with crash reports attached, save reports in files and generate mini-dump files.
    /// </summary>
    /// <remarks>
    /// This class wraps the BugTrapN .NET wrapper assembly of the BugTrap C++ class, found in the
    /// repository under BugTrap/BugTrapCpp.
    /// The wrapper assembly together with the native implementation assembly and debugging symbols enable
    /// you to create user friendly software crash and error reports, send email messages with crash reports
    /// attached, save reports in files and generate mini-dump files. You can use the BugTrap library to add
    /// crash handling and error reporting functionality to your Win32/x86, Win32/x64 and MFC applications
    /// with source files in C/C++, Pascal, Visual Basic, C# and other programming languages that support
    /// COM technology.
    /// This custom build of the BugTrap'N'GREAT wrapper has been modified to work from within our C#
    /// CrashLogger library. It has also been modified to export only the public classes and methods
    /// (originally all classes by default?). For the most part, we use C# reflection from within
    /// classes in this assembly to the public classes and methods in the BugTrapN.dll wrapper
    /// assemblies to avoid rebuilding lots of code just to switch between wrapper versions. Changes
    /// to the existing interface, such as changes in the type of an argument cause reflection errors.
    /// </remarks>
    public class CrashLogger
    {
        /// <summary>
        /// Created lazily by Instance on first access to any static member. It is never reset, so
        /// the handler and its event subscriptions last as long as the AppDomain.
        /// </summary>
        private static CrashLogger SingletonInstance { get; set; }
        private static Type ExceptionHandlerType { get; set; }
        private object ExceptionHandlerInstance { get; set; }

        /// <summary>
        /// Resolved once per AppDomain. Each static member looks up its BugTrap member by name on
        /// this type at every call.
        /// </summary>
        static CrashLogger()
        {
            // This wrapper assembly
            ExceptionHandlerType = CrashLoggerAssembly.Assembly.GetType("IntelleSoft.BugTrap.ExceptionHandler");
        }

        /// <summary>
        /// Private, so the only instance comes from Instance. Because every static member goes
        /// through Instance, both events are hooked before InstallHandler or any other call reaches
        /// BugTrap.
        /// </summary>
        private CrashLogger()
        {
            // Create an instance if the lazy singleton
            ExceptionHandlerInstance = Activator.CreateInstance(ExceptionHandlerType);

            // Subscribe to the unhandled events, so that we can intercept their arguments and
            // expose them as ours
            InitializeAfterUnhandledExceptionEventHandler();
            InitializeBeforeUnhandledExceptionEventHandler();
        }

        /// <summary>
        /// Enum properties are read back by number through Convert.ToInt32, so the local enum
        /// values must keep the same numbers as the BugTrap ones.
        /// </summary>
        public static ActivityType Activity
        {
            get
            {
                return (ActivityType)Convert.ToInt32(ExceptionHandlerType.GetProperty("Activity").GetValue(Instance.ExceptionHandlerInstance, null));
            }
            set
            {
                ExceptionHandlerType.GetProperty("Activity").SetValue(Instance.ExceptionHandlerInstance, value, null);
            }
        }

        public static string AppName
        {
            get
            {
                return Convert.ToString(ExceptionHandlerType.GetProperty("AppName").GetValue(Instance.ExceptionHandlerInstance, null));
            }
            set
            {
                ExceptionHandlerType.GetProperty("AppName").SetValue(Instance.ExceptionHandlerInstance, value, null);
            }
        }

        public static string AppVersion
        {
            get
            {
                return Convert.ToString(ExceptionHandlerType.GetProperty("AppVersion").GetValue(Instance.ExceptionHandlerInstance, null));
            }
            set
            {
                ExceptionHandlerType.GetProperty("AppVersion").SetValue(Instance.ExceptionHandlerInstance, value, null);
            }
        }

        public static MinidumpType DumpType
        {
            get
            {
                return (MinidumpType)Convert.ToInt32(ExceptionHandlerType.GetProperty("DumpType").GetValue(Instance.ExceptionHandlerInstance, null));
            }
            set
            {
                ExceptionHandlerType.GetProperty("DumpType").SetValue(Instance.ExceptionHandlerInstance, value, null);
            }
        }

        public static FlagsType Flags
        {
            get
            {
                return (FlagsType)Convert.ToInt32(ExceptionHandlerType.GetProperty("Flags").GetValue(Instance.ExceptionHandlerInstance, null));
            }
            set
            {
                ExceptionHandlerType.GetProperty("Flags").SetValue(Instance.ExceptionHandlerInstance, value, null);
            }
        }

        /// <summary>
        /// HttpPort is a field on the BugTrap handler, unlike the neighbouring properties, so it is
        /// read and written with GetField.
        /// </summary>
        public static int HttpPort
        {
            get
            {
                return Convert.ToInt32(ExceptionHandlerType.GetField("HttpPort").GetValue(Instance.ExceptionHandlerInstance));
            }
            set
            {
                ExceptionHandlerType.GetField("HttpPort").SetValue(Instance.ExceptionHandlerInstance, value);
            }
        }

        /// <summary>
        /// Read-only here. The profile is set together with its password through SetMailProfile.
        /// </summary>
        public static string MailProfile
        {
            get
            {
                return Convert.ToString(ExceptionHandlerType.GetProperty("MailProfile").GetValue(Instance.ExceptionHandlerInstance, null));
            }
        }

        public static string NotificationEMail
        {
            get
            {
                return Convert.ToString(ExceptionHandlerType.GetProperty("NotificationEMail").GetValue(Instance.ExceptionHandlerInstance, null));
            }
            set
            {
                ExceptionHandlerType.GetProperty("NotificationEMail").SetValue(Instance.ExceptionHandlerInstance, value, null);
            }
        }

        public static string ReportFilePath
        {
            get
            {
                return Convert.ToString(ExceptionHandlerType.GetProperty("ReportFilePath").GetValue(Instance.ExceptionHandlerInstance, null));
            }
            set
            {
                ExceptionHandlerType.GetProperty("ReportFilePath").SetValue(Instance.ExceptionHandlerInstance, value, null);
            }
        }

        public static ReportFormatType ReportFormat
        {
            get
            {
                return (ReportFormatType)Convert.ToInt32(ExceptionHandlerType.GetProperty("ReportFormat").GetValue(Instance.ExceptionHandlerInstance, null));
            }
            set
            {
                ExceptionHandlerType.GetProperty("ReportFormat").SetValue(Instance.ExceptionHandlerInstance, value, null);
            }
        }

        public static string SupportEMail
        {
            get
            {
                return Convert.ToString(ExceptionHandlerType.GetProperty("SupportEMail").GetValue(Instance.ExceptionHandlerInstance, null));
            }
            set
            {
                ExceptionHandlerType.GetProperty("SupportEMail").SetValue(Instance.ExceptionHandlerInstance, value, null);
            }
        }

        public static string SupportHost
        {
            get
            {
                return Convert.ToString(ExceptionHandlerType.GetProperty("SupportHost").GetValue(Instance.ExceptionHandlerInstance, null));
            }
            set
            {
                ExceptionHandlerType.GetProperty("SupportHost").SetValue(Instance.ExceptionHandlerInstance, value, null);
            }
        }

        public static short SupportPort
        {
            get
            {
                // Convert.ToInt16 throws OverflowException if the returned value is outside the
                // short range.
                return Convert.ToInt16(ExceptionHandlerType.GetProperty("SupportPort").GetValue(Instance.ExceptionHandlerInstance, null));
            }
            set
            {
                ExceptionHandlerType.GetProperty("SupportPort").SetValue(Instance.ExceptionHandlerInstance, value, null);
            }
        }

        public static string SupportURL
        {
            get
            {
                return Convert.ToString(ExceptionHandlerType.GetProperty("SupportURL").GetValue(Instance.ExceptionHandlerInstance, null));
            }
            set
            {
                ExceptionHandlerType.GetProperty("SupportURL").SetValue(Instance.ExceptionHandlerInstance, value, null);
            }
        }

        public static string UserMessage
        {
            get
            {
                return Convert.ToString(ExceptionHandlerType.GetProperty("UserMessage").GetValue(Instance.ExceptionHandlerInstance, null));
            }
            set
            {
                ExceptionHandlerType.GetProperty("UserMessage").SetValue(Instance.ExceptionHandlerInstance, value, null);
            }
        }

        /// <summary>
        /// Every static member calls this getter, so the first call of any of them builds the
        /// wrapper and subscribes the Before and After events.
        /// </summary>
        private static CrashLogger Instance
        {
            get
            {
                if (SingletonInstance == null)
                {
                    SingletonInstance = new CrashLogger();
                }
                return SingletonInstance;
            }
        }

        /// <summary>
        /// Exceptions thrown inside BugTrap reach callers of these methods wrapped in
        /// TargetInvocationException. The original error is in InnerException.
        /// </summary>
        public static void ExportRegKey(string filename, string key)
        {
            ExceptionHandlerType.GetMethod("ExportRegKey").Invoke(Instance.ExceptionHandlerInstance, new object[] { filename, key });
        }

        public static void HandleException(Exception exception)
        {
            ExceptionHandlerType.GetMethod("HandleException").Invoke(Instance.ExceptionHandlerInstance, new object[] { exception });
        }

        public static void InstallHandler()
        {
            ExceptionHandlerType.GetMethod("InstallHandler").Invoke(Instance.ExceptionHandlerInstance, null);
        }

        public static void UninstallHandler()
        {
            ExceptionHandlerType.GetMethod("UninstallHandler").Invoke(Instance.ExceptionHandlerInstance, null);
        }

        public static void InstallSehFilter()
        {
            ExceptionHandlerType.GetMethod("InstallSehFilter").Invoke(Instance.ExceptionHandlerInstance, null);
        }

        public static void UninstallSehFilter()
        {
            ExceptionHandlerType.GetMethod("UninstallSehFilter").Invoke(Instance.ExceptionHandlerInstance, null);
        }

        public static string GetDialogMessage(DialogMessageType dlgMsg)
        {
            return Convert.ToString(ExceptionHandlerType.GetMethod("GetDialogMessage").Invoke(Instance.ExceptionHandlerInstance, new object[] { dlgMsg }));
        }

        public static void SetDialogMessage(DialogMessageType dlgMsg, string value)
        {
            ExceptionHandlerType.GetMethod("SetDialogMessage").Invoke(Instance.ExceptionHandlerInstance, new object[] { dlgMsg, value });
        }

        /// <summary>
        /// Overloaded BugTrap methods are looked up by exact parameter types. If a parameter type
        /// changes in the wrapper, GetMethod returns null and Invoke fails with
        /// NullReferenceException.
        /// </summary>
        public static void SetMailProfile(string profile, string password)
        {
            ExceptionHandlerType.GetMethod("SetMailProfile", new Type[] { typeof(string), typeof(string) }).Invoke(Instance.ExceptionHandlerInstance, new object[] { profile, password });
        }

        /// <summary>
        /// The empty Type array selects the parameterless overload. GetMethod with a name alone
        /// would throw AmbiguousMatchException here, because the name is overloaded.
        /// </summary>
        public static void MailSnapshot()
        {
            ExceptionHandlerType.GetMethod("MailSnapshot", new Type[] { }).Invoke(Instance.ExceptionHandlerInstance, null);
        }

        public static void MailSnapshot(Exception exception)
        {
            ExceptionHandlerType.GetMethod("MailSnapshot", new Type[] { typeof(Exception) }).Invoke(Instance.ExceptionHandlerInstance, new object[] { exception });
        }

        public static void SendSnapshot()
        {
            ExceptionHandlerType.GetMethod("SendSnapshot", new Type[] { }).Invoke(Instance.ExceptionHandlerInstance, null);
        }

        public static void SendSnapshot(Exception exception)
        {
            ExceptionHandlerType.GetMethod("SendSnapshot", new Type[] { typeof(Exception) }).Invoke(Instance.ExceptionHandlerInstance, new object[] { exception });
        }

        public static void SaveSnapshot(string fileName)
        {
            ExceptionHandlerType.GetMethod("SaveSnapshot", new Type[] { typeof(string) }).Invoke(Instance.ExceptionHandlerInstance, new object[] { fileName });
        }

        public static void SaveSnapshot(Exception exception, string fileName)
        {
            ExceptionHandlerType.GetMethod("SaveSnapshot", new Type[] { typeof(Exception), typeof(string) }).Invoke(Instance.ExceptionHandlerInstance, new object[] { exception, fileName });
        }

        /// <summary>
        /// Each ReadVersionInfo overload is matched by its exact signature: none, AssemblyName, or
        /// Assembly.
        /// </summary>
        public static void ReadVersionInfo()
        {
            ExceptionHandlerType.GetMethod("ReadVersionInfo", new Type[] { }).Invoke(Instance.ExceptionHandlerInstance, null);
        }

        public static void ReadVersionInfo(AssemblyName assemblyName)
        {
            ExceptionHandlerType.GetMethod("ReadVersionInfo", new Type[] { typeof(AssemblyName) }).Invoke(Instance.ExceptionHandlerInstance, new object[] { assemblyName });
        }

        public static void ReadVersionInfo(Assembly assembly)
        {
            ExceptionHandlerType.GetMethod("ReadVersionInfo", new Type[] { typeof(Assembly) }).Invoke(Instance.ExceptionHandlerInstance, new object[] { assembly });
        }

        /// <summary>
        /// Gets or sets event handler that will be called before unhandled application exception is handled.
        /// </summary>
        public static event EventHandler<CrashLoggerUnhandledExceptionEventArgs> BeforeUnhandledException;

        /// <summary>
        /// Gets or sets event handler that will be called after unhandled application exception has occurred.
        /// </summary>
        public static event EventHandler<CrashLoggerUnhandledExceptionEventArgs> AfterUnhandledException;

        /// <summary>
        /// Forwards the wrapper's BeforeUnhandledException as our event. When e is null, the
        /// arguments default to no exception object, terminating, and DomainException.
        /// </summary>
        private void OnBeforeUnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            // e is the .NET wrapper, not the native BugTrap.UnhandledException event argument
            // during dumps and reports
            object exceptionObject = null;
            bool isTerminating = true;
            ExceptionType exceptionType = ExceptionType.DomainException;

            if (e != null)
            {
                // The wrapper does not expose the type, it is a native type, but 
                // can be accessed through reflection
                var type = e.GetType().GetProperty("ExceptionType");
                exceptionObject = e.ExceptionObject;
                // Requires the runtime type of e to expose an ExceptionType property. Otherwise
                // GetProperty returns null and this line throws inside the callback. The value is
                // converted by number, so the local ExceptionType must keep the wrapper's numbers.
                exceptionType = (ExceptionType)Convert.ToInt32(type.GetValue(e, null));
                isTerminating = e.IsTerminating;
            }

            if (BeforeUnhandledException != null)
            {
                // The sender is this singleton, not the BugTrap handler, so subscribers never
                // receive the wrapper object.
                BeforeUnhandledException(this, new CrashLoggerUnhandledExceptionEventArgs(exceptionObject, exceptionType, isTerminating));
            }
        }

        /// <summary>
        /// Same mapping and defaults as OnBeforeUnhandledException, for the After event.
        /// </summary>
        private void OnAfterUnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            // e is the .NET wrapper, not the native BugTrap.UnhandledException event argument
            // during dumps and reports
            object exceptionObject = null;
            bool isTerminating = true;
            ExceptionType exceptionType = ExceptionType.DomainException;

            if (e != null)
            {
                // The wrapper does not expose the type, it is a native type, but 
                // can be accessed through reflection
                var type = e.GetType().GetProperty("ExceptionType");
                exceptionObject = e.ExceptionObject;
                exceptionType = (ExceptionType)Convert.ToInt32(type.GetValue(e, null));
                isTerminating = e.IsTerminating;
            }

            if (AfterUnhandledException != null)
            {
                AfterUnhandledException(this, new CrashLoggerUnhandledExceptionEventArgs(exceptionObject, exceptionType, isTerminating));
            }
        }

        /// <summary>
        /// The handler is found by name with NonPublic and Instance, so renaming
        /// OnBeforeUnhandledException breaks only at run time. Its signature must fit the wrapper's
        /// event delegate type, or CreateDelegate throws because throwOnBindFailure is true.
        /// </summary>
        private void InitializeBeforeUnhandledExceptionEventHandler()
        {
            // Get the BugTrap .NET wrapper event info and method info for the event handler
            EventInfo eventInfo = ExceptionHandlerType.GetEvent("BeforeUnhandledException");
            MethodInfo eventHandler = GetType().GetMethod("OnBeforeUnhandledException", BindingFlags.NonPublic | BindingFlags.Instance);

            // Create a delegate wrapper within the same type to handle the call back 
            // from BugTrap .NET wrapper assembly, and add it as an event handler.
            Delegate ehd = Delegate.CreateDelegate(eventInfo.EventHandlerType, this, eventHandler, true /* Throw error if not found */);

            // Add event handler
            eventInfo.AddEventHandler(ExceptionHandlerInstance, ehd);
        }

        /// <summary>
        /// Same wiring for AfterUnhandledException. No shown code removes either subscription, so
        /// both last as long as the singleton.
        /// </summary>
        private void InitializeAfterUnhandledExceptionEventHandler()
        {
            // Get the BugTrap .NET wrapper event info and method info for the event handler
            EventInfo eventInfo = ExceptionHandlerType.GetEvent("AfterUnhandledException");
            MethodInfo eventHandler = GetType().GetMethod("OnAfterUnhandledException", BindingFlags.NonPublic | BindingFlags.Instance);

            // Create a delegate wrapper within the same type to handle the call back 
            // from BugTrap .NET wrapper assembly, and add it as an event handler.
            Delegate ehd = Delegate.CreateDelegate(eventInfo.EventHandlerType, this, eventHandler, true /* Throw error if not found */);

            // Add event handler
            eventInfo.AddEventHandler(ExceptionHandlerInstance, ehd);
        }
    }
}
