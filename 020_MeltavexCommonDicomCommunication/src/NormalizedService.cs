/*
 * Builds and sends the request and response command messages of the DICOM normalized services
 * (N-CREATE, N-GET, N-SET, N-EVENT-REPORT, N-DELETE and N-ACTION) on top of DicomService. Each
 * request method takes a fresh ID from NextMessageID, records the request's SOP class under that
 * ID in requestSopClasses, and returns the ID so the caller can pair it with the response.
 * SopClassOf later reads that table back. Every send method builds a Message with pci and
 * AcceptedTsn, appends its command elements, appends the group length computed from them, sorts,
 * and hands the message to acse.Post.
 */
using System;
using System.Collections.Generic;
using Meltavex.Common.DicomData;

namespace Meltavex.Common.DicomCommunications
{
  /// <summary>
  /// This class serves as a base class for creating normalized SOP Classes.
  /// </summary>
  public class NormalizedService : DicomService
  {
    /// <summary>
    /// SOP class of each request sent, by message ID. Responses may leave out their affected SOP
    /// class (PS3.7 10.1), so SopClassOf finds it from the request that a response answers.
    /// </summary>
    private readonly Dictionary<ushort, AbstractSyntax> requestSopClasses = new Dictionary<ushort, AbstractSyntax>();

    /// <summary>
    /// Prefers the affected SOP class carried by the message itself. Only when that is null does it
    /// look up MsgId in requestSopClasses, and it yields null when no request was recorded under
    /// that ID. For example, after NGetRequest returned ID 5 for some SOP class, a message with
    /// MsgId 5 and no affected SOP class resolves to that class.
    /// </summary>
    protected AbstractSyntax SopClassOf(Message message)
    {
      AbstractSyntax sop;
      return message.AffectedSopClassUID ?? (requestSopClasses.TryGetValue(message.MsgId, out sop) ? sop : null);
    }

    /// <summary>
    /// Both constructors only pass the abstract syntax, role and transfer syntax (or list of
    /// candidate transfer syntaxes) on to DicomService.
    /// </summary>
    public NormalizedService(AbstractSyntax asn, Role role, TransferSyntax tsn)
        : base(asn, role, tsn)
    {
    }

    public NormalizedService(AbstractSyntax asn, Role role, List<TransferSyntax> tsnList)
        : base(asn, role, tsnList)
    {
    }

    /// <summary>
    /// Sends N-CREATE. Here instanceUID is optional, unlike in the other requests; when it is null,
    /// no Affected SOP Instance UID is put in the command, which in DICOM leaves the receiver to
    /// assign the instance UID.
    /// </summary>
    public ushort NCreateRequest(ElementList iod, Uid instanceUID, AbstractSyntax affectedSopClassUID)
    {
      ushort msgID = NextMessageID();
      // The table entry is recorded before the message is posted, so a response for this ID can be
      // resolved by SopClassOf. An ID recorded again replaces the earlier entry instead of
      // throwing.
      requestSopClasses[msgID] = affectedSopClassUID;

      // 0x0101 is the Command Data Set Type value meaning no data set follows, and it is chosen
      // when iod is null; 0x0001 is used when a data set is given.
      ushort hasDataset = 0x0001;
      if (iod != null)
      {
        if (iod.Count > 0)
        {
          // Sorting happens in place, so the caller's own list is left reordered.
          iod.Sort();
        }
        else
        {
          // An empty list is handed to Message as null, so none of its elements are attached.
          iod = null;
        }
      }
      else
      {
        hasDataset = 0x0101;
      }

      Message req = new Message(Message.CommandId.NCreateRequest, msgID, pci, iod, hasDataset, affectedSopClassUID, AcceptedTsn);
      if (instanceUID != null)
      {
        req.CommandSet.Add(new Element(VrDictionary.Tags.AffectedSopInstanceUid, VR.UI, ((Uid)instanceUID).ToString()));
      }
      // The group length must come after every other command element, because CalculateGroupLength
      // measures the command set as it stands at this point; an element added later would not be
      // counted.
      req.CommandSet.Add(new Element(VrDictionary.Tags.CommandSetGroupLength, VR.UL, StreamWriter.CalculateGroupLength(req.CommandSet, AcceptedTsn, false, false)));
      // Elements were appended in call order rather than tag order, so the set is sorted only once
      // all of them, the group length included, are present.
      req.CommandSet.Sort();
      acse.Post(this, req);
      return msgID;
    }

