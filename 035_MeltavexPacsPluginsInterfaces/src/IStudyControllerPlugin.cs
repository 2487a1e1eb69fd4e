using System.Collections;
using System.Collections.Generic;

namespace Meltavex.Pacs.Plugins.Interfaces
{
    /// <summary>
    /// Provides methods for controlling PACS studies through plugins.
    /// </summary>
    public interface IStudyControllerPlugin : IMeltavexPlugin
    {
        /// <summary>
        /// Set by the host; lets the plugin open, close or switch studies itself.
        /// </summary>
        IStudyControllerPluginCallback StudyControllerCallback { get; set; }

        /// <summary>
        ///     Called when PACS opens a study so that plugins can do any work they need to.
        /// </summary>
        /// <param name="studyParameters">key-value pair of parameters</param>
        void OnStudyOpened(IDictionary studyParameters);

        /// <summary>
        ///     Called when PACS closes a study so that plugins can do any work they need to.
        /// </summary>
        /// <param name="studyParameters">key-value pair of parameters</param>
        void OnStudyClosed(IDictionary studyParameters);

        /// <summary>
        ///     Called when PACS switches studies so that plugins can do any work they need to.
        /// </summary>
        /// <param name="studyParameters">key-value pair of parameters</param>
        void OnStudySwitched(IDictionary studyParameters);
    }
}
