using System;

using Meltavex.Common.DicomData;
using Meltavex.Common.DicomData.Iod;

namespace Meltavex.Common.DicomData.Iod
{
	/// <summary>
	/// Encapsulates the functionality of an Document_Relationship_Macro defined by
	/// the DICOM standard
	/// </summary>
	public sealed class DocumentRelationshipMacroIOD : IODLegacy
	{
		public DocumentRelationshipMacroIOD() : base(){ }
		public DocumentRelationshipMacroIOD(ElementList elist) : base(elist){ }

		#region Sequence properties

		/// <summary>
		/// Gets or sets ObservationDateTime
		/// 
		/// Type: 1
		/// </summary>
		public System.DateTime ObservationDateTime
		{
			get
			{
				return GetDateTime(VrDictionary.Tags.ObservationDateTime);
			}
			set
			{
				SetDateTime(VrDictionary.Tags.ObservationDateTime, value);
			}
		}

		/// <summary>
		/// Gets ContentSequence
		/// 
		/// Type: 1
		/// </summary>
		public ContentSequenceIOD ContentSequence
		{
			get
			{
				// Reading adds an empty content sequence when absent, so a read alone changes the
				// list.
				if (!elist.Exists(VrDictionary.Tags.ContentSequence))
				{
					elist.Add(new Element(VrDictionary.Tags.ContentSequence, VR.SQ));
				}
				return new ContentSequenceIOD(elist.Get(VrDictionary.Tags.ContentSequence));
			}
		}

		#endregion Sequence properties
	}
}
