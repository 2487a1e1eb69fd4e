/*
 * Describes one contributing equipment entry as typed accessors over the element held by the SQIOD
 * base. The parameterless constructor creates the element for the ContributingEquipmentSequence
 * tag, and the Element constructor wraps a given element but rejects null or any other tag. String
 * setters throw ArgumentNullException on null and otherwise write with a fixed VR, while dates,
 * times and decimals go through the base helpers. The purpose of reference code sequence is
 * created empty in e on first read and wrapped anew on each read. The calibration date and time
 * can be set separately or together through a combined property.
 */
namespace Meltavex.Common.DicomData.Iod
{
    #region Using System
    using System;
    #endregion

    /// <summary>
    ///     Contributing Equipment Sequence
    ///     Part 3 - C.11.1.2
    /// </summary>
    [Serializable]
    public sealed class ContributingEquipmentSequenceIOD : SQIOD
    {
        /// <summary>
        /// The minimal elements you're going to need to create this object
        /// </summary>
        public ContributingEquipmentSequenceIOD()
            : base(VrDictionary.Tags.ContributingEquipmentSequence)
        {
        }

        /// <summary>
        ///     Creates the sequence from an existing Contributing Equipment Sequence element
        /// </summary>
        public ContributingEquipmentSequenceIOD(Element e)
            : base(e)
        {
            // These checks run after base(e), so the base constructor receives the argument before
            // null or a wrong tag is rejected.
            if (e == null)
            {
                throw new ArgumentNullException("e");
            }

            // An element with any other tag, such as a ContentSequence element, is refused with
            // ApplicationException, so every instance built through this constructor holds a
            // ContributingEquipmentSequence element.
            if (e.Tag != VrDictionary.Tags.ContributingEquipmentSequence)
            {
                throw new ApplicationException("Invalid Element for Contributing Equipment Sequence");
            }
        }

        /// <summary>
        /// The reason that the equipment contribute to the Instance
        /// </summary>
        public CodingSchemeIdentificationSequenceIOD PurposeOfReferenceCodeSequence
        {
            get
            {
                // Add-if-absent on e: the first read appends an empty SQ element so that the
                // lookup below finds the tag.
                if (!e.Exists(VrDictionary.Tags.PurposeOfReferenceCodeSequence))
                {
                    e.Add(new Element(VrDictionary.Tags.PurposeOfReferenceCodeSequence, VR.SQ));
                }

                // The Element constructor of CodingSchemeIdentificationSequenceIOD makes no tag
                // check, so it accepts this purpose of reference element as it stands.
                return new CodingSchemeIdentificationSequenceIOD(e.GetSequenceElement(VrDictionary.Tags.PurposeOfReferenceCodeSequence));
            }
        }

        /// <summary>
        /// Type 3 manufacturer
        /// </summary>
        public string Manufacturer
        {
            get
            {
                return GetString(VrDictionary.Tags.Manufacturer);
            }
            set
            {
                // Null is rejected before SetString; an empty string is not rejected and is passed
                // on with VR LO.
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }

                SetString(VrDictionary.Tags.Manufacturer, VR.LO, value);
            }
        }

        /// <summary>
        /// Type 3 Institution Name
        /// </summary>
        public string InstitutionName
        {
            get
            {
                return GetString(VrDictionary.Tags.InstitutionName);
            }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }

