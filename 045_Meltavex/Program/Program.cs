using System;
using System.Deployment.Application;
using System.IO;
using System.Security.Principal;
using System.Windows.Forms;
using Meltavex.Applications.PacsViewer;
using Meltavex.Applications.PacsViewer.AppCore;
using Meltavex.Applications.PacsViewer.ThirdPartyIntegration;
using Meltavex.Common.Configuration;
using Meltavex.Pacs.AutomationHost;
using Meltavex.Pacs.PacsViewer.Services.AnalysisService;
using Meltavex.Pacs.StudyBrowserView.Views.MainWindow;
using Meltavex.Utilities;

namespace Meltavex.Pacs.PacsViewer
{
    /// <summary>
    /// The PacsViewer start: one instance per session, the licence checked by the Bootstrapper
    /// before anything else is built, then the data sources, the main window and the message loop.
    /// </summary>
    internal static class Program
    {
        private const string ApplicationName = "MeltavexPacsViewerInstance";

        // Port of the single-instance hand-over on localhost (SingleInstance adds the session id).
        private const ushort SingleInstancePort = 28423;

        [STAThread]
        private static void Main(string[] args)
        {
            // A ClickOnce start passes its arguments in the activation query.
            if (ApplicationDeployment.IsNetworkDeployed && ApplicationDeployment.CurrentDeployment.ActivationUri != null)
            {
                App.CommandLine = new Arguments(ApplicationDeployment.CurrentDeployment.ActivationUri.Query);
            }
            else
            {
                App.CommandLine = new Arguments(args);
            }
            AppDomain.CurrentDomain.SetPrincipalPolicy(PrincipalPolicy.WindowsPrincipal);

            // A second start hands its arguments to the running viewer and ends.
            if (!SingleInstance.IsSingleInstance(ApplicationName, App.ActivateSingleInstance, SingleInstancePort, args))
            {
                return;
            }

            try
            {
                Application.EnableVisualStyles();
                App app = App.Instance;

                // The Bootstrapper checks the licence in its constructor; without a valid one it
                // throws and the viewer stops here.
                using (var bootstrapper = new Bootstrapper(App.CommandLine))
                {
                    bootstrapper.Run();
                    app.ServiceProvider = bootstrapper.Container;

                    app.IsRunningAsClickOnce = ApplicationDeployment.IsNetworkDeployed;
                    // CD mode: the viewer runs from the patient CD it was burnt on.
                    app.IsCdMode = new DriveInfo(Path.GetPathRoot(AppDomain.CurrentDomain.BaseDirectory)).DriveType == DriveType.CDRom;
                    app.IsRunningLimitedUseMode = App.CommandLine.ContainsKey(IntegrationParameters.RunWithoutAuthenticationUserLimitedUseToken.ToString());

                    ShowStudyBrowser(app);
                    SplashScreenAuthentication.RegisterForMessages();

                    app.AnalysisService = AnalysisServiceFactory.Create();
                    app.AnalysisServiceMonitor = new AnalysisServiceMonitor(app.AnalysisService);

                    // The automation host, up before the data sources log in (their credentials may
                    // come through it): HostAddresses.PacsViewer unless /AutomationHost=URL names another.
                    App.AutomationHost = new PacsViewerAutomationHost(App.CommandLine.ContainsKey("AutomationHost") ? App.CommandLine["AutomationHost"] : HostAddresses.PacsViewer);
                    App.AutomationHost.SetUIDispatcher(app.UIDispatcher);
                    App.AutomationHost.Start();

                    app.DataSources = new DataSources();
                    new UserAuthentication(app.DataSources);
                    app.MainForm = new MainForm();
                    app.MainForm.InitializeInstance();

                    app.DataSources.Load();
                    app.DataSourceTester = new DataSourceTester(app.DataSources);
                    app.DataSourceTester.Start();

                    PluginManager.Instance.LoadPlugins();

                    // Once the main window is up (MainForm.OnLoad has set up the providers and the
                    // default light box), the studies named at the start are opened.
                    app.MainForm.Shown += (sender, e) =>
                    {
                        app.MainForm.SetFinishedLoading();
                        app.MainForm.OpenInitialStudies();
                        App.AutomationHost.SignalReady();
                    };
                    Application.Run(app.MainForm);
                    App.AutomationHost.Stop();
                }
            }
            finally
            {
                SingleInstance.SignalInstanceExit();
            }
        }

        // The WPF study browser is opened in a method of its own, so that Main compiles where WPF is
        // not installed (Mono) and reaches the licence check.
        private static void ShowStudyBrowser(App app)
        {
            app.StudyBrowser = new StudyBrowserViewWindow(app.SupportsPreliminaryReports, app.IsCdMode);
            app.StudyBrowser.Show();
        }
    }
}
