/*
 * Answers DICOM C-FIND requests for the patient-root, patient/study-only and study-root
 * information models. Each service class only builds a FindEventRouter around itself, and the
 * router attaches to that service's find and cancel events in its constructor, so all query
 * handling lives in the router. On a find indication the router passes the request dataset to
 * FindRequestProcessor, which uses the supplied FindEventHandler, then sends one pending response
 * per match and a final success status. A cancel indication only sets a flag, which the response
 * loop checks before each match.
 */
using System;
using System.Collections.Generic;
using Meltavex.Common.DicomData;
using Meltavex.Common.DicomCommunications.QueryRetrieve;
using Meltavex.Libraries.Dicom;

#region Patient Root Find Specialization
/// <summary>
/// Exposes its ACSE through IAcseProvider so the router, which receives this service only as the
/// event sender, can read the peer AE title of the association.
/// </summary>
internal class PatientRootFindService : FindPatientRootService, IAcseProvider
{
    /////////////////////////////////////////////////////////////////////////
    private FindEventRouter parentFindProvider;

    /////////////////////////////////////////////////////////////////////////
    public PatientRootFindService(ScpServer parentAE,
                       string callersIP,
                       List<TransferSyntax> tsns,
                       DicomSCPManager.FindEventHandler callback):
        base(Meltavex.Common.DicomCommunications.DicomService.Role.Scp, tsns)
    {
        // Subscription happens inside the router's constructor, so find and cancel indications on
        // this service are routed from construction onward.
        parentFindProvider = new FindEventRouter(parentAE, 
                                              callersIP,
                                              this,
                                              callback);
    }
    /////////////////////////////////////////////////////////////////////////
    public Meltavex.Common.DicomCommunications.Acse Acse
    {
        get { return this.acse; }
    }
}
#endregion Patient Root Find Specialization

#region Patient Study Only Find Specialization
internal class PatientStudyOnlyFindService : Meltavex.Common.DicomCommunications.QueryRetrieve.Retired.FindPatientStudyOnlyService, IAcseProvider
{
    /////////////////////////////////////////////////////////////////////////
    private FindEventRouter parentFindProvider;

    /////////////////////////////////////////////////////////////////////////
    public PatientStudyOnlyFindService(ScpServer parentAE,
                             string callersIP,
                             List<TransferSyntax> tsns,
                             DicomSCPManager.FindEventHandler callback) :
        base(Meltavex.Common.DicomCommunications.DicomService.Role.Scp, tsns)            
    {
        parentFindProvider = new FindEventRouter(parentAE,
                                              callersIP,
                                              this,
                                              callback);
    }
    /////////////////////////////////////////////////////////////////////////
    public Meltavex.Common.DicomCommunications.Acse Acse
    {
        get { return this.acse; }
    }
}
#endregion Patient Study Only Find Specialization

#region Study Root Find Specialization
internal class StudyRootFindService : FindStudyRootService, IAcseProvider
{
    /////////////////////////////////////////////////////////////////////////
    private FindEventRouter parentFindProvider;

    /////////////////////////////////////////////////////////////////////////
    public StudyRootFindService(ScpServer parentAE,
                                string callersIP,
                                List<TransferSyntax> tsns,
                                DicomSCPManager.FindEventHandler callback) :
        base(Meltavex.Common.DicomCommunications.DicomService.Role.Scp, tsns)
    {
        parentFindProvider = new FindEventRouter(parentAE,
                                              callersIP,
                                              this,
                                              callback);
    }
    /////////////////////////////////////////////////////////////////////////
    public Meltavex.Common.DicomCommunications.Acse Acse
    {
        get { return this.acse; }
    }
}
#endregion Study Root Find Specialization

/////////////////////////////////////////////////////////////////////////
#region Common Find
internal class FindEventRouter
{
    /////////////////////////////////////////////////////////////////////////
    private const ushort StatusSuccess = 0x0000;
    private const ushort StatusCancel = 0xFE00;
    private const ushort StatusPending = 0xFF00;
    private const ushort StatusPendingWarning = 0xFF01;

    /////////////////////////////////////////////////////////////////////////
    private ScpServer ownerAE;
    private string callersIP;
    /// <summary>
    /// Set by cancel indications or Cancel and read before each match is sent. The response loop
    /// resets it only when it sees it, so a cancelled request ends with a cancel status instead of
    /// success.
    /// </summary>
    private bool cancelRequested;
    private DicomSCPManager.FindEventHandler findProvider;

