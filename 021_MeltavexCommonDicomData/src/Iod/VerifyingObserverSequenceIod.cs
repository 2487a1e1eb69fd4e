/*
 * Wraps one Verifying Observer Sequence element and exposes the observer's name, identification
 * codes, organization and verification date-time. These are read and written through the inherited
 * SQIOD helpers.
 */
using System;

namespace Meltavex.Common.DicomData.Iod
{
	public sealed class VerifyingObserverSequenceIod : SQIOD {
		public VerifyingObserverSequenceIod() : base( VrDictionary.Tags.VerifyingObserverSequence ) {}
		/// <summary>
		/// The checks run after base(e). A null element, or one whose tag is not the Verifying
		/// Observer Sequence, throws.
		/// </summary>
		public VerifyingObserverSequenceIod( Element e ) : base( e ) {
			if (e == null) { throw new ArgumentNullException( "e" ); }
			if (e.Tag != VrDictionary.Tags.VerifyingObserverSequence) { throw new System.ApplicationException( "Invalid element for Verifying Observer Sequence" ); }
		}

		public PersonName VerifyingObserverName{
			get{ return GetPersonName( VrDictionary.Tags.VerifyingObserverName ); }
			set{ 
				if (value == null) { throw new ArgumentNullException( "value" ); }
				// Only the person name's FullName string is stored, with VR PN.
				SetString( VrDictionary.Tags.VerifyingObserverName, VR.PN, value.FullName ); }
		}

		public CodeSequenceMacroIOD VerifyingObserverIdentificationCodeSequence{get{
			// A missing identification code sequence is added as an empty SQ inside the wrapped
			// element, then fetched with GetSequenceElement and wrapped.
			if( !e.Exists( VrDictionary.Tags.VerifyingObserverIdentificationCodeSequence ) ) {
				e.Add( new Element( VrDictionary.Tags.VerifyingObserverIdentificationCodeSequence, VR.SQ ) );
			}
			return new CodeSequenceMacroIOD( e.GetSequenceElement( VrDictionary.Tags.VerifyingObserverIdentificationCodeSequence ) );
		}}

		public string VerifyingOrganization{
			get{ return GetString( VrDictionary.Tags.VerifyingOrganization ); }
			set{ 
				if (value == null) { throw new ArgumentNullException( "value" ); }
				SetString( VrDictionary.Tags.VerifyingOrganization, VR.LO, value ); }
		}

		public System.DateTime VerificationDateTime{
			get{ return GetDateTime( VrDictionary.Tags.VerificationDateTime ); }
			set{ SetDateTime( VrDictionary.Tags.VerificationDateTime, value ); }
		}


	}
}
