/*
 * Gives typed access to an item of the Pertinent Documents sequence through the SQIOD base class.
 * The UID properties pass 0 as the last argument of the base helpers. The purpose-of-reference
 * property adds an empty SQ element to e when the tag is missing and then wraps it, so reading it
 * can change e.
 */
using System;
using Meltavex.Common.DicomData;
using Meltavex.Common.DicomData.Iod;
using Meltavex.Common.ComponentModel;

namespace Meltavex.Common.DicomData.Iod
{
	public sealed class PertinentDocumentsSequenceIOD : SQIOD
	{
		#region Iod creation
		public PertinentDocumentsSequenceIOD ( VrDictionary.Tags tag )
			:base(tag)
		{
		}

		public PertinentDocumentsSequenceIOD ( Element e)
			:base(e)
		{
		}
		#endregion

		#region Iod specific attributes
		// Referenced SOP Class UID
		public AbstractSyntax ReferencedSOPClassUID
		{
			// The getter returns an AbstractSyntax from GetASN, while the setter writes through
			// the general SetUid.
			get { return GetASN( VrDictionary.Tags.ReferencedSopClassUid, 0); }
			set { SetUid( VrDictionary.Tags.ReferencedSopClassUid, value, 0); }
		}

		// Referenced SOP Instance UID
		public Uid ReferencedSOPInstanceUID
		{
			get { return GetUid( VrDictionary.Tags.ReferencedSopInstanceUid, 0 ); }
			set { SetUid( VrDictionary.Tags.ReferencedSopInstanceUid, value, 0 ); }
		}

		// Purpose Of Reference Code Sequence
		public PurposeofReferenceCodeSequenceIOD PurposeofReferenceCodeSequence
		{
			get 
			{
				// Reading this property inserts an empty SQ element into e when it is absent, so
				// GetSequenceElement always finds one.
				if ( !e.Exists ( VrDictionary.Tags.PurposeOfReferenceCodeSequence ))
				{
					// force the public tags into the element list so the encapsulation
					// can be maintained
					e.Add ( new Element ( VrDictionary.Tags.PurposeOfReferenceCodeSequence, VR.SQ ));
				}

				return new PurposeofReferenceCodeSequenceIOD ( e.GetSequenceElement ( VrDictionary.Tags.PurposeOfReferenceCodeSequence )); 
			}
		}

		// Document Title
		public string DocumentTitle
		{
			get { return GetString ( VrDictionary.Tags.DocumentTitle ); }
			set 
			{
				// Null is refused; other text is stored with VR ST.
				if ( value == null ) throw new ArgumentNullException("value");
				SetString ( VrDictionary.Tags.DocumentTitle, VR.ST, value ); 
			}
		}

		#endregion
	}
}
