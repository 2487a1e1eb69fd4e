using System;
using System.IO;
using Meltavex.Common.Configuration;

namespace Meltavex.PACS.Data
{
    /// <summary>
    /// This class holds the Meltavex.PACS.Common, Plugins Core library's
    /// client policies. 
    /// </summary>
    public class ClientSettings
    {
        #region Private Fields
        /// <summary>
        /// One settings store named "Viewer" shared by all properties; each property reads its
        /// value on every access rather than caching it.
        /// </summary>
        private static readonly Settings _settings = new ApplicationSettings("Viewer");
        #endregion Private Fields

        #region Public Properties
        /// <summary>
        /// The AE (Application Entity) title of the viewer application.
        /// This parameter is called the "Application Name" in the Viewer.
        /// </summary>
        public static string AETitle { get { return _settings.Machine.GetString("AE Title", "novapacs_viewer"); } }

        /// <summary>
        /// The port number of the viewer application. 
        /// </summary>
        public static int Port { get { return _settings.Machine.GetInt("Dicom Port", 109); } }

        /// <summary>
        /// Maximum study age in days after which study will be deleted if they were
        /// cached locally.
        /// </summary>
        public static int MaxStudyAge { get { return (Math.Min(999, Math.Max(0, _settings.Machine.GetInt("Maximum Study Age (days)", 30)))); } }

        /// <summary>
        /// The minimum free space in GB after which studies will be deleted to make room.
        /// </summary>
        public static int MinimumFreeSpaceGB { get { return _settings.Machine.GetInt("Minimum Free Space (GB)", 10); } }

        /// <summary>
        /// When set, all cached images are also copied into the download directory.
        /// Keys: Save Images To Download Folder
        /// </summary>
        public static bool SaveImagesToDownloadFolder { get { return _settings.Machine.GetBool("Save Images To Download Folder", false); } }

        /// <summary>
        /// The located for all the saved reports.
        /// </summary>
        public static string ReportsFolder
        {
            get
            {
                // An empty or missing setting falls back to a Reports folder under the local user
                // folder.
                string folder = _settings.Machine.GetString("Reports Location", "");
                if (string.IsNullOrEmpty(folder))
                {
                    folder = System.IO.Path.Combine(Settings.LocalUserFolder, "Reports");
                }
                return folder;
            }
        }
        #endregion Public Properties
    }
}
