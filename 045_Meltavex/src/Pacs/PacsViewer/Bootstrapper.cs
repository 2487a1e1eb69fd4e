/*
 * Starts the viewer: the constructor applies command-line switches, hooks crash-logger events and
 * validates the licence, and the Unity bootstrapper base then calls back into ConfigureContainer,
 * GetModuleCatalog, CreateShell and InitializeModules. RegisterTypes fills the container with the
 * command line, the licence manager, the command aggregator and container-wide singletons, then
 * initializes the application definition and the two study presenter modules by hand. During a
 * crash, the before/after handlers add a registry export (and the trace log path, when tracing is
 * on) to LogFiles and then delete those files.
 */
using System;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows;
using Microsoft.Practices.Composite.Modularity;
using Microsoft.Practices.Composite.UnityExtensions;
using Microsoft.Practices.Unity;
using Meltavex.Applications.PacsViewer.Controllers;
using Meltavex.Applications.PacsViewer.Interfaces;
using Meltavex.Applications.PacsViewer.Services;
using Meltavex.Applications.PacsViewer.Services.Application;
using Meltavex.Common.CrashLogger;
using Meltavex.Pacs.PacsViewer.Interfaces;
using Meltavex.Pacs.PacsViewer.Services;
using Meltavex.Pacs.PacsViewer.StudyBrowser;
using Meltavex.Pacs.RequestProcessor;
using Meltavex.Pacs.StudyBrowserView.Messages.Mediators;
using Meltavex.Shared.Messaging;
using Meltavex.Pacs.Documents.Services;
using Meltavex.Pacs.ViewerCore;
using Meltavex.Pacs.ViewerDependencies;
using Meltavex.Pacs.ViewerDependencies.Interfaces;
using Meltavex.Utilities;
using IStudyStatusController = Meltavex.Pacs.PacsViewer.Interfaces.IStudyStatusController;
using Meltavex.Applications.PacsViewer;
using Meltavex.Applications.PacsViewer.DicomViewer;

namespace Meltavex.Pacs.PacsViewer
{
    internal class Bootstrapper : UnityBootstrapper, IDisposable
    {
        /// <summary>
        /// Non-null only when the "dt" switch was given; Dispose and the crash handlers both test
        /// it.
        /// </summary>
        Common.CrashLogger.DebugTraceLog DebugTraceLog;
        LicenseManagerService LicenseManager;

        [DllImport("Kernel32.dll")]
        private static extern bool AllocConsole();

        private Arguments CommandLine { get; set; }
        // The WPF shell (AppShell) is held by its base type, which loads without WPF (Mono), so the
        // Bootstrapper loads and checks the licence.
        private DependencyObject Shell { get; set; }

        /// <summary>
        /// Runs before the base bootstrapper builds the container, so the licence is checked and
        /// the switches applied before any registration or module load.
        /// </summary>
        public Bootstrapper(Arguments commandLine)
        {
            CommandLine = commandLine;

            // Tracing is set up first so that later steps, including console allocation, can write
            // to the trace log.
            ProcessCommandLine(CommandLine);
            CrashLogger.BeforeUnhandledException += OnBeforeUnhandledException;
            CrashLogger.AfterUnhandledException += OnAfterUnhandledException;

            // The same instance is later registered in the container as ILicenseManager.
            LicenseManager = new LicenseManagerService(CommandLine);
            LicenseManager.ValidateLicense();
        }

        /// <summary>
        /// Releases only the trace log; setting the field to null makes a second Dispose call do
        /// nothing.
        /// </summary>
        public void Dispose()
        {
            if (DebugTraceLog != null)
            {
                DebugTraceLog.Dispose();
                DebugTraceLog = null;
            }
        }

