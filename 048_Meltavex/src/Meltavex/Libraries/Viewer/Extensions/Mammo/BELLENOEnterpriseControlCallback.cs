/*
 * Receives the imaging station's notifications on the duplex channel that BELLENOMammoProvider
 * opens, and turns them into state on that provider and into study status updates. StatusChanged
 * maps the station's status string to a StudyStatusTransition, flags a started read, deletes
 * finished cases on the station, and forwards the transition through the status provider for the
 * primary study. ReportViewingCase and ReportClosedCase track which patient is open, and Launch
 * uses that to choose between reusing, extending or replacing the case. The provider sets the
 * three properties in Initialize and Launch before it relies on these notifications.
 */
using System;
using System.Linq;
using System.ServiceModel;

using Meltavex.PACS.Services;

namespace Meltavex.Libraries.Viewer.Extensions.Mammo
{
    using Strings = Meltavex.Libraries.Viewer.Extensions.Resources.Strings;

    public class BELLENOEnterpriseControlCallback : IEnterpriseControlCallback
    {
        public ITPSStatusChangedProvider BELLENOStatusChangedProvider { get; set; }
        public IEnterpriseControl EnterpriseControl { get; set; }

        public BELLENOMammoProvider BELLENOMammoProvider { get; set; }

        #region IEnterpriseControlCallback implementation

        /// <summary>
        /// Statuses other than New, Reading, Recall and Complete return before anything is sent.
        /// </summary>
        void IEnterpriseControlCallback.StatusChanged(string patient_id, string status, string reader)
        {
            // With no provider to update, the error goes to the status provider if one is set, and
            // an ApplicationException is thrown back to the caller of this callback.
            if(BELLENOMammoProvider == null) //we're timing out.  get out of here!!!
            {
                if(BELLENOStatusChangedProvider != null)
                    {
                        BELLENOStatusChangedProvider.ReportError(Meltavex.Libraries.Viewer.Extensions.Resources.Strings.BELLENOMammoProvider_TimedOutMessage, null);
                    }
                throw new ApplicationException(Meltavex.Libraries.Viewer.Extensions.Resources.Strings.BELLENOMammoProvider_TimedOutMessage);
            }

            // This default is overwritten by every case that does not return.
            var studyTransition = Meltavex.PACS.Services.StudyStatusTransition.ViewingInBELLENO;
            switch (status)
            {
                case @"New":
                    studyTransition = Meltavex.PACS.Services.StudyStatusTransition.UnreadToViewingInBELLENO;
                    break;
                case @"Reading":
                    studyTransition = Meltavex.PACS.Services.StudyStatusTransition.ReadingInBELLENO;
                    // The retry loop in OpenStudyGroup polls this flag as its sign that the
                    // station has loaded the case.
                    BELLENOMammoProvider.InitialReadOnLaunch = true;
                    break;
                case @"Recall":
                // Recall and Complete both report Viewing and also delete the patient's case on
                // the station when a channel is set.
                case @"Complete":
                    studyTransition = Meltavex.PACS.Services.StudyStatusTransition.ViewingInBELLENO;
                     //closing the study can be used to signal that a study has UNREAD status
                       if(EnterpriseControl != null)
                       {
                           EnterpriseControl.DeleteCase(patient_id);
                       }
                    break;
                default:
                    return;
            }

            // Skipped while a prior is being appended, and when there is no status provider or no
            // studies; only PrimaryStudyUID is sent, with the patient group held by the provider.
            if (!BELLENOMammoProvider.AppendingPriorGroupToStudy)
            {
                if (BELLENOStatusChangedProvider != null && BELLENOMammoProvider.BELLENOStudies != null && BELLENOMammoProvider.BELLENOStudies.Any())
                {
                    BELLENOStatusChangedProvider.SetStudyGroupStatus(new[] { BELLENOMammoProvider.PrimaryStudyUID },
                                                                 patient_id,
                                                                 BELLENOMammoProvider.PatientGroup,
                                                                 studyTransition);
                }
            }
        }

        /// <summary>
        /// Heartbeat responses are accepted and ignored.
        /// </summary>
        void IEnterpriseControlCallback.HeartbeatResponse(int seq)
        {
        }

        /// <summary>
        /// Recall reports are accepted and ignored.
        /// </summary>
        void IEnterpriseControlCallback.RecallReportGenerated(BELLENO.WS1.RecallReport report)
        {
        }

        /// <summary>
        /// Rejected with NotSupportedException, as are the export, report-ready and both user-field
        /// notifications below.
        /// </summary>
        void IEnterpriseControlCallback.OverallOverride(string patient_id, string accession_number, string status)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Recorded so Launch can tell whether the requested patient is already open on the
        /// station.
        /// </summary>
        void IEnterpriseControlCallback.ReportViewingCase(string patient_id, string reader)
        {
            BELLENOMammoProvider.CurrentPatientInBELLENO = patient_id;
        }

        void IEnterpriseControlCallback.ExportGenerated(string patient_id, string path)
        {
            throw new NotSupportedException();
        }

        void IEnterpriseControlCallback.ReportReadyChanged(string patient_id, bool ready)
        {
            throw new NotSupportedException();
        }

        void IEnterpriseControlCallback.ReportUserFieldOne(string patient_id, string user_one)
        {
            throw new NotSupportedException();
        }

        void IEnterpriseControlCallback.ReportUserFieldTwo(string patient_id, string user_two)
        {
            throw new NotSupportedException();
        }

        void IEnterpriseControlCallback.ReportClosedCase(string patient_id)
        {
            // Cleared so the next Launch treats the requested patient as not open and reloads its
            // studies.
            BELLENOMammoProvider.CurrentPatientInBELLENO = null;
        }

        #endregion
    }
}
