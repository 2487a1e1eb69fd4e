/*
 * Chooses and lazily creates the mammography provider named by the MammoProvider application
 * setting. MammoProviderType turns the setting into a type, Initialize creates it through
 * Activator and calls its own Initialize, and Current runs that on first use and caches the result
 * in _provider. Aliases supplies the built-in choices that an options combo can list.
 */
using System;
using System.Collections.Generic;
using Meltavex.Instrumentation;
using Meltavex.Libraries.Viewer.Extensions.Mammo;
using Meltavex.Libraries.WindowsControls;
using Meltavex.Pacs.PacsViewer;

namespace Meltavex.Applications.PacsViewer
{
    internal static class MammoProviders
    {
        /// <summary>
        /// Stays null until Initialize succeeds; Current treats null as not yet built, so a failed
        /// attempt is tried again on the next access.
        /// </summary>
        private static IMammoProvider _provider = null;
        private static readonly Dictionary<string, ControlItem> _aliases = new Dictionary<string, ControlItem>();

        public static bool IsAvailable { get { return !String.IsNullOrEmpty(App.Instance.AppSettings.MammoProvider.ToUpper().Trim()); } }

        public static void Initialize()
        {
            IMammoProvider provider = null;

            Type providerType = MammoProviderType;
            // Cleared before the new provider is built, so if construction or provider.Initialize
            // throws, _provider is left null rather than pointing at the previous provider.
            _provider = null;

            if (providerType != null)
            {
                provider = (Activator.CreateInstance(providerType)) as IMammoProvider;
            }

            if (provider != null)
            {
                provider.Initialize();
            }

            _provider = provider;
        }

        public static Dictionary<string, ControlItem> Aliases
        {
            get
            {
                // Filled on first access and reused afterwards; keys are upper case to match the
                // normalized setting.
                if (_aliases.Count == 0)
                {
                    _aliases.Add("CMDLINE", new ControlItem("CmdLine", "CMDLINE"));
                    _aliases.Add("BELLENO", new ControlItem("BELLENO", "BELLENO"));
                }

                return _aliases;
            }
        }

        public static IMammoProvider Current
        {
            get
            {
                if (null == _provider)
                {
                    try
                    {
                        Initialize();
                    }
                    catch (Exception ex)
                    {
                        // The failure is logged as non-critical and Current returns null, so
                        // callers must cope with a missing provider.
                        Logging.Default.Error(ex.Message, ErrorSeverity.NonCritical, ex);
                        _provider = null;
                    }
                }

                return _provider;
            }
        }

        internal static Type MammoProviderType
        {
            get
            {
                Type type;
                // Normalized before matching: " cmdline " becomes "CMDLINE" and maps to
                // CommandLineMammoProvider, and "DEXELA" maps to the same type.
                string provider = App.Instance.AppSettings.MammoProvider.ToUpper().Trim();               

                // Look for exact match:
                if (provider.Length == 0)
                {
                    return null;
                }
                else if (provider == "DEXELA" || provider == "CMDLINE")
                {
                    type = typeof(CommandLineMammoProvider);
                }
                else if (provider == "BELLENO")
                {
                    type = typeof (Meltavex.Libraries.Viewer.Extensions.Mammo.BELLENOMammoProvider);
                }
                else
                {
                    // Any other value is taken as a type name; with throwOnError true a name that
                    // cannot be resolved throws, and ignoreCase true lets the upper-cased text
                    // still match.
                    type = Type.GetType(provider, true, true);
                }

                if (type == null)
                {
                    throw new ApplicationException(string.Format(Strings.MammoProviders0001, provider));
                }

                return type;
            }
        }
    }
}
