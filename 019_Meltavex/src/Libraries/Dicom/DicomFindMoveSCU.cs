using System;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.Text;
using System.Threading;

namespace Meltavex.Libraries.Dicom
{
    /// <summary>
    /// C-FIND/C-MOVE service class user (SCU)
    /// </summary>
    public class DicomFindMoveSCU : DicomSCU
    {
        /// <summary>
        /// One association object per instance, built once and reused for every request; Dispose
        /// sets it to null, after which Connected is false.
        /// </summary>
        private Common.DicomCommunications.InitiatorACSE m_acse = null;
        /// <summary>
        /// A single auto-reset event serves every wait in SendRequest: association set up, release,
        /// and end of a find or move. Each network callback that ends a phase must call Set exactly
        /// once, or the matching WaitOne blocks for ever.
        /// </summary>
        private AutoResetEvent m_evtFindMoveWait = new AutoResetEvent(false);
        /// <summary>
        /// Written by the callbacks on the receive side and read after the event fires; SendRequest
        /// clears it before rethrowing so the next request does not see an old error.
        /// </summary>
        private Exception m_findMoveException = null;
        /// <summary>
        /// Collects one dataset per pending find reply; the Get* builders turn each entry into one
        /// response, so the response count equals its Count.
        /// </summary>
        private ArrayList dicomImagingObjects = new ArrayList();

        /// <summary>
        /// Contructor
        /// </summary> 
        /// <param name="callingAETitle">AE Title</param>
        public DicomFindMoveSCU(string callingAETitle)
            : base(callingAETitle)
        {
            m_acse = new Common.DicomCommunications.InitiatorACSE();
            m_acse.NegotiableItems.AETitle = CallingAETitle;
            m_acse.NegotiableItems.ImplementationUID = new Common.DicomData.Uid(ImplementationUID);
            m_acse.NegotiableItems.ImplementationVersionName = ImplementationVersionName;
            // The size and the two counts below are sent to the archive during association
            // negotiation.
            m_acse.NegotiableItems.MaxPDUSize = (uint)DicomSettings.SCUMaxPDUSize;
            m_acse.NegotiableItems.Invoke = 1;
            m_acse.NegotiableItems.Perform = 1;

            // Only implicit VR little endian is offered, for each service. An archive that accepts
            // none of these services leaves GetAcceptedService returning null in SendRequest.
            Common.DicomCommunications.QueryRetrieve.FindPatientRootService findPatientRootSvc = new Common.DicomCommunications.QueryRetrieve.FindPatientRootService(Common.DicomCommunications.DicomService.Role.Scu, Common.DicomData.WellKnownTSNs.ImplicitVrLittleEndian);
            findPatientRootSvc.OnFindConfirmation += new EventHandler<Common.DicomCommunications.DicomService.MessageEventArgs>(findPatientRootSvc_OnFindConfirmation);
            m_acse.NegotiableItems.AddService(findPatientRootSvc);

            Common.DicomCommunications.QueryRetrieve.FindStudyRootService findStudyRootSvc = new Common.DicomCommunications.QueryRetrieve.FindStudyRootService(Common.DicomCommunications.DicomService.Role.Scu, Common.DicomData.WellKnownTSNs.ImplicitVrLittleEndian);
            findStudyRootSvc.OnFindConfirmation += new EventHandler<Common.DicomCommunications.DicomService.MessageEventArgs>(findStudyRootSvc_OnFindConfirmation);
            m_acse.NegotiableItems.AddService(findStudyRootSvc);

            // Only study-root move is offered, so every retrieve in SendRequest uses study root
            // whatever the level.
            Common.DicomCommunications.QueryRetrieve.MoveStudyRootService moveStudyRootSvc = new Common.DicomCommunications.QueryRetrieve.MoveStudyRootService(Common.DicomCommunications.DicomService.Role.Scu, Common.DicomData.WellKnownTSNs.ImplicitVrLittleEndian);
            moveStudyRootSvc.OnMoveConfirmation += new EventHandler<Common.DicomCommunications.DicomService.MessageEventArgs>(moveStudyRootSvc_OnMoveConfirmation);
            m_acse.NegotiableItems.AddService(moveStudyRootSvc);

            // Every one of these handlers ends by calling Set on the shared event; that is what
            // lets SendRequest's WaitOne calls return after setup, abort, close, rejection or a
            // protocol violation.
            m_acse.AssociationEstablished += new EventHandler<Common.DicomCommunications.Acse.AssociationEstablishedEventArgs >(OnAssociationEstablished);
            m_acse.Aborting += new EventHandler<Common.DicomCommunications.Acse.AcseAbortingEventArgs>(OnAborting);
            m_acse.AssociationClosed += new EventHandler<EventArgs>(OnAssociationClosed);
            m_acse.AssociationRejected += new EventHandler<Common.DicomCommunications.Acse.AssociationRejectedEventArgs>(OnAssociationRejected);
            m_acse.ProtocolViolation += new EventHandler<Common.DicomCommunications.Acse.ProtocolViolationEventArgs>(OnProtocolViolation);
        }