    /////////////////////////////////////////////////////////////////////////
    public FindEventRouter(ScpServer parentAE, 
                            string callersIP,
                            FindServiceBase fsb,
                            DicomSCPManager.FindEventHandler callback)
    {
        this.ownerAE = parentAE;
        this.callersIP = callersIP;
        // Both handlers are attached to the one service passed in, so each router answers for a
        // single service instance.
        fsb.OnFindIndication += new EventHandler<Meltavex.Common.DicomCommunications.DicomService.MessageEventArgs>(fsb_OnFindIndication);
        fsb.OnCancelIndication += new EventHandler<Meltavex.Common.DicomCommunications.DicomService.MessageEventArgs>(fsb_OnCancelIndication);
        this.findProvider = callback;
    }

    /////////////////////////////////////////////////////////////////////////
    public void Cancel()
    {
        cancelRequested = true;
    }

    /////////////////////////////////////////////////////////////////////////
    void fsb_OnFindIndication(object sender, Meltavex.Common.DicomCommunications.DicomService.MessageEventArgs e)
    {
        // The sender is the service that raised the event; it is needed both to send responses
        // and, through IAcseProvider, to read the caller's AE title.
        FindServiceBase fsb = (FindServiceBase)sender;
        try
        {
            FindRequestProcessor findControl = new FindRequestProcessor(findProvider);
            // ProcessFindRequest can clear this through the ref argument. A false value turns
            // every pending status into 0xFF01 (pending with warning) instead of 0xFF00.
            bool queryPassed = true;
            DicomFindMoveResponse[] findResponses = findControl.ProcessFindRequest(callersIP, 
                                                                       ((IAcseProvider)sender).Acse.Association.PeerAETitle, 
                                                                       e.message.DataSet, 
                                                                       ref queryPassed);
            // A null result sends no matches and falls through to the final success status.
            if (findResponses != null)
            {
                foreach (DicomFindMoveResponse response in findResponses)
                {
                    ElementList status = new ElementList();
                    // Because the flag is checked before each match, a cancel that arrives
                    // mid-stream stops the remaining matches. The cancel status replaces the final
                    // success, because the method returns here.
                    if (cancelRequested == true)
                    {
                        status.Add(new Element(Meltavex.Common.DicomData.VrDictionary.Tags.Status, VR.US, 
                                                StatusCancel));
                        fsb.FindResponse(status, null, e.message.MsgId);
                        cancelRequested = false;
                        return;
                    }
                    status.Add(new Element(Meltavex.Common.DicomData.VrDictionary.Tags.Status, VR.US,
                                           (ushort)(queryPassed ? StatusPending :
                                                                  StatusPendingWarning)));
                    status.Sort();

                    // Each response dataset is built from the match and the original request. It
                    // then gets the request's query level and this server's own AE title as the
                    // retrieve AE title.
                    ElementList dataset = findControl.BuildResponseDataset(response, e.message.DataSet);
                    dataset.Add(new Element(VrDictionary.Tags.QueryRetrieveLevel, VR.CS, e.message.DataSet.Get(VrDictionary.Tags.QueryRetrieveLevel).GetValue(0)));
                    dataset.Add(new Element(VrDictionary.Tags.RetrieveAETitle, VR.AE, ownerAE.GetAeTitle()));
                    fsb.FindResponse(status, dataset, e.message.MsgId);
                }
            }
         }
        catch(Exception ex)
        {
            // An exception ends the matches early but is only traced; the success status below is
            // still sent, so the caller sees a normal end.
            System.Diagnostics.Trace.WriteLine("********** OnFindIndication Exception **********");
            System.Diagnostics.Trace.WriteLine(ex.ToString());
        }

        // Sent after the last match or after an exception, but not after a cancel, which has
        // already returned.
        ElementList myFinalStatus = new ElementList();
        myFinalStatus.Add(new Element(Meltavex.Common.DicomData.VrDictionary.Tags.Status, VR.US, StatusSuccess));
        fsb.FindResponse(myFinalStatus,
               null,
               e.message.MsgId);
    }

    /////////////////////////////////////////////////////////////////////////
    private void fsb_OnCancelIndication(object sender, Meltavex.Common.DicomCommunications.DicomService.MessageEventArgs e)
    {
        // Runs on the service's cancel event; the find handler reads the flag before each match.
        cancelRequested = true;
    }
}
#endregion Common Find