        /// <summary>
        /// The folder is created on every read. Example:
        /// LocalApplicationData\Meltavex\&lt;executable name&gt;\Logs.
        /// </summary>
        public static string CrashReportDirectory
        {
            get
            {
                string home = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                string appName = Common.Configuration.ApplicationSettings.ApplicationName;
                var moduleFolder = Path.Combine(home, "Meltavex", appName, "Logs");
                // CreateDirectory also creates any missing parent folders, so the full path exists
                // after each read.
                if (!Directory.Exists(moduleFolder)) { Directory.CreateDirectory(moduleFolder); }
                return moduleFolder;
            }
        }

        string DebugTraceLogFileName
        {
            get
            {
                return Path.Combine(CrashReportDirectory, "debugtrace.log");
            }
        }

        string RegExportFileName
        {
            get
            {
                return Path.Combine(CrashReportDirectory, "regexport.reg");
            }
        }

        /// <summary>
        /// The registry export is written and listed on every crash; the trace log path is listed
        /// only while tracing is active.
        /// </summary>
        void OnBeforeUnhandledException(object sender, CrashLoggerUnhandledExceptionEventArgs e)
        {
            if (DebugTraceLog != null)
            {
                LogFiles.Add(new LogFileEntry(DebugTraceLogFileName));
            }

            CrashLogger.ExportRegKey(RegExportFileName, @"HKEY_LOCAL_MACHINE\SOFTWARE\Meltavex\NovaPacs");
            LogFiles.Add(new LogFileEntry(RegExportFileName));
        }

        /// <summary>
        /// Removes the temporary crash files named by DebugTraceLogFileName and RegExportFileName
        /// once the crash report has been handled.
        /// </summary>
        void OnAfterUnhandledException(object sender, CrashLoggerUnhandledExceptionEventArgs e)
        {
            if (File.Exists(DebugTraceLogFileName)) { File.Delete(DebugTraceLogFileName); }
            if (File.Exists(RegExportFileName)) { File.Delete(RegExportFileName); }
        }


        /// <summary>
        /// The application's registrations go in before the base's own, so the base sees these
        /// types as already present.
        /// </summary>
        protected override void ConfigureContainer()
        {
            RegisterTypes(Container);
            base.ConfigureContainer();
        }

        /// <summary>
        /// Any exception from module initialization is swallowed, so startup continues, but modules
        /// the base had not reached when it threw stay uninitialized.
        /// </summary>
        protected override void InitializeModules()
        {
            try
            {
                base.InitializeModules();
            }
            catch (Exception)
            {
            }
        }

        protected override DependencyObject CreateShell()
        {
            Shell = new AppShell();
            return Shell;
        }

        protected override IModuleCatalog GetModuleCatalog()
        {
            // Modules are discovered in the folder that holds the executing assembly.
            var catalog = new ViewerDirectoryModuleCatalog { ModulePath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) };
            return catalog;
        }

        private void RegisterTypes(IUnityContainer container)
        {
            container.RegisterInstance(CommandLine);
            container.RegisterInstance<ILicenseManager>(LicenseManager);

            // Needs App.Instance and its Preferences to exist by the time the container is
            // configured.
            ICommandAggregator commandAggregator = new CommandAggregatorService(App.Instance.Preferences);
            container.RegisterInstance(commandAggregator);

            // ContainerControlledLifetimeManager gives one shared instance per container for each
            // of these services.
            container.RegisterType<IStudyPresenterFactoryService, StudyPresenterFactoryService>(new ContainerControlledLifetimeManager());
            container.RegisterType<IImageBoxDisplaySurfaceFactoryService, ImageBoxDisplaySurfaceFactoryService>(new ContainerControlledLifetimeManager());
            container.RegisterType<IStudyStatusController, StudyStatusController>(new ContainerControlledLifetimeManager());
            container.RegisterType<IStudyAnonymizer, StudyAnonymizerService>(new ContainerControlledLifetimeManager());
            container.RegisterType<ILoadDicomFileFromDataSourceRequestScheduler, LoadDicomFileFromDataSourceScheduler>(new ContainerControlledLifetimeManager());
            container.RegisterType<Meltavex.Pacs.RequestProcessor.RequestProcessorManager>(new ContainerControlledLifetimeManager());
            container.RegisterType<IMemoryManagementService, MemoryManagementService>(new ContainerControlledLifetimeManager());
            // The document service provider that the DICOM file documents read their services from.
            new Meltavex.Pacs.ComponentModel.PacsApplication(new PacsViewerDefinition(), container).Initialize();
            // These presenter modules are created and initialized directly with the container
            // rather than through the module catalog.
            var seriesStudyPresenterModule = new Meltavex.Pacs.SeriesStudyPresenter.SeriesStudyPresenterModule(container);
            seriesStudyPresenterModule.Initialize();

            var mammographyStudyPresenterModule = new Meltavex.Pacs.MammographyStudyPresenter.MammographyStudyPresenterModule(container);
            mammographyStudyPresenterModule.Initialize();

            StudyQueryForStudyBrowserView.RegisterForQueryRequests();
            StudyQueryForViewerStatistics.RegisterForQueryRequests();
            // The statistics listeners the saved logging settings enable (the NCC configuration adds more when it changes).
            Meltavex.Pacs.ViewerStatistics.Startup.Instance.RegisterForMessages();
        }

