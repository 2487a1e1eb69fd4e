using System;
using System.Collections.Generic;
using System.Deployment.Application;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Security;
using System.Windows.Forms;
using System.Windows.Threading;
using System.Xml.Serialization;
using Meltavex.Applications.PacsViewer;
using Meltavex.Applications.PacsViewer.AppCore;
using Meltavex.Applications.PacsViewer.AppCore.Options;
using Meltavex.Applications.PacsViewer.StudyBrowser.Util;
using Meltavex.Instrumentation;
using Meltavex.Instrumentation.AnalysisService;
using Meltavex.Pacs.AutomationHost;
using Meltavex.Pacs.PacsViewer.StudyBrowser;
using Meltavex.Pacs.StudyBrowserView.Messages.Mediators;
using Meltavex.Pacs.StudyBrowserView.Views.MainWindow;
using Meltavex.Pacs.ComponentModel;
using Meltavex.Utilities;
using Microsoft.Practices.Unity;
using DataSource = Meltavex.PACS.Data.DataSource;
using DicomLabelInfo = Meltavex.PACS.Services.DicomLabelInfo;
using ErrorBox = Meltavex.Libraries.WindowsControls.ErrorBox;

namespace Meltavex.Pacs.PacsViewer
{
    /// <summary>
    /// The running viewer: one instance, made by Main before the bootstrapper, holding the
    /// preferences, the machine and user settings, the data sources, the main window and the
    /// service container that the rest of the program reaches through App.Instance.
    /// </summary>
    internal class App
    {
        private static App _instance;

        private readonly List<string> _disabledCommands = new List<string>();
        private List<DicomLabelInfo> _dicomLabels = new List<DicomLabelInfo>();

        /// <summary>
        /// Instance is set before the preferences are made, because every preference section
        /// registers itself with App.Instance.Preferences when it is constructed.
        /// </summary>
        private App()
        {
            _instance = this;
            UIDispatcher = Dispatcher.CurrentDispatcher;
            Preferences = new Preferences();
            AppSettings = new AppSettings();
            CacheImages = true;
        }

        public static App Instance
        {
            get { return _instance ?? new App(); }
        }

        // Command line, set by Main before anything else runs.
        public static Arguments CommandLine { get; set; }

        // True once an outside program has called the viewer's automation host.
        public static bool IsAutomated
        {
            get { return AutomationHost != null && AutomationHost.IsAutomated; }
        }

        public static IAutomationHost AutomationHost { get; set; }

        public static PatientStudyItem CurrentWPFBrowserSelection { get; set; }

        public Dispatcher UIDispatcher { get; private set; }

        public Preferences Preferences { get; private set; }

        public AppSettings AppSettings { get; private set; }

        public IUnityContainer ServiceProvider { get; set; }

        public IAnalysisService AnalysisService { get; set; }

        public AnalysisServiceMonitor AnalysisServiceMonitor { get; set; }

        public DataSources DataSources { get; set; }

        public DataSourceTester DataSourceTester { get; set; }

        public MainForm MainForm { get; set; }

        // The two WPF windows are held as object: a field of a WPF type would keep App from loading
        // where WPF is not installed (Mono), before the licence check is reached.
        public StudyBrowserViewWindow StudyBrowser { get { return (StudyBrowserViewWindow)_studyBrowser; } set { _studyBrowser = value; } }
        private object _studyBrowser;

        public Meltavex.Pacs.OrbitalMenu.Views.OrbitalMenu OrbitalMenu { get { return (Meltavex.Pacs.OrbitalMenu.Views.OrbitalMenu)_orbitalMenu; } set { _orbitalMenu = value; } }
        private object _orbitalMenu;

        public bool IsCdMode { get; set; }

        public bool IsRunningAsClickOnce { get; set; }

        public bool IsRunningLimitedUseMode { get; set; }

        public bool IsBetaEnabled { get; set; }

        public bool IsMammographyEnabled { get; set; }

        public bool IsECGEnabled { get; set; }

        public bool CanOverrideCalibration { get; set; }

        public bool CacheImages { get; set; }

        public bool ErrorRequiresAttention { get; set; }

        public bool SiteStatStudiesOnTop { get; set; }

        public bool ShowAutoSearchInBeta { get; set; }

        public bool SupportsPreliminaryReports { get; set; }

        public IList<string> DisabledCommands
        {
            get { return _disabledCommands; }
        }

        public List<DicomLabelInfo> DicomLabels
        {
            get { return _dicomLabels; }
        }

        /// <summary>
        /// The window that dialogs of the study browser are owned by: the WPF browser once it is
        /// loaded, else the main form.
        /// </summary>
        public IWin32Window BrowserParentWindow
        {
            get
            {
                if (_studyBrowser != null)
                {
                    return StudyBrowserWindow() ?? MainForm;
                }
                return MainForm;
            }
        }

