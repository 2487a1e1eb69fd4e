/*
 * Bridges the viewer to the external MiralioComm channel. The constructor subscribes to the static
 * MiralioComm events, reads the proxy address and port from user settings and starts a connection.
 * The outgoing Send methods build a MsgHeader from a dictionary of upper-case patient and study
 * keys, and do nothing until a client status message has set _connected. An unexpected proxy close
 * or SendExitMessage clears that flag. Incoming measurement requests are passed up through
 * RequestMeasurement, and the caller answers with SendMeasurements, which turns the finding's
 * named measurements into MeasurementValue items through a per-type name table. Received report
 * data is written to report.xml in the reports folder.
 */
using System;
using DalvoNor;
using Meltavex.Pacs.ViewerDicomImaging;
using Meltavex.Common.Configuration;
using System.Collections;
using System.Collections.Generic;

namespace Meltavex.Libraries.Viewer.Extensions.Cardio
{
    /// <summary>
    /// Wraps the static MiralioComm channel. Sends are dropped until a client status message sets
    /// _connected.
    /// </summary>
    internal class MiralioInterface : IDisposable
    {
        public delegate void RequestMeasurementHandler(RequestMeasurementsMsg requestedMeasurement);
        public delegate void ConnectionClosedHandler();

        /// <summary>
        /// Static, so every instance reads the proxy settings through the same ApplicationSettings
        /// object.
        /// </summary>
        private static ApplicationSettings AppSettings = new ApplicationSettings();

        /// <summary>
        /// Cleared again by SendExitMessage and by an unexpected proxy close. Login does not look
        /// at it.
        /// </summary>
        private bool _connected;
        /// <summary>
        /// Folder that receives report.xml. A null or empty value turns report writing off.
        /// </summary>
        private string _reportsPath;

        /// <summary>
        /// Template for the open-study metadata. Each [[KEY]] is replaced by the dictionary value
        /// under exactly that key, and a placeholder with no matching key stays in the text as
        /// written.
        /// </summary>
        private const String MetaData = @"<RemoteSystem Address=""[[REMOTEADDRESS]]"" Port=""[[REMOTEPORT]]"" Ticket=""[[TICKET]]"" UserID=""[[USERID]]""/><StudyInfo Accession=""[[ACCESSIONNUMBER]]"" PatientGroup=""[[PATIENTGROUP]]"" FacilityName=""[[FACILITY]]""/>";

        #region IDisposable Members
        /// <summary>
        /// Disposing only disconnects. Handlers stay attached to the static MiralioComm events,
        /// so this instance is still referenced after Dispose.
        /// </summary>
        public void Dispose()
        {
            // SendExitMessage does nothing when not connected, so disposing after a connection
            // loss sends no disconnect.
            SendExitMessage();
        }
        #endregion

        public event RequestMeasurementHandler RequestMeasurement;
        public event ConnectionClosedHandler ConnectionClosed;

        public MiralioInterface(string reportsPath)
        {
            this._reportsPath = reportsPath;
            // These are static events, so each instance created adds another set of subscriptions,
            // and every set receives the same messages.
            MiralioComm.OpenStudyReceivedEvent += OnOpenStudyReceived;
            MiralioComm.NavCommandReceivedEvent += OnNavCommandReceived;
            MiralioComm.ClosedStudyReceivedEvent += OnClosedStudyReceived;
            MiralioComm.ClosingStudyReceivedEvent += OnClosingStudyReceived;
            MiralioComm.ClientStatusReceivedEvent += OnClientStatusReceived;
            MiralioComm.ReportDataReceivedEvent += OnReportDataRecieved;
            MiralioComm.MeasurementsRequestReceivedEvent += OnMeasurementsRequestRecieved;
            MiralioComm.ProxyConnectionUnexpectedlyClosedEvent += OnConnectionClosed;
            // The workstation's proxy is found through the user's settings of this program.
            MiralioComm.ProxyAddress = AppSettings.User.GetString("MiralioProxyAddress", MiralioComm.ProxyAddress);
            // The current MiralioComm values are the fallbacks when the user settings have no
            // entry. Both are set before EstablishConnection so the connection uses them.
            MiralioComm.ProxyPort = AppSettings.User.GetInt("MiralioProxyPort", MiralioComm.ProxyPort);
            // The connection starts here, but _connected stays false until a client status message
            // arrives in OnClientStatusReceived.
            MiralioComm.EstablishConnection();
        }

