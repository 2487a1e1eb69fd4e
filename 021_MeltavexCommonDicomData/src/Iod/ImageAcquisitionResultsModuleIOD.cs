/*
 * Maps the image acquisition results module onto the element list held by the IODLegacy base.
 * String, UID and person-name attributes are read and written through base helpers, while each
 * sequence or multi-valued attribute comes back as a new wrapper object on every access. Those
 * wrapper getters, and the ReferencedImageSequence method, add an empty element under the tag when
 * it is missing, so reading them changes the list. Each string and person-name setter rejects null
 * with ArgumentNullException before writing; the UID setters have no such check.
 */
namespace Meltavex.Common.DicomData.Iod
{
	using System;


	/// <summary>
	/// Summary description for ImageAcquisitionResultsModuleIOD.
	/// </summary>
	public sealed class ImageAcquisitionResultsModuleIOD:IODLegacy
	{
		public ImageAcquisitionResultsModuleIOD()
		{
		}

		/// <summary>
		/// Hands the caller's list to the base; the properties below work on the base's elist.
		/// </summary>
		public ImageAcquisitionResultsModuleIOD(ElementList elist):base(elist)
		{
		}

		/// <summary>
		/// type 1
		/// </summary>
		public string Modality
		{
			get
			{
				return GetString(VrDictionary.Tags.Modality); 
			}

			set
			{
                if (value == null) { throw new ArgumentNullException("value"); }
				SetString(VrDictionary.Tags.Modality, VR.CS, value);
			}
		}

		/// <summary>
		/// type 2
		/// </summary>
		public string StudyID
		{
			get
			{
				return GetString(VrDictionary.Tags.StudyId ); 
			}

			set
			{
				if (value==null){throw new ArgumentNullException("value");}

				// Study ID is stored with VR SH, the short string representation.
				SetString(VrDictionary.Tags.StudyId,VR.SH,value);
			}
		}

		/// <summary>
		/// type 2
		/// </summary>
		public CodeSequenceMacroIOD PerformedProtocolCodeSequence
		{
			get
			{
				// Adds an empty SQ element on first access so the CodeSequenceMacroIOD always has
				// an element to wrap; a new wrapper is built on every read.
				if (!elist.Exists(VrDictionary.Tags.PerformedProtocolCodeSequence))
				{
					elist.Add(new Element(VrDictionary.Tags.PerformedProtocolCodeSequence,VR.SQ));
				}
				return new CodeSequenceMacroIOD(elist.Get(VrDictionary.Tags.PerformedProtocolCodeSequence));
			}
		}

		/// <summary>
		/// type 2
		/// </summary>
		public ContentItemMacroIOD ProtocolContextSequence
		{
			get
			{
				// Same lazy SQ creation as above, wrapped as a ContentItemMacroIOD; the two
				// sequences below follow the same pattern.
				if (!elist.Exists(VrDictionary.Tags.ProtocolContextSequence))
				{
					elist.Add(new Element(VrDictionary.Tags.ProtocolContextSequence,VR.SQ));
				}
				return new ContentItemMacroIOD(elist.Get(VrDictionary.Tags.ProtocolContextSequence));
			}
		}

		/// <summary>
		/// type 3
		/// </summary>
		public ContentItemMacroIOD ContentItemModifierSequence
		{
			get
			{
				if (!elist.Exists(VrDictionary.Tags.ContentItemModifierSequence))
				{
					elist.Add(new Element(VrDictionary.Tags.ContentItemModifierSequence,VR.SQ));
				}
				return new ContentItemMacroIOD(elist.Get(VrDictionary.Tags.ContentItemModifierSequence));
			}
		}

		/// <summary>
		/// type 3
		/// </summary>
		public ContentItemMacroIOD PerformedSeriesSequence
		{
			get
			{
				if (!elist.Exists(VrDictionary.Tags.PerformedSeriesSequence))
				{
					elist.Add(new Element(VrDictionary.Tags.PerformedSeriesSequence,VR.SQ));
				}
				return new ContentItemMacroIOD(elist.Get(VrDictionary.Tags.PerformedSeriesSequence));
			}
		}

		/// <summary>
		/// type 3
		/// </summary>
		public PersonName PerformingPhysiciansName
		{
			get
			{
				return GetPersonName(VrDictionary.Tags.PerformingPhysiciansName); 
			}

			set
			{
                if (value==null){throw new ArgumentNullException("value");}
                if (value==null){throw new ArgumentNullException("value");}

				// Only the FullName string is stored, with VR PN; the getter reads it back through
				// GetPersonName.
				SetString(VrDictionary.Tags.PerformingPhysiciansName,VR.PN,value.FullName);
			}
		}

		/// <summary>
		/// type 3
		/// </summary>
		public PersonIdentificationMacroIOD PerformingPhysicianIdentificationSequence
		{
			get
			{
				if (!elist.Exists(VrDictionary.Tags.PerformingPhysicianIdentificationSequence))
				{
					elist.Add(new Element(VrDictionary.Tags.PerformingPhysicianIdentificationSequence,VR.SQ));
				}
				return new PersonIdentificationMacroIOD(elist.Get(VrDictionary.Tags.PerformingPhysicianIdentificationSequence));
			}
		}

