/*
 * Runs a modality worklist C-FIND as a service class user. Query opens a TCP connection,
 * negotiates an association, sends one identifier built from its arguments and collects each
 * pending response into a list. Control passes between Query and the event callbacks through one
 * AutoResetEvent. AssociationEstablished, AssociationClosed and the final FindConfirmation set it,
 * and Query waits on it at each stage. The list, TCP client and service object are fields shared
 * with those callbacks, so one instance runs one query at a time.
 */
using System;
using System.Threading;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Net.Sockets;

using Meltavex.Common.DicomCommunications;
using Meltavex.Common.DicomCommunications.Ris;
using Meltavex.Common.DicomCommunications.QueryRetrieve;
using Meltavex.Common.DicomData;

namespace Meltavex.Libraries.Dicom
{
	public class DicomWorklistSCU
	{
		private const DicomDataset.Tag PatientGroupRequestTag = (DicomDataset.Tag)0x00500065;

		private ArrayList worklist;
		private ModalityWorklistManagementService mwlms;
		private string host;
		private string AE;
		private string CallAE;
		private int port;
		private TcpClient client = null;
		private StringCollection presentationContextStatus = null;

		/// <summary>
		/// Starts unsignalled; each WaitOne in Query consumes one signal from a callback.
		/// </summary>
		private AutoResetEvent worklistCompleted = new AutoResetEvent(false);

		public DicomWorklistSCU(string ipaddress, int portNum, string AE, string callAE)
		{
			this.host = ipaddress;
			this.port = portNum;
			this.AE = AE;
			this.CallAE = callAE;
		}

		/// <summary>
		/// Short form: no end date for the exam range and no patient group request.
		/// </summary>
		public object Query(string patientID, string lastName, string firstName,
							string sex, DateTime birthDate, string refPhy,
							string rad, string studyID, string modality, 
							string accession, DateTime examDate)
		{
			return Query(patientID, lastName, firstName,
							sex, birthDate, refPhy,
							rad, studyID, modality, accession, examDate, null, false);
		}

