/*
 * Machine-level settings for the mammography station; each getter calls GetString on the machine
 * settings with a built-in default value.
 */
using Meltavex.Common.Configuration;

namespace Meltavex.Libraries.Viewer.Extensions.Mammo
{
    internal class MammoSettings
    {
        private static readonly ApplicationSettings _settings =
            new ApplicationSettings();

        public static string MammoExecutablePath
        {
            get { return _settings.Machine.GetString("Mammo Executable Path", @"C:\Program Files\BELLENO\WorkstationOne\bin\Launcher.exe"); }
        }

        public static string MammoCommandLineArguments
        {
            get { return _settings.Machine.GetString("Mammo Command Line Args", @"-patientid=[[PATIENTID]] -nosplash"); }
        }

        public static string MammoExitCommandLineArguments
        {
            get { return _settings.Machine.GetString("Mammo Exit Command Line Args", @"-stop"); }
        }

        /// <summary>
        /// Arguments that LaunchBELLENO passes when it starts the station executable.
        /// </summary>
        public static string MammoBELLENOCommandLineArguments
        {
            get { return _settings.Machine.GetString("Mammo BELLENO Command Line Args", "-noworklist"); }
        }

        /// <summary>
        /// Address that Initialize connects the duplex client to; the default points at a local TCP
        /// port.
        /// </summary>
        public static string MammoBELLENOWorkstationEndpoint
        {
            get { return _settings.Machine.GetString("Mammo BELLENO Workstation Endpoint", "net.tcp://localhost:8072/Enterprise"); }
        }

    }
}
