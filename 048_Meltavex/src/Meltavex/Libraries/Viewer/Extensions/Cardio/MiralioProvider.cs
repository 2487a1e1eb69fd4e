/*
 * Connects the viewer's cardio study events to MiralioInterface, which Initialize creates before
 * subscribing to its measurement-request and connection-closed events. Study close and study
 * change notifications are forwarded only once a cardio study UID is held, and the last active
 * study UID is kept for matching. A measurement request from the remote side is stored and mapped
 * to a measurement form name, which is raised through FindingRequested. The next reported finding
 * is sent back as measurements and clears the stored request.
 */
using System;
using System.Collections.Generic;
using DalvoNor;
using Meltavex.Pacs.ViewerDicomImaging;
using Meltavex.Libraries.Viewer.Extensions.Resources;

namespace Meltavex.Libraries.Viewer.Extensions.Cardio
{
    using Strings = Meltavex.Libraries.Viewer.Extensions.Resources.Strings;

    public partial class MiralioProvider : ICardioProvider, IExternalDisplayProvider
    {
        /// <summary>
        /// Created by Initialize and released by OnConnectionClosed.
        /// </summary>
        private MiralioInterface _miralioInterface;
        private string _originalCardioStudyUID;
        private string _currentStudyUID;
        private IFindingsProvider _provider;
        /// <summary>
        /// The single pending remote request. A newer request replaces it, and OnFindingReported
        /// clears it after answering.
        /// </summary>
        private RequestMeasurementsMsg _requestedMeasurement;
        private Dictionary<string, string> _launchedPatientStudyParameters;

        #region ICardioProvider Members

        /// <summary>
        /// Does nothing until a cardio study UID is held. Otherwise it clears the launched
        /// parameters, tells the remote side the study closed, and raises StudyClosed.
        /// </summary>
        public void NotifyCloseStudy(Dictionary<string, string> patientStudyParameters)
        {
            if (_originalCardioStudyUID == null)
                return;

            if (!patientStudyParameters.ContainsKey("STUDYUID") &&
                patientStudyParameters["STUDYUID"] == _originalCardioStudyUID)
                return;

            _launchedPatientStudyParameters = null;
            _miralioInterface.SendStudyClosedMessage(patientStudyParameters);

            if (StudyClosed != null)
                StudyClosed(this, EventArgs.Empty);
        }


        /// <summary>
        /// Records the new active study UID when one is present, then forwards the change.
        /// MiralioInterface drops the send while not connected.
        /// </summary>
        public void NotifyActiveStudyChanged(Dictionary<string, string> patientStudyParameters)
        {
            if (_originalCardioStudyUID == null)
                return;

            if (patientStudyParameters.ContainsKey("STUDYUID"))
                _currentStudyUID = patientStudyParameters["STUDYUID"];
            _miralioInterface.SendStudyChangedMessage(patientStudyParameters);
        }

        /// <summary>
        /// Returns false when no active study has been recorded; otherwise it does an ordinal,
        /// case-sensitive comparison.
        /// </summary>
        public bool MatchesLastActiveStudy(String studyUID)
        {
            if (_currentStudyUID == null)
                return false;

            return _currentStudyUID == studyUID;
        }

        public bool MatchesCardioStudy(String studyUID)
        {
            if (_originalCardioStudyUID == null)
                return false;

            return _originalCardioStudyUID == studyUID;
        }

        #endregion

        #region IService members

        /// <summary>
        /// Construction subscribes to MiralioComm and starts the connection. Any failure there is
        /// rethrown as a plain Exception carrying the MiralioInterfaceUnavailable text, with the
        /// original kept as the inner exception.
        /// </summary>
        public void Initialize()
        {
            try
            {
                _miralioInterface = new MiralioInterface(ReportsPath);
                _miralioInterface.RequestMeasurement += OnMeasurementRequested;
                _miralioInterface.ConnectionClosed += OnConnectionClosed;
            }
            catch (Exception e)
            {
                throw new Exception(Strings.MiralioInterfaceUnavailable, e);
            }
        }
        public void Launch(Dictionary<string, string> patientStudyParameters)
        {
            Launch(patientStudyParameters, null);
        }
        #endregion

