/*
 * Wraps an element list with the attributes linking a performed procedure step to its patient,
 * study and requesting order: patient identity, scheduled step attributes, study and referenced
 * SOP UIDs, accession and order numbers, and requested procedure and scheduled protocol data.
 * String setters reject null and pass the VR, while UID setters go straight to SetUid with no null
 * check here. Sequence getters add an empty SQ element under a missing tag and wrap it, except
 * ReferencedStudySequence, which delegates to GetReferencedInstanceIOD, so reading them can grow
 * the list.
 */
using System;

namespace Meltavex.Common.DicomData.Iod
{
	public sealed class PerformedProcedureStepRelationshipModuleIOD : IODLegacy
	{
		public PerformedProcedureStepRelationshipModuleIOD()
		{

		}

		public PerformedProcedureStepRelationshipModuleIOD(ElementList elist)
			: base(elist)
		{

		}

		/// <summary>
		/// Read as a PersonName through GetPersonName and written as its FullName string with VR
		/// PN; null is rejected before FullName is touched.
		/// </summary>
		public PersonName PatientName
		{
			get
			{
				return GetPersonName(VrDictionary.Tags.PatientsName);
			}
			set
			{
				if (value == null)
					throw new ArgumentNullException("value");

				SetString(VrDictionary.Tags.PatientsName, VR.PN, value.FullName);
			}
		}

		public string PatientID
		{
			get
			{
				return GetString(VrDictionary.Tags.PatientId);
			}

			set
			{
				if (value == null)
					throw new ArgumentNullException("value");

				SetString(VrDictionary.Tags.PatientId, VR.LO, value);
			}
		}

		public string IssuerOfPatientID
		{
			get
			{
				return GetString(VrDictionary.Tags.IssuerOfPatientId);
			}

			set
			{
				if (value == null)
					throw new ArgumentNullException("value");

				SetString(VrDictionary.Tags.IssuerOfPatientId, VR.LO, value);
			}
		}

		/// <summary>
		/// DateTime is a value type, so there is no null check; the value goes to SetDate.
		/// </summary>
		public DateTime PatientBirthDate
		{
			get
			{
				return GetDate(VrDictionary.Tags.PatientsBirthDate);
			}
			set
			{
				SetDate(VrDictionary.Tags.PatientsBirthDate, value);
			}
		}

		/// <summary>
		/// The getter trims and upper-cases the stored text, so " m " reads back as "M"; the setter
		/// stores the string as given, so a lower-case value written here is read back upper-cased.
		/// </summary>
		public string PatientSex
		{
			get
			{
				return GetString(VrDictionary.Tags.PatientsSex).Trim().ToUpper();
			}

			set
			{
				if (value == null)
					throw new ArgumentNullException("value");

				SetString(VrDictionary.Tags.PatientsSex, VR.CS, value.ToString());
			}
		}

		/// <summary>
		/// Creates an empty SQ element under ScheduledStepAttributesSequence if missing, then wraps
		/// it in a ScheduledProcedureStepSequenceIOD.
		/// </summary>
		public ScheduledProcedureStepSequenceIOD ScheduledStepAttributesSequence
		{
			get
			{
				if (!elist.Exists(VrDictionary.Tags.ScheduledStepAttributesSequence))
				{
					elist.Add(new Element(VrDictionary.Tags.ScheduledStepAttributesSequence, VR.SQ));
				}
				return new ScheduledProcedureStepSequenceIOD(elist.Get(VrDictionary.Tags.ScheduledStepAttributesSequence));
			}
		}

		/// <summary>
		/// No null check in the setter; how a null Uid is handled is left to SetUid.
		/// </summary>
		public Uid StudyInstanceUID
		{
			get
			{
				return GetUid(VrDictionary.Tags.StudyInstanceUid);
			}

			set
			{
				SetUid(VrDictionary.Tags.StudyInstanceUid, value);
			}
		}

		/// <summary>
		/// Delegates to the base helper GetReferencedInstanceIOD instead of the inline Exists and
		/// Add pattern used by the other sequence getters here.
		/// </summary>
		public ReferencedInstanceIOD ReferencedStudySequence
		{
			get
			{
				return GetReferencedInstanceIOD(VrDictionary.Tags.ReferencedStudySequence);
			}
		}

		/// <summary>
		/// Read as an AbstractSyntax through GetASN but written through SetUid, so the getter and
		/// the setter use different base helpers for the same tag.
		/// </summary>
		public AbstractSyntax ReferencedSOPClassUID
		{
			get
			{
				return GetASN(VrDictionary.Tags.ReferencedSopClassUid);
			}
			set
			{
				SetUid(VrDictionary.Tags.ReferencedSopClassUid, value);
			}
		}

