/*
 * Wraps an other-patient-IDs sequence element and exposes its patient ID, issuer and ID type as
 * strings. The element constructor accepts only the OtherPatientIDsSequence tag. Each setter
 * refuses null before storing its value: LO for the ID and issuer, and CS for the type.
 */
using System;
using Meltavex.Common.DicomData;

namespace Meltavex.Common.DicomData.Iod
{
	/// <summary>
	/// Summary description for OtherPatientIDsSequence.
	/// </summary>
	public sealed class OtherPatientIDsSequenceIOD : SQIOD
	{
		public OtherPatientIDsSequenceIOD() 
            : base(VrDictionary.Tags.OtherPatientIDsSequence)
		{
		}

        public OtherPatientIDsSequenceIOD(Element e)
            : base(e)
		{
            if ((object)e == null) throw new ArgumentNullException("e");
            // Any other tag throws ApplicationException, so a wrong element fails at construction
            // rather than on a later read.
            if (e.Tag != VrDictionary.Tags.OtherPatientIDsSequence) throw new ApplicationException("Invalid Element for Other_PatientIDs_Sequence");
		}

		public string PatientID
		{
			get
			{
				return GetString(VrDictionary.Tags.PatientId);
			}
			set
			{
				if (value == null) throw new ArgumentNullException("value");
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
				if (value == null) throw new ArgumentNullException("value");
				SetString(VrDictionary.Tags.IssuerOfPatientId, VR.LO, value);
			}
		}

		public string TypeOfPatientID
		{
			get
			{
                return GetString(VrDictionary.Tags.TypeOfPatientID);
			}
			set
			{
				if (value == null) throw new ArgumentNullException("value");
                // The ID type is stored as CS, unlike the two LO strings above.
                SetString(VrDictionary.Tags.TypeOfPatientID, VR.CS, value);
			}
		}
	}
}
