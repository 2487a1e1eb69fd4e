using System;
using System.Collections.Generic;
using System.IO;
using Meltavex.Common.DicomCommunications;
using Meltavex.Common.DicomCommunications.Storage;
using Meltavex.Common.DicomData;
using Meltavex.Libraries.Dicom;

/// <summary>
/// Saves each incoming image to a dated folder and lets the registered callback decide the status
/// sent back to the caller.
/// </summary>
internal class StoreRequestHandler : StoreService
{
    private string _callingIP;
    /// <summary>
    /// Counts only stores that were answered with Success.
    /// </summary>
    private int _recieved = 0;
    private DicomSCPManager.StorageNotificationHandler _callback;

    public StoreRequestHandler(string callersIP, AbstractSyntax asn, TransferSyntax tsn,
                               DicomSCPManager.StorageNotificationHandler callback)
        : base(asn, Role.Scp, tsn)
    {
        _callingIP = callersIP;
        _callback = callback;
        // Hook up the OnIndication event from the base class
        // so that we can store the file.
        OnIndication += OnStoreIndication;
    }

    public StoreRequestHandler(string callersIP, AbstractSyntax asn, List<TransferSyntax> tsns,
                               DicomSCPManager.StorageNotificationHandler callback)
        : base(asn, Role.Scp, tsns)
    {
        _callingIP = callersIP;
        _callback = callback;
        // Hook up the OnIndication event from the base class
        // so that we can store the file.
        OnIndication += OnStoreIndication;
    }

    public int StoredCount
    {
        get { return _recieved; }
    }

    private void OnStoreIndication(object s, MessageEventArgs e)
    {
        StoreRequestHandler service = (StoreRequestHandler)s;

        // If we have no callback method for this function then refuse the file
        if (_callback == null)
        {
            // With no callback there is no one to take the file, so the store is refused without
            // writing anything.
            service.StoreResponse(e.message.MsgId, e.message.AffectedSopInstanceUID, Status.RefusedOutOfResources);
            return;
        }

        // Failure is the default, so any path that does not reach the callback's reply answers as
        // a processing failure.
        Status responseStatus = Status.ProcessingFailure; // Assume the worst
        uint offendingElement = 0;
        string responseMessage = "";

        DicomSCPManager.StorageEventArgs ev = null;
        try
        {
            // Create the output directory
            Directory.CreateDirectory(ScpServer.GetWorkingDirectory());
            // Files are grouped by day, with names like 03-15-24, under the working directory.
            string todayDir = Path.Combine(ScpServer.GetWorkingDirectory(),
                                           DateTime.Now.ToString("MM-dd-yy"));
            Directory.CreateDirectory(todayDir);
            // Create a new temporary file.
            string fname = Path.Combine(todayDir,
                                        String.Format(Strings.NRStoreService0001, (string)Uid.Generate(1136195)));
            using (Meltavex.Common.DicomData.DicomFile dfile = new Meltavex.Common.DicomData.DicomFile())
            {
                // Create the meta data with the asn tsn and sopinstanceuid 
                // From the actual store message, the source ae is from
                // the association of the server to the client
                MetaDataIod metadata = new MetaDataIod(
                    Asn, AcceptedTsn, e.message.AffectedSopInstanceUID, acse.NegotiableItems.ImplementationUID);
                // The file meta header takes the abstract and transfer syntax accepted on this
                // association, plus the peer AE title.
                metadata.ImplementationVersionName = acse.NegotiableItems.ImplementationVersionName;
                metadata.SourceApplicationEntityTitle = acse.Association.PeerAETitle;
                dfile.MetaData = metadata;
                // Set the data set and prevent the file from owning it.
                // We have complete control of it now.
                dfile.DataSet = e.message.DataSet;
                // The file does not own the dataset, so disposing the file leaves the message's
                // dataset intact.
                dfile.DatasetOwned = false;
                // Save the file
                dfile.SaveAs(fname);
            }

            // We now have have the file, pass that and information to
            // parties who are interested in it.
            ev = new DicomSCPManager.StorageEventArgs(fname, _callingIP, acse.Association.PeerAETitle, (string)e.message.AffectedSopInstanceUID, null);
            _callback(null, ev);
            // The callback's response value is cast straight to the wire status, so
            // StorageResponses must keep the same numeric values as Status.
            responseStatus = (Status)(ushort)ev.Response;
            if (ev.Response != DicomSCPManager.StorageResponse.Success)
            {
                // The offending element and message are sent only when the callback reports
                // something other than Success.
                offendingElement = ev.OffendingElement;
                responseMessage = ev.ResponseMessage;
            }
        }
        catch (Meltavex.Libraries.Dicom.DicomFile.InvalidDicomImageException badimage)
        {
            responseStatus = Status.ProcessingFailure;
            offendingElement = badimage.OffendingElement;
            responseMessage = badimage.Offense;

            // On failure the callback gets a null file name and the exception, so it can log or
            // react without a stored file.
            ev = new DicomSCPManager.StorageEventArgs(null, _callingIP, acse.Association.PeerAETitle, (string)e.message.AffectedSopInstanceUID, badimage);
            _callback(null, ev);
        }
        catch (Exception ex)
        {
            //It wasn't an InvalidDicomImageexception, so this is a less-informative message from ACSE layer
            responseStatus = Status.ProcessingFailure;
            responseMessage = ex.Message;

            ev = new DicomSCPManager.StorageEventArgs(null, _callingIP, acse.Association.PeerAETitle, (string)e.message.AffectedSopInstanceUID, ex);
            _callback(null, ev);
        }

        // And finally, we've negotiated SCU/SCP roles, so we can respond to
        // the client.
        if (responseStatus == Status.Success)
        {
            _recieved++;
            // Success replies carry no offending element or message.
            service.StoreResponse(e.message.MsgId, e.message.AffectedSopInstanceUID, responseStatus);
        }
        else
        {
            service.StoreResponse(e.message.MsgId, e.message.AffectedSopInstanceUID, responseStatus,offendingElement, responseMessage);
        }
    }
}
