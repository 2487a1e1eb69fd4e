/*
 * Wraps an element list with three string properties identifying a patient support: its type (CS),
 * ID (SH) and accessory code (LO). Getters read through GetString; setters reject null with
 * ArgumentNullException and write through SetString with the listed VR.
 */
using System;

namespace Meltavex.Common.DicomData.Iod
{
	public sealed class PatientSupportIdentificationMacroIOD : IODLegacy
	{
		public PatientSupportIdentificationMacroIOD()
		{

		}

		public PatientSupportIdentificationMacroIOD(ElementList elist)
			: base(elist)
		{

		}
		public string PatientSupportType
		{
			get
			{
				return GetString(VrDictionary.Tags.PatientSupportType);

			}
			// No other validation is done, so an empty string is accepted and stored.
			set
			{
				if (value == null)
					throw new ArgumentNullException("value");

				SetString(VrDictionary.Tags.PatientSupportType, VR.CS, value);
			}
		}
		public string PatientSupportID
		{
			get
			{
				return GetString(VrDictionary.Tags.PatientSupportID);

			}
			set
			{
				if (value == null)
					throw new ArgumentNullException("value");

				SetString(VrDictionary.Tags.PatientSupportID, VR.SH, value);
			}
		}

		public string PatientSupportAccessoryCode
		{
			get
			{
				return GetString(VrDictionary.Tags.PatientSupportAccessoryCode);

			}
			set
			{
				if (value == null)
					throw new ArgumentNullException("value");

				SetString(VrDictionary.Tags.PatientSupportAccessoryCode, VR.LO, value);
			}
		}
	}
}
