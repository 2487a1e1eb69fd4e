/*
 * Reads DICOM settings from an ApplicationSettings instance created with the name "DICOM". Each
 * value is read through its Site store with a default passed alongside the key. Buffer and PDU
 * sizes are stored in kilobytes and returned in bytes.
 */
using Meltavex.Common.Configuration;

namespace Meltavex.Libraries.Dicom
{
    public class DicomSettings
    {
        /// <summary>
        /// Declared as Settings, so the getters reach Site without the cast AppSettings needs.
        /// </summary>
        static readonly Settings _settings;

        static DicomSettings()
        {
            _settings = new ApplicationSettings("DICOM");
            Settings.Install(typeof(DicomSettings));
        }

        public static bool AllowPaletteColorImages
        {
            get { return _settings.Site.GetBool("Allow Palette Color Images", true); }
        }

        public static bool CheckForZeroLengthFiles
        {
            get { return _settings.Site.GetBool("Check for Zero-Length Files", false); }
        }

        public static bool CheckForInvalidFiles
        {
            get { return _settings.Site.GetBool("Check for Invalid Files", false); }
        }

        public static bool AllowVRToggle
        {
            get { return _settings.Site.GetBool("Allow VR Toggle", true); }
        }

        /// <summary>
        /// Converts kilobytes to bytes: the default of 64 gives 65536. The multiplication is an
        /// int, so configured values must stay below 2,097,152 KB to fit.
        /// </summary>
        public static int SCPTCPSendBufferSize
        {
            get { return _settings.Site.GetInt("SCP TCP Send Buffer Size (KB)", 64)*1024; }
            
        }

        public static int SCPTCPReceiveBufferSize
        {
            // The default of 128 KB becomes 131072 bytes.
            get { return _settings.Site.GetInt("SCP TCP Receive Buffer Size (KB)", 128)*1024; }
        }

        public static int SCPMaxPDUSize
        {
            // The PDU size uses the same KB-to-byte conversion, so the default becomes 131072.
            get { return _settings.Site.GetInt("SCP Max PDU Size (KB)", 128) * 1024; }
        }
        
        public static int SCUTCPSendBufferSize
        {
            get { return _settings.Site.GetInt("SCU TCP Send Buffer Size (KB)", 64) * 1024; }
        }

        public static int SCUTCPReceiveBufferSize
        {
            get { return _settings.Site.GetInt("SCU TCP Receive Buffer Size (KB)", 128) * 1024; }
        }

        public static int SCUMaxPDUSize
        {
            // Unlike the SCP side, the default here is 0, so the property returns 0 bytes unless
            // the setting is configured.
            get { return _settings.Site.GetInt("SCU Max PDU Size (KB)", 0) * 1024; }
        }
    }
}