        #region Server Calls
        /// <summary>
        /// Sends CLOSED_STUDY with the patient and study fields, without the date of birth. A
        /// missing key throws KeyNotFoundException and an unparsable STUDYDATETIME throws
        /// FormatException, both before anything is sent.
        /// </summary>
        public void SendStudyClosedMessage(Dictionary<string, string> patientStudyParameters)
        {
            if (_connected)
            {
                var miralioHeader = new MsgHeader
                                          {
                                              PatientID = patientStudyParameters["PATIENTID"],
                                              LastName = patientStudyParameters["LASTNAME"],
                                              FirstName = patientStudyParameters["FIRSTNAME"],
                                              StudyID = patientStudyParameters["STUDYUID"],
                                              StudyDateTime = DateTime.Parse(patientStudyParameters["STUDYDATETIME"]),
                                              Modality = patientStudyParameters["MODALITY"]
                                          };
                MiralioComm.SendCommandMessage(miralioHeader, CommandMsg.CommandTypes.CLOSED_STUDY);
            }
        }

        /// <summary>
        /// Sends VIEWING_STUDY. It needs the DOB key in addition to the closed-study keys, and both
        /// date values must parse with DateTime.Parse under the current culture.
        /// </summary>
        public void SendStudyChangedMessage(Dictionary<string, string> patientStudyParameters)
        {
            if (_connected)
            {
                var miralioHeader = new MsgHeader
                {
                    PatientID = patientStudyParameters["PATIENTID"],
                    LastName = patientStudyParameters["LASTNAME"],
                    FirstName = patientStudyParameters["FIRSTNAME"],
                    PatientDOB = DateTime.Parse(patientStudyParameters["DOB"]),
                    StudyID = patientStudyParameters["STUDYUID"],
                    StudyDateTime = DateTime.Parse(patientStudyParameters["STUDYDATETIME"]),
                    Modality = patientStudyParameters["MODALITY"]
                };
                MiralioComm.SendCommandMessage(miralioHeader, CommandMsg.CommandTypes.VIEWING_STUDY);
            }
        }

        /// <summary>
        /// Builds the full header including gender, fills the metadata template from the same
        /// dictionary, and sends the open-study message with an optional file list.
        /// </summary>
        public void SendOpenStudyMessage(Dictionary<string, string> patientStudyParameters)
        {
            if (_connected)
            {
                var miralioHeader = new MsgHeader();
                miralioHeader.PatientID = patientStudyParameters["PATIENTID"];
                miralioHeader.LastName = patientStudyParameters["LASTNAME"];
                miralioHeader.FirstName = patientStudyParameters["FIRSTNAME"];
                miralioHeader.PatientDOB = DateTime.Parse(patientStudyParameters["DOB"]);
                miralioHeader.StudyID = patientStudyParameters["STUDYUID"];
                miralioHeader.StudyDateTime = DateTime.Parse(patientStudyParameters["STUDYDATETIME"]);
                miralioHeader.Modality = patientStudyParameters["MODALITY"];
                // Case-insensitive: "M" or "m" gives Male and "F" or "f" gives Female. Any other
                // value gives Other, but a missing GENDER key throws.
                if (string.Compare(patientStudyParameters["GENDER"], "m", true) == 0)
                    miralioHeader.Gender = GenderTypes.Male;
                else if (string.Compare(patientStudyParameters["GENDER"], "f", true) == 0)
                    miralioHeader.Gender = GenderTypes.Female;
                else
                    miralioHeader.Gender = GenderTypes.Other;

                var metaData = MetaData;
                // Every dictionary key is tried against the template, so keys without a
                // placeholder change nothing, and a null value throws here. Example: FACILITY
                // "East" turns FacilityName="[[FACILITY]]" into FacilityName="East", while
                // STUDYUID has no placeholder and leaves the text as it was.
                foreach (String key in patientStudyParameters.Keys)
                {
                    metaData = metaData.Replace(String.Format("[[{0}]]",key), patientStudyParameters[key].ToString());
                }

                // The file list holds at most one path, taken from FILEPATH. Without that key, an
                // empty list is sent.
                if (patientStudyParameters.ContainsKey("FILEPATH"))
                    MiralioComm.SendOpenStudyMessage(miralioHeader, new ArrayList { patientStudyParameters["FILEPATH"] }, metaData);
                else
                    MiralioComm.SendOpenStudyMessage(miralioHeader, new ArrayList(), metaData);
            }
        }

