using System;
using Meltavex.Common.DicomData;
using Meltavex.Common.DicomData.Iod;

namespace Meltavex.Common.DicomCommunications.Print
{
	#region AnnotationBoxIOD
	/// <summary>
	/// Summary description for AnnotationBoxIOD.
	/// </summary>
	public sealed class AnnotationBoxIOD : IODLegacy
	{
		/// <summary>
		/// Constructor to build Empty Annotation Box IOD
		/// </summary>
		public AnnotationBoxIOD() {}

		/// <summary>
		/// Construct Annotation Box from element list el
		/// </summary>
		/// <param name="el"></param>
		public AnnotationBoxIOD(ElementList el) : base(el) {}

        /// <summary>
        /// Construct Annotation Box from element list el
        /// </summary>
        /// <param name="el"></param>
        /// <param name="owned"></param>
        public AnnotationBoxIOD(ElementList el, bool owned) : base(el, owned) { }

	}
	#endregion

	#region AnnotationContentSequenceIOD
	/// <summary>
	/// The Annotation Content Sequence.
	/// </summary>	
	public sealed class AnnotationContentSequenceIOD : SQIOD
	{
        /// <summary>
        /// Default constructor that makes a new ElementListIOD to modify
        /// </summary>        
		public AnnotationContentSequenceIOD() : base(VrDictionary.Tags.AnnotationContentSequenceRetired) {}

        /// <summary>
        /// Constructor that takes element defining the value.
        /// </summary>
        /// <param name="e">Element to set</param>
		public AnnotationContentSequenceIOD(Element e) : base(e)
		{
			// The base constructor has already received e by the time this check runs, so a null e
			// reaches the base before this exception.
			if (e == null)
			{
				throw new ArgumentNullException("e");				
			}
			// Only the annotation content sequence element is accepted; any other tag is rejected.
			if (e.Tag != VrDictionary.Tags.AnnotationContentSequenceRetired)
			{
				throw new ApplicationException(
					"Invalid element for ANNOTATION_CONTENT_SEQUENCE");
			}
		}

		/// <summary>
		/// Get/set SOP Instance UID at any index  
		/// </summary>
        /// <param name="miIndex">index to set</param>
		public Uid SOPInstanceUID(int miIndex)
		{
			// miIndex picks the item in the sequence to read from.
			return GetUid(VrDictionary.Tags.SopInstanceUid, miIndex);
		}
        /// <summary>
        /// Get/set SOP Instance UID at any index  
        /// </summary>
        /// <param name="val">Value to set</param>
        /// <param name="miIndex">index to set</param>
        public void SOPInstanceUID(Uid val, int miIndex)
        {
            SetUid(VrDictionary.Tags.SopInstanceUid, val, miIndex);
        }

		/// <summary>
		/// Get/set Annotation Position at any index  
		/// </summary>
        /// <param name="miIndex">index to set</param>
		public int AnnotationPosition(int miIndex)
		{
			return GetUShort(VrDictionary.Tags.AnnotationPosition, miIndex);
		}
        /// <summary>
        /// Get/set Annotation Position at any index  
        /// </summary>
        /// <param name="val">Value to set</param>
        /// <param name="miIndex">index to set</param>
        public void AnnotationPosition(int val, int miIndex)
		{
			// SetUShort takes the index before the value, the reverse of this method's parameter
			// order.
			SetUShort(VrDictionary.Tags.AnnotationPosition, miIndex, val);
		}

		/// <summary>
		/// Get/set Text String at any index  
		/// </summary>
        /// <param name="miIndex">index to set</param>
		public string TextString(int miIndex)
		{
			return GetString(VrDictionary.Tags.TextString, miIndex);
		}
        /// <summary>
        /// Get/set Text String at any index  
        /// </summary>
        /// <param name="val">Value to set</param>
        /// <param name="miIndex">index to set</param>
        public void TextString(string val, int miIndex)
		{
			// The exception names "value" even though the parameter is val.
			if (val == null)
			{
				throw new ArgumentNullException("value");
			}

			// Text is written as VR LO to the item at miIndex.
			SetString(VrDictionary.Tags.TextString, miIndex, 
					  VR.LO, val);
		}

	}
	#endregion