        /// <summary>
        /// Dispose
        /// </summary>
        public override void Dispose()
        {
            if (m_acse != null)
            {
                // Release comes before the handlers are detached; the close or abort it causes can
                // still reach the handlers while it runs.
                m_acse.Release();
                m_acse.AssociationEstablished -= new EventHandler<Common.DicomCommunications.Acse.AssociationEstablishedEventArgs >(OnAssociationEstablished);
                m_acse.Aborting -= new EventHandler<Common.DicomCommunications.Acse.AcseAbortingEventArgs>(OnAborting);
                m_acse.AssociationClosed -= new EventHandler<EventArgs>(OnAssociationClosed);
                m_acse.AssociationRejected -= new EventHandler<Common.DicomCommunications.Acse.AssociationRejectedEventArgs>(OnAssociationRejected);
                m_acse.ProtocolViolation -= new EventHandler<Common.DicomCommunications.Acse.ProtocolViolationEventArgs>(OnProtocolViolation);                
                m_acse.Dispose();
                m_acse = null;
            }
            base.Dispose();
        }

        /// <summary>
        /// Connected
        /// </summary>
        public bool Connected
        {
            get
            {
                // True only while the association is up; SendRequest releases it before returning,
                // so this is normally false between requests.
                return m_acse != null && m_acse.State == Common.DicomCommunications.Acse.AssociationState.AssociationEstablished; 
            }
        }

        /// <summary>
        /// Send a request over the network.
        /// </summary>
        /// <param name="aeTitle">Application entity title</param>
        /// <param name="ip">IP address</param>
        /// <param name="port">Port</param> 
        /// <param name="request">Request</param>
        /// <returns></returns>
        public override object SendRequest(string aeTitle, string ip, int port, DicomRequest request)
        {
            // The cast throws InvalidCastException for any request that is not a DicomQuery.
            DicomQuery query = (DicomQuery)request;
            // Every call opens a new TCP connection and replaces _tcpClient.
            _tcpClient = new System.Net.Sockets.TcpClient(ip, port);
            _tcpClient.SendBufferSize = DicomSettings.SCUTCPSendBufferSize;
            _tcpClient.ReceiveBufferSize = DicomSettings.SCUTCPReceiveBufferSize;

            // Associate
            m_acse.Associate(_tcpClient.GetStream(), aeTitle);
            // Wakes on established, rejected, aborting, closed or protocol violation alike, so the
            // state check below decides which of these happened.
            m_evtFindMoveWait.WaitOne();
            // Rejection also leaves an exception in m_findMoveException, but this path throws its
            // own message and leaves that field set.
            if (m_acse.State != Common.DicomCommunications.Acse.AssociationState.AssociationEstablished)
            {
                m_acse.Abort(Common.DicomCommunications.Acse.AbortSource.ServiceUser, Common.DicomCommunications.Acse.AbortReason.ReasonNotSpecified);
                throw new Exception(Strings.DicomFindMoveSCU0001);
            }

            // Send find/move 
            Common.DicomData.Enums.LevelType level = query.Level;
            DicomFindMoveResponse[] responses = null;
            try
            {
                // RetrieveImages chooses between the two operations: find returns rows, move
                // returns null because responses is never assigned on that branch.
                if (query.RetrieveImages == false)
                {
                    Common.DicomCommunications.QueryRetrieve.FindServiceBase findSvc;
                    // Patient level uses patient root; study, series and image levels use study
                    // root.
                    if (level == Common.DicomData.Enums.LevelType.PATIENT)
                    {
                        findSvc = (Common.DicomCommunications.QueryRetrieve.FindServiceBase)m_acse.GetAcceptedService(Common.DicomCommunications.QueryRetrieve.FindPatientRootService.FindPatientRootSOP, Common.DicomData.WellKnownTSNs.ImplicitVrLittleEndian);
                    }
                    else
                    {
                        findSvc = (Common.DicomCommunications.QueryRetrieve.FindServiceBase)m_acse.GetAcceptedService(Common.DicomCommunications.QueryRetrieve.FindStudyRootService.FindStudyRootSOP, Common.DicomData.WellKnownTSNs.ImplicitVrLittleEndian);
                    }
                    if (findSvc == null)
                    {
                        // The service was not accepted. The association is released and the code
                        // waits for the close before throwing, so the connection is shut before
                        // the caller sees the error.
                        m_acse.Release();
                        m_evtFindMoveWait.WaitOne();
                        throw new Meltavex.Dicom.DicomException(Strings.DicomFindMoveSCU0002, Meltavex.Dicom.DicomError.NonNegotiatedService);
                    }
                    // The identifier sent is the caller's elements plus empty return keys for the
                    // level; see ToElementList.
                    findSvc.FindRequest(ToElementList(query.GetQueryElements(), level), level);
                    // The confirmation handlers collect pending replies and set the event only on
                    // a final status or an error, so this returns once the whole find is done.
                    m_evtFindMoveWait.WaitOne();
                    if (m_findMoveException != null)
                    {
                        // The field is cleared before rethrowing so a later request starts with no
                        // error recorded.
                        Exception exception = m_findMoveException;
                        m_findMoveException = null;                        
                        throw exception;
                    }

                    // Instance up each PatientsRow, StudyRow, SeriesRow and ImageRow with the data 
                    // returned from C-FIND
                    switch (level)
                    {
                        case Common.DicomData.Enums.LevelType.PATIENT:
                            responses = GetPatients();
                            break;
                        case Common.DicomData.Enums.LevelType.STUDY:
                            responses = GetStudies();
                            break;
                        case Common.DicomData.Enums.LevelType.SERIES:
                            responses = GetSeries();
                            break;
                        case Common.DicomData.Enums.LevelType.IMAGE:
                            responses = GetImages();
                            break;
                    }
                }
                else
                {
                    Common.DicomCommunications.QueryRetrieve.MoveStudyRootService moveSvc = m_acse.GetAcceptedService(Common.DicomCommunications.QueryRetrieve.MoveStudyRootService.MoveStudyRootSOP, Common.DicomData.WellKnownTSNs.ImplicitVrLittleEndian) as Common.DicomCommunications.QueryRetrieve.MoveStudyRootService;
                    if (moveSvc == null)
                    {
                        m_acse.Release();
                        m_evtFindMoveWait.WaitOne();
                        throw new Exception(Strings.DicomFindMoveSCU0003);
                    }
                    // The destination given to the archive is this client's own calling title, so
                    // the archive sends the images back to this application entity.
                    moveSvc.MoveRequest(ToElementList(query.GetQueryElements(), level), level, CallingAETitle);
                    // Returns on a final move status, an abort, a close or a protocol violation;
                    // pending 0xFF00 replies do not set the event.
                    m_evtFindMoveWait.WaitOne();
                    if (m_findMoveException != null)
                    {
                        Exception exception = m_findMoveException;
                        m_findMoveException = null;
                        throw exception;
                    }  
                }             
            }
            finally
            {
                try
                {
                    // Sometimes exceptions cause an implicit release
                    if (m_acse.State == Common.DicomCommunications.Acse.AssociationState.AssociationEstablished)
                    {
                        m_acse.Release(); 
                    }
                }
                catch
                {
                }
            }
            return responses;
        }