                SetString(VrDictionary.Tags.InstitutionName, VR.LO, value);
            }
        }

        /// <summary>
        /// Type 3 institution address
        /// </summary>
        public string InstitutionAddress
        {
            get
            {
                return GetString(VrDictionary.Tags.InstitutionAddress);
            }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }

                // The address is written as ST, while the name fields here use LO or SH.
                SetString(VrDictionary.Tags.InstitutionAddress, VR.ST, value);
            }
        }

        /// <summary>
        /// Type 3 station name
        /// </summary>
        public string StationName
        {
            get
            {
                return GetString(VrDictionary.Tags.StationName);
            }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }

                SetString(VrDictionary.Tags.StationName, VR.SH, value);
            }
        }

        /// <summary>
        /// Type 3 department name
        /// </summary>
        public string InstitutionalDepartmentName
        {
            get
            {
                return GetString(VrDictionary.Tags.InstitutionalDepartmentName);
            }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }

                SetString(VrDictionary.Tags.InstitutionalDepartmentName, VR.LO, value);
            }
        }

        /// <summary>
        /// Type 3 Manufacturer's Model Name
        /// </summary>
        public string ManufacturersModelName
        {
            get
            {
                return GetString(VrDictionary.Tags.ManufacturersModelName);
            }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }

                SetString(VrDictionary.Tags.ManufacturersModelName, VR.LO, value);
            }
        }

        /// <summary>
        /// Type 3 Device Serial Number
        /// </summary>
        public string DeviceSerialNumber
        {
            get
            {
                return GetString(VrDictionary.Tags.DeviceSerialNumber);
            }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }

                // The serial number is LO, like the model name and software versions.
                SetString(VrDictionary.Tags.DeviceSerialNumber, VR.LO, value);
            }
        }

        /// <summary>
        /// Type 3 Software version
        /// </summary>
        public string SoftwareVersions
        {
            get
            {
                return GetString(VrDictionary.Tags.SoftwareVersions);
            }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }

                SetString(VrDictionary.Tags.SoftwareVersions, VR.LO, value);
            }
        }

        /// <summary>
        /// Type 3 Spatial resolution
        /// </summary>
        public decimal SpatialResolution
        {
            get
            {
                // Spatial resolution is a decimal property, so it has no null check.
                return GetDecimal(VrDictionary.Tags.SpatialResolution);
            }
            set
            {
                SetDecimal(VrDictionary.Tags.SpatialResolution, value);
            }
        }

        /// <summary>
        /// Type 3 the last date of calibration
        /// </summary>
        public DateTime DateOfLastCalibration
        {
            get
            {
                return GetDate(VrDictionary.Tags.DateOfLastCalibration);
            }
            set
            {
                SetDate(VrDictionary.Tags.DateOfLastCalibration, value);
            }
        }

        /// <summary>
        /// Type 3 the last time of calibration
        /// </summary>
        public DateTime TimeOfLastCalibration
        {
            get
            {
                return GetTime(VrDictionary.Tags.TimeOfLastCalibration);
            }
            set
            {
                SetTime(VrDictionary.Tags.TimeOfLastCalibration, value);
            }
        }

        /// <summary>
        /// Combined access to the date/time pair of attributes
        /// </summary>
        public DateTime DateTimeOfLastCalibration
        {
            get
            {
                // The getter passes the date tag and the time tag to GetCombinedDateTime, so its
                // result comes from the same two tags that the separate date and time properties
                // above use.
                return GetCombinedDateTime(VrDictionary.Tags.DateOfLastCalibration, VrDictionary.Tags.TimeOfLastCalibration);
            }
            set
            {
                // The setter writes the same DateTime to both halves: SetDate for the date tag,
                // then SetTime for the time tag. Because the writes happen one after the other,
                // the date has already changed if SetTime throws. Setting DateOfLastCalibration
                // alone afterwards leaves the stored time as it was and changes what the combined
                // getter returns.
                SetDate(VrDictionary.Tags.DateOfLastCalibration, value);
                SetTime(VrDictionary.Tags.TimeOfLastCalibration, value);
            }
        }

        /// <summary>
        /// When the item is made
        /// </summary>
        public DateTime ContributionDateTime
        {
            get
            {
                // ContributionDateTime is a single date-time tag, separate from the calibration
                // pair, so it has no combined counterpart.
                return GetDateTime(VrDictionary.Tags.ContributionDateTime);
            }
            set
            {
                SetDateTime(VrDictionary.Tags.ContributionDateTime, value);
            }
        }

        /// <summary>
        /// What the item is
        /// </summary>
        public string ContributionDescription
        {
            get
            {
                return GetString(VrDictionary.Tags.ContributionDescription);
            }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }

                // The description is written as ST after the null check, the same VR as the
                // address.
                SetString(VrDictionary.Tags.ContributionDescription, VR.ST, value);
            }
        }
    }
}