	#region AnnotationListModuleIOD
	/// <summary>
	/// Summary description for AnnotationListModuleIOD.
	/// </summary>
	public sealed class AnnotationListModuleIOD : IODLegacy
	{
		/// <summary>
		/// Construct Annotation List Module from element list el
		/// </summary>
		/// <param name="el"></param>
		public AnnotationListModuleIOD(ElementList el) : base(el) {}

		#region public Properties
		///  <summary>
		/// Get/set Annotation Content Sequence in this element list.
		/// </summary>
		public AnnotationContentSequenceIOD AnnotationContentSequence
		{
			get 
			{ 
				// Reading this property adds an empty SQ element when it is missing, so the
				// sequence object always has an element to wrap.
				if (!elist.Exists(VrDictionary.Tags.AnnotationContentSequenceRetired))
				{
					elist.Add(new Element(
						VrDictionary.Tags.AnnotationContentSequenceRetired, VR.SQ));
				}

				return new AnnotationContentSequenceIOD(
					elist.Get(VrDictionary.Tags.AnnotationContentSequenceRetired));
			}
		}
		#endregion
	}
	#endregion


	#region AnnotationBoxService
	#region Summary
	/// <summary>
	/// Summary description for AnnotationBoxService.  The Normalized
	/// SOP Requests are: N-EVENT-REPORT, N-GET, and N-SET. The responses are
	/// either awaited and returned by the method or triggered by incoming requests
	/// and events. In the first case, the public method returns the response
	/// in most cases. The returned value is always a  Message.  Exceptions are
	/// handled per the standard.</p>
	///
	/// <p>
	/// Every normalized service has up to 3 public methods:
	/// <list>
	///		<item><i>'Some'Service()</i> The constructor as normal for each service.</item>
	///		<item><i>'Some'Get()</i> returns an 'Some'Status Object. This represents the
	///		result of the N-GET operation. Access to the requested data is achieved
	///  	via the Iod property.</item>
	///  	<item><i>'Some'Set()</i> considered as successful if the 'Some'Status representation
	///		is Success. If status is Warning then Attributes with Error will be
	///		enumerated and their string representations can be retrieved in the
	///		relevant Attribute objects.</item>
	///  	<item><i>'Some'Action()</i> Implements the DIMSE N-ACTION request. </item>
	///  	<item><i>'Some'EventReport()</i> Implements the DIMSE N-EVENT REPORT request. </item>
	///  	<item><i>'Some'Status</i> This structure defines valid status values.</item>
	/// </list>
	/// </p>
	/// <p>There are event driven recipients to each normalized Indication</p>
	/// 
	/// <p>Usage:</p>
	/// <p>For <b>each</b> Service you wish to use, you must add the following
	/// code in your DicomService sub-class:
	/// <ol>
	///		<li>Include a member:	SomeService ss;
	///		<li>Create a new method: ss = new SomeService(Role); //Role is defined below.
	///		<li>In Init() add: Add(ss);
	///		<li>Add any events you wish to use into DicomService.
	///		<li>Implement any required methods in DicomService.
	///	</ol>
	///
	/// <p>Where Role can be Initiator or Acceptor:</p>
	///<list>
	///	<item>ss = new SomeService(Role.Initiator, new TransferSyntax());</item>
	///	<item>ss = new SomeService(Role.Initiator, TransferSyntaxs() tsns);</item>
	///	<item>ss = new SomeService(Role.Acceptor, new TransferSyntax());</item>
	///	<item>ss = new SomeService(Role.Acceptor, TransferSyntaxs() tsns);</item>
	///</list>
	/// 
	/// <p>The <i>Role</i> is relative to the connection not the service.  If
	/// you are the requestor of a service but the the Initiator of the
	/// connection then the role <b>Initiator</b>. Conversely, if you are the receiver of  a service
	/// even though you initiate the connection the role is <b>Acceptor</b>.  This distinction is
	/// important when the connection requires inverting.
	/// </summary>
	#endregion
	public class AnnotationBoxService : NormalizedService
	{
		#region AbstractSyntax
		/// <summary>Service supports Annotation Box with this SOP Class</summary>
		public static readonly AbstractSyntax BasicAnnotationBoxSOP =
			new AbstractSyntax(
			"1.2.840.10008.5.1.1.15",
			"Basic Annotation Box SOP Class");
		#endregion