    /// <summary>
    /// Answers an N-CREATE. status and instanceUID must not be null, while iod may be null or empty
    /// to send no data set. msgID goes to Message unchanged, so the caller supplies the ID of the
    /// request being answered.
    /// </summary>
    public void NCreateResponse(ElementList status, ElementList iod, ushort msgID, Uid instanceUID, AbstractSyntax affectedSopClassUID)
    {
      if (instanceUID == null)
      {
        throw new ArgumentNullException("instanceUID");
      }

      if (status == null)
      {
        throw new ArgumentNullException("status");
      }

      ushort hasDataset = 0x0001;
      if (iod != null)
      {
        if (iod.Count > 0)
        {
          iod.Sort();
        }
        else
        {
          iod = null;
        }
      }
      else
      {
        hasDataset = 0x0101;
      }

      Message rsp = new Message(Message.CommandId.NCreateResponse, msgID, pci, iod, hasDataset, affectedSopClassUID, AcceptedTsn);
      rsp.CommandSet.AddRange(status.Clone());
      rsp.CommandSet.Add(new Element(VrDictionary.Tags.AffectedSopInstanceUid, VR.UI, ((Uid)instanceUID).ToString()));
      rsp.CommandSet.Add(new Element(VrDictionary.Tags.CommandSetGroupLength, VR.UL, StreamWriter.CalculateGroupLength(rsp.CommandSet, AcceptedTsn, false, false)));
      rsp.CommandSet.Sort();
      acse.Post(this, rsp);
    }

    /// <summary>
    /// Sends N-GET for instanceUID, which is required. iod, when non-empty, becomes the data set;
    /// null sends none.
    /// </summary>
    public ushort NGetRequest(Uid instanceUID, ElementList iod, AbstractSyntax affectedSopClassUID)
    {
      if (instanceUID == null)
      {
        throw new ArgumentNullException("instanceUID");
      }

      ushort msgID = NextMessageID();
      requestSopClasses[msgID] = affectedSopClassUID;

      ushort hasDataset = 0x0001;
      if (iod != null)
      {
        if (iod.Count > 0)
        {
          iod.Sort();
        }
        else
        {
          iod = null;
        }
      }
      else
      {
        hasDataset = 0x0101;
      }

      Message req = new Message(Message.CommandId.NGetRequest, msgID, pci, iod, hasDataset, affectedSopClassUID, AcceptedTsn);
      // The N-GET, N-SET, N-DELETE and N-ACTION requests name their target through Requested SOP
      // Class UID and Requested SOP Instance UID, both taken from the arguments.
      req.CommandSet.Add(new Element(VrDictionary.Tags.RequestedSopClassUid, VR.UI, (string)(Uid)affectedSopClassUID));
      req.CommandSet.Add(new Element(VrDictionary.Tags.RequestedSopInstanceUid, VR.UI, ((Uid)instanceUID).ToString()));
      req.CommandSet.Add(new Element(VrDictionary.Tags.CommandSetGroupLength, VR.UL, StreamWriter.CalculateGroupLength(req.CommandSet, AcceptedTsn, false, false)));
      req.CommandSet.Sort();
      acse.Post(this, req);
      return msgID;
    }

