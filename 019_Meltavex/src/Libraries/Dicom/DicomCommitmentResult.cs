/*
 * Sends the outcome of a storage commitment request back to a remote DICOM node. Send sorts each
 * result into the success or failure sequence of a commitment result object and opens a TCP
 * connection. It then associates, sends the result with an event type that says whether any
 * failures exist, releases the association and traces the reply. Any exception is traced with its
 * stack and rethrown.
 */
using System;
using System.Net.Sockets;
using System.Diagnostics;
using Meltavex.Common.DicomCommunications.Storage;
using Meltavex.Common.DicomData.Iod;
using Meltavex.Common.DicomData;

namespace Meltavex.Libraries.Dicom
{
    /// <summary>
    /// One instance's outcome: its SOP class UID, its instance UID and the commitment status.
    /// </summary>
    public  class StorageCommitmentReferenceResult 
    {
        public String ClassUID;
        public String InstanceUID;
        public StorageCommitmentResultStatus Status;
    }

    public static class DicomCommitmentResultHelper
    {
         public static void Send(String hostAeTitle, String aeTitle, String address, int port, String transactionUID, StorageCommitmentReferenceResult[] referenceResults)
        {
		    try {
			Trace.WriteLine(String.Format("Sending {0} storage commitment results to {1}.", referenceResults.Length, aeTitle));

		    StorageCommitmentResultIOD resultIod = new StorageCommitmentResultIOD();
                    resultIod.RetrieveAETitle = hostAeTitle;
                    resultIod.TransactionUID = new Meltavex.Common.DicomData.Uid(transactionUID);
                    int successCount = 0;
                    int failCount = 0;
                    // Two counters serve as item indexes, so the success and failure sequences
                    // each fill from 0 without gaps.
                    foreach (StorageCommitmentReferenceResult result in referenceResults)
                    {
                        var abstractSyntaxUID = WellKnownASNs.GetOrCreatePrivateASN(result.ClassUID);
                        var instanceUID = new Meltavex.Common.DicomData.Uid(result.InstanceUID);
                        if (result.Status == StorageCommitmentResultStatus.Success)
                        {
                            // Note the argument order: the success sequence takes the value then
                            // the index, while the failure sequence takes the index then the
                            // value.
                            resultIod.ReferencedSOPSequence.ReferencedSOPClassUID(abstractSyntaxUID, successCount);
                            resultIod.ReferencedSOPSequence.ReferencedSOPInstanceUID(instanceUID, successCount);
                            successCount++;
                        }
                        else
                        {
                            resultIod.FailedSOPSequence.ReferencedSOPClassUID(failCount, abstractSyntaxUID);
                            resultIod.FailedSOPSequence.ReferencedSOPInstanceUID(failCount, instanceUID);
                            // The failure reason is the numeric value of the status enum.
                            resultIod.FailedSOPSequence.FailureReason(failCount, (int)result.Status);
                            failCount++;
                        }
                    }
            using (TcpClient tcpClient = new TcpClient(address, port))
                    {
                        var commitmentRequest = new StorageCommitmentAE();
                        commitmentRequest.Associate(tcpClient, hostAeTitle, aeTitle, new Uid("1.2.840.114051.6.0"), "MeltaVex 6.0");
                        // A single failure reports the whole transaction as FailuresExist; an
                        // empty result array is reported as Successful.
                        var responseElements = commitmentRequest.SendCommitmentResult(resultIod.BaseElementList, failCount > 0 ? (StorageCommitmentService.StorageEventType.FailuresExist) : (StorageCommitmentService.StorageEventType.Successful));


                        // The association is released before the TCP client is disposed at the end
                        // of the using block.
                        commitmentRequest.UnAssociate();
                        DicomDataset.TraceElementList("Storage commitment result response",responseElements);
                    }
                    Trace.WriteLine(String.Format("Storage commitment results sent to {0} ({1} successes and {2} failures).", aeTitle, successCount, failCount));
                }
                catch(Exception ex)
                {
                    Trace.WriteLine(String.Format("<Commitment> OnStorageCommitmentIndication exception occured: {0}", ex.Message));
                    Trace.WriteLine(String.Format("<Commitment> {0}", ex.StackTrace));
                    // The bare throw keeps the original stack trace after logging.
                    throw;
                }
        }
    }
}