        /// <summary>
        /// Determines whether the specified dicom element is non-null
        /// </summary>
        /// <param name="list">Dicom element list</param>
        /// <param name="tag">Dicom tag</param>
        /// <returns></returns>
        private bool IsNonNullElement(Meltavex.Common.DicomData.ElementList list, uint tag)
        {
            Meltavex.Common.DicomData.Element elt = list.Get(tag);            
            if (elt == null)
                return false;
            return (elt.VM > 0);
        }

        /// <summary>
        /// Generate a blank template of a C-FIND/C-MOVE request provided DICOM element list.
        /// </summary>
        /// <param name="list">Dicom element list</param>
        /// <param name="level">Level</param>
        /// <returns></returns>
        private Meltavex.Common.DicomData.ElementList ToElementList(Meltavex.Common.DicomData.ElementList list, Common.DicomData.Enums.LevelType level)
        {
            Meltavex.Common.DicomData.ElementList ret = new Common.DicomData.ElementList();

            // C-FIND patient level

            // Description: Returns a patient identifier
            AddElement(list, (uint)DicomDataset.Tag.PATIENT_ID, ret);

            // Description: Returns a patient name
            AddElement(list, (uint)DicomDataset.Tag.PATIENT_NAME, ret); 

            // Description: Returns a patient's birth date
            AddElement(list, (uint)DicomDataset.Tag.PATIENT_BIRTH_DATE, ret);

            // Description: Returns a patient's sex
            AddElement(list, (uint)DicomDataset.Tag.PATIENT_GENDER, ret);

            // Description: Returns a patient's ethnic group
            AddElement(list, 0x00102160, ret);

            // Description: Returns a patient's comments
            AddElement(list, 0x00104000, ret);

            // Description: Returns the number of studies associated with a given patient
            AddElement(list, 0x00201200, ret);

            // Description: Returns the number of series associated with a given patient
            AddElement(list, 0x00201202, ret);

            // Description: Returns the number of instances associated with a given patient
            AddElement(list, 0x00201204, ret);

            // C-FIND study, series and image level
            if (level == Common.DicomData.Enums.LevelType.STUDY ||
                level == Common.DicomData.Enums.LevelType.SERIES ||
                level == Common.DicomData.Enums.LevelType.IMAGE)
            {
                // Description: Returns a study instance uid
                AddElement(list, (uint)DicomDataset.Tag.STUDY_INSTANCE_UID, ret);

                // Description: Returns a study id
                AddElement(list, (uint)DicomDataset.Tag.STUDY_ID, ret);

                // Description: Returns a study date
                AddElement(list, (uint)DicomDataset.Tag.STUDY_DATE, ret);

                // Description: Returns a study time
                AddElement(list, (uint)DicomDataset.Tag.STUDY_TIME, ret);

                // Description: Returns an accession number
                AddElement(list, (uint)DicomDataset.Tag.ACCESSION_NUMBER, ret);

                // Description: Returns an anatomical area
                AddElement(list, (uint)DicomDataset.Tag.STUDY_DESCRIPTION, ret);

                // Description: Returns series modalities
                AddElement(list, (uint)DicomDataset.Tag.MODALITIES_IN_STUDY, ret);

                // Description: Returns a modality
                AddElement(list, (uint)DicomDataset.Tag.MODALITY, ret);

                // Description: Returns the number of series associated with a given study
                AddElement(list, 0x00201206, ret);

                // Description: Returns the number of instances associated with a given study
                AddElement(list, 0x00201208, ret);

                // Description: Returns an institutional department name
                AddElement(list, (uint)DicomDataset.Tag.INSTITUTIONAL_DEPARTMENT_NAME, ret);

                // Description: Returns an admission id
                AddElement(list, (uint)DicomDataset.Tag.ADMISSION_ID, ret);

                // Series keys are added only at series and image level; study level stops here.
                if (level == Common.DicomData.Enums.LevelType.SERIES ||
                    level == Common.DicomData.Enums.LevelType.IMAGE)
                {
                    // C-FIND series and image level

                    // Description: Returns a series uid
                    AddElement(list, (uint)DicomDataset.Tag.SERIES_INSTANCE_UID, ret);

                    // Description: Returns a series number
                    AddElement(list, (uint)DicomDataset.Tag.SERIES_NUMBER, ret);

                    // Description: Returns series protocol name
                    AddElement(list, (uint)DicomDataset.Tag.SERIES_DESCRIPTION, ret);

                    // Description: Returns the number of instances associated with a given series
                    AddElement(list, 0x00201209, ret);

                    if (level == Common.DicomData.Enums.LevelType.IMAGE)
                    {
                        // C-FIND image level

                        // Description: Returns image uid
                        AddElement(list, (uint)DicomDataset.Tag.SOP_INSTANCE_UID, ret);

                        // Description: Returns an image number
                        AddElement(list, (uint)DicomDataset.Tag.INSTANCE_NUMBER, ret);

                        // Description: Returns an image MIME type
                        AddElement(list, (uint)DicomDataset.Tag.ENCAPSULATED_DOCUMENT_MIME_TYPE, ret);

                        // Description: Returns image number of frames
                        AddElement(list, (uint)DicomDataset.Tag.NUMBER_OF_FRAMES, ret);

                        // Description: Returns image rows
                        AddElement(list, (uint)DicomDataset.Tag.ROWS, ret);

                        // Description: Returns image columns
                        AddElement(list, (uint)DicomDataset.Tag.COLUMNS, ret);

                        // Description: Returns image bits allocated
                        AddElement(list, (uint)DicomDataset.Tag.BITS_ALLOCATED, ret);

                        // Description: Returns image samples per pixel
                        AddElement(list, (uint)DicomDataset.Tag.SAMPLES_PER_PIXEL, ret);
                    }
                }
            }
            // Appends the caller's remaining elements; the Exists check keeps a tag the caller set
            // from being added twice alongside its fixed return key.
            foreach (Common.DicomData.Element element in list)
            {
                if (!ret.Exists((uint)element.Tag))
                {
                    ret.Add(element);
                }
            }
            return ret;
        }

