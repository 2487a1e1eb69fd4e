/*
 * Chooses, creates and holds the single dictation provider for the application, based on the
 * provider name in the application settings. The name is upper-cased and trimmed, then mapped to a
 * built-in provider type or to a plugin. Initialize builds and starts an instance, which Current
 * hands out and creates on first use. Aliases lists the built-in names plus every dictation plugin
 * for display, and TearDown releases the current provider.
 */
using System;
using System.Windows.Forms;
using System.ServiceProcess;
using System.IO;
using System.Management;
using System.Diagnostics;
using Meltavex.Pacs.PacsViewer;
using Meltavex.Libraries.WindowsControls;
using Meltavex.PACS.Services;
using Meltavex.Libraries.Viewer.Extensions.Dictation;
using Meltavex.Pacs.Plugins.Interfaces;
using Meltavex.Applications.PacsViewer.ThirdPartyIntegration;
using Meltavex.Instrumentation;
using System.Linq;
using System.Collections.Generic;

namespace Meltavex.Applications.PacsViewer
{
    public static class DictationProviders
    {
        private static IDictationProvider _provider = null;
        private static Dictionary<string, ControlItem> _aliases = new Dictionary<string, ControlItem>();

        public static bool IsAvailable
        {
            get
            {
                // Dictation counts as available only when a provider name is configured and the
                // user holds the dictate-for-transcription permission; an empty setting makes it
                // unavailable here even though DictationProviderType would fall back to BASIC.
                return !String.IsNullOrEmpty(App.Instance.AppSettings.DictationProvider.ToUpper().Trim()) && App.Instance.IsAuthorized<NovaPacsPermission>(NovaPacsPermission.DictateForTranscription);
            }
        }

        public static void Initialize()
        {
            // If there is an existing provider, tear it down in case another operation is underway.
            if (_provider != null)
                _provider.TearDown();

            // _provider stays null while the new instance is being built.
            _provider = null;

            IDictationProvider provider = null;

            try
            {
                Type dictationProviderType = DictationProviderType;

                // provider name may be the name of a plugin or one of the existing named providers, like "FILE" or "DRAGON."
                if(dictationProviderType == typeof(IDictationPlugin))
                {
                    // A plugin match is signalled by the interface type itself, so the configured
                    // name is passed to the wrapper to find the plugin.
                    provider = new Meltavex.Applications.PacsViewer.ThirdPartyIntegration.Wrappers.DictationPluginWrapper(DictationProviderName);
                }
                else
                {
                    // otherwise, it IS the type, and is one of the existing ones.
                    provider = Activator.CreateInstance(dictationProviderType) as IDictationProvider;
                }

                // CreateInstance combined with "as" yields null for a type that is not a provider,
                // and in that case nothing is initialized.
                if (provider != null)
                    provider.Initialize();
            }
            catch (Exception ex)
            {
                //
                // Just log it... we don't want to bomb here because it might be
                // easier to fix (i.e. turn off dictation integration in the event of an
                // error)
                //
                Logging.Default.Verbose("Initialize of dictation provider failed.", ex);
            }

            // Reached after success or after a logged failure. An unknown name leaves _provider
            // null, so Current retries Initialize on every access, while a provider whose own
            // Initialize threw is still stored.
            _provider = provider;
        }

        public static void TearDown()
        {
            try
            {
                // The instance is kept after tear-down, so Current goes on returning it rather
                // than building a new one.
                if (_provider != null)
                    _provider.TearDown();
            }
            catch (Exception ex)
            {
                Logging.Default.Verbose("TearDown of dictation provider failed.", ex);
            }
        }

        public static Dictionary<string, ControlItem> Aliases
        {
            get
            {
                // The dictionary is filled once, on first access, so plugins added later are not
                // picked up. Keys are upper case, and a plugin whose upper-cased name matches an
                // existing key makes Add throw.
                if (_aliases.Count == 0)
                {
                    _aliases.Add("BASIC", new ControlItem(Strings.R_DictationProviders0002, "BASIC"));
                    _aliases.Add("FILE", new ControlItem(Strings.R_DictationProviders0003, "FILE"));
                    _aliases.Add("DRAGON", new ControlItem("DRAGON", "DRAGON"));
                    _aliases.Add("CMDLINE", new ControlItem("CMDLINE", "CMDLINE"));

                    foreach (IDictationPlugin plugin in PluginManager.Instance.GetImplementingPlugins<IDictationPlugin>())
                    {
                        string providerName = plugin.ProviderName.ToUpper();
                        _aliases.Add(providerName, new ControlItem(providerName, providerName));
                    }
                }

                return _aliases;
            }
        }

