/*
 * Answers storage commitment requests on the SCP side. Each commit indication becomes a list of
 * referenced SOP class and instance UIDs, which is passed with the transaction UID and the calling
 * AE title to a handler supplied by the caller. The handler runs synchronously and sets the
 * response status on the event args, and that status is sent back under the request's message ID.
 */
using System;
using System.Collections.Generic;

using Meltavex.Common.DicomCommunications.Storage;
using Meltavex.Common.DicomCommunications;
using Meltavex.Common.DicomData;
using static Meltavex.Libraries.Dicom.DicomSCPManager;

class StorageCommitmentScp : Meltavex.Common.DicomCommunications.Storage.StorageCommitmentService
{
   public StorageCommitmentScp(TransferSyntax tsn, StorageCommitmentNotificationHandler requestHandler ) :
      base(DicomService.Role.Scp, tsn)
   {
      // Both constructors hook the same handler, and the delegate captures requestHandler, so each
      // instance forwards to the handler it was built with.
      this.OnCommitIndication += (delegate(object sender, MessageEventArgs e) { this.CommitIndication(requestHandler, e.message); });
   }

   public StorageCommitmentScp(List<TransferSyntax> tsns, StorageCommitmentNotificationHandler requestHandler)
      : base(DicomService.Role.Scp, tsns)
   {
      this.OnCommitIndication += (delegate(object sender, MessageEventArgs e) { this.CommitIndication(requestHandler, e.message); });
   }
   
   private void CommitIndication(StorageCommitmentNotificationHandler requestHandler, Message message)
   {
      try
      {
         string callersAET = acse.Association.PeerAETitle;
         Meltavex.Common.DicomCommunications.Storage.StorageCommitmentRequestIOD request = new Meltavex.Common.DicomCommunications.Storage.StorageCommitmentRequestIOD(message.DataSet);

         Meltavex.Common.DicomCommunications.Storage.ReferencedSOPSequenceIOD referencedSOPs = request.ReferencedSOPSequence;

         List<StorageCommitmentReference> refStorageCommitment = new List<StorageCommitmentReference>();
         // Builds one reference per sequence item, index by index, converting both UIDs to
         // strings.
         for (int iRef = 0; iRef < referencedSOPs.Count; iRef++)
         {
            Meltavex.Common.DicomData.AbstractSyntax sopClass = referencedSOPs.ReferencedSOPClassUID(iRef);
            Uid sopInstance = referencedSOPs.ReferencedSOPInstanceUID(iRef);
            refStorageCommitment.Add(new StorageCommitmentReference() { SOPClassUID = ((Uid)sopClass).AsString, SOPInstanceUID = sopInstance.AsString });
         }

         StorageCommitmentEventArgs storageCommitmentEventArgs = new StorageCommitmentEventArgs() { TransactionUID = request.TransactionUID.AsString, CallersAETitle = callersAET, References = refStorageCommitment.ToArray() };
         // The handler is called synchronously with a null sender, and whatever Response it leaves
         // on the args becomes the status sent back.
         requestHandler(null, storageCommitmentEventArgs);

         ElementList dataset = new ElementList();
         dataset.Add(new Element(Meltavex.Common.DicomData.VrDictionary.Tags.Status, VR.US, (ushort)storageCommitmentEventArgs.Response));
         this.CommitResponse(dataset, message.MsgId);
      }
      catch (Exception ex)
      {
         // Any exception from parsing or from the handler still answers the request, with
         // ProcessingFailure and the exception text as the error comment.
         ElementList dataset = new ElementList();
         dataset.Add(new Element(Meltavex.Common.DicomData.VrDictionary.Tags.Status, VR.US, (ushort)ResponseStatus.ProcessingFailure));
         dataset.Add(new Element(Meltavex.Common.DicomData.VrDictionary.Tags.ErrorComment, VR.LO, ex.Message));
         this.CommitResponse(dataset, message.MsgId);
      }
   }
      
}