        /// <summary>
        /// Get patients
        /// </summary>
        /// <returns>Responses</returns>
        private DicomFindMoveResponse[] GetPatients()
        {
            // Create an object in memory
            DicomData data = new DicomData();

            // Loop through 
            DicomFindMoveResponse[] ret = new DicomFindMoveResponse[dicomImagingObjects.Count];
            int index = 0;
            foreach (DicomDataset dataset in dicomImagingObjects)
            {
                ret[index] = new DicomFindMoveResponse(GetPatientRow(data, dataset));
                index++;
            }
            return ret;
        }

        /// <summary>
        /// Get studies
        /// </summary>
        /// <returns></returns>
        private DicomFindMoveResponse[] GetStudies()
        {
            // Create an object in memory
            DicomData data = new DicomData();

            // Loop through
            DicomFindMoveResponse[] ret = new DicomFindMoveResponse[dicomImagingObjects.Count];
            int index = 0;
            foreach (DicomDataset dataset in dicomImagingObjects)
            {
                ret[index] = new DicomFindMoveResponse(GetPatientRow(data, dataset));
                ret[index].Study = GetStudyRow(data, dataset);
                index++;
            }
            return ret;
        }

        /// <summary>
        /// Get series 
        /// </summary>
        /// <returns></returns>
        private DicomFindMoveResponse[] GetSeries()
        {
            // Create an object in memory
            DicomData data = new DicomData();

            // Loop through 
            DicomFindMoveResponse[] ret = new DicomFindMoveResponse[dicomImagingObjects.Count];
            int index = 0;
            foreach (DicomDataset dataset in dicomImagingObjects)
            {
                ret[index] = new DicomFindMoveResponse(GetPatientRow(data, dataset));
                ret[index].Study = GetStudyRow(data, dataset);
                ret[index].Series = GetSeriesRow(data, dataset);
                index++;
            }
            return ret;
        }