		public object Query(string patientID, string lastName, string firstName,
							string sex, DateTime birthDate, string refPhy,
							string rad, string studyID, string modality, 
							string accession, DateTime examDate, DateTime? examEndDate,
							bool requestPatientGroup)
		{
			// initialize variables
			this.worklistCompleted.Reset();
			// A fresh list is created per call; FindConfirmation appends to whichever list this
			// field holds, and that same list is returned.
			this.worklist = new ArrayList();
			if (this.presentationContextStatus != null)
			{
				this.presentationContextStatus.Clear();
			}

			// setup the mwlms port
			if (this.mwlms == null)
			{
				// The service is created lazily with three transfer syntaxes and the find handler
				// attached. Every exit path below sets mwlms back to null, so each call builds a
				// new one.
				List<TransferSyntax> tsn = new List<TransferSyntax>();
				tsn.Add(WellKnownTSNs.ImplicitVrLittleEndian);
				tsn.Add(WellKnownTSNs.ExplicitVrLittleEndian);
				tsn.Add(WellKnownTSNs.ExplicitVrBigEndian);
				this.mwlms = new ModalityWorklistManagementService(DicomService.Role.Scu, tsn);
				this.mwlms.OnFindConfirmation += new EventHandler<DicomService.MessageEventArgs>(FindConfirmation);
			}

			// setup the acse
			using (InitiatorACSE newAssociationAcse = new InitiatorACSE())
			{
				newAssociationAcse.AssociationEstablished += new EventHandler<Acse.AssociationEstablishedEventArgs>(AssociationEstablished);
				newAssociationAcse.Aborting += new EventHandler<Acse.AcseAbortingEventArgs>(Aborting);
				newAssociationAcse.AssociationClosed += new EventHandler<EventArgs>(AssociationClosed);
				newAssociationAcse.AssociationRejected += new EventHandler<Acse.AssociationRejectedEventArgs>(AssociationRejected);
				newAssociationAcse.ProtocolViolation += new EventHandler<Acse.ProtocolViolationEventArgs>(ProtocolViolation);
				newAssociationAcse.ConnectionDropped += new EventHandler<EventArgs>(ConnectionDropped);
				newAssociationAcse.NegotiableItems.AETitle = this.AE;
				newAssociationAcse.NegotiableItems.ImplementationUID = new Uid("1.2.840.114051.6.0");
				newAssociationAcse.NegotiableItems.ImplementationVersionName = "MeltaVex 6.0";
				newAssociationAcse.NegotiableItems.AddService(this.mwlms);

				// establish the association
				try
				{
					// A connect or associate failure clears the service and rethrows, so the
					// caller sees the original exception.
					this.client = new TcpClient(this.host, this.port);
					newAssociationAcse.Associate(this.client.GetStream(), this.CallAE);
				}
				catch (Exception)
				{
					this.mwlms = null;
					throw;
				}

				// Released by AssociationEstablished or AssociationClosed; the state check below
				// tells which, and anything but an established association returns null.
				this.worklistCompleted.WaitOne();

				if (newAssociationAcse.State != Acse.AssociationState.AssociationEstablished)
				{
					this.mwlms = null;
					return null;
				}

				// make sure the server supports modality worklist queries
				if (newAssociationAcse.GetAcceptedService(this.mwlms.Asn, this.mwlms.AcceptedTsn) == null)
				{
					// the server cannot support modality worklist service
					newAssociationAcse.Release();
					// Waits for AssociationClosed after Release before throwing.
					this.worklistCompleted.WaitOne();
					this.mwlms = null;
					throw new InvalidOperationException("The server does not support worklist queries.");
				}

				// send the query

                DicomWorklist mwlds = new DicomWorklist();
				mwlds.SetString(DicomDataset.Tag.SPECIFIC_CHARACTER_SET, "ISO_IR 100");

				// patient
				mwlds.Patient.LastName = lastName;
				mwlds.Patient.FirstName = firstName;
				mwlds.Patient.ID = patientID;
				mwlds.Patient.Gender = sex;
				mwlds.Patient.BirthDate = birthDate;

				// order
				mwlds.SetString(DicomDataset.Tag.REQUESTING_PHYSICIAN, refPhy);
				mwlds.SetString(DicomDataset.Tag.ACCESSION_NUMBER, accession);
				// An empty value in a C-FIND identifier asks the server to return that attribute,
				// here the tag in PatientGroupRequestTag.
				if (requestPatientGroup)
				{
					mwlds.SetString(PatientGroupRequestTag, "");
				}

				DicomDataset sps = new DicomDataset(DicomDataset.Tag.SCHEDULED_PROCEDURE_STEP_SEQUENCE);

				sps.SetString(DicomDataset.Tag.MODALITY, modality);
				// With an end date, the start date and time keys get the two-value SetDate form;
				// otherwise only examDate is passed.
				if (examEndDate.HasValue)
				{
					sps.SetDate(DicomDataset.Tag.SCHEDULED_PROCEDURE_STEP_START_DATE, examDate, examEndDate.Value);
					sps.SetDate(DicomDataset.Tag.SCHEDULED_PROCEDURE_STEP_START_TIME, examDate, examEndDate.Value);
				}
				else
				{
					sps.SetDate(DicomDataset.Tag.SCHEDULED_PROCEDURE_STEP_START_DATE, examDate);
					sps.SetDate(DicomDataset.Tag.SCHEDULED_PROCEDURE_STEP_START_TIME, examDate);
				}
	    		sps.SetString(DicomDataset.Tag.SCHEDULED_PERFORMING_PHYSICIANS_NAME, rad);
				mwlds.SetSequence(sps);

                DicomDataset reqProcCodeSeq = new DicomDataset(DicomDataset.Tag.REQUESTED_PROCEDURE_CODE_SEQUENCE);
                // Empty code value and meaning ask the server to return the requested procedure
                // code in each match.
                reqProcCodeSeq.SetString(DicomDataset.Tag.REQUESTED_PROCEDURE_CODE_VALUE, "");
                reqProcCodeSeq.SetString(DicomDataset.Tag.REQUESTED_PROCEDURE_CODE_MEANING, "");
                mwlds.SetSequence(reqProcCodeSeq);

				// The wait ends when FindConfirmation sees a status other than pending.
				this.mwlms.FindRequest(mwlds.GetDataSet(), QueryRetrieveBaseService.Priority.Medium);
				this.worklistCompleted.WaitOne();

				// If the association ended during the find, there is nothing to release; otherwise
				// Release is followed by a wait for AssociationClosed.
				if (newAssociationAcse.State != Acse.AssociationState.AssociationEstablished)
				{
					this.mwlms = null;
				}
				else
				{
					// release the association
					newAssociationAcse.Release();
					this.worklistCompleted.WaitOne();

					this.mwlms = null;
				}

				if (this.client != null)
				{
					this.client.Close();
					this.client = null;
				}
				// Returns the ArrayList of DicomWorklist items as object; it is empty when the
				// server reported no matches.
				return this.worklist;
			}
		}

		private void AssociationEstablished(object sender, Acse.AssociationEstablishedEventArgs e)
		{
			// set the worklist event
			this.worklistCompleted.Set();
		}

		private void Aborting(object sender, Acse.AcseAbortingEventArgs e)
		{
		}

		private void AssociationClosed(object sender, EventArgs e)
		{
			// set the worklist event
			this.worklistCompleted.Set();
		}

		private void AssociationRejected(object sender, Acse.AssociationRejectedEventArgs e)
		{
		}

		private void ProtocolViolation(object sender, Acse.ProtocolViolationEventArgs e)
		{
		}

		private void ConnectionDropped(object sender, EventArgs e)
		{
		}

		/// <summary>
		/// Each pending response is wrapped in a new DicomWorklist built from DataSet.Clone(). Any
		/// other status, whether success, failure or cancel, ends the query and wakes Query.
		/// </summary>
		private void FindConfirmation(object sender, DicomService.MessageEventArgs e)
		{
			// Status 0xFF00 or 0xFF01 (pending) carries a matching worklist item
			UInt16 status = (UInt16)e.message.CommandSet.Get(VrDictionary.Tags.Status).GetValue(0);
			if (status == 0xFF00 || status == 0xFF01)
			{
				this.worklist.Add(new DicomWorklist(e.message.DataSet.Clone()));
			}
			else
			{
				// query data has completed
				this.worklistCompleted.Set();
			}
		}

	}
}
