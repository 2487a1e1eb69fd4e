/*
 * Typed accessors for the general series module of a DICOM data set, read and written over an
 * element list. Each attribute pairs a Has property with a getter (and often a setter) that
 * delegates to an IODLegacy helper keyed by a VrDictionary tag. String setters reject null before
 * writing, and each one fixes the VR for its attribute. Sequence-valued properties are get-only.
 * When their tag is missing they add an empty element before wrapping it in a typed view, so
 * simply reading them changes the list. The combined date-time properties read through
 * GetCombinedDateTime and write both the date tag and the time tag.
 */
using Meltavex.Common.DicomData;
using System;

namespace Meltavex.Common.DicomData.Iod
{
	public class GeneralSeriesModuleIOD : IODLegacy
	{
		/// <summary>
		/// The parameterless constructor leaves list setup to the IODLegacy base. The other
		/// constructor wraps an existing ElementList, which the accessors below then read and
		/// write.
		/// </summary>
		public GeneralSeriesModuleIOD(){ }
		public GeneralSeriesModuleIOD (ElementList elist) : base (elist) {}
		/// <summary>
		/// Every Has property only calls Exists on BaseElementList and adds nothing. This makes it
		/// the way to test for presence without the add-if-absent side effect of the sequence
		/// getters below.
		/// </summary>
		public bool HasModality {get { return this.BaseElementList.Exists(VrDictionary.Tags.Modality); }}
		public string Modality
		{
			get
			{
				return GetString(VrDictionary.Tags.Modality);
			}
			set
			{
				// The null check runs before SetString, so a rejected value leaves the existing
				// Modality element untouched. Accepted values are written with VR CS.
				if (value == null)
					throw new ArgumentNullException("value");
				SetString(VrDictionary.Tags.Modality, VR.CS, value);
			}
		}
		public bool HasSeriesInstanceUID {get { return this.BaseElementList.Exists(VrDictionary.Tags.SeriesInstanceUid); }}
		public Uid SeriesInstanceUID
		{
			get
			{
				// Read and written through the base Uid helpers rather than as a plain string. The
				// study UID accessor in GeneralStudyModuleIOD differs: it builds a Uid from
				// GetString.
				return GetUid(VrDictionary.Tags.SeriesInstanceUid);
			}
			set
			{
				this.SetUid(VrDictionary.Tags.SeriesInstanceUid,value);
			}
		}
		public bool HasSeriesNumber {get { return this.BaseElementList.Exists(VrDictionary.Tags.SeriesNumber); }}
		public int SeriesNumber
		{
			get
			{
				return GetInteger(VrDictionary.Tags.SeriesNumber);
			}
			set
			{
				// No VR is passed here, unlike the string setters, so the VR is left to
				// SetInteger.
				SetInteger(VrDictionary.Tags.SeriesNumber,value);
			}
		}
		public bool HasLaterality {get { return this.BaseElementList.Exists(VrDictionary.Tags.Laterality); }}
		public string Laterality
		{
			get
			{
				return GetString(VrDictionary.Tags.Laterality);
			}
			set
			{
				if (value == null)
					throw new ArgumentNullException("value");
				SetString(VrDictionary.Tags.Laterality,VR.CS,value);
			}
		}
		public bool HasSeriesDate {get { return this.BaseElementList.Exists(VrDictionary.Tags.SeriesDate); }}
		public DateTime SeriesDate
		{
			get
			{
				return GetDate(VrDictionary.Tags.SeriesDate);
			}
			set
			{
				this.SetDate(VrDictionary.Tags.SeriesDate,value);
			}
		}
		public bool HasSeriesTime {get { return this.BaseElementList.Exists(VrDictionary.Tags.SeriesTime); }}
		public DateTime SeriesTime
		{
			get
			{
				return this.GetTime(VrDictionary.Tags.SeriesTime);
			}
			set
			{
				SetTime(VrDictionary.Tags.SeriesTime,value);
			}
		}
		public DateTime SeriesDateTime
		{
			// Reads the separate date and time tags together through GetCombinedDateTime. The
			// setter hands the same DateTime to SetDate and then SetTime, so one assignment
			// rewrites both tags, date first.
			get { return this.GetCombinedDateTime(VrDictionary.Tags.SeriesDate, VrDictionary.Tags.SeriesTime); }
			set
			{
				SetDate(VrDictionary.Tags.SeriesDate,value);
				SetTime(VrDictionary.Tags.SeriesTime,value);
			}
		}
		public bool HasPerformingPhysiciansName {get { return this.BaseElementList.Exists(VrDictionary.Tags.PerformingPhysiciansName); }}
		public PersonNameList PerformingPhysiciansName
		{
			get
			{
				// There is no setter; this tag is reached here only through the list returned by
				// GetPersonNameList.
				return GetPersonNameList(VrDictionary.Tags.PerformingPhysiciansName);
			}
		}
		public bool HasPerformingPhysicianIdentificationSequence { get { return this.BaseElementList.Exists(VrDictionary.Tags.PerformingPhysicianIdentificationSequence); } }
		public PersonIdentificationMacroIOD PerformingPhysicianIdentificationSequence
		{
			get
			{
				// When the tag is absent, an empty SQ element is added first, so the Get call that
				// follows finds it. As a result, merely reading this property adds the element to
				// elist.
				if (!this.elist.Exists(VrDictionary.Tags.PerformingPhysicianIdentificationSequence))
					this.elist.Add(new Element(VrDictionary.Tags.PerformingPhysicianIdentificationSequence,VR.SQ));
				return new PersonIdentificationMacroIOD(this.elist.Get(VrDictionary.Tags.PerformingPhysicianIdentificationSequence));
			}
		}
		public bool HasProtocolName {get { return this.BaseElementList.Exists(VrDictionary.Tags.ProtocolName); }}
		public string ProtocolName
		{
			get
			{
				return GetString(VrDictionary.Tags.ProtocolName);
			}	
			set
			{
				if (value == null)
					throw new ArgumentNullException("value");
				SetString(VrDictionary.Tags.ProtocolName,VR.LO,value);
			}
		}
		public bool HasSeriesDescription {get { return this.BaseElementList.Exists(VrDictionary.Tags.SeriesDescription); }}
		public string SeriesDescription
		{
			get
			{
				return GetString(VrDictionary.Tags.SeriesDescription);
			}
			set
			{
				if (value == null)
					throw new ArgumentNullException("value");
				// Series description, like protocol name, is stored with VR LO.
				SetString(VrDictionary.Tags.SeriesDescription,VR.LO,value);
			}
		}
		public bool HasOperatorsName {get { return this.BaseElementList.Exists(VrDictionary.Tags.OperatorsName); }}
		public PersonNameList OperatorsName
		{
			get
			{
				return GetPersonNameList(VrDictionary.Tags.OperatorsName);
			}
		}
		public bool HasOperatorIdentificationSequence { get { return this.BaseElementList.Exists(VrDictionary.Tags.OperatorIdentificationSequence); } }
		public PersonIdentificationMacroIOD OperatorIdentificationSequence
		{
			get
			{
				// Same add-if-absent pattern as the performing physician sequence: the first read
				// creates an empty SQ element.
				if (!this.elist.Exists(VrDictionary.Tags.OperatorIdentificationSequence))
					this.elist.Add(new Element(VrDictionary.Tags.OperatorIdentificationSequence,VR.SQ));
				return new PersonIdentificationMacroIOD(this.elist.Get(VrDictionary.Tags.OperatorIdentificationSequence));
			}
		}
		public bool HasReferencedPerformedProcedureStepSequence {get { return this.BaseElementList.Exists(VrDictionary.Tags.ReferencedPerformedProcedureStepSequence); }}
		public ReferencedInstanceIOD ReferencedPerformedProcedureStepSequence
		{
			get
			{
				// Unlike the other sequences here, this delegates to GetReferencedInstanceIOD and
				// has no add-if-absent step of its own.
				return GetReferencedInstanceIOD(VrDictionary.Tags.ReferencedPerformedProcedureStepSequence);
			}
		}
		public bool HasRelatedSeriesSequence {get { return this.BaseElementList.Exists(VrDictionary.Tags.RelatedSeriesSequence); }}
		public RelatedSeriesSequenceIOD RelatedSeriesSequence
		{
			get
			{
				if (!this.elist.Exists(VrDictionary.Tags.RelatedSeriesSequence))
					this.elist.Add(new Element(VrDictionary.Tags.RelatedSeriesSequence,VR.SQ));
				return new RelatedSeriesSequenceIOD(this.elist.Get(VrDictionary.Tags.RelatedSeriesSequence));
			}
		}
		public bool HasBodyPartExamined {get { return this.BaseElementList.Exists(VrDictionary.Tags.BodyPartExamined); }}
		public string BodyPartExamined
		{
			get
			{
				return GetString(VrDictionary.Tags.BodyPartExamined);
			}
			set
			{
				if (value == null)
					throw new ArgumentNullException("value");
				SetString(VrDictionary.Tags.BodyPartExamined,VR.CS,value);
			}
		}
		public bool HasPatientPosition {get { return this.BaseElementList.Exists(VrDictionary.Tags.PatientPosition); }}
		public PatientPositionIOD PatientPosition
		{
			get 
			{ 
				// Patient position is added with VR CS rather than SQ when absent, then wrapped in
				// PatientPositionIOD. As with the sequences, reading it creates the element.
				if (!this.elist.Exists(VrDictionary.Tags.PatientPosition))
				{
					this.elist.Add(new Element(VrDictionary.Tags.PatientPosition,VR.CS));
				}
				return new PatientPositionIOD(this.elist.Get(VrDictionary.Tags.PatientPosition)); 
			}
		}
		public bool HasSmallestPixelValueInSeries {get { return this.BaseElementList.Exists(VrDictionary.Tags.SmallestPixelValueInSeries); }}
		public int SmallestPixelValueInSeries
		{
			get
			{
				// Exposed as an int, but read and written through the UShort helpers of the base.
				return GetUShort(VrDictionary.Tags.SmallestPixelValueInSeries);
			}
			set
			{
				this.SetUShort(VrDictionary.Tags.SmallestPixelValueInSeries,value);
			}

		}
		public bool HasLargestPixelValueInSeries {get { return this.BaseElementList.Exists(VrDictionary.Tags.LargestPixelValueInSeries); }}
		public int LargestPixelValueInSeries
		{
			get
			{
				return GetUShort(VrDictionary.Tags.LargestPixelValueInSeries);
			}
			set
			{
				SetUShort(VrDictionary.Tags.LargestPixelValueInSeries,value);
			}
		}
		public bool HasRequestAttributesSequence {get { return this.BaseElementList.Exists(VrDictionary.Tags.RequestAttributesSequence); }}
		public SequenceIOD<RequestAttributesMacroIOD> RequestAttributesSequence
		{
			get 
			{
				// Tests presence with the base Exists method. It then adds the SQ element to
				// BaseElementList and fetches it from there, before wrapping it as a SequenceIOD
				// of RequestAttributesMacroIOD items.
				if (!this.Exists(VrDictionary.Tags.RequestAttributesSequence))
					BaseElementList.Add(new Element(VrDictionary.Tags.RequestAttributesSequence,VR.SQ));
				return new SequenceIOD<RequestAttributesMacroIOD>(BaseElementList.Get(VrDictionary.Tags.RequestAttributesSequence),0); 
			}
		}
		public bool HasPerformedProcedureStepID {get { return this.BaseElementList.Exists(VrDictionary.Tags.PerformedProcedureStepId); }}
		public string PerformedProcedureStepID
		{
			get
			{
				return GetString(VrDictionary.Tags.PerformedProcedureStepId);	
			}
			set
			{
				// The step ID is stored with VR SH. The descriptions in this class use LO, and the
				// comments use ST.
				if (value == null)
					throw new ArgumentNullException("value");
				SetString(VrDictionary.Tags.PerformedProcedureStepId,VR.SH,value);
			}
		}
		public bool HasPerformedProcedureStepStartDate {get { return this.BaseElementList.Exists(VrDictionary.Tags.PerformedProcedureStepStartDate); }}
		public DateTime PerformedProcedureStepStartDate
		{
			get
			{
				return GetDate(VrDictionary.Tags.PerformedProcedureStepStartDate);
			}
			set
			{
				SetDate(VrDictionary.Tags.PerformedProcedureStepStartDate,value);
			}
		}
		public bool HasPerformedProcedureStepStartTime {get { return this.BaseElementList.Exists(VrDictionary.Tags.PerformedProcedureStepStartTime); }}
		public DateTime PerformedProcedureStepStartTime
		{
			get
			{
				return GetTime(VrDictionary.Tags.PerformedProcedureStepStartTime);
			}
			set
			{
				SetTime(VrDictionary.Tags.PerformedProcedureStepStartTime,value);
			}
		}
		public DateTime PerformedProcedureStepStartDateTime
		{
			// Same pairing as SeriesDateTime, applied to the performed procedure step start date
			// and start time tags.
			get { return this.GetCombinedDateTime(VrDictionary.Tags.PerformedProcedureStepStartDate, VrDictionary.Tags.PerformedProcedureStepStartTime); }
			set
			{
				SetDate(VrDictionary.Tags.PerformedProcedureStepStartDate,value);
				SetTime(VrDictionary.Tags.PerformedProcedureStepStartTime,value);
			}

		}
		public bool HasPerformedProcedureStepDescription {get { return this.BaseElementList.Exists(VrDictionary.Tags.PerformedProcedureStepDescription); }}
		public string PerformedProcedureStepDescription
		{
			get
			{
				return GetString(VrDictionary.Tags.PerformedProcedureStepDescription);
			}
			set
			{
				if (value == null)
					throw new ArgumentNullException("value");
				SetString(VrDictionary.Tags.PerformedProcedureStepDescription,VR.LO,value);
			}
		}
		public bool HasPerformedProtocolCodeSequence {get { return this.BaseElementList.Exists(VrDictionary.Tags.PerformedProtocolCodeSequence); }}
		public CodeSequenceMacroIOD PerformedProtocolCodeSequence
		{
			get 
			{ 
				// Wrapped as a CodeSequenceMacroIOD; an empty SQ element is created on first read
				// if the tag is absent.
				if (!this.elist.Exists(VrDictionary.Tags.PerformedProtocolCodeSequence))
				{
					this.elist.Add(new Element(VrDictionary.Tags.PerformedProtocolCodeSequence,VR.SQ));
				}
				return new CodeSequenceMacroIOD(this.elist.Get(VrDictionary.Tags.PerformedProtocolCodeSequence)); 
			}
		}
		public bool HasProtocolContextSequence {get { return this.BaseElementList.Exists(VrDictionary.Tags.ProtocolContextSequence); }}
		public ContentItemMacroIOD ProtocolContextSequence
		{
			get 
			{ 
				// ProtocolContextSequence and ContentItemModifierSequence both wrap their own SQ
				// tag in ContentItemMacroIOD, and both add the element when it is absent.
				if (!this.elist.Exists(VrDictionary.Tags.ProtocolContextSequence))
				{
					this.elist.Add(new Element(VrDictionary.Tags.ProtocolContextSequence,VR.SQ));
				}
				return new ContentItemMacroIOD(this.elist.Get(VrDictionary.Tags.ProtocolContextSequence)); 
			}
		}
		public bool HasContentItemModifierSequence {get { return this.BaseElementList.Exists(VrDictionary.Tags.ContentItemModifierSequence); }}
		public ContentItemMacroIOD ContentItemModifierSequence
		{
			get 
			{ 
				if (!this.elist.Exists(VrDictionary.Tags.ContentItemModifierSequence))
				{
					this.elist.Add(new Element(VrDictionary.Tags.ContentItemModifierSequence,VR.SQ));
				}
				return new ContentItemMacroIOD(this.elist.Get(VrDictionary.Tags.ContentItemModifierSequence)); 
			}
		}
		public bool HasCommentsOnThePerformedProcedureStep {get { return this.BaseElementList.Exists(VrDictionary.Tags.CommentsOnThePerformedProcedureStep); }}
		public string CommentsOnThePerformedProcedureStep
		{
			get
			{
				return GetString(VrDictionary.Tags.CommentsOnThePerformedProcedureStep);
			}
			set
			{
				// Null is rejected before anything is written; accepted text is stored with VR ST.
				if (value == null)
					throw new ArgumentNullException("value");
				SetString(VrDictionary.Tags.CommentsOnThePerformedProcedureStep,VR.ST,value);
			}
		}
	}
}