		#region Delegates
		/// <summary>
		/// These hold the handlers for confirmations (N-SET responses) and indications (N-SET
		/// requests); they are null until a handler is added.
		/// </summary>
		private EventHandler<DicomService.MessageEventArgs> _evConfirm;
		private EventHandler<DicomService.MessageEventArgs> _evIndicate;
		#endregion


		#region Public Constructors
		/// <summary> Created for specific role and transfer syntax</summary>
		/// <param name="role"> Role to use</param>
		/// <param name="tsn"> Transfer Syntax to use</param>
		public AnnotationBoxService(
			DicomService.Role role,
			TransferSyntax tsn) :
			base(BasicAnnotationBoxSOP, role, tsn) {}

		/// <summary> Created for specific role and set of transfer syntax</summary>
		/// <param name="role"> Role to use</param>
		/// <param name="tsns"> Set of transfer syntxes to use</param>
		public AnnotationBoxService(
			DicomService.Role role,
			System.Collections.Generic.List<TransferSyntax> tsns) :
			base(BasicAnnotationBoxSOP, role, tsns) {}
		#endregion
		

		#region Public Methods

		#region NSetRequest
		/// <summary>
		/// Issues a N-SET request.
		/// </summary>
		/// <param name="instanceUID">The Uid of the instance to modify.</param>
		/// <param name="iod">An IOD containing the Attributes to change and their
		/// new values.</param>
		/// <returns>
		/// The message ID of the request.
		/// </returns>
		public ushort Set(Uid instanceUID, ElementList iod)
		{
			// Set sends the request on Asn and returns its message ID; the response arrives later
			// through OnSetConfirmation.
			return NSetRequest(instanceUID, iod, Asn);
		}
		#endregion

		#region Events 

		// For Each normalized service we ...
		// 1) Implement an event flag driven approach.
		// 2) The application supplies the delegate to handle the event

		#region OnSetConfirmation Event
		/// <summary> Delegate for the OnSetConfirmation event.</summary>
		public event EventHandler<DicomService.MessageEventArgs> OnSetConfirmation
		{
			add 
			{ 
				EventHandler<DicomService.MessageEventArgs> d;
				EventHandler<DicomService.MessageEventArgs> orig;
				// Lock-free add: build a combined delegate from a snapshot and store it only if
				// the field still holds that snapshot, retrying if another thread changed it in
				// between.
				do 
				{
					d = _evConfirm;
					EventHandler<DicomService.MessageEventArgs> ev =
						(EventHandler<DicomService.MessageEventArgs>)
						System.Delegate.Combine(d, value);
					// orig differs from d only when another thread changed the field, and then the
					// loop goes round again with a fresh snapshot.
					orig = 										
						System.Threading.Interlocked.CompareExchange(
						ref _evConfirm, ev, d);
				}
				while (orig != d);
			}
			remove
			{
				EventHandler<DicomService.MessageEventArgs> d;
				EventHandler<DicomService.MessageEventArgs> orig;

				// Remove uses the same compare-and-retry loop, so adds and removes running at the
				// same time are not lost.
				do 
				{
					d = _evConfirm;
					EventHandler<DicomService.MessageEventArgs> ev =
						(EventHandler<DicomService.MessageEventArgs>)
						System.Delegate.Remove(d, value);
					orig = 										
						System.Threading.Interlocked.CompareExchange(
						ref _evConfirm, ev, d);
				}
				while (orig != d);					
			}
		}
		#endregion

		#region OnSetIndication Event
		/// <summary> Delegate for the OnSetIndication event.</summary>
		public event EventHandler<DicomService.MessageEventArgs> OnSetIndication
		{
			add 
			{ 
				EventHandler<DicomService.MessageEventArgs> d;
				EventHandler<DicomService.MessageEventArgs> orig;
				// The same lock-free add pattern as OnSetConfirmation, here for the indication
				// handlers.
				do 
				{
					d = _evIndicate;
					EventHandler<DicomService.MessageEventArgs> ev =
						(EventHandler<DicomService.MessageEventArgs>)
						System.Delegate.Combine(d, value);
					orig = 										
						System.Threading.Interlocked.CompareExchange(
						ref _evIndicate, ev, d);
				}
				while (orig != d);
			}
			remove
			{
				EventHandler<DicomService.MessageEventArgs> d;
				EventHandler<DicomService.MessageEventArgs> orig;

				// The same retrying remove pattern for the indication handlers.
				do 
				{
					d = _evIndicate;
					EventHandler<DicomService.MessageEventArgs> ev =
						(EventHandler<DicomService.MessageEventArgs>)
						System.Delegate.Remove(d, value);
					orig = 										
						System.Threading.Interlocked.CompareExchange(
						ref _evIndicate, ev, d);
				}
				while (orig != d);					
			}
		}
		#endregion

