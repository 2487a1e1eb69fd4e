/*
 * Answers DICOM C-MOVE requests by finding the matching instances, obtaining each file through
 * callbacks and sending the files to the requested destination over a new outgoing association.
 * Each service class only wraps a MoveEventRouter, which attaches to that service's move and
 * cancel events. A move runs in order: resolve the destination through the lookup callback, run a
 * find at IMAGE level, fetch every file while gathering SOP class and transfer syntax pairs, then
 * open an association proposing those pairs and send the files, reporting sub-operation counts
 * after each one. The cancel flag is shared between the cancel event and both file loops.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Meltavex.Common.DicomCommunications.QueryRetrieve;
using Meltavex.Common.DicomData;
using Meltavex.Libraries.Dicom;
using System.Net.Sockets;

#region PatientRoot Provider
/// <summary>
/// Only creates the router; all move behavior comes from the handlers the router attaches to this
/// service.
/// </summary>
internal class PatientRootMoveService : MovePatientRootService
{
    /////////////////////////////////////////////////////////////////////////
    private MoveEventRouter parentMoveProvider;

    /////////////////////////////////////////////////////////////////////////
    public PatientRootMoveService(ScpServer parentAE,
                       string callersIP,
                       List<TransferSyntax> tsns,
                       DicomSCPManager.FindEventHandler findCallback,
                       DicomSCPManager.LookupAEEventHandler lookupAECallback,
                       DicomSCPManager.UnsupportedASNEncounteredHandler unsupportedASNCallback,
                       DicomSCPManager.MoveEventHandler moveCallback,
                       DicomSCPManager.MoveFileEventHandler moveFileCallback,
                       DicomSCPManager.MoveEndedEventHandler moveEndedCallback) :
        base(Meltavex.Common.DicomCommunications.DicomService.Role.Scp, tsns)
    {
        // The router subscribes itself to this service's move and cancel events, so moves are
        // handled from construction onward.
        parentMoveProvider = new MoveEventRouter(parentAE,
                                               callersIP,
                                               this, 
                                               findCallback,
                                               lookupAECallback,
                                               unsupportedASNCallback,
                                               moveCallback,
                                               moveFileCallback,
                                               moveEndedCallback);
    }
}
#endregion PatientRoot Provider

#region PatientStudyOnly Provider
// This is retired, don't use it
internal class PatientStudyOnlyMoveService : Meltavex.Common.DicomCommunications.QueryRetrieve.Retired.MovePatientStudyOnlyService
{
    /////////////////////////////////////////////////////////////////////////
    private MoveEventRouter parentMoveProvider;

    /////////////////////////////////////////////////////////////////////////
    public PatientStudyOnlyMoveService(ScpServer parentAE,
                                string callersIP, 
                                List<TransferSyntax> tsns,
                                DicomSCPManager.FindEventHandler findCallback,
                                DicomSCPManager.LookupAEEventHandler lookupAECallback,
                                DicomSCPManager.UnsupportedASNEncounteredHandler unsupportedASNCallback,
                                DicomSCPManager.MoveEventHandler moveCallback,
                                DicomSCPManager.MoveFileEventHandler moveFileCallback,
                                DicomSCPManager.MoveEndedEventHandler moveEndedCallback) :
        base(Meltavex.Common.DicomCommunications.DicomService.Role.Scp, tsns)
    {
        parentMoveProvider = new MoveEventRouter(parentAE,
                                               callersIP,
                                               this,
                                               findCallback,
                                               lookupAECallback,
                                               unsupportedASNCallback,
                                               moveCallback,
                                               moveFileCallback,
                                               moveEndedCallback);

    }
}
#endregion PatientStudyOnly Provider

#region StudyRoot Provider
internal class StudyRootMoveService : MoveStudyRootService
{
    /////////////////////////////////////////////////////////////////////////
    private MoveEventRouter parentMoveProvider;

    /////////////////////////////////////////////////////////////////////////
    public StudyRootMoveService(ScpServer parentAE,
                             string callersIP, 
                             List<TransferSyntax> tsns,
                            DicomSCPManager.FindEventHandler findCallback,
                            DicomSCPManager.LookupAEEventHandler lookupAECallback,
                            DicomSCPManager.UnsupportedASNEncounteredHandler unsupportedASNCallback,
                            DicomSCPManager.MoveEventHandler moveCallback,
                            DicomSCPManager.MoveFileEventHandler moveFileCallback,
                            DicomSCPManager.MoveEndedEventHandler moveEndedCallback) :
        base(Meltavex.Common.DicomCommunications.DicomService.Role.Scp, tsns)
    {
        parentMoveProvider = new MoveEventRouter(parentAE,
                                              callersIP,
                                              this,
                                              findCallback,
                                              lookupAECallback,
                                              unsupportedASNCallback,
                                              moveCallback,
                                              moveFileCallback,
                                              moveEndedCallback);
    }
}
#endregion StudyRoot Provider

#region Common Move
internal class MoveEventRouter
{
    /////////////////////////////////////////////////////////////////////////
    private const ushort StatusSuccess = 0x0000;
    private const ushort StatusCancel = 0xFE00;
    private const ushort StatusPending = 0xFF00;
    private const ushort StatusPendingWarning = 0xFF01;
    /// <summary>
    /// Sent as the only status when the lookup leaves the destination without an IP address.
    /// </summary>
    private const ushort StatusMoveDestinationUnknown = 0xA801;

    /////////////////////////////////////////////////////////////////////////
    private ScpServer ownerAE;
    private string callersIP;
    /// <summary>
    /// Written by cancel events and Cancel, read in both file loops, and reset once the final
    /// cancel status has been sent.
    /// </summary>
    private bool cancelRequested;
    private DicomSCPManager.FindEventHandler findProvider;
    private DicomSCPManager.LookupAEEventHandler lookupAEProvider;
    private DicomSCPManager.UnsupportedASNEncounteredHandler unsupportedASNProvider;
    private DicomSCPManager.MoveEventHandler moveProvider;
    private DicomSCPManager.MoveFileEventHandler moveFileProvider;
    private DicomSCPManager.MoveEndedEventHandler moveEndedProvider;
    /////////////////////////////////////////////////////////////////////////
    public MoveEventRouter(ScpServer parentAE, 
                          string callersIP,
                          MoveServiceBase fsb,
                          DicomSCPManager.FindEventHandler findCallback,
                          DicomSCPManager.LookupAEEventHandler lookupAECallback,
                          DicomSCPManager.UnsupportedASNEncounteredHandler unsupportedASNCallBack,
                          DicomSCPManager.MoveEventHandler moveCallback,
                          DicomSCPManager.MoveFileEventHandler moveFileCallback,
                          DicomSCPManager.MoveEndedEventHandler moveEndedCallback)
    {
        this.ownerAE = parentAE;
        this.callersIP = callersIP;
        fsb.OnMoveIndication += new EventHandler<Meltavex.Common.DicomCommunications.DicomService.MessageEventArgs>(fsb_OnMoveIndication);
        fsb.OnCancelIndication += new EventHandler<Meltavex.Common.DicomCommunications.DicomService.MessageEventArgs>(fsb_OnCancelIndication);
        this.findProvider = findCallback;
        this.lookupAEProvider = lookupAECallback;
        this.unsupportedASNProvider = unsupportedASNCallBack;
        this.moveProvider = moveCallback;
        this.moveFileProvider = moveFileCallback;
        this.moveEndedProvider = moveEndedCallback;
    }

    ///////////////////////////////////////////////////////////////////////////
    public void Cancel()
    {
        cancelRequested = true;
    }

    ///////////////////////////////////////////////////////////////////////////
    void fsb_OnMoveIndication(object sender, Meltavex.Common.DicomCommunications.DicomService.MessageEventArgs e)
    {
        // Captured first so every pending and final response carries the request's message id.
        ushort messageId = e.message.MsgId;
        MoveServiceBase fsb = sender as MoveServiceBase;
        try
        {
            string destAeTitle = (string)e.message.CommandSet.Get(VrDictionary.Tags.MoveDestination).GetValue(0);
            DicomSCPManager.AE destAE = new DicomSCPManager.AE(destAeTitle);
            // Both callbacks get the same AE object. The address and port it holds afterwards are
            // what the check below tests and what the outgoing connection uses.
            lookupAEProvider(null, destAE);
            moveProvider(null, destAE);
            // A missing or empty address rejects the move with 0xA801 and returns before any find
            // runs; moveEndedProvider is not called on this path.
            if (destAE.IPAddress == null || destAE.IPAddress.Length <= 0)
            {
                ElementList failedResults = new ElementList();
                failedResults.Add(new Element(Meltavex.Common.DicomData.VrDictionary.Tags.Status, VR.US, StatusMoveDestinationUnknown));
                fsb.MoveResponse(messageId, failedResults);
                return;
            }
            // The request dataset is changed in place, and that same object is what the find below
            // receives as e.message.DataSet.
            ElementList dataset = e.message.DataSet;
            // This is hard coded into all MeltaVex systems.  Despite the actually image
            // level, we always query at IMAGE level as there is only one patient per DICOM system,
            // and multiple studies
            if (dataset.Exists(VrDictionary.Tags.QueryRetrieveLevel))
            {
                // An existing level value is overwritten, and an empty one gets IMAGE appended, so
                // the query always runs at IMAGE level.
                Element e1 = dataset.Get(VrDictionary.Tags.QueryRetrieveLevel);
                if (e1.VM > 0)
                    e1.SetValue(0, "IMAGE");
                else
                    e1.Add("IMAGE");
            }
            else
            {
                dataset.Add(new Element(VrDictionary.Tags.QueryRetrieveLevel, VR.CS, "IMAGE"));
            }
            // No SOP Instance UID?  Add it.
            if (!dataset.Exists(VrDictionary.Tags.SopInstanceUid))
            {
                // An empty SOP Instance UID acts as a return key, so each match identifies one
                // instance.
                dataset.Add(new Element(VrDictionary.Tags.SopInstanceUid, VR.UI));
            }
            FindRequestProcessor dfc = new FindRequestProcessor(this.findProvider);
            bool queryPassed = true;
            // The destination AE title, not the caller's, is passed as the AE for the query.
            // queryPassed only chooses the status of the first pending response.
            DicomFindMoveResponse[] findResponses = dfc.ProcessFindRequest(this.callersIP, 
                                                               destAeTitle, 
                                                               e.message.DataSet, 
                                                               ref queryPassed);
            // Starts at the match count and is decremented once per file handled in the second
            // loop.
            int remainingImages = findResponses.Length;
            int completedImages = 0;
            int failedImages = 0;
            int warningImages = 0;
            // With no matches the code skips straight to the final success status, with no pending
            // response and no association.
            if (findResponses.Length > 0)
            {
                ElementList statusCode = new ElementList();
                // The (ushort) casts wrap, so a count of 65536 would be reported as 0.
                statusCode.Add(new Element(VrDictionary.Tags.NumberOfRemainingSubOperations, VR.US, (ushort)remainingImages));
                statusCode.Add(new Element(VrDictionary.Tags.NumberOfCompletedSubOperations, VR.US, (ushort)completedImages));
                statusCode.Add(new Element(VrDictionary.Tags.NumberOfFailedSubOperations, VR.US, (ushort)failedImages));
                statusCode.Add(new Element(VrDictionary.Tags.NumberOfWarningSubOperations, VR.US, (ushort)warningImages));
                statusCode.Add(new Element(VrDictionary.Tags.Status, VR.US, (ushort)(queryPassed == true ? StatusPending :
                                                                                                          StatusPendingWarning)));
                statusCode.Sort();
                // This first pending response reports every match as remaining and none completed.
                fsb.MoveResponse(messageId, statusCode);
                // Create Destination AE
                MoveAE requestor = null;
                // Collects the pixel buffers of one multiframe image keyed by instance number,
                // with room for 300 frames before the table grows.
                Hashtable receivedMulti = new Hashtable(300, 1.0F);
                // Loop for every file being queried
                List<Tuple<string, TransferSyntax>> asnTsnPairs = new List<Tuple<string, TransferSyntax>>();
                // Files fetched in the first loop are kept here so they can be sent only after
                // every SOP class and transfer syntax pair is known.
                List<Meltavex.Libraries.Dicom.DicomSCPManager.MoveFileEventArgs> remoteFetchedFiles = new List<Meltavex.Libraries.Dicom.DicomSCPManager.MoveFileEventArgs>();
                foreach(DicomFindMoveResponse findResponse in findResponses)
                {
                    try
                    {
                        // A cancel stops fetching. Files already fetched are not sent either,
                        // because the second loop checks the same flag before each file.
                        if (cancelRequested)
                            break;
                        Meltavex.Libraries.Dicom.DicomSCPManager.MoveFileEventArgs mfea = 
                                new Meltavex.Libraries.Dicom.DicomSCPManager.MoveFileEventArgs(findResponse);
                        // The callback fills mfea.File from the match. If it throws, the match
                        // counts as failed and is left out of remoteFetchedFiles.
                        moveFileProvider(null, mfea);
                        remoteFetchedFiles.Add(mfea);
                        // Will be null in a multiframe image
                        if (mfea.File != null)
                        {
                            string asnName = mfea.File.GetString(DicomDataset.Tag.SOP_CLASS_UID);
                            string asn = (string)(Uid)WellKnownASNs.GetOrCreatePrivateASN(asnName);
                            TransferSyntax tsn = mfea.File.MyDicomFile.MetaData.Tsn;
                            // Each distinct SOP class and transfer syntax pair is recorded once,
                            // comparing syntaxes as Uid. These pairs are the only proposals made
                            // on the outgoing association.
                            if (!asnTsnPairs.Exists(s => s.Item1 == asn && (Uid)s.Item2 == (Uid)tsn))
                                asnTsnPairs.Add(new Tuple<string, TransferSyntax>(asn, tsn));
                        }
                    }
                    catch (Exception e1)
                    {
                        System.Diagnostics.Trace.WriteLine(String.Format("Unable to move image. Exception: {0}", e1.ToString()));
                        failedImages++;
                    }
                }

                // This is done separately from the above due to the fact if the remote check
                // hasn't actually done the move, we need to check for required ASN/TSN support,
                // and we need for place for that to happen if only cache files are being transferred
                // (in which case it won't try and remote fetch any files, but may need to determine
                //  ASN/TSN support needs for a Move host forward.)
                foreach (Meltavex.Libraries.Dicom.DicomSCPManager.MoveFileEventArgs mfea in remoteFetchedFiles)
                {
                    if (cancelRequested)
                        break;
                    try
                    {
                        bool avoidForwardMoveDueToMulti = false;
                        // Will be null in a multiframe image
                        if (mfea.File != null)
                        {
                            // A NUMBER_OF_FRAMES above 1 marks a file that contributes one frame,
                            // its first pixel buffer, to a multiframe image. Buffers are collected
                            // until their count reaches that value.
                            int multiValue = mfea.File.GetInteger(DicomDataset.Tag.NUMBER_OF_FRAMES);
                            if (multiValue > 1)
                            {
                                // Any open association is closed and dropped here, so a new one is
                                // built from asnTsnPairs when the assembled image is sent.
                                if (requestor != null)
                                {
                                    requestor.Dispose();
                                    requestor = null;
                                }
                                int instanceNumber = mfea.File.GetInteger(DicomDataset.Tag.INSTANCE_NUMBER);
                                // Hashtable.Add throws on a repeated instance number, which lands
                                // in the catch below and counts this file as failed.
                                receivedMulti.Add(instanceNumber, mfea.File.GetPixelDataBuffer(0,true));
                                // Haven't gotten all the frames yet.
                                if (receivedMulti.Count < multiValue)
                                {
                                    // Until the last frame arrives, each partial file is disposed
                                    // rather than sent, and is counted as completed further down.
                                    mfea.File.Dispose();
                                    avoidForwardMoveDueToMulti = true;
                                }
                                // Got all frames.
                                else
                                {
                                    // Frames are rebuilt from instance numbers 1 to multiValue.
                                    // For a 3-frame image, instances 1, 2 and 3 fill frames 0, 1
                                    // and 2 of the file that arrived last, which is then sent as
                                    // the whole image.
                                    for (int i = 0; i < multiValue; i++)
                                    {
                                        mfea.File.SetPixelDataBuffer(i, (byte[])receivedMulti[i + 1]);
                                    }
                                    receivedMulti.Clear();
                                }
                            }
                        }

                        if (avoidForwardMoveDueToMulti == false)
                        {
                            // The association is opened lazily for the first file to send and
                            // reused for later files until a multiframe image forces a new one.
                            if (requestor == null)
                            {
                                requestor = new MoveAE();
                                // Each pair becomes its own proposal with a single transfer
                                // syntax.
                                foreach (Tuple<string, TransferSyntax> pair in asnTsnPairs)
                                {
                                    requestor.AddASNTSNAssociation(pair.Item1, new List<TransferSyntax>() { pair.Item2 });
                                }
                                // Connects to the address and port set by the lookup callback; the
                                // implementation class UID and version name are fixed values sent
                                // on every association.
                                TcpClient connection = new TcpClient(destAE.IPAddress, destAE.Port);
                                requestor.Associate(connection,
                                                        ownerAE.GetAeTitle(),
                                                        destAE.AETitle,
                                                        new Uid("1.2.840.114051.6.0"),
                                                        "MeltaVex 6.0");
                            }

                            // A null file that reaches this point counts as failed.
                            if (mfea.File == null)
                            {
                                System.Diagnostics.Trace.WriteLine("*** Image failed because it's null");
                                failedImages++;
                            }
                            else
                            {
                                try
                                {
                                    mfea.File.PrepFileForDICOMTransfer();
                                    Meltavex.Common.DicomData.DicomFile file = mfea.File.MyDicomFile;
                                    // Netroots handles its own disposal
                                    file.DatasetOwned = false;
                                    // The file's own transfer syntax is tried first. If it isn't
                                    // supported, the file is decompressed and explicit VR little
                                    // endian is tried, then implicit VR little endian; only when
                                    // all three are refused is the file counted as failed.
                                    if (requestor.Supports(file.MetaData.MediaStorageSopClassUid, file.MetaData.Tsn))
                                    {
                                        requestor.Move(file);
                                        completedImages++;
                                    }
                                    else
                                    {
                                        string asnName = (string)(Uid)WellKnownASNs.GetOrCreatePrivateASN(mfea.File.GetString(DicomDataset.Tag.SOP_CLASS_UID));
                                        System.Diagnostics.Trace.WriteLine(String.Format("*** Image failed because ASN: {0} TSN: {1} pair isn't supported.",
                                                                                                            asnName,
                                                                                                            file.MetaData.Tsn));
                                        mfea.File.Decompress();
                                        file.MetaData.Tsn = WellKnownTSNs.ExplicitVrLittleEndian;
                                        if (requestor.Supports(file.MetaData.MediaStorageSopClassUid, file.MetaData.Tsn))
                                        {
                                            requestor.Move(file);
                                            completedImages++;
                                        }
                                        else
                                        {
                                            System.Diagnostics.Trace.WriteLine(String.Format("*** Image failed because ASN: {0} TSN: {1} pair isn't supported.",
                                                                                                                asnName,
                                                                                                                file.MetaData.Tsn));
                                            // The pixel data stays decompressed from the step
                                            // above; only the declared transfer syntax changes.
                                            file.MetaData.Tsn = WellKnownTSNs.ImplicitVrLittleEndian;
                                            if (requestor.Supports(file.MetaData.MediaStorageSopClassUid, file.MetaData.Tsn))
                                            {
                                                requestor.Move(file);
                                                completedImages++;
                                            }
                                            else
                                            {
                                                failedImages++;
                                            }
                                        }
                                    }
                                }
                                finally
                                {
                                    // The file is disposed whether the send succeeded, was refused
                                    // or threw.
                                    mfea.File.Dispose();
                                }
                            } // File needed to be decompressed
                        }
                        else
                        {
                            // Partial multiframe files count as completed even though nothing was
                            // sent for them.
                            completedImages++;
                        }
                    } // Particular File Try
                    catch (Exception e1)
                    {
                        System.Diagnostics.Trace.WriteLine(String.Format("Unable to move image. Exception: {0}", e1.ToString()));
                        failedImages++;
                    }
                    finally
                    {
                        // Done
                        remainingImages--;
                        {
                            // A pending response with the running counts goes out after every
                            // file, including failed ones. For 4 matches where the second fails,
                            // the counts go remaining 3 completed 1, then 2/1 with 1 failed, then
                            // 1/2, then 0/3.
                            ElementList pending = new ElementList();
                            pending.Add(new Element(VrDictionary.Tags.NumberOfRemainingSubOperations, VR.US, (ushort)remainingImages));
                            pending.Add(new Element(VrDictionary.Tags.NumberOfCompletedSubOperations, VR.US, (ushort)completedImages));
                            pending.Add(new Element(VrDictionary.Tags.NumberOfFailedSubOperations, VR.US, (ushort)failedImages));
                            pending.Add(new Element(VrDictionary.Tags.NumberOfWarningSubOperations, VR.US, (ushort)warningImages));
                            pending.Add(new Element(VrDictionary.Tags.Status, VR.US, StatusPending));
                            pending.Sort();
                            fsb.MoveResponse(messageId, pending);
                        }

                    } // Try loop for every file
                } // For loop for every file
                // Closes the association that was last opened, if any file got that far.
                if (requestor != null)
                    requestor.UnAssociate();
            } // Findresponses

            // Downpacking is complete. Respond with ok or cancel
            if (cancelRequested == true)
            {
                // The flag is reset here so the next request on this router starts uncancelled;
                // the cancel status takes the place of success.
                cancelRequested = false;
                ElementList cancelCode = new ElementList();
                cancelCode.Add(new Element(VrDictionary.Tags.Status, VR.US, StatusCancel));
                fsb.MoveResponse(messageId, cancelCode);
            }
            else
            {
                // Success is also sent when there were no matches or when individual files failed;
                // those failures appear only in the pending counts already sent.
                ElementList successCode = new ElementList();
                successCode.Add(new Element(VrDictionary.Tags.Status, VR.US, StatusSuccess));
                fsb.MoveResponse(messageId, successCode);
            }
            // Called after the final status, whichever one was sent, with the totals of completed,
            // failed and warning sub-operations.
            this.moveEndedProvider(null, destAE, completedImages, failedImages, warningImages);
        } // Try
        catch (Exception)
        {
        } // Catch
    }

    /////////////////////////////////////////////////////////////////////////
    private void fsb_OnCancelIndication(object sender, Meltavex.Common.DicomCommunications.DicomService.MessageEventArgs e)
    {
        // Runs on the service's cancel event; both file loops read the flag before each file.
        cancelRequested = true;
    }
}
#endregion Common Move