        /// <summary>
        /// Reads the CommandLine property rather than cmdLine; the constructor sets both to the
        /// same object.
        /// </summary>
        private void ProcessCommandLine(Arguments cmdLine)
        {
            if (CommandLine.ContainsKey("dt"))
            {
                InitializeDebugTracing(CommandLine["dt"]);
            }

            if (CommandLine.ContainsKey("cs"))
            {
                InitializeConsoleWindow();
            }

            if (CommandLine.ContainsKey("searchbuttonenabled"))
            {
                App.Instance.ShowAutoSearchInBeta = true;
            }

            if (CommandLine.ContainsKey("prelim"))
            {
                App.Instance.SupportsPreliminaryReports = true;
            }

            if (CommandLine.ContainsKey("watchbrowsermessages"))
            {
                StudyBrowserIncomingMediator.Instance.TurnOnMessageDebugging();
                StudyBrowserOutgoingMediator.Instance.TurnOnMessageDebugging();
                InternalMediator.Instance.TurnOnMessageDebugging();
                FilterMediator.Instance.TurnOnMessageDebugging();
            }
        }

        private void InitializeDebugTracing(string logLevel)
        {
            // The file name is "debugtrace_" followed by a four-digit year, two-digit month and
            // day, an underscore, and two-digit hour and minute, all in local time.
            DebugTraceLog = new DebugTraceLog(Path.Combine(CrashReportDirectory, String.Format("debugtrace_{0:d4}{1:d2}{2:d2}_{3:d2}{4:d2}.log"
                , DateTime.Now.Year
                , DateTime.Now.Month
                , DateTime.Now.Day
                , DateTime.Now.Hour
                , DateTime.Now.Minute)));

            // A missing or unknown level falls back to Verbose. Enum.Parse ignores case, and its
            // exceptions, including those for a null value, are swallowed.
            LogLevelType enumLogLevel = LogLevelType.Verbose;
            try
            {
                enumLogLevel = (LogLevelType)Enum.Parse(typeof(LogLevelType), logLevel, true);
            }
            catch { }
            DebugTraceLog.LogFile.LogLevel = enumLogLevel;
            // Trace output is echoed to the debugger output stream.
            DebugTraceLog.LogFile.LogEchoMode = LogEchoType.DbgOut;
        }

        private void InitializeConsoleWindow()
        {
            // AllocConsole returns false when the process cannot get a new console, for example
            // when it already has one; the failure is recorded only if tracing is on.
            var SuccessuflComplete = AllocConsole();
            if (SuccessuflComplete == false)
            {
                if (DebugTraceLog != null) { DebugTraceLog.LogFile.Append(LogLevelType.Warning, "!!!! Unable to initialize console window !!!!"); }
            }
        }
    }
}
