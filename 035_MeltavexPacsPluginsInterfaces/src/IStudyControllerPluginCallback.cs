using System.Collections;
using System.Collections.Generic;

namespace Meltavex.Pacs.Plugins.Interfaces
{
    /// <summary>
    /// Requests from a plugin to the host; the dictionaries take the same ParameterKeys keys as the
    /// study events.
    /// </summary>
    public interface IStudyControllerPluginCallback {
        /// <summary>
        ///     Open a study, based on the parameter list.
        /// </summary>
        /// <param name="studyParameters">key-value pair of parameters</param>
        void OpenStudy(IDictionary studyParameters);

        /// <summary>
        ///     Close a study, based on the parameter list.
        /// </summary>
        /// <param name="studyParamters">key-value pair of parameters</param>
        void CloseStudy(IDictionary studyParamters);

        /// <summary>
        ///     Switch to a study, based on the parameter list.
        /// </summary>
        /// <param name="studyParameters">key-value pair of parameters</param>
        void SwitchToStudy(IDictionary studyParameters);
    }
}