        /// <summary>
        /// Get images
        /// </summary>
        /// <returns></returns>
        private DicomFindMoveResponse[] GetImages()
        {
            // Create an object in memory
            DicomData data = new DicomData();

            // Loop through 
            DicomFindMoveResponse[] ret = new DicomFindMoveResponse[dicomImagingObjects.Count];
            int index = 0;
            foreach (DicomDataset dataset in dicomImagingObjects)
            {
                ret[index] = new DicomFindMoveResponse(GetPatientRow(data, dataset));
                ret[index].Study = GetStudyRow(data, dataset);
                ret[index].Series = GetSeriesRow(data, dataset);
                ret[index].Image = GetImageRow(data, dataset);
                index++;
            }
            return ret;
        }

        /// <summary>
        /// Instance up a new PatientRow object provided a DICOM data set.
        /// </summary>
        /// <param name="data">DICOM data</param>
        /// <param name="dataset">DICOM dataset</param>
        /// <returns>Patient rows</returns>
        private DicomData.PatientsRow GetPatientRow(DicomData data, DicomDataset dataset)
        {
            // Variables
            string stringValue = "";
            int intValue = 0;            
            string[] stringValues;
            // Overwritten before use; a missing birth date gives DateTime.MinValue, not the
            // current time.
            DateTime dateValue = DateTime.Now;

            // Create a new blank patient row
            DicomData.PatientsRow patient = data.Patients.NewPatientsRow();

            // Set the patient identifier
            if (dataset.GetString(DicomDataset.Tag.PATIENT_ID, ref stringValue))
                patient.PatientID = stringValue;

            // Set the patient first and last names
            stringValues = dataset.GetName(DicomDataset.Tag.PATIENT_NAME);
            // Null when the dataset has no name. Index 0 goes to FirstName and index 1 to
            // LastName, and LastName is set only when a second part exists.
            if (stringValues != null)
            {
                patient.FirstName = stringValues[0];
                if (stringValues.Length > 1)
                    patient.LastName = stringValues[1];
            }

            // Set the patient birth date
            dateValue = DateTime.MinValue;
            dataset.GetDate(DicomDataset.Tag.PATIENT_BIRTH_DATE, ref dateValue);
            patient.BirthTime = dateValue;

            // Set the patient gender
            stringValue = "";
            dataset.GetString(DicomDataset.Tag.PATIENT_GENDER, ref stringValue);
            patient.Gender = stringValue;

            // Set the patient ethnic group
            stringValue = "";
            dataset.GetString((DicomDataset.Tag)0x00102160, ref stringValue);
            patient.EthnicGroup = stringValue;

            // Set the patient comments
            stringValue = "";
            dataset.GetString((DicomDataset.Tag)0x00104000, ref stringValue);
            patient.PatientComments = stringValue;             

            // Set the number of related studies 
            intValue = 0;
            dataset.GetInteger((DicomDataset.Tag)0x00201200, ref intValue);
            patient.NumStudies = intValue;

            // Set the number of related series
            intValue = 0;
            dataset.GetInteger((DicomDataset.Tag)0x00201202, ref intValue);
            patient.NumSeries = intValue;

            // Set the number of related instances 
            intValue = 0;
            dataset.GetInteger((DicomDataset.Tag)0x00201204, ref intValue);
            patient.NumImages = intValue;

            return patient;
        }

