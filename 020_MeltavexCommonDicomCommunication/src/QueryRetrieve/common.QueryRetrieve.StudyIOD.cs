using System;
using Meltavex.Common.DicomData;
using Meltavex.Common.DicomData.Enums;
using Meltavex.Common.DicomData.Iod;
using St=Meltavex.Common.DicomData.Iod.PatientStudyModuleIOD;

namespace Meltavex.Common.DicomCommunications.QueryRetrieve
{
	#region StudyIOD
	/// <summary>
	/// Summary description for StudyIOD.
	/// </summary>
	public sealed class StudyIOD : QueryRetrieveIOD
	{
		/// <summary>
		/// Constructor to build Empty Study IOD
		/// </summary>
		public StudyIOD()
		{
			// The default constructor seeds the study-level keys with the level fixed to "STUDY"
			// and the rest empty for the peer to fill in.
			BaseElementList.Add(new Element(
				VrDictionary.Tags.QueryRetrieveLevel, 
				VR.CS, "STUDY"));
			BaseElementList.Add(new Element(
				VrDictionary.Tags.StudyDate, VR.DA));
			BaseElementList.Add(new Element(
				VrDictionary.Tags.StudyTime,VR.TM));
			BaseElementList.Add(new Element(
				VrDictionary.Tags.AccessionNumber,VR.SH));
			BaseElementList.Add(new Element(
				VrDictionary.Tags.StudyId,VR.SH));
			BaseElementList.Add(new Element(
				VrDictionary.Tags.StudyInstanceUid,VR.UI));
			// Sort after the adds so the list ends up in tag order.
			BaseElementList.Sort();
		}

		/// <summary>
		/// Construct Study from element list el
		/// </summary>
		/// <param name="el"></param>
		public StudyIOD(ElementList el) : base(el) {}

		// accessors that are the same for study and series level:

		/// <summary>
		/// Get/set General Study Module in this element list.
		/// </summary>
		public GeneralStudyModuleIOD GeneralStudyModule
		{ 
			// Each read wraps the same elist in a new module object, so edits made through it land
			// in this list.
			get { return new GeneralStudyModuleIOD(elist); }
		}
		
		/// <summary>
		/// Get/set Patient Study Module in this element list.
		/// </summary>
		public St PatientStudyModule
		{ 
			get { return new St(elist); }
		}

		/// <summary>
		/// Get/set ModalitiesInStudy in this element list.
		/// </summary>
		public Meltavex.Common.DicomData.Iod.StringList ModalitiesInStudy
		{
			get 
			{ 
				// The getter adds an empty MODALITIES_IN_STUDY element when it is missing, so
				// reading this property changes the list and puts the key into the query.
				if (!elist.Exists(VrDictionary.Tags.ModalitiesInStudy))
				{
					elist.Add(new Element(VrDictionary.Tags.ModalitiesInStudy, VR.CS));
				}

				return new Meltavex.Common.DicomData.Iod.StringList(
					elist.Get(VrDictionary.Tags.ModalitiesInStudy));
			}
		}

		/// <summary>
		/// Get/set OtherStudyNumbers in this element list.
		/// </summary>
		public Meltavex.Common.DicomData.Iod.IntegerList OtherStudyNumbers
		{
			get 
			{ 
				// As with ModalitiesInStudy, reading this property adds an empty
				// OTHER_STUDY_NUMBERS element when it is missing.
				if (!elist.Exists(VrDictionary.Tags.OtherStudyNumbersRetired))
				{
					elist.Add(new Element(VrDictionary.Tags.OtherStudyNumbersRetired, VR.IS));
				}

				return new Meltavex.Common.DicomData.Iod.IntegerList(
					elist.Get(VrDictionary.Tags.OtherStudyNumbersRetired));
			}
		}


		/// <summary>
		/// Get/set NumberOfStudyRelatedSeries in this element list.
		/// </summary>
		public int NumberOfStudyRelatedSeries
		{
			get 
			{
				return this.GetInteger(VrDictionary.Tags.NumberOfStudyRelatedSeries);
			}
			set 
			{ this.SetInteger(
				  VrDictionary.Tags.NumberOfStudyRelatedSeries,
				  value);
			}
		}

		/// <summary>
		/// Get/set NumberOfStudyRelatedInstances in this element list.
		/// </summary>
		public int NumberOfStudyRelatedInstances
		{
			get 
			{
				return this.GetInteger(
					VrDictionary.Tags.NumberOfStudyRelatedInstances);
			}
			set 
			{ this.SetInteger(
				  VrDictionary.Tags.NumberOfStudyRelatedInstances,
				  value);
			}
		}


		/// <summary>
		/// Get/set InterpretationAuthor in this element list.
		/// </summary>
		public PersonName InterpretationAuthor 
		{
			get { return this.GetPersonName(VrDictionary.Tags.InterpretationAuthorRetired); }
			set { 
				if (value == null)
				{
					throw new ArgumentNullException("value");
				}
				// Only FullName is stored, written as VR PN.
				SetString(
					VrDictionary.Tags.InterpretationAuthorRetired, VR.PN, value.FullName);
			}
		}

		/// <summary>
		/// Hack for Patient's Name unti Patient Study Module overriding func fixed.
		/// </summary>
		public PersonName PatientName 
		{
			get { return this.GetPersonName(VrDictionary.Tags.PatientsName); }
			set { 
				if (value == null)
				{
					throw new ArgumentNullException("value");
				}
				// Patient name is set here directly with VR PN from FullName.
				SetString(
					VrDictionary.Tags.PatientsName, VR.PN, value.FullName);
			}
		}

		/// <summary>
		/// Hack for Patient's ID until Patient Study Module overriding func fixed
		/// </summary>
		public string PatientID 
		{
			get { return this.GetString(VrDictionary.Tags.PatientId); }
			set { 
				if (value == null)
				{
					throw new ArgumentNullException("value");
				}
				SetString(
					VrDictionary.Tags.PatientId, VR.LO, value);
			}
		}


	}
	#endregion
}