    /// <summary>
    /// Answers an N-GET. status and instanceUID are required, and iod carries the returned
    /// attributes when it is non-empty.
    /// </summary>
    public void NGetResponse(ElementList status, ElementList iod, ushort msgID, Uid instanceUID, AbstractSyntax affectedSopClassUID)
    {
      if (instanceUID == null)
      {
        throw new ArgumentNullException("instanceUID");
      }

      if (status == null)
      {
        throw new ArgumentNullException("status");
      }

      ushort hasDataset = 0x0001;
      if (iod != null)
      {
        if (iod.Count > 0)
        {
          iod.Sort();
        }
        else
        {
          iod = null;
        }
      }
      else
      {
        hasDataset = 0x0101;
      }

      Message rsp = new Message(Message.CommandId.NGetResponse, msgID, pci, iod, hasDataset, affectedSopClassUID, AcceptedTsn);
      rsp.CommandSet.AddRange(status.Clone());
      rsp.CommandSet.Add(new Element(VrDictionary.Tags.AffectedSopInstanceUid, VR.UI, ((Uid)instanceUID).ToString()));
      rsp.CommandSet.Add(new Element(VrDictionary.Tags.CommandSetGroupLength, VR.UL, StreamWriter.CalculateGroupLength(rsp.CommandSet, AcceptedTsn, false, false)));
      rsp.CommandSet.Sort();
      acse.Post(this, rsp);
    }

    /// <summary>
    /// Sends N-SET for instanceUID, with iod as the data set. As with the other requests, the
    /// returned ID is already recorded in requestSopClasses.
    /// </summary>
    public ushort NSetRequest(Uid instanceUID, ElementList iod, AbstractSyntax affectedSopClassUID)
    {
      if (instanceUID == null)
      {
        throw new ArgumentNullException("instanceUID");
      }

      ushort msgID = NextMessageID();
      requestSopClasses[msgID] = affectedSopClassUID;

      ushort hasDataset = 0x0001;
      if (iod != null)
      {
        if (iod.Count > 0)
        {
          iod.Sort();
        }
        else
        {
          iod = null;
        }
      }
      else
      {
        hasDataset = 0x0101;
      }

      Message req = new Message(Message.CommandId.NSetRequest, msgID, pci, iod, hasDataset, affectedSopClassUID, AcceptedTsn);
      req.CommandSet.Add(new Element(VrDictionary.Tags.RequestedSopClassUid, VR.UI, (string)(Uid)affectedSopClassUID));
      req.CommandSet.Add(new Element(VrDictionary.Tags.RequestedSopInstanceUid, VR.UI, ((Uid)instanceUID).ToString()));
      req.CommandSet.Add(new Element(VrDictionary.Tags.CommandSetGroupLength, VR.UL, StreamWriter.CalculateGroupLength(req.CommandSet, AcceptedTsn, false, false)));
      req.CommandSet.Sort();
      acse.Post(this, req);
      return msgID;
    }

    /// <summary>
    /// Answers an N-SET with the same layout as the N-CREATE and N-GET responses: the status
    /// elements, Affected SOP Instance UID and an optional data set.
    /// </summary>
    public void NSetResponse(ElementList status, ElementList iod, ushort msgID, Uid instanceUID, AbstractSyntax affectedSopClassUID)
    {
      if (instanceUID == null)
      {
        throw new ArgumentNullException("instanceUID");
      }

      if (status == null)
      {
        throw new ArgumentNullException("status");
      }

      ushort hasDataset = 0x0001;
      if (iod != null)
      {
        if (iod.Count > 0)
        {
          iod.Sort();
        }
        else
        {
          iod = null;
        }
      }
      else
      {
        hasDataset = 0x0101;
      }

      Message rsp = new Message(Message.CommandId.NSetResponse, msgID, pci, iod, hasDataset, affectedSopClassUID, AcceptedTsn);
      rsp.CommandSet.AddRange(status.Clone());
      rsp.CommandSet.Add(new Element(VrDictionary.Tags.AffectedSopInstanceUid, VR.UI, ((Uid)instanceUID).ToString()));
      rsp.CommandSet.Add(new Element(VrDictionary.Tags.CommandSetGroupLength, VR.UL, StreamWriter.CalculateGroupLength(rsp.CommandSet, AcceptedTsn, false, false)));
      rsp.CommandSet.Sort();
      acse.Post(this, rsp);
    }