		/// <summary>
		/// type 3
		/// </summary>
		public PersonNameList OperatorsName
		{
			get
			{
				// Operators' names may hold several values, so the PN element is wrapped in a
				// PersonNameList rather than a single PersonName.
				if (!elist.Exists(VrDictionary.Tags.OperatorsName))
				{
					elist.Add(new Element(VrDictionary.Tags.OperatorsName,VR.PN));
				}
				return new PersonNameList(elist.Get(VrDictionary.Tags.OperatorsName));
			}
		}

		/// <summary>
		/// type 3
		/// </summary>
		public PersonIdentificationMacroIOD OperatorIdentificationSequence
		{
			get
			{
				if (!elist.Exists(VrDictionary.Tags.OperatorIdentificationSequence))
				{
					elist.Add(new Element(VrDictionary.Tags.OperatorIdentificationSequence,VR.SQ));
				}
				return new PersonIdentificationMacroIOD(elist.Get(VrDictionary.Tags.OperatorIdentificationSequence));
			}
		}

		/// <summary>
		/// type 3
		/// </summary>
		public string ProtocolName
		{
			get
			{
				return GetString(VrDictionary.Tags.ProtocolName ); 
			}

			set
			{
                if (value==null){throw new ArgumentNullException("value");}
				SetString(VrDictionary.Tags.ProtocolName,VR.LO,value);
			}
		}

		/// <summary>
		/// type 2
		/// </summary>
		public Uid SeriesInstanceUID
		{
			get
			{
				return GetUid(VrDictionary.Tags.SeriesInstanceUid ); 
			}

			set
			{
				// The value is passed to SetUid as given, with no null check in this setter.
				SetUid(VrDictionary.Tags.SeriesInstanceUid,value);
			}
		}

		/// <summary>
		/// type 3
		/// </summary>
		public string SeriesDescription
		{
			get
			{
				return GetString(VrDictionary.Tags.SeriesDescription); 
			}

			set
			{
				if (value==null){throw new ArgumentNullException("value");}
				SetString(VrDictionary.Tags.SeriesDescription,VR.LO,value);
			}
		}

		/// <summary>
		/// type 1
		/// </summary>
		public StringList RetrieveAETitle
		{
			get
			{
				// Returns a StringList over a possibly multi-valued AE element, creating that
				// element empty when it is absent.
				if (!elist.Exists(VrDictionary.Tags.RetrieveAETitle))
				{
					elist.Add(new Element(VrDictionary.Tags.RetrieveAETitle,VR.AE));
				}
				return new StringList(elist.Get(VrDictionary.Tags.RetrieveAETitle));
			}
		}

		/// <summary>
		/// type 3
		/// </summary>
		public ReferencedImageSequenceIOD ReferencedImageSequence()
		{
			// A method rather than a property, yet it follows the same pattern: an empty SQ
			// element is added when it is missing, then wrapped.
			if (!elist.Exists(VrDictionary.Tags.ReferencedImageSequence))
			{
				elist.Add(new Element(VrDictionary.Tags.ReferencedImageSequence,VR.SQ));
			}
			return new ReferencedImageSequenceIOD(elist.Get(VrDictionary.Tags.ReferencedImageSequence));
		}

		/// <summary>
		/// type 1
		/// </summary>
		public AbstractSyntax ReferencedSOPClassUID
		{
			get
			{
				// Read back as an AbstractSyntax through GetASN but written through SetUid, so
				// reading and writing go through different base helpers.
				return GetASN(VrDictionary.Tags.ReferencedSopClassUid ); 
			}

			set
			{
				SetUid(VrDictionary.Tags.ReferencedSopClassUid,value);
			}
		}

		/// <summary>
		/// type 1
		/// </summary>
		public Uid ReferencedSOPInstanceUID
		{
			get
			{
				return GetUid(VrDictionary.Tags.ReferencedSopInstanceUid ); 
			}

			set
			{
				SetUid(VrDictionary.Tags.ReferencedSopInstanceUid,value);
			}
		}

		/// <summary>
		/// type 3
		/// </summary>
		public ReferencedInstanceIOD ReferencedNonImageCompositeSOPInstanceSequence
		{
			get
			{
				// Non-image instance references use the same lazy SQ creation, wrapped as a
				// ReferencedInstanceIOD.
				if (!elist.Exists(VrDictionary.Tags.ReferencedNonImageCompositeSopInstanceSequence))
				{
					elist.Add(new Element(VrDictionary.Tags.ReferencedNonImageCompositeSopInstanceSequence,VR.SQ));
				}
				return new ReferencedInstanceIOD(elist.Get(VrDictionary.Tags.ReferencedNonImageCompositeSopInstanceSequence));
			}
		}
	}
}