        // The WPF study browser is asked in a method of its own, so that BrowserParentWindow loads
        // where WPF is not installed (Mono), where there is no study browser.
        private IWin32Window StudyBrowserWindow()
        {
            return StudyBrowser.StudyBrowserWindowLoaded ? StudyBrowser.GetWin32Window() : null;
        }

        /// <summary>
        /// Runs the action on the UI thread and waits for it.
        /// </summary>
        public static void UIDispatch(Action action)
        {
            if (Instance.UIDispatcher.CheckAccess())
            {
                action();
            }
            else if (Instance.MainForm != null)
            {
                // Through the main window, made on the UI thread: Mono's WindowsBase dispatcher neither
                // invokes a delegate nor runs beside the WinForms message loop.
                Instance.MainForm.Invoke(action);
            }
            else
            {
                // Invoke(Delegate, ...): Mono's WindowsBase has no Invoke(Action)/Invoke<T>(Func<T>).
                Instance.UIDispatcher.Invoke((Delegate)action);
            }
        }

        /// <summary>
        /// Runs the function on the UI thread and returns its result.
        /// </summary>
        public static T UIDispatch<T>(Func<T> function)
        {
            if (Instance.UIDispatcher.CheckAccess())
            {
                return function();
            }
            return (T)(Instance.MainForm != null ? Instance.MainForm.Invoke(function) : Instance.UIDispatcher.Invoke((Delegate)function));
        }

        /// <summary>
        /// Shows the start-up step on the splash screen.
        /// </summary>
        public static void UpdateSplashScreenStatus(string status)
        {
            StudyBrowserIncomingMediator.Instance.NotifyColleagues(StudyBrowserIncomingMessages.StatusProgressUpdate, status);
        }

        /// <summary>
        /// The splash screen shows until the study browser window has loaded.
        /// </summary>
        public bool IsSplashScreenVisible()
        {
            // Asked through StudyBrowserWindow, so that this loads where WPF is not installed (Mono).
            return _studyBrowser != null && StudyBrowserWindow() == null;
        }

        /// <summary>
        /// Called in this instance when a second start hands its arguments over: the arguments
        /// replace the command line and the studies they name are opened.
        /// </summary>
        public static void ActivateSingleInstance(string[] args)
        {
            CommandLine = new Arguments(args);
            Instance.UIDispatcher.BeginInvoke(new Action(() =>
            {
                Instance.ShowAllWindows();
                if (Instance.MainForm != null)
                {
                    Instance.MainForm.OpenInitialStudies();
                }
            }));
        }

        public void LoadPreferences()
        {
            Preferences.Load();
            // A patient CD's overlay and study-tab label definitions are the ones its creator wrote
            // beside the viewer (SaveDicomLabelsToDir), read from where its preferences are read.
            string labels = Path.Combine(Meltavex.Applications.PacsViewer.AppCore.Options.Preferences.PreferencesDirectory, "DicomLabels.xml");
            if (IsCdMode && File.Exists(labels))
            {
                using (var stream = File.OpenRead(labels))
                {
                    _dicomLabels = (List<DicomLabelInfo>)new XmlSerializer(typeof(List<DicomLabelInfo>)).Deserialize(stream);
                }
            }
            Preferences.SignalPreferencesLoadedEvents();
        }

        /// <summary>
        /// A permission the signed-in user holds on any connected data source.
        /// </summary>
        public bool IsAuthorized<T>(T permission)
        {
            return DataSources != null && DataSources.ConnectedDataSourcesUserPermissions.IsAuthorized(permission);
        }

        public void Authorize<T>(T permission)
        {
            if (!IsAuthorized(permission))
            {
                throw new SecurityException(string.Format("The user is not authorized: {0}", permission));
            }
        }

        public bool IsAutoSearchAllowed()
        {
            return IsBetaEnabled || ShowAutoSearchInBeta;
        }

        public DialogResult ShowMessage(string message, MessageBoxButtons buttons = MessageBoxButtons.OK, MessageBoxIcon icon = MessageBoxIcon.None)
        {
            return UIDispatch(new Func<DialogResult>(() => MessageBox.Show(BrowserParentWindow, message, Application.ProductName, buttons, icon)));
        }

