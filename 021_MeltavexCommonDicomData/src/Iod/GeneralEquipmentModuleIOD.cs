/*
 * Maps the equipment attributes of an element list to typed properties on an IODLegacy base. Each
 * attribute pairs a Has... presence test, made through the inherited Exists, with an accessor.
 * Single-valued strings go through GetString and SetString, and each setter passes its VR
 * explicitly. The decimal and unsigned-short values use the matching base helpers. The
 * multi-valued attributes return list views after adding an empty element with the right VR when
 * the tag is missing, so reading a list property can add an element to the list.
 */
using Meltavex.Common.DicomData.Iod;

namespace Meltavex.Common.DicomData.Iod
{
    public sealed class GeneralEquipmentModuleIOD : IODLegacy
    {
        public GeneralEquipmentModuleIOD() : base() { }
        public GeneralEquipmentModuleIOD(ElementList elist) : base(elist) { }

        #region General Equipment Module Declarations

        // (0008,0070) VR=<LO> VM=<1> Manufacturer
        public bool HasManufacturer
        {
            get { return Exists(VrDictionary.Tags.Manufacturer); }
        }
        public string Manufacturer
        {
            get { return GetString(VrDictionary.Tags.Manufacturer); }
            // Null is rejected with ArgumentNullException before SetString runs, so a failed set
            // leaves the stored value as it was. An empty string is not rejected and is passed on
            // unchanged.
            set { if (value == null) throw new System.ArgumentNullException("value"); SetString(VrDictionary.Tags.Manufacturer, VR.LO, value); }
        }

        // (0008,0080) VR=<LO> VM=<1> Institution Name
        public bool HasInstitutionName
        {
            get { return Exists(VrDictionary.Tags.InstitutionName); }
        }
        public string InstitutionName
        {
            get { return GetString(VrDictionary.Tags.InstitutionName); }
            set { if (value == null) throw new System.ArgumentNullException("value"); SetString(VrDictionary.Tags.InstitutionName, VR.LO, value); }
        }

        // (0008,0081) VR=<ST> VM=<1> Institution Address
        public bool HasInstitutionAddress
        {
            get { return Exists(VrDictionary.Tags.InstitutionAddress); }
        }
        public string InstitutionAddress
        {
            get { return GetString(VrDictionary.Tags.InstitutionAddress); }
            // This has the same null guard as the other string setters, but the value is written
            // with VR ST rather than LO, so changing this tag's VR means editing this argument.
            set { if (value == null) throw new System.ArgumentNullException("value"); SetString(VrDictionary.Tags.InstitutionAddress, VR.ST, value); }
        }

        // (0008,1010) VR=<SH> VM=<1> Station Name
        public bool HasStationName
        {
            get { return Exists(VrDictionary.Tags.StationName); }
        }
        public string StationName
        {
            get { return GetString(VrDictionary.Tags.StationName); }
            // Station Name is written with VR SH, the only SH attribute in this class, so its VR
            // differs from the LO used by the neighbouring names.
            set { if (value == null) throw new System.ArgumentNullException("value"); SetString(VrDictionary.Tags.StationName, VR.SH, value); }
        }

        // (0008,1040) VR=<LO> VM=<1> Institutional Department Name
        public bool HasInstitutionalDepartmentName
        {
            get { return Exists(VrDictionary.Tags.InstitutionalDepartmentName); }
        }
        public string InstitutionalDepartmentName
        {
            get { return GetString(VrDictionary.Tags.InstitutionalDepartmentName); }
            set { if (value == null) throw new System.ArgumentNullException("value"); SetString(VrDictionary.Tags.InstitutionalDepartmentName, VR.LO, value); }
        }

        // (0008,1090) VR=<LO> VM=<1> Manufacturers Model Name
        public bool HasManufacturersModelName
        {
            get { return Exists(VrDictionary.Tags.ManufacturersModelName); }
        }
        public string ManufacturersModelName
        {
            get { return GetString(VrDictionary.Tags.ManufacturersModelName); }
            set { if (value == null) throw new System.ArgumentNullException("value"); SetString(VrDictionary.Tags.ManufacturersModelName, VR.LO, value); }
        }