        /// <summary>
        /// Instance up a new StudyRow object provided a DICOM data set.
        /// </summary>
        /// <param name="data">DICOM data</param>
        /// <param name="dataset">DICOM dataset</param>
        /// <returns>Study rows</returns>
        private DicomData.StudiesRow GetStudyRow(DicomData data, DicomDataset dataset)
        {
            // Variables
            string stringValue = "";
            int intValue = 0;            
            DateTime dateValue = DateTime.Now;

            // Create a new blank study row
            DicomData.StudiesRow study = data.Studies.NewStudiesRow();

            // Set the study UID
            stringValue = "";
            dataset.GetString(DicomDataset.Tag.STUDY_INSTANCE_UID, ref stringValue);
            study.StudyUID = stringValue;

            // Set the study number
            stringValue = "";
            dataset.GetString(DicomDataset.Tag.STUDY_ID, ref stringValue);
            study.StudyID = stringValue;

            // Set the study accession
            stringValue = "";
            dataset.GetString(DicomDataset.Tag.ACCESSION_NUMBER, ref stringValue);
            study.Accession = stringValue;

            // Set the anatomical area
            stringValue = "";
            dataset.GetString(DicomDataset.Tag.STUDY_DESCRIPTION, ref stringValue);
            study.AnatomicalArea = stringValue;

            // Set the study modality
            stringValue = "";
            dataset.GetString(DicomDataset.Tag.MODALITIES_IN_STUDY, ref stringValue);
            study.Modalities = stringValue;

            // Set the study institution
            stringValue = "";
            dataset.GetString(DicomDataset.Tag.INSTITUTION_NAME, ref stringValue);
            study.Institution = stringValue;

            // Set the study date
            dateValue = DateTime.MinValue;
            dataset.GetDate(DicomDataset.Tag.STUDY_DATE, ref dateValue);
            dataset.GetDate(DicomDataset.Tag.STUDY_TIME, ref dateValue);
            study.StudyDate = dateValue;

            // Set the number of related series 
            intValue = 0;
            dataset.GetInteger((DicomDataset.Tag)0x00201206, ref intValue);
            study.NumSeries = intValue;

            // Set the number of related instances
            intValue = 0;
            dataset.GetInteger((DicomDataset.Tag)0x00201208, ref intValue);
            study.NumImages = intValue;

            // Set the institutional department name
            stringValue = "";
            dataset.GetString(DicomDataset.Tag.INSTITUTIONAL_DEPARTMENT_NAME, ref stringValue);
            study.InstitutionalDepartmentName = stringValue;

            // Set the admission id
            stringValue = "";
            dataset.GetString(DicomDataset.Tag.ADMISSION_ID, ref stringValue);
            study.AdmissionID = stringValue;

            return study;
        }

        /// <summary>
        /// Instance up a new SeriesRow object provided a DICOM data set.
        /// </summary>
        /// <param name="data">DICOM data</param>
        /// <param name="dataset">DICOM dataset</param>
        /// <returns>Series rows</returns>
        private DicomData.SeriesRow GetSeriesRow(DicomData data, DicomDataset dataset)
        {
            // Variables
            string stringValue = "";
            int intValue = 0;

            // Create a new blank series row
            DicomData.SeriesRow series = data.Series.NewSeriesRow();

            // Set the series UID
            stringValue = "";
            dataset.GetString(DicomDataset.Tag.SERIES_INSTANCE_UID, ref stringValue);
            series.SeriesUID = stringValue;

            // Set the study UID
            stringValue = "";
            dataset.GetString(DicomDataset.Tag.STUDY_INSTANCE_UID, ref stringValue);
            series.StudyUID = stringValue;

            // Set the series number
            stringValue = "";
            dataset.GetString(DicomDataset.Tag.SERIES_NUMBER, ref stringValue);
            series.SeriesID = stringValue;

            // Set the series modality
            stringValue = "";
            dataset.GetString(DicomDataset.Tag.MODALITY, ref stringValue);
            series.Modality = stringValue;

            // Set the series description
            stringValue = "";
            dataset.GetString(DicomDataset.Tag.SERIES_DESCRIPTION, ref stringValue);
            series.Description = stringValue;

            // Set the number of related instances
            intValue = 0;
            dataset.GetInteger((DicomDataset.Tag)0x00201209, ref intValue);
            series.NumImages = intValue;

            return series;
        }

