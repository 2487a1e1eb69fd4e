using Meltavex.Libraries.WindowsControls;
using Meltavex.Pacs.PacsViewer;
using System;
using System.Collections.Generic;

namespace Meltavex.Applications.PacsViewer
{
    /// <summary>
    /// Holds the one configured CD burner (a PatientCDCreator), created lazily from the
    /// "CD Burning Provider" setting, and the names the options page offers for it.
    /// </summary>
    internal static class CDBurningProviders
    {
        private static readonly Dictionary<string, ControlItem> _aliases = new Dictionary<string, ControlItem>();
        private static PatientCDCreator _provider;

        /// <summary>
        /// Creates and initializes the burner the settings name; any other name is resolved as a
        /// type name, ignoring case, and throws if it cannot be found.
        /// </summary>
        // An empty provider setting means the Windows XP burner, so a provider is always named.
        public static bool IsAvailable { get { return true; } }

        public static void Initialize()
        {
            string text = App.Instance.AppSettings.CDBurningProvider.ToUpper().Trim();
            Type type;
            switch (text)
            {
                case "":
                case "XP":
                    type = typeof(XPPatientCDCreator);
                    break;
                case "IMAPI":
                    type = typeof(IMAPIPatientCDCreator);
                    break;
                case "IMAPI2":
                    type = typeof(IMAPI2PatientCDCreator);
                    break;
                case "ISO":
                    type = typeof(IMAPI2PatientISOCreator);
                    break;
                case "PRIMERA":
                    type = typeof(PrimeraPatientCDCreator);
                    break;
                default:
                    type = Type.GetType(text, true, true);
                    break;
            }

            PatientCDCreator creator = (PatientCDCreator)Activator.CreateInstance(type, true);
            creator.Initialize();
            CDBurningProviders._provider = creator;
        }

        public static Dictionary<string, ControlItem> Aliases
        {
            get
            {
                // The built-in burners are added on first read.
                if (CDBurningProviders._aliases.Count == 0)
                {
                    CDBurningProviders._aliases.Add("XP", new ControlItem("Windows XP", "XP"));
                    CDBurningProviders._aliases.Add("IMAPI", new ControlItem("IMAPI", "IMAPI"));
                    CDBurningProviders._aliases.Add("IMAPI2", new ControlItem("IMAPI2", "IMAPI2"));
                    CDBurningProviders._aliases.Add("ISO", new ControlItem("ISO image", "ISO"));
                    CDBurningProviders._aliases.Add("PRIMERA", new ControlItem("Primera", "PRIMERA"));
                }
                return CDBurningProviders._aliases;
            }
        }

        public static PatientCDCreator Current
        {
            get
            {
                if (CDBurningProviders._provider == null)
                {
                    CDBurningProviders.Initialize();
                }

                return CDBurningProviders._provider;
            }
        }
    }
}
