using System;
using System.Collections.Generic;
using Meltavex.Common.DicomData;
using Meltavex.Common.DicomData.Enums;

namespace Meltavex.Common.DicomCommunications.QueryRetrieve.Retired
{
	#region FindPatientStudyOnlyService

	#region Summary
	/// <summary> This  supports requests to query SCPs for information about
	/// SOP instance(s) known by the SCP.  The DICOM standard offers a variety
	/// of services (C-FIND, C-GET and C-MOVE). All of these are supported by 
	/// the library but each of the Query0Retrieve Models has its
	/// own implementation of the SOP. This is the implementation for the
	/// Patient Study Only Query/Retrieve Information Model</p>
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
	public class FindPatientStudyOnlyService : FindServiceBase
	{
		#region AbstractSyntax
		/// <summary>Service supports Find Operations with this SOP</summary>
		public static readonly AbstractSyntax FindPatientStudyOnlySOP =
			new AbstractSyntax(
			"1.2.840.10008.5.1.4.1.2.3.1",
			"Find Patient Study Only SOP");
		#endregion


		#region Constructors
		/// <summary> Created for specific role and transfer syntax</summary>
		/// <param name="role"> Role to use</param>
		/// <param name="tsn"> Transfer Syntax to use</param>
		public FindPatientStudyOnlyService(
			DicomService.Role role,
			TransferSyntax tsn)
			: base(FindPatientStudyOnlySOP, role, tsn)
		{ }
 
		/// <summary> Create a service for specific role and set of transfer syntaxes</summary>
		/// <param name="role"> Role to use</param>
		/// <param name="tsns"> Set of transfer syntaxesto use</param>
		public FindPatientStudyOnlyService(
			DicomService.Role role,
			List<TransferSyntax> tsns)
			: base(FindPatientStudyOnlySOP, role, tsns)
		{ }
		#endregion
 

		#region Methods
		#region FindRequest
        /// <summary>
        /// Initiates an FindRequest using the specified parameters.
        /// </summary>
        /// <param name="criteria">The data on which to match.</param>
        /// <param name="priority">The priority to assign the request</param>
        /// <param name="level"></param>
        /// <returns>A unique identifier for the request.</returns>
		public override ushort FindRequest(
			ElementList criteria,
			Priority priority,
			LevelType level)
		{
			// FindRequest builds a C-FIND request, posts it on the association and returns its
			// message ID without waiting for a reply.
			if (criteria == null)
			{
				throw new ArgumentNullException("criteria");
			}

			// This model has no series or image level, so those two levels are refused before
			// anything is built or sent.
			if (level == LevelType.IMAGE ||
				level == LevelType.SERIES)
			{
				throw new ApplicationException(
					"Invalid Level for Patient Study Only:" + level.ToString());
			}


			// A QUERY_RETRIEVE_LEVEL already in criteria is kept as it is, even if it differs from
			// level; otherwise level.ToString() is added.
			if (!criteria.Exists(VrDictionary.Tags.QueryRetrieveLevel))
			{
				// This changes the caller's criteria list, so the caller sees the added element.
				criteria.Add(new Element(
								 VrDictionary.Tags.QueryRetrieveLevel, VR.CS,
								 level.ToString()));
			}

			// Sort so the data set is in tag order before it goes into the message.
			criteria.Sort();

			ushort id = NextMessageID();
			// The message ID comes from NextMessageID; the same value is the return value, so
			// replies can be matched to this request.
			Message m = new Message(
				Message.CommandId.CFindRequest, id, pci, criteria,
				0x0102, Asn, AcceptedTsn);

			m.CommandSet.Add( new Element(
								  VrDictionary.Tags.Priority, VR.US,
								  (ushort)priority));

			// The group length is worked out from the command set as it stands here, after
			// PRIORITY is added, so any element added after this line would make it wrong.
			m.CommandSet.Add(new Element(
				VrDictionary.Tags.CommandSetGroupLength, VR.UL,
				StreamWriter.CalculateGroupLength(
					m.CommandSet, AcceptedTsn, false, false)));

			// Sort again so COMMAND_GROUP_LENGTH, which was added last, sits in tag order with the
			// rest.
			m.CommandSet.Sort();

			acse.Post(this, m);

			return id;
		}
        /// <summary>
        /// Initiates an FindRequest using the specified parameters.
        /// </summary>
        /// <param name="criteria">The data on which to match.</param>
        /// <param name="level"></param>
        /// <returns>A unique identifier for the request.</returns>
		public override ushort FindRequest(
			ElementList criteria,
			LevelType level)
		{
			// This overload uses Priority.Medium.
			return FindRequest(criteria, Priority.Medium, level);
		}
		#endregion

		#endregion

	}
	#endregion