        #region IExternalDisplayProvider Members

        public event FindingRequestedHandler FindingRequested;

        public event EventHandler StudyClosed;

        public string ReportsPath { get; set; }

        /// <summary>
        /// Stores the request before mapping it to a form, so the finding that form produces can be
        /// answered in OnFindingReported.
        /// </summary>
        public void OnMeasurementRequested(RequestMeasurementsMsg requestedMeasurement)
        {
            _requestedMeasurement = requestedMeasurement;
            RequestMeasurement(_requestedMeasurement);
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Disposing here sends no exit because the connection flag is already false; later calls
        /// on _miralioInterface would hit null.
        /// </summary>
        private void OnConnectionClosed()
        {
            if (_miralioInterface != null)
            {
                _miralioInterface.Dispose();
                _miralioInterface = null;
            }
        }

        /// <summary>
        /// Sends the finding only while a request is pending, then clears it, so each request is
        /// answered by at most one finding.
        /// </summary>
        public void OnFindingReported(string datasetUID, IFinding finding)
        {
            if (_requestedMeasurement != null)
            {
                _miralioInterface.SendMeasurements(_launchedPatientStudyParameters, _requestedMeasurement, finding);
                _requestedMeasurement = null;
            }
        }

        /// <summary>
        /// Maps the requested type to the viewer form that produces the matching finding. Path,
        /// area, volume, point and graph types get their own forms, and the other listed types get
        /// the length form. An unlisted type leaves the name null and raises nothing, while
        /// _requestedMeasurement stays set.
        /// </summary>
        private void RequestMeasurement(RequestMeasurementsMsg measurementMsg)
        {
            String measurementFormName = null;
            String measurementID = measurementMsg.ID;
            switch (measurementMsg.MeasType)
            {
                case MeasurementType.EndY_Derived:
                    measurementFormName = "StudyForm_MeasureLength";
                    break;
                case MeasurementType.EndY:
                    measurementFormName = "StudyForm_MeasureLength";
                    break;
                case MeasurementType.DeltaY:
                    measurementFormName = "StudyForm_MeasureLength";
                    break;
                case MeasurementType.Slope:
                    measurementFormName = "StudyForm_MeasureLength";
                    break;
                case MeasurementType.DeltaX:
                    measurementFormName = "StudyForm_MeasureLength";
                    break;
                case MeasurementType.PointY:
                case MeasurementType.PointY_Derived:
                    measurementFormName = "StudyForm_MeasurePoint";
                    break;
                case MeasurementType.DeltaY_DeltaX:
                case MeasurementType.Slope_Derived:
                case MeasurementType.pressure_half_time:
                case MeasurementType.decel_time:
                    measurementFormName = "StudyForm_MeasureLength";
                    break;
                case MeasurementType.StartY_Derived:
                    measurementFormName = "StudyForm_MeasureLength";
                    break;
                case MeasurementType.StartY:
                    measurementFormName = "StudyForm_MeasureLength";
                    break;
                case MeasurementType.Pulm_Path_Length:
                    measurementFormName = "StudyForm_MeasurePath";
                    break;
                case MeasurementType.LVOT_Area:
                    measurementFormName = "StudyForm_MeasureArea";
                    break;
                case MeasurementType.LVOT_Diameter:
                    measurementFormName = "StudyForm_MeasureLength";
                    break;
                case MeasurementType.LVOT_Vol:
                    measurementFormName = "StudyForm_MeasureVolume";
                    break;
                case MeasurementType.MaxY:
                case MeasurementType.MaxY_Derived:
                case MeasurementType.Integral:
                    measurementFormName = "StudyForm_MeasureGraph";
                    break;
                default:
                    break;
            }
            if ((FindingRequested != null) && (measurementFormName != null))
                FindingRequested(measurementFormName, measurementID);
        }

        #endregion
    }
}