        /// <summary>
        /// Instance up a new ImageRow object provided a DICOM data set.
        /// </summary>
        /// <param name="data">DICOM data</param>
        /// <param name="dataset">DICOM dataset</param>
        /// <returns>Image rows</returns>
        private DicomData.ImagesRow GetImageRow(DicomData data, DicomDataset dataset)
        {
            // Variables
            string stringValue = "";
            // Holds an int despite its name; GetInteger takes a ref int here.
            int unsignedShortValue = 0;

            // Create a new blank image row
            DicomData.ImagesRow image = data.Images.NewImagesRow();

            // Set the image UID
            stringValue = "";
            dataset.GetString(DicomDataset.Tag.SOP_INSTANCE_UID, ref stringValue);
            image.InstanceUID = stringValue;

            // Set the image number
            unsignedShortValue = 0;
            dataset.GetInteger(DicomDataset.Tag.INSTANCE_NUMBER, ref unsignedShortValue);
            image.ImageNumber = unsignedShortValue;

            // Set the image type
            stringValue = "";
            dataset.GetString(DicomDataset.Tag.ENCAPSULATED_DOCUMENT_MIME_TYPE, ref stringValue);
            image.MIMEType = stringValue;
            
            // Set the number of image frames 
            int intValue = 0;
            dataset.GetInteger(DicomDataset.Tag.NUMBER_OF_FRAMES, ref intValue);
            image.NumberOfFrames = intValue;

            // Set the image samples per pixel
            intValue = 0;
            dataset.GetInteger(DicomDataset.Tag.SAMPLES_PER_PIXEL, ref intValue);
            image.SamplesPerPixel = intValue;

            // Set the image rows
            intValue = 0;
            dataset.GetInteger(DicomDataset.Tag.ROWS, ref intValue);
            image.Rows = intValue;

            // Set the image columns
            intValue = 0;
            dataset.GetInteger(DicomDataset.Tag.COLUMNS, ref intValue);
            image.Columns = intValue;

            // Set the image bits allocated 
            intValue = 0;
            dataset.GetInteger(DicomDataset.Tag.BITS_ALLOCATED, ref intValue);
            image.BitsAllocated = intValue;

            return image;
        }

        /// <summary>
        /// Add an element to the list.
        /// </summary>
        /// <param name="srce">Source element</param>
        /// <param name="tag">Element's tag</param>
        /// <param name="dest">Destination element</param>
        private void AddElement (Meltavex.Common.DicomData.ElementList srce, uint tag, Meltavex.Common.DicomData.ElementList dest)
        {
            Meltavex.Common.DicomData.Element elt = srce.Get(tag);
            if (elt == null)
            {
                // A key missing from the caller's list goes in as an empty element with the VR
                // looked up for its tag, which asks the archive to return that attribute.
                elt = new Common.DicomData.Element(tag, DicomDataset.LookupVR((DicomDataset.Tag)tag));
            }
            dest.Add(elt);
        }

        /// <summary>
        /// Find Confirmation received from the SCP.
        /// </summary>
        /// <param name="sender">Object sending the event</param>
        /// <param name="e">Event arguments</param>
        private void findPatientRootSvc_OnFindConfirmation(object sender, Meltavex.Common.DicomCommunications.DicomService.MessageEventArgs e)
        {
            // Receives a C-FIND confirmation from the SCP.
            try
            {
                // Reads the command status (0000,0900). A missing status element throws, and the
                // catch turns that into an error for SendRequest.
                ushort status = (ushort)e.message.CommandSet.Get(0x00000900).GetValue(0);
                // 0xFF00 and 0xFF01 are the DICOM pending statuses, each carrying one match. Every
                // other status, including failures, ends the wait with no exception set, so
                // SendRequest returns the matches gathered so far.
                if (status == 0xFF00 || status == 0xFF01)
                {
                    // The dataset is cloned because the message belongs to the communications
                    // layer and may be reused after the callback returns.
                    dicomImagingObjects.Add(new DicomDataset(e.message.DataSet.Clone()));
                }
                else
                {
                    m_evtFindMoveWait.Set();
                }
            }
            catch (Exception exp)
            {
                // Recording the exception and setting the event keeps SendRequest from blocking
                // for ever when a reply cannot be read.
                m_findMoveException = exp;
                m_evtFindMoveWait.Set();
            }
        }

        /// <summary>
        /// Find Confirmation received from the SCP.
        /// </summary>
        /// <param name="sender">Object sending the event</param>
        /// <param name="e">Event arguments</param>
        private void findStudyRootSvc_OnFindConfirmation(object sender, Meltavex.Common.DicomCommunications.DicomService.MessageEventArgs e)
        {
            // Receives a C-FIND confirmation from the SCP.
            try
            {
                // Same handling as the patient-root handler; only the service that raises it
                // differs.
                ushort status = (ushort)e.message.CommandSet.Get(0x00000900).GetValue(0);
                if (status == 0xFF00 || status == 0xFF01)
                {
                    dicomImagingObjects.Add(new DicomDataset(e.message.DataSet.Clone())); 
                }
                else
                {                   
                    m_evtFindMoveWait.Set(); 
                }
            }
            catch (Exception exp)
            {
                m_findMoveException = exp;
                m_evtFindMoveWait.Set(); 
            }
        }