        /// <summary>
        /// Answers a remote measurement request with values taken from the finding. A request type
        /// with no entry in the conversion table yields null, and then nothing is sent. A known
        /// type with no matching finding measurements still sends an empty list.
        /// </summary>
        public void SendMeasurements(Dictionary<string, string> patientStudyParameters, RequestMeasurementsMsg requestedMeasurement, IFinding finding)
        {
            if (_connected)
            {
                var miralioHeader = new MsgHeader();
                miralioHeader.PatientID = patientStudyParameters["PATIENTID"];
                miralioHeader.LastName = patientStudyParameters["LASTNAME"];
                miralioHeader.FirstName = patientStudyParameters["FIRSTNAME"];
                miralioHeader.PatientDOB = DateTime.Parse(patientStudyParameters["DOB"]);
                miralioHeader.StudyID = patientStudyParameters["STUDYUID"];
                miralioHeader.StudyDateTime = DateTime.Parse(patientStudyParameters["STUDYDATETIME"]);
                miralioHeader.Modality = patientStudyParameters["MODALITY"];

                ArrayList measurements = ConvertFindingToMeasurements(requestedMeasurement, finding);
                if (measurements != null)
                    MiralioComm.SendMeasurements(miralioHeader, measurements);
            }
        }

        /// <summary>
        /// Disconnects once and clears the flag, so a second call, or a Dispose after it, does
        /// nothing.
        /// </summary>
        public void SendExitMessage()
        {
            if (_connected)
            {
                MiralioComm.Disconnect();
                _connected = false;
            }
        }

        /// <summary>
        /// Passes the call straight through without checking _connected.
        /// </summary>
        public void Login(String userName)
        {
            MiralioComm.Login(userName);
        }
        #endregion

        #region Event Handlersn
        /// <summary>
        /// Drops any message whose body is not a RequestMeasurementsMsg, and any message that
        /// arrives while nobody is subscribed.
        /// </summary>
        private void OnMeasurementsRequestRecieved(MiralioMessage msg)
        {
            var measurement = msg.EnBody as RequestMeasurementsMsg;
            if ((RequestMeasurement != null) && (measurement != null))
                RequestMeasurement(measurement);
        }

        private void OnOpenStudyReceived(MiralioMessage msg)
        {
            return;
        }

        private void OnNavCommandReceived(MiralioMessage msg)
        {
            return;
        }

        private void OnClosedStudyReceived(MiralioMessage msg)
        {
            return;
        }

        private void OnClosingStudyReceived(MiralioMessage msg)
        {
            return;
        }

        /// <summary>
        /// Any client status message marks the channel usable. The direct cast throws
        /// InvalidCastException if the body is some other type.
        /// </summary>
        private void OnClientStatusReceived(MiralioMessage msg)
        {
            var statusMsg = (ClientStatusMsg)msg.EnBody;
            _connected = true;
        }

        /// <summary>
        /// Writes the report XML to report.xml inside _reportsPath. FileMode.Create truncates any
        /// earlier file, so each report replaces the previous one. Bodies that are not a
        /// SendReportMsg are ignored.
        /// </summary>
        private void OnReportDataRecieved(MiralioMessage msg)
        {
            var reportMsg = msg.EnBody as SendReportMsg;
            if (reportMsg != null)
            {
                var folder = _reportsPath;
                if (!String.IsNullOrEmpty(folder))
                {
                    var path = System.IO.Path.Combine(folder, "report.xml");
                    using (var sw = new System.IO.StreamWriter(new System.IO.FileStream(path, System.IO.FileMode.Create)))
                        sw.Write(reportMsg.MsgXML);
                }
            }
        }

