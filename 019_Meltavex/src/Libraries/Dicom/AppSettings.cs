/*
 * Exposes site-level settings for the DICOM library as static properties, each reading a fixed key
 * from the Site store of an application settings object and passing a default alongside the key.
 * The static constructor creates that object and calls Settings.Install for this class before any
 * property can be read. Only AcceptJpeg can also be written.
 */
using Meltavex.Common.Configuration;

namespace Meltavex.Libraries.Dicom
{
    public class AppSettings
    {
        /// <summary>
        /// Declared as ApplicationSettings, so every getter casts it to Settings to reach Site.
        /// </summary>
        static readonly ApplicationSettings _settings;

        static AppSettings()
        {
            _settings = new ApplicationSettings();
            // Runs once, inside the static constructor, so installation is done before the first
            // property read.
            Settings.Install(typeof(AppSettings));
        }

        public static string InterpolationMode
        {
            // The mode is returned as a raw string, with "Default" passed as the default.
            get { return ((Settings)_settings).Site.GetString("Interpolation Mode", "Default"); }
        }

        public static bool AcceptCompressedTSNs
        {
            get { return ((Settings)_settings).Site.GetBool("Accept Compressed Transfer Syntaxes", true); }
        }
        
        public static bool AcceptExplicitLittleEndian
        {
            get { return ((Settings)_settings).Site.GetBool("Accept Explicit VR Little Endian", true); }
        }

        public static bool AcceptJpeg2000
        {
            get { return ((Settings)_settings).Site.GetBool("Accept JPEG 2000", true); }
        }

        public static bool AcceptJpeg
        {
            get { return ((Settings)_settings).Site.GetBool("Accept JPEG Baseline", true); }
            // The setter uses the same key string as the getter. Changing one spelling without the
            // other would make them use different keys.
            set 
            {
                ((Settings)_settings).Site.SetBool("Accept JPEG Baseline", value);
            }
        }

        public static bool ReceiveFromAnyone
        {
            get { return ((Settings)_settings).Site.GetBool("Receive From Anyone", true); }
        }

        public static bool RemoveRefImageSequence
        {
            get { return ((Settings)_settings).Site.GetBool("Remove Ref Image Sequence Before DICOM Transfer", true); }
        }

        public static bool ApplyVOILUT
        {
            get { return ((Settings)_settings).Site.GetBool("Apply VOI LUT", false); }
        }

        public static bool UseGSDF
        {
            get { return ((Settings)_settings).Site.GetBool("Use GSDF", false); }
        }
    }
}