        // (0018,1000) VR=<LO> VM=<1> Device Serial Number
        public bool HasDeviceSerialNumber
        {
            get { return Exists(VrDictionary.Tags.DeviceSerialNumber); }
        }
        public string DeviceSerialNumber
        {
            get { return GetString(VrDictionary.Tags.DeviceSerialNumber); }
            set { if (value == null) throw new System.ArgumentNullException("value"); SetString(VrDictionary.Tags.DeviceSerialNumber, VR.LO, value); }
        }

        // (0018,1020) VR=<LO> VM=<1-n> Software Versions
        public bool HasSoftwareVersions
        {
            get { return Exists(VrDictionary.Tags.SoftwareVersions); }
        }
        /// <summary>
        /// Because VM is 1-n this returns a StringList over the element instead of a string. A
        /// missing element is first added as an empty LO element, so Get always has something to
        /// wrap.
        /// </summary>
        public StringList SoftwareVersions
        {
            get
            {
                if (!elist.Exists(VrDictionary.Tags.SoftwareVersions)) elist.Add(new Element(VrDictionary.Tags.SoftwareVersions, VR.LO));
                return new StringList(elist.Get(VrDictionary.Tags.SoftwareVersions));
            }
        }

        // (0018,1008) VR=<LO> VM=<1> Gantry Id
        public bool HasGantryId
        {
            get { return Exists(VrDictionary.Tags.GantryID); }
        }
        public string GantryId
        {
            get { return GetString(VrDictionary.Tags.GantryID); }
            // The property is spelled GantryId while the tag constant is GantryID; HasGantryId and
            // both accessors all use that same constant.
            set { if (value == null) throw new System.ArgumentNullException("value"); SetString(VrDictionary.Tags.GantryID, VR.LO, value); }
        }


        // (0018,1050) VR=<DS> VM=<1> Spatial Resolution
        public bool HasSpatialResolution
        {
            get { return Exists(VrDictionary.Tags.SpatialResolution); }
        }
        public decimal SpatialResolution
        {
            // The DS value is exposed as a decimal through GetDecimal and SetDecimal; unlike the
            // string setters, no VR argument is passed here.
            get { return GetDecimal(VrDictionary.Tags.SpatialResolution); }
            set { SetDecimal(VrDictionary.Tags.SpatialResolution, value); }
        }

        // (0018,1200) VR=<DA> VM=<1-n> Date of Last Calibration
        public bool HasDateOfLastCalibration
        {
            get { return Exists(VrDictionary.Tags.DateOfLastCalibration); }
        }
        public DateList DateOfLastCalibration
        {
            get
            {
                // The property returns a DateList because the attribute may hold several dates.
                // When the tag is absent an empty DA element is added first, as
                // TimeOfLastCalibration does with TM.
                if (!elist.Exists(VrDictionary.Tags.DateOfLastCalibration)) elist.Add(new Element(VrDictionary.Tags.DateOfLastCalibration, VR.DA));
                return new DateList(elist.Get(VrDictionary.Tags.DateOfLastCalibration));
            }
        }

        // (0018,1201) VR=<TM> VM=<1-n> Time of Last Calibration
        public bool HasTimeOfLastCalibration
        {
            get { return Exists(VrDictionary.Tags.TimeOfLastCalibration); }
        }
        public TimeList TimeOfLastCalibration
        {
            get
            {
                if (!elist.Exists(VrDictionary.Tags.TimeOfLastCalibration)) elist.Add(new Element(VrDictionary.Tags.TimeOfLastCalibration, VR.TM));
                return new TimeList(elist.Get(VrDictionary.Tags.TimeOfLastCalibration));
            }
        }

        // (0028,0120) VR=<US> VM=<1> Pixel Padding Value
        public bool HasPixelPaddingValue
        {
            get { return Exists(VrDictionary.Tags.PixelPaddingValue); }
        }
        public int PixelPaddingValue
        {
            // The property is typed int but is read and written only through GetUShort and
            // SetUShort.
            get { return GetUShort(VrDictionary.Tags.PixelPaddingValue); }
            set { SetUShort(VrDictionary.Tags.PixelPaddingValue, value); }
        }


        #endregion
    }
}