		public Uid ReferencedSOPInstanceUID
		{
			get
			{
				return GetUid(VrDictionary.Tags.ReferencedSopInstanceUid);
			}

			set
			{
				SetUid(VrDictionary.Tags.ReferencedSopInstanceUid, value);
			}
		}

		/// <summary>
		/// The setters from here to ScheduledProcedureStepDescription follow one rule: null throws
		/// ArgumentNullException, and any other string is stored as given with VR SH or LO.
		/// </summary>
		public string AccessionNumber
		{
			get
			{
				return GetString(VrDictionary.Tags.AccessionNumber);
			}
			set
			{
				if (value == null)
					throw new ArgumentNullException("value");

				SetString(VrDictionary.Tags.AccessionNumber, VR.SH, value);
			}
		}

		public string PlacerOrderNumberImagingServiceRequest
		{
			get
			{
				return GetString(VrDictionary.Tags.PlacerOrderNumberImagingServiceRequest);
			}
			set
			{
				if (value == null)
					throw new ArgumentNullException("value");

				SetString(VrDictionary.Tags.PlacerOrderNumberImagingServiceRequest, VR.LO, value);
			}
		}

		public string FillerOrderNumberImagingServiceRequest
		{
			get
			{
				return GetString(VrDictionary.Tags.FillerOrderNumberImagingServiceRequest);
			}
			set
			{
				if (value == null)
					throw new ArgumentNullException("value");

				SetString(VrDictionary.Tags.FillerOrderNumberImagingServiceRequest, VR.LO, value);
			}
		}

		public string RequestedProcedureID
		{
			get
			{
				return GetString(VrDictionary.Tags.RequestedProcedureId);
			}
			set
			{
				if (value == null)
					throw new ArgumentNullException("value");

				SetString(VrDictionary.Tags.RequestedProcedureId, VR.SH, value);
			}
		}

		/// <summary>
		/// Each read returns a new CodeSequenceMacroIOD over the one stored element; the Exists
		/// check keeps repeated reads from adding a second element.
		/// </summary>
		public CodeSequenceMacroIOD RequestedProcedureCodeSequence
		{
			get
			{
				if (!elist.Exists(VrDictionary.Tags.RequestedProcedureCodeSequence))
				{
					elist.Add(new Element(VrDictionary.Tags.RequestedProcedureCodeSequence, VR.SQ));

				}
				return new CodeSequenceMacroIOD(elist.Get(VrDictionary.Tags.RequestedProcedureCodeSequence));
			}
		}

		public string RequestedProcedureDescription
		{
			get
			{
				return GetString(VrDictionary.Tags.RequestedProcedureDescription);
			}
			set
			{
				if (value == null)
					throw new ArgumentNullException("value");

				SetString(VrDictionary.Tags.RequestedProcedureDescription, VR.LO, value);
			}
		}


		public string ScheduledProcedureStepID
		{
			get
			{
				return GetString(VrDictionary.Tags.ScheduledProcedureStepId);
			}
			set
			{
				if (value == null)
					throw new ArgumentNullException("value");

				SetString(VrDictionary.Tags.ScheduledProcedureStepId, VR.SH, value);
			}
		}

		public string ScheduledProcedureStepDescription
		{
			get
			{
				return GetString(VrDictionary.Tags.ScheduledProcedureStepDescription);
			}
			set
			{
				if (value == null)
					throw new ArgumentNullException("value");

				SetString(VrDictionary.Tags.ScheduledProcedureStepDescription, VR.LO, value);
			}
		}


		public CodeSequenceMacroIOD ScheduledProtocolCodeSequence
		{
			get
			{
				if (!elist.Exists(VrDictionary.Tags.ScheduledProtocolCodeSequence))
				{
					elist.Add(new Element(VrDictionary.Tags.ScheduledProtocolCodeSequence, VR.SQ));
				}
				return new CodeSequenceMacroIOD(elist.Get(VrDictionary.Tags.ScheduledProtocolCodeSequence));
			}
		}


		/// <summary>
		/// Protocol context and content item modifiers share the ContentItemMacroIOD wrapper, each
		/// over its own tag.
		/// </summary>
		public ContentItemMacroIOD ProtocolContextSequence
		{
			get
			{
				if (!elist.Exists(VrDictionary.Tags.ProtocolContextSequence))
				{
					elist.Add(new Element(VrDictionary.Tags.ProtocolContextSequence, VR.SQ));
				}
				return new ContentItemMacroIOD(elist.Get(VrDictionary.Tags.ProtocolContextSequence));
			}
		}

		public ContentItemMacroIOD ContentItemModifierSequence
		{
			get
			{
				if (!elist.Exists(VrDictionary.Tags.ContentItemModifierSequence))
				{
					elist.Add(new Element(VrDictionary.Tags.ContentItemModifierSequence, VR.SQ));
				}
				return new ContentItemMacroIOD(elist.Get(VrDictionary.Tags.ContentItemModifierSequence));
			}
		}
	}
}