        /// <summary>
        /// Logs the error (in the data source's log when there is one) and shows it; while it is
        /// shown the windows do not hide (ErrorRequiresAttention).
        /// </summary>
        public DialogResult ShowError(DataSource dataSource, string message, Logging.Context context = null, Exception exceptionToRethrow = null, MessageBoxButtons buttons = MessageBoxButtons.OK)
        {
            Logging log = dataSource != null ? dataSource.Logging : Logging.Default;
            log.Error(message, exceptionToRethrow, context);
            ErrorRequiresAttention = true;
            try
            {
                if (exceptionToRethrow != null && buttons == MessageBoxButtons.OK)
                {
                    return UIDispatch(new Func<DialogResult>(() => ErrorBox.Show(BrowserParentWindow, message, exceptionToRethrow, Strings.Error)));
                }
                return UIDispatch(new Func<DialogResult>(() => MessageBox.Show(BrowserParentWindow, message, Strings.Error, buttons, MessageBoxIcon.Error)));
            }
            finally
            {
                ErrorRequiresAttention = false;
            }
        }

        public DialogResult ShowError(DataSource dataSource, string message, Exception ex)
        {
            return ShowError(dataSource, message, null, ex);
        }

        public DialogResult ShowWarning(DataSource dataSource, string message, Logging.Context context, Exception ex = null, MessageBoxButtons buttons = MessageBoxButtons.OK)
        {
            Logging log = dataSource != null ? dataSource.Logging : Logging.Default;
            log.Warning(message, ex, context);
            return UIDispatch(new Func<DialogResult>(() => MessageBox.Show(BrowserParentWindow, message, Application.ProductName, buttons, MessageBoxIcon.Warning)));
        }

        public void HideAllWindows()
        {
            foreach (Form form in Application.OpenForms.Cast<Form>().ToArray())
            {
                form.Hide();
            }
            if (StudyBrowser != null)
            {
                StudyBrowser.Hide();
            }
        }

        public void ShowAllWindows()
        {
            if (StudyBrowser != null)
            {
                StudyBrowser.Show();
            }
            foreach (Form form in Application.OpenForms.Cast<Form>().ToArray())
            {
                form.Show();
            }
        }

        public void DoEvents()
        {
            Application.DoEvents();
        }

        /// <summary>
        /// Downloads an optional ClickOnce file group when the viewer runs as a ClickOnce
        /// deployment and the group is not there yet.
        /// </summary>
        public void DownloadClickOnceGroup(string groupName, bool throwOnError)
        {
            try
            {
                if (!IsRunningAsClickOnce)
                {
                    return;
                }
                ApplicationDeployment deployment = ApplicationDeployment.CurrentDeployment;
                if (!deployment.IsFileGroupDownloaded(groupName))
                {
                    deployment.DownloadFileGroup(groupName);
                }
            }
            catch (Exception ex)
            {
                Logging.Default.Error(string.Format("Unable to download the {0} group", groupName), ex);
                if (throwOnError)
                {
                    throw;
                }
            }
        }

        public void TestDirectXAvailability()
        {
            DownloadClickOnceGroup(Environment.Is64BitProcess ? "DirectX64" : "DirectX", true);
        }

        public IPacsServiceProvider GetServiceProvider(string name)
        {
            return ServiceProvider.Resolve<IPacsServiceProvider>(name);
        }

        /// <summary>
        /// Reads the overlay label definitions from the primary archive.
        /// </summary>
        public void LoadDicomLabels()
        {
            _dicomLabels = LabelPreferences.GetDicomLabels();
        }

        public void SaveDicomLabelsToDir(string directory)
        {
            using (var stream = File.Create(Path.Combine(directory, "DicomLabels.xml")))
            {
                new XmlSerializer(typeof(List<DicomLabelInfo>)).Serialize(stream, _dicomLabels);
            }
        }

        /// <summary>
        /// Saves a picture of every screen into the crash report folder.
        /// </summary>
        public static void SaveScreenSnapshot()
        {
            foreach (Screen screen in Screen.AllScreens)
            {
                using (var bitmap = new Bitmap(screen.Bounds.Width, screen.Bounds.Height))
                {
                    using (var graphics = Graphics.FromImage(bitmap))
                    {
                        graphics.CopyFromScreen(screen.Bounds.Location, Point.Empty, screen.Bounds.Size);
                    }
                    string name = string.Format("screen_{0:yyyyMMdd_HHmmss}_{1}.png", DateTime.Now, Array.IndexOf(Screen.AllScreens, screen));
                    bitmap.Save(Path.Combine(Bootstrapper.CrashReportDirectory, name), ImageFormat.Png);
                }
            }
        }

        /// <summary>
        /// Writes the process memory figures to the log, after a full collection when asked.
        /// </summary>
        public static void SaveMemoryProfilerSnapshot(bool collect)
        {
            if (collect)
            {
                GC.Collect();
                GC.WaitForPendingFinalizers();
            }
            using (Process process = Process.GetCurrentProcess())
            {
                Logging.Default.Notify(string.Format("Memory snapshot: managed {0}, working set {1}, private {2}",
                    GC.GetTotalMemory(false), process.WorkingSet64, process.PrivateMemorySize64));
            }
        }
    }
}
