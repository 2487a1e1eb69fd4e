using System;

namespace Meltavex.Common.DicomData.Iod
{
    /// <summary>
    /// Constructs a container for a DICOM Treatment_Machine_Sequence element.
    /// </summary>
    public sealed class TreatmentMachineSequenceIOD : SQIOD
    {
        /// <summary>
        /// Constructs a container for a DICOM Treatment_Machine_Sequence element.
        /// </summary>
        public TreatmentMachineSequenceIOD()
            : base(VrDictionary.Tags.TreatmentMachineSequence)
        {
        }
        /// <summary>
        /// Constructs a container for a DICOM Treatment_Machine_Sequence element.
        /// </summary>
        /// <param name="e">Element to use to construct this container.</param>
        /// <exception cref="ArgumentNullException">Thrown if e is null.</exception>
        /// <exception cref="ApplicationException">Thrown if e is not a Treatment_Machine_Sequence element.</exception>
        public TreatmentMachineSequenceIOD(Element e)
            : base(e)
        {
            // Reached only after base(e) has run with the argument, so the null check cannot catch
            // anything base(e) throws first.
            if (e == null)
                throw new ArgumentNullException("e");
            // Rejects elements whose tag is wrong. Elements with another tag cannot be wrapped by
            // mistake.
            if (e.Tag != VrDictionary.Tags.TreatmentMachineSequence)
                throw new ApplicationException("Invalid Element for Treatment_Machine_Sequence");
        }

        /// <summary>
        /// Treatment Machine Name
        /// </summary>
        public string TreatmentMachineName
        {
            get { return GetString(VrDictionary.Tags.TreatmentMachineName); }
            set
            {
                if (value == null)
                    throw new ArgumentNullException("value");
                // Each setter stores its value under the fixed VR given here. Null is rejected, so
                // an empty string is the way to store an empty value.
                SetString(VrDictionary.Tags.TreatmentMachineName, VR.SH, value); 
            }
        }
        /// <summary>
        /// manufacturer
        /// </summary>
        public string Manufacturer
        {
            get { return GetString(VrDictionary.Tags.Manufacturer); }
            set
            {
                if (value == null)
                    throw new ArgumentNullException("value");
                SetString(VrDictionary.Tags.Manufacturer, VR.LO, value); 
            }
        }

        /// <summary>
        /// Institution Name
        /// </summary>
        public string InstitutionName
        {
            get { return GetString(VrDictionary.Tags.InstitutionName); }
            set
            {
                if (value == null)
                    throw new ArgumentNullException("value");
                SetString(VrDictionary.Tags.InstitutionName, VR.LO, value); 
            }
        }    

        /// <summary>
        ///Institution Address
        /// </summary>
        public string InstitutionAddress
        {
            get { return GetString(VrDictionary.Tags.InstitutionAddress); }
            set
            {
                if (value == null)
                    throw new ArgumentNullException("value");
                // The address is stored as ST, unlike the LO and SH fields around it.
                SetString(VrDictionary.Tags.InstitutionAddress, VR.ST, value); 
            }
        }

        /// <summary>
        /// Institutional Department Name
        /// </summary>
        public string InstitutionalDepartmentName
        {
            get { return GetString(VrDictionary.Tags.InstitutionalDepartmentName); }
            set
            {
                if (value == null)
                    throw new ArgumentNullException("value");
                SetString(VrDictionary.Tags.InstitutionalDepartmentName, VR.LO, value); 
            }
        }

        /// <summary>
        /// Manufacturers Model Name
        /// </summary>
        public string ManufacturersModelName
        {
            get { return GetString(VrDictionary.Tags.ManufacturersModelName); }
            set
            {
                if (value == null)
                    throw new ArgumentNullException("value");
                SetString(VrDictionary.Tags.ManufacturersModelName, VR.LO, value); 
            }
        }

        /// <summary>
        /// Device Serial Number
        /// </summary>
        public string DeviceSerialNumber
        {
            get { return GetString(VrDictionary.Tags.DeviceSerialNumber); }
            set
            {
                if (value == null)
                    throw new ArgumentNullException("value");
                SetString(VrDictionary.Tags.DeviceSerialNumber, VR.LO, value); 
            }
        }
    }
}
