using System;

namespace Meltavex.Common.DicomData.Iod
{
    /// <summary>
    /// Summary description for RangeModulatorSequenceIOD.
    /// </summary>
    public sealed class RangeModulatorSequenceIOD : SQIOD
    {

        /// <summary>
        ///  Initializes a new instance of the <see cref='RangeModulatorSequenceIOD' />.
        /// </summary>
        ///
        public RangeModulatorSequenceIOD()
            : base(VrDictionary.Tags.RangeModulatorSequence)
        {
        }

        /// <summary>
        ///  Initializes a new instance of the <see cref='RangeModulatorSequenceIOD' />.
        /// </summary>
        /// <param name="e">An <see cref='Element'/> which represents the Dicom item for the Range Modulator sequence.</param>
        /// 
        public RangeModulatorSequenceIOD(Element e)
            : base(e)
        {
            // The null check runs after the base constructor has already been given e.
            if (e == null)
            {
                throw new System.ArgumentNullException("e");
            }
            // Any tag other than the Range Modulator Sequence throws.
            switch (e.Tag)
            {
                case VrDictionary.Tags.RangeModulatorSequence:
                    break;
                default:
                    throw new System.ApplicationException(String.Format("Invalid Element for Range_Modulator_Sequence"));
            }
        }


        #region Data Members

        /// <summary>
        /// Range Modulator Number.
        /// VR: IS
        /// VM: 1
        /// Type:  1
        /// An Lenient Integer
        /// </summary>
        ///
        public string RangeModulatorNumber
        {
            get
            {
                // The number is held as a string, so nothing checks that it is a valid integer on
                // read or write.
                return GetString(VrDictionary.Tags.RangeModulatorNumber);
            }
            set
            {
                if (value == null)
                {
                    throw new System.ArgumentNullException("value");
                }
                // The caller's string is stored as IS without any numeric validation.
                SetString(VrDictionary.Tags.RangeModulatorNumber, VR.IS, value);
            }
        }



        /// <summary>
        /// Range Modulator ID.
        /// VR: SH
        /// VM: 1
        /// Type:  3
        /// </summary>
        /// 
        public string RangeModulatorID
        {
            get
            {
                return GetString(VrDictionary.Tags.RangeModulatorID);
            }
            set
            {
                if (value == null)
                {
                    throw new System.ArgumentNullException("value");
                }
                SetString(VrDictionary.Tags.RangeModulatorID, VR.SH, value);
            }
        }


        /// <summary>
        /// Accessory Code.
        /// VR: LO
        /// VM: 1
        /// Type:  3
        /// </summary>
        /// 
        public string AccessoryCode
        {
            get
            {
                return GetString(VrDictionary.Tags.AccessoryCode);
            }
            set
            {
                if (value == null)
                {
                    throw new System.ArgumentNullException("value");
                }
                SetString(VrDictionary.Tags.AccessoryCode, VR.LO, value);
            }
        }



        /// <summary>
        /// Range Modulator Type.
        /// VR: CS
        /// VM: 1
        /// Type:  1
        /// </summary>
        /// 
        public string RangeModulatorType
        {
            get
            {
                return GetString(VrDictionary.Tags.RangeModulatorType);
            }
            set
            {
                if (value == null)
                {
                    throw new System.ArgumentNullException("value");
                }
                SetString(VrDictionary.Tags.RangeModulatorType, VR.CS, value);
            }
        }


        /// <summary>
        /// Range Modulator Description.
        /// VR: LO
        /// VM: 1
        /// Type:  1
        /// </summary>
        /// 
        public string RangeModulatorDescription
        {
            get
            {
                return GetString(VrDictionary.Tags.RangeModulatorDescription);
            }
            set
            {
                if (value == null)
                {
                    throw new System.ArgumentNullException("value");
                }
                SetString(VrDictionary.Tags.RangeModulatorDescription, VR.LO, value);
            }
        }

        /// <summary>
        /// Beam Current Modulation ID.
        /// VR: SH
        /// VM: 1
        /// Type:  1C
        /// May be present if the Wedge Type is "MOTORIZED"
        /// </summary>
        /// 
        public string BeamCurrentModulationID
        {
            get
            {
                return GetString(VrDictionary.Tags.BeamCurrentModulationID);
            }
            set
            {
                if (value == null)
                {
                    throw new System.ArgumentNullException("value");
                }
                SetString(VrDictionary.Tags.BeamCurrentModulationID, VR.SH, value);
            }
        }

        #endregion


    }
}
