using System.Collections.Generic;
using Meltavex.Pacs.ViewerDicomImaging;
using Meltavex.Libraries.Viewer.Extensions.Resources;

namespace Meltavex.Libraries.Viewer.Extensions.Cardio
{
    using Strings = Meltavex.Libraries.Viewer.Extensions.Resources.Strings;

    public partial class MiralioProvider
    {
        #region IExternalDisplayProvider Members

        /// <summary>
        /// Records the launched study and the findings provider, then asks Miralio to open the
        /// study. The parameters are kept so that measurements reported later can name the study.
        /// </summary>
        public void Launch(Dictionary<string, string> patientStudyParameters, IFindingsProvider provider)
        {
            _provider = provider;
            _launchedPatientStudyParameters = patientStudyParameters;

            if (patientStudyParameters.ContainsKey("STUDYUID"))
            {
                _currentStudyUID = _originalCardioStudyUID = patientStudyParameters["STUDYUID"];
            }

            _miralioInterface.SendOpenStudyMessage(patientStudyParameters);
        }

        /// <summary>
        /// Disconnects from Miralio; the interface is gone afterwards.
        /// </summary>
        public void TearDown()
        {
            if (_miralioInterface != null)
            {
                _miralioInterface.Dispose();
                _miralioInterface = null;
            }
        }

        /// <summary>
        /// The display name for the Cardio Provider, as the file based provider names it.
        /// </summary>
        public string DisplayName
        {
            get
            {
                return Strings.R_CardioProvider0002;
            }
        }

        #endregion
    }
}