        public static IDictationProvider Current
        {
            get
            {
                Trace.WriteLine(String.Format("<Dictation> Getting Current provider. {0}", DateTime.Now.ToString("HH:mm:ss FFFF")));
                // Lazy creation: the first access after start-up, or after an Initialize that left
                // no provider, builds one here.
                if (_provider == null)
                {
                    Trace.WriteLine(String.Format("<Dictation> Current provider is null. {0}", DateTime.Now.ToString("HH:mm:ss FFFF")));
                    Initialize();
                }
                
                return _provider;
            }
        }

        internal static string DictationProviderName
        {
            get
            {
                return App.Instance.AppSettings.DictationProvider.ToUpper().Trim();
            }
        }

        internal static Type DictationProviderType
        {
            get
            {
                string providerName = DictationProviderName;

                if (providerName.Length == 0)
                {
                    // An empty setting selects the BASIC provider.
                    providerName = "BASIC";
                }

                switch (providerName)
                {
                    // These five names share the file-based provider.
                    case "NOVARIS":
                    case "POWERSCRIBE":
                    case "FILE":
                    case "BASIC":
                    case "DRAGON":
                        return typeof(FileBasedDictationProvider);
                    case "CMDLINE":
                        return typeof(CommandLineDictationProvider);
                    // This name is migrated in place. The app setting is rewritten to a name
                    // handled above, and machine settings for the launcher executable, the dictate
                    // file and its XML template are written. The template holds bracketed
                    // placeholder tokens, and the file-based type is returned.
                    case "DRAGONOLD":
                        Meltavex.Common.Configuration.Settings oldSettings = new Meltavex.Common.Configuration.ApplicationSettings();
                        App.Instance.AppSettings.DictationProvider = "DRAGON";
                        oldSettings.Machine.SetString("Dictate File Executable", "Meltavex.DictationLauncher.exe");
                        oldSettings.Machine.SetString("Dictate File Location", "Dictate.xml");
                        string newTemplate = "<?xml version=\"1.0\"?><FileBasedDictationStartupParameters xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\"><RemoteAddress>[[REMOTEADDRESS]]</RemoteAddress><RemotePort>[[REMOTEPORT]]</RemotePort><RemotingObject>[[REMOTINGOBJECT]]</RemotingObject><PatientID>[[PATIENTID]]</PatientID><PatientGroup>[[PATIENTGROUP]]</PatientGroup><AccessionNumber>[[ACCESSIONNUMBER]]</AccessionNumber><StudyUID>[[STUDYUID]]</StudyUID><Ticket>[[TICKET]]</Ticket><ContextDisplay>[[CONTEXTDISPLAY]]</ContextDisplay><Facility>[[FACILITY]]</Facility><Modality>[[MODALITY]]</Modality><Message>[[MESSAGE]]</Message><AudioFormType>[[AUDIOFORMTYPE]]</AudioFormType><FileName>[[FILENAME]]</FileName></FileBasedDictationStartupParameters>";
                        oldSettings.Machine.SetString("Dictate File Template", newTemplate);
                        return typeof(FileBasedDictationProvider);
                    // Any other name is matched case-insensitively against plugin provider names;
                    // an unmatched name throws, and Initialize catches and logs that exception.
                    default:
                        // Look for external provider types.
                        if (PluginManager.Instance.GetImplementingPlugins<IDictationPlugin>().Any(plugin => plugin.ProviderName.ToUpper() == providerName))
                            return typeof(IDictationPlugin);

                        throw new ApplicationException(string.Format("Unknown dictation provider: {0}. Please select a supported dictation provider in the options.", providerName));
                }
            }
        }
    }

    internal class IDictationSystem
    {
    }
}
