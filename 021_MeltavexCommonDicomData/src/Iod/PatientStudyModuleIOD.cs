/*
 * Wraps an element list holding patient details recorded for a study: admitting diagnoses, age,
 * size, weight, occupation, history, admission identifiers and neutered status. Scalar properties
 * go through the base GetX and SetX helpers, with string setters rejecting null and naming the VR
 * to store. The two list-valued getters add an empty element under their tag if it is missing and
 * then wrap it, so reading them changes the list.
 */
using System;

namespace Meltavex.Common.DicomData.Iod
{
	public sealed class PatientStudyModuleIOD : IODLegacy
	{
		public PatientStudyModuleIOD()
		{

		}

		public PatientStudyModuleIOD(ElementList elist)
			: base(elist)
		{

		}
		/// <summary>
		/// Added with VR LO and wrapped as a StringList, so the attribute can carry several
		/// descriptions.
		/// </summary>
		public StringList AdmittingDiagnosesDescription
		{
			get
			{
				if (!elist.Exists(VrDictionary.Tags.AdmittingDiagnosesDescription))
				{
					elist.Add(new Element(VrDictionary.Tags.AdmittingDiagnosesDescription, VR.LO));
				}
				return new StringList(elist.Get(VrDictionary.Tags.AdmittingDiagnosesDescription));
			}
		}

		/// <summary>
		/// Backed by the AdmittingDiagnosisCodeSequence tag; a missing tag is added as an empty SQ
		/// element before wrapping.
		/// </summary>
		public CodeSequenceMacroIOD AdmittingDiagnosesCodeSequence
		{
			get
			{
				if (!elist.Exists(VrDictionary.Tags.AdmittingDiagnosisCodeSequence))
				{
					elist.Add(new Element(VrDictionary.Tags.AdmittingDiagnosisCodeSequence, VR.SQ));
				}
				return new CodeSequenceMacroIOD(elist.Get(VrDictionary.Tags.AdmittingDiagnosisCodeSequence));
			}
		}

		/// <summary>
		/// Read through GetAge and written as the text from the PatientAge's ToString, stored with
		/// VR AS; a null age is rejected.
		/// </summary>
		public PatientAge PatientsAge
		{
			get
			{
				return GetAge(VrDictionary.Tags.PatientsAge);

			}
			set
			{
				if (value == null)
					throw new ArgumentNullException("value");

				SetString(VrDictionary.Tags.PatientsAge, VR.AS, value.ToString());
			}
		}

		/// <summary>
		/// Decimal is a value type, so unlike the string setters there is no null check, and no VR
		/// is passed to SetDecimal here.
		/// </summary>
		public decimal PatientsSize
		{
			get
			{
				return GetDecimal(VrDictionary.Tags.PatientsSize);

			}
			set
			{
				SetDecimal(VrDictionary.Tags.PatientsSize, value);
			}
		}

		public decimal PatientsWeight
		{
			get
			{
				return GetDecimal(VrDictionary.Tags.PatientsWeight);

			}
			set
			{
				SetDecimal(VrDictionary.Tags.PatientsWeight, value);
			}
		}

		public string Occupation
		{
			get
			{
				return GetString(VrDictionary.Tags.Occupation);
			}
			set
			{
				if (value == null)
					throw new ArgumentNullException("value");

				SetString(VrDictionary.Tags.Occupation, VR.SH, value);
			}
		}

		public string AdditionalPatientHistory
		{
			get
			{
				return GetString(VrDictionary.Tags.AdditionalPatientHistory);
			}
			set
			{
				if (value == null)
					throw new ArgumentNullException("value");

				SetString(VrDictionary.Tags.AdditionalPatientHistory, VR.LT, value);
			}
		}


		public string AdmissionID
		{
			get
			{
				return GetString(VrDictionary.Tags.AdmissionId);
			}
			set
			{
				if (value == null)
					throw new ArgumentNullException("value");

				SetString(VrDictionary.Tags.AdmissionId, VR.LO, value);
			}
		}

		public string IssuerOfAdmissionID
		{
			get
			{
				return GetString(VrDictionary.Tags.IssuerOfAdmissionId);
			}
			set
			{
				if (value == null)
					throw new ArgumentNullException("value");

				SetString(VrDictionary.Tags.IssuerOfAdmissionId, VR.LO, value);
			}
		}

		public string PatientsSexNeutered
		{
			get
			{
				return GetString(VrDictionary.Tags.PatientsSexNeutered);
			}
			set
			{
				if (value == null)
					throw new ArgumentNullException("value");

				SetString(VrDictionary.Tags.PatientsSexNeutered, VR.CS, value);
			}
		}
	}
}
