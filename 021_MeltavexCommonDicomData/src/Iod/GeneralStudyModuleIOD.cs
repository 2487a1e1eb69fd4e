/*
 * Typed accessors for the general study module, following the same pattern as the series module.
 * Has properties only call Exists, and scalar getters and setters delegate to IODLegacy helpers.
 * Get-only sequence properties add an empty SQ element when their tag is missing. String-based
 * setters reject null before writing and pick a VR per attribute (UI, PN, SH or LO).
 */
using Meltavex.Common.DicomData;
using System;

namespace Meltavex.Common.DicomData.Iod
{
	public class GeneralStudyModuleIOD : IODLegacy
	{
		public GeneralStudyModuleIOD(){ }
		public GeneralStudyModuleIOD (ElementList elist) : base (elist) {}
		public bool HasStudyInstanceUID {get { return this.BaseElementList.Exists(VrDictionary.Tags.StudyInstanceUid); }}
		public Uid StudyInstanceUID
		{
			get
			{
				// Each get reads the UID as a string and wraps it in a new Uid, rather than going
				// through GetUid.
				return new Uid(GetString(VrDictionary.Tags.StudyInstanceUid));
			}
			set
			{
				// The cast types the null literal as Uid for the comparison. After the check, the
				// value is written as its ToString text with VR UI.
				if (value == (Uid)null)
					throw new ArgumentNullException("value");
				SetString(VrDictionary.Tags.StudyInstanceUid,VR.UI,value.ToString());
			}
		}
		public bool HasStudyDate {get { return this.BaseElementList.Exists(VrDictionary.Tags.StudyDate); }}
		public DateTime StudyDate
		{
			get
			{
				return GetDate(VrDictionary.Tags.StudyDate);
			}
			set
			{
				this.SetDate(VrDictionary.Tags.StudyDate,value);
			}
		}
		public bool HasStudyTime {get { return this.BaseElementList.Exists(VrDictionary.Tags.StudyTime); }}
		public DateTime StudyTime
		{
			get
			{
				return GetTime(VrDictionary.Tags.StudyTime);
			}
			set
			{
				SetTime(VrDictionary.Tags.StudyTime,value);
			}
		}
		public DateTime StudyDateTime
		{
			// Reads StudyDate and StudyTime together. The setter writes both tags from the one
			// DateTime, date first.
			get { return this.GetCombinedDateTime(VrDictionary.Tags.StudyDate, VrDictionary.Tags.StudyTime); }
			set
			{
				SetDate(VrDictionary.Tags.StudyDate,value);
				SetTime(VrDictionary.Tags.StudyTime,value);
			}
		}
		public bool HasReferringPhysiciansName {get { return this.BaseElementList.Exists(VrDictionary.Tags.ReferringPhysiciansName); }}
		public 	PersonName ReferringPhysiciansName
		{
			// Read as a PersonName but written as the FullName string with VR PN, so only what
			// FullName holds is stored.
			get { return GetPersonName(VrDictionary.Tags.ReferringPhysiciansName); }
			set
			{
				if (value == null)
					throw new ArgumentNullException("value");
				SetString(VrDictionary.Tags.ReferringPhysiciansName, VR.PN,value.FullName);
			}
		}
		public bool HasReferringPhysicianIdentificationSequence { get { return this.BaseElementList.Exists(VrDictionary.Tags.ReferringPhysicianIdentificationSequence); } }
		public PersonIdentificationMacroIOD ReferringPhysicianIdentificationSequence
		{
			get
			{
				// Reading adds an empty SQ element to elist when the tag is absent, so the Get
				// that follows finds it.
				if (!this.elist.Exists(VrDictionary.Tags.ReferringPhysicianIdentificationSequence))
					this.elist.Add(new Element(VrDictionary.Tags.ReferringPhysicianIdentificationSequence, VR.SQ));
				return new PersonIdentificationMacroIOD(this.elist.Get(VrDictionary.Tags.ReferringPhysicianIdentificationSequence));
			}
		}
		public bool HasStudyID {get { return this.BaseElementList.Exists(VrDictionary.Tags.StudyId); }}
		public string StudyID
		{
			get
			{
				return GetString(VrDictionary.Tags.StudyId);
			}
			set
			{
				if (value == null)
					throw new ArgumentNullException("value");
				// Study ID and accession number are both stored with VR SH.
				SetString(VrDictionary.Tags.StudyId, VR.SH,value);
			}
		}
		public bool HasAccessionNumber {get { return this.BaseElementList.Exists(VrDictionary.Tags.AccessionNumber); }}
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
				SetString(VrDictionary.Tags.AccessionNumber,VR.SH,value);
			}
		}
		public bool HasStudyDescription {get { return this.BaseElementList.Exists(VrDictionary.Tags.StudyDescription); }}
		public string StudyDescription
		{
			get
			{
				return GetString(VrDictionary.Tags.StudyDescription);
			}	
			set
			{
				if (value == null)
					throw new ArgumentNullException("value");
				SetString(VrDictionary.Tags.StudyDescription, VR.LO,value);
			}
		}
		public bool HasPhysiciansOfRecord {get { return this.BaseElementList.Exists(VrDictionary.Tags.PhysiciansOfRecord); }}
		public PersonNameList PhysiciansOfRecord
		{
			// Get-only, like the other person name lists in these modules.
			get
			{
				return GetPersonNameList(VrDictionary.Tags.PhysiciansOfRecord);
			}
		}
		public bool HasPhysiciansOfRecordIdentificationSequence { get { return this.BaseElementList.Exists(VrDictionary.Tags.PhysiciansOfRecordIdentificationSequence); } }
		public PersonIdentificationMacroIOD PhysiciansOfRecordIdentificationSequence
		{
			get
			{
				// The physicians of record identification sequence is created the same way on
				// first read.
				if (!this.elist.Exists(VrDictionary.Tags.PhysiciansOfRecordIdentificationSequence))
					this.elist.Add(new Element(VrDictionary.Tags.PhysiciansOfRecordIdentificationSequence,VR.SQ));
				return new PersonIdentificationMacroIOD(this.elist.Get(VrDictionary.Tags.PhysiciansOfRecordIdentificationSequence));
			}
		}
		public bool HasNameOfPhysiciansReadingStudy {get { return this.BaseElementList.Exists(VrDictionary.Tags.NameOfPhysiciansReadingStudy); }}
		public PersonNameList NameOfPhysiciansReadingStudy
		{
			get
			{
				return GetPersonNameList(VrDictionary.Tags.NameOfPhysiciansReadingStudy);
			}
		}
		public bool HasPhysiciansReadingStudyIdentificationSequence { get { return this.BaseElementList.Exists(VrDictionary.Tags.PhysiciansReadingStudyIdentificationSequence); } }
		public PersonIdentificationMacroIOD PhysiciansReadingStudyIdentificationSequence
		{
			get
			{
				if (!this.elist.Exists(VrDictionary.Tags.PhysiciansReadingStudyIdentificationSequence))
					this.elist.Add(new Element(VrDictionary.Tags.PhysiciansReadingStudyIdentificationSequence,VR.SQ));
				return new PersonIdentificationMacroIOD(this.elist.Get(VrDictionary.Tags.PhysiciansReadingStudyIdentificationSequence));
			}
		}
		public bool HasReferencedStudySequence {get { return this.BaseElementList.Exists(VrDictionary.Tags.ReferencedStudySequence); }}
		public ReferencedInstanceIOD ReferencedStudySequence
		{
			get
			{
				// Delegates to GetReferencedInstanceIOD and has no add-if-absent step of its own.
				return GetReferencedInstanceIOD(VrDictionary.Tags.ReferencedStudySequence);
			}
		}
		public bool HasProcedureCodeSequence {get { return this.BaseElementList.Exists(VrDictionary.Tags.ProcedureCodeSequence); }}
		public SequenceIOD<CodeMacroIod> ProcedureCodeSequence
		{
			get 
			{
				// Tests presence with the base Exists and adds an empty SQ element to
				// BaseElementList when missing. The element is then wrapped as a SequenceIOD of
				// CodeMacroIod items.
				if (!this.Exists(VrDictionary.Tags.ProcedureCodeSequence))
					BaseElementList.Add(new Element(VrDictionary.Tags.ProcedureCodeSequence,VR.SQ));
				return new SequenceIOD<CodeMacroIod>(BaseElementList.Get(VrDictionary.Tags.ProcedureCodeSequence),0); 
			}
		}
		public SequenceIOD<CodeMacroIod> ReasonForPerformedProcedureCodeSequence
		{
			get 
			{ 
				// Same add-if-absent pattern. This property has no matching Has property, so
				// reading it is the only access here, and that read creates the element.
				if (!this.Exists(VrDictionary.Tags.ReasonForPerformedProcedureCodeSequence))
					BaseElementList.Add(new Element(VrDictionary.Tags.ReasonForPerformedProcedureCodeSequence,VR.SQ));
				return new SequenceIOD<CodeMacroIod>(BaseElementList.Get(VrDictionary.Tags.ReasonForPerformedProcedureCodeSequence),0); 
			}
		}
	}
}
