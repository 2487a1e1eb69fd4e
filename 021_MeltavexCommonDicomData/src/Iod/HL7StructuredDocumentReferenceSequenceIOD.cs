/*
 * Wraps one HL7 Structured Document Reference sequence element and gives typed access to its
 * referenced SOP class and instance UIDs, its HL7 instance identifier and its retrieve URI, all
 * through the SQIOD base helpers keyed by VrDictionary tags.
 */
using System;

namespace Meltavex.Common.DicomData.Iod
{
	public sealed class HL7StructuredDocumentReferenceSequenceIOD : SQIOD
	{
		public HL7StructuredDocumentReferenceSequenceIOD ()
            : base (VrDictionary.Tags.HL7StructuredDocumentReferenceSequence)
		{}

		/// <summary>
		/// The base constructor gets e before this body runs, so the null and tag checks below
		/// happen only after base(e) has run. A non-null element carrying any other tag makes
		/// construction throw ApplicationException.
		/// </summary>
		public HL7StructuredDocumentReferenceSequenceIOD (Element e)
            : base (e)
		{
            if (e == null)
            {
                throw new ArgumentNullException ("e");
            }
            if (e.Tag != VrDictionary.Tags.HL7StructuredDocumentReferenceSequence)
            {
                throw new ApplicationException ("Invalid Element for HL7_Structured_Document_Reference_Sequence");
            }
		}

		/// <summary>
		/// Both UID accessors pass 0 as the trailing argument to their get and set helpers, so a
		/// read and a write address the same position.
		/// </summary>
		public AbstractSyntax ReferencedSOPClassUID
		{
			get
			{
                return GetASN (VrDictionary.Tags.ReferencedSopClassUid, 0);
			}
			set
			{
                SetUid (VrDictionary.Tags.ReferencedSopClassUid, value, 0);
			}
		}
		public Uid ReferencedSOPInstanceUID
		{
			get
			{
                return GetUid (VrDictionary.Tags.ReferencedSopInstanceUid, 0);
			}
			set
			{
                SetUid (VrDictionary.Tags.ReferencedSopInstanceUid, value, 0);
			}
		}
		public string HL7InstanceIdentifier
		{
			get
			{
				return GetString (VrDictionary.Tags.HL7InstanceIdentifier);
			}
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException ("value");
				}
                SetString (VrDictionary.Tags.HL7InstanceIdentifier, VR.ST, value); 
			}
		}
		public string RetrieveURI
		{
			get
			{
				return GetString (VrDictionary.Tags.RetrieveURI);
			}
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException ("value");
				}
                SetString (VrDictionary.Tags.RetrieveURI, VR.UT, value); 
			}
		}
	}
}