        /// <summary>
        /// Runs when MiralioComm reports an unexpected proxy close. The flag is cleared first, so
        /// ConnectionClosed handlers see a disconnected state, and a SendExitMessage or Dispose
        /// called from them sends nothing.
        /// </summary>
        private void OnConnectionClosed()
        {
            _connected = false;
            if (ConnectionClosed != null)
                ConnectionClosed();
        }
        #endregion

        #region Measurement Methods
        /// <summary>
        /// Picks, from the requested type, which finding measurement names to return and which
        /// MeasurementType each is reported as. The table keys are matched exactly against
        /// FindingMeasurement.Type. Some requests gather several names; for example, Slope returns
        /// the DeltaY, DeltaX and Slope values. Types without a case fall through to null.
        /// </summary>
        private ArrayList ConvertFindingToMeasurements(RequestMeasurementsMsg requestedMeasurement, IFinding finding)
        {
            Dictionary<string, MeasurementType> measurementTypes = new Dictionary<string, MeasurementType>();
            switch (requestedMeasurement.MeasType)
            {
                case MeasurementType.decel_time:
                    measurementTypes["DT"] = MeasurementType.decel_time;
                    return ConvertMeasurements(finding, requestedMeasurement, measurementTypes);

                case MeasurementType.EndY_Derived:
                    measurementTypes["EndY Derived"] = MeasurementType.EndY_Derived;
                    return ConvertMeasurements(finding, requestedMeasurement, measurementTypes);

                case MeasurementType.EndY:
                    measurementTypes["EndY"] = MeasurementType.EndY;
                    return ConvertMeasurements(finding, requestedMeasurement, measurementTypes);

                // The finding name "MeanY Derived" is reported as MaxY_Derived. In the next case,
                // "MeanY" is reported as MaxY.
                case MeasurementType.MaxY_Derived:
                    measurementTypes["MeanY Derived"] = MeasurementType.MaxY_Derived;
                    return ConvertMeasurements(finding, requestedMeasurement, measurementTypes);

                case MeasurementType.MaxY:
                    measurementTypes["MeanY"] = MeasurementType.MaxY;
                    return ConvertMeasurements(finding, requestedMeasurement, measurementTypes);

                case MeasurementType.DeltaY:
                    measurementTypes["DeltaY"] = MeasurementType.DeltaY;
                    return ConvertMeasurements(finding, requestedMeasurement, measurementTypes);

                case MeasurementType.Slope:
                    measurementTypes["DeltaY"] = MeasurementType.DeltaY;
                    measurementTypes["DeltaX"] = MeasurementType.DeltaX;
                    measurementTypes["Slope"] = MeasurementType.Slope;
                    return ConvertMeasurements(finding, requestedMeasurement, measurementTypes);

                case MeasurementType.DeltaX:
                    measurementTypes["DeltaX"] = MeasurementType.DeltaX;
                    return ConvertMeasurements(finding, requestedMeasurement, measurementTypes);

                // Both point types collect the plain and the derived point values, so the reply is
                // the same whichever of the two was requested.
                case MeasurementType.PointY:
                case MeasurementType.PointY_Derived:
                    measurementTypes["PointY"] = MeasurementType.PointY;
                    measurementTypes["PointY Derived"] = MeasurementType.PointY_Derived;
                    return ConvertMeasurements(finding, requestedMeasurement, measurementTypes);

                case MeasurementType.pressure_half_time:
                    measurementTypes["PHT"] = MeasurementType.pressure_half_time;
                    return ConvertMeasurements(finding, requestedMeasurement, measurementTypes);

                // Collects seven finding names. The finding's "Slope" is reported as
                // Slope_Derived, which ConvertMeasurements gives the fixed unit cm/sec2.
                case MeasurementType.Slope_Derived:
                    measurementTypes["StartY"] = MeasurementType.StartY;
                    measurementTypes["EndY"] = MeasurementType.EndY;
                    measurementTypes["StartY Derived"] = MeasurementType.StartY_Derived;
                    measurementTypes["EndY Derived"] = MeasurementType.EndY_Derived;
                    measurementTypes["Slope"] = MeasurementType.Slope_Derived;
                    measurementTypes["DT"] = MeasurementType.decel_time;
                    measurementTypes["PHT"] = MeasurementType.pressure_half_time;
                    return ConvertMeasurements(finding, requestedMeasurement, measurementTypes);

                // The finding's "DeltaX" value is reported under the DeltaY_DeltaX type.
                case MeasurementType.DeltaY_DeltaX:
                    measurementTypes["DeltaX"] = MeasurementType.DeltaY_DeltaX;
                    return ConvertMeasurements(finding, requestedMeasurement, measurementTypes);

                case MeasurementType.StartY_Derived:
                    measurementTypes["StartY Derived"] = MeasurementType.StartY_Derived;
                    return ConvertMeasurements(finding, requestedMeasurement, measurementTypes);

                case MeasurementType.StartY:
                    measurementTypes["StartY"] = MeasurementType.StartY;
                    return ConvertMeasurements(finding, requestedMeasurement, measurementTypes);

                case MeasurementType.Pulm_Path_Length:
                    measurementTypes["Length"] = MeasurementType.Pulm_Path_Length;
                    return ConvertMeasurements(finding, requestedMeasurement, measurementTypes);

                // Returns both area and circumference, with the circumference tagged
                // Pulm_Path_Length.
                case MeasurementType.LVOT_Area:
                    measurementTypes["Area"] = MeasurementType.LVOT_Area;
                    measurementTypes["Circumference"] = MeasurementType.Pulm_Path_Length;
                    return ConvertMeasurements(finding, requestedMeasurement, measurementTypes);

                case MeasurementType.LVOT_Diameter:
                    measurementTypes["Length"] = MeasurementType.LVOT_Diameter;
                    return ConvertMeasurements(finding, requestedMeasurement, measurementTypes);

                case MeasurementType.LVOT_Vol:
                    measurementTypes["Volume"] = MeasurementType.LVOT_Vol;
                    return ConvertMeasurements(finding, requestedMeasurement, measurementTypes);

                // Remaps the finding names. MaxY goes out as PointY and MeanY as MaxY, their
                // derived forms follow the same pattern, and DeltaX goes out as DeltaY_DeltaX.
                case MeasurementType.Integral:
                    measurementTypes["MaxY"] = MeasurementType.PointY;
                    measurementTypes["MeanY"] = MeasurementType.MaxY;
                    measurementTypes["MaxY Derived"] = MeasurementType.PointY_Derived;
                    measurementTypes["MeanY Derived"] = MeasurementType.MaxY_Derived;
                    measurementTypes["Integral"] = MeasurementType.Integral;
                    measurementTypes["DeltaX"] = MeasurementType.DeltaY_DeltaX;

                    return ConvertMeasurements(finding, requestedMeasurement, measurementTypes);
            }

            return null;
        }

