/*
 * Discovers plugin DLLs under the Plugins folder, loads each DLL into its own AppDomain, and keeps
 * the resulting plugin objects in one list owned by a single shared PluginManager. LoadPlugins
 * first unloads whatever is already loaded. It then builds references for every matching DLL, and
 * InitializePlugins injects callbacks, checks dependencies and drops the plugins that fail.
 * PluginMessaging is created by the manager's constructor. It subscribes to mediator messages and
 * viewer study events and forwards them as ListDictionary arguments to the loaded plugins that
 * implement the matching interfaces. Each call into a plugin is wrapped, so a failing plugin is
 * logged and the remaining plugins are still called.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using Meltavex.Applications.PacsViewer.AppCore.Mediators;
using Meltavex.Applications.PacsViewer.ThirdPartyIntegration.Callbacks;
using Meltavex.Common.Configuration;
using Meltavex.PACS.ClientData.Messages;
using Meltavex.Pacs.PacsViewer;
using Meltavex.Pacs.Plugins.Interfaces;
using Meltavex.Instrumentation;

namespace Meltavex.Applications.PacsViewer.ThirdPartyIntegration
{
    public class PluginManager
    {
        #region Fields
        /// <summary>
        /// Static and shared by every instance; in this class only the machine-level cleanup reads
        /// it.
        /// </summary>
        private static readonly ApplicationSettings _settings = new ApplicationSettings();

        /// <summary>
        /// Created on the first read of Instance; the protected constructor leaves Instance or a
        /// subclass as the ways to get a manager.
        /// </summary>
        private static PluginManager _instance;
        /// <summary>
        /// Holds one entry per plugin object. Several entries share one AppDomain and DllName when
        /// a single DLL yields several implementers. CreatePluginReferences fills it,
        /// InitializePlugins prunes it and UnloadPlugins empties it.
        /// </summary>
        protected readonly List<PluginReference> _plugins = new List<PluginReference>();
        protected PluginMessaging _messaging;
        #endregion

        #region Properties

        public static string PluginDirectory
        {
            // A relative path, so Directory calls resolve it against the process's current working
            // directory.
            get { return @"Plugins"; }
        }

        public static PluginManager Instance
        {
            // Lazily created on first access and then reused for the rest of the process.
            get { return _instance ?? (_instance = new PluginManager()); }
        }
        #endregion

        #region Constructor
        protected PluginManager()
        {
            // Building the messaging here registers its mediator handlers as soon as the manager
            // exists, before any plugin loads. The handlers query the plugin list when each event
            // fires, so they see plugins loaded later.
            _messaging = new PluginMessaging(this);
        }
        #endregion

        public IEnumerable<T> GetImplementingPlugins<T>()
        {
            // Filters by runtime type and casts, so an object implementing several plugin
            // interfaces appears in each matching query. The query is lazy, so each enumeration
            // reads the list as it is at that moment.
            return _plugins.Where(pluginRef => pluginRef.Plugin is T).Select(pluginRef => (T)pluginRef.Plugin);
        }

        public void LoadPlugins()
        {
            // Do not care if there was a problem, it can't get more broken than it was.
            try
            {
                // The download and the unload share one try block. If the download throws, the
                // unload of previously loaded plugins is skipped, but loading still continues to
                // the scan.
                App.Instance.DownloadClickOnceGroup("Plugins", true);
                UnloadPlugins();
            }
            catch (Exception e)
            {
                Logging.Default.Verbose("Could not unload plugins before loading plugins", e);

            }

            try
            {
                if (Directory.Exists(PluginDirectory))
                {
                    // Only immediate subfolders are searched. For example,
                    // Plugins\A\XNovaPacsPlugin.dll is picked up, but a matching DLL placed
                    // directly in Plugins is not.
                    foreach (string pluginFolder in Directory.GetDirectories(PluginDirectory))
                    {
                        // The try sits inside the loop, so a failure in one plugin folder is
                        // logged and the remaining folders are still scanned.
                        try
                        {
                            foreach (string pluginDll in Directory.GetFiles(pluginFolder, "*NovaPacsPlugin.dll"))
                            {
                                CreatePluginReferences(pluginFolder, pluginDll);
                            }
                        }
                        catch (Exception ex)
                        {
                            Logging.Default.Error(string.Format("Failed to load plugin from {0}", pluginFolder),
                                                  ErrorSeverity.Severe, ex);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logging.Default.Error("Viewer could not access plugin directory",
                    ErrorSeverity.Severe, ex);
            }

            // Runs even when the directory is missing or unreadable; with an empty list it does
            // nothing beyond the login-state call.
            InitializePlugins();
            
        }

        public void PluginsCleanup()
        {
            MModel_PeerVueRegistryCleanup();
        }

        private void MModel_PeerVueRegistryCleanup()
        {
            // On ClickOnce installs any settings on the machine are shared across
            // each user. This means one user can overwhelm another users settings
            // if they're shared. Since we dont support installing plugins on a 
            // ClickOnce install then we should ignore any settings on the machine
            // level.
            if (App.Instance.IsRunningAsClickOnce)
                return;

            // Each deletion is guarded by an existence check, so absent keys are skipped and a
            // repeated run finds nothing left to delete.
            if (_settings.Machine.Exists("PeerVue Enabled"))
                _settings.Machine.DeleteSetting("PeerVue Enabled");

            if (_settings.Machine.Exists("PeerVue Address"))
                _settings.Machine.DeleteSetting("PeerVue Address");

            if (_settings.Machine.Exists("PeerVue Enable XML Integration"))
                _settings.Machine.DeleteSetting("PeerVue Enable XML Integration");

            if (_settings.Machine.Exists("PeerVue XML File Location"))
                _settings.Machine.DeleteSetting("PeerVue XML File Location");

            if (_settings.Machine.Exists("PeerVue Temp File Location"))
                _settings.Machine.DeleteSetting("PeerVue Temp File Location");

            if (_settings.Machine.Exists("PeerVue Username"))
                _settings.Machine.DeleteSetting("PeerVue Username");

            if (_settings.Machine.Exists("PeerVue Password"))
                _settings.Machine.DeleteSetting("PeerVue Password");

            if (_settings.Machine.Exists("PeerVue PacsID"))
                _settings.Machine.DeleteSetting("PeerVue PacsID");

            if (_settings.Machine.Exists("PeerVue Integration Points"))
                _settings.Machine.DeleteSetting("PeerVue Integration Points");

            if (_settings.Machine.Exists("PeerVue Home"))
                _settings.Machine.DeleteSetting("PeerVue Home");

            if (_settings.Machine.Exists("MModal Integration"))
                _settings.Machine.DeleteSetting("MModal Integration");

            if (_settings.Machine.Exists("MModal In Folder Path"))
                _settings.Machine.DeleteSetting("MModal In Folder Path");

            if (_settings.Machine.Exists("MModal Out Folder Path"))
                _settings.Machine.DeleteSetting("MModal Out Folder Path");

            if (_settings.Machine.Exists("MModal Temp Folder Path"))
                _settings.Machine.DeleteSetting("MModal Temp Folder Path");

            if (_settings.Machine.Exists("MModal Username"))
                _settings.Machine.DeleteSetting("MModal Username");

            if (_settings.Machine.Exists("MModal Password"))
                _settings.Machine.DeleteSetting("MModal Password");
        }

        /// <summary>
        /// Creates one AppDomain per DLL, named after the file, and creates a loader instance
        /// inside that domain. That loader loads the assembly and instantiates its IMeltavexPlugin
        /// implementers. Every object it returns is stored with the same domain and DLL path.
        /// </summary>
        private void CreatePluginReferences(string pluginDirectory, string pluginDll)
        {
            if (string.IsNullOrEmpty(pluginDll))
                return;

            System.AppDomain appDomain = null;
            // Set only in the catch blocks. A successful load keeps the domain alive because the
            // stored plugin references belong to it.
            bool unloadNeeded = false;

            try
            {
                appDomain = System.AppDomain.CreateDomain(Path.GetFileName(pluginDll));

                AppDomainAssemblyLoader proxy = (AppDomainAssemblyLoader)appDomain.CreateInstanceAndUnwrap(
                    typeof(AppDomainAssemblyLoader).Assembly.FullName,
                    typeof(AppDomainAssemblyLoader).FullName);

                proxy.LoadAssemblyFrom(pluginDll);

                foreach (var plugin in proxy.CreateImplementersOf<IMeltavexPlugin>())
                {
                    var pluginRef = new PluginReference() { AppDomain = appDomain, Plugin = plugin, DllName = pluginDll };
                    _plugins.Add(pluginRef);
                }

            }
            catch (TargetInvocationException badP)
            {
                // A BadImageFormatException inside the invocation wrapper is logged as a warning
                // about missing dependencies; any other inner cause is logged as an error.
                unloadNeeded = true;
                if (badP.InnerException is BadImageFormatException)
                {
                    Logging.Default.Warning(
                        string.Format("Plugin could not be created from {0} Needed dependencies are not present or not installed.", pluginDll),
                        ErrorSeverity.Severe, badP);
                }
                else
                    Logging.Default.Error(
                        string.Format("Plugin could not be created from {0}", pluginDll),
                        ErrorSeverity.Severe, badP);
            }
            catch (Exception ex)
            {
                unloadNeeded = true;
                Logging.Default.Error(
                    string.Format("Plugin could not be created from {0}", pluginDll),
                    ErrorSeverity.Severe, ex);

            }
            finally
            {
                // appDomain is still null if CreateDomain itself threw, so the check skips the
                // unload in that case.
                if (unloadNeeded && appDomain != null)
                    System.AppDomain.Unload(appDomain);
            }
        }

        protected void InitializePlugins()
        {
            // Rejected plugins are collected here and removed after the loop, because changing
            // _plugins while it is being enumerated makes List<T> throw.
            var badPlugins = new List<PluginReference>();
            foreach (PluginReference plugin in _plugins)
            {
                try
                {
                    // Inject our callbacks into each plugin
                    _messaging.InjectCallbacks(plugin.Plugin);

                    // Callbacks are injected before this check, so even a rejected plugin has
                    // received them. A plugin reporting missing dependencies is never initialized
                    // but is still torn down below.
                    if (!plugin.Plugin.AreDependenciesPresent())
                        badPlugins.Add(plugin);
                    else
                        plugin.Plugin.Initialize();
                }
                catch (Exception ex)
                {
                    Logging.Default.Error("Could not initialize plugin:" + plugin.DllName, ErrorSeverity.Severe, ex);
                    badPlugins.Add(plugin);
                }
            }
            UpdatePluginLoginState();

            foreach (var badPlugin in badPlugins)
            {
                UnloadPlugin(badPlugin);
                // Matching by DllName removes every plugin from the same DLL together, which
                // agrees with their shared AppDomain having just been unloaded.
                _plugins.RemoveAll(plugin => plugin.DllName == badPlugin.DllName);
            }
        }

        private void UpdatePluginLoginState()
        {
        }

        /// <summary>
        /// TearDown failures are swallowed so the AppDomain unload still runs. With unloadAppDomain
        /// false, only TearDown is called and the domain stays loaded.
        /// </summary>
        private void UnloadPlugin(PluginReference plugin, bool unloadAppDomain = true)
        {
            try
            {
                plugin.Plugin.TearDown();
            }
            catch (Exception) {}

            try
            {
                // Unload the entire App Domain for a plugin, this will completely remove it from this process
                if (unloadAppDomain && plugin.AppDomain != null)
                    System.AppDomain.Unload(plugin.AppDomain);
            }
            catch (Exception ex)
            {
                Logging.Default.Error(string.Format("Exception when unloading AppDomain for plugin: {0}", plugin.DllName), ErrorSeverity.Severe, ex);
            }
        }

        /// <summary>
        /// Every plugin is torn down before the list is cleared. Passing false keeps their
        /// AppDomains loaded, but the manager no longer holds any reference to them.
        /// </summary>
        public void UnloadPlugins(bool unloadAppDomains = true)
        {
            foreach (var plugin in _plugins)
                UnloadPlugin(plugin, unloadAppDomains);

            _plugins.Clear();
        }
    }

    /// <summary>
    /// A value type, so an entry read from the list is a copy, and setting its properties does not
    /// change the stored entry. DllName can only be set within this assembly.
    /// </summary>
    public struct PluginReference
    {
        public AppDomain AppDomain { get; set; }
        public string DllName { get; internal set; }
        public IMeltavexPlugin Plugin { get; set; }
    }

    public class PluginMessaging
    { 
        #region Fields
        #endregion

        #region Properties
        /// <summary>
        /// When non-null, it narrows which plugins receive the three study notifications below;
        /// when null, every study-controller plugin receives them.
        /// </summary>
        public PluginInitiatedStudyOperation PluginInitiatingStudyOperation { get; set; }

        private PluginManager _pluginManager;

        #endregion
        /// <summary>
        /// Registration happens here, so constructing a PluginMessaging immediately attaches its
        /// handlers to the mediators.
        /// </summary>
        public PluginMessaging(PluginManager pluginManager)
        {
            _pluginManager = pluginManager;
            RegisterForMessages();
        }

        internal void RegisterForMessages()
        {
            // Viewer study events are subscribed only once the main form reports ready, and only
            // if the form and its viewer exist at that point.
            ThirdPartyMediator.Instance.Register(ThirdParyMediatorMessages.OnMainFormReady, RegisterForStudyEvents);
            ThirdPartyMediator.Instance.Register(ThirdParyMediatorMessages.OnPacsStudySwitch, OnStudySwitch);
            AuthenticationMediator.Instance.Register(AuthenticationMessages.SingleAuthenticationComplete, OnAuthenticationOccurred);
        }

        internal void UnregisterForMessages()
        {
            // Detaches the same handlers RegisterForMessages added. Removing an event handler that
            // was never attached has no effect, so calling this before the main form was ready is
            // harmless.
            ThirdPartyMediator.Instance.Unregister(ThirdParyMediatorMessages.OnMainFormReady, RegisterForStudyEvents);
            ThirdPartyMediator.Instance.Unregister(ThirdParyMediatorMessages.OnPacsStudySwitch, OnStudySwitch);
            AuthenticationMediator.Instance.Unregister(AuthenticationMessages.SingleAuthenticationComplete, OnAuthenticationOccurred);

            if (App.Instance.MainForm != null && App.Instance.MainForm.DicomViewer != null)
            {
                App.Instance.MainForm.DicomViewer.StudyOpened -= OnStudyOpened;
                App.Instance.MainForm.DicomViewer.StudyClosed -= OnStudyClosed;
            }
        }

        /// <summary>
        /// Acts only when the message object is a DataSource with an auth token carrying user
        /// information. Plugins receive the source name under DATASOURCENAME and the user name
        /// under USERNAME.
        /// </summary>
        private void OnAuthenticationOccurred(object obj)
        {
            var dataSource = obj as Meltavex.PACS.Data.DataSource;
            if (dataSource != null && dataSource.AuthToken != null && dataSource.AuthToken.UserInformation != null)
            {
                var args = new System.Collections.Specialized.ListDictionary();
                args["DATASOURCENAME"] = dataSource.SourceName;
                args["USERNAME"] = dataSource.AuthToken.UserInformation.UserName;

                // Each Login call has its own try, so one plugin throwing does not stop the others
                // from being notified.
                foreach (var plugin in _pluginManager.GetImplementingPlugins<IAuthenticationPlugin>())
                    try
                    {
                        plugin.Login(args);
                    }
                    catch (Exception ex)
                    {
                        Logging.Default.Error("Plugin call to Login threw Exception", ErrorSeverity.Severe, ex);
                    }
            }
        }

        private void RegisterForStudyEvents(object obj)
        {
            if (App.Instance.MainForm != null && App.Instance.MainForm.DicomViewer != null)
            {
                App.Instance.MainForm.DicomViewer.StudyOpened += OnStudyOpened;
                App.Instance.MainForm.DicomViewer.StudyClosed += OnStudyClosed;
            }
        }

        /// <summary>
        /// The message object must be the study view model itself; anything else, or a model
        /// without document data, sends nothing.
        /// </summary>
        private void OnStudySwitch(object obj)
        {
            var model = obj as DicomViewer.StudyDocumentViewModel;
            if (model == null || model.Model == null || model.Model.DocumentData == null)
                return;

            var args = new System.Collections.Specialized.ListDictionary();
            args["ACCESSIONNUMBER"] = model.Model.DocumentData.AccessionNumber;
            args["ISCURRENTSTUDY"] = model.IsCurrentStudy;

            // With no recorded operation, every plugin passes. Otherwise a plugin passes only when
            // the recorded type is not STUDYSWITCH and it is not the recorded plugin. For example,
            // with STUDYSWITCH recorded, no plugin is notified; with STUDYOPEN recorded by plugin
            // A, every plugin except A is.
            foreach (var plugin in _pluginManager.GetImplementingPlugins<IStudyControllerPlugin>().
                Where(plugin => PluginInitiatingStudyOperation == null ||
                                (PluginInitiatingStudyOperation.OperationType != PluginStudyOperationType.STUDYSWITCH && plugin != PluginInitiatingStudyOperation.Plugin)))
                try
                {
                    plugin.OnStudySwitched(args);
                }
                catch (Exception ex)
                {
                    Logging.Default.Error("Plugin OnStudySwitched threw Exception", ErrorSeverity.Severe, ex);
                }
        }

        /// <summary>
        /// Builds the same accession-number and current-study arguments as OnStudySwitch and
        /// applies the same filter, but checks the recorded type against STUDYCLOSE.
        /// </summary>
        protected void OnStudyClosed(object sender, EventArgs e)
        {
            var model = sender as DicomViewer.StudyDocumentViewModel;
            if (model == null || model.Model == null || model.Model.DocumentData == null)
                return;

            var args = new System.Collections.Specialized.ListDictionary();
            args["ACCESSIONNUMBER"] = model.Model.DocumentData.AccessionNumber;
            args["ISCURRENTSTUDY"] = model.IsCurrentStudy;

            foreach (var plugin in _pluginManager.GetImplementingPlugins<IStudyControllerPlugin>().
                Where(plugin => PluginInitiatingStudyOperation == null ||
                                (PluginInitiatingStudyOperation.OperationType != PluginStudyOperationType.STUDYCLOSE && plugin != PluginInitiatingStudyOperation.Plugin)))
                try
                { 
                    plugin.OnStudyClosed(args);
                }
                catch (Exception ex)
                {
                    Logging.Default.Error("Plugin OnStudyClosed threw Exception", ErrorSeverity.Severe, ex);
                }
        }

        /// <summary>
        /// Mirrors OnStudyClosed, with the filter checking the recorded type against STUDYOPEN; the
        /// sender must be the view model or nothing is sent.
        /// </summary>
        protected void OnStudyOpened(object sender, EventArgs e)
        {
            var model = sender as DicomViewer.StudyDocumentViewModel;
            if (model == null || model.Model == null || model.Model.DocumentData == null)
                return;

            var args = new System.Collections.Specialized.ListDictionary();
            args["ACCESSIONNUMBER"] = model.Model.DocumentData.AccessionNumber;
            args["ISCURRENTSTUDY"] = model.IsCurrentStudy;

            foreach (var plugin in _pluginManager.GetImplementingPlugins<IStudyControllerPlugin>().
                Where(plugin => PluginInitiatingStudyOperation == null ||
                                (PluginInitiatingStudyOperation.OperationType != PluginStudyOperationType.STUDYOPEN && plugin != PluginInitiatingStudyOperation.Plugin)))
                try
                {
                    plugin.OnStudyOpened(args);
                }
                catch (Exception ex)
                {
                    Logging.Default.Error("Plugin OnStudyOpened threw Exception", ErrorSeverity.Severe, ex);
                }
        }

        /// <summary>
        /// Every plugin gets the general callback. One more callback is set for each of the three
        /// interfaces it implements, so a single object can receive several. Only the
        /// study-controller callback is given this messaging instance.
        /// </summary>
        public void InjectCallbacks(IMeltavexPlugin plugin)
        {
            plugin.MeltavexPluginCallback = new MeltavexPluginCallback(plugin);
            if (plugin is IStudyControllerPlugin)
                ((IStudyControllerPlugin)plugin).StudyControllerCallback = new StudyControllerPluginCallback(this, plugin);
            if (plugin is IPacsViewerPlugin)
                ((IPacsViewerPlugin)plugin).PacsViewerPluginCallback = new PacsViewerPluginCallback();
            if (plugin is ICryptographyClientPlugin)
                ((ICryptographyClientPlugin)plugin).CryptographyCallback = new CryptographyClientPluginCallback();
        }
    }
}
