using System;

namespace Meltavex.Common.DicomData.Iod
{
    /// <summary>
    /// Module describing the equipment that converted the image into a secondary capture.
    /// </summary>
    public sealed class SCEquipmentModuleIOD : IODLegacy
    {

        #region Constructor

        ///<summary>
        /// Creates an empty SC equipment module
        ///</summary>
        public SCEquipmentModuleIOD()
        {
        }

        ///<summary>
        /// Creates an SC equipment module over the given element list
        ///</summary>
        public SCEquipmentModuleIOD(ElementList el)
            : base(el)
        {
        }

        #endregion

        #region IOD Properties
        /// <summary>
        /// The kind of conversion that produced the image.
        /// </summary>
        public string ConversionType
        {
            // Reading goes through the shared element list, so every module built over the same
            // list sees the same value.
            get { return GetString(VrDictionary.Tags.ConversionType); }
            set
            {
                // A null is rejected here rather than being written as an empty element; to clear
                // the value, pass an empty string.
                if (value == null)
                    throw new ArgumentNullException("value");

                SetString(VrDictionary.Tags.ConversionType, VR.CS, value);
            }
        }

        /// <summary>
        /// The modality of the device that did the conversion.
        /// </summary>
        public string Modality
        {
            get { return GetString(VrDictionary.Tags.Modality); }
            set
            {
                if (value == null)
                    throw new ArgumentNullException("value");

                SetString(VrDictionary.Tags.Modality, VR.CS, value);
            }
        }

        /// <summary>
        /// Device that did the conversion.
        /// </summary>
        public string SecondaryCaptureDeviceID
        {
            // The property name ends in "ID" but the tag constant ends in "Id"; both refer to the
            // same attribute.
            get { return GetString(VrDictionary.Tags.SecondaryCaptureDeviceId); }
            set
            {
                if (value == null)
                    throw new ArgumentNullException("value");

                SetString(VrDictionary.Tags.SecondaryCaptureDeviceId, VR.LO, value);
            }
        }

        /// <summary>
        /// Manufacturer of the device doing the conversion.
        /// </summary>
        public string SecondaryCaptureDeviceManufacturer
        {
            get { return GetString(VrDictionary.Tags.SecondaryCaptureDeviceManufacturer);  }
            set
            {
                if (value == null)
                    throw new ArgumentNullException("value");

                SetString(VrDictionary.Tags.SecondaryCaptureDeviceManufacturer, VR.LO, value);
            }
        }

        /// <summary>
        /// Model name of the device doing the conversion
        /// </summary>
        public string SecondaryCaptureDeviceManufacturerModelName
        {
            get { return GetString(VrDictionary.Tags.SecondaryCaptureDeviceManufacturersModelName); }
            set
            {
                if (value == null)
                    throw new ArgumentNullException("value");

                SetString(VrDictionary.Tags.SecondaryCaptureDeviceManufacturersModelName, VR.LO, value);
            }
        }

        /// <summary>
        /// Software version of the device doing the conversion.
        /// </summary>
        public StringList SecondaryCaptureDeviceSoftwareVersion
        {
            get 
            {
                // Reading this property adds an empty LO element when none exists, so a plain read
                // changes the element list.
                if (!elist.Exists(VrDictionary.Tags.SecondaryCaptureDeviceSoftwareVersions))
                    elist.Add(new Element(VrDictionary.Tags.SecondaryCaptureDeviceSoftwareVersions, VR.LO));

                // The returned list wraps the stored element, so changes made through it go into
                // the element list.
                return new StringList(elist.Get(VrDictionary.Tags.SecondaryCaptureDeviceSoftwareVersions)); 
            }
        }

        /// <summary>
        /// Format of the video image acquired.  This element is deprecated and is replaced
        /// by the Secondary Captures Digital Image Format element.
        /// </summary>
        public string VideoImageFormatAcquired
        {
            get { return GetString(VrDictionary.Tags.VideoImageFormatAcquired); }
            set 
            {
                if (value == null)
                    throw new ArgumentNullException("value");

                SetString(VrDictionary.Tags.VideoImageFormatAcquired, VR.SH, value);
            }
        }

        /// <summary>
        /// Digital image format of the video that was converted to DICOM
        /// </summary>
        public string DigitalImageFormatAcquired
        {
            // Written as LO, while the older video format above is written as SH.
            get { return GetString(VrDictionary.Tags.DigitalImageFormatAcquired); }
            set
            {
                if (value == null)
                    throw new ArgumentNullException("value");

                SetString(VrDictionary.Tags.DigitalImageFormatAcquired, VR.LO, value);
            }
        }

        #endregion
    }
}