        /// <summary>
        /// Walks the finding's measurements in their own order and emits one MeasurementValue for
        /// each measurement whose Type is a table key, each tagged with the request ID. Example: a
        /// Slope request against a finding holding DeltaY, Area and Slope returns two values,
        /// DeltaY and Slope, each with the finding's unit. Duplicate types in the finding produce
        /// duplicate values.
        /// </summary>
        private ArrayList ConvertMeasurements(IFinding finding, RequestMeasurementsMsg requestedMeasurement, Dictionary<string, MeasurementType> measurementTypeConversions)
        {
            ArrayList measurements = new ArrayList();
            foreach (FindingMeasurement m in finding.Measurements)
            {
                if (measurementTypeConversions.ContainsKey(m.Type))
                {
                    var measurementValue = new MeasurementValue();
                    measurementValue.Id = requestedMeasurement.ID;
                    measurementValue.DisplayValue = m.Value;
                    // The unit override depends on the reported type, not on the finding name, so
                    // it applies only where a table entry maps to Slope_Derived.
                    if (measurementTypeConversions[m.Type] == MeasurementType.Slope_Derived)
                    {
                        measurementValue.DisplayUnit = "cm/sec2";
                    }
                    else
                    {
                        measurementValue.DisplayUnit = m.UnitType;
                    }
                    measurementValue.MeasType = measurementTypeConversions[m.Type];
                    measurements.Add(measurementValue);
                }
            }
            return measurements;
        }
        #endregion
    }
}
