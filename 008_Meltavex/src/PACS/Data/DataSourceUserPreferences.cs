/*
 * Holds one user's settings for a data source: the source name, image streaming, a stored
 * credential and retrieval compression. Only the credential switch has logic of its own.
 */
using static Meltavex.Instrumentation.Logging;

namespace Meltavex.PACS.Data
{
    public class DataSourceUserPreferences
    {
        public string SourceName { get; set; } = "(local)"; // Default is always local source.
        public bool StreamImages { get; set; } = false;

        public bool UseStoredCredential
        {
            get { return useStoredCredential; }
            set
            {
                useStoredCredential = value;
                // Turning the stored credential off also clears the saved user name, and turning
                // it back on does not bring the name back.
                if (!useStoredCredential)
                {
                    StoredUserName = null;
                }
            }
        }

        public string StoredUserName { get; set; }

        public bool ClientRequested { get; set; } = false;

        public bool RequestCompressionRatio { get; set; } = false;

        /// <summary>
        /// Stored as a byte, so it cannot exceed 255.
        /// </summary>
        public byte RetrievalCompressionRatio { get; set; } = 4;

        private bool useStoredCredential = false;
    }
}