    /// <summary>
    /// Sends N-EVENT-REPORT about instanceUID. The instance goes in Affected SOP Instance UID and
    /// eventType in Event Type ID, and iod may carry event information or be null.
    /// </summary>
    public ushort NEventRequest(Uid instanceUID, AbstractSyntax affectedSopClassUID, ElementList iod, ushort eventType)
    {
      if (instanceUID == null)
      {
        throw new ArgumentNullException("instanceUID");
      }

      ushort msgID = NextMessageID();
      requestSopClasses[msgID] = affectedSopClassUID;

      ushort hasDataset = 0x0001;
      if (iod != null)
      {
        if (iod.Count > 0)
        {
          iod.Sort();
        }
        else
        {
          iod = null;
        }
      }
      else
      {
        hasDataset = 0x0101;
      }

      Message req = new Message(Message.CommandId.NEventReportRequest, msgID, pci, iod, hasDataset, affectedSopClassUID, AcceptedTsn);
      req.CommandSet.Add(new Element(VrDictionary.Tags.AffectedSopInstanceUid, VR.UI, ((Uid)instanceUID).ToString()));
      req.CommandSet.Add(new Element(VrDictionary.Tags.EventTypeId, VR.US, eventType));
      req.CommandSet.Add(new Element(VrDictionary.Tags.CommandSetGroupLength, VR.UL, StreamWriter.CalculateGroupLength(req.CommandSet, AcceptedTsn, false, false)));
      req.CommandSet.Sort();
      acse.Post(this, req);
      return msgID;
    }

    /// <summary>
    /// Answers an N-EVENT-REPORT, repeating eventType in the command set alongside the status
    /// elements.
    /// </summary>
    public void NEventResponse(ElementList status, ushort msgID, Uid instanceUID, AbstractSyntax affectedSopClassUID, ushort eventType)
    {
      if (instanceUID == null)
      {
        throw new ArgumentNullException("instanceUID");
      }

      if (status == null)
      {
        throw new ArgumentNullException("status");
      }

      // This method, NDeleteRequest, NDeleteResponse and NActionResponse always pass null with
      // 0x0101, so they never send a data set.
      Message rsp = new Message(Message.CommandId.NEventReportResponse, msgID, pci, null, (ushort)0x0101, affectedSopClassUID, AcceptedTsn);
      rsp.CommandSet.AddRange(status.Clone());
      rsp.CommandSet.Add(new Element(VrDictionary.Tags.EventTypeId, VR.US, eventType));
      rsp.CommandSet.Add(new Element(VrDictionary.Tags.AffectedSopInstanceUid, VR.UI, ((Uid)instanceUID).ToString()));
      rsp.CommandSet.Add(new Element(VrDictionary.Tags.CommandSetGroupLength, VR.UL, StreamWriter.CalculateGroupLength(rsp.CommandSet, AcceptedTsn, false, false)));
      rsp.CommandSet.Sort();
      acse.Post(this, rsp);
    }

    /// <summary>
    /// Sends N-DELETE. instanceUID is written both as Affected and as Requested SOP Instance UID,
    /// and the SOP class is written as Requested SOP Class UID.
    /// </summary>
    public ushort NDeleteRequest(Uid instanceUID, AbstractSyntax affectedSopClassUID)
    {
      if (instanceUID == null)
      {
        throw new ArgumentNullException("instanceUID");
      }

      ushort msgID = NextMessageID();
      requestSopClasses[msgID] = affectedSopClassUID;

      Message req = new Message(Message.CommandId.NDeleteRequest, msgID, pci, null, (ushort)0x0101, affectedSopClassUID, AcceptedTsn);
      req.CommandSet.Add(new Element(VrDictionary.Tags.AffectedSopInstanceUid, VR.UI, ((Uid)instanceUID).ToString()));
      req.CommandSet.Add(new Element(VrDictionary.Tags.RequestedSopClassUid, VR.UI, (string)(Uid)affectedSopClassUID));
      req.CommandSet.Add(new Element(VrDictionary.Tags.RequestedSopInstanceUid, VR.UI, ((Uid)instanceUID).ToString()));
      req.CommandSet.Add(new Element(VrDictionary.Tags.CommandSetGroupLength, VR.UL, StreamWriter.CalculateGroupLength(req.CommandSet, AcceptedTsn, false, false)));
      req.CommandSet.Sort();
      acse.Post(this, req);
      return msgID;
    }