        /// <summary>
        /// Move Confirmation received from the SCP.
        /// </summary>
        /// <param name="sender">Object sending the event</param>
        /// <param name="e">Event arguments</param>
        private void moveStudyRootSvc_OnMoveConfirmation(object sender, Meltavex.Common.DicomCommunications.DicomService.MessageEventArgs e)
        {
            // Receives a C-MOVE confirmation from the SCP.
            ushort status = (ushort)e.message.CommandSet.Get(0x00000900).GetValue(0);
            // Unlike the find handlers there is no try/catch here, so a missing status element
            // throws on the receive side and never sets the event.
            if (status == 0xA701)
            {
                m_findMoveException = new Exception(Strings.DicomFindMoveSCU0004);
                m_evtFindMoveWait.Set();
                return;
            }
            if (status == 0xA702)
            {
                m_findMoveException = new Exception(Strings.DicomFindMoveSCU0005);
                m_evtFindMoveWait.Set();
                return;
            }
            if (status == 0xA801)
            {
                m_findMoveException = new Exception(Strings.DicomFindMoveSCU0006);
                m_evtFindMoveWait.Set();
                return;
            }
            if (status == 0xA900)
            {
                m_findMoveException = new Exception(Strings.DicomFindMoveSCU0007);
                m_evtFindMoveWait.Set();
                return;
            }
            if (status >= 0xC000 &&
                status <= 0xCFFF)
            {
                StringBuilder msg = new StringBuilder();
                msg.Append("Failed unable to process");
                Common.DicomData.Element errorComment;
                // (0000,0901) and (0000,0902) are optional in a failure reply; each is added to
                // the message only when present. Example: "Failed unable to process: Offending
                // element = 00100020: Error comment = ...".
                Common.DicomData.Element offendingElement = e.message.CommandSet.Get(0x00000901);
                if (offendingElement != null)
                {
                    msg.AppendFormat(": Offending element = {0:X8}", (uint)offendingElement.GetValue(0));
                }
                errorComment = e.message.CommandSet.Get(0x00000902);
                if (errorComment != null)
                {
                    msg.AppendFormat(": Error comment = {0}", (string)errorComment.GetValue(0));
                }   
                m_findMoveException = new Exception(msg.ToString());
                m_evtFindMoveWait.Set();
                return;
            } 
            // FE00 (cancel), 0000 (success) and B000 (warning, some sub-operations failed) all end
            // the wait with no exception, so SendRequest treats them as success.
            if (status == 0xFE00)
            {
                m_evtFindMoveWait.Set();
                return;
            }
            // Pending: the archive is still sending images and will reply again.
            if (status == 0xFF00)
            {
                return; // Still more stuff to come
            }
            if (status == 0x0000)
            {
                m_evtFindMoveWait.Set();
                return;
            }
            if (status == 0xB000)
            {
                m_evtFindMoveWait.Set();
                return;
            }
        }
   
        /// <summary>
        /// Association established
        /// </summary>
        /// <param name="sender">Object sending the event</param>
        /// <param name="e">Event arguments</param>
        private void OnAssociationEstablished(object sender, Common.DicomCommunications.Acse.AssociationEstablishedEventArgs e)
        {
            // Wakes the first WaitOne in SendRequest; the state check there confirms the
            // association.
            m_evtFindMoveWait.Set();
        }

        /// <summary>
        /// Association aborting
        /// </summary>
        /// <param name="sender">Object sending the event</param>
        /// <param name="e">Event arguments</param>
        private void OnAborting(object sender, Common.DicomCommunications.Acse.AcseAbortingEventArgs e)
        {
            // Any abort, from either side, becomes the error thrown by whichever WaitOne is
            // pending.
            string desc = e.Source.ToString() + " " + e.Reason.ToString();
            m_findMoveException = new Exception("Acse aborting " + desc);
            m_evtFindMoveWait.Set();
        }

        /// <summary>
        /// Association closed
        /// </summary>
        /// <param name="sender">Object sending the event</param>
        /// <param name="e">Event arguments</param>
        private void OnAssociationClosed(object sender, EventArgs e)
        {
            // Sets the event with no error: closing is the normal end after Release, and it wakes
            // the waits that follow a release.
            m_evtFindMoveWait.Set();
        }

        /// <summary>
        /// Association rejected
        /// </summary>
        /// <param name="sender">Object sending the event</param>
        /// <param name="e">Event arguments</param>
        private void OnAssociationRejected(object sender, Common.DicomCommunications.Acse.AssociationRejectedEventArgs e)
        {
            // The first WaitOne wakes here, but SendRequest throws its own message based on the
            // state and leaves this exception stored.
            string desc = e.Result.ToString() + " " + e.Source.ToString() + " " + (string)e.Reason.ToString();
            m_findMoveException = new Exception("Association rejected " + desc);
            m_evtFindMoveWait.Set();
        }

        /// <summary>
        /// Protocol violation
        /// </summary>
        /// <param name="sender">Object sending the event</param>
        /// <param name="e">Event arguments</param>
        private void OnProtocolViolation(object sender, Common.DicomCommunications.Acse.ProtocolViolationEventArgs e)
        {
            // Cause is optional; its message is added only when present.
            string desc = e.Details;
            if (e.Cause != null)
            {
                desc = desc + " " + e.Cause.Message;
            }
            m_findMoveException = new Exception("Protocol violoation " + desc);
            m_evtFindMoveWait.Set();
        }
    }
}