	#region MovePatientStudyOnlyService
	#region Summary
	/// <summary> This  supports requests to move SOP instance(s) from one SCP to another.
	/// <p>This  only supports Composite Move but its intent was to
	/// support both Composite and Normalized Move. All operations are supported
	/// by other libraries. What is presented here is not a generic
	/// model but one specific to the Composite Move of a Patient Study Only
	/// IOD. This means it uses a hard-coded IOD and will only move elements of
	/// that type even if move on other SOPs are requests.</p>
	/// 
	/// <p>This service could support the Normalized Move by added the following:
	/// <list>
	///		<item>Public method Composite(addr) and Normalized(addr).</item>
	///		<item>Private boolean isComposite and method CheckComposite. Derived
	///		from StoreService.</item>
	///		<item>Control flow based on isComposite in Composite and Normalized
	///		methods and in receive functions.
	///		</item>
	/// </list>
	/// </p>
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
	public class MovePatientStudyOnlyService : MoveServiceBase
	{
		#region AbstractSyntax
		/// <summary>Service supports Move Operations with this SOP</summary>
		public static readonly AbstractSyntax MovePatientStudyOnlySOP =
			new AbstractSyntax(
			"1.2.840.10008.5.1.4.1.2.3.2",
			"Move Patient Study Only SOP");
		#endregion


		#region Constructors
		/// <summary> Created for specific role and transfer syntax</summary>
		/// <param name="role"> Role to use</param>
		/// <param name="tsn"> Transfer Syntax to use</param>
		public MovePatientStudyOnlyService(
			DicomService.Role role,
			TransferSyntax tsn)
			: base(MovePatientStudyOnlySOP, role, tsn)
		{ }
 
		/// <summary> Create a service for specific role and set of transfer syntaxes</summary>
		/// <param name="role"> Role to use</param>
		/// <param name="tsns"> Set of transfer syntaxesto use</param>
		public MovePatientStudyOnlyService(
			DicomService.Role role,
			List<TransferSyntax> tsns)
			: base(MovePatientStudyOnlySOP, role, tsns)
		{ }
		#endregion
 

		#region Methods

		#region MoveRequest        
        /// <summary>
        /// Initiates an MoveRequest using the specified parameters. 
        /// Only implemented for composite transfers.
        /// </summary>
        /// <param name="criteria">The data on which to match.</param>
        /// <param name="priority">The priority to assign the request</param>
        /// <param name="level"></param>
        /// <param name="destination"></param>
		/// <returns> A unique identifier for the request.</returns>
		public override ushort MoveRequest(
			ElementList criteria,
			Priority priority,
			LevelType level,
			string destination)
		{
			// MoveRequest builds a C-MOVE request that asks the peer to send the matches to the AE
			// named destination, and returns the message ID.
			if (criteria == null)
			{
				throw new ArgumentNullException("criteria");
			}

			// Series and image levels are refused, the same as for find.
			if (level == LevelType.IMAGE ||
				level == LevelType.SERIES)
			{
				throw new ApplicationException(
					"Invalid Level for Patient Study Only:" + level.ToString());
			}



			// An existing level in criteria wins over the level argument, and the caller's list is
			// changed in place.
			if (!criteria.Exists(VrDictionary.Tags.QueryRetrieveLevel))
			{
				criteria.Add(new Element(
								 VrDictionary.Tags.QueryRetrieveLevel, VR.CS,
								 level.ToString()));
			}

			criteria.Sort();

			ushort id = NextMessageID();
			Message m = new Message(
				Message.CommandId.CMoveRequest, id, pci, criteria,
				0x0102, Asn, AcceptedTsn);

			// The Message constructor may already put MOVE_DESTINATION or PRIORITY in the command
			// set, so each is updated if it is there; adding it again would make a duplicate.
			if (m.CommandSet.Exists(VrDictionary.Tags.MoveDestination))
			{
				m.CommandSet.Get(VrDictionary.Tags.MoveDestination).SetValue(0, destination);
			}
			else
			{
				m.CommandSet.Add(new Element(
					VrDictionary.Tags.MoveDestination, VR.AE, destination));					
			}

			// Priority uses the same update-or-add pattern so it is never added twice.
			if (m.CommandSet.Exists(VrDictionary.Tags.Priority))
			{
				m.CommandSet.Get(VrDictionary.Tags.Priority).SetValue(0,(ushort)priority);
			}
			else
			{
				m.CommandSet.Add( new Element(
					VrDictionary.Tags.Priority, VR.US, (ushort)priority));
			}

			// The group length has to be worked out last, once MOVE_DESTINATION and PRIORITY are
			// in place, because it covers the whole command set.
			m.CommandSet.Add(new Element(
				VrDictionary.Tags.CommandSetGroupLength, VR.UL,
				StreamWriter.CalculateGroupLength(
				m.CommandSet, AcceptedTsn, false, false)));

			// Sort so the group length element falls into tag order.
			m.CommandSet.Sort();

			acse.Post(this, m);

			return id;
		}
        /// <summary>
        /// Initiates an MoveRequest using the specified parameters. 
        /// Only implemented for composite transfers.
        /// </summary>
        /// <param name="criteria">The data on which to match.</param>
        /// <param name="level"></param>
        /// <param name="destination"></param>
        /// <returns> A unique identifier for the request.</returns>
		public override ushort MoveRequest(
			ElementList criteria,
			LevelType level,
			string destination)
		{
			// This overload uses Priority.Medium.
			return MoveRequest(criteria, Priority.Medium, level, destination);
		}
		#endregion