    /// <summary>
    /// Answers an N-DELETE with only the status elements and Affected SOP Instance UID in the
    /// command set.
    /// </summary>
    public void NDeleteResponse(ElementList status, ushort msgID, Uid instanceUID, AbstractSyntax affectedSopClassUID)
    {
      if (instanceUID == null)
      {
        throw new ArgumentNullException("instanceUID");
      }

      if (status == null)
      {
        throw new ArgumentNullException("status");
      }

      Message rsp = new Message(Message.CommandId.NDeleteResponse, msgID, pci, null, (ushort)0x0101, affectedSopClassUID, AcceptedTsn);
      rsp.CommandSet.AddRange(status.Clone());
      rsp.CommandSet.Add(new Element(VrDictionary.Tags.AffectedSopInstanceUid, VR.UI, ((Uid)instanceUID).ToString()));
      rsp.CommandSet.Add(new Element(VrDictionary.Tags.CommandSetGroupLength, VR.UL, StreamWriter.CalculateGroupLength(rsp.CommandSet, AcceptedTsn, false, false)));
      rsp.CommandSet.Sort();
      acse.Post(this, rsp);
    }

    /// <summary>
    /// Sends N-ACTION. actionType goes in Action Type ID, and iod may carry action information.
    /// instanceUID is written both as Requested and as Affected SOP Instance UID.
    /// </summary>
    public ushort NActionRequest(Uid instanceUID, ElementList iod, AbstractSyntax affectedSopClassUID, ushort actionType)
    {
      if (instanceUID == null)
      {
        throw new ArgumentNullException("instanceUID");
      }

      ushort msgID = NextMessageID();
      requestSopClasses[msgID] = affectedSopClassUID;

      ushort hasDataset = 0x0001;
      if (iod != null)
      {
        if (iod.Count > 0)
        {
          iod.Sort();
        }
        else
        {
          iod = null;
        }
      }
      else
      {
        hasDataset = 0x0101;
      }

      Message req = new Message(Message.CommandId.NActionRequest, msgID, pci, iod, hasDataset, affectedSopClassUID, AcceptedTsn);
      req.CommandSet.Add(new Element(VrDictionary.Tags.ActionTypeId, VR.US, actionType));
      req.CommandSet.Add(new Element(VrDictionary.Tags.RequestedSopClassUid, VR.UI, (string)(Uid)affectedSopClassUID));
      req.CommandSet.Add(new Element(VrDictionary.Tags.RequestedSopInstanceUid, VR.UI, ((Uid)instanceUID).ToString()));
      req.CommandSet.Add(new Element(VrDictionary.Tags.AffectedSopInstanceUid, VR.UI, ((Uid)instanceUID).ToString()));
      req.CommandSet.Add(new Element(VrDictionary.Tags.CommandSetGroupLength, VR.UL, StreamWriter.CalculateGroupLength(req.CommandSet, AcceptedTsn, false, false)));
      req.CommandSet.Sort();
      acse.Post(this, req);
      return msgID;
    }

    /// <summary>
    /// Answers an N-ACTION, repeating actionType in the command set; no data set is sent, whatever
    /// the status.
    /// </summary>
    public void NActionResponse(ElementList status, ushort msgID, Uid instanceUID, AbstractSyntax affectedSopClassUID, ushort actionType)
    {
      if (instanceUID == null)
      {
        throw new ArgumentNullException("instanceUID");
      }

      if (status == null)
      {
        throw new ArgumentNullException("status");
      }

      Message rsp = new Message(Message.CommandId.NActionResponse, msgID, pci, null, (ushort)0x0101, affectedSopClassUID, AcceptedTsn);
      rsp.CommandSet.AddRange(status.Clone());
      rsp.CommandSet.Add(new Element(VrDictionary.Tags.ActionTypeId, VR.US, actionType));
      rsp.CommandSet.Add(new Element(VrDictionary.Tags.AffectedSopInstanceUid, VR.UI, ((Uid)instanceUID).ToString()));
      rsp.CommandSet.Add(new Element(VrDictionary.Tags.CommandSetGroupLength, VR.UL, StreamWriter.CalculateGroupLength(rsp.CommandSet, AcceptedTsn, false, false)));
      rsp.CommandSet.Sort();
      acse.Post(this, rsp);
    }
  }
}
