/*
 * Gives typed access to the hard-copy equipment attributes held in a shared element list,
 * enforcing modality HC and rejecting null for the string fields it sets.
 */
using System;

using Meltavex.Common.DicomData;
using Meltavex.Common.DicomData.Iod;
using Meltavex.Common.DicomCommunications;

namespace Meltavex.Common.DicomCommunications.Print
{
	public sealed class HardcopyEquipmentModuleIOD : IODLegacy{
		public HardcopyEquipmentModuleIOD(ElementList elist): base(elist)
		{
		}
		public string Modality
		{
			get
			{
				// Both an empty stored modality and any value other than HC throw, so reading it
				// also checks that the element list holds HC.
				string stValue =  GetString(VrDictionary.Tags.Modality);
				if (stValue.Length == 0){
                    throw new ApplicationException("Invalid Modality for Hardcopy Equipment Module");
				}
				if (stValue != "HC"){
					throw new ApplicationException("Invalid Modality for Hardcopy Equipment Module");
				}
				return stValue;
			}
			set
			{
				// Only the exact string HC is stored; case and padding are not adjusted, so "hc"
				// or a padded value throws.
				if (value != "HC"){
					throw new ApplicationException("Invalid Modality for Hardcopy Equipment");
				}
				SetString(VrDictionary.Tags.Modality,VR.CS,value);
			}
		}
		public string HardcopyCreationDeviceID
		{
			get
			{
				return GetString(VrDictionary.Tags.HardcopyCreationDeviceId);
			}
			set
			{
				if (value==null) {
					throw new ArgumentNullException("value");
				}
				SetString(VrDictionary.Tags.HardcopyCreationDeviceId,VR.LO,value);
			}
		}
		public string HardcopyDeviceManufacturer
		{
			get
			{
				return GetString(VrDictionary.Tags.HardcopyDeviceManufacturer);
			}
			set
			{
				if (value==null) {
					throw new ArgumentNullException("value");
				}
				SetString(VrDictionary.Tags.HardcopyDeviceManufacturer,VR.LO,value);
			}
		}
		public StringList HardcopyDeviceSoftwareVersions{
			get{
				// Reading the version list adds an empty LO element when none exists, and the
				// returned StringList works on that element.
				if (!elist.Exists(VrDictionary.Tags.HardcopyDeviceSoftwareVersions)){
					elist.Add(new Element(VrDictionary.Tags.HardcopyDeviceSoftwareVersions, VR.LO));
				}
				return new StringList(elist.Get(VrDictionary.Tags.HardcopyDeviceSoftwareVersions));
			}
		}
		public string HardcopyDeviceManufacturerModelName
		{
			get
			{
				return GetString(VrDictionary.Tags.HardcopyDeviceManufacturersModelName);
			}
			set
			{
				if (value==null) {
					throw new ArgumentNullException("value");
				}
				SetString(VrDictionary.Tags.HardcopyDeviceManufacturersModelName,VR.LO,value);
			}
		}
	}
}