		#endregion
	}
	#endregion


    #region GetPatientStudyOnlyService
    #region Summary
    /// <summary> This  supports requests to query SCPs for information about
    /// SOP instance(s) known by the SCP.  The DICOM standard offers a variety
    /// of services (C-FIND, C-GET and C-MOVE). All of these are supported by 
    /// the library but each of the Query0Retrieve Models has its
    /// own implementation of the SOP. 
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
    public class GetPatientStudyOnlyService : GetServiceBase
    {
        #region AbstractSyntax
        /// <summary>Service supports Get Operations with this SOP</summary>
        public static readonly AbstractSyntax GetPatientStudyOnlySOP =
            new AbstractSyntax(
            "1.2.840.10008.5.1.4.1.2.3.3",
            "Get Patient Study Only SOP");
        #endregion


        #region Constructors
        /// <summary> Created for specific role and transfer syntax</summary>
        /// <param name="role"> Role to use</param>
        /// <param name="tsn"> Transfer Syntax to use</param>
        public GetPatientStudyOnlyService(
            DicomService.Role role,
            TransferSyntax tsn)
            : base(GetPatientStudyOnlySOP, role, tsn)
        { }

        /// <summary> Create a service for specific role and set of transfer syntaxes</summary>
        /// <param name="role"> Role to use</param>
        /// <param name="tsns"> Set of transfer syntaxesto use</param>
        public GetPatientStudyOnlyService(
            DicomService.Role role,
            List<TransferSyntax> tsns)
            : base(GetPatientStudyOnlySOP, role, tsns)
        { }
        #endregion


        #region Methods
        #region GetRequest
        /// <summary>
        /// Initiates an CGetRequest using the specified parameters.
        /// </summary>
        /// <param name="criteria">The data on which to match.</param>
        /// <param name="priority">The priority to assign the request</param>
        /// <param name="level"></param>
        /// <returns>A unique identifier for the request.</returns>
        public override ushort GetRequest(
            ElementList criteria,
            Priority priority,
            LevelType level)
        {
            // GetRequest builds a C-GET request and returns its message ID; the level checks and
            // the change to criteria are the same as for find.
            if (criteria == null)
            {
                throw new ArgumentNullException("criteria");
            }

            // Series and image levels do not exist in this model.
            if (level == LevelType.IMAGE ||
                level == LevelType.SERIES)
            {
                throw new ApplicationException(
                    "Invalid Level for Patient Study Only:" + level.ToString());
            }


            // A level already in criteria is left as it is.
            if (!criteria.Exists(VrDictionary.Tags.QueryRetrieveLevel))
            {
                criteria.Add(new Element(
                                 VrDictionary.Tags.QueryRetrieveLevel, VR.CS,
                                 level.ToString()));
            }

            criteria.Sort();

            ushort id = NextMessageID();
            Message m = new Message(
                Message.CommandId.CGetRequest, id, pci, criteria,
                0x0102, Asn, AcceptedTsn);

            // PRIORITY goes in before the group length is worked out so that it is counted.
            m.CommandSet.Add(new Element(
                                  VrDictionary.Tags.Priority, VR.US,
                                  (ushort)priority));

            // The group length comes from the finished command set; keep this step last before the
            // sort.
            m.CommandSet.Add(new Element(
                VrDictionary.Tags.CommandSetGroupLength, VR.UL,
                StreamWriter.CalculateGroupLength(
                    m.CommandSet, AcceptedTsn, false, false)));

            m.CommandSet.Sort();

            acse.Post(this, m);

            return id;
        }
        /// <summary>
        /// Initiates an CGetRequest using the specified parameters.
        /// </summary>
        /// <param name="criteria">The data on which to match.</param>
        /// <param name="level"></param>
        /// <returns>A unique identifier for the request.</returns>
        public override ushort GetRequest(
            ElementList criteria,
            LevelType level)
        {
            // This overload uses Priority.Medium.
            return GetRequest(criteria, Priority.Medium, level);
        }
        #endregion

        #endregion

    }
    #endregion

}
