using System;
using Meltavex.Common.DicomData;
using Meltavex.Common.DicomData.Iod;

namespace Meltavex.Common.DicomCommunications.Print
{
	#region ColorImageBoxService
	#region Summary
	/// <summary>
	/// Summary description for ColorImageBoxService.  The Normalized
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
	public class ColorImageBoxService : NormalizedService
	{
		#region AbstractSyntax
		/// <summary>Service supports Color Image Box with this SOP Class</summary>
		public static readonly AbstractSyntax BasicColorImageBoxSOPClass =
			new AbstractSyntax(
			"1.2.840.10008.5.1.1.4.1",
			"Basic Color Image Box SOP Class");
		#endregion

		#region Delegates
		/// <summary>
		/// The confirmation and indication handler lists stay null until something subscribes.
		/// </summary>
		private EventHandler<DicomService.MessageEventArgs> _evConfirm;
		private EventHandler<DicomService.MessageEventArgs> _evIndicate;
		#endregion


		#region Public Constructors
		/// <summary> Created for specific role and transfer syntax</summary>
		/// <param name="role"> Role to use</param>
		/// <param name="tsn"> Transfer Syntax to use</param>
		public ColorImageBoxService(
			DicomService.Role role,
			TransferSyntax tsn) :
			base(BasicColorImageBoxSOPClass, role, tsn) {}

		/// <summary> Created for specific role and set of transfer syntax</summary>
		/// <param name="role"> Role to use</param>
		/// <param name="tsns"> Set of transfer syntxes to use</param>
		public ColorImageBoxService(
			DicomService.Role role,
			System.Collections.Generic.List<TransferSyntax> tsns) :
			base(BasicColorImageBoxSOPClass, role, tsns) {}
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
			// This returns the message ID; the response comes back through OnSetConfirmation.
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
				// Compare-and-retry loop: the new delegate is stored only if the field is
				// unchanged since the snapshot.
				do 
				{
					d = _evConfirm;
					EventHandler<DicomService.MessageEventArgs> ev =
						(EventHandler<DicomService.MessageEventArgs>)
						System.Delegate.Combine(d, value);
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

				// Remove retries the same way so changes from other threads are not lost.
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
				// The indication add uses the same lock-free loop as confirmation.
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

				// The indication remove uses the same retry loop.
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
			// msgID must match the request being answered.
			NSetResponse(status, iod, msgID, instanceUID, Asn);
		}
		#endregion

		#region Decode
		/// <summary>
		/// This function implements Decode for the CImage Box
		/// </summary>
		/// <param name="pdv">The PDV to decode</param>
		public override void Decode(Pdv pdv)
		{
			if (pdv == null)
			{
				throw new ArgumentNullException("pdv");
			}

			// Messages are built up across PDVs, and a new one is started only after the previous
			// one is cleared.
			if (curMessage == null)
			{
				curMessage = new Message (AcceptedTsn, pci);
				curMessage.PrivateDictionary = privateDictionary;
			}

			curMessage.OnRecieve(pdv);

			// A message is complete at the last data fragment, or at the last command fragment
			// when there is no data set.
			if (pdv.ControlHeader == Pdv.ControlHeaderId.DataSetLast ||
				(pdv.ControlHeader == Pdv.ControlHeaderId.CommandSetLast 
				&& curMessage.DataSetType == (ushort)Message.DataSetId.NotPresent))
			{
				switch (curMessage.Command)
				{
					case Message.CommandId.NSetRequest: //N-Set-Request
						// A null handler field here means NullReferenceException when the message
						// arrives.
						_evIndicate(this, new MessageEventArgs(curMessage));
						break;
					case Message.CommandId.NSetResponse: // N-Set-Response
						_evConfirm(this, new MessageEventArgs(curMessage));
						break;
					default:
						// This throws for any other command and leaves curMessage as it was.
						throw new ArgumentException("Invalid Action");
				}

				// Clearing starts a new message with the next PDV.
				curMessage = null; // We're done so clear it
			}
		}
		
		#endregion
	}
	#endregion
}
