using System.Collections;

namespace Meltavex.Pacs.Plugins.Interfaces
{
    /// <summary>
    /// Commands a viewer plugin may send back to the host viewer.
    /// </summary>
    public interface IPacsViewerPluginCallback
    {
        /// <summary>
        ///     Get PACS viewer db settings, including server address, name, webserver port, etc.
        /// </summary>
        /// <param name="viewerSettings">key-value pair of settings</param>
        void GetPacsViewerSettings(IDictionary viewerSettings);

        /// <summary>
        ///     Secure the computer, shutting down applications for security purposes
        /// </summary>
        void Secure(string AppName);

        /// <summary>
        ///     Unlock the computer after the passcode has been supplied.
        /// </summary>
        void Unlock();

        /// <summary>
        ///     Shut down PACS
        /// </summary>
        void Exit(); 
    }
}