		#endregion


		#endregion

		#region Private Methods
		/// <summary>
		/// Allows you to respond to an N-SET indication.  Use this with care.
		/// Setting the iod member of response to null has the impact of indicating
		/// to the other end that an error occurred.
		/// </summary>
		/// <param name="status">The status element of the response. If the 
		/// response contains an iod (i.e. iod != null) then s.Attribute must be 
		/// set to the value identifying the offending attribute.  Additionally the
		/// following value must be used where relevant:
		/// 	<list>
		///		<item>Dictionary.Status.|SOPsOUTsuperCLASS</item>
		///		<item>Dictionary.STATUS_SOP_CLASS_NOT_SUPPORTED_FAILURE = 0x0122</item>
		///		<item>Dictionary.STATUS_CLASS_INSTANCE_CONFLICT_FAILURE = 0x0119</item>
		///		<item>Dictionary.STATUS_DUPLICATE_SOP_INSTANCE_FAILURE = 0x0111</item>
		///		<item>Dictionary.STATUS_DUPLICATE_INVOCATION_FAILURE = 0x0210</item>
		///		<item>Dictionary.STATUS_INVALID_ARGUMENT_WARNING = 0x0115</item>
		///	</list>
		/// <param name="iod">The IOD response containing the values as modified
		/// Note(s):<p><list type="square">
		/// <item>this value must be null in cases of total failure.</item>
		/// <item>must contain at least SOPInstanceUID.</item>
		/// <item>may contain a subset of the orignal data</list>.</item>	
		/// </p>
		/// </param>
		/// <param name="msgID">The message ID from the original request</param>
		/// <param name="instanceUID">The UID of the Affect SOP Class Instance</param>
		public void SetResponse(
			ElementList status,
			ElementList iod,
			ushort msgID,
			Uid instanceUID)
		{
			// The reply goes out on Asn; msgID must be the ID of the request being answered.
			NSetResponse(status, iod, msgID, instanceUID, Asn);
		}
		#endregion

		#region Decode
		/// <summary>
		/// This function implements Decode for the Annotation Box
		/// </summary>
		/// <param name="pdv">The PDV to decode</param>
		public override void Decode(Pdv pdv)
		{
			if (pdv == null)
			{
				throw new ArgumentNullException("pdv");
			}

			// One message is built up across several PDVs; a new one is started only after the
			// previous one has been finished and cleared.
			if (curMessage == null)
			{
				curMessage = new Message (AcceptedTsn, pci);
				curMessage.PrivateDictionary = privateDictionary;
			}

			curMessage.OnRecieve(pdv);

			// A message is complete either at the last data-set fragment or at the last command
			// fragment when the command says there is no data set.
			if (pdv.ControlHeader == Pdv.ControlHeaderId.DataSetLast ||
				(pdv.ControlHeader == Pdv.ControlHeaderId.CommandSetLast 
				&& curMessage.DataSetType == (ushort)Message.DataSetId.NotPresent))
			{
				switch (curMessage.Command)
				{
					case Message.CommandId.NSetRequest: //N-Set-Request
						// The handler is called directly, so a message that arrives while no
						// handler is added throws NullReferenceException.
						_evIndicate(this, new MessageEventArgs(curMessage));
						break;
					case Message.CommandId.NSetResponse: // N-Set-Response
						_evConfirm(this, new MessageEventArgs(curMessage));
						break;
					default:
						// Any command other than N-SET throws here, and curMessage is not cleared,
						// so the next PDV goes into the same message.
						throw new ArgumentException("Invalid Action");
				}

				// Clearing is what lets the next PDV start a new message.
				curMessage = null; // We're done so clear it
			}
		}
		
		#endregion
	}
	#endregion
}
